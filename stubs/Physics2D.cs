// Stand-in for the engine (Unity): 2D physics. Circle and axis-aligned box colliders at their object's world position,
// bodies moved by their velocity each step (no gravity), solid colliders pushed apart, trigger enter messages, and line,
// point and circle queries. Colliders of inactive objects take no part.
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D
	{
		Force,
		Impulse,
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		internal Vector2 Center { get { return (Vector2)transform.position + offset; } }

		/// <summary>
		/// The vector that moves this collider out of the other one, or null when they don't overlap.
		/// </summary>
		internal abstract Vector2? Separation(Collider2D other);
		/// <summary>
		/// How far the point lies outside this collider; 0 inside.
		/// </summary>
		internal abstract float DistanceTo(Vector2 point);
		/// <summary>
		/// Where along the segment from a to b this collider is first met (0 when a lies inside), or null.
		/// </summary>
		internal abstract float? Entry(Vector2 a, Vector2 b);

		/// <summary>
		/// How far the segment from a to b passes outside this collider; 0 when it meets it.
		/// </summary>
		internal float DistanceTo(Vector2 a, Vector2 b)
		{
			if (Entry(a, b) != null)
				return 0;
			float distance = Math.Min(DistanceTo(a), DistanceTo(b));
			Vector2 d = b - a;
			foreach (Vector2 p in Outline())
			{
				float t = Vector2.Dot(d, d) > 0 ? Mathf.Clamp(Vector2.Dot(p - a, d) / Vector2.Dot(d, d), 0, 1) : 0;
				distance = Math.Min(distance, DistanceTo(a + d * t));
			}
			return distance;
		}

		/// <summary>
		/// The points of the collider nearest to a segment that passes it: a box's corners, a circle's centre.
		/// </summary>
		internal abstract Vector2[] Outline();
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Vector2? Separation(Collider2D other)
		{
			if (other is BoxCollider2D box)
				return -box.Separation(this);
			CircleCollider2D circle = (CircleCollider2D)other;
			Vector2 d = Center - circle.Center;
			float distance = d.magnitude, reach = radius + circle.radius;
			if (distance >= reach)
				return null;
			return (distance > 0.0001f ? d / distance : Vector2.right) * (reach - distance);
		}

		internal override float DistanceTo(Vector2 point)
		{
			return Math.Max(0, (point - Center).magnitude - radius);
		}

		internal override Vector2[] Outline()
		{
			return new Vector2[] { Center };
		}

		internal override float? Entry(Vector2 a, Vector2 b)
		{
			if (DistanceTo(a) <= 0)
				return 0;
			Vector2 d = b - a, f = a - Center;
			float qa = Vector2.Dot(d, d), qb = 2 * Vector2.Dot(f, d), qc = Vector2.Dot(f, f) - radius * radius;
			float disc = qb * qb - 4 * qa * qc;
			if (qa <= 0 || disc < 0)
				return null;
			float t = (-qb - (float)Math.Sqrt(disc)) / (2 * qa);
			return t >= 0 && t <= 1 ? t * d.magnitude : (float?)null;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		internal override Vector2? Separation(Collider2D other)
		{
			Vector2 c = Center, half = size / 2;
			if (other is BoxCollider2D box)
			{
				Vector2 d = c - box.Center, reach = half + box.size / 2;
				float px = reach.x - Math.Abs(d.x), py = reach.y - Math.Abs(d.y);
				if (px <= 0 || py <= 0)
					return null;
				return px < py ? new Vector2(d.x < 0 ? -px : px, 0) : new Vector2(0, d.y < 0 ? -py : py);
			}
			CircleCollider2D circle = (CircleCollider2D)other;
			Vector2 o = circle.Center;
			Vector2 closest = new Vector2(Mathf.Clamp(o.x, c.x - half.x, c.x + half.x), Mathf.Clamp(o.y, c.y - half.y, c.y + half.y));
			Vector2 away = closest - o;
			if (closest != o)
			{
				float distance = away.magnitude;
				return distance >= circle.radius ? (Vector2?)null : away / distance * (circle.radius - distance);
			}
			// The circle's centre is inside the box: leave by the nearest side.
			Vector2 rel = o - c;
			float dx = half.x - Math.Abs(rel.x) + circle.radius, dy = half.y - Math.Abs(rel.y) + circle.radius;
			return dx < dy ? new Vector2(rel.x < 0 ? dx : -dx, 0) : new Vector2(0, rel.y < 0 ? dy : -dy);
		}

		internal override float DistanceTo(Vector2 point)
		{
			Vector2 c = Center, half = size / 2;
			return (new Vector2(Mathf.Clamp(point.x, c.x - half.x, c.x + half.x), Mathf.Clamp(point.y, c.y - half.y, c.y + half.y)) - point).magnitude;
		}

		internal override Vector2[] Outline()
		{
			Vector2 c = Center, half = size / 2;
			return new Vector2[] { c + half, c - half, new Vector2(c.x + half.x, c.y - half.y), new Vector2(c.x - half.x, c.y + half.y) };
		}

		internal override float? Entry(Vector2 a, Vector2 b)
		{
			Vector2 min = Center - size / 2, max = Center + size / 2, d = b - a;
			float t0 = 0, t1 = 1;
			float[] from = { a.x, a.y }, dir = { d.x, d.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
			for (int i = 0; i < 2; i++)
			{
				if (Math.Abs(dir[i]) < 1e-7f)
				{
					if (from[i] < lo[i] || from[i] > hi[i])
						return null;
					continue;
				}
				float ta = (lo[i] - from[i]) / dir[i], tb = (hi[i] - from[i]) / dir[i];
				t0 = Math.Max(t0, Math.Min(ta, tb));
				t1 = Math.Min(t1, Math.Max(ta, tb));
			}
			return t0 <= t1 ? t0 * d.magnitude : (float?)null;
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float mass = 1;

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime);
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public float distance;

		public Transform transform { get { return collider != null ? collider.transform : null; } }

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -1;

		private static HashSet<long> s_touching = new HashSet<long>();

		private static List<Collider2D> Colliders(int layerMask)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
					found.Add(c);
			return found;
		}

		/// <summary>
		/// Every collider on the segment, nearest to start first; one that contains start is at distance 0.
		/// </summary>
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Colliders(layerMask))
			{
				float? distance = c.Entry(start, end);
				if (distance != null)
					hits.Add(new RaycastHit2D { collider = c, distance = distance.Value });
			}
			// A stable sort: equal distances keep creation order.
			return hits.OrderBy(hit => hit.distance).ToArray();
		}

		/// <summary>
		/// With a zero direction, the collider under the origin.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D[] hits = LinecastAll(origin, origin + direction * Math.Min(distance, 100000f), layerMask);
			return hits.Length > 0 ? hits[0] : new RaycastHit2D();
		}

		/// <summary>
		/// Every collider that the circle touches as it moves distance along direction; with distance 0, those that overlap it.
		/// </summary>
		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 end = direction.magnitude > 0 ? origin + direction / direction.magnitude * Math.Min(distance, 100000f) : origin;
			foreach (Collider2D c in Colliders(DefaultRaycastLayers))
			{
				if (c.DistanceTo(origin, end) < radius)
					hits.Add(new RaycastHit2D { collider = c });
			}
			return hits.ToArray();
		}

		internal static void Reset()
		{
			s_touching.Clear();
		}

		/// <summary>
		/// One physics step: move the bodies, push solid colliders apart, then send OnTriggerEnter2D for pairs that began to overlap.
		/// </summary>
		internal static void Step(float dt)
		{
			Rigidbody2D[] bodies = Object.FindObjectsOfType<Rigidbody2D>();
			foreach (Rigidbody2D body in bodies)
				body.transform.position += (Vector3)(body.velocity * dt);

			List<Collider2D> colliders = Colliders(DefaultRaycastLayers);
			foreach (Rigidbody2D body in bodies)
			{
				Collider2D own = body.GetComponent<Collider2D>();
				if (own == null || own.isTrigger)
					continue;
				foreach (Collider2D other in colliders)
				{
					if (other.isTrigger || other.gameObject == body.gameObject)
						continue;
					Vector2? push = own.Separation(other);
					if (push == null)
						continue;
					bool shared = other.GetComponent<Rigidbody2D>() != null;
					body.transform.position += (Vector3)(push.Value * (shared ? 0.5f : 1f));
				}
			}

			HashSet<long> touching = new HashSet<long>();
			List<Collider2D[]> entered = new List<Collider2D[]>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject || a.Separation(b) == null)
						continue;
					long key = (long)a.GetInstanceID() << 32 | (uint)b.GetInstanceID();
					touching.Add(key);
					if (!s_touching.Contains(key))
						entered.Add(new Collider2D[] { a, b });
				}
			s_touching = touching;
			foreach (Collider2D[] pair in entered)
			{
				EngineHost.SendToObject(pair[0].gameObject, "OnTriggerEnter2D", pair[1]);
				EngineHost.SendToObject(pair[1].gameObject, "OnTriggerEnter2D", pair[0]);
			}
		}
	}
}
