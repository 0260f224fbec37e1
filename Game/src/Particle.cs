using UnityEngine;
using NBT;
using NBT.Tags;

/// <summary>
/// One pooled particle (made by Particles.CreateParticle). It drifts with the force field, steers
/// toward its target, or back to its owner when recalled, and hits opposing units it reaches.
/// Positions are world units; speeds are world units per tick, capped at MAX_DELTA.
/// </summary>
public class Particle {
	/// <summary>
	/// Saves store the value as an int, so the numbers are fixed. Normal, Modified and BigBadSwarm are
	/// the map maker's names for the circle, triangle and square kinds (1, 2, 3).
	/// </summary>
	public enum ParticleType {
		FREE = 0,
		CIRCLE = 1,
		TRIANGLE = 2,
		SQUARE = 3,
		Normal = CIRCLE,
		Modified = TRIANGLE,
		BigBadSwarm = SQUARE
	}

	/// <summary>Speed gained toward a target (or the recalling owner) per tick, as a share of MAX_DELTA.</summary>
	public const float STEER = 0.1f;
	/// <summary>Velocity kept from one tick to the next.</summary>
	public const float DAMPING = 0.98f;
	/// <summary>Damage done to an opposing unit on contact.</summary>
	public const float DAMAGE = 0.1f;
	/// <summary>Contact reach in cells.</summary>
	public const float CONTACT_CELLS = 1.5f;

	public int UID;
	/// <summary>Slot in the pool (Particles.quadStack holds the free ones).</summary>
	public int index;
	public bool alive;
	public ParticleType particleType;
	public bool enemy;
	public UnitManager owner;
	public UnitManager target;
	public Vector3 position;
	public Vector3 velocity;
	/// <summary>Where it was made; terminationDistance is measured from here.</summary>
	public Vector3 spawnPosition;
	/// <summary>Ticks lived.</summary>
	public int age;

	public bool destroyAtEdge;
	public bool returnWhenOwnerRecalls;
	public bool destroyOnContact;
	public int plasma;
	/// <summary>World units from the spawn point after which it dies; 0 or less means never.</summary>
	public float terminationDistance;
	/// <summary>Ticks after which it dies; 0 or less means never.</summary>
	public int terminationTime;
	public float MAX_DELTA;
	public float createPlasmaProbability;
	public float health;
	/// <summary>1 means hot.</summary>
	public float temperature;

	/// <summary>UIDs read by ReadData, turned into owner and target by ResolveLinks.</summary>
	int ownerUID = -1;
	int targetUID = -1;

	/// <summary>
	/// With probability targetP the particle gets a target on the other side: with emitterP the
	/// nearest emitter, else with shipP the nearest command module, else the nearest of either. When
	/// the chosen kind has none, the nearest of either is taken; with none at all it stays untargeted.
	/// </summary>
	public void FindTargetObject(float targetP, float shipP, float emitterP) {
		target = null;
		if (targetP <= 0 || UnityEngine.Random.value > targetP) return;
		float r = UnityEngine.Random.value;
		bool emitters = true;
		bool ships = true;
		if (r < emitterP) {
			ships = false;
		} else if (r < emitterP + shipP) {
			emitters = false;
		}
		target = FindNearestOpposing(emitters, ships);
		if (target == null) {
			target = FindNearestOpposing(true, true);
		}
	}

	UnitManager FindNearestOpposing(bool emitters, bool ships) {
		UnitManager best = null;
		float bestDistSq = float.MaxValue;
		if (emitters) {
			foreach (UnitManager u in GameSpace.instance.emitters) {
				Consider(u, ref best, ref bestDistSq);
			}
		}
		if (ships) {
			foreach (UnitManager u in GameSpace.instance.commandModules) {
				Consider(u, ref best, ref bestDistSq);
			}
		}
		return best;
	}

	void Consider(UnitManager u, ref UnitManager best, ref float bestDistSq) {
		if (u == null || u.dead || u.enemy == enemy) return;
		float distSq = (u.transform.position - position).sqrMagnitude;
		if (distSq < bestDistSq) {
			bestDistSq = distSq;
			best = u;
		}
	}

	/// <summary>
	/// One tick of movement. Returns false when the particle is used up (lifetime, distance, edge or
	/// contact) and must go back to the pool.
	/// </summary>
	public bool GameUpdate() {
		age++;
		if (terminationTime > 0 && age >= terminationTime) return false;

		velocity += Fields.instance.GetForce(position);

		if (target != null && target.dead) target = null;
		bool recalled = returnWhenOwnerRecalls && owner != null && !owner.dead && owner.recallChildParticles;
		float reach = CONTACT_CELLS * GameSpace.GRID_SIZE;
		if (recalled) {
			Vector3 d = owner.transform.position - position;
			d.z = 0;
			// It gathers at its owner until the recall ends.
			if (d.sqrMagnitude > reach * reach) {
				Steer(d);
			}
		} else if (target != null) {
			Vector3 d = target.transform.position - position;
			d.z = 0;
			if (d.sqrMagnitude <= reach * reach) {
				target.Damage(DAMAGE);
				if (destroyOnContact) return false;
			}
			Steer(d);
		}

		velocity *= DAMPING;
		float speed = velocity.magnitude;
		if (speed > MAX_DELTA) {
			velocity *= MAX_DELTA / speed;
		}
		position += velocity;

		float w = GameSpace.GRID_WIDTH * GameSpace.GRID_SIZE;
		float h = GameSpace.GRID_HEIGHT * GameSpace.GRID_SIZE;
		if (position.x < 0 || position.y < 0 || position.x >= w || position.y >= h) {
			if (destroyAtEdge) return false;
			// Otherwise it stops at the edge.
			if (position.x < 0) { position.x = 0; velocity.x = 0; }
			if (position.y < 0) { position.y = 0; velocity.y = 0; }
			if (position.x >= w) { position.x = w - 0.001f; velocity.x = 0; }
			if (position.y >= h) { position.y = h - 0.001f; velocity.y = 0; }
		}

		if (terminationDistance > 0 && (position - spawnPosition).sqrMagnitude > terminationDistance * terminationDistance) {
			return false;
		}
		return true;
	}

	void Steer(Vector3 d) {
		float len = d.magnitude;
		if (len > 0) {
			velocity += d * (STEER * MAX_DELTA / len);
		}
	}

	/// <summary>Turns the owner and target UIDs read by ReadData into units; a particle made since keeps its own.</summary>
	public void ResolveLinks() {
		if (ownerUID >= 0) owner = UnitManager.GetUnitByUID(ownerUID);
		if (targetUID >= 0) target = UnitManager.GetUnitByUID(targetUID);
		ownerUID = -1;
		targetUID = -1;
	}

	public TagCompound WriteData() {
		TagCompound tag = new TagCompound();
		tag.Add("u", new TagInt(UID));
		tag.Add("t", new TagInt((int)particleType));
		tag.Add("e", new TagByte(enemy ? (byte)1 : (byte)0));
		tag.Add("o", new TagInt(owner != null && !owner.dead ? owner.UID : -1));
		tag.Add("tg", new TagInt(target != null && !target.dead ? target.UID : -1));
		tag.Add("x", new TagFloat(position.x));
		tag.Add("y", new TagFloat(position.y));
		tag.Add("vx", new TagFloat(velocity.x));
		tag.Add("vy", new TagFloat(velocity.y));
		tag.Add("sx", new TagFloat(spawnPosition.x));
		tag.Add("sy", new TagFloat(spawnPosition.y));
		tag.Add("ag", new TagInt(age));
		tag.Add("dae", new TagByte(destroyAtEdge ? (byte)1 : (byte)0));
		tag.Add("rwr", new TagByte(returnWhenOwnerRecalls ? (byte)1 : (byte)0));
		tag.Add("doc", new TagByte(destroyOnContact ? (byte)1 : (byte)0));
		tag.Add("pl", new TagInt(plasma));
		tag.Add("td", new TagFloat(terminationDistance));
		tag.Add("tt", new TagInt(terminationTime));
		tag.Add("md", new TagFloat(MAX_DELTA));
		tag.Add("cpp", new TagFloat(createPlasmaProbability));
		tag.Add("h", new TagFloat(health));
		tag.Add("tmp", new TagFloat(temperature));
		return tag;
	}

	/// <summary>Owner and target stay unset until ResolveLinks.</summary>
	public void ReadData(Tag tag) {
		UID = (int)tag["u"];
		particleType = (ParticleType)(int)tag["t"];
		enemy = (byte)tag["e"] != 0;
		ownerUID = (int)tag["o"];
		targetUID = (int)tag["tg"];
		owner = null;
		target = null;
		position = new Vector3((float)tag["x"], (float)tag["y"], 0);
		velocity = new Vector3((float)tag["vx"], (float)tag["vy"], 0);
		spawnPosition = new Vector3((float)tag["sx"], (float)tag["sy"], 0);
		age = (int)tag["ag"];
		destroyAtEdge = (byte)tag["dae"] != 0;
		returnWhenOwnerRecalls = (byte)tag["rwr"] != 0;
		destroyOnContact = (byte)tag["doc"] != 0;
		plasma = (int)tag["pl"];
		terminationDistance = (float)tag["td"];
		terminationTime = (int)tag["tt"];
		MAX_DELTA = (float)tag["md"];
		createPlasmaProbability = (float)tag["cpp"];
		health = (float)tag["h"];
		temperature = (float)tag["tmp"];
	}
}
