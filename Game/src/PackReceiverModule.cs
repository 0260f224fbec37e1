using UnityEngine;

/// <summary>
/// The command module's energy intake (CommandModule.packReceiverModule, on a child object). Once
/// the command module is built and not stunned, it adds RECEIVE_RATE energy per tick to the
/// module's energyStore, up to MAX_ENERGY; an enemy ship whose plan sets ENEMY_ENERGY_PROD_RATE
/// receives that per tick instead.
/// </summary>
public class PackReceiverModule : Module {
	public float MAX_ENERGY = 100f;
	public float RECEIVE_RATE = 0.1f;

	public override void GameUpdate() {
		base.GameUpdate();
		CommandModule cm = commandModule;
		if (cm.dead || cm.isBuilding || cm.stunTicks > 0 || cm.shipPlan == null) return;
		float rate = RECEIVE_RATE;
		if (cm.enemy && cm.shipPlan.ENEMY_ENERGY_PROD_RATE > 0) {
			rate = cm.shipPlan.ENEMY_ENERGY_PROD_RATE;
		}
		cm.energyStore = Mathf.Min(MAX_ENERGY, cm.energyStore + rate);
	}
}
