/*
 * Edits the selected ShipPickup. OnEnable fills a dropdown with "NONE" and every conversation
 * name, then selects the pickup's current conversation. Apply writes the choice back, storing
 * "NONE" as null, and SetShipClicked opens the ship editor on the pickup's build data.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipPickupEditor : MonoBehaviour {

	public UnityEngine.UI.Dropdown conversationDropdown;

	public void Apply() {
		if( GameSpace.instance.gameControls.selectedUnit is ShipPickup ) {
			string convName = DropdownHelper.GetCurrentString( conversationDropdown );
			if( convName == "NONE" ) {
				convName = null;
			}

			( GameSpace.instance.gameControls.selectedUnit as ShipPickup ).conversationAtPickup = convName;
		}
	}

	public void OnEnable() {
		var options = new System.Collections.Generic.List<Dropdown.OptionData>();
		var conversations = GameSpace.instance.conversationsManager.GetConversations();
		options.Add( new UnityEngine.UI.Dropdown.OptionData( "NONE" ) );
		foreach( System.Collections.Generic.KeyValuePair<string,Conversation> kvp in conversations ) {
			options.Add( new UnityEngine.UI.Dropdown.OptionData( kvp.Key ) );
		}
		conversationDropdown.options = options;

		string currentConversation = ( GameSpace.instance.gameControls.selectedUnit as ShipPickup ).conversationAtPickup;
		if( currentConversation != null ) {
			// Falls back to "NONE" when the stored name is not among the options.
			if( !DropdownHelper.SetDropdown( conversationDropdown, currentConversation ) ) {
				conversationDropdown.value = 0;
			}
		} else {
			conversationDropdown.value = 0;
		}
	}

	public void SetShipClicked() {
		if( GameSpace.instance.gameControls.selectedUnit is ShipPickup ) {
			GameSpace.instance.openingPanel.elop.AssignBuildShipData( ( GameSpace.instance.gameControls.selectedUnit as ShipPickup ).bsc.GetBuildShipData().GetCopy() );
			GameSpace.instance.openingPanel.elop.AssignSelfBSC();
			GameSpace.instance.openingPanel.ShowShipEditorForShipPickup();
		}
	}
}
