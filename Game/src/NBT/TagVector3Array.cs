using System.IO;
using UnityEngine;

namespace NBT.Tags {

	/// <summary>
	/// Not a standard tag (type id 100): an int count, then x, y and z of each Vector3 as floats.
	/// </summary>
	public class TagVector3Array : Tag {
		public Vector3[] value;

		public TagVector3Array(Vector3[] value) {
			this.value = value;
		}

		public override byte tagType { get { return TAG_VECTOR3_ARRAY; } }

		public override void writeTag(Stream stream) {
			WriteInt(stream, value.Length);
			foreach (Vector3 v in value) {
				WriteFloat(stream, v.x);
				WriteFloat(stream, v.y);
				WriteFloat(stream, v.z);
			}
		}
	}
}
