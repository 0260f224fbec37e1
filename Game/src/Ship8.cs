using System.Collections.Generic;

/// <summary>
/// Preset "Headquarters": a 13x11 hull with the command module centred on (2,5).
/// The headquarters ship ("Prebuilt" in the build list, "HQ" in the browser): a HEADQUARTERS
/// module inside an armoured hull.
/// The statics are read by BuildShipContainer.shipType and ShipBrowserPanel; they must not be changed.
/// </summary>
public class Ship8 : ShipPlan {

	public static string shipName = "Headquarters";

	/// <summary>[x,y] grid of HullSection.HullType values, one inner row per column x, from y = 0 up.</summary>
	public static int[,] shipPlan = new int[,] {
		{4,11,11,11,11,11,11,11,11,11,3},
		{11,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,11},
		{11,1,1,1,1,1,1,1,1,1,11},
		{5,11,11,11,11,11,11,11,11,11,2}
	};

	/// <summary>Centre of the 3x3 command footprint.</summary>
	public static int commandCenterX = 2;
	public static int commandCenterY = 5;

	/// <summary>The plan owns a copy of the preset hull.</summary>
	public Ship8() : base((int[,])shipPlan.Clone(), commandCenterX, commandCenterY) {
	}

	/// <summary>A new list on each call, so callers may change it. Positions are lower-left cells.</summary>
	public static List<ShipPlan.ModulePlan> GetDefaultModules() {
		List<ShipPlan.ModulePlan> modules = new List<ShipPlan.ModulePlan>();
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.HEADQUARTERS, 4, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.REACTOR, 9, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.TANK, 9, 4));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PORT, 9, 7));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.TANK, 1, 7));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.CANNON, 1, 1));
		modules.Add(new ShipPlan.ModulePlan(ShipPlan.ModuleType.PARTICLEBEAM, 12, 5));
		return modules;
	}

	public override string GetDataName() {
		return "Ship8";
	}
}
