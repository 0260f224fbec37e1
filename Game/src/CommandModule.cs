using System;
using System.Collections.Generic;
using UnityEngine;
using NBT;
using NBT.Tags;

/// <summary>
/// A ship's core. It holds the ShipPlan of its design and builds the ship tick by tick: first
/// itself (BUILD_COST, at 2 per second, so half its cost in seconds at 30 ticks per second, as the
/// ship info panel promises), then the hull outward from its own cell with the energy its pack
/// receiver brings in, then each module once the module's footprint is built. Hull cut off from it
/// is destroyed and built again.
/// </summary>
public class CommandModule : Module {
	public enum ALERT_STATUS { GREEN, YELLOW, ORANGE, RED }

	/// <summary>Ticks per unit of BUILD_COST: 2 units a second at 30 ticks a second.</summary>
	public const int TICKS_PER_COST = 15;
	/// <summary>Energy each hull section under construction can take per tick.</summary>
	public const float HULL_BUILD_RATE = 0.05f;
	/// <summary>Energy each module under construction can take per tick.</summary>
	public const float MODULE_BUILD_RATE = 0.1f;

	public ALERT_STATUS alertStatus = ALERT_STATUS.GREEN;
	public ShipPlan shipPlan;
	public PackReceiverModule packReceiverModule;
	/// <summary>The build-list button this ship was built from, if any.</summary>
	public BuildShipButton buildShipButton;
	public float energyStore;
	/// <summary>Hull sections the last hull scan found still to build (the edge of the built hull).</summary>
	public int hullToBuildCount;
	/// <summary>Sections the last hull scan reached, the ones still to build included.</summary>
	public int scannedHullCount;
	/// <summary>Sections in the plan.</summary>
	public int totalHullSize;
	/// <summary>Ticks spent building the command module itself; builtAmt = buildTicks / TICKS_PER_COST.</summary>
	public int buildTicks;
	/// <summary>Ticks left of a stun: no building and no energy.</summary>
	public int stunTicks;
	/// <summary>The hull's normal map, from ShipPlan.GetBaseHeightTexture.</summary>
	[NonSerialized]
	public Texture2D hullTexture;

	int gridX = -1;
	int gridY = -1;

	public int cellX {
		get { return gameSpaceX; }
	}

	public int cellY {
		get { return gameSpaceY; }
	}

	private bool _selected;
	/// <summary>Selecting the ship makes it GameControls' selected unit.</summary>
	public bool selected {
		get { return _selected; }
		set {
			_selected = value;
			if (GameSpace.instance == null || GameSpace.instance.gameControls == null) return;
			if (value) {
				GameSpace.instance.gameControls.selectedUnit = this;
			} else if (GameSpace.instance.gameControls.selectedUnit == this) {
				GameSpace.instance.gameControls.selectedUnit = null;
			}
		}
	}

	/// <summary>Joins GameSpace.commandModules and makes its pack receiver on a child object.</summary>
	public override void Awake() {
		maxHealth = 100f;
		base.Awake();
		moduleType = ShipPlan.ModuleType.COMMAND;
		isBuilding = true;
		if (GameSpace.instance != null) {
			GameSpace.instance.commandModules.Add(this);
		}
		GameObject go = new GameObject("PackReceiverModule");
		go.transform.SetParent(transform);
		packReceiverModule = go.AddComponent<PackReceiverModule>();
		packReceiverModule.commandModule = this;
	}

	/// <summary>A command module with no plan yet (ReadData or BuildShip gives it one).</summary>
	public static CommandModule CreateCommandModule() {
		GameObject go = new GameObject("CommandModule");
		return go.AddComponent<CommandModule>();
	}

	/// <summary>
	/// Starts building a ship of the design with its command module at the cell. The design's
	/// commandModuleLoc is the lower-left of the 3x3 command footprint, so the plan's command cell is
	/// one up and right of it. A Ship8 (headquarters) plan comes prebuilt.
	/// </summary>
	public static CommandModule BuildShip(BuildShipData design, int cellX, int cellY, bool enemy) {
		CommandModule cm = CreateCommandModule();
		ShipPlan plan = ShipPlan.CreateShipPlan(design.shipType);
		int[,] hull = new int[design.hullPlan.GetLength(0), design.hullPlan.GetLength(1)];
		Array.Copy(design.hullPlan, hull, hull.Length);
		plan.hullPlan = hull;
		plan.commandModuleX = design.commandModuleLoc.x + 1;
		plan.commandModuleY = design.commandModuleLoc.y + 1;
		plan.SetModulePlans(design.modulePlans != null ? design.modulePlans : new List<ShipPlan.ModulePlan>());
		plan.customTexture = design.customTexture;
		plan.customBumpMapTexture = design.customBumpMapTexture;
		cm.enemy = enemy;
		cm.SetPosition(new Vector3(cellX * GameSpace.GRID_SIZE, cellY * GameSpace.GRID_SIZE, 0));
		cm.SetPlan(plan);
		// Enemy ships take their plan's own command module cost.
		cm.BUILD_COST = enemy ? plan.CM_BUILD_COST : plan.GetCommandModuleBuildCost();
		cm.builtAmt = 0;
		cm.buildTicks = 0;
		cm.isBuilding = true;
		if (plan is Ship8) {
			cm.CompleteBuild();
		}
		return cm;
	}

	/// <summary>Gives the module its plan: hull sections, grid cell, and the headquarters list for Ship8.</summary>
	void SetPlan(ShipPlan plan) {
		shipPlan = plan;
		plan.CreateHullSections(this);
		totalHullSize = plan.totalHullCount;
		hullTexture = plan.GetBaseHeightTexture();
		if (plan is Ship8 && GameSpace.instance != null) {
			GameSpace.instance.headquartersShips.Add(this);
			GameSpace.instance.headquartersShipBuiltCount++;
		}
		UpdateGridCell();
	}

	/// <summary>Finishes the command module, every hull section and every module at once.</summary>
	void CompleteBuild() {
		buildTicks = BUILD_COST * TICKS_PER_COST;
		builtAmt = BUILD_COST;
		isBuilding = false;
		foreach (HullSection hs in shipPlan.GetHullSections()) {
			if (hs != null) hs.AddEnergy(hs.GetEnergyNeeded());
		}
		foreach (ShipPlan.ModulePlan mp in shipPlan.modules) {
			Module m = shipPlan.GetModule(mp, this);
			if (m != null) m.AddEnergy(m.BUILD_COST);
		}
		BuildHull();
	}

	public void Stun(int ticks) {
		if (ticks > stunTicks) stunTicks = ticks;
	}

	/// <summary>
	/// One tick: the hull follows the module; then, unless stunned, the module builds itself, or else
	/// scans the hull, drops cut-off sections and spends energy on the hull edge and the modules.
	/// </summary>
	public override void GameUpdate() {
		base.GameUpdate();
		if (shipPlan == null) return;
		UpdateGridCell();
		shipPlan.UpdateHullSections(this);
		UpdateAlertStatus();
		if (stunTicks > 0) {
			stunTicks--;
			return;
		}
		if (isBuilding) {
			buildTicks++;
			builtAmt = (float)buildTicks / TICKS_PER_COST;
			if (buildTicks < BUILD_COST * TICKS_PER_COST) return;
			builtAmt = BUILD_COST;
			isBuilding = false;
		}
		BuildHull();
		BuildModules();
	}

	/// <summary>
	/// Scans the hull from the command cell, destroys sections it cannot reach, and feeds the sections
	/// still to build from energyStore, up to HULL_BUILD_RATE each.
	/// </summary>
	void BuildHull() {
		HullSection[,] sections = shipPlan.GetHullSections();
		int x = shipPlan.commandModuleX;
		int y = shipPlan.commandModuleY;
		totalHullSize = shipPlan.totalHullCount;
		if (x < 0 || y < 0 || x >= sections.GetLength(0) || y >= sections.GetLength(1) || sections[x, y] == null) {
			hullToBuildCount = 0;
			scannedHullCount = 0;
			return;
		}
		float totalEnergyNeeded;
		bool[,] scanned;
		int scannedCount;
		List<HullSection> toBuild = shipPlan.ScanHull(out totalEnergyNeeded, out scanned, out scannedCount);
		shipPlan.DestroyDisconnectedHullSections(scanned);
		hullToBuildCount = toBuild.Count;
		scannedHullCount = scannedCount;
		foreach (HullSection hs in toBuild) {
			if (energyStore <= 0) break;
			energyStore -= hs.AddEnergy(Mathf.Min(energyStore, HULL_BUILD_RATE));
		}
	}

	/// <summary>Makes each module whose footprint is built and feeds those under construction.</summary>
	void BuildModules() {
		foreach (ShipPlan.ModulePlan mp in shipPlan.modules) {
			Module m = shipPlan.GetModule(mp, this);
			if (m != null && m.isBuilding && energyStore > 0) {
				energyStore -= m.AddEnergy(Mathf.Min(energyStore, MODULE_BUILD_RATE));
			}
		}
	}

	/// <summary>
	/// From the worse of the module's health and the share of hull not destroyed: above 3/4 GREEN,
	/// above 1/2 YELLOW, above 1/4 ORANGE, else RED.
	/// </summary>
	void UpdateAlertStatus() {
		int deadCount = 0;
		foreach (HullSection hs in shipPlan.GetHullSections()) {
			if (hs != null && hs.dead) deadCount++;
		}
		float condition = maxHealth > 0 ? health / maxHealth : 1f;
		if (shipPlan.totalHullCount > 0) {
			condition = Mathf.Min(condition, 1f - (float)deadCount / shipPlan.totalHullCount);
		}
		if (condition > 0.75f) {
			alertStatus = ALERT_STATUS.GREEN;
		} else if (condition > 0.5f) {
			alertStatus = ALERT_STATUS.YELLOW;
		} else if (condition > 0.25f) {
			alertStatus = ALERT_STATUS.ORANGE;
		} else {
			alertStatus = ALERT_STATUS.RED;
		}
	}

	/// <summary>Keeps GameSpace.commandModuleGrid holding this module at its current cell only.</summary>
	void UpdateGridCell() {
		if (gameSpaceX == gridX && gameSpaceY == gridY) return;
		RemoveFromGrid();
		if (GameSpace.instance == null || GameSpace.instance.commandModuleGrid == null) return;
		if (gameSpaceX >= 0 && gameSpaceY >= 0 && gameSpaceX < GameSpace.GRID_WIDTH && gameSpaceY < GameSpace.GRID_HEIGHT) {
			GameSpace.instance.commandModuleGrid[gameSpaceX + gameSpaceY * GameSpace.GRID_WIDTH].Add(this);
			gridX = gameSpaceX;
			gridY = gameSpaceY;
		}
	}

	void RemoveFromGrid() {
		if (gridX >= 0 && GameSpace.instance != null && GameSpace.instance.commandModuleGrid != null) {
			GameSpace.instance.commandModuleGrid[gridX + gridY * GameSpace.GRID_WIDTH].Remove(this);
		}
		gridX = -1;
		gridY = -1;
	}

	/// <summary>The hull goes for good, taking the modules on it, and the module leaves GameSpace's lists.</summary>
	public override void DestroyUnit(bool editMode = false) {
		if (dead) return;
		if (shipPlan != null) {
			shipPlan.DestroyHullSections(true, editMode);
		}
		if (packReceiverModule != null) {
			packReceiverModule.DestroyUnit(editMode);
		}
		RemoveFromGrid();
		if (selected) selected = false;
		if (GameSpace.instance != null) {
			GameSpace.instance.commandModules.Remove(this);
			GameSpace.instance.headquartersShips.Remove(this);
		}
		if (!editMode && GameEventManager.instance != null) {
			if (enemy) {
				GameEventManager.instance.AddEventAtCell(GameEventManager.EVENT_TYPE.GOOD, "ENEMY SHIP DESTROYED", gameSpaceX, gameSpaceY);
			} else {
				GameEventManager.instance.AddEventAtCell(GameEventManager.EVENT_TYPE.BAD, "SHIP DESTROYED", gameSpaceX, gameSpaceY);
			}
		}
		base.DestroyUnit(editMode);
	}

	public override string GetDataName() {
		return "CommandModule";
	}

	/// <summary>
	/// Rebuilds the plan from "sp" (its "n" names the plan class), then the hull sections' and
	/// modules' build states.
	/// </summary>
	public override void ReadData(Tag tag) {
		base.ReadData(tag);
		Tag sp = tag["sp"];
		ShipPlan plan = ShipPlan.CreateShipPlan((string)sp["n"]);
		plan.ReadHullPlan(sp);
		plan.commandModuleX = (int)sp["cmx"];
		plan.commandModuleY = (int)sp["cmy"];
		SetPlan(plan);
		plan.ReadData(sp);
		plan.UpdateHullSections(this);
		BUILD_COST = (int)tag["bc"];
		buildTicks = (int)tag["bt"];
		builtAmt = isBuilding ? (float)buildTicks / TICKS_PER_COST : BUILD_COST;
		energyStore = (float)tag["es"];
		stunTicks = (int)tag["stn"];
		hullToBuildCount = (int)tag["htb"];
		scannedHullCount = (int)tag["shc"];
		foreach (Tag mTag in (TagList)tag["ms"]) {
			int i = (int)mTag["i"];
			if (i < 0 || i >= plan.modules.Count) continue;
			Module m = plan.GetModule(plan.modules[i], this);
			if (m != null) {
				m.builtAmt = (float)mTag["b"];
				m.isBuilding = m.builtAmt < m.BUILD_COST;
			}
		}
	}

	/// <summary>
	/// Keys on top of UnitManager's: "sp" the plan (ShipPlan.WriteData), "bc" BUILD_COST, "bt"
	/// buildTicks, "es" energyStore, "stn" stunTicks, "htb"/"shc" the hull counters, "ms" the modules
	/// made so far ({"i" plan index, "b" built amount}).
	/// </summary>
	public override TagCompound WriteData() {
		TagCompound tag = base.WriteData();
		tag.Add("sp", shipPlan.WriteData());
		tag.Add("bc", new TagInt(BUILD_COST));
		tag.Add("bt", new TagInt(buildTicks));
		tag.Add("es", new TagFloat(energyStore));
		tag.Add("stn", new TagInt(stunTicks));
		tag.Add("htb", new TagInt(hullToBuildCount));
		tag.Add("shc", new TagInt(scannedHullCount));
		TagList ms = new TagList(Tag.TAG_COMPOUND);
		for (int i = 0; i < shipPlan.modules.Count; i++) {
			Module m = shipPlan.GetModule(shipPlan.modules[i], null, true);
			if (m != null) {
				TagCompound mTag = new TagCompound();
				mTag.Add("i", new TagInt(i));
				mTag.Add("b", new TagFloat(m.builtAmt));
				ms.Add(mTag);
			}
		}
		tag.Add("ms", ms);
		return tag;
	}
}
