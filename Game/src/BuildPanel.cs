using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The build list: one BuildShipButton per design, in order, as children of this UI panel.
/// </summary>
public class BuildPanel : MonoBehaviour {
	public GameObject buildShipButtonPrefab;
	public List<BuildShipButton> buildShipButtons = new List<BuildShipButton>();

	/// <summary>A new, empty button at the end of the list.</summary>
	public BuildShipButton AddBuildButton() {
		GameObject go = Instantiate(buildShipButtonPrefab);
		go.transform.SetParent(transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		BuildShipButton b = go.GetComponent<BuildShipButton>();
		buildShipButtons.Add(b);
		return b;
	}

	/// <summary>Removes a design: its character goes back to the pool and its ship, if any, keeps building on its own.</summary>
	public void DeleteBuildButton(GameObject button) {
		BuildShipButton b = button.GetComponent<BuildShipButton>();
		buildShipButtons.Remove(b);
		if (b.character != null) {
			GameSpace.instance.characters.ReturnCharacter(b.character);
			b.character = null;
		}
		if (b.commandModule != null) {
			b.commandModule.buildShipButton = null;
		}
		Destroy(button);
	}
}
