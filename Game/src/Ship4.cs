using System.Collections.Generic;

/// <summary>
/// Preset "Corvette": a 14x9 hull with the command module centred on (5,4).
/// The statics are read by BuildShipContainer.shipType and ShipBrowserPanel; they must not be changed.
/// </summary>
public class Ship4 : ShipPlan {

	public static string shipName = "Corvette";

	/// <summary>[x,y] grid of HullSection.HullType values, one inner row per column x, from y = 0 up.</summary>
	public static int[,] shipPlan = new int[,] {
		{0,1,1,1,1,1,1,1,0},
		{4,1,1,1,1,1,1,1,3},
		{1,1,1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1,1,1},
		{5,1,1,1,1,1,1,1,2},
		{0,5,1,1,1,1,1,2,0},
		{0,0,5,1,1,1,2,0,0}
	};

	/// <summary>Centre of the 3x3 command footprint.</summary>
	public static int commandCenterX = 5;
	public static int commandCenterY = 4;

	/// <summary>The plan owns a copy of the preset hull.</summary>
	public Ship4() : base((int[,])shipPlan.Clone(), commandCenterX, commandCenterY) {
	}

	/// <summary>A new list on each call, so callers may change it. Positions are lower-left cells.</summary>
	public static List<ShipPlan.ModulePlan> GetDefaultModules() {
		List<ShipPlan.ModulePlan> modules = new List<ShipPlan.ModulePlan>();
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.ENGINE, 0, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.ENGINE, 0, 5));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.TANK, 2, 0));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.SHIELD, 2, 6));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.LATHE, 8, 3));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 11, 4));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.CANNON, 8, 6));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.CANNON, 8, 1));
		return modules;
	}

	public override string GetDataName() {
		return "Ship4";
	}
}
