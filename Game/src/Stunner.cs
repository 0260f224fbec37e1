using System.Collections.Generic;
using UnityEngine;
using NBT;
using NBT.Tags;

/// <summary>
/// A stunner shot fired by an emitter's stunner wave. It flies at SPEED straight to its target ship
/// and, on reaching it, stuns it for STUN_TICKS and is used up. It fizzles when the target is gone.
/// </summary>
public class Stunner : UnitManager {
	/// <summary>World units per tick.</summary>
	public float SPEED = 0.5f;
	/// <summary>Reach in cells.</summary>
	public float HIT_CELLS = 1.5f;
	/// <summary>Ticks the target stays stunned (5 seconds).</summary>
	public int STUN_TICKS = 150;

	public UnitManager target;
	int targetUID;

	/// <summary>A random live command module whose side is the given one, or null if there is none.</summary>
	public static object FindTarget(bool side) {
		List<CommandModule> candidates = new List<CommandModule>();
		foreach (CommandModule cm in GameSpace.instance.commandModules) {
			if (!cm.dead && cm.enemy == side) candidates.Add(cm);
		}
		if (candidates.Count == 0) return null;
		return candidates[UnityEngine.Random.Range(0, candidates.Count)];
	}

	public static Stunner CreateStunner(Vector3 pos, object target) {
		GameObject go = new GameObject("Stunner");
		Stunner s = go.AddComponent<Stunner>();
		s.SetPosition(pos);
		s.target = target as UnitManager;
		return s;
	}

	public override void GameUpdate() {
		base.GameUpdate();
		if (target == null || target.dead) {
			DestroyUnit(true);
			return;
		}
		Vector3 d = target.transform.position - transform.position;
		d.z = 0;
		float len = d.magnitude;
		float reach = HIT_CELLS * GameSpace.GRID_SIZE;
		if (len <= reach) {
			CommandModule cm = target as CommandModule;
			if (cm != null) {
				cm.Stun(STUN_TICKS);
			}
			DestroyUnit(true);
			return;
		}
		transform.position += d * (Mathf.Min(SPEED, len) / len);
	}

	public override string GetDataName() {
		return "Stunner";
	}

	public override void ReadData(Tag tag) {
		base.ReadData(tag);
		targetUID = (int)tag["tg"];
	}

	/// <summary>The target is looked up once every unit is loaded.</summary>
	public override void ReadDataLate() {
		base.ReadDataLate();
		target = UnitManager.GetUnitByUID(targetUID);
	}

	/// <summary>Adds "tg", the target's UID (-1 for none), to UnitManager's keys.</summary>
	public override TagCompound WriteData() {
		TagCompound tag = base.WriteData();
		tag.Add("tg", new TagInt(target != null && !target.dead ? target.UID : -1));
		return tag;
	}
}
