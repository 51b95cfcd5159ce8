// Stand-in for Unity's Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider and CharacterController
// (engine not available here). Shapes are boxes and spheres in world space; no mesh shapes.
namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get; set; }

		/// <summary>The Rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		/// <summary>World-space axis-aligned bounds.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (!Intersect(ray, out distance, out normal) || distance > maxDistance) return false;
			hitInfo.point = ray.GetPoint(distance);
			hitInfo.normal = normal;
			hitInfo.distance = distance;
			hitInfo.collider = this;
			return true;
		}

		/// <summary>Ray entry distance and surface normal; a ray starting inside does not hit (as Unity).</summary>
		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			return IntersectBox(ray, bounds.min, bounds.max, out distance, out normal);
		}

		internal static bool IntersectBox(Ray ray, Vector3 min, Vector3 max, out float distance, out Vector3 normal)
		{
			float tMin, tMax;
			distance = 0f;
			normal = Vector3.zero;
			if (!Physics.RaySlab(ray.origin, ray.direction, min, max, out tMin, out tMax) || tMin < 0f) return false;
			distance = tMin;
			Vector3 p = ray.GetPoint(tMin);
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float dLo = Mathf.Abs(p[i] - min[i]), dHi = Mathf.Abs(p[i] - max[i]);
				if (dLo < best) { best = dLo; normal = Vector3.zero; normal[i] = -1f; }
				if (dHi < best) { best = dHi; normal = Vector3.zero; normal[i] = 1f; }
			}
			return true;
		}

		internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }

		internal Bounds WorldBoundsOfLocalBox(Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(transform.TransformPoint(center - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 c = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
				b.Encapsulate(transform.TransformPoint(center + c));
			}
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return WorldBoundsOfLocalBox(center, size); } }

		/// <summary>Exact test against the oriented box.</summary>
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Ray local = new Ray(o, d);
			float localDistance;
			Vector3 localNormal;
			distance = 0f;
			normal = Vector3.zero;
			if (!IntersectBox(local, center - size * 0.5f, center + size * 0.5f, out localDistance, out localNormal)) return false;
			distance = localDistance / d.magnitude;
			normal = transform.TransformDirection(localNormal).normalized;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }
		internal float worldRadius { get { return radius * MaxAbs(transform.lossyScale); } }

		public override Bounds bounds
		{
			get
			{
				float r = worldRadius;
				return new Bounds(worldCenter, new Vector3(r, r, r) * 2f);
			}
		}

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 c = worldCenter;
			float r = worldRadius;
			Vector3 m = ray.origin - c;
			float b = Vector3.Dot(m, ray.direction);
			float cc = Vector3.Dot(m, m) - r * r;
			if (cc <= 0f) return false; // starts inside
			if (b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			distance = -b - Mathf.Sqrt(disc);
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>0 = X, 1 = Y, 2 = Z.</summary>
		public int direction = 1;

		/// <summary>
		/// Capsules keep the base Intersect, so Raycast tests these axis-aligned world bounds
		/// instead of the capsule surface as Unity does; a ray can hit beside the rounded ends or
		/// around a tilted capsule.
		/// </summary>
		public override Bounds bounds { get { return CapsuleBounds(this, center, radius, height, direction); } }

		internal static Bounds CapsuleBounds(Collider c, Vector3 center, float radius, float height, int direction)
		{
			Vector3 axis = Vector3.zero;
			axis[direction] = Mathf.Max(0f, height * 0.5f - radius);
			Vector3 a = c.transform.TransformPoint(center + axis);
			Vector3 b = c.transform.TransformPoint(center - axis);
			float r = radius * MaxAbs(c.transform.lossyScale);
			Vector3 e = new Vector3(r, r, r);
			Bounds result = new Bounds(a, e * 2f);
			result.Encapsulate(new Bounds(b, e * 2f));
			return result;
		}
	}

	/// <summary>Without mesh shapes, a mesh collider is the unit box of its transform.</summary>
	public class MeshCollider : Collider
	{
		/// <summary>
		/// Raycast tests the axis-aligned world box around it, not the collider's mesh as in Unity.
		/// </summary>
		public override Bounds bounds { get { return WorldBoundsOfLocalBox(Vector3.zero, Vector3.one); } }
	}

	public enum CollisionFlags
	{
		None = 0,
	}

	/// <summary>Moves its transform as asked (no sliding against other colliders); overlaps still send trigger messages.</summary>
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;

		Vector3 m_Velocity;

		public override Bounds bounds { get { return CapsuleCollider.CapsuleBounds(this, center, radius, height, 1); } }

		public CollisionFlags Move(Vector3 motion)
		{
			transform.position = transform.position + motion;
			float dt = Time.deltaTime;
			m_Velocity = dt > 0f ? motion / dt : Vector3.zero;
			// Always None, as the enum here has no other value; Unity reports Below, Sides or
			// Above on contact, so grounding checks on the result never see ground here.
			return CollisionFlags.None;
		}
	}
}
