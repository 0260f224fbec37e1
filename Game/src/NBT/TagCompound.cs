using System.Collections.Generic;
using System.IO;

namespace NBT.Tags {

	/// <summary>
	/// Named tags, written in the order they were added (so the bytes, and hashes of them, are the same
	/// each time), each as type id, name and payload, closed by an end tag. Reading a key that is not
	/// there throws, so callers test optional keys with Contains first.
	/// </summary>
	public class TagCompound : Tag {
		private List<string> keys = new List<string>();
		private Dictionary<string, Tag> tags = new Dictionary<string, Tag>();

		public TagCompound() {
		}

		/// <summary>Reads the payload; the caller has read the type id and name already.</summary>
		public TagCompound(Stream stream) {
			while (true) {
				int type = stream.ReadByte();
				if (type == TAG_END) {
					break;
				}
				string name = TagString.ReadString(stream);
				Add(name, ReadPayload((byte)type, stream));
			}
		}

		public override byte tagType { get { return TAG_COMPOUND; } }

		/// <summary>Throws KeyNotFoundException for a missing key.</summary>
		public override Tag this[string key] {
			get { return tags[key]; }
		}

		/// <summary>Adds a named tag; a name may be used once.</summary>
		public void Add(string key, Tag tag) {
			tags.Add(key, tag);
			keys.Add(key);
		}

		public bool Contains(string key) {
			return tags.ContainsKey(key);
		}

		public override void writeTag(Stream stream) {
			foreach (string key in keys) {
				Tag tag = tags[key];
				stream.WriteByte(tag.tagType);
				TagString.WriteString(stream, key);
				tag.writeTag(stream);
			}
			stream.WriteByte(TAG_END);
		}
	}
}
