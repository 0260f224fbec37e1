using UnityEngine;
using System;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

/// <summary>
/// Reads and writes the game's data files: missions (.pf1) and ship designs (.dat) are the uncompressed
/// NBT bytes packed as the packing tool packs them: the length as a 4-byte little-endian int, then the
/// bytes GZip-compressed at level 5. Embedded data (stock ships, story missions) is packed the same way.
/// </summary>
public class SaveGameManager {

	public static byte[] ReadData(string fullName) {
		using (FileStream stream = new FileStream(fullName, FileMode.Open, FileAccess.Read)) {
			return Unpack(stream);
		}
	}

	/// <summary>The same format from a resource; null when there is no such resource.</summary>
	public static byte[] ReadDataEmbedded(string name) {
		TextAsset ta = Resources.Load(name) as TextAsset;
		if (ta == null) {
			return null;
		}
		return Unpack(new MemoryStream(ta.bytes));
	}

	/// <summary>
	/// Writes data packed as ReadData reads it. Missions pass (true, false), ship designs
	/// (false, false); what the two flags change is not shown by the callers, so the file is the same
	/// either way.
	/// </summary>
	public static void WriteData(byte[] data, string fullName, bool flag1, bool flag2) {
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		writer.Write(data.Length);
		writer.Flush();
		GZipOutputStream gzipStream = new GZipOutputStream(stream);
		gzipStream.SetLevel(5);
		gzipStream.Write(data, 0, data.Length);
		gzipStream.Close();
		File.WriteAllBytes(fullName, stream.ToArray());
	}

	private static byte[] Unpack(Stream stream) {
		BinaryReader reader = new BinaryReader(stream);
		int length = reader.ReadInt32();
		byte[] data = new byte[length];
		using (GZipInputStream gzipStream = new GZipInputStream(stream)) {
			gzipStream.ReadExactly(data, 0, length);
		}
		return data;
	}

	/// <summary>
	/// True when the mission has a save (*.pf1). Heap missions with a heapID of 0 or more are keyed
	/// by the heapID, as LoadGamePanel keys them.
	/// </summary>
	public static bool HasSavedMission(string uid, GameSpace.CATEGORY cat, int heapID) {
		if (cat == GameSpace.CATEGORY.HEAP && heapID >= 0) {
			uid = heapID.ToString();
		}
		string dir = FileManager.GetSavesDir(uid, cat);
		return Directory.Exists(dir) && Directory.GetFiles(dir, "*.pf1").Length > 0;
	}

	/// <summary>Saves the running mission; playSave adds the live play state (see GameSpace).</summary>
	public static void SaveMission(string fullPath, bool playSave) {
		Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
		WriteData(GameSpace.instance.GetMissionData(playSave), fullPath, true, false);
	}

	public static void SaveAchievementsAndStats() {
		MissionCompletionStats.Write();
		Achievements.instance.Write();
	}
}
