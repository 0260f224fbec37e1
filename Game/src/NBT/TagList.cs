/*
 * Holds unnamed tags that share one element type id. The internal constructor reads the type byte,
 * an int count and that many payloads through Tag's ReadPayload. writeTag writes them back in the
 * same order, each through its own payload-only writeTag.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace NBT.Tags {

	/// <summary>
	/// Unnamed tags of one type: the element type id, an int count, then the payloads.
	/// </summary>
	public class TagList : Tag, IEnumerable<Tag> {
		private int elementType;
		private List<Tag> items = new List<Tag>();

		public TagList(int elementType) {
			this.elementType = elementType;
		}

		/// <summary>Reads the payload.</summary>
		internal TagList(Stream stream) {
			elementType = ReadFully(stream, 1)[0];
			int count = ReadInt(stream);
			// A count of zero or below reads no payloads and leaves the list empty.
			for (int i = 0; i < count; i++) {
				items.Add(ReadPayload((byte)elementType, stream));
			}
		}

		public override byte tagType { get { return TAG_LIST; } }

		public void Add(Tag tag) {
			items.Add(tag);
		}

		public override void writeTag(Stream stream) {
			// Only the low byte of elementType is written, which matches the single byte the
			// reading constructor takes back.
			stream.WriteByte((byte)elementType);
			WriteInt(stream, items.Count);
			foreach (Tag tag in items) {
				tag.writeTag(stream);
			}
		}

		public IEnumerator<Tag> GetEnumerator() {
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return items.GetEnumerator();
		}
	}
}
