using UnityEngine;
using NBT;
using NBT.Tags;

/// <summary>
/// A controller object attached to an emitter (GravityWell.emitterController). The well ticks it,
/// saves it under "EmC" and destroys it with itself. It counts the ticks it has run.
/// </summary>
public class EmitterController : MonoBehaviour {
	public int tickCount;

	public void GameUpdate() {
		tickCount++;
	}

	public void DestroyEmitterController() {
		Destroy(gameObject);
	}

	public void ReadData(Tag tag) {
		if (((TagCompound)tag).Contains("tc"))
			tickCount = (int)tag["tc"];
	}

	public Tag WriteData() {
		TagCompound tag = new TagCompound();
		tag.Add("tc", new TagInt(tickCount));
		return tag;
	}
}
