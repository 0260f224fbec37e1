using UnityEngine;
using NBT.Tags;

/// <summary>
/// A map unit that holds a ship design for the player to pick up, and the conversation that plays
/// when it is picked up. Placed and edited in the map editor (ShipPickupEditor).
/// </summary>
public class ShipPickup : UnitManager {
	/// <summary>The conversation's name in ConversationsManager, or null for none.</summary>
	public string conversationAtPickup;
	/// <summary>The design, on the same object.</summary>
	public BuildShipContainer bsc;

	public override void Awake() {
		base.Awake();
		bsc = GetComponent<BuildShipContainer>();
		if (bsc.hullPlan == null) {
			bsc.GetBuildShipData().DefaultData();
		}
	}

	public override string GetDataName() {
		return "ShipPickup";
	}

	/// <summary>On top of the base keys: "cap" the conversation (absent for none), "bsd" the design as ship-file bytes.</summary>
	public override TagCompound WriteData() {
		TagCompound tag = base.WriteData();
		if (conversationAtPickup != null) {
			tag.Add("cap", new TagString(conversationAtPickup));
		}
		tag.Add("bsd", new TagByteArray(bsc.GetBuildShipData().SaveShip()));
		return tag;
	}

	public override void ReadData(Tag tag) {
		base.ReadData(tag);
		conversationAtPickup = ((TagCompound)tag).Contains("cap") ? (string)tag["cap"] : null;
		bsc.LoadShip((byte[])tag["bsd"]);
	}
}
