// Stand-in for the Unity engine (UnityEngine): Rect, curves and gradients.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Rect keeps only a size, unlike Unity's positioned Rect; AnimationCurve wraps only after its
	/// last key and has no preWrapMode, which Unity's has.
	/// </summary>
	[Serializable]
	public struct Rect
	{
		public float width, height;
		public Vector2 size => new Vector2(width, height);
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public WrapMode postWrapMode;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public float Evaluate(float t)
		{
			if (keys.Length == 0) return 0;
			float end = keys[keys.Length - 1].time, start = keys[0].time, len = end - start;
			if (t > end && len > 0 && (postWrapMode == WrapMode.Loop || postWrapMode == WrapMode.PingPong))
			{
				float k = (t - start) % (2 * len);
				t = start + (postWrapMode == WrapMode.Loop ? k % len : k <= len ? k : 2 * len - k);
			}
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (t <= keys[i].time)
				{
					// Cubic Hermite between the two keys, using their tangents.
					var a = keys[i - 1]; var b = keys[i];
					float dt = b.time - a.time;
					if (dt <= 0) return b.value;
					float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
					return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
						+ (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
				}
			return keys[keys.Length - 1].value;
		}
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	[Serializable]
	public class Gradient
	{
	}
}
