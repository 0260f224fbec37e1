using System.Collections.Generic;
using UnityEngine;
using NBT;
using NBT.Tags;

/// <summary>
/// The particle pool. It has MAX_PARTICLES slots; quadStack holds the free ones, so its Count is
/// how many more particles can be made. Each particle made gets a new UID.
/// </summary>
public class Particles : MonoBehaviour {
	public static Particles instance;

	public int MAX_PARTICLES = 10000;
	/// <summary>Free slots; the next particle takes the top one.</summary>
	public Stack<int> quadStack;
	/// <summary>Live particle in each slot, or null.</summary>
	public Particle[] particles;
	public int nextUID = 1;

	Dictionary<int, Particle> byUID = new Dictionary<int, Particle>();
	/// <summary>Set by ReadData: owners and targets are looked up on the next tick.</summary>
	bool linksPending;

	void Awake() {
		instance = this;
		Clear();
	}

	/// <summary>Frees every slot.</summary>
	void Clear() {
		particles = new Particle[MAX_PARTICLES];
		quadStack = new Stack<int>(MAX_PARTICLES);
		for (int i = MAX_PARTICLES - 1; i >= 0; i--) {
			quadStack.Push(i);
		}
		byUID.Clear();
	}

	/// <summary>
	/// Makes a particle at a world position with default settings (the owner sets the rest), and counts
	/// it in the owner's particleCreationCount. Returns null when the pool is full.
	/// </summary>
	public Particle CreateParticle(float x, float y, Vector2 vel, Particle.ParticleType particleType, bool enemy, UnitManager owner) {
		if (quadStack.Count == 0) return null;
		Particle p = new Particle();
		p.index = quadStack.Pop();
		p.UID = nextUID++;
		p.alive = true;
		p.particleType = particleType;
		p.enemy = enemy;
		p.owner = owner;
		p.position = new Vector3(x, y, 0);
		p.spawnPosition = p.position;
		p.velocity = new Vector3(vel.x, vel.y, 0);
		p.MAX_DELTA = GameSpace.instance.DEFAULT_MAX_DELTA;
		p.health = GameSpace.instance.particle0Health;
		particles[p.index] = p;
		byUID[p.UID] = p;
		owner.particleCreationCount++;
		return p;
	}

	/// <summary>Same as CreateParticle, at the origin of a grid cell.</summary>
	public Particle CreateParticleGameSpaceCoords(int cellX, int cellY, Vector2 vel, Particle.ParticleType particleType, bool enemy, UnitManager owner) {
		return CreateParticle(cellX * GameSpace.GRID_SIZE, cellY * GameSpace.GRID_SIZE, vel, particleType, enemy, owner);
	}

	/// <summary>Returns the particle's slot to the pool. Its bonds go on Bonds' next tick.</summary>
	public void DestroyParticle(Particle p) {
		p.alive = false;
		particles[p.index] = null;
		byUID.Remove(p.UID);
		quadStack.Push(p.index);
	}

	/// <summary>The live particle with this UID (after a load, the saved UID), or null.</summary>
	public Particle GetParticleByUIDLoad(int uid) {
		return byUID.GetValueOrDefault(uid);
	}

	void ResolveLinks() {
		if (linksPending) {
			linksPending = false;
			foreach (Particle p in particles) {
				if (p != null) p.ResolveLinks();
			}
		}
	}

	public void GameUpdate() {
		ResolveLinks();
		for (int i = 0; i < particles.Length; i++) {
			Particle p = particles[i];
			if (p != null && !p.GameUpdate()) {
				DestroyParticle(p);
			}
		}
	}

	/// <summary>Keys: "n" next UID, "l" list of the live particles.</summary>
	public TagCompound WriteData() {
		ResolveLinks();
		TagCompound tag = new TagCompound();
		tag.Add("n", new TagInt(nextUID));
		TagList list = new TagList(Tag.TAG_COMPOUND);
		foreach (Particle p in particles) {
			if (p != null) list.Add(p.WriteData());
		}
		tag.Add("l", list);
		return tag;
	}

	/// <summary>
	/// Replaces every particle with the saved ones, keeping their UIDs. Owners and targets are looked
	/// up by UID on the next GameUpdate, when the units have been loaded.
	/// </summary>
	public void ReadData(Tag tag) {
		Clear();
		nextUID = (int)tag["n"];
		foreach (Tag pTag in (TagList)tag["l"]) {
			Particle p = new Particle();
			p.ReadData(pTag);
			p.index = quadStack.Pop();
			p.alive = true;
			particles[p.index] = p;
			byUID[p.UID] = p;
		}
		linksPending = true;
	}
}
