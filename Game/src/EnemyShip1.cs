using System.Collections.Generic;

/// <summary>
/// An enemy ship plan: a 10x7 hull with its command centre at (4,3) and its modules fixed, since
/// enemy ships come from no design. It sets its own energy production rate and command module cost.
/// </summary>
public class EnemyShip1 : ShipPlan {

	/// <summary>[x,y] grid of HullSection.HullType values, one inner row per column x, from y = 0 up.</summary>
	static int[,] hull = new int[,] {
		{1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1},
		{4,1,1,1,1,1,3},
		{1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1},
		{1,1,1,1,1,1,1},
		{5,1,1,1,1,1,2},
		{0,1,1,9,1,1,0}
	};

	public EnemyShip1() : base((int[,])hull.Clone(), 4, 3) {
		ENEMY_ENERGY_PROD_RATE = 1.0f;
		CM_BUILD_COST = 20;
		AddModulePlan(ModuleType.ENGINE, 0, 0);
		AddModulePlan(ModuleType.ENGINE, 0, 4);
		AddModulePlan(ModuleType.MISSILELAUNCHER, 6, 1);
		AddModulePlan(ModuleType.MISSILELAUNCHER, 6, 4);
		AddModulePlan(ModuleType.PARTICLEBEAM, 8, 3);
	}

	public override string GetDataName() {
		return "EnemyShip1";
	}
}
