using System.Collections.Generic;

/// <summary>
/// Preset "Tender": a 15x9 hull with the command module centred on (6,4).
/// The statics are read by BuildShipContainer.shipType and ShipBrowserPanel; they must not be changed.
/// </summary>
public class Ship9 : ShipPlan {

	public static string shipName = "Tender";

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
		{1,1,1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1,1,1},
		{5,5,1,1,1,1,1,2,2},
		{0,0,5,1,1,1,2,0,0}
	};

	/// <summary>Centre of the 3x3 command footprint.</summary>
	public static int commandCenterX = 6;
	public static int commandCenterY = 4;

	/// <summary>The plan owns a copy of the preset hull.</summary>
	public Ship9() : base((int[,])shipPlan.Clone(), commandCenterX, commandCenterY) {
	}

	/// <summary>A new list on each call, so callers may change it. Positions are lower-left cells.</summary>
	public static List<ShipPlan.ModulePlan> GetDefaultModules() {
		List<ShipPlan.ModulePlan> modules = new List<ShipPlan.ModulePlan>();
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.ENGINE, 0, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.ENGINE, 0, 5));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.TANK, 2, 0));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PORT, 2, 6));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.CARGODRONE, 8, 0));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.CARGODRONE, 8, 6));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 10, 4));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 11, 4));
		return modules;
	}

	public override string GetDataName() {
		return "Ship9";
	}
}
