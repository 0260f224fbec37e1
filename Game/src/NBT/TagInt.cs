/*
 * Int tag whose writeTag writes just the payload through Tag's WriteInt, with no type id.
 */
using System.IO;

namespace NBT.Tags {

	public class TagInt : Tag {
		public int value;

		public TagInt(int value) {
			this.value = value;
		}

		public override byte tagType { get { return TAG_INT; } }

		public override void writeTag(Stream stream) {
			WriteInt(stream, value);
		}
	}
}
