/*
 * Runs the MelvoTec program's entry point in-process with console output captured, then unpacks
 * what it wrote and compares it with the input. Unpack expects a four-byte length followed by gzip
 * data of exactly that length. Plain text is packed as it is; with -b64, input split across lines
 * is base64-decoded first, and no arguments prints the usage line.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using Xunit;

public class MelvoTecTests {
	static string Run(params string[] args) {
		var output = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(output);
		try {
			Assembly.Load("MelvoTec").EntryPoint.Invoke(null, new object[] { args });
		} finally {
			Console.SetOut(old);
		}
		return output.ToString();
	}

	static byte[] Unpack(string file) {
		byte[] packed = File.ReadAllBytes(file);
		// BitConverter reads the prefix in machine byte order, and the gzip stream starts right
		// after those four bytes.
		int length = BitConverter.ToInt32(packed, 0);
		var result = new MemoryStream();
		using (var gz = new GZipInputStream(new MemoryStream(packed, 4, packed.Length - 4))) gz.CopyTo(result);
		Assert.Equal(length, (int)result.Length);
		return result.ToArray();
	}

	[Fact]
	public void PacksPlainAndBase64InputAndPrintsUsage() {
		string dir = Directory.CreateTempSubdirectory().FullName;
		string text = Path.Combine(dir, "in.txt"), packed = Path.Combine(dir, "out.bin");
		File.WriteAllText(text, "hello ships\nsecond line\n");
		Run(text, packed);
		Assert.Equal("hello ships\nsecond line\n", Encoding.UTF8.GetString(Unpack(packed)));

		byte[] raw = { 10, 0, 4, 114, 111, 111, 116, 0, 255 };
		string b64 = Convert.ToBase64String(raw);
		File.WriteAllText(text, b64[..8] + "\n" + b64[8..] + "\n");
		Run(text, packed, "-b64");
		Assert.Equal(raw, Unpack(packed));

		Assert.Equal("Expected arguments: fileFrom fileTo [-b64]", Run().Trim());
	}
}
