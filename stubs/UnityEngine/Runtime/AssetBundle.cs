// Stand-in for the Unity engine (UnityEngine): AssetBundle, AssetBundleManifest, AssetBundleRequest and Caching
// over the stand-in's plain bundle format.
// For the web side (DownloadHandlerAssetBundle): `AssetBundle.LoadFromText(string json)` makes a bundle from a
// downloaded bundle file, and `Caching.MarkCached(string bundleName, Hash128 hash)` records a cached version.
//   bundle:   {"name":"enemies","assets":[{"name":"Enemy_1","type":"GameObject","components":["Enemy"]},{"name":"icon","type":"Sprite"}]}
//   manifest: {"bundles":[{"name":"enemies","hash":"<32 hex>","dependencies":[]}]}  (its asset "assetbundlemanifest")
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
			if (root.TryGetProperty("bundles", out _))
			{
				b.name = "AssetBundleManifest";
				b.manifest = new AssetBundleManifest(root) { name = "AssetBundleManifest" };
			}
			else
			{
				b.name = root.TryGetProperty("name", out var n) ? n.GetString() : "";
				if (root.TryGetProperty("assets", out var list))
					foreach (var a in list.EnumerateArray()) b.assets[a.GetProperty("name").GetString()] = a;
			}
			loaded.Add(b);
			return b;
		}

		public string[] GetAllAssetNames() => assets.Keys.ToArray();
		public bool Contains(string name) => assets.ContainsKey(name);
		public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
		public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
		public Object LoadAsset(string name, Type type)
		{
			if (manifest != null) return type.IsInstanceOfType(manifest) ? manifest : null;
			if (!assets.TryGetValue(name, out var a)) return null;
			if (!made.TryGetValue(name, out var obj) || !obj)
			{
				string kind = a.TryGetProperty("type", out var k) ? k.GetString() : "GameObject";
				var t = EngineLoop.FindType(kind);
				if (kind == "GameObject")
					obj = EngineLoop.MakeAsset(declared =>
					{
						var go = new GameObject(name);
						if (a.TryGetProperty("components", out var cs))
							foreach (var c in cs.EnumerateArray())
							{
								var ct = EngineLoop.FindType(c.GetString());
								if (ct != null && typeof(Component).IsAssignableFrom(ct)) declared.Add(go.AddComponent(ct));
								else Debug.LogWarning("Bundle component type not found: " + c.GetString());
							}
						return go;
					});
				else if (t != null && typeof(Object).IsAssignableFrom(t) && !t.IsAbstract)
				{
					try { obj = (Object)Activator.CreateInstance(t, true); }
					catch { obj = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
					obj.name = name;
				}
				else return null;
				made[name] = obj;
			}
			if (type.IsInstanceOfType(obj)) return obj;
			return typeof(Component).IsAssignableFrom(type) && obj is GameObject g ? g.GetComponent(type) : null;
		}
		public T[] LoadAllAssets<T>() where T : Object => assets.Keys.Select(LoadAsset<T>).Where(x => x != null).ToArray();
		public Object[] LoadAllAssets() => assets.Keys.Select(n => LoadAsset(n)).ToArray();
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new AssetBundleRequest(LoadAsset<T>(name));
		public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object => new AssetBundleRequest(LoadAllAssets<T>());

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
		public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loaded.ToArray();
	}

	public class AssetBundleManifest : Object
	{
		readonly Dictionary<string, (Hash128 hash, string[] deps)> bundles = new Dictionary<string, (Hash128, string[])>();
		internal AssetBundleManifest(JsonElement root)
		{
			foreach (var b in root.GetProperty("bundles").EnumerateArray())
				bundles[b.GetProperty("name").GetString()] = (Hash128.Parse(b.TryGetProperty("hash", out var h) ? h.GetString() : ""),
					b.TryGetProperty("dependencies", out var d) ? d.EnumerateArray().Select(x => x.GetString()).ToArray() : new string[0]);
		}
		public string[] GetAllAssetBundles() => bundles.Keys.ToArray();
		public Hash128 GetAssetBundleHash(string name) => bundles.TryGetValue(name, out var b) ? b.hash : default;
		public string[] GetAllDependencies(string name) => bundles.TryGetValue(name, out var b) ? b.deps : new string[0];
		public string[] GetDirectDependencies(string name) => GetAllDependencies(name);
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(object result)
		{
			asset = result as Object;
			allAssets = result as Object[] ?? new[] { asset };
			isDone = true;
		}
		public Object asset { get; }
		public Object[] allAssets { get; }
	}

	// The download cache: which versions of each bundle are held (in memory, for this run).
	public static class Caching
	{
		static readonly Dictionary<string, List<Hash128>> versions = new Dictionary<string, List<Hash128>>();
		public static bool ready => true;
		public static void MarkCached(string bundleName, Hash128 hash)
		{
			if (!versions.TryGetValue(bundleName, out var l)) versions[bundleName] = l = new List<Hash128>();
			if (!l.Contains(hash)) l.Add(hash);
		}
		public static void GetCachedVersions(string bundleName, List<Hash128> outList)
		{
			if (versions.TryGetValue(bundleName, out var l)) outList.AddRange(l);
		}
		public static bool IsVersionCached(string url, Hash128 hash) =>
			versions.TryGetValue(url.Substring(url.LastIndexOf('/') + 1), out var l) && l.Contains(hash);
		public static bool ClearOtherCachedVersions(string bundleName, Hash128 hash)
		{
			if (versions.TryGetValue(bundleName, out var l)) l.RemoveAll(h => h != hash);
			return true;
		}
		public static bool ClearAllCachedVersions(string bundleName) => versions.Remove(bundleName);
		public static bool ClearCache() { versions.Clear(); return true; }
	}
}
