using UnityEngine;
using NBT;
using NBT.Tags;

/// <summary>
/// One hull cell of a live ship. A new section is under construction: it takes buildCost energy
/// from its command module (AddEnergy) and is then whole. A destroyed section stays in the plan,
/// dead and under construction again, until it is rebuilt; a permanently destroyed one leaves the
/// plan.
/// </summary>
public class HullSection {
	/// <summary>
	/// Values are fixed by the ship files: n and n+10 are the same shape in hull and armour; 10 is not
	/// used. HULL1..HULL4 are half cells (two triangles), HULL5..HULL8 quarter cells.
	/// </summary>
	public enum HullType {
		NONE = 0,
		HULL = 1,
		HULL1 = 2,
		HULL2 = 3,
		HULL3 = 4,
		HULL4 = 5,
		HULL5 = 6,
		HULL6 = 7,
		HULL7 = 8,
		HULL8 = 9,
		ARMOR = 11,
		ARMOR1 = 12,
		ARMOR2 = 13,
		ARMOR3 = 14,
		ARMOR4 = 15,
		ARMOR5 = 16,
		ARMOR6 = 17,
		ARMOR7 = 18,
		ARMOR8 = 19
	}

	/// <summary>
	/// A full hull cell costs 1 and has 10 health; armour costs three times as much and has four times
	/// the health. Half cells take half of each, quarter cells a quarter. NONE and the unused 10 give 0.
	/// </summary>
	public static void GetBuildCostAndHealth(HullType type, out float cost, out float maxHealth) {
		int v = (int)type;
		float share;
		if (v == 1 || v == 11) {
			share = 1f;
		} else if ((v >= 2 && v <= 5) || (v >= 12 && v <= 15)) {
			share = 0.5f;
		} else if ((v >= 6 && v <= 9) || (v >= 16 && v <= 19)) {
			share = 0.25f;
		} else {
			share = 0f;
		}
		if (v > 10) {
			cost = 3f * share;
			maxHealth = 40f * share;
		} else {
			cost = 1f * share;
			maxHealth = 10f * share;
		}
	}

	public ShipPlan plan;
	public int bodyPlanX;
	public int bodyPlanY;
	/// <summary>Radians, the command module's z rotation.</summary>
	public float rotation;
	public Vector3 position;
	public Vector3 lastPosition;
	public bool overRedPlasma;
	public bool overBluePlasma;
	public float buildCost;
	public float builtAmt;
	public bool isBuilding;
	public bool dead;
	public Module occupyingModule;

	public HullSection(CommandModule cm, ShipPlan plan, int x, int y, HullType type, Vector3 position) {
		this.plan = plan;
		this.bodyPlanX = x;
		this.bodyPlanY = y;
		this.position = position;
		this.lastPosition = position;
		GetBuildCostAndHealth(type, out buildCost, out _);
		// A section that costs nothing is whole at once.
		isBuilding = buildCost > 0;
	}

	/// <summary>The energy still needed to finish it; 0 once whole.</summary>
	public float GetEnergyNeeded() {
		if (!isBuilding) return 0;
		return buildCost - builtAmt;
	}

	/// <summary>Builds with up to amt energy and returns what it used.</summary>
	public float AddEnergy(float amt) {
		float needed = GetEnergyNeeded();
		if (needed <= 0 || amt <= 0) return 0;
		float used = Mathf.Min(amt, needed);
		builtAmt += used;
		if (builtAmt >= buildCost) {
			builtAmt = buildCost;
			isBuilding = false;
			dead = false;
		}
		return used;
	}

	// The build indicator and the energy bits are drawn by the engine's art, which is not here.
	public void ShowHullBuildIndicator() {
	}

	public void ClearEnergyBits() {
	}

	/// <summary>
	/// Destroys the module standing on it. Permanent removes the section from the plan; otherwise it
	/// stays as a dead section waiting to be rebuilt from scratch. In play a live section explodes.
	/// </summary>
	public void DestroyHullSection(bool permanent, bool editMode) {
		if (!editMode && !dead) {
			GameSpace.instance.effectPool.GetEffect(position).Play();
		}
		if (occupyingModule != null) {
			occupyingModule.DestroyUnit(editMode);
			occupyingModule = null;
		}
		dead = true;
		if (permanent) {
			isBuilding = false;
			HullSection[,] sections = plan.GetHullSections();
			if (sections[bodyPlanX, bodyPlanY] == this) {
				sections[bodyPlanX, bodyPlanY] = null;
			}
		} else {
			builtAmt = 0;
			isBuilding = buildCost > 0;
			if (!isBuilding) {
				dead = false;
			}
		}
	}

	/// <summary>The plan puts the section back at "x", "y"; the rest is its build state.</summary>
	public void ReadData(Tag tag) {
		builtAmt = (float)tag["b"];
		isBuilding = (byte)tag["ib"] != 0;
		dead = (byte)tag["d"] != 0;
	}

	public TagCompound WriteData() {
		TagCompound tag = new TagCompound();
		tag.Add("x", new TagInt(bodyPlanX));
		tag.Add("y", new TagInt(bodyPlanY));
		tag.Add("b", new TagFloat(builtAmt));
		tag.Add("ib", new TagByte(isBuilding ? (byte)1 : (byte)0));
		tag.Add("d", new TagByte(dead ? (byte)1 : (byte)0));
		return tag;
	}
}
