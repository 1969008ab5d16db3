// Stand-in for the Unity engine (PlayerPrefs, Resources, SceneManager): not the real UnityEngine, a plain replacement so the game's scripts run.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Kept in the file the host names (one "type<TAB>key<TAB>value" a line), so progress outlives the process. Null path: in memory only.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, KeyValuePair<char, string>> prefs = new Dictionary<string, KeyValuePair<char, string>>();
		static string path;
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		public static string FilePath
		{
			set
			{
				path = value;
				prefs.Clear();
				if (path == null || !File.Exists(path)) return;
				foreach (string line in File.ReadAllLines(path))
				{
					string[] f = line.Split('\t');
					if (f.Length == 3 && f[0].Length == 1) prefs[Unescape(f[1])] = new KeyValuePair<char, string>(f[0][0], Unescape(f[2]));
				}
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		static void Set(string key, char type, string value) { prefs[key] = new KeyValuePair<char, string>(type, value); Save(); }
		static string Get(string key, char type) => prefs.TryGetValue(key, out var v) && v.Key == type ? v.Value : null;

		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(inv));
		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, inv); }
		public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", inv));
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, inv); }
		public static void SetString(string key, string value) => Set(key, 's', value ?? "");
		public static string GetString(string key) => Get(key, 's') ?? "";
		public static void DeleteAll() { prefs.Clear(); Save(); }
		public static void Save()
		{
			if (path == null) return;
			StringBuilder b = new StringBuilder();
			foreach (var kv in prefs) b.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
			File.WriteAllText(path, b.ToString());
		}
	}

	// The engine's assets (prefabs, materials...) are registered by the host under their path (Host.RegisterAsset).
	public static class Resources
	{
		public static Object Load(string path) => Host.assets.TryGetValue(path, out Object o) ? o : null;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Destroys the scene and has the host build scene `sceneBuildIndex` again (Host.SceneLoader), then starts it.
		// Called during a frame, it happens at the end of that frame, as Unity loads at the end of the frame.
		public static void LoadScene(int sceneBuildIndex) => Host.LoadScene(sceneBuildIndex);
	}
}
