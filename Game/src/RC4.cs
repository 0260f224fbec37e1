using System.Text;

/// <summary>The RC4 stream cipher, used to encrypt the CN submission.</summary>
public class RC4 {

	/// <summary>Encrypts (or decrypts) the UTF-8 bytes of data with the key's UTF-8 bytes.</summary>
	public static byte[] Cipher(string key, string data) {
		byte[] k = Encoding.UTF8.GetBytes(key);
		byte[] input = Encoding.UTF8.GetBytes(data);
		byte[] s = new byte[256];
		for (int i = 0; i < 256; i++) {
			s[i] = (byte)i;
		}
		int j = 0;
		for (int i = 0; i < 256; i++) {
			j = (j + s[i] + k[i % k.Length]) & 255;
			byte t = s[i]; s[i] = s[j]; s[j] = t;
		}
		byte[] output = new byte[input.Length];
		int a = 0;
		int b = 0;
		for (int n = 0; n < input.Length; n++) {
			a = (a + 1) & 255;
			b = (b + s[a]) & 255;
			byte t = s[a]; s[a] = s[b]; s[b] = t;
			output[n] = (byte)(input[n] ^ s[(s[a] + s[b]) & 255]);
		}
		return output;
	}

	/// <summary>Lower-case hex, two digits a byte.</summary>
	public static string GetHexFromBytes(byte[] bytes) {
		return System.Convert.ToHexStringLower(bytes);
	}
}
