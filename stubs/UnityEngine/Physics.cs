// Stand-in for Unity's physics: Rigidbody, colliders (world AABBs), Physics.Raycast, collision and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode { Impulse = 1 }

	public class Rigidbody : Component
	{
		public float mass = 1, drag = 0;
		public bool isKinematic;
		[NonSerialized] Vector3 v, av;
		public Vector3 velocity { get => v; set => v = value; }
		public Vector3 angularVelocity { get => av; set => av = value; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		/// <summary>
		/// Unlike Unity, where MovePosition takes effect during the next physics step, this sets
		/// the position at once.
		/// </summary>
		public void MovePosition(Vector3 p) => position = p;
		public void AddForce(Vector3 force) => AddForce(force * Time.fixedDeltaTime, ForceMode.Impulse);
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			v += force / mass;
		}

		internal void Integrate(float dt)
		{
			if (isKinematic) return;
			v += Physics.gravity * dt;
			v *= 1f / (1f + drag * dt);
			position += v * dt;
		}
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (var t = transform; t != null; t = t.parentT) if (t.GetComponent<Rigidbody>() is Rigidbody r && r) return r; return null; }
		}
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
		{
			Quaternion r = t.rotation;
			Vector3 h = Vector3.Scale(size, t.lossyScale) * 0.5f;
			Vector3 a = r * new Vector3(h.x, 0, 0), b = r * new Vector3(0, h.y, 0), c = r * new Vector3(0, 0, h.z);
			var ext = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
			return new Bounds(t.TransformPoint(center), ext * 2);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds => WorldBox(transform, center, size);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get { var s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); return new Bounds(transform.TransformPoint(center), Vector3.one * r * 2); }
		}
	}

	public class Joint2D : Behaviour { }
	public class HingeJoint2D : Joint2D { }

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
		public Vector3 relativeVelocity { get; internal set; }
		public Vector3 impulse { get; internal set; }
	}

	/// <summary>
	/// Unlike Unity's RaycastHit, this carries only the collider, with no point, normal or
	/// distance.
	/// </summary>
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		const float Skin = 0.005f;

		sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) a, (Collider, Collider) b) => ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
			public int GetHashCode((Collider, Collider) p) => RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
		}
		static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>(new PairComparer());
		static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>(new PairComparer());

		internal static void Reset() { gravity = new Vector3(0, -9.81f, 0); contacts.Clear(); triggers.Clear(); }

		static (Collider, Collider) Key(Collider a, Collider b) => RuntimeHelpers.GetHashCode(a) <= RuntimeHelpers.GetHashCode(b) ? (a, b) : (b, a);

		static void Send(Collider to, string message, object arg)
		{
			var gos = new List<GameObject> { to.gameObject };
			var rb = to.attachedRigidbody;
			if (rb != null && !ReferenceEquals(rb.gameObject, to.gameObject)) gos.Add(rb.gameObject);
			foreach (var g in gos) foreach (var b in g.comps.OfType<MonoBehaviour>().ToList()) b.Message(message, arg);
		}

		sealed class Entry { public Collider c; public Rigidbody body; public Bounds b; }

		static Vector3 Vel(Collider c) => c.attachedRigidbody?.velocity ?? Vector3.zero;

		internal static void Simulate(float dt)
		{
			var bodies = EngineHost.Live<Rigidbody>();
			foreach (var b in bodies) b.Integrate(dt);
			var cols = EngineHost.Live<Collider>().Where(c => c.enabled).Select(c => new Entry { c = c, body = c.attachedRigidbody, b = c.bounds }).ToList();
			var newContacts = new Dictionary<(Collider, Collider), bool>(new PairComparer());
			var newTriggers = new HashSet<(Collider, Collider)>(new PairComparer());
			var events = new List<Action>();
			foreach (var body in bodies)
				foreach (var e in cols.Where(e => ReferenceEquals(e.body, body)).ToList())
					foreach (var oe in cols)
					{
						if (ReferenceEquals(oe.body, body)) continue;
						Collider c = e.c, o = oe.c;
						var key = Key(c, o);
						if (newContacts.ContainsKey(key) || newTriggers.Contains(key)) continue;
						Bounds cb = e.b, ob = oe.b;
						if (c.isTrigger || o.isTrigger)
						{
							if (!cb.Intersects(ob)) continue;
							newTriggers.Add(key);
							// Only OnTriggerEnter is sent, the first step a pair overlaps. Unity
							// also sends OnTriggerStay and OnTriggerExit, which this stub never
							// sends.
							if (!triggers.Contains(key)) events.Add(() => { Send(c, "OnTriggerEnter", o); Send(o, "OnTriggerEnter", c); });
							continue;
						}
						if (body.isKinematic) continue;
						var grown = cb; grown.extents += Vector3.one * Skin;
						if (!grown.Intersects(ob)) continue;
						Vector3 rel = body.velocity - Vel(o), dv = Vector3.zero;
						// The contact response is not Unity's solver. The body moves out along the
						// axis of least overlap and loses only its velocity into the other
						// collider. There is no bounce, friction or rotation from physic
						// materials. For example, an overlap of (0.2, 0.05, 0.3) pushes along y by
						// 0.05.
						Vector3 over = Vector3.Min(cb.max, ob.max) - Vector3.Max(cb.min, ob.min);
						if (over.x > 0 && over.y > 0 && over.z > 0)
						{
							int axis = over.x <= over.y && over.x <= over.z ? 0 : over.y <= over.z ? 1 : 2;
							float sign = cb.center[axis] >= ob.center[axis] ? 1 : -1;
							Vector3 p = body.position; p[axis] += sign * over[axis]; body.position = p;
							foreach (var be in cols) if (ReferenceEquals(be.body, body)) be.b = be.c.bounds;
							Vector3 vel = body.velocity;
							if (vel[axis] * sign < 0) { dv[axis] = -vel[axis]; vel[axis] = 0; body.velocity = vel; }
						}
						bool had = contacts.ContainsKey(key);
						newContacts[key] = true;
						var imp = dv * body.mass;
						string msg = had ? "OnCollisionStay" : "OnCollisionEnter";
						events.Add(() =>
						{
							Send(c, msg, new Collision { collider = o, relativeVelocity = rel, impulse = imp });
							Send(o, msg, new Collision { collider = c, relativeVelocity = -rel, impulse = imp });
						});
					}
			foreach (var key in contacts.Keys.Where(k => !newContacts.ContainsKey(k)).ToList())
			{
				var (a, b) = key;
				if (!a || !b) continue;
				events.Add(() =>
				{
					Send(a, "OnCollisionExit", new Collision { collider = b, relativeVelocity = Vel(a) - Vel(b) });
					Send(b, "OnCollisionExit", new Collision { collider = a, relativeVelocity = Vel(b) - Vel(a) });
				});
			}
			contacts = newContacts; triggers = newTriggers;
			foreach (var e in events) e();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			float best = maxDistance;
			bool found = false;
			foreach (var c in EngineHost.Live<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0))
			{
				// Rays test each collider's world axis-aligned box, not its true shape. So a
				// sphere is hit as its enclosing cube, and a rotated box as its larger world box,
				// unlike Unity.
				Bounds b = c.bounds;
				float tmin = 0, tmax = float.MaxValue;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
					if (Math.Abs(d) < 1e-9f) { miss = o < lo || o > hi; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) (t1, t2) = (t2, t1);
					if (t1 > tmin) { tmin = t1; axis = i; }
					tmax = Math.Min(tmax, t2);
					miss = tmin > tmax;
				}
				if (miss || axis < 0 || tmin > best) continue;
				best = tmin; found = true;
				hitInfo = new RaycastHit { collider = c };
			}
			return found;
		}
	}
}
