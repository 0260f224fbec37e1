/*
 * Holds one byte, and writeTag writes it as a single raw byte with no type id.
 */
using System.IO;

namespace NBT.Tags {

	public class TagByte : Tag {
		public byte value;

		public TagByte(byte value) {
			this.value = value;
		}

		public override byte tagType { get { return TAG_BYTE; } }

		public override void writeTag(Stream stream) {
			stream.WriteByte(value);
		}
	}
}
