using System.Collections.Generic;

/// <summary>
/// Preset "Monitor": a 15x9 hull with the command module centred on (7,4).
/// The statics are read by BuildShipContainer.shipType and ShipBrowserPanel; they must not be changed.
/// </summary>
public class Ship7 : ShipPlan {

	public static string shipName = "Monitor";

	/// <summary>[x,y] grid of HullSection.HullType values, one inner row per column x, from y = 0 up.</summary>
	public static int[,] shipPlan = new int[,] {
		{0,11,11,11,11,11,11,11,0},
		{4,1,1,1,1,1,1,1,3},
		{11,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,11},
		{5,1,1,1,1,1,1,1,2},
		{0,1,1,1,1,1,1,1,0},
		{0,5,1,1,1,1,1,2,0}
	};

	/// <summary>Centre of the 3x3 command footprint.</summary>
	public static int commandCenterX = 7;
	public static int commandCenterY = 4;

	/// <summary>The plan owns a copy of the preset hull.</summary>
	public Ship7() : base((int[,])shipPlan.Clone(), commandCenterX, commandCenterY) {
	}

	/// <summary>A new list on each call, so callers may change it. Positions are lower-left cells.</summary>
	public static List<ShipPlan.ModulePlan> GetDefaultModules() {
		List<ShipPlan.ModulePlan> modules = new List<ShipPlan.ModulePlan>();
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.ENGINE, 1, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.ENGINE, 1, 5));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.REACTOR, 3, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.SHIELD, 3, 5));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.MK7, 9, 2));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 14, 4));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 14, 3));
		return modules;
	}

	public override string GetDataName() {
		return "Ship7";
	}
}
