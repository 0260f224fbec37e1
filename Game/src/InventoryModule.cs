using UnityEngine;

/// <summary>
/// One module placed in the ship editor's inventory; ShipPlan costs a set of them by type.
/// </summary>
public class InventoryModule : MonoBehaviour {
	public ShipPlan.ModuleType moduleType;
}
