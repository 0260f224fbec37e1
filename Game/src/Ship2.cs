using System.Collections.Generic;

/// <summary>
/// Preset "Cutter": a 13x6 hull with the command module centred on (5,3).
/// The statics are read by BuildShipContainer.shipType and ShipBrowserPanel; they must not be changed.
/// </summary>
public class Ship2 : ShipPlan {

	public static string shipName = "Cutter";

	/// <summary>[x,y] grid of HullSection.HullType values, one inner row per column x, from y = 0 up.</summary>
	public static int[,] shipPlan = new int[,] {
		{1,1,1,1,1,1},
		{1,1,1,1,1,1},
		{4,1,1,1,1,3},
		{1,1,1,1,1,1},
		{1,1,1,1,1,1},
		{1,1,1,1,1,1},
		{1,1,1,1,1,1},
		{1,1,1,1,1,1},
		{1,1,1,1,1,1},
		{1,1,1,1,1,1},
		{1,1,1,1,1,1},
		{5,1,1,1,1,2},
		{0,5,1,1,2,0}
	};

	/// <summary>Centre of the 3x3 command footprint.</summary>
	public static int commandCenterX = 5;
	public static int commandCenterY = 3;

	/// <summary>The plan owns a copy of the preset hull.</summary>
	public Ship2() : base((int[,])shipPlan.Clone(), commandCenterX, commandCenterY) {
	}

	/// <summary>A new list on each call, so callers may change it. Positions are lower-left cells.</summary>
	public static List<ShipPlan.ModulePlan> GetDefaultModules() {
		List<ShipPlan.ModulePlan> modules = new List<ShipPlan.ModulePlan>();
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.ENGINE, 0, 0));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.ENGINE, 0, 3));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 3, 0));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 3, 5));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.MISSILELAUNCHER, 8, 3));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.MISSILELAUNCHER, 8, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 10, 2));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 10, 3));
		return modules;
	}

	public override string GetDataName() {
		return "Ship2";
	}
}
