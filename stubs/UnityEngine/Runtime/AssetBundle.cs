// Stand-in for the Unity engine (UnityEngine): AssetBundle, AssetBundleManifest and Caching over the stand-in's plain
// bundle format. For the web side (DownloadHandlerAssetBundle): `AssetBundle.LoadFromText(string json)` makes a bundle
// from a downloaded bundle file, and `Caching.MarkCached(string bundleName, Hash128 hash)` records a cached version.
//   bundle:   {"name":"enemies","assets":[{"name":"Enemy_1","type":"GameObject","components":["Enemy"]},{"name":"Robot","tag":"Robot",...},{"name":"icon","type":"Sprite"}]}
//             ("active":false: a prefab saved inactive, whose copies wake at their first activation)
//   manifest: {"bundles":[{"name":"enemies","hash":"<32 hex>","dependencies":[]}]}  (its one asset, "assetbundlemanifest")
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
		readonly Dictionary<string, JsonElement> assets = new Dictionary<string, JsonElement>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> made = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		AssetBundleManifest manifest;

		public static AssetBundle LoadFromText(string json)
		{
			var b = new AssetBundle();
			var root = JsonDocument.Parse(json).RootElement;
			if (root.TryGetProperty("bundles", out var list))
			{
				b.name = "AssetBundleManifest";
				b.manifest = new AssetBundleManifest { name = b.name };
				foreach (var e in list.EnumerateArray())
					b.manifest.hashes[e.GetProperty("name").GetString()] = Hash128.Parse(e.TryGetProperty("hash", out var h) ? h.GetString() : "");
			}
			else
			{
				b.name = root.TryGetProperty("name", out var n) ? n.GetString() : "";
				if (root.TryGetProperty("assets", out list))
					foreach (var a in list.EnumerateArray()) b.assets[a.GetProperty("name").GetString()] = a;
			}
			loaded.Add(b);
			return b;
		}

		// A GameObject asset is a prefab template carrying the listed components; another asset is a blank of its type.
		public T LoadAsset<T>(string name) where T : Object
		{
			if (manifest != null) return manifest as T;
			if (!assets.TryGetValue(name, out var a)) return null;
			if (!made.TryGetValue(name, out var obj) || !obj)
			{
				string kind = a.TryGetProperty("type", out var k) ? k.GetString() : "GameObject";
				var t = EngineLoop.FindType(kind);
				if (kind == "GameObject")
				{
					var types = new List<Type>();
					if (a.TryGetProperty("components", out var cs))
						foreach (var c in cs.EnumerateArray())
						{
							var ct = EngineLoop.FindType(c.GetString());
							if (ct != null && typeof(Component).IsAssignableFrom(ct)) types.Add(ct);
							else Debug.LogWarning("Bundle component type not found: " + c.GetString());
						}
					obj = EngineLoop.Prefab(name, types.ToArray());
					if (a.TryGetProperty("tag", out var tag)) ((GameObject)obj).tag = tag.GetString();
					if (a.TryGetProperty("active", out var on) && !on.GetBoolean()) ((GameObject)obj).selfActive = false;
				}
				else if (t != null && typeof(Object).IsAssignableFrom(t) && !t.IsAbstract)
				{
					try { obj = (Object)Activator.CreateInstance(t, true); }
					catch { obj = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
					obj.name = name;
				}
				else return null;
				made[name] = obj;
			}
			return obj as T ?? (typeof(Component).IsAssignableFrom(typeof(T)) && obj is GameObject g ? g.GetComponent<T>() : null);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var o in made.Values) Destroy(o);
			made.Clear();
			loaded.Remove(this);
			destroyed = true;
		}
		public static void UnloadAllAssetBundles(bool unloadAllObjects)
		{
			foreach (var b in loaded.ToArray()) b.Unload(unloadAllObjects);
		}
	}

	public class AssetBundleManifest : Object
	{
		internal readonly Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();
		public string[] GetAllAssetBundles() => hashes.Keys.ToArray();
		public Hash128 GetAssetBundleHash(string name) => hashes.TryGetValue(name, out var h) ? h : default;
	}

	// The download cache: which versions of each bundle are held (in memory, for this run).
	// The engine's bundle cache lives on the device: the cached versions are kept in a file under persistentDataPath.
	public static class Caching
	{
		static string path;
		static Dictionary<string, List<string>> versions;
		static Dictionary<string, List<string>> Versions
		{
			get
			{
				string p = System.IO.Path.Combine(Application.persistentDataPath, "Caching.json");
				if (versions == null || path != p)
				{
					path = p;
					versions = System.IO.File.Exists(p) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, List<string>>>(System.IO.File.ReadAllText(p)) : new Dictionary<string, List<string>>();
				}
				return versions;
			}
		}
		static void Save()
		{
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
			System.IO.File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(versions));
		}
		public static void MarkCached(string bundleName, Hash128 hash)
		{
			if (!Versions.TryGetValue(bundleName, out var l)) versions[bundleName] = l = new List<string>();
			if (!l.Contains(hash.ToString())) { l.Add(hash.ToString()); Save(); }
		}
		public static void GetCachedVersions(string bundleName, List<Hash128> outList)
		{
			if (Versions.TryGetValue(bundleName, out var l)) foreach (var h in l) outList.Add(Hash128.Parse(h));
		}
		public static bool ClearOtherCachedVersions(string bundleName, Hash128 hash)
		{
			if (Versions.TryGetValue(bundleName, out var l) && l.RemoveAll(h => h != hash.ToString()) > 0) Save();
			return true;
		}
	}
}
