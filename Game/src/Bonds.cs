using System.Collections.Generic;
using UnityEngine;
using NBT;
using NBT.Tags;

/// <summary>
/// All bonds between particles. GameSpace ticks them after the particles have moved.
/// </summary>
public class Bonds : MonoBehaviour {
	public static Bonds instance;

	public List<Bond> bonds = new List<Bond>();

	void Awake() {
		instance = this;
	}

	public Bond CreateBond(Particle a, Particle b, bool visible, float restLength) {
		Bond bond = new Bond(a, b, visible, restLength);
		bonds.Add(bond);
		return bond;
	}

	public void GameUpdate() {
		bonds.RemoveAll(bond => !bond.GameUpdate());
	}

	/// <summary>Key "l": one compound per bond, its particles by UID ("a", "b").</summary>
	public TagCompound WriteData() {
		TagCompound tag = new TagCompound();
		TagList list = new TagList(Tag.TAG_COMPOUND);
		foreach (Bond bond in bonds) {
			TagCompound t = new TagCompound();
			t.Add("a", new TagInt(bond.a.UID));
			t.Add("b", new TagInt(bond.b.UID));
			t.Add("r", new TagFloat(bond.restLength));
			t.Add("s", new TagFloat(bond.STIFFNESS));
			t.Add("bs", new TagByte(bond.breakOnStretch ? (byte)1 : (byte)0));
			t.Add("v", new TagByte(bond.visible ? (byte)1 : (byte)0));
			list.Add(t);
		}
		tag.Add("l", list);
		return tag;
	}

	/// <summary>Particles must be loaded first.</summary>
	public void ReadData(Tag tag) {
		bonds.Clear();
		foreach (Tag t in (TagList)tag["l"]) {
			Particle a = Particles.instance.GetParticleByUIDLoad((int)t["a"]);
			Particle b = Particles.instance.GetParticleByUIDLoad((int)t["b"]);
			Bond bond = CreateBond(a, b, (byte)t["v"] != 0, (float)t["r"]);
			bond.STIFFNESS = (float)t["s"];
			bond.breakOnStretch = (byte)t["bs"] != 0;
		}
	}
}
