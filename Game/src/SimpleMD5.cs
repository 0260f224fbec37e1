using System.Security.Cryptography;
using System.Text;

/// <summary>MD5 as lower-case hex (ship and map GUIDs, the hashes sent to the servers).</summary>
public class SimpleMD5 {

	public static string Hash(byte[] data) {
		return System.Convert.ToHexStringLower(MD5.HashData(data));
	}

	/// <summary>The hash of the string's UTF-8 bytes.</summary>
	public static string Hash(string text) {
		return Hash(Encoding.UTF8.GetBytes(text));
	}
}
