using UnityEngine;

/// <summary>
/// The main menu's parts the other screens call: the corporate-name (CN) panel and its logo loading.
/// </summary>
public class MainMenu : MonoBehaviour {

	/// <summary>The category screen to open when the main menu scene is next shown.</summary>
	public static GameSpace.CATEGORY categoryScreenToShow;

	public CNPanel cnPanel;

	/// <summary>The main menu is the game's first screen: the player's settings are read here.</summary>
	void Awake() {
		GameSettings.Read();
	}

	public void ShowCorporateName(bool show) {
		cnPanel.gameObject.SetActive(show);
	}

	/// <summary>Asks the file dialog for a logo image; a cancelled dialog loads nothing.</summary>
	public void LoadLogoIconClicked() {
		string file = FileDialog.OpenFilePanel("Load logo", "png");
		if (!string.IsNullOrEmpty(file)) {
			cnPanel.LoadLogoIcon(file);
		}
	}
}
