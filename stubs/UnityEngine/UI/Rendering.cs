// Stand-in for the Unity engine (UnityEngine): renderers, particles, animation, audio and canvas components
// that keep their state and draw or play nothing (an Animator only times its clips to send their events).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public Material material { get; set; }
		public Material sharedMaterial { get => material; set => material = value; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public Bounds bounds => new Bounds(transform.position, Vector3.one);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public class TrailRenderer : Renderer
	{
		public Gradient colorGradient { get; set; }
		public float time { get; set; } = 5;
		public bool emitting { get; set; } = true;
		public void Clear() { }
	}

	public class LineRenderer : Renderer
	{
		public int positionCount { get; set; }
		public void SetPosition(int index, Vector3 position) { }
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
	}

	public struct SortingLayer
	{
		static readonly List<string> names = new List<string> { "Default" };
		public static int NameToID(string name)
		{
			if (!names.Contains(name)) names.Add(name);
			return names.IndexOf(name);
		}
		public static string IDToName(int id) => id >= 0 && id < names.Count ? names[id] : "";
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool isStopped => !isPlaying;
		public void Play() => isPlaying = true;
		public void Play(bool withChildren) => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Stop(bool withChildren) => isPlaying = false;
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isPlaying = false;
		public void Pause() => isPlaying = false;
		public void Clear() { }
		public void Emit(int count) { }
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public class RuntimeAnimatorController : Object { }

	// Keeps the last state played, triggers set and parameter values. The clips' animation events: a state played
	// "<Name>[n]Animation" runs ClipLength seconds of animator time (while enabled, at speed) and sends On<Name>Animation
	// halfway, then OnEnd<Name>Animation and On<Name>EndAnimation, to the behaviours of its object (of its parent's for
	// a blank placeholder object that holds only the animator).
	public class Animator : Behaviour
	{
		public const float ClipLength = 0.5f;
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		MonoBehaviour owner;
		Coroutine clip;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1;
		public int lastState { get; private set; }
		public string lastTrigger { get; private set; }
		public static int StringToHash(string name)
		{
			if (name == null) return 0;
			int h = name.GetHashCode(StringComparison.Ordinal);
			names[h] = name;
			return h;
		}
		public void Play(string stateName, int layer = -1, float normalizedTime = 0) => Play(StringToHash(stateName), layer, normalizedTime);
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0)
		{
			lastState = stateNameHash;
			if (owner && clip != null) owner.StopCoroutine(clip);
			var target = GetComponent<MonoBehaviour>() ? gameObject : transform.parent ? transform.parent.gameObject : null;
			owner = target ? target.GetComponent<MonoBehaviour>() : null;
			clip = owner && owner.isActiveAndEnabled && names.TryGetValue(stateNameHash, out var state) && state.EndsWith("Animation")
				? owner.StartCoroutine(Clip(target, state.Substring(0, state.Length - 9).TrimEnd("0123456789".ToCharArray()))) : null;
		}
		System.Collections.IEnumerator Clip(GameObject target, string name)
		{
			bool half = false;
			for (float t = 0; t < ClipLength; t += enabled ? Time.deltaTime * speed : 0)
			{
				if (!half && t >= ClipLength / 2) { half = true; Send(target, "On" + name + "Animation"); }
				yield return null;
			}
			clip = null;
			Send(target, "OnEnd" + name + "Animation");
			Send(target, "On" + name + "EndAnimation");
		}
		static void Send(GameObject target, string message)
		{
			foreach (var c in target.components.ToArray()) EngineLoop.Send(c, message);
		}
		public void Update(float deltaTime) { }
		public void Rebind() { }
		public void SetTrigger(string name) { lastTrigger = name; parameters[StringToHash(name)] = true; }
		public void SetTrigger(int id) => parameters[id] = true;
		public void ResetTrigger(string name) => parameters.Remove(StringToHash(name));
		public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
		public void SetBool(int id, bool value) => parameters[id] = value;
		public bool GetBool(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is bool b && b;
		public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
		public float GetFloat(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0;
		public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
		public int GetInteger(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is int i ? i : 0;
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }
		public bool isPlaying { get; private set; }
		public string lastPlayed { get; private set; }
		public bool Play() { isPlaying = true; lastPlayed = clip ? clip.name : null; return true; }
		public bool Play(string animation) { isPlaying = true; lastPlayed = animation; return true; }
		public void Stop() => isPlaying = false;
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public float time { get; set; }
		public float pitch { get; set; } = 1;
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }
		public AudioClip lastOneShot { get; private set; }
		// A blank clip has no length: a looping one keeps playing, any other ends at once.
		public void Play() => isPlaying = clip && loop;
		public void Stop() { isPlaying = false; time = 0; }
		public void Pause() => isPlaying = false;
		public void UnPause() => isPlaying = clip && loop;
		public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
		public void PlayOneShot(AudioClip clip, float volumeScale) => lastOneShot = clip;
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
		public float scaleFactor { get; set; } = 1;
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public class CanvasRenderer : Component
	{
		public float GetAlpha() => alpha;
		public void SetAlpha(float a) => alpha = a;
		float alpha = 1;
		public bool cull { get; set; }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
	}

	public class GUILayoutOption { }
}
