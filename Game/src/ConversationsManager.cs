using UnityEngine;
using System.Collections.Generic;
using NBT.Tags;

/// <summary>The mission's conversations by name; ship pickups name the one to play.</summary>
public class ConversationsManager : MonoBehaviour {
	Dictionary<string, Conversation> conversations = new Dictionary<string, Conversation>();

	public Dictionary<string, Conversation> GetConversations() {
		return conversations;
	}

	/// <summary>A list of compounds, each {"n": name}.</summary>
	public TagList WriteData() {
		TagList list = new TagList(Tag.TAG_COMPOUND);
		foreach (string name in conversations.Keys) {
			TagCompound tag = new TagCompound();
			tag.Add("n", new TagString(name));
			list.Add(tag);
		}
		return list;
	}

	public void ReadData(Tag tag) {
		conversations.Clear();
		foreach (Tag t in (TagList)tag) {
			conversations[(string)t["n"]] = new Conversation();
		}
	}
}
