/*
 * Describes a ship as a grid of hull type codes indexed [x, y], plus a command module cell and a
 * list of module placements, and prices, builds and serializes that ship. Static cost helpers add
 * up three parts: a command module fee that depends on hull size, a cost per module type, and a
 * cost per hull section. They can read either the plan grid or the editor's cell images. At
 * runtime CreateHullSections turns hull cells into HullSection objects, UpdateHullSections places
 * them around the rotated command module, ScanHull walks outward from the command module, and
 * GetModule builds modules whose footprint is standing. Assigning hullPlan discards every
 * HullSection, so a load reads the hull plan first, then creates sections, then reads their data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NBT;
using NBT.Tags;
using UnityEngine;

public class ShipPlan {
	public int CM_BUILD_COST = 5;
	
	public float ENEMY_ENERGY_PROD_RATE;

	public enum ModuleType {
		COMMAND				= 0,
		CANNON				= 1,
		PARTICLEBEAM		= 2,
		MISSILELAUNCHER		= 3,
		SPACE				= 4,
		ENGINE				= 5,
		TANK				= 6,
		CARGODRONE			= 7,
		PORT				= 8,
		LATHE				= 9,
		FIGHTERBASE			= 10,
		PARTICLEMAKER		= 11,
		SHIELD				= 12,
		INFECTOR 			= 13,
		REACTOR				= 14,
		HEADQUARTERS		= 15,
		PARTICLEGRABBER 	= 16,
		MK7					= 17,
		DISCHARGE			= 18
	}
	/// <summary>
	/// Width and height pairs, indexed by ModuleType value times two, so the order must follow the
	/// enum. FIGHTERBASE (10) reads entries 20 and 21, which gives a footprint 15 wide and 3 high.
	/// </summary>
	private static int[] moduleSizes = {
		3,3,
		2,2,
		1,1,
		2,2,
		1,1,
		2,3,
		3,3,
		3,3,
		3,3,
		3,3,
		15,3,
		1,1,
		3,3,
		2,2,
		3,3,
		5,9,
		3,3,
		5,5,
		3,3
	};
	/// <summary>
	/// Build cost per module type, indexed directly by ModuleType value, so it needs one entry per
	/// enum member in enum order. For example, MK7 (17) costs 100.
	/// </summary>
	public static int[] moduleCosts = {
		0,15,10,20,15,20,5,25,25,25,100,15,20,0,20,0,30,100,25
	};

	/// <summary>
	/// Pixel edge length of one hull cell in the generated textures.
	/// </summary>
	private int _textureCellSize = 16;
	private int textureCellSize {
		get {
			return _textureCellSize;
		}
	}
	private int[,] _hullPlan;
	public int[,] hullPlan {
		get {
			return this._hullPlan;
		}
		// Replacing the grid also reallocates hullSections at the new size and drops every
		// existing HullSection reference, so sections must be recreated after a new plan is
		// assigned.
		set {
			this._hullPlan = value;
			hullSections = new HullSection[hullPlan.GetLength(0), hullPlan.GetLength(1)];
		}
	}
	
	/// <summary>
	/// Largest edge distance, in pixels, that the height map tracks. It is also the divisor that
	/// scales distances to 0–255.
	/// </summary>
	private int maxEdgeD = 15;
	public int commandModuleX;
	public int commandModuleY;
	public List<ModulePlan> modules;
	private HullSection[,] hullSections;
	public int totalHullCount;
	public int redPlasmaCount;
	public int bluePlasmaCount;
	private int S = 1;
	
	public byte[] customTexture;
	public byte[] customBumpMapTexture;
	public float zPosition;

	/// <summary>
	/// The grid is stored through the property so that hullSections matches its size. No
	/// HullSection objects exist until CreateHullSections is called.
	/// </summary>
	public ShipPlan(int[,] hullPlan, int commandModuleX, int commandModuleY) {
		this.hullPlan = hullPlan;
		this.commandModuleX = commandModuleX;
		this.commandModuleY = commandModuleY;
		hullSections = new HullSection[hullPlan.GetLength(0), hullPlan.GetLength(1)];
	}
	
	/// <summary>
	/// Center cell of the grid, with each half-size truncated: a 7 by 10 hull gives (3, 5).
	/// </summary>
	public Vector2 GetHullCenter() {
		return new Vector2((int)(GetHullWidth() / 2f), (int)(GetHullHeight() / 2f));
	}
	
	/// <summary>
	/// Vector from the command module cell to the hull center, in grid cells. A 10 by 10 hull with
	/// the command module at (3, 5) gives (2, 0).
	/// </summary>
	public Vector2 GetCenterOffsetFromCommandModule() {
		return GetHullCenter() - new Vector2(commandModuleX, commandModuleY);
	}

	/// <summary>
	/// Adds the command module fee, the listed module costs and the hull section costs. The hull
	/// cost is truncated to an int only after its float parts are summed.
	/// </summary>
	public static int GetTotalCostFromPlan(int[,] hullPlan, List<ModulePlan> inventoryModules) {
		int cmBuildCost = GetCommandModuleBuildCostFromPlan(hullPlan);
        int modulesCost = GetModulesCost(inventoryModules);
		int hullSize;
		float hullCost;
		GetHullSizeAndCostFromPlan(out hullSize, out hullCost, hullPlan);
		return cmBuildCost + modulesCost + (int)hullCost;
	}

	public static int GetTotalCostFromEditHull(Dictionary<Tuple<int, int>, HullSectionImage> editHull, 
		List<ModulePlan> inventoryModules
	) {
		int cmBuildCost = GetCommandModuleBuildCostFromEditHull(editHull);
		int modulesCost = GetModulesCost(inventoryModules);
		int hullSize;
		float hullCost;
		GetHullSizeAndCostFromEditHull(out hullSize, out hullCost, editHull);
		return cmBuildCost + modulesCost + (int)hullCost;
	}

	public static int GetCommandModuleBuildCostFromPlan(int[,] hullPlan) {
		int hullSize;
		float hullCost;
		GetHullSizeAndCostFromPlan(out hullSize, out hullCost, hullPlan);
		return GetCommandModuleCostFromHullSize(hullSize);
	}

	public static int GetCommandModuleBuildCostFromEditHull(Dictionary<Tuple<int, int>, HullSectionImage> editHull
	) {
		int hullSize;
		float hullCost;
		GetHullSizeAndCostFromEditHull(out hullSize, out hullCost, editHull);
		return GetCommandModuleCostFromHullSize(hullSize);
	}

	/// <summary>
	/// The fee grows with the number of hull sections beyond nine, raised to the power 2.45, on top
	/// of a base of 5, and is then truncated. A 109-section hull gives 5 + 0.0003 × 100^2.45 ≈ 5 +
	/// 23.8, so 28; a 9-section hull gives exactly 5.
	/// </summary>
	public static int GetCommandModuleCostFromHullSize(int hullSize) {
		return (int)(5.0 + 0.0003 * Mathf.Pow(hullSize - 9, 2.45f));
	}

	/// <summary>
	/// Uses the editor's cells when they are given, so an unsaved edit can be priced; otherwise it
	/// uses the stored plan.
	/// </summary>
	public int GetCommandModuleBuildCost(Dictionary<Tuple<int, int>, HullSectionImage> editHull = null
	) {
		if (editHull != null) {
			return GetCommandModuleBuildCostFromEditHull(editHull);
		} else {
			return GetCommandModuleBuildCostFromPlan(hullPlan);
		}
	}

	/// <summary>
	/// Adds the moduleCosts entry for each item, so an empty set costs 0. The overload below does
	/// the same for placed plans and counts duplicate plans each time they appear.
	/// </summary>
	public static int GetModulesCost(HashSet<InventoryModule> inventoryModules) {
		int totalCost = 0;
		foreach (InventoryModule im in inventoryModules) {
			totalCost += ShipPlan.moduleCosts[(int)im.moduleType];
		}
		return totalCost;
	}

	public static int GetModulesCost(List<ModulePlan> modules) {
		int totalCost = 0;
		foreach (ModulePlan plan in modules) {
			totalCost += ShipPlan.moduleCosts[(int)plan.moduleType];
		}
		return totalCost;
	}

	/// <summary>
	/// Counts every cell whose code lies in 0..19 and is not NONE, and adds that type's build cost
	/// from HullSection. Codes outside that range are neither counted nor priced.
	/// </summary>
	public static void GetHullSizeAndCostFromPlan(out int hullSize, out float hullCost, int[,] hullPlan
	) {
		hullSize = 0;
		hullCost = 0;
		for (int y = 0; y < hullPlan.GetLength(1); y++) {
			for (int x = 0; x < hullPlan.GetLength(0); x++) {
				int v = hullPlan[x, y];
				if (v >= 0 && v <= 19) {
					HullSection.HullType hullType = (HullSection.HullType)v; 
					if (hullType != HullSection.HullType.NONE) {
						hullSize++;
						float cost, maxHealth;
						HullSection.GetBuildCostAndHealth(hullType, out cost, out maxHealth);
						hullCost += cost;
					}
				}
			}
		}
	}

	/// <summary>
	/// Same rules as GetHullSizeAndCostFromPlan, applied to the editor's cell images instead of the plan
	/// grid.
	/// </summary>
	public static void GetHullSizeAndCostFromEditHull(out int hullSize, out float hullCost,
		Dictionary<Tuple<int, int>, HullSectionImage> editHull
	) {
		hullSize = 0;
		hullCost = 0;
		foreach (HullSectionImage im in editHull.Values) {
			int v = (int)im.hullType;
			if (v >= 0 && v <= 19) {
				HullSection.HullType hullType = (HullSection.HullType)v; 
				if (hullType != HullSection.HullType.NONE) {
					hullSize++;
					float cost, maxHealth;
					HullSection.GetBuildCostAndHealth(hullType, out cost, out maxHealth);
					hullCost += cost;
				}
			}
		}
	}
	
	/// <summary>
	/// Outputs are zeroed first, then one of the static helpers fills them: the editor's cells if
	/// given, otherwise this plan's grid.
	/// </summary>
	public void GetHullSizeAndCost(out int hullSize, out float hullCost,
		Dictionary<Tuple<int, int>, HullSectionImage> editHull = null
	) {
		hullSize = 0;
		hullCost = 0;
		if (editHull != null) {
			GetHullSizeAndCostFromEditHull(out hullSize, out hullCost, editHull);
		} else {
			GetHullSizeAndCostFromPlan(out hullSize, out hullCost, hullPlan);
		}
	}

	/// <summary>
	/// Maps a saved type name to a new plan subclass. Any unrecognized name, including null, yields
	/// a Ship99.
	/// </summary>
	public static ShipPlan CreateShipPlan(String type) {
		if (type == "EnemyShip0") {
			return new EnemyShip0();
		}
		if (type == "EnemyShip1") {
			return new EnemyShip1();
		}
		if (type == "Ship0") {
			return new Ship0();
		}
		if (type == "Ship1") {
			return new Ship1();
		}
		if (type == "Ship2") {
			return new Ship2();
		}
		if (type == "Ship3") {
			return new Ship3();
		}
		if (type == "Ship4") {
			return new Ship4();
		}
		if (type == "Ship5") {
			return new Ship5();
		}
		if (type == "Ship6") {
			return new Ship6();
		}
		if (type == "Ship7") {
			return new Ship7();
		}
		if (type == "Ship8") {
			return new Ship8();
		}
		if (type == "Ship9") {
			return new Ship9();
		}
		if (type == "Ship10") {
			return new Ship10();
		}
		if (type == "Ship99") {
			return new Ship99();
		}
		return new Ship99();
	}

	/// <summary>
	/// Width sits at index type*2 in moduleSizes; GetModuleHeight reads index type*2+1.
	/// </summary>
	public static int GetModuleWidth(ShipPlan.ModuleType mt) {
		return ShipPlan.moduleSizes[(int)mt * 2];
	}

	public static int GetModuleHeight(ShipPlan.ModuleType mt) {
		return ShipPlan.moduleSizes[(int)mt * 2 + 1];
	}

	public int GetHullWidth() {
		return hullPlan.GetLength(0);
	}

	public int GetHullHeight() {
		return hullPlan.GetLength(1);
	}

	public HullSection[,] GetHullSections() {
		return hullSections;
	}

	/// <summary>
	/// The list is created on first use. Duplicate placements are not checked and are kept.
	/// </summary>
	public void AddModulePlan(ModuleType t, int locX, int locY) {
		if (modules == null) {
			modules = new List<ModulePlan>();
		}
		modules.Add(new ModulePlan(t, locX, locY));
	}
	
	/// <summary>
	/// True if at least one plan of the given type exists; false when no list has been created yet.
	/// </summary>
	public bool ContainsModulePlan(ModuleType t) {
		if (modules == null) {
			return false;
		}
		foreach (ModulePlan mp in modules) {
			if (mp.moduleType == t) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Placement of one module: its type and the grid cell at its footprint's lowest x and y, from
	/// which GetModule extends the width along +x and the height along +y. Because this is a
	/// struct, entries read from modules are copies, so changing one means replacing the list
	/// element.
	/// </summary>
	public struct ModulePlan {
		public ModuleType moduleType;
		public int locX;
		public int locY;
	
		public ModulePlan(ModuleType moduleType, int locX, int locY) {
			this.moduleType = moduleType;
			this.locX = locX;
			this.locY = locY;
		}
	}
	
	/// <summary>
	/// Empties the current list while keeping the same list object, then appends each given plan in
	/// order.
	/// </summary>
	public void SetModulePlans(List<ModulePlan> plans) {
		ClearModulePlans();
		if (modules == null) {
			modules = new List<ModulePlan>();
		}
		foreach (ModulePlan plan in plans) {
			modules.Add(plan);
		}
	}
	
	public void ClearModulePlans() {
		if (modules != null) {
			modules.Clear();
		}
	}
	
	/// <summary>
	/// The name must match a ModuleType member as Enum.Parse requires; an unknown name throws
	/// instead of returning false.
	/// </summary>
	public bool ContainsModulePlan(String moduleName, int x, int y) {
		if (modules == null) {
			return false;
		}
		ModuleType mt = (ModuleType)Enum.Parse(typeof(ModuleType), moduleName);
		foreach (ModulePlan mp in modules) {
			if (mp.moduleType == mt && mp.locX == x && mp.locY == y) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds a HullSection for every cell with a code in 0..19 other than NONE, overwriting any
	/// section already stored at that cell, then positions them all. Empty cells are left as they
	/// were.
	/// </summary>
	public void CreateHullSections(CommandModule cm) {
		for (int y = 0; y < hullPlan.GetLength(1); y++) {
			for (int x = 0; x < hullPlan.GetLength(0); x++) {
				int v = hullPlan[x, y];
				if (v >= 0 && v <= 19) {
					HullSection.HullType hullType = (HullSection.HullType)v; 
					if (hullType != HullSection.HullType.NONE) {
						hullSections[x, y] = new HullSection(cm, this, x, y, hullType, Vector3.zero);
					}
				}
			}
		}
		UpdateHullSections(cm);
	}

	public void UpdateHullSections(CommandModule cm) {
		// The command module's z rotation, converted from degrees to radians, is shared by every
		// section.
		float angle = cm.transform.eulerAngles.z * Mathf.PI / 180f;
		float sinAngle = Mathf.Sin(angle);
		float cosAngle = Mathf.Cos(angle);
		
		// The counters restart from zero on each call, so they reflect only the sections present
		// now.
		totalHullCount = 0;
		redPlasmaCount = 0;
		bluePlasmaCount = 0;
		for (int y = 0; y < hullPlan.GetLength(1); y++) {
			for (int x = 0; x < hullPlan.GetLength(0); x++) {
				HullSection hs = hullSections[x, y];
				if (hs != null) {
					totalHullCount++;
					// Rotates the section's cell offset from the command module cell by the ship's
					// angle, then scales it by GRID_SIZE into world units. At 90°, the cell one
					// step right of the command module gives x2 = 0, y2 = 1, which is one grid
					// step above the ship's position.
					float x2 = (hs.bodyPlanX - commandModuleX) * cosAngle - (hs.bodyPlanY - commandModuleY) * sinAngle;
					float y2 = (hs.bodyPlanX - commandModuleX) * sinAngle + (hs.bodyPlanY - commandModuleY) * cosAngle;
					x2 *= GameSpace.GRID_SIZE;
					y2 *= GameSpace.GRID_SIZE;
					hs.rotation = angle;
					// The previous position is saved before it is overwritten, so movement between
					// updates can still be read.
					hs.lastPosition = hs.position;
					hs.position = new Vector3(cm.transform.position.x + x2,
						cm.transform.position.y + y2, 0);
					if (hs.overRedPlasma) {
						redPlasmaCount++;
					}
					if (hs.overBluePlasma) {
						bluePlasmaCount++;
					}
					hs.ShowHullBuildIndicator();
					hs.ClearEnergyBits();
				}
			}
		}
	}

	public void DestroyHullSections(bool permanent, bool editMode=false) {
		for (int y = 0; y < GetHullHeight(); y++) {
			for (int x = 0; x < GetHullWidth(); x++) {
				HullSection hs = hullSections[x, y];
				if (hs != null) {
					hs.DestroyHullSection(permanent, editMode);
				}
			}
		}
	}

	/// <summary>
	/// Expects the scanned grid from ScanHull, at the hull's size. Sections left unmarked are
	/// destroyed unless they are still being built.
	/// </summary>
	public void DestroyDisconnectedHullSections(bool[,] scanned) {
		for (int y = 0; y < GetHullHeight(); y++) {
			for (int x = 0; x < GetHullWidth(); x++) {
				if (!scanned[x, y]) {
					HullSection hs = hullSections[x, y];
					if (hs != null && !hs.isBuilding) {
						hs.DestroyHullSection(false, false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Breadth-first search over the four neighbours of each section, starting at the command
	/// module's cell, which must hold a section. A section that needs energy is collected and its
	/// energy added, but the search does not spread past it, so cells reachable only through it
	/// stay unmarked. scannedCount counts every marked cell, including collected ones.
	/// </summary>
	public List<HullSection> ScanHull(
		out float totalEnergyNeeded,
		out bool[,] scanned,
		out int scannedCount)
	{
		scanned = new bool[GetHullWidth(), GetHullHeight()];
		scannedCount = 0;
		totalEnergyNeeded = 0;
		List<HullSection> matches = new List<HullSection>();

		HullSection hs = hullSections[commandModuleX, commandModuleY];
		Queue<HullSection> scanQueue = new Queue<HullSection>();
		// Cells are marked when queued rather than when dequeued, so each section enters the queue
		// at most once.
		scanned[hs.bodyPlanX, hs.bodyPlanY] = true;
		scannedCount++;
		scanQueue.Enqueue(hs);

		// If the command module's own section needs energy, it is the only result, and
		// totalEnergyNeeded stays 0 because its energy is never added.
		if (hs.GetEnergyNeeded() > 0) {
			matches.Add(hs);
			return matches;
		}

		int iterations = 0;
		do {
			iterations++;
			hs = scanQueue.Dequeue();
			float e = hs.GetEnergyNeeded();
			if (e > 0) {
				totalEnergyNeeded += e;
				matches.Add(hs);
			} else {
				HullSection nhs;
				if (hs.bodyPlanX > 0) {
					nhs = hullSections[hs.bodyPlanX - 1, hs.bodyPlanY];
					if (nhs != null && !scanned[hs.bodyPlanX - 1, hs.bodyPlanY]) {
						scanned[hs.bodyPlanX - 1, hs.bodyPlanY] = true;
						scannedCount++;
						scanQueue.Enqueue(nhs);
					}
				}
				if (hs.bodyPlanY > 0) {
					nhs = hullSections[hs.bodyPlanX, hs.bodyPlanY - 1];
					if (nhs != null && !scanned[hs.bodyPlanX, hs.bodyPlanY - 1]) {
						scanned[hs.bodyPlanX, hs.bodyPlanY - 1] = true;
						scannedCount++;
						scanQueue.Enqueue(nhs);
					}
				}
				if (hs.bodyPlanX < GetHullWidth() - 1) {
					nhs = hullSections[hs.bodyPlanX + 1, hs.bodyPlanY];
					if (nhs != null && !scanned[hs.bodyPlanX + 1, hs.bodyPlanY]) {
						scanned[hs.bodyPlanX + 1, hs.bodyPlanY] = true;
						scannedCount++;
						scanQueue.Enqueue(nhs);
					}
				}
				if (hs.bodyPlanY < GetHullHeight() - 1) {
					nhs = hullSections[hs.bodyPlanX, hs.bodyPlanY + 1];
					if (nhs != null && !scanned[hs.bodyPlanX, hs.bodyPlanY + 1]) {
						scanned[hs.bodyPlanX, hs.bodyPlanY + 1] = true;
						scannedCount++;
						scanQueue.Enqueue(nhs);
					}
				}
			}
		} while (scanQueue.Count > 0 && iterations < 99999);
		return matches;
	}

	/// <summary>
	/// Only finds an HQ module that already occupies its anchor section and has finished building.
	/// skipBuild stops GetModule from creating one.
	/// </summary>
	public bool HasBuiltHQ() {
		foreach (ModulePlan mp in modules) {
			if (mp.moduleType == ModuleType.HEADQUARTERS) {
				Module m = GetModule(mp, null, true);
				if (m != null && !m.isBuilding) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the module already occupying the anchor cell, if there is one. Otherwise, unless
	/// skipBuild is set, it builds a new module only when every footprint cell is inside the grid
	/// and holds a live section that is not being built. For example, a CANNON plan at (4, 6)
	/// checks cells x 4–5, y 6–7. An anchor outside the grid returns null.
	/// </summary>
	public Module GetModule(ModulePlan mp, CommandModule cm, bool skipBuild=false) {
        int xMax = hullSections.GetLength(0);
        int yMax = hullSections.GetLength(1);
		if (mp.locX < 0 || mp.locX >= xMax || mp.locY < 0 || mp.locY >= yMax) {
			return null;
		}
		HullSection hs = hullSections[mp.locX, mp.locY];
		if (hs != null && hs.occupyingModule != null) {
			return hs.occupyingModule;
		}
		if (skipBuild) {
			return null;
		}
		int w = ShipPlan.GetModuleWidth(mp.moduleType);
		int h = ShipPlan.GetModuleHeight(mp.moduleType);
		bool failed = false;
		for (int oy = mp.locY; oy < mp.locY + h && !failed; oy++) {
			for (int ox = mp.locX; ox < mp.locX + w; ox++) {
				if (ox < 0 || ox >= xMax || oy < 0 || oy >= yMax) {
					failed = true;
					break;
				}
				hs = hullSections[ox, oy];
				if (hs == null || hs.dead || hs.isBuilding) {
					failed = true;
					break;
				}
			}
		}
		if (!failed) {
			return CreateModule(mp, cm);
		}
		return null;
	}

	/// <summary>
	/// Creates the GameObject from the enum member's name, moves it to this plan's zPosition depth,
	/// and links it to the command module and that module's enemy flag. Returns null if no object
	/// was made.
	/// </summary>
	private Module CreateModule(ShipPlan.ModulePlan mp, CommandModule cm) {
		GameObject go = Module.CreateModule(mp.moduleType.ToString());
		if (go != null) {
			go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, zPosition);
			Module m = go.GetComponent<Module>();
			m.Init(this, mp.locX, mp.locY);
			m.commandModule = cm;
			m.enemy = cm.enemy;
			return m;
		}
		return null;
	}
	
	/// <summary>
	/// The texture measures hull cells times textureCellSize in each direction. Each cell's shape
	/// is drawn into the buffer, turned into a distance-to-edge height map, and converted to
	/// normals with strength 4.
	/// </summary>
	public Texture2D GetBaseHeightTexture() {
		int wc = GetHullWidth();
		int hc = GetHullHeight();
		int textureWidth = wc * textureCellSize;
		int textureHeight = hc * textureCellSize;
		Color32[] pixels = new Color32[textureWidth * textureHeight];

		for (int cy = 0; cy < hc; cy++) {
			for (int cx = 0; cx < wc; cx++) {
				ShipPlan.DrawTextureShape(textureCellSize, hullPlan, pixels, textureWidth, textureHeight, cx, cy);
			}
		}
		DrawHeightMap(pixels, textureWidth, textureHeight);
		Color32[] normals = NormalFromHeight.GetNormalMap(pixels, textureWidth, textureHeight, 4f);
		// The output is twice the hull's pixel height, with the same normal data copied into both
		// halves. SetPixels32 fills from the bottom row up, so the first copy lands in the lower
		// half.
		Color32[] normalsAndHeight = new Color32[normals.Length * 2];
		normals.CopyTo(normalsAndHeight, 0);
		normals.CopyTo(normalsAndHeight, normals.Length);
		Texture2D normalsAndHeightTexture = new Texture2D(
			wc * textureCellSize, hc * textureCellSize * 2, TextureFormat.ARGB32, true);
		normalsAndHeightTexture.wrapMode = TextureWrapMode.Clamp;
		normalsAndHeightTexture.filterMode = FilterMode.Point;
		normalsAndHeightTexture.SetPixels32(normalsAndHeight);
		normalsAndHeightTexture.Apply();
		return normalsAndHeightTexture;
	}
	
	/// <summary>
	/// Distances are read from the unmodified pixels and written into a copy, so values already
	/// written never affect later searches. Pixels with no transparent pixel within maxEdgeD keep
	/// their drawn colour. Other pixels become opaque grey scaled by distance: a distance of 3
	/// gives 3/15 × 255 = 51, and transparent pixels themselves, at distance 0, become opaque
	/// black.
	/// </summary>
	private void DrawHeightMap(Color32[] pixels, int textureWidth, int textureHeight) {
		Color32[] copy = new Color32[pixels.Length];
		pixels.CopyTo(copy, 0);
		for (int y = 0; y < textureHeight; y++) {
			for (int x = 0; x < textureWidth; x++) {
				Color32 p = pixels[x + y * textureWidth];
				float d = GetNearestEdgeDistance(pixels, textureWidth, textureHeight, x, y);
				if (d >= 0) {
					byte v = (byte)(d / maxEdgeD * 255);
					copy[x + y * textureWidth] = new Color32(v, v, v, 255);
				}
			}
		}
		copy.CopyTo(pixels, 0);
	}
	
	/// <summary>
	/// Probes outward one radius at a time in eight directions and returns the first radius where
	/// any probe hits a transparent pixel. Diagonal probes step 0.707 × d, truncated, so they reach
	/// roughly the same straight-line distance. Returns -1 if nothing is found below maxEdgeD.
	/// </summary>
	private float GetNearestEdgeDistance(
		Color32[] pixels, int textureWidth, int textureHeight, int x, int y) {
		for (int d = 0; d < maxEdgeD; d++) {
			if (IsTransparent(pixels, textureWidth, textureHeight, x + d, y)) {
				return d;
			}
			if (IsTransparent(pixels, textureWidth, textureHeight, x - d, y)) {
				return d;
			}
			if (IsTransparent(pixels, textureWidth, textureHeight, x, y + d)) {
				return d;
			}
			if (IsTransparent(pixels, textureWidth, textureHeight, x, y - d)) {
				return d;
			}
			int diagonal = (int)(0.707f * d);
			if (IsTransparent(pixels, textureWidth, textureHeight, x + diagonal, y + diagonal)) {
				return d;
			}
			if (IsTransparent(pixels, textureWidth, textureHeight, x - diagonal, y + diagonal)) {
				return d;
			}
			if (IsTransparent(pixels, textureWidth, textureHeight, x - diagonal, y - diagonal)) {
				return d;
			}
			if (IsTransparent(pixels, textureWidth, textureHeight, x + diagonal, y - diagonal)) {
				return d;
			}
		}
		return -1;
	}
	
	private bool IsTransparent(
		Color32[] pixels, int textureWidth, int textureHeight, int x, int y) {
		// Everything outside the texture counts as transparent, so pixels near the texture border
		// get small edge distances.
		if (x < 0 || y < 0 || x >= textureWidth || y >= textureHeight) {
			return true;
		}
		return pixels[x + y * textureWidth].a == 0;
	}

	public static void DrawTextureShape(int textureCellSize,
			int[,] hullPlan, Color32[] pixels, int textureWidth, int textureHeight, int x, int y) {
		ShipPlan.DrawTextureShape(textureCellSize, 
			hullPlan, pixels, textureWidth, textureHeight, x, y, Color.white);
	}

	/// <summary>
	/// A code of 0 or below clears the cell to transparent. HULL and ARMOR fill all four triangles,
	/// and each numbered variant fills a fixed subset of the right, top, left and bottom triangles.
	/// A positive code not listed here leaves the cell's pixels untouched.
	/// </summary>
	public static void DrawTextureShape(int textureCellSize,
			int[,] hullPlan, Color32[] pixels, int textureWidth, int textureHeight, int x, int y,
			Color32 color) {
		int v = hullPlan[x, y];
		if (v > 0) {
			HullSection.HullType hullType = (HullSection.HullType)v; 
			if (hullType == HullSection.HullType.HULL ||
					hullType == HullSection.HullType.ARMOR) {
				DrawSubTriangles(textureCellSize, pixels, textureWidth, textureHeight,
					x, y, true, true, true, true, color);
			} else if (hullType == HullSection.HullType.HULL1 || hullType == HullSection.HullType.ARMOR1) {
				DrawSubTriangles(textureCellSize, pixels, textureWidth, textureHeight,
					x, y, false, false, true, true, color);
			} else if (hullType == HullSection.HullType.HULL2 || hullType == HullSection.HullType.ARMOR2) {
				DrawSubTriangles(textureCellSize, pixels, textureWidth, textureHeight,
					x, y, true, false, false, true, color);
			} else if (hullType == HullSection.HullType.HULL3 || hullType == HullSection.HullType.ARMOR3) {
				DrawSubTriangles(textureCellSize, pixels, textureWidth, textureHeight,
					x, y, true, true, false, false, color);
			} else if (hullType == HullSection.HullType.HULL4 || hullType == HullSection.HullType.ARMOR4) {
				DrawSubTriangles(textureCellSize, pixels, textureWidth, textureHeight,
					x, y, false, true, true, false, color);
			} else if (hullType == HullSection.HullType.HULL5 || hullType == HullSection.HullType.ARMOR5) {
				DrawSubTriangles(textureCellSize, pixels, textureWidth, textureHeight,
					x, y, false, false, false, true, color);
			} else if (hullType == HullSection.HullType.HULL6 || hullType == HullSection.HullType.ARMOR6) {
				DrawSubTriangles(textureCellSize, pixels, textureWidth, textureHeight,
					x, y, true, false, false, false, color);
			} else if (hullType == HullSection.HullType.HULL7 || hullType == HullSection.HullType.ARMOR7) {
				DrawSubTriangles(textureCellSize, pixels, textureWidth, textureHeight,
					x, y, false, true, false, false, color);
			} else if (hullType == HullSection.HullType.HULL8 || hullType == HullSection.HullType.ARMOR8) {
				DrawSubTriangles(textureCellSize, pixels, textureWidth, textureHeight,
					x, y, false, false, true, false, color);
			}
		} else {
			DrawSubTriangles(textureCellSize, pixels, textureWidth, textureHeight,
				x, y, false, false, false, false, color);
		}
	}
		
	/// <summary>
	/// Splits a cell into four triangles that meet at its center along the diagonals. Each enabled
	/// triangle is filled with the given colour, and every other pixel of the cell is written
	/// transparent. With size 16, the bottom triangle narrows from row 0, covering columns 0–15, to
	/// row 7, covering columns 7–8. Pixels on the diagonals belong to both neighbouring triangles.
	/// </summary>
	private static void DrawSubTriangles(int textureCellSize,
			Color32[] pixels, int textureWidth, int textureHeight, int x, int y,
			bool right, bool top, bool left, bool bottom, Color32 color) {
		for (int j = 0; j < textureCellSize; j++) {
			for (int i = 0; i < textureCellSize; i++) {
				if ((bottom && j <= textureCellSize / 2 && j <= i && j <= textureCellSize - 1 - i)
						|| (top && j >= textureCellSize / 2 && j >= i && j >= textureCellSize - 1 - i)
						|| (left && i <= textureCellSize / 2
							&& i <= j && i <= textureCellSize - 1 - j)
						|| (right && i >= textureCellSize / 2
							&& i >= j && i >= textureCellSize - 1 - j)) {
					// Pixel index is column x*size+i and row y*size+j, stored row by row with
					// textureWidth pixels per row.
					pixels[x * textureCellSize + i + textureWidth *
						(y * textureCellSize + j)] = color;
				} else {
					pixels[x * textureCellSize + i + textureWidth *
						(y * textureCellSize + j)] = new Color32(0, 0, 0, 0);
				}
			}
		}
	}

	/// <summary>
	/// Does nothing without "hw". Otherwise it rebuilds the grid from the flat "hp" array, where
	/// entry i is cell (i % hw, i / hw), matching WriteData's layout. Assigning the grid also
	/// discards all HullSections.
	/// </summary>
	public void ReadHullPlan(Tag tag) {
		if (((TagCompound)tag).Contains("hw")) {
			int hw = (int)tag["hw"];
			int hh = (int)tag["hh"];
			int[] hp = (int[])tag["hp"];
			this.hullPlan = new int[hw, hh];
			for (int i = 0; i < hp.Length; i++) {
				this.hullPlan[i % hw, i / hw] = hp[i];
			}
		}
	}
	
	/// <summary>
	/// WriteData stores this under "n"; the method is virtual so a subclass can return its own
	/// name.
	/// </summary>
	public virtual String GetDataName() {
		return "ShipPlan";
	}
	
	/// <summary>
	/// Expects sections to exist already for the current grid: each entry in "h" goes to the
	/// existing section at its x, y, and entries for empty cells are dropped. "h" must be present.
	/// Without "mps", Ship0 to Ship9 get their default layouts and any other type keeps the modules
	/// it already had.
	/// </summary>
	public virtual void ReadData(Tag tag) {
		if (((TagCompound)tag).Contains("cmx")) {
			commandModuleX = (int)tag["cmx"];
		}
		if (((TagCompound)tag).Contains("cmy")) {
			commandModuleY = (int)tag["cmy"];
		}
		TagList hullList = (TagList)tag["h"];
		foreach (Tag hTag in hullList) {
			int x = (int)hTag["x"];
			int y = (int)hTag["y"];
			if (x < GetHullWidth() && y < GetHullHeight()) {
				HullSection hs = hullSections[x, y];
				if (hs != null) {
					hs.ReadData(hTag);
				}
			}
		}
		if (((TagCompound)tag).Contains("mps")) {
			// Each Vector3 packs one plan as (type, x, y), the reverse of what WriteData stores.
			Vector3[] mps = (Vector3[])tag["mps"];
			modules = new List<ModulePlan>();
			foreach (Vector3 mp in mps) {
				ModulePlan plan = new ModulePlan((ModuleType)(int)mp.x, (int)mp.y, (int)mp.z);
				modules.Add(plan);
			}
		} else {
		    // Backwards compatibility
			if (this is Ship0) {
				modules = Ship0.GetDefaultModules();
			} else if (this is Ship1) {
				modules = Ship1.GetDefaultModules();
			} else if (this is Ship2) {
				modules = Ship2.GetDefaultModules();
			} else if (this is Ship3) {
				modules = Ship3.GetDefaultModules();
			} else if (this is Ship4) {
				modules = Ship4.GetDefaultModules();
			} else if (this is Ship5) {
				modules = Ship5.GetDefaultModules();
			} else if (this is Ship6) {
				modules = Ship6.GetDefaultModules();
			} else if (this is Ship7) {
				modules = Ship7.GetDefaultModules();
			} else if (this is Ship8) {
				modules = Ship8.GetDefaultModules();
			} else if (this is Ship9) {
				modules = Ship9.GetDefaultModules();
			}
		}	
		// Texture bytes are stored as they are when present; otherwise the previous values are
		// kept.
		if (((TagCompound)tag).Contains("ct")) {
			customTexture = (byte[])tag["ct"];
		}
		if (((TagCompound)tag).Contains("cbmt")) {
			customBumpMapTexture = (byte[])tag["cbmt"];
		}
	}
	
	public virtual void ReadDataLate() {
	}

	/// <summary>
	/// Writes only non-null sections, in row order; module plans as (type, x, y) vectors, which
	/// requires modules to exist; the grid flattened as x + y*width; and the textures only when
	/// they are set.
	/// </summary>
	public virtual TagCompound WriteData() {
		TagCompound tag = new TagCompound();
		tag.Add("n", new TagString(GetDataName()));
		int w = GetHullWidth();
		int h = GetHullHeight();
		TagList hsList = new TagList(Tag.TAG_COMPOUND);
		for (int i = 0; i < w * h; i++) {
			HullSection hs = hullSections[i % w, i / w];
			if (hs != null) {
				hsList.Add(hs.WriteData());
			}
		}
		tag.Add("h", hsList);
		Vector3[] mps = new Vector3[modules.Count];
		int mpIndex = 0;
		foreach (ModulePlan mp in modules) {
			mps[mpIndex] = new Vector3((int)mp.moduleType, mp.locX, mp.locY);
			mpIndex++;
		}
		tag.Add("mps", new TagVector3Array(mps));
		tag.Add("cmx", new TagInt(commandModuleX));
		tag.Add("cmy", new TagInt(commandModuleY));
		if (hullPlan != null) {
			int phw = hullPlan.GetLength(0);
			int phh = hullPlan.GetLength(1);
			tag.Add("hw", new TagInt(phw));
			tag.Add("hh", new TagInt(phh));
			int[] hp = new int[phw * phh];
			for (int y = 0; y < phh; y++) {
				for (int x = 0; x < phw; x++) {
					hp[x + y * phw] = hullPlan[x, y];
				}
			}
			tag.Add("hp", new TagIntArray(hp));
		}
		if (customTexture != null) {
			tag.Add("ct", new TagByteArray(customTexture));
		}
		if (customBumpMapTexture != null) {
			tag.Add("cbmt", new TagByteArray(customBumpMapTexture));
		}
		return tag;
	}
}
