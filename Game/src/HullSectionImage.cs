using UnityEngine;

/// <summary>
/// One hull cell's image in the ship editor; ShipPlan costs an editor hull from these cells' types.
/// </summary>
public class HullSectionImage : MonoBehaviour {
	public HullSection.HullType hullType;
}
