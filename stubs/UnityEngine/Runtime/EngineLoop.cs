// Stand-in for the Unity engine (UnityEngine): EngineLoop, the driver that does the engine's player loop
// (messages, coroutines, Invoke, time, scene loading, end-of-frame Destroy). Not a Unity API.
using System;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine
{
	public static class EngineLoop
	{
		// Game time per frame; timeScale scales it for Time.deltaTime.
		public static float FixedStep = 1f / 30f;
		// Scene name or path -> builder that creates the scene's root objects.
		public static readonly Dictionary<string, Action> SceneTable = new Dictionary<string, Action>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static bool holdNew;
		internal static List<GameObject> built;
		internal static float levelLoadTime;
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
		static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at, repeat;
		}

		// Destroys every object and resets time, scenes, input and loaded resources.
		public static void Reset()
		{
			foreach (var g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			objects.Clear(); coroutines.Clear(); invokes.Clear(); operations.Clear(); doomed.Clear();
			SceneManager.ResetScenes();
			Resources.cache.Clear();
			AssetBundle.loaded.Clear();
			Input.ResetState();
			Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
			Time.frameCount = 0; Time.timeScale = 1; levelLoadTime = 0;
			Application.quitRequested = false;
		}

		// One frame: time, pending scene loads, Start, Update, coroutines, Invoke, LateUpdate, end of frame.
		public static void Frame()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = FixedStep;
			Time.unscaledTime += FixedStep;
			Time.deltaTime = FixedStep * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (var op in operations.ToArray())
			{
				if (!op.isDone) Guard(op.Poll);
				if (op.isDone) operations.Remove(op);
			}
			SceneManager.ProcessPending();
			for (var pend = Live(c => !c.started); pend.Length > 0; pend = Live(c => !c.started))
				foreach (var c in pend)
					if (c.live && !c.started) { c.started = true; Send(c, "Start"); }
			foreach (var c in Live(c => c.started)) if (c.live) Send(c, "Update");
			RunCoroutines(false);
			foreach (var inv in invokes.ToArray())
			{
				if (Time.time < inv.at || !invokes.Contains(inv)) continue;
				if (!inv.owner) { invokes.Remove(inv); continue; }
				if (inv.repeat > 0) inv.at += inv.repeat; else invokes.Remove(inv);
				Send(inv.owner, inv.method);
			}
			foreach (var c in Live(c => c.started)) if (c.live) Send(c, "LateUpdate");
			RunCoroutines(true);
			foreach (var d in doomed.ToArray())
				if (d.at <= Time.time) { doomed.Remove(d); DestroyNow(d.obj); }
		}

		public static void Run(float seconds)
		{
			float end = Time.unscaledTime + seconds - FixedStep / 2;
			while (Time.unscaledTime < end && !Application.quitRequested) Frame();
		}

		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			float end = Time.unscaledTime + maxSeconds;
			while (!condition())
			{
				if (Time.unscaledTime >= end || Application.quitRequested) return false;
				Frame();
			}
			return true;
		}

		// The device sends these to every active behaviour.
		public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);
		public static void Focus(bool focus) => Broadcast("OnApplicationFocus", focus);
		public static void Quit()
		{
			Broadcast("OnApplicationQuit");
			Application.quitRequested = true;
		}
		static void Broadcast(string message, params object[] args)
		{
			foreach (var c in Live(c => true)) Send(c, message, args);
		}

		static Component[] Live(Func<Component, bool> filter) =>
			objects.ToArray().SelectMany(g => g.components.ToArray()).Where(c => c.live && c is Behaviour && filter(c)).ToArray();

		internal static IEnumerable<Component> AllComponents(bool activeOnly) =>
			objects.ToArray().Where(g => !g.destroyed && (activeOnly ? g.activeInHierarchy : g.transform.root.gameObject.sceneHandle != SceneManager.AssetHandle))
				.SelectMany(g => g.components.Where(c => !c.destroyed));

		internal static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition);
			return methods[(type, name)] = m;
		}

		// Calls a message method (private ones too); an exception is logged and the frame goes on.
		internal static void Send(Object target, string name, params object[] args)
		{
			var m = Method(target.GetType(), name);
			if (m == null) return;
			var ps = m.GetParameters();
			var a = ps.Length == 0 ? null : ps.Select((p, i) => i < args.Length ? args[i] : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
			object r = null;
			Guard(() => r = m.Invoke(target, a));
			if (r is IEnumerator e && target is MonoBehaviour mb && mb) mb.StartCoroutine(e);
		}

		static void Guard(Action action)
		{
			try { action(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// Awake on first activation, OnEnable when enabled and active.
		internal static void Wake(Component c)
		{
			if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
			if (c is Behaviour b && b.enabled && !c.live && !c.destroyed && c.gameObject.activeInHierarchy) { c.live = true; Send(c, "OnEnable"); }
		}

		static void Sleep(Component c)
		{
			if (!c.live) return;
			c.live = false;
			Send(c, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b, bool on)
		{
			if (on) Wake(b); else Sleep(b);
		}

		internal static void ActiveChanged(GameObject g, bool active)
		{
			if (g.destroyed || g.activeInHierarchy != active) return;
			foreach (var c in g.components.ToArray())
			{
				if (c.destroyed) continue;
				if (active) Wake(c);
				else { Sleep(c); if (c is MonoBehaviour mb) StopCoroutines(mb, x => true); }
			}
			foreach (var ch in g.transform.children.ToArray())
				if (ch.gameObject.activeSelf) ActiveChanged(ch.gameObject, active);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!doomed.Exists(d => ReferenceEquals(d.obj, obj))) doomed.Add((obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject g)
			{
				foreach (var c in g.components.ToArray()) Sleep(c);
				foreach (var ch in g.transform.children.ToArray()) DestroyNow(ch.gameObject);
				foreach (var c in g.components.ToArray()) Finish(c);
				g.destroyed = true;
				g.transform.parentT?.children.Remove(g.transform);
				objects.Remove(g);
			}
			else if (obj is Component c && c is not Transform)
			{
				Sleep(c);
				Finish(c);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void Finish(Component c)
		{
			if (c.awoken) Send(c, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb, x => true);
				invokes.RemoveAll(i => i.owner == mb);
			}
		}

		// Runs a scene builder with new objects held inactive, fills their null saved references, then wakes them.
		internal static void Build(Action builder)
		{
			var list = built = new List<GameObject>();
			holdNew = true;
			try
			{
				Guard(builder);
				Blanks.Fill(list.SelectMany(g => g.components).ToList());
			}
			finally { holdNew = false; built = null; }
			foreach (var g in list) g.held = false;
			foreach (var g in list.ToArray())
				if (g.transform.parent == null && g.activeInHierarchy) ActiveChanged(g, true);
		}

		// Creates an asset (a prefab template): held inactive for good, in no scene, its saved references filled.
		internal static GameObject MakeAsset(Func<List<Component>, GameObject> create)
		{
			bool hold = holdNew; var list = built;
			holdNew = true; built = null;
			try
			{
				var declared = new List<Component>();
				var go = create(declared);
				go.sceneHandle = SceneManager.AssetHandle;
				Blanks.Fill(declared);
				return go;
			}
			finally { holdNew = hold; built = list; }
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		// A type by simple name from the loaded assemblies, the global namespace first.
		public static Type FindType(string name)
		{
			if (types.TryGetValue(name, out var t)) return t;
			var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
				.Where(x => x.Name == name || x.FullName == name).ToList();
			t = all.FirstOrDefault(x => x.Namespace == null) ?? all.FirstOrDefault(x => x.Namespace?.StartsWith("UnityEngine") == true) ?? all.FirstOrDefault();
			if (t != null) types[name] = t;
			return t;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
			invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, root = routine };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var co in coroutines.ToArray())
				if (co.owner == (object)owner && which(co)) { co.done = true; coroutines.Remove(co); }
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!co.owner) { co.done = true; continue; }
				bool eof = co.wait is WaitForEndOfFrame;
				if (eof != endOfFrame || (!eof && co.steppedFrame == Time.frameCount)) continue;
				bool ready = co.wait switch
				{
					WaitForSeconds w => Time.time >= co.resumeAt,
					Coroutine c => c.done,
					AsyncOperation op => op.isDone,
					_ => true
				};
				if (ready) Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// Runs the coroutine to its next yield; a yielded IEnumerator runs nested.
		static void Step(Coroutine co)
		{
			co.steppedFrame = Time.frameCount;
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; break; }
				var e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.done = true; break; }
				if (!more) { co.stack.Pop(); continue; }
				var y = e.Current;
				if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
				co.wait = y;
				if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
				return;
			}
		}
	}
}
