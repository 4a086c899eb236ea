// Stand-in for the Unity engine API (UnityEngine.Physics, Collider, BoxCollider, Rigidbody,
// RaycastHit): ray casts and trigger contacts over axis-aligned world boxes. The actual engine is not
// on this machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool _enabled = true;
		public bool enabled { get { return _enabled; } set { _enabled = value; Engine.version++; } }
		public bool isTrigger;
		internal Rigidbody attachedRigidbody { get { return (Rigidbody)go.GetComponentInParent(typeof(Rigidbody)); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		int stamp = -1;
		Vector3 cc, cs, min, max;

		// The world box around the transformed collider box.
		internal void Bounds(out Vector3 lo, out Vector3 hi)
		{
			Matrix m = transform.localToWorld;
			if (stamp != transform.stamp || !Same(cc, center) || !Same(cs, size))
			{
				stamp = transform.stamp; cc = center; cs = size;
				Vector3 c = m.Point(center), h = size * 0.5f;
				Vector3 e = new Vector3(
					Math.Abs(m.m00 * h.x) + Math.Abs(m.m01 * h.y) + Math.Abs(m.m02 * h.z),
					Math.Abs(m.m10 * h.x) + Math.Abs(m.m11 * h.y) + Math.Abs(m.m12 * h.z),
					Math.Abs(m.m20 * h.x) + Math.Abs(m.m21 * h.y) + Math.Abs(m.m22 * h.z));
				min = c - e; max = c + e;
			}
			lo = min; hi = max;
		}

		static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }

		internal bool Live { get { return !destroyed && enabled && go.activeInHierarchy; } }
	}

	public class Rigidbody : Component { }

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		internal static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();
		static List<BoxCollider> live = new List<BoxCollider>();
		static int liveVersion = -1;

		// The enabled colliders on active scene objects, kept until something is (de)activated,
		// added, moved in the hierarchy or destroyed.
		static List<BoxCollider> Live()
		{
			if (liveVersion != Engine.version)
			{
				live = Engine.colliders.FindAll(c => c.Live);
				liveVersion = Engine.version;
			}
			return live;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (BoxCollider c in Live())
			{
				if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
				Vector3 lo, hi;
				c.Bounds(out lo, out hi);
				float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
				bool miss = false;
				for (int a = 0; a < 3 && !miss; a++)
				{
					float o = a == 0 ? origin.x : a == 1 ? origin.y : origin.z;
					float v = a == 0 ? d.x : a == 1 ? d.y : d.z;
					float l = a == 0 ? lo.x : a == 1 ? lo.y : lo.z;
					float h = a == 0 ? hi.x : a == 1 ? hi.y : hi.z;
					if (v == 0) { miss = o < l || o > h; continue; }
					float ta = (l - o) / v, tb = (h - o) / v;
					float near = Math.Min(ta, tb), far = Math.Max(ta, tb);
					if (near > t0) t0 = near;
					if (far < t1) t1 = far;
					if (t0 > t1) miss = true;
				}
				// A ray that starts inside a box does not hit it, as in Unity.
				if (miss || t0 < 0 || t0 > best) continue;
				best = t0;
				found = true;
				hit.distance = t0;
				hit.point = origin + d * t0;
				hit.collider = c;
			}
			return found;
		}

		static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Vector3 al, ah, bl, bh;
			a.Bounds(out al, out ah);
			b.Bounds(out bl, out bh);
			return al.x < bh.x && bl.x < ah.x && al.y < bh.y && bl.y < ah.y && al.z < bh.z && bl.z < ah.z;
		}

		// Once a frame: OnTriggerEnter to both sides of each new overlap between a collider with a
		// Rigidbody and another collider where one of them is a trigger.
		internal static void CheckTriggers()
		{
			HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
			foreach (BoxCollider a in Live())
			{
				Rigidbody ra = a.attachedRigidbody;
				if (ra == null) continue;
				foreach (BoxCollider b in Live())
				{
					if (a == b || !(a.isTrigger || b.isTrigger) || !Overlap(a, b)) continue;
					Rigidbody rb = b.attachedRigidbody;
					if (rb != ra && (rb == null || !now.Contains((b, a)))) now.Add((a, b));
				}
			}
			foreach ((BoxCollider, BoxCollider) p in now)
			{
				if (contacts.Contains(p)) continue;
				Tell(p.Item1, p.Item2);
				Tell(p.Item2, p.Item1);
			}
			contacts = now;
		}

		static void Tell(BoxCollider self, BoxCollider other)
		{
			if (self.destroyed || other.destroyed) return;
			GameObject g = self.gameObject;
			Rigidbody r = self.attachedRigidbody;
			foreach (GameObject target in new[] { g, r != null && r.gameObject != g ? r.gameObject : null })
				if (target != null && target.activeInHierarchy)
					foreach (Component c in target.components.ToArray())
						if (c is MonoBehaviour && !c.destroyed) Engine.Call((MonoBehaviour)c, "OnTriggerEnter", other);
		}
	}
}
