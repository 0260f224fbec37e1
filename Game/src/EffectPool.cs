using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses one kind of animated effect (an explosion, say). GetEffect hands out a pooled effect or a new copy of the
/// prefab; when its animation ends the effect hides itself and comes back through PoolEffect.
/// </summary>
public class EffectPool : MonoBehaviour {
	// The effect copied when the pool is empty.
	public EffectManager effectPrefab;

	private Stack<EffectManager> pooled = new Stack<EffectManager>();

	/// <summary>
	/// An effect placed at position and linked to this pool; call its Play() to show it.
	/// </summary>
	public EffectManager GetEffect(Vector3 position) {
		EffectManager effect;
		if (pooled.Count > 0) {
			effect = pooled.Pop();
		} else {
			effect = Instantiate(effectPrefab);
		}
		effect.pool = this;
		effect.transform.position = position;
		return effect;
	}

	/// <summary>
	/// Takes back a finished effect (EffectManager has already hidden it) for a later GetEffect.
	/// </summary>
	public void PoolEffect(EffectManager effect) {
		pooled.Push(effect);
	}
}
