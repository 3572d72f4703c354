// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built from EngineLoop.SceneTable.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		readonly int h;
		internal Scene(int handle) { h = handle; }
		SceneManager.Data D { get { int x = h; return SceneManager.scenes.FirstOrDefault(s => s.handle == x); } }
		public int handle => h;
		public string name => D?.name ?? (h == SceneManager.DontDestroyHandle ? "DontDestroyOnLoad" : null);
		public string path => D?.path;
		public int buildIndex => D?.buildIndex ?? -1;
		public bool isLoaded => D != null;
		public bool IsValid() => D != null || h == SceneManager.DontDestroyHandle;
		public int rootCount => GetRootGameObjects().Length;
		public GameObject[] GetRootGameObjects()
		{
			int x = h;
			return 			EngineLoop.objects.Where(g => g.transform.parent == null && g.sceneHandle == x).ToArray();
		}
		public static bool operator ==(Scene a, Scene b) => a.h == b.h;
		public static bool operator !=(Scene a, Scene b) => a.h != b.h;
		public override bool Equals(object o) => o is Scene s && s.h == h;
		public override int GetHashCode() => h;
	}

	public static class SceneManager
	{
		internal const int DontDestroyHandle = 1, AssetHandle = -1;
		internal sealed class Data { public int handle, buildIndex; public string name, path; }
		internal static readonly List<Data> scenes = new List<Data>();
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
		static int nextHandle = 2, activeHandle, buildingHandle;

		internal static int CurrentHandle => EngineLoop.holdNew && buildingHandle != 0 ? buildingHandle : activeHandle;
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;
		public static int sceneCount => scenes.Count;
		public static int sceneCountInBuildSettings => EngineLoop.SceneTable.Count;
		public static Scene GetActiveScene() => new Scene(activeHandle);
		public static bool SetActiveScene(Scene s)
		{
			if (!s.isLoaded) return false;
			var old = GetActiveScene();
			activeHandle = s.handle;
			activeSceneChanged?.Invoke(old, s);
			return true;
		}
		public static Scene GetSceneAt(int index) => new Scene(scenes[index].handle);
		public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name || s.path == name)?.handle ?? 0);

		static Action Builder(string name) =>
			EngineLoop.SceneTable.TryGetValue(name, out var b) ? b
			: EngineLoop.SceneTable.TryGetValue(Short(name), out b) ? b : null;
		static string Short(string name)
		{
			name = name.Replace('\\', '/');
			name = name.Substring(name.LastIndexOf('/') + 1);
			return name.EndsWith(".unity") ? name.Substring(0, name.Length - 6) : name;
		}

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (Builder(sceneName) == null) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: not in the scene table"); return; }
			pending.Add((sceneName, mode, null));
		}
		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (Builder(sceneName) == null) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: not in the scene table"); return null; }
			var op = new AsyncOperation();
			pending.Add((sceneName, mode, op));
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(Short(sceneName)));
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			var op = new AsyncOperation();
			Unload(scene);
			op.isDone = true;
			return op;
		}

		static void Unload(Scene scene)
		{
			var d = scenes.FirstOrDefault(s => s.handle == scene.handle);
			if (d == null) return;
			foreach (var g in scene.GetRootGameObjects()) EngineLoop.DestroyNow(g);
			scenes.Remove(d);
			if (activeHandle == d.handle) activeHandle = scenes.FirstOrDefault()?.handle ?? 0;
			sceneUnloaded?.Invoke(scene);
		}

		internal static void ResetScenes()
		{
			scenes.Clear(); pending.Clear();
			activeHandle = buildingHandle = 0;
		}

		// Loads requested scenes at the start of a frame; an async load waits while allowSceneActivation is false.
		internal static void ProcessPending()
		{
			while (pending.Count > 0)
			{
				var (name, mode, op) = pending[0];
				if (op != null && !op.allowSceneActivation) { op.progress = 0.9f; return; }
				pending.RemoveAt(0);
				Load(name, mode);
				if (op != null) op.isDone = true;
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (var s in scenes.ToArray()) Unload(new Scene(s.handle));
			var keys = EngineLoop.SceneTable.Keys.Select(Short).Distinct().ToList();
			var d = new Data { handle = nextHandle++, name = Short(name), path = "Assets/" + (name.Contains('/') ? name : "Scenes/" + name) + ".unity" };
			d.buildIndex = keys.IndexOf(d.name);
			scenes.Add(d);
			if (mode == LoadSceneMode.Single || activeHandle == 0) activeHandle = d.handle;
			var scene = new Scene(d.handle);
			buildingHandle = d.handle;
			EngineLoop.Build(Builder(name));
			buildingHandle = 0;
			EngineLoop.levelLoadTime = Time.time;
			sceneLoaded?.Invoke(scene, mode);
		}
	}
}
