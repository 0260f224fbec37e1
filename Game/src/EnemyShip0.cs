using System.Collections.Generic;

/// <summary>
/// An enemy ship plan: an 8x5 hull with its command centre at (3,2) and its modules fixed, since
/// enemy ships come from no design. It sets its own energy production rate and command module cost.
/// </summary>
public class EnemyShip0 : ShipPlan {

	/// <summary>[x,y] grid of HullSection.HullType values, one inner row per column x, from y = 0 up.</summary>
	static int[,] hull = new int[,] {
		{0,1,1,1,0},
		{4,1,1,1,3},
		{1,1,1,1,1},
		{1,1,1,1,1},
		{1,1,1,1,1},
		{1,1,1,1,1},
		{5,1,1,1,2},
		{0,1,9,1,0}
	};

	public EnemyShip0() : base((int[,])hull.Clone(), 3, 2) {
		ENEMY_ENERGY_PROD_RATE = 0.5f;
		CM_BUILD_COST = 10;
		AddModulePlan(ModuleType.ENGINE, 0, 1);
		AddModulePlan(ModuleType.CANNON, 5, 2);
	}

	public override string GetDataName() {
		return "EnemyShip0";
	}
}
