using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ship editor. It is itself a BuildShipContainer: the design on screen is the editor's own
/// copy, and buildShipContainer is the design it came from, which Apply writes back to (and saves,
/// for a ship file). After AssignSelfBSC the editor edits a design of its own, with no source.
/// </summary>
public class EditLoadoutPanel : BuildShipContainer {

	public GameObject closeButton;
	public InputField nameInputField;
	public InputField authorInputField;
	/// <summary>The hull view: the design's hull icon.</summary>
	public Image hullImage;
	public UploadShipManager uploadShipManager;

	/// <summary>
	/// Module art, one sprite per module type, each a readable texture of the module's size at 32
	/// pixels per cell. LOLASERSprite is ModuleType.PARTICLEBEAM and LOPARTICLEBEAMSprite is
	/// ModuleType.SPACE.
	/// </summary>
	public Sprite LOCOMMANDSprite;
	public Sprite LOENGINESprite;
	public Sprite LOLASERSprite;
	public Sprite LOPARTICLEBEAMSprite;
	public Sprite LODISCHARGESprite;
	public Sprite LOCANNONSprite;
	public Sprite LOTANKSprite;
	public Sprite LOCARGODRONESprite;
	public Sprite LOSHIELDSprite;
	public Sprite LOPORTSprite;
	public Sprite LOFIGHTERBASESprite;
	public Sprite LOMISSILELAUNCHERSprite;
	public Sprite LOLATHESprite;
	public Sprite LOPARTICLEGRABBERSprite;
	public Sprite LOMK7Sprite;
	public Sprite LOHEADQUARTERSSprite;
	public Sprite LOREACTORSprite;

	BuildShipContainer _buildShipContainer;

	/// <summary>
	/// Assigning a design loads a copy of it into the editor and keeps the design itself as the
	/// target of Apply. Assigning null keeps the design on screen.
	/// </summary>
	public BuildShipContainer buildShipContainer {
		get { return _buildShipContainer; }
		set {
			_buildShipContainer = value;
			if (value != null && value != this) {
				AssignBuildShipData(value.GetBuildShipData().GetCopy());
			}
			RefreshEditor();
		}
	}

	/// <summary>
	/// The editor edits its own design from now on. It takes a copy first, since a preset type
	/// shares the preset's hull array.
	/// </summary>
	public void AssignSelfBSC() {
		AssignBuildShipData(GetBuildShipData().GetCopy());
		_buildShipContainer = this;
		RefreshEditor();
	}

	/// <summary>
	/// Takes the name and designer from the input fields, then writes the design into
	/// buildShipContainer; a ship file's item is also saved to its file.
	/// </summary>
	public void ApplyButtonClicked() {
		ReadFields();
		BuildShipContainer target = _buildShipContainer;
		if (target == null || target == this) {
			return;
		}
		GetCopy(target);
		BuildShipButton button = target as BuildShipButton;
		if (button != null) {
			// The button's name lives in its label and its icon is drawn from the hull.
			button.shipName = shipName;
			button.RefreshIcon();
		}
		BuildShipItem item = target as BuildShipItem;
		if (item != null && item.file != null) {
			item.SaveShip(item.file.FullName);
			ShipEntry entry = item.GetComponent<ShipEntry>();
			if (entry != null) {
				entry.RefreshIcon();
			}
		}
	}

	/// <summary>
	/// Shows the hull view again, drawn from the design on screen.
	/// </summary>
	public void ExpandHullContainer() {
		hullImage.gameObject.SetActive(true);
		RefreshHull();
	}

	/// <summary>
	/// Marks the design with the player's corporate name: the hash of the first CN key the player
	/// holds, or empty without one.
	/// </summary>
	public void SetCITG() {
		string hash = string.Empty;
		string[] keys = FileManager.GetCNKeys();
		if (keys != null) {
			foreach (string k in keys) {
				string key = k.Trim();
				if (key != string.Empty) {
					hash = SimpleMD5.Hash(key);
					break;
				}
			}
		}
		citgKeyHash = hash;
	}

	public void OnNameEditFinished(string name) {
		shipName = name;
	}

	/// <summary>
	/// Opens the upload panel on the design on screen.
	/// </summary>
	public void UploadButtonClicked() {
		ReadFields();
		uploadShipManager.Show(this);
	}

	void ReadFields() {
		shipName = nameInputField.text;
		shipAuthor = authorInputField.text;
	}

	void RefreshEditor() {
		nameInputField.text = shipName != null ? shipName : string.Empty;
		authorInputField.text = shipAuthor != null ? shipAuthor : string.Empty;
		RefreshHull();
	}

	void RefreshHull() {
		if (hullPlan != null && hullPlan.Length > 0) {
			hullImage.sprite = BuildShipData.CreateIcon(hullPlan);
		}
	}
}
