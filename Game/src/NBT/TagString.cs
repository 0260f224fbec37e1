using System.IO;
using System.Text;

namespace NBT.Tags {

	/// <summary>
	/// A string: a 2-byte big-endian byte count, then UTF-8. A null value is written as the empty string.
	/// </summary>
	public class TagString : Tag {
		public string value;

		public TagString(string value) {
			this.value = value;
		}

		public override byte tagType { get { return TAG_STRING; } }

		public override void writeTag(Stream stream) {
			WriteString(stream, value);
		}

		public static void WriteString(Stream stream, string s) {
			byte[] bytes = Encoding.UTF8.GetBytes(s ?? string.Empty);
			stream.WriteByte((byte)(bytes.Length >> 8));
			stream.WriteByte((byte)bytes.Length);
			stream.Write(bytes, 0, bytes.Length);
		}

		public static string ReadString(Stream stream) {
			byte[] lengthBytes = ReadFully(stream, 2);
			int length = (lengthBytes[0] << 8) | lengthBytes[1];
			return Encoding.UTF8.GetString(ReadFully(stream, length));
		}
	}
}
