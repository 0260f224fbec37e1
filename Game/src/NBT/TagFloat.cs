/*
 * Float tag whose writeTag writes only the payload, encoded by Tag's WriteFloat, with no type id
 * or name.
 */
using System.IO;

namespace NBT.Tags {

	public class TagFloat : Tag {
		public float value;

		public TagFloat(float value) {
			this.value = value;
		}

		public override byte tagType { get { return TAG_FLOAT; } }

		public override void writeTag(Stream stream) {
			WriteFloat(stream, value);
		}
	}
}
