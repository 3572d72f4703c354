// Stand-in for the Unity engine (UnityEngine): renderers, particles, animation, audio and canvas components
// that keep their state and draw or play nothing (an Animator only times its clips to send their events).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingLayerID { get; set; }
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public Gradient colorGradient { get; set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public struct SortingLayer
	{
		static readonly List<string> names = new List<string> { "Default" };
		public static int NameToID(string name)
		{
			if (!names.Contains(name)) names.Add(name);
			return names.IndexOf(name);
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play(bool withChildren) => isPlaying = true;
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isPlaying = false;
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	// Keeps the last state played. The clips' animation events: a state played
	// "<Name>[n]Animation" runs ClipLength seconds of animator time (while enabled, at speed) and sends On<Name>Animation
	// halfway, then OnEnd<Name>Animation and On<Name>EndAnimation, to the behaviours of its object (of its parent's for
	// a blank placeholder object that holds only the animator).
	public class Animator : Behaviour
	{
		public const float ClipLength = 0.5f;
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		MonoBehaviour owner;
		Coroutine clip;
		public float speed { get; set; } = 1;
		public int lastState { get; private set; }
		public static int StringToHash(string name)
		{
			if (name == null) return 0;
			int h = name.GetHashCode(StringComparison.Ordinal);
			names[h] = name;
			return h;
		}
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
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		public AudioClip lastOneShot { get; private set; }
		// A blank clip has no length: a looping one keeps playing, any other ends at once.
		public void Play() => isPlaying = clip && loop;
		public void Stop() { isPlaying = false; time = 0; }
		public void Pause() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public class CanvasRenderer : Component
	{
		public bool cull { get; set; }
	}

	public class GUIStyle
	{
	}

	public static class GUILayout
	{
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
	}

	public class GUILayoutOption { }
}
