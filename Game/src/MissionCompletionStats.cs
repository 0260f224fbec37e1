using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// How often each mission was completed and its best time. Kept in MissionStats.txt in the app-data
/// folder (one line per mission: name, play count, best time, tab-separated), read on first use and
/// written by SaveGameManager.SaveAchievementsAndStats.
/// </summary>
public class MissionCompletionStats {

	public class MissionCompletionData {
		public int playCount;
		/// <summary>In game ticks, 30 a second.</summary>
		public int bestCompletionTime;
	}

	private static Dictionary<string, MissionCompletionData> missions;

	private static string GetFile() {
		return FileManager.GetAppDataDir() + "MissionStats.txt";
	}

	/// <summary>The mission's record, or null when it was never completed.</summary>
	public static MissionCompletionData GetData(string mission) {
		Load();
		MissionCompletionData data;
		missions.TryGetValue(mission, out data);
		return data;
	}

	/// <summary>
	/// Records one completion of the mission that took completionTime ticks: the play count goes up and
	/// the best time keeps the shortest.
	/// </summary>
	public static void SetData(string mission, int completionTime) {
		Load();
		MissionCompletionData data;
		if (!missions.TryGetValue(mission, out data)) {
			data = new MissionCompletionData();
			data.bestCompletionTime = completionTime;
			missions.Add(mission, data);
		}
		data.playCount++;
		data.bestCompletionTime = Math.Min(data.bestCompletionTime, completionTime);
	}

	public static bool IsMissionComplete(string mission) {
		MissionCompletionData data = GetData(mission);
		return data != null && data.playCount > 0;
	}

	public static void Write() {
		Load();
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, MissionCompletionData> kvp in missions) {
			lines.Add(kvp.Key + "\t" + kvp.Value.playCount + "\t" + kvp.Value.bestCompletionTime);
		}
		Directory.CreateDirectory(FileManager.GetAppDataDir());
		File.WriteAllLines(GetFile(), lines);
	}

	/// <summary>Reads the file once; a missing file means no missions completed, a bad line is skipped.</summary>
	private static void Load() {
		if (missions != null) {
			return;
		}
		missions = new Dictionary<string, MissionCompletionData>();
		if (!File.Exists(GetFile())) {
			return;
		}
		foreach (string line in File.ReadAllLines(GetFile())) {
			string[] parts = line.Split('\t');
			MissionCompletionData data = new MissionCompletionData();
			if (parts.Length == 3 && int.TryParse(parts[1], out data.playCount) && int.TryParse(parts[2], out data.bestCompletionTime)) {
				missions[parts[0]] = data;
			}
		}
	}
}
