using UnityEngine;

/// <summary>
/// The design panel with its ship editor (elop). While its object is active the build list picks
/// designs for editing instead of building ships. The map editor also opens it on a ship pickup's design.
/// </summary>
public class OpeningPanel : MonoBehaviour {
	public EditLoadoutPanel elop;

	ShipPickup shipPickup;

	/// <summary>
	/// Shows the editor on the design the selected ship pickup handed it (a copy); Close gives the
	/// edited design back to the pickup.
	/// </summary>
	public void ShowShipEditorForShipPickup() {
		shipPickup = GameSpace.instance.gameControls.selectedUnit as ShipPickup;
		gameObject.SetActive(true);
		elop.gameObject.SetActive(true);
	}

	public void Close() {
		if (shipPickup != null && !shipPickup.dead) {
			shipPickup.bsc.AssignBuildShipData(elop.GetBuildShipData().GetCopy());
		}
		shipPickup = null;
		gameObject.SetActive(false);
	}
}
