// Stand-in for the Unity engine (UnityEngine): 2D colliders with point queries (Physics2D), Rigidbody2D and Camera.
using System.Linq;
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		public bool isTrigger { get; set; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
		internal Vector2 Center => (Vector2)transform.TransformPoint(offset);
		public virtual bool OverlapPoint(Vector2 point) => false;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public override bool OverlapPoint(Vector2 p)
		{
			var s = transform.lossyScale;
			var d = p - Center;
			return System.Math.Abs(d.x) <= System.Math.Abs(size.x * s.x) / 2 && System.Math.Abs(d.y) <= System.Math.Abs(size.y * s.y) / 2;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		public override bool OverlapPoint(Vector2 p)
		{
			var s = transform.lossyScale;
			float r = radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Abs(s.y));
			return (p - Center).sqrMagnitude <= r * r;
		}
	}

	public enum RigidbodyType2D { Dynamic, Kinematic, Static }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float gravityScale { get; set; } = 1;
		public bool isKinematic { get; set; }
		public bool simulated { get; set; } = true;
		public RigidbodyType2D bodyType { get; set; }
		public void AddForce(Vector2 force) => velocity += force;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public float distance { get; set; }
		public Transform transform => collider ? collider.transform : null;
		public Rigidbody2D rigidbody => collider ? collider.attachedRigidbody : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider;
	}

	public static class Physics2D
	{
		// Only point queries (a zero direction): every enabled, active 2D collider that holds the point.
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) =>
			EngineLoop.AllComponents(true).OfType<Collider2D>().Where(c => c.enabled && c.OverlapPoint(origin))
				.Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction).FirstOrDefault();
		public static Collider2D OverlapPoint(Vector2 point) => RaycastAll(point, Vector2.zero).Select(h => h.collider).FirstOrDefault();
	}

	public class Camera : Behaviour
	{
		public static Camera main =>
			EngineLoop.AllComponents(true).OfType<Camera>().Where(c => c.enabled).OrderBy(c => c.CompareTag("MainCamera") ? 0 : 1).FirstOrDefault();
		public float orthographicSize { get; set; } = 5;
		public bool orthographic { get; set; } = true;
		public float fieldOfView { get; set; } = 60;
		public float aspect => (float)Screen.width / Screen.height;
		// Screen and world map one to one.
		public Vector3 ScreenToWorldPoint(Vector3 p) => p;
		public Vector3 WorldToScreenPoint(Vector3 p) => p;
		public Vector3 ViewportToWorldPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
	}
}
