using System;
using UnityEngine;

/// <summary>
/// A ship module standing on its plan's hull. ShipPlan.GetModule makes one (CreateModule, then
/// Init) once every cell of its footprint is built; it is then under construction until its command
/// module has fed it BUILD_COST energy. It follows the command module and goes when a cell under it
/// is destroyed. Modules are saved by their command module, not on their own.
/// </summary>
public class Module : UnitManager {
	public ShipPlan.ModuleType moduleType;
	public ShipPlan plan;
	public int locX;
	public int locY;
	public CommandModule commandModule;
	/// <summary>Energy built into it so far, out of BUILD_COST.</summary>
	public float builtAmt;
	public int BUILD_COST;

	/// <summary>A new module object of the named ModuleType at the origin; null for an unknown name.</summary>
	public static GameObject CreateModule(string typeName) {
		ShipPlan.ModuleType mt;
		if (!Enum.TryParse<ShipPlan.ModuleType>(typeName, out mt) || !Enum.IsDefined(typeof(ShipPlan.ModuleType), mt)) {
			return null;
		}
		GameObject go = new GameObject(typeName);
		Module m = go.AddComponent<Module>();
		m.moduleType = mt;
		return go;
	}

	/// <summary>Places the module on the plan at (locX, locY) and claims the cells of its footprint.</summary>
	public void Init(ShipPlan plan, int locX, int locY) {
		this.plan = plan;
		this.locX = locX;
		this.locY = locY;
		BUILD_COST = ShipPlan.moduleCosts[(int)moduleType];
		builtAmt = 0;
		isBuilding = BUILD_COST > 0;
		SetFootprint(this, null);
	}

	/// <summary>Sets occupyingModule on the footprint cells that hold "from".</summary>
	void SetFootprint(Module to, Module from) {
		HullSection[,] sections = plan.GetHullSections();
		int w = ShipPlan.GetModuleWidth(moduleType);
		int h = ShipPlan.GetModuleHeight(moduleType);
		for (int y = locY; y < locY + h; y++) {
			for (int x = locX; x < locX + w; x++) {
				HullSection hs = sections[x, y];
				if (hs != null && hs.occupyingModule == from) {
					hs.occupyingModule = to;
				}
			}
		}
	}

	/// <summary>Builds with up to amt energy and returns what it used.</summary>
	public float AddEnergy(float amt) {
		if (!isBuilding) return 0;
		float used = Mathf.Min(amt, BUILD_COST - builtAmt);
		builtAmt += used;
		if (builtAmt >= BUILD_COST) {
			builtAmt = BUILD_COST;
			isBuilding = false;
		}
		return used;
	}

	/// <summary>Keeps the module over the centre of its footprint as the ship moves and turns.</summary>
	public override void GameUpdate() {
		if (commandModule != null && plan != null) {
			float ox = locX + (ShipPlan.GetModuleWidth(moduleType) - 1) / 2f - plan.commandModuleX;
			float oy = locY + (ShipPlan.GetModuleHeight(moduleType) - 1) / 2f - plan.commandModuleY;
			float angle = commandModule.transform.eulerAngles.z * Mathf.PI / 180f;
			float sin = Mathf.Sin(angle);
			float cos = Mathf.Cos(angle);
			Vector3 cmPos = commandModule.transform.position;
			transform.position = new Vector3(cmPos.x + (ox * cos - oy * sin) * GameSpace.GRID_SIZE,
				cmPos.y + (ox * sin + oy * cos) * GameSpace.GRID_SIZE, transform.position.z);
		}
		base.GameUpdate();
	}

	public override void DestroyUnit(bool editMode = false) {
		if (dead) return;
		if (plan != null) {
			SetFootprint(null, this);
		}
		if (!editMode) {
			GameSpace.instance.effectPool.GetEffect(transform.position).Play();
		}
		base.DestroyUnit(editMode);
	}
}
