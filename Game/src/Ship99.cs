using System.Collections.Generic;

/// <summary>
/// Preset "Custom": a 3x3 hull with the command module centred on (1,1).
/// The default and custom design: the command module alone on a 3x3 hull, as BuildShipData.DefaultData.
/// The statics are read by BuildShipContainer.shipType and ShipBrowserPanel; they must not be changed.
/// </summary>
public class Ship99 : ShipPlan {

	public static string shipName = "Custom";

	/// <summary>[x,y] grid of HullSection.HullType values, one inner row per column x, from y = 0 up.</summary>
	public static int[,] shipPlan = new int[,] {
		{1,1,1},
		{1,1,1},
		{1,1,1}
	};

	/// <summary>Centre of the 3x3 command footprint.</summary>
	public static int commandCenterX = 1;
	public static int commandCenterY = 1;

	/// <summary>The plan owns a copy of the preset hull.</summary>
	public Ship99() : base((int[,])shipPlan.Clone(), commandCenterX, commandCenterY) {
	}

	/// <summary>A new list on each call, so callers may change it. Positions are lower-left cells.</summary>
	public static List<ShipPlan.ModulePlan> GetDefaultModules() {
		List<ShipPlan.ModulePlan> modules = new List<ShipPlan.ModulePlan>();
		return modules;
	}

	public override string GetDataName() {
		return "Ship99";
	}
}
