// Stand-in for the Unity engine API (UnityEngine.PlayerPrefs), kept in a JSON file: the path in the
// environment variable PLAYERPREFS_FILE, else playerprefs.json in the working folder. The actual
// engine is not on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> prefs;
		static string loadedFrom;

		static string FilePath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(p) ? "playerprefs.json" : p;
			}
		}

		// Loaded on first use, and again whenever the path changes.
		static Dictionary<string, JsonElement> Prefs
		{
			get
			{
				string path = FilePath;
				if (prefs == null || loadedFrom != path)
				{
					loadedFrom = path;
					prefs = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
						: new Dictionary<string, JsonElement>();
				}
				return prefs;
			}
		}

		static void Put(string key, object value)
		{
			Prefs[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}

		public static void Save()
		{
			string json = JsonSerializer.Serialize(Prefs);
			File.WriteAllText(loadedFrom, json);
		}

		public static void SetInt(string key, int value) { Put(key, value); }
		public static void SetString(string key, string value) { Put(key, value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement v;
			return Prefs.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			JsonElement v;
			return Prefs.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}

		public static void DeleteAll() { Prefs.Clear(); Save(); }

		internal static void Reset() { prefs = null; }
	}
}
