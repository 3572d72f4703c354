// Stand-in for the Unity engine (UnityEngine): 2D colliders with point queries (Physics2D) and Camera.
using System;
using System.Linq;
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		internal Vector2 Center => transform.TransformPoint(offset);
		internal virtual bool Holds(Vector2 p) => false;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override bool Holds(Vector2 p)
		{
			Vector2 s = transform.lossyScale, d = p - Center;
			return Math.Abs(d.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(d.y) <= Math.Abs(size.y * s.y) / 2;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override bool Holds(Vector2 p)
		{
			Vector2 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			return (p - Center).sqrMagnitude <= r * r;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Transform transform => collider ? collider.transform : null;
	}

	public static class Physics2D
	{
		// Only point queries (the game passes a zero direction): every enabled, active 2D collider that holds the point.
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) =>
			EngineLoop.AllComponents(true).OfType<Collider2D>().Where(c => c.enabled && c.Holds(origin))
				.Select(c => new RaycastHit2D { collider = c }).ToArray();
	}

	public class Camera : Behaviour
	{
		public static Camera main =>
			EngineLoop.AllComponents(true).OfType<Camera>().Where(c => c.enabled).OrderBy(c => c.CompareTag("MainCamera") ? 0 : 1).FirstOrDefault();
		public float orthographicSize { get; set; } = 5;
		// Screen and world map one to one.
		public Vector3 ScreenToWorldPoint(Vector3 p) => p;
	}
}
