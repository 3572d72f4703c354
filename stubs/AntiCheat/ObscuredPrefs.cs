// Stand-in for CodeStage Anti-Cheat Toolkit (ObscuredPrefs): typed values kept in UnityEngine.PlayerPrefs, values XOR-encoded with CryptoKey, key names in a fixed encoding (so a value
// written under another key is found and reads as garbage, not as missing).
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public static string CryptoKey = "e806f6";

		static string Code(string s)
		{
			var b = Encoding.UTF8.GetBytes(s);
			var k = Encoding.UTF8.GetBytes(CryptoKey ?? "");
			for (int i = 0; k.Length > 0 && i < b.Length; i++) b[i] ^= k[i % k.Length];
			return Convert.ToBase64String(b);
		}

		static string Name(string key) => Convert.ToBase64String(Encoding.UTF8.GetBytes(key));

		static string Decode(string s)
		{
			var b = Convert.FromBase64String(s);
			var k = Encoding.UTF8.GetBytes(CryptoKey ?? "");
			for (int i = 0; k.Length > 0 && i < b.Length; i++) b[i] ^= k[i % k.Length];
			return Encoding.UTF8.GetString(b);
		}

		static void Set(string key, IConvertible v) => PlayerPrefs.SetString(Name(key), Code(Convert.ToString(v, CultureInfo.InvariantCulture)));

		static T Get<T>(string key, T def)
		{
			string s = PlayerPrefs.GetString(Name(key), null);
			if (s == null) return def;
			// A stored text that does not parse as T gives def here, and no alteration check is
			// made.
			try { return (T)Convert.ChangeType(Decode(s), typeof(T), CultureInfo.InvariantCulture); }
			catch (FormatException) { return def; }
		}

		public static void SetInt(string key, int v) => Set(key, v);
		public static int GetInt(string key, int def = 0) => Get(key, def);
		public static void SetLong(string key, long v) => Set(key, v);
		public static long GetLong(string key, long def = 0) => Get(key, def);
		public static void SetFloat(string key, float v) => Set(key, v);
		public static float GetFloat(string key, float def = 0) => Get(key, def);
		public static void SetBool(string key, bool v) => Set(key, v);
		public static bool GetBool(string key, bool def = false) => Get(key, def);
		public static void SetString(string key, string v) => Set(key, v ?? "");
		public static string GetString(string key, string def = "") => Get(key, def);
	}
}
