using UnityEngine;

/// <summary>
/// A unit's lathe: the builder weapon. Units tell it how to treat them through
/// UnitManager.latheFireMode.
/// </summary>
public class LatheWeapon : MonoBehaviour {
	/// <summary>OTHER: a unit the lathe handles in its own way (emitters); UNIT: any other unit.</summary>
	public enum FIRE_MODE { OTHER, UNIT }

	/// <summary>Structure built per tick by this lathe.</summary>
	public float STRUC_BUILD_RATE = 1.0f / 30.0f;
}
