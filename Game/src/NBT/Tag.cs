using System;
using System.Buffers.Binary;
using System.IO;
using UnityEngine;

namespace NBT.Tags {

	/// <summary>
	/// Base of the named binary tags. A tag file or a save holds a compound: a run of typed, named tags
	/// closed by an end tag (0). Numbers are big-endian, strings a 2-byte big-endian length and UTF-8.
	/// Tags are read back through the explicit casts below, each of which needs the tag kind that wrote it.
	/// </summary>
	public abstract class Tag {
		public const byte TAG_END = 0;
		public const byte TAG_BYTE = 1;
		public const byte TAG_INT = 3;
		public const byte TAG_FLOAT = 5;
		public const byte TAG_BYTE_ARRAY = 7;
		public const byte TAG_STRING = 8;
		public const byte TAG_LIST = 9;
		public const byte TAG_COMPOUND = 10;
		public const byte TAG_INT_ARRAY = 11;
		/// <summary>Not a standard type: an array of Vector3 (three floats each).</summary>
		public const byte TAG_VECTOR3_ARRAY = 100;

		/// <summary>The type id written before the tag's name in a compound.</summary>
		public abstract byte tagType { get; }

		/// <summary>Writes the payload only (no type id, no name).</summary>
		public abstract void writeTag(Stream stream);

		/// <summary>Only a compound has named children; see TagCompound.</summary>
		public virtual Tag this[string key] {
			get { throw new InvalidOperationException("Tag type " + tagType + " has no named children (key " + key + ")"); }
		}

		public static explicit operator string(Tag tag) { return ((TagString)tag).value; }
		public static explicit operator int(Tag tag) { return ((TagInt)tag).value; }
		public static explicit operator float(Tag tag) { return ((TagFloat)tag).value; }
		public static explicit operator byte(Tag tag) { return ((TagByte)tag).value; }
		public static explicit operator int[](Tag tag) { return ((TagIntArray)tag).value; }
		public static explicit operator byte[](Tag tag) { return ((TagByteArray)tag).value; }
		public static explicit operator Vector3[](Tag tag) { return ((TagVector3Array)tag).value; }

		/// <summary>Reads the payload of a tag of the given type.</summary>
		protected static Tag ReadPayload(byte type, Stream stream) {
			switch (type) {
			case TAG_BYTE: return new TagByte(ReadFully(stream, 1)[0]);
			case TAG_INT: return new TagInt(ReadInt(stream));
			case TAG_FLOAT: return new TagFloat(ReadFloat(stream));
			case TAG_BYTE_ARRAY: return new TagByteArray(ReadFully(stream, ReadInt(stream)));
			case TAG_STRING: return new TagString(TagString.ReadString(stream));
			case TAG_LIST: return new TagList(stream);
			case TAG_COMPOUND: return new TagCompound(stream);
			case TAG_INT_ARRAY: {
				int[] values = new int[ReadInt(stream)];
				for (int i = 0; i < values.Length; i++) {
					values[i] = ReadInt(stream);
				}
				return new TagIntArray(values);
			}
			case TAG_VECTOR3_ARRAY: {
				Vector3[] values = new Vector3[ReadInt(stream)];
				for (int i = 0; i < values.Length; i++) {
					float x = ReadFloat(stream);
					float y = ReadFloat(stream);
					float z = ReadFloat(stream);
					values[i] = new Vector3(x, y, z);
				}
				return new TagVector3Array(values);
			}
			default:
				throw new InvalidDataException("Unknown tag type " + type);
			}
		}

		protected static void WriteInt(Stream stream, int value) {
			byte[] b = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(b, value);
			stream.Write(b, 0, 4);
		}

		protected static void WriteFloat(Stream stream, float value) {
			byte[] b = new byte[4];
			BinaryPrimitives.WriteSingleBigEndian(b, value);
			stream.Write(b, 0, 4);
		}

		protected static int ReadInt(Stream stream) {
			return BinaryPrimitives.ReadInt32BigEndian(ReadFully(stream, 4));
		}

		protected static float ReadFloat(Stream stream) {
			return BinaryPrimitives.ReadSingleBigEndian(ReadFully(stream, 4));
		}

		/// <summary>Reads exactly count bytes, or throws at the end of the stream.</summary>
		protected static byte[] ReadFully(Stream stream, int count) {
			byte[] buffer = new byte[count];
			stream.ReadExactly(buffer, 0, count);
			return buffer;
		}
	}
}
