// Stand-in for the Unity engine: Application and PlayerPrefs (kept in prefs.txt under persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {

public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

public static class Application {
	static string data, persistent;
	/// <summary>
	/// Settable, and LinuxPlayer unless set, unlike Unity, where platform is read-only and tells
	/// the running platform.
	/// </summary>
	public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
	public static string bundleIdentifier = string.Empty;
	public static bool quitRequested;

	// Defaults to the checkout's src/ folder: the folder holding Game.sln, found upwards from the
	// current directory, then from the assembly's folder.
	public static string dataPath {
		get {
			if (data == null) {
				foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null && data == null; d = d.Parent)
						if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) data = Path.Combine(d.FullName, "src");
				if (data == null) data = Directory.GetCurrentDirectory();
			}
			return data;
		}
		set { data = value; }
	}

	public static string persistentDataPath {
		get {
			if (persistent != null) return persistent;
			string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			if (!string.IsNullOrEmpty(env)) return env;
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
		}
		set { persistent = value; }
	}

	/// <summary>
	/// Only prints the link, unlike Unity, which opens it.
	/// </summary>
	public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

	/// <summary>
	/// Prints and sets quitRequested without stopping anything, unlike a Unity player, which
	/// closes.
	/// </summary>
	public static void Quit() {
		Console.WriteLine("Quit");
		quitRequested = true;
	}
}

public static class PlayerPrefs {
	static Dictionary<string, string> prefs;

	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

	// Read lazily: one "key<TAB>value" a line, both escaped.
	static Dictionary<string, string> Prefs {
		get {
			if (prefs == null) {
				prefs = new Dictionary<string, string>();
				if (File.Exists(FilePath)) {
					foreach (string line in File.ReadAllLines(FilePath)) {
						int tab = line.IndexOf('\t');
						if (tab >= 0) prefs[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				}
			}
			return prefs;
		}
	}

	public static string GetString(string key) {
		string value;
		return Prefs.TryGetValue(key, out value) ? value : string.Empty;
	}

	/// <summary>
	/// Reaches prefs.txt only through Save, unlike Unity, which also saves on quit.
	/// </summary>
	public static void SetString(string key, string value) { Prefs[key] = value; }

	public static void DeleteKey(string key) { Prefs.Remove(key); }

	public static void Save() {
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, string> p in Prefs) sb.Append(Escape(p.Key)).Append('\t').Append(Escape(p.Value)).Append('\n');
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, sb.ToString());
	}

	internal static void Drop() { prefs = null; }

	static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

	static string Unescape(string s) {
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < s.Length; i++) {
			char c = s[i];
			if (c == '\\' && i + 1 < s.Length) {
				c = s[++i];
				c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
			}
			sb.Append(c);
		}
		return sb.ToString();
	}
}

}
