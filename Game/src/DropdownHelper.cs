using UnityEngine.UI;

public class DropdownHelper {

	/// <summary>The text of the selected option, or null when there are no options.</summary>
	public static string GetCurrentString(Dropdown dropdown) {
		if (dropdown.value < 0 || dropdown.value >= dropdown.options.Count) {
			return null;
		}
		return dropdown.options[dropdown.value].text;
	}

	/// <summary>Selects the first option with this text; false when there is none.</summary>
	public static bool SetDropdown(Dropdown dropdown, string text) {
		for (int i = 0; i < dropdown.options.Count; i++) {
			if (dropdown.options[i].text == text) {
				dropdown.value = i;
				return true;
			}
		}
		return false;
	}
}
