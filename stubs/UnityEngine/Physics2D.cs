// Stand-in for the Unity engine (2D physics queries and colliders): not the real UnityEngine, a plain replacement so the game's scripts run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Shapes are axis aligned (rotation is ignored) and scaled by the object's lossy scale.
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		internal Vector2 Center { get { Vector3 s = transform.lossyScale, p = transform.position; return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y); } }
		internal virtual Vector2 Half => Vector2.zero;
		internal virtual bool IsCircle => false;
		internal float Radius => Half.x;
		internal float Area => 4 * Half.x * Half.y;
		public Bounds bounds { get { Vector2 c = Center, h = Half; return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(2 * h.x, 2 * h.y, 0)); } }

		public bool OverlapPoint(Vector2 p)
		{
			Vector2 c = Center, h = Half;
			if (IsCircle) return (p - c).sqrMagnitude <= Radius * Radius;
			return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
		}

		// Overlap with a box given by its centre and half size.
		internal bool OverlapsBox(Vector2 c2, Vector2 h2)
		{
			Vector2 c = Center, h = Half;
			if (!IsCircle) return Math.Abs(c.x - c2.x) < h.x + h2.x && Math.Abs(c.y - c2.y) < h.y + h2.y;
			float dx = Math.Max(Math.Abs(c.x - c2.x) - h2.x, 0), dy = Math.Max(Math.Abs(c.y - c2.y) - h2.y, 0);
			return dx * dx + dy * dy < Radius * Radius;
		}

		internal bool Overlaps(Collider2D o)
		{
			if (IsCircle && o.IsCircle) { float r = Radius + o.Radius; return (Center - o.Center).sqrMagnitude < r * r; }
			return IsCircle ? OverlapsBox(o.Center, o.Half) : o.OverlapsBox(Center, Half);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2 Half { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override bool IsCircle => true;
		internal override Vector2 Half { get { Vector3 s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); return new Vector2(r, r); } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		internal static readonly HashSet<long> ignored = new HashSet<long>();

		// Ignored pairs get no contact and no trigger messages.
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => ignored.Add(Host.Key(collider1, collider2));

		internal static List<Collider2D> Active()
		{
			List<Collider2D> r = new List<Collider2D>();
			foreach (Component c in Host.components) if (c is Collider2D col && !c.destroyed && col.enabledFlag && c.go.activeInHierarchy) r.Add(col);
			return r;
		}

		// The scripts cast with Vector2.zero: the collider under the point, in the mask's layers, triggers included.
		// When several are under it, the smallest one (the latest created on a tie).
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			// Direction and distance go unused here; Unity casts along direction up to distance
			// and returns the nearest hit.
			Collider2D best = null;
			foreach (Collider2D c in Active())
				if ((layerMask & (1 << c.go.layer)) != 0 && c.OverlapPoint(origin) && (best == null || c.Area <= best.Area)) best = c;
			return new RaycastHit2D { collider = best };
		}

		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
		{
			Vector2 c = (pointA + pointB) / 2, h = new Vector2(Math.Abs(pointA.x - pointB.x) / 2, Math.Abs(pointA.y - pointB.y) / 2);
			return Active().FindAll(col => (DefaultRaycastLayers & (1 << col.go.layer)) != 0 && col.OverlapsBox(c, h)).ToArray();
		}
	}

	public struct Ray { }

	public struct RaycastHit
	{
		public Vector3 point { get; }
	}

	// No 3D colliders in this game: a 3D raycast finds nothing.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
	}
}
