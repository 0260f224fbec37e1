using System.Collections.Generic;

/// <summary>
/// Preset "Skiff": a 9x5 hull with the command module centred on (3,2).
/// The statics are read by BuildShipContainer.shipType and ShipBrowserPanel; they must not be changed.
/// </summary>
public class Ship0 : ShipPlan {

	public static string shipName = "Skiff";

	/// <summary>[x,y] grid of HullSection.HullType values, one inner row per column x, from y = 0 up.</summary>
	public static int[,] shipPlan = new int[,] {
		{0,1,1,1,0},
		{4,1,1,1,3},
		{1,1,1,1,1},
		{1,1,1,1,1},
		{1,1,1,1,1},
		{1,1,1,1,1},
		{1,1,1,1,1},
		{5,1,1,1,2},
		{0,5,1,2,0}
	};

	/// <summary>Centre of the 3x3 command footprint.</summary>
	public static int commandCenterX = 3;
	public static int commandCenterY = 2;

	/// <summary>The plan owns a copy of the preset hull.</summary>
	public Ship0() : base((int[,])shipPlan.Clone(), commandCenterX, commandCenterY) {
	}

	/// <summary>A new list on each call, so callers may change it. Positions are lower-left cells.</summary>
	public static List<ShipPlan.ModulePlan> GetDefaultModules() {
		List<ShipPlan.ModulePlan> modules = new List<ShipPlan.ModulePlan>();
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.ENGINE, 0, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.CANNON, 5, 2));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 5, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 6, 1));
		return modules;
	}

	public override string GetDataName() {
		return "Ship0";
	}
}
