using UnityEngine;
using NBT;
using NBT.Tags;

/// <summary>
/// Base of every map unit (emitters, ships and their modules, stunners, pickups). A unit registers
/// itself with GameSpace in Awake, takes a UID, and is ticked by GameSpace through GameUpdate. Its
/// cell is worked out from its position as (int)(position / GameSpace.GRID_SIZE).
/// </summary>
public class UnitManager : MonoBehaviour {
	public int UID;
	public float maxHealth = 1.0f;
	public float health;
	public bool moveable = true;
	public bool isBuilding;
	/// <summary>A hostile goal unit; the mission counts these.</summary>
	public bool isGoal;
	/// <summary>When false, Damage still reports zero health but leaves the unit alive.</summary>
	public bool destroyOnZeroHealth = true;
	public bool dead;
	/// <summary>Set while this unit's particles flagged returnWhenOwnerRecalls should come back.</summary>
	public bool recallChildParticles;
	public LatheWeapon latheWeapon;
	/// <summary>How a lathe treats this unit.</summary>
	public LatheWeapon.FIRE_MODE latheFireMode = LatheWeapon.FIRE_MODE.UNIT;
	/// <summary>Current cell, and the cell of the previous tick.</summary>
	public int gameSpaceX;
	public int gameSpaceY;
	public int lastGameSpaceX;
	public int lastGameSpaceY;
	/// <summary>Game ticks this unit has run; the first GameUpdate makes it 1.</summary>
	public int updateCount;
	/// <summary>Particles this unit has made (Particles.CreateParticle counts them).</summary>
	public int particleCreationCount;
	/// <summary>The tag ReadData got, kept for ReadDataLate.</summary>
	[System.NonSerialized]
	public Tag lateData;

	private bool _enemy;
	public virtual bool enemy {
		get { return _enemy; }
		set { _enemy = value; }
	}

	private bool _latheCanTarget = true;
	public virtual bool latheCanTarget {
		get { return _latheCanTarget; }
		set { _latheCanTarget = value; }
	}

	/// <summary>
	/// Starts at full health, takes its cell from the current position and, inside a game, joins
	/// GameSpace.units with the next UID.
	/// </summary>
	public virtual void Awake() {
		health = maxHealth;
		UpdateCell();
		lastGameSpaceX = gameSpaceX;
		lastGameSpaceY = gameSpaceY;
		if (GameSpace.instance != null) {
			GameSpace.instance.units.Add(this);
			UID = GameSpace.instance.nextUID++;
		}
	}

	public virtual void Start() {
	}

	public virtual void Update() {
	}

	/// <summary>
	/// One game tick: counts the tick and moves the current cell to lastGameSpaceX/Y before working
	/// out the new one.
	/// </summary>
	public virtual void GameUpdate() {
		updateCount++;
		lastGameSpaceX = gameSpaceX;
		lastGameSpaceY = gameSpaceY;
		UpdateCell();
	}

	void UpdateCell() {
		gameSpaceX = (int)(transform.position.x / GameSpace.GRID_SIZE);
		gameSpaceY = (int)(transform.position.y / GameSpace.GRID_SIZE);
	}

	/// <summary>
	/// Places the unit and makes that its current and previous cell (for creating or loading units).
	/// </summary>
	public void SetPosition(Vector3 position) {
		transform.position = position;
		UpdateCell();
		lastGameSpaceX = gameSpaceX;
		lastGameSpaceY = gameSpaceY;
	}

	/// <summary>
	/// Returns true when health reaches zero; the unit is then destroyed only if destroyOnZeroHealth
	/// is set. A dead unit takes no damage.
	/// </summary>
	public virtual bool Damage(float amt) {
		if (dead) return false;
		health -= amt;
		if (health <= 0) {
			health = 0;
			if (destroyOnZeroHealth) {
				DestroyUnit();
			}
			return true;
		}
		return false;
	}

	public virtual void DestroyUnit(bool editMode = false) {
		if (dead) return;
		dead = true;
		if (GameSpace.instance != null) {
			GameSpace.instance.units.Remove(this);
		}
		Destroy(gameObject);
	}

	/// <summary>Makes a new unit of this kind at the cell; kinds that cannot be copied return null.</summary>
	public virtual UnitManager CreateClonedUnit(int cellX, int cellY) {
		return null;
	}

	/// <summary>Copies the side, health and flags to a unit made by CreateClonedUnit.</summary>
	public virtual void CloneUnitSettings(UnitManager um) {
		um.enemy = enemy;
		um.maxHealth = maxHealth;
		um.health = health;
		um.isGoal = isGoal;
		um.latheCanTarget = latheCanTarget;
	}

	/// <summary>The name a mission file stores for this kind; null means the unit is not saved on its own.</summary>
	public virtual string GetDataName() {
		return null;
	}

	public virtual void ReadData(Tag tag) {
		UID = (int)tag["uid"];
		transform.position = new Vector3((float)tag["ux"], (float)tag["uy"], (float)tag["uz"]);
		gameSpaceX = (int)tag["gx"];
		gameSpaceY = (int)tag["gy"];
		lastGameSpaceX = gameSpaceX;
		lastGameSpaceY = gameSpaceY;
		maxHealth = (float)tag["umh"];
		health = (float)tag["uh"];
		enemy = (byte)tag["ue"] != 0;
		latheCanTarget = (byte)tag["ult"] != 0;
		isGoal = (byte)tag["ug"] != 0;
		isBuilding = (byte)tag["ub"] != 0;
		updateCount = (int)tag["uc"];
		particleCreationCount = (int)tag["upc"];
	}

	public virtual void ReadDataLate() {
	}

	/// <summary>
	/// The base keys all start with u or g (uid, ux/uy/uz, gx/gy, umh, uh, ue, ult, ug, ub, uc, upc),
	/// so they do not meet the keys the subclasses add.
	/// </summary>
	public virtual TagCompound WriteData() {
		TagCompound tag = new TagCompound();
		tag.Add("uid", new TagInt(UID));
		Vector3 p = transform.position;
		tag.Add("ux", new TagFloat(p.x));
		tag.Add("uy", new TagFloat(p.y));
		tag.Add("uz", new TagFloat(p.z));
		tag.Add("gx", new TagInt(gameSpaceX));
		tag.Add("gy", new TagInt(gameSpaceY));
		tag.Add("umh", new TagFloat(maxHealth));
		tag.Add("uh", new TagFloat(health));
		tag.Add("ue", new TagByte(enemy ? (byte)1 : (byte)0));
		tag.Add("ult", new TagByte(latheCanTarget ? (byte)1 : (byte)0));
		tag.Add("ug", new TagByte(isGoal ? (byte)1 : (byte)0));
		tag.Add("ub", new TagByte(isBuilding ? (byte)1 : (byte)0));
		tag.Add("uc", new TagInt(updateCount));
		tag.Add("upc", new TagInt(particleCreationCount));
		return tag;
	}

	/// <summary>The live unit with this UID, or null.</summary>
	public static UnitManager GetUnitByUID(int uid) {
		if (GameSpace.instance == null) return null;
		foreach (UnitManager u in GameSpace.instance.units) {
			if (u.UID == uid && !u.dead) return u;
		}
		return null;
	}
}
