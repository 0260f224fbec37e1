/*
 * Confirmation popup for loadout edits: Apply commits the panel's changes, then either passes it
 * the pending ship container or closes it; Cancel just dismisses and re-expands hulls.
 */
using UnityEngine;
using UnityEngine.UI;
public class InventoryConfirm : MonoBehaviour {

	[System.NonSerialized]public BuildShipContainer buildShipContainer;
	public EditLoadoutPanel elop;
	
	public void Show( bool val )
	{
		gameObject.SetActive(val);
	}
	public void ApplyClicked()
	{
		elop.ApplyButtonClicked();

		if ( buildShipContainer != null )
			elop.buildShipContainer = buildShipContainer;
		else
			elop.gameObject.SetActive( false );

		Show(false);
		// Cleared so a later confirmation does not carry over this pending container.
		buildShipContainer = null;

		
	}
	
	public void CancelClicked()
	{
		Show(false);
		buildShipContainer = null;
		elop.ExpandHullContainer();
	}
	
}
