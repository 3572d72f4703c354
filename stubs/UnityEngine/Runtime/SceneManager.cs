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
		internal readonly int handle;
		internal Scene(int handle) { this.handle = handle; }
		SceneManager.Data D { get { int h = handle; return SceneManager.scenes.FirstOrDefault(s => s.handle == h); } }
		public string name => D?.name;
		public string path => D?.path;
		// Prefab assets lie in no scene; DontDestroyOnLoad objects lie in a scene of their own.
		public bool IsValid() => handle != SceneManager.AssetHandle;
		public override bool Equals(object o) => o is Scene s && s.handle == handle;
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		internal const int DontDestroyHandle = 1, AssetHandle = -1;
		internal sealed class Data { public int handle; public string name, path; }
		internal static readonly List<Data> scenes = new List<Data>();
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
		static int nextHandle = 2, activeHandle, buildingHandle;

		// The scene new objects go to: the one being built, else the active one.
		internal static int CurrentHandle => EngineLoop.holdNew && buildingHandle != 0 ? buildingHandle : activeHandle;
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static int sceneCount => scenes.Count;
		public static bool SetActiveScene(Scene s)
		{
			if (s.name == null) return false;
			activeHandle = s.handle;
			return true;
		}
		public static Scene GetSceneAt(int index) => new Scene(scenes[index].handle);

		static Action Builder(string name) =>
			EngineLoop.SceneTable.TryGetValue(name, out var b) ? b
			: EngineLoop.SceneTable.TryGetValue(Short(name), out b) ? b : null;
		static string Short(string name)
		{
			name = name.Substring(name.LastIndexOf('/') + 1);
			return name.EndsWith(".unity") ? name.Substring(0, name.Length - 6) : name;
		}

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (Builder(sceneName) == null) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: not in the scene table"); return; }
			pending.Add((sceneName, mode, null));
		}
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (Builder(sceneName) == null) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: not in the scene table"); return null; }
			var op = new AsyncOperation();
			pending.Add((sceneName, mode, op));
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			// The scene is unloaded at once and the returned operation is already done, where
			// Unity unloads over later frames.
			var d = scenes.FirstOrDefault(s => s.name == Short(sceneName));
			if (d == null) return null;
			Unload(d);
			var op = new AsyncOperation();
			op.isDone = true;
			return op;
		}

		static void Unload(Data d)
		{
			foreach (var g in EngineLoop.objects.ToArray())
				if (g.transform.parent == null && g.sceneHandle == d.handle) EngineLoop.DestroyNow(g);
			scenes.Remove(d);
			if (activeHandle == d.handle) activeHandle = scenes.FirstOrDefault()?.handle ?? 0;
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
				EngineLoop.Guard(() => Load(name, mode));
				if (op != null) EngineLoop.Guard(() => op.isDone = true);
			}
		}

		// Single mode first destroys every object not under DontDestroyOnLoad.
		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				scenes.Clear();
				foreach (var g in EngineLoop.objects.ToArray())
					if (g.transform.parent == null && g.sceneHandle != DontDestroyHandle && g.sceneHandle != AssetHandle) EngineLoop.DestroyNow(g);
			}
			var d = new Data { handle = nextHandle++, name = Short(name), path = "Assets/" + (name.Contains('/') ? name : "Scenes/" + name) + ".unity" };
			scenes.Add(d);
			if (mode == LoadSceneMode.Single || activeHandle == 0) activeHandle = d.handle;
			buildingHandle = d.handle;
			// The scene's contents come from running the builder delegate found in
			// EngineLoop.SceneTable, not from a scene asset as in Unity.
			EngineLoop.Build(Builder(name));
			buildingHandle = 0;
			sceneLoaded?.Invoke(new Scene(d.handle), mode);
		}
	}
}
