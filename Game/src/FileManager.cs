using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Where the game keeps its files. The app-data folder holds the settings, the player's game key, the
/// CN keys, mission stats and achievements. Saves, ships and finalized files go under the base folder:
/// the default data folder, or the folder the player chose in the misc menu (PlayerPrefs
/// DATASTORAGELOCATION, used when USEDATASTORAGELOCATION is 1 and the folder exists).
/// Every folder returned ends with a directory separator, so file names are appended directly.
/// </summary>
public class FileManager {

	private static string baseDir;

	/// <summary>
	/// The CN key SaveCNKey added last and RemoveLastCNKey may take back; null when the last
	/// SaveCNKey found the key already held.
	/// </summary>
	private static string lastAddedCNKey;

	/// <summary>
	/// The per-user app-data folder + "SpaceGame". DoNotVerify keeps the path absolute when that
	/// folder does not exist yet (e.g. no ~/.config), where the plain call would give an empty string.
	/// </summary>
	public static string GetAppDataDir() {
		return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "SpaceGame") + Path.DirectorySeparatorChar;
	}

	/// <summary>The default data folder, shown in the misc menu as "DEFAULT: ...".</summary>
	public static string GetPlatformBaseDir() {
		return GetAppDataDir();
	}

	/// <summary>Re-reads the custom data folder from PlayerPrefs.</summary>
	public static void RefreshPlayerPrefs() {
		baseDir = GetPlatformBaseDir();
		if (PlayerPrefs.HasKey("USEDATASTORAGELOCATION") && PlayerPrefs.GetInt("USEDATASTORAGELOCATION") == 1 && PlayerPrefs.HasKey("DATASTORAGELOCATION")) {
			string custom = PlayerPrefs.GetString("DATASTORAGELOCATION").Trim();
			if (custom.Length > 0 && Directory.Exists(custom)) {
				baseDir = Path.EndsInDirectorySeparator(custom) ? custom : custom + Path.DirectorySeparatorChar;
			}
		}
	}

	private static string GetBaseDir() {
		if (baseDir == null) {
			RefreshPlayerPrefs();
		}
		return baseDir;
	}

	/// <summary>
	/// The saves of one mission: base/Saves/category/uid/. Created only when forSave is true.
	/// </summary>
	public static string GetSavesDir(string uid, GameSpace.CATEGORY cat, bool forSave = false) {
		string dir = GetBaseDir() + "Saves" + Path.DirectorySeparatorChar + cat.ToString() + Path.DirectorySeparatorChar + uid + Path.DirectorySeparatorChar;
		if (forSave) {
			Directory.CreateDirectory(dir);
		}
		return dir;
	}

	/// <summary>The player's ship designs (name.dat); created when missing.</summary>
	public static string GetShipsDir() {
		string dir = GetBaseDir() + "Ships" + Path.DirectorySeparatorChar;
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string GetFinalizedBaseDir() {
		return GetBaseDir() + "Finalized" + Path.DirectorySeparatorChar;
	}

	/// <summary>
	/// The game key from the file GameKey.txt that the player placed in the app-data folder (first
	/// line, trimmed). Empty when there is none; nothing here makes or checks keys.
	/// </summary>
	public static string GetKey() {
		string path = GetAppDataDir() + "GameKey.txt";
		if (!File.Exists(path)) {
			return string.Empty;
		}
		string[] lines = File.ReadAllLines(path);
		return lines.Length > 0 ? lines[0].Trim() : string.Empty;
	}

	private static string GetCNKeysFile() {
		return GetAppDataDir() + "CNKeys.txt";
	}

	/// <summary>The CN keys file's lines, or null when there is no file.</summary>
	public static string[] GetCNKeys() {
		string path = GetCNKeysFile();
		if (!File.Exists(path)) {
			return null;
		}
		return File.ReadAllLines(path);
	}

	public static bool HasCNKey(string key) {
		string[] keys = GetCNKeys();
		if (keys == null) {
			return false;
		}
		foreach (string k in keys) {
			if (k.Trim() == key) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds the key unless it is held already, and remembers whether it did, so that
	/// RemoveLastCNKey takes back only a key this call added.
	/// </summary>
	public static void SaveCNKey(string key) {
		if (HasCNKey(key)) {
			lastAddedCNKey = null;
			return;
		}
		Directory.CreateDirectory(GetAppDataDir());
		File.AppendAllText(GetCNKeysFile(), key + Environment.NewLine);
		lastAddedCNKey = key;
	}

	/// <summary>Removes the key the last SaveCNKey added, if it added one.</summary>
	public static void RemoveLastCNKey() {
		string key = lastAddedCNKey;
		lastAddedCNKey = null;
		string[] keys = GetCNKeys();
		if (key == null || keys == null) {
			return;
		}
		List<string> kept = new List<string>(keys);
		int index = kept.FindLastIndex(k => k.Trim() == key);
		if (index >= 0) {
			kept.RemoveAt(index);
			File.WriteAllLines(GetCNKeysFile(), kept);
		}
	}
}
