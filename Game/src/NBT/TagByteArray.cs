/*
 * Byte-array tag whose writeTag writes only the payload. The length goes through Tag's WriteInt,
 * so it uses Tag's byte order.
 */
using System.IO;

namespace NBT.Tags {

	/// <summary>An int length, then the bytes.</summary>
	public class TagByteArray : Tag {
		public byte[] value;

		public TagByteArray(byte[] value) {
			this.value = value;
		}

		public override byte tagType { get { return TAG_BYTE_ARRAY; } }

		public override void writeTag(Stream stream) {
			WriteInt(stream, value.Length);
			stream.Write(value, 0, value.Length);
		}
	}
}
