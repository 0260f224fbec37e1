using UnityEngine;
using UnityEngine.UI;
using System.IO;

/// <summary>
/// A row of a saves list (the in-game save/load menu or a mission's LoadGamePanel). Clicking it
/// selects it among its sibling rows when the list allows selection (LoadGamePanel then loads the
/// selected row) and puts its name into the save/load menu's name field when it sits in that menu.
/// </summary>
public class SaveGameEntry : MonoBehaviour {
	public Text nameText;
	public GameObject selectedHighlight;
	public bool selectable;

	private FileInfo _file;
	private bool _selected;

	/// <summary>The save file; its name without the extension is shown.</summary>
	public FileInfo file {
		get { return _file; }
		set {
			_file = value;
			if (nameText != null) {
				nameText.text = Path.GetFileNameWithoutExtension(value.Name);
			}
		}
	}

	public bool selected {
		get { return _selected; }
		set {
			_selected = value;
			if (selectedHighlight != null) {
				selectedHighlight.SetActive(value);
			}
		}
	}

	public void OnClick() {
		if (selectable) {
			foreach (Transform sibling in transform.parent) {
				SaveGameEntry e = sibling.GetComponent<SaveGameEntry>();
				if (e != null) {
					e.selected = e == this;
				}
			}
		}
		for (Transform t = transform.parent; t != null; t = t.parent) {
			SaveLoadMenuManager menu = t.GetComponent<SaveLoadMenuManager>();
			if (menu != null) {
				menu.SaveGameRowClicked(Path.GetFileNameWithoutExtension(file.Name));
				break;
			}
		}
	}
}
