// Stand-in for the Unity engine (UnityEngine): Resources (JSON prefabs and ScriptableObjects, text assets from the
// output's Resources folder), the blank objects that stand in for saved references, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		/// <summary>
		/// Assets are read as loose files from a Resources folder beside the program, not from
		/// packed build data as in Unity.
		/// </summary>
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) return null;
			bool text = type == typeof(TextAsset);
			string key = path + (text ? "|text" : "");
			if (!cache.TryGetValue(key, out var asset) || !asset)
			{
				asset = null;
				string file = Path.Combine(Root, path);
				if (text || type == typeof(Object))
				{
					// Unity accepts more text extensions than the three tried here, and a .bytes
					// file is read here as text.
					var f = new[] { ".txt", ".json", ".bytes" }.Select(x => file + x).FirstOrDefault(File.Exists);
					if (f != null) asset = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
				}
				if (!text && File.Exists(file + ".json"))
				{
					string json = File.ReadAllText(file + ".json");
					if (typeof(ScriptableObject).IsAssignableFrom(type))
					{
						// As the engine loads an asset: its saved state first, then Awake and OnEnable.
						var so = (ScriptableObject)Activator.CreateInstance(type, true);
						so.name = Path.GetFileName(path);
						JsonUtility.FromJsonOverwrite(json, so);
						// Null sprite, texture, audio clip and material fields get blank objects
						// here; Unity leaves an unassigned asset reference null.
						Blanks.FillAssets(so, new HashSet<object>(), 0);
						EngineLoop.Send(so, "Awake");
						EngineLoop.Send(so, "OnEnable");
						asset = so;
					}
					else if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
					{
						using var doc = JsonDocument.Parse(json);
						if (doc.RootElement.TryGetProperty("components", out _)) asset = Prefab(doc.RootElement);
					}
				}
				if (asset == null) return null;
				cache[key] = asset;
			}
			if (type.IsInstanceOfType(asset)) return asset;
			return typeof(Component).IsAssignableFrom(type) && asset is GameObject g ? g.GetComponent(type) : null;
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
		/// <summary>
		/// Only components of scene objects and assets in the Resources cache are returned; Unity's
		/// version also yields GameObjects and every loaded asset, prefabs included.
		/// </summary>
		public static Object[] FindObjectsOfTypeAll(Type type) =>
			EngineLoop.AllComponents(false).Where(type.IsInstanceOfType).Concat(cache.Values.Where(type.IsInstanceOfType)).Distinct().ToArray<Object>();

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded: the operation is already done when returned, where Unity frees
			// unreferenced assets over later frames.
			var op = new AsyncOperation();
			op.isDone = true;
			return op;
		}

		// A prefab template from the JSON format {"name","tag"?,"components":[{"type","fields"}],"children":[...]}.
		internal static GameObject Prefab(JsonElement e) => EngineLoop.MakeAsset(declared => Node(e, null, declared));

		static GameObject Node(JsonElement e, Transform parent, List<Component> declared)
		{
			var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject");
			if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
			go.transform.SetParent(parent, false);
			if (e.TryGetProperty("components", out var cs))
				foreach (var c in cs.EnumerateArray())
				{
					string tn = c.ValueKind == JsonValueKind.String ? c.GetString() : c.GetProperty("type").GetString();
					var t = EngineLoop.FindType(tn);
					if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogWarning("Prefab component type not found: " + tn); continue; }
					var comp = go.AddComponent(t);
					if (c.ValueKind == JsonValueKind.Object && c.TryGetProperty("fields", out var f))
						try { JsonUtility.FromJsonOverwrite(f.GetRawText(), comp); }
						catch (Exception x) { Debug.LogException(x); }
					declared.Add(comp);
				}
			if (e.TryGetProperty("children", out var ch))
				foreach (var c in ch.EnumerateArray()) Node(c, go.transform, declared);
			return go;
		}
	}

	// Blank objects for still-null saved references of loaded components, as a scene's saved references hold.
	internal static class Blanks
	{
		const int MaxDepth = 3;
		static readonly string[] assetTypes = { "Sprite", "Texture", "Texture2D", "AudioClip", "Material" };

		// Saved fields: public or [SerializeField]; for copying, an engine component keeps all its state (a Text's text).
		internal static IEnumerable<FieldInfo> Serialized(Type type, bool copy = false)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
				&& t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object) && !typeof(Transform).IsAssignableFrom(t); t = t.BaseType)
			{
				bool engine = copy && t.Namespace?.StartsWith("UnityEngine") == true;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((engine || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized) && !f.IsInitOnly && Saved(f.FieldType))
						yield return f;
			}
		}

		static bool Saved(Type t)
		{
			if (t.IsArray) return Saved(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Saved(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsSerializable && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType);
		}

		static bool IsAsset(Type t) => assetTypes.Contains(t.Name) && typeof(Object).IsAssignableFrom(t);
		static bool IsSingleton(Type t) =>
			t.GetMember("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).Length > 0;

		static Object BlankAsset(Type t, string name)
		{
			if (!IsAsset(t) || t.IsAbstract) return null;
			Object a;
			try { a = (Object)Activator.CreateInstance(t, true); }
			catch { a = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
			a.name = name;
			return a;
		}

		// Fills the targets' fields; a Component field is first bound to a component of its type among `declared`.
		internal static void Fill(List<Component> targets, List<Component> declared)
		{
			var seen = new HashSet<object>();
			foreach (var c in targets.ToArray()) Fill(c, declared, 0, seen);
		}

		static Transform Child(Component c, string name)
		{
			var t = new GameObject(name).transform;
			t.SetParent(c.transform, false);
			return t;
		}

		static void Fill(Component c, List<Component> declared, int depth, HashSet<object> seen)
		{
			if (!seen.Add(c)) return;
			for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
				if (EngineLoop.Saved.TryGetValue(t.Name, out var saved)) EngineLoop.Guard(() => saved(c));
			foreach (var x in c.gameObject.InTree(true).ToArray()) Fill(x, declared, depth, seen);
			foreach (var f in Serialized(c.GetType()))
			{
				var ft = f.FieldType;
				var v = f.GetValue(c);
				if (!typeof(Object).IsAssignableFrom(ft))
				{
					if (v == null && (v = NewDefault(ft)) != null) f.SetValue(c, v);
					FillAssets(v, seen, 0);
					continue;
				}
				if (v != null) continue;
				// Unity keeps an unassigned GameObject, Transform or component reference null;
				// here a declared component is bound, or a child named after the field is made,
				// down to three levels.
				if (ft == typeof(GameObject)) v = depth < MaxDepth ? Child(c, f.Name).gameObject : null;
				else if (typeof(Transform).IsAssignableFrom(ft)) v = depth < MaxDepth ? Child(c, f.Name) : null;
				else if (typeof(Component).IsAssignableFrom(ft))
				{
					v = declared.FirstOrDefault(d => d != c && ft.IsInstanceOfType(d));
					if (v == null && !ft.IsAbstract && depth < MaxDepth && !IsSingleton(ft))
					{
						var comp = Child(c, f.Name).gameObject.AddComponent(ft);
						Fill(comp, declared, depth + 1, seen);
						v = comp;
					}
				}
				else v = BlankAsset(ft, f.Name);
				if (v != null) f.SetValue(c, v);
			}
		}

		// As the engine loads saved state: a null string, array, list or serializable class is made empty.
		static object NewDefault(Type t)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t.IsValueType || t.IsAbstract || t.IsGenericType || !t.IsSerializable || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return null;
			try { return Activator.CreateInstance(t, true); }
			catch { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
		}

		// Blank Sprite/Texture/AudioClip/Material for null fields of ScriptableObjects and serializable classes;
		// other null saved fields made empty.
		internal static void FillAssets(object o, HashSet<object> seen, int depth)
		{
			if (o == null || depth > 6 || o is string || o.GetType().IsValueType || (o is Object && o is not ScriptableObject) || !seen.Add(o)) return;
			if (o is IList list) { foreach (var x in list) FillAssets(x, seen, depth + 1); return; }
			if (o is not ScriptableObject && !o.GetType().IsSerializable) return;
			foreach (var f in Serialized(o.GetType()))
			{
				var v = f.GetValue(o);
				if (v == null && (v = IsAsset(f.FieldType) ? BlankAsset(f.FieldType, f.Name) : depth < 6 ? NewDefault(f.FieldType) : null) != null) f.SetValue(o, v);
				FillAssets(v, seen, depth + 1);
			}
		}
	}

	// Instantiate: a deep copy of a hierarchy; references into the copied hierarchy are remapped to the copies.
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> placement)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				copy.name = so.name + "(Clone)";
				CopyFields(so, copy, map);
				EngineLoop.Send(copy, "Awake");
				EngineLoop.Send(copy, "OnEnable");
				return copy;
			}
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return original.Copy();
			var root = CopyTree(src, map);
			root.name = src.name + "(Clone)";
			if (src.transform.parent != null) { root.transform.position = src.transform.position; root.transform.rotation = src.transform.rotation; }
			root.transform.SetParent(parent, worldStays);
			if (placement != null) { root.transform.position = placement.Item1; root.transform.rotation = placement.Item2; }
			foreach (var pair in map.ToArray()) if (pair.Key is Component c && c is not Transform) CopyFields(c, pair.Value, map);
			foreach (var g in map.Values.OfType<GameObject>()) g.held = EngineLoop.holdNew;
			if (!EngineLoop.holdNew && root.activeInHierarchy) EngineLoop.ActiveChanged(root, true);
			return map[original];
		}

		static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(g.name) { tag = g.tag, held = true };
			copy.selfActive = g.selfActive;
			map[g] = copy;
			RectTransform a = (RectTransform)g.transform, b = (RectTransform)copy.transform;
			b.localPosition = a.localPosition; b.localRotation = a.localRotation; b.localScale = a.localScale;
			b.anchorMin = a.anchorMin; b.anchorMax = a.anchorMax; b.pivot = a.pivot; b.sizeDelta = a.sizeDelta;
			b.offsetMax = a.offsetMax;
			map[a] = b;
			foreach (var c in g.components.Skip(1))
			{
				if (c.destroyed) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				if (c is Behaviour cb) ((Behaviour)cc).enabled = cb.enabled;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (var ch in g.transform.children.ToArray()) CopyTree(ch.gameObject, map).transform.SetParent(b, false);
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (var f in Blanks.Serialized(from.GetType(), true)) f.SetValue(to, Value(f.GetValue(from), map, 0));
		}

		static object Value(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Array arr:
					var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
					for (int i = 0; i < arr.Length; i++) na.SetValue(Value(arr.GetValue(i), map, depth + 1), i);
					return na;
			}
			var t = v.GetType();
			if (t.IsValueType || depth > 10) return v;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) nl.Add(Value(x, map, depth + 1));
				return nl;
			}
			if (!t.IsSerializable || v is Delegate) return v;
			object copy;
			try { copy = Activator.CreateInstance(t, true); }
			catch { return v; }
			foreach (var f in Blanks.Serialized(t, true)) f.SetValue(copy, Value(f.GetValue(v), map, depth + 1));
			return copy;
		}
	}
}
