// Stand-in for Unity's engine services: Debug (console), Time, Screen and Input (set by the host), PlayerPrefs (a file
// in the user's data folder), Resources (TextAssets from the Resources folder beside the program) and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine(e); }
	}

	public static class Time {
		public static float deltaTime { get; internal set; } = 1f / 30f;
		public static int frameCount { get; internal set; }
	}

	/// <summary>A headless screen whose size the host sets.</summary>
	public static class Screen {
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; }
		public static Resolution currentResolution => new Resolution { width = width, height = height };

		public static void SetResolution(int w, int h, bool fullscreen) {
			width = w;
			height = h;
			fullScreen = fullscreen;
		}
	}

	public enum KeyCode { RightShift = 303, LeftShift = 304 }

	/// <summary>Mouse and keys as the host sets them.</summary>
	public static class Input {
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3];

		public static Vector3 mousePosition { get; set; }

		public static void SetMouseButton(int button, bool down) { buttons[button] = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }

		public static bool GetMouseButton(int button) => buttons[button];
		public static bool GetKey(KeyCode key) => keys.Contains(key);

		internal static void Clear() {
			keys.Clear();
			Array.Clear(buttons);
			mousePosition = Vector3.zero;
		}
	}

	/// <summary>Key/value settings kept in the file "SpaceGame.playerprefs" in the user's application data folder
	/// (one "kind key value" line each, key and value base64), written on every change.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, string> values;

		static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "SpaceGame.playerprefs");

		static Dictionary<string, string> Values {
			get {
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath)) {
						string[] p = line.Split(' ');
						if (p.Length == 2) values[Decode(p[0])] = Decode(p[1]);
					}
				return values;
			}
		}

		static string Encode(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
		static string Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));

		static void Set(string key, string value) {
			Values[key] = value;
			Save();
		}

		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";
		/// <summary>
		/// Ints and strings share one store here, so GetInt parses string values and GetString
		/// returns an int's digits; Unity keeps the two kinds apart.
		/// </summary>
		public static int GetInt(string key) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

		/// <summary>
		/// Runs after every change here; Unity keeps changes in memory and writes them on
		/// PlayerPrefs.Save or when the application quits.
		/// </summary>
		static void Save() {
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values) lines.Add(Encode(kv.Key) + " " + Encode(kv.Value));
			File.WriteAllLines(FilePath, lines);
		}
	}

	/// <summary>Loads TextAssets from AppContext.BaseDirectory/Resources/&lt;name&gt;.&lt;any extension&gt;.</summary>
	public static class Resources {
		public static Object Load(string path) {
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			// Every match comes back as a TextAsset whatever the file holds; Unity loads images,
			// prefabs and the like as their own asset types.
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
					return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
			return null;
		}

		public static T Load<T>(string path) where T : Object => Load(path) as T;

		/// <summary>
		/// Does nothing and returns nothing here; Unity's version unloads unreferenced assets and
		/// returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) {
			m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
