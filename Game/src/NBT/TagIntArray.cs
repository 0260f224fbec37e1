/*
 * Int-array tag whose writeTag writes the count and then each element through Tag's WriteInt, so
 * every int shares that byte order.
 */
using System.IO;

namespace NBT.Tags {

	/// <summary>An int count, then the ints.</summary>
	public class TagIntArray : Tag {
		public int[] value;

		public TagIntArray(int[] value) {
			this.value = value;
		}

		public override byte tagType { get { return TAG_INT_ARRAY; } }

		public override void writeTag(Stream stream) {
			WriteInt(stream, value.Length);
			foreach (int i in value) {
				WriteInt(stream, i);
			}
		}
	}
}
