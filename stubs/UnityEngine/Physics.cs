// Stand-in for Unity's Physics, RaycastHit, LayerMask, Collision and ContactPoint (engine not available here).
// Shapes are world boxes and spheres; EngineHost calls Physics.Step after each FixedUpdate.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	/// <summary>What one side of a new contact is told about the other side.</summary>
	public class Collision
	{
		public Vector3 relativeVelocity;
		public Rigidbody rigidbody;
		public Collider collider;
		public ContactPoint[] contacts;

		public Transform transform { get { return rigidbody != null ? rigidbody.transform : (collider != null ? collider.transform : null); } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public struct LayerMask
	{
		static readonly string[] s_Names = BuildNames();

		/// <summary>
		/// The names come from this fixed table, while Unity reads layer names from the project's
		/// settings.
		/// </summary>
		static string[] BuildNames()
		{
			string[] n = new string[32];
			n[0] = "Default";
			n[1] = "TransparentFX";
			n[2] = "Ignore Raycast";
			n[4] = "Water";
			n[5] = "UI";
			// The game's own layers (src: NameToLayer("Enemy"), "TouchShip", and GUIYesNoBox's "Menu").
			n[8] = "Enemy";
			n[9] = "TouchShip";
			n[10] = "Menu";
			return n;
		}

		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

		/// <summary>-1 for a name no layer has.</summary>
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_Names.Length; i++)
				if (s_Names[i] != null && s_Names[i] == layerName) return i;
			return -1;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
		/// <summary>
		/// Read-only in this stub, whereas Unity's Physics.gravity can also be set.
		/// </summary>
		public static Vector3 gravity { get { return s_Gravity; } }

		// ---- Raycasts ----

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
		}

		/// <summary>Nearest hit among enabled colliders of active objects whose layer is in the mask (triggers included, as Unity 4).</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit h;
				if (!c.Raycast(ray, out h, distance)) continue;
				if (!found || h.distance < hitInfo.distance)
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		/// <summary>Ray against an axis-aligned box: entry and exit distances along the ray.</summary>
		internal static bool RaySlab(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float tMin, out float tMax)
		{
			tMin = float.NegativeInfinity;
			tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = origin[i], d = dir[i];
				if (Mathf.Abs(d) < 1E-12f)
				{
					if (o < min[i] || o > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tMin) tMin = t1;
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			return tMax >= 0f;
		}

		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = o as Collider;
				if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
			}
			return list;
		}

		// ---- Simulation ----

		struct Pair
		{
			public Collider a;
			public Collider b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
		}

		class PairComparer : IEqualityComparer<Pair>
		{
			// Either order names the same pair.
			public bool Equals(Pair x, Pair y)
			{
				return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
			}
			public int GetHashCode(Pair p)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.a)
					^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.b);
			}
		}

		// Overlapping pairs of the last step; the value says whether it was a trigger contact.
		static Dictionary<Pair, bool> s_Contacts = new Dictionary<Pair, bool>(new PairComparer());

		/// <summary>
		/// One fixed step: integrates every Rigidbody, then sends OnTriggerEnter/OnCollisionEnter for each pair of
		/// colliders that began to overlap (world bounds; spheres exactly) and OnTriggerExit for trigger pairs that
		/// stopped. Colliders under the same Rigidbody, or of the same static hierarchy, never touch each other.
		/// </summary>
		public static void Step(float dt)
		{
			// Only OnTriggerEnter, OnCollisionEnter and trigger OnTriggerExit are sent here. Unity
			// also sends OnCollisionStay, OnCollisionExit and OnTriggerStay, and its solver pushes
			// overlapping bodies apart, which nothing in this step does.
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody rb = o as Rigidbody;
				if (rb != null && rb.gameObject.activeInHierarchy) rb.Integrate(dt);
			}

			List<Collider> colliders = LiveColliders();
			int n = colliders.Count;
			Bounds[] bounds = new Bounds[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for (int i = 0; i < n; i++)
			{
				bounds[i] = colliders[i].bounds;
				bodies[i] = colliders[i].attachedRigidbody;
			}

			Dictionary<Pair, bool> current = new Dictionary<Pair, bool>(new PairComparer());
			List<Pair> entered = new List<Pair>();
			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject) continue;
					if (bodies[i] != null && bodies[i] == bodies[j]) continue;
					// Pairs in different hierarchies still get messages when neither side has a
					// Rigidbody, and kinematic pairs get OnCollisionEnter. Unity sends these
					// messages only when at least one side has a Rigidbody, and collision messages
					// only when one of them is non-kinematic.
					if (bodies[i] == null && bodies[j] == null && a.transform.root == b.transform.root) continue;
					if (!Overlap(a, bounds[i], b, bounds[j])) continue;
					Pair p = new Pair(a, b);
					bool trigger = a.isTrigger || b.isTrigger;
					current[p] = trigger;
					if (!s_Contacts.ContainsKey(p)) entered.Add(p);
				}
			}

			List<KeyValuePair<Pair, bool>> ended = new List<KeyValuePair<Pair, bool>>();
			foreach (KeyValuePair<Pair, bool> kv in s_Contacts)
				if (!current.ContainsKey(kv.Key)) ended.Add(kv);
			s_Contacts = current;

			foreach (Pair p in entered)
			{
				if (current[p])
				{
					SendTrigger(p.a, p.b, "OnTriggerEnter");
					SendTrigger(p.b, p.a, "OnTriggerEnter");
				}
				else
				{
					SendCollision(p.a, p.b);
					SendCollision(p.b, p.a);
				}
			}
			foreach (KeyValuePair<Pair, bool> kv in ended)
			{
				if (!kv.Value) continue;
				Collider a = kv.Key.a, b = kv.Key.b;
				if (!Alive(a) || !Alive(b)) continue;
				SendTrigger(a, b, "OnTriggerExit");
				SendTrigger(b, a, "OnTriggerExit");
			}
		}

		static bool Overlap(Collider a, Bounds ba, Collider b, Bounds bb)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null && sb != null)
			{
				float r = sa.worldRadius + sb.worldRadius;
				return (sa.worldCenter - sb.worldCenter).sqrMagnitude <= r * r;
			}
			if (sa != null) return bb.SqrDistance(sa.worldCenter) <= sa.worldRadius * sa.worldRadius;
			if (sb != null) return ba.SqrDistance(sb.worldCenter) <= sb.worldRadius * sb.worldRadius;
			return ba.Intersects(bb);
		}

		static bool Alive(Collider c)
		{
			return c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy;
		}

		// Receivers: the collider's object and, if elsewhere, its rigidbody's object.
		static void Deliver(Collider self, string message, object arg)
		{
			if (!Alive(self)) return;
			GameObject go = self.gameObject;
			Rigidbody rb = self.attachedRigidbody;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy)
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		static void SendTrigger(Collider self, Collider other, string message)
		{
			if (!Alive(other)) return;
			Deliver(self, message, other);
		}

		static void SendCollision(Collider self, Collider other)
		{
			if (!Alive(self) || !Alive(other)) return;
			Rigidbody selfBody = self.attachedRigidbody, otherBody = other.attachedRigidbody;
			Vector3 vSelf = selfBody != null ? selfBody.velocity : Vector3.zero;
			Vector3 vOther = otherBody != null ? otherBody.velocity : Vector3.zero;
			Bounds bs = self.bounds, bo = other.bounds;
			Vector3 lo = Vector3.Max(bs.min, bo.min), hi = Vector3.Min(bs.max, bo.max);
			// Gives a single contact at the centre of the overlap of the two world bounds, with
			// its normal running between the bounds' centres. Unity reports the actual contact
			// points found by its solver.
			ContactPoint cp = new ContactPoint();
			cp.point = (lo + hi) * 0.5f;
			cp.normal = (bs.center - bo.center).normalized;
			cp.thisCollider = self;
			cp.otherCollider = other;
			Collision c = new Collision();
			c.relativeVelocity = vOther - vSelf;
			c.rigidbody = otherBody;
			c.collider = other;
			c.contacts = new ContactPoint[] { cp };
			Deliver(self, "OnCollisionEnter", c);
		}
	}
}
