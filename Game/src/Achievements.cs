using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The player's unlocked achievements, kept by name in Achievements.txt in the app-data folder, read on
/// first use and written by SaveGameManager.SaveAchievementsAndStats.
/// </summary>
public class Achievements {

	/// <summary>ACH_17: the codex was read to the end.</summary>
	public enum Achievement {
		ACH_1, ACH_2, ACH_3, ACH_4, ACH_5, ACH_6, ACH_7, ACH_8, ACH_9,
		ACH_10, ACH_11, ACH_12, ACH_13, ACH_14, ACH_15, ACH_16, ACH_17
	}

	public static Achievements instance = new Achievements();

	private HashSet<Achievement> unlocked;

	/// <summary>
	/// The one caller passes false and saves through SaveGameManager.SaveAchievementsAndStats right
	/// after; what true would change is not shown, so the flag changes nothing here.
	/// </summary>
	public void UnlockAchievement(Achievement achievement, bool flag) {
		Load();
		unlocked.Add(achievement);
	}

	private static string GetFile() {
		return FileManager.GetAppDataDir() + "Achievements.txt";
	}

	public void Write() {
		Load();
		List<string> lines = new List<string>();
		foreach (Achievement a in unlocked) {
			lines.Add(a.ToString());
		}
		Directory.CreateDirectory(FileManager.GetAppDataDir());
		File.WriteAllLines(GetFile(), lines);
	}

	/// <summary>Reads the file once; unknown names are skipped.</summary>
	private void Load() {
		if (unlocked != null) {
			return;
		}
		unlocked = new HashSet<Achievement>();
		if (!File.Exists(GetFile())) {
			return;
		}
		foreach (string line in File.ReadAllLines(GetFile())) {
			Achievement a;
			if (Enum.TryParse(line.Trim(), out a) && a.ToString() == line.Trim()) {
				unlocked.Add(a);
			}
		}
	}
}
