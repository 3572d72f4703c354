// Stand-in for the Unity engine (UnityEngine): EngineLoop, the driver that does the engine's player loop
// (messages, coroutines, time, scene loading, end-of-frame Destroy). Not a Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
	public static class EngineLoop
	{
		// Game time per frame; timeScale scales it for Time.deltaTime.
		public static float FixedStep = 1f / 30f;
		// Scene name or path -> builder that creates the scene's root objects.
		public static readonly Dictionary<string, Action> SceneTable = new Dictionary<string, Action>();

		// Component type name -> what a saved object with that component holds beyond blanks (the player's scene
		// data: field values, child objects, other components); run on each such component a loader makes, before
		// its null fields are filled.
		public static readonly Dictionary<string, Action<Component>> Saved = new Dictionary<string, Action<Component>>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static bool holdNew;
		internal static List<GameObject> built;
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
		static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// Destroys every object and resets time, scenes, input and loaded resources.
		public static void Reset()
		{
			// Objects made by the messages of those destroyed (a singleton asked for again) go too.
			for (int pass = 0; pass < 3 && objects.Count > 0; pass++)
				foreach (var g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			objects.Clear(); coroutines.Clear(); operations.Clear(); doomed.Clear();
			SceneManager.ResetScenes();
			Resources.cache.Clear();
			AssetBundle.loaded.Clear();
			Input.ResetState();
			Time.time = Time.realtimeSinceStartup = Time.deltaTime = Time.unscaledDeltaTime = 0;
			Time.frameCount = 0; Time.timeScale = 1;
			Application.quitRequested = quitSent = paused = false;
			clock = lastFrame = 0;
		}

		// One frame: time, pending scene loads, Start, Update, coroutines, LateUpdate, end of frame.
		public static void Frame()
		{
			// The real-time clock, summed in double so that long runs keep to whole steps. A paused app (in the background)
			// runs no frames, only the clock goes on; the first frame after it has that time in its unscaled delta.
			Time.realtimeSinceStartup = (float)(clock += FixedStep);
			if (paused) return;
			Time.frameCount++;
			Time.unscaledDeltaTime = (float)(clock - lastFrame);
			lastFrame = clock;
			Time.deltaTime = FixedStep * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (var op in operations.ToArray())
			{
				if (!op.isDone) Guard(op.Poll);
				if (op.isDone) operations.Remove(op);
			}
			SceneManager.ProcessPending();
			// Like the engine, finished async operations resume their coroutines early in the frame, before Update.
			RunCoroutines(co => co.wait is AsyncOperation op && op.isDone);
			// In each root object, deeper objects start first: the parts an object holds (its saved references, made as
			// children here) are ready when its Start uses them, as the game's controllers expect.
			for (var pend = Live(c => !c.started); pend.Length > 0; pend = Live(c => !c.started))
				foreach (var c in pend.OrderBy(c => objects.IndexOf(c.transform.root.gameObject)).ThenByDescending(c => Depth(c.transform)))
					if (c.live && !c.started) { c.started = true; Send(c, "Start"); }
			foreach (var c in Live(c => c.started)) if (c.live) Send(c, "Update");
			RunCoroutines(co => co.wait is not WaitForEndOfFrame);
			foreach (var c in Live(c => c.started)) if (c.live) Send(c, "LateUpdate");
			RunCoroutines(co => co.wait is WaitForEndOfFrame);
			foreach (var d in doomed.ToArray())
				if (d.at <= Time.time) { doomed.Remove(d); DestroyNow(d.obj); }
		}

		static int Depth(Transform t)
		{
			int d = 0;
			for (; t.parent != null; t = t.parent) d++;
			return d;
		}

		public static void Run(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds - FixedStep / 2;
			while (Time.realtimeSinceStartup < end && !Application.quitRequested) Frame();
		}

		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			float end = Time.realtimeSinceStartup + maxSeconds;
			while (!condition())
			{
				if (Time.realtimeSinceStartup >= end || Application.quitRequested) return false;
				Frame();
			}
			return true;
		}

		static bool paused;
		static double clock, lastFrame;
		// The device sends these to every active behaviour.
		public static void Pause(bool on)
		{
			// Taps and keys given while the app was in the background never reach it.
			if (!on) Input.ResetState();
			Broadcast("OnApplicationPause", paused = on);
		}
		static bool quitSent;
		// OnApplicationQuit, once, then PlayerPrefs are saved; the loop then stops (as after Application.Quit).
		public static void Quit()
		{
			if (!quitSent) { Broadcast("OnApplicationQuit"); PlayerPrefs.Save(); }
			quitSent = Application.quitRequested = true;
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

		static MethodInfo Method(Type type, string name, int argc)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; m == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == argc);
			return methods[(type, name)] = m;
		}

		// Calls a message method of a script (private ones too); an exception is logged and the frame goes on.
		internal static void Send(Object target, string name, params object[] args)
		{
			if (target is not MonoBehaviour && target is not ScriptableObject) return;
			var m = Method(target.GetType(), name, args.Length);
			if (m == null) return;
			object r = null;
			Guard(() => r = m.Invoke(target, args.Length == 0 ? null : args));
			if (r is IEnumerator e && target is MonoBehaviour mb && mb) mb.StartCoroutine(e);
		}

		internal static void Guard(Action action)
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
			if (active) { Activate(new[] { g }); return; }
			foreach (var c in g.components.ToArray())
				if (!c.destroyed) { Sleep(c); if (c is MonoBehaviour mb) StopCoroutines(mb, x => true); }
			foreach (var ch in g.transform.children.ToArray())
				if (ch.gameObject.activeSelf) ActiveChanged(ch.gameObject, false);
		}

		// Objects that become active together: Awake for all of them first, then OnEnable.
		static void Activate(IEnumerable<GameObject> roots)
		{
			var all = new List<Component>();
			void Collect(GameObject g)
			{
				all.AddRange(g.components);
				foreach (var ch in g.transform.children) if (ch.gameObject.activeSelf) Collect(ch.gameObject);
			}
			foreach (var g in roots) if (g.activeInHierarchy) Collect(g);
			foreach (var c in all)
				if (!c.awoken && !c.destroyed && c.gameObject.activeInHierarchy) { c.awoken = true; Send(c, "Awake"); }
			foreach (var c in all)
				if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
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
			if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
		}

		// Runs a scene builder with new objects held inactive, fills their null saved references, then wakes them.
		internal static void Build(Action builder)
		{
			var list = built = new List<GameObject>();
			holdNew = true;
			try
			{
				Guard(builder);
				// A scene's root objects are what other objects' saved references may point at.
				Blanks.Fill(list.SelectMany(g => g.components).ToList(), list.Where(g => g.transform.parent == null).SelectMany(g => g.components).ToList());
			}
			finally { holdNew = false; built = null; }
			foreach (var g in list) g.held = false;
			Activate(list.Where(g => g.transform.parent == null).ToArray());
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
				Blanks.Fill(declared, declared);
				return go;
			}
			finally { holdNew = hold; built = list; }
		}

		// A prefab template (an asset, never active) carrying the given components, its saved references filled.
		public static GameObject Prefab(string name, params Type[] components) => MakeAsset(declared =>
		{
			var go = new GameObject(name);
			foreach (var t in components) declared.Add(go.AddComponent(t));
			return go;
		});

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		// A type by simple name from the loaded assemblies (those of this engine's load context first), the global namespace first.
		public static Type FindType(string name)
		{
			if (types.TryGetValue(name, out var t)) return t;
			var all = AssemblyLoadContext.GetLoadContext(typeof(EngineLoop).Assembly).Assemblies.Concat(AppDomain.CurrentDomain.GetAssemblies()).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
				.Where(x => x.Name == name || x.FullName == name).ToList();
			t = all.FirstOrDefault(x => x.Namespace == null) ?? all.FirstOrDefault(x => x.Namespace?.StartsWith("UnityEngine") == true) ?? all.FirstOrDefault();
			if (t != null) types[name] = t;
			return t;
		}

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

		static void RunCoroutines(Func<Coroutine, bool> phase)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done || !phase(co)) continue;
				if (!co.owner) { co.done = true; continue; }
				bool eof = co.wait is WaitForEndOfFrame;
				if (!eof && co.steppedFrame == Time.frameCount) continue;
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
				if (co.stack.Count == 0)
				{
					// A coroutine that waits on this one resumes at once, as in the engine.
					co.done = true;
					foreach (var p in coroutines.ToArray()) if (p.wait == co && !p.done) Step(p);
					break;
				}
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
