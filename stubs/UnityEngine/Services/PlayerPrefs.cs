// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new();
			public Dictionary<string, float> floats { get; set; } = new();
			public Dictionary<string, string> strings { get; set; } = new();
		}

		static Store store;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Store S
		{
			get
			{
				if (store == null)
					store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				return store;
			}
		}

		// Drops what is held in memory; the next access reads the file again (e.g. after GAME_DATA_PATH changed).
		public static void Reload() => store = null;

		public static void Save()
		{
			if (store != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
		}

		public static int GetInt(string key, int def = 0) => S.ints.TryGetValue(key, out var v) ? v : def;
		public static float GetFloat(string key, float def = 0) => S.floats.TryGetValue(key, out var v) ? v : def;
		public static string GetString(string key, string def = "") => S.strings.TryGetValue(key, out var v) ? v : def;
		public static void SetInt(string key, int value) { DeleteKey(key); S.ints[key] = value; }
		public static void SetFloat(string key, float value) { DeleteKey(key); S.floats[key] = value; }
		public static void SetString(string key, string value) { DeleteKey(key); S.strings[key] = value; }
		public static void DeleteKey(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
	}
}
