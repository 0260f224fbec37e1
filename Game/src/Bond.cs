using UnityEngine;

/// <summary>
/// A spring between two particles that pulls them toward restLength apart. It goes when either
/// particle dies, or, with breakOnStretch, when stretched past BREAK_STRETCH times its rest length.
/// </summary>
public class Bond {
	/// <summary>Share of the length error corrected per tick at STIFFNESS 1.</summary>
	public const float SPRING = 0.1f;
	public const float BREAK_STRETCH = 2.0f;

	public Particle a;
	public Particle b;
	public float restLength;
	public float STIFFNESS = 1.0f;
	public bool breakOnStretch = true;
	/// <summary>Drawn on the map.</summary>
	public bool visible;

	public Bond(Particle a, Particle b, bool visible, float restLength) {
		this.a = a;
		this.b = b;
		this.visible = visible;
		this.restLength = restLength;
	}

	/// <summary>
	/// Pushes the two velocities toward the rest length, equally and oppositely. Returns false when
	/// the bond is gone.
	/// </summary>
	public bool GameUpdate() {
		if (!a.alive || !b.alive) return false;
		Vector3 d = b.position - a.position;
		float len = d.magnitude;
		if (breakOnStretch && len > restLength * BREAK_STRETCH) return false;
		if (len > 0) {
			Vector3 corr = d * ((len - restLength) / len * 0.5f * STIFFNESS * SPRING);
			a.velocity += corr;
			b.velocity -= corr;
		}
		return true;
	}
}
