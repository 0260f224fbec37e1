using System.Collections.Generic;

/// <summary>
/// Preset "Bastion": a 19x14 hull with the command module centred on (10,7).
/// The statics are read by BuildShipContainer.shipType and ShipBrowserPanel; they must not be changed.
/// </summary>
public class Ship10 : ShipPlan {

	public static string shipName = "Bastion";

	/// <summary>[x,y] grid of HullSection.HullType values, one inner row per column x, from y = 0 up.</summary>
	public static int[,] shipPlan = new int[,] {
		{0,11,11,11,11,11,11,11,11,11,11,11,11,0},
		{4,1,1,1,1,1,1,1,1,1,1,1,1,3},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,1,1,1,11},
		{5,1,1,1,1,1,1,1,1,1,1,1,1,2},
		{0,11,11,11,11,11,11,11,11,11,11,11,11,0}
	};

	/// <summary>Centre of the 3x3 command footprint.</summary>
	public static int commandCenterX = 10;
	public static int commandCenterY = 7;

	/// <summary>The plan owns a copy of the preset hull.</summary>
	public Ship10() : base((int[,])shipPlan.Clone(), commandCenterX, commandCenterY) {
	}

	/// <summary>A new list on each call, so callers may change it. Positions are lower-left cells.</summary>
	public static List<ShipPlan.ModulePlan> GetDefaultModules() {
		List<ShipPlan.ModulePlan> modules = new List<ShipPlan.ModulePlan>();
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.FIGHTERBASE, 2, 10));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.ENGINE, 1, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.ENGINE, 1, 5));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.REACTOR, 3, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.SHIELD, 3, 5));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.SHIELD, 13, 5));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.TANK, 13, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.CANNON, 7, 3));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.CANNON, 7, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.CANNON, 11, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.MISSILELAUNCHER, 16, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.MISSILELAUNCHER, 16, 5));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 13, 8));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 14, 8));
		return modules;
	}

	public override string GetDataName() {
		return "Ship10";
	}
}
