// Stand-in for the Unity engine API (UnityEngine.Transform: the parent/child hierarchy with local and
// world position, rotation and scale). The actual engine is not on this machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		Vector3 lpos, lscale = Vector3.one;
		Quaternion lrot = Quaternion.identity;
		Matrix world;
		bool dirty = true;
		internal int stamp; // unique over all transforms, renewed each time the world matrix is recomputed
		static int stamps;

		void Dirty()
		{
			if (dirty) return;
			dirty = true;
			foreach (Transform c in children) c.Dirty();
		}

		/// <summary>
		/// Unity exposes the matrix publicly as localToWorldMatrix. Here it is internal and of the
		/// stub's own Matrix type.
		/// </summary>
		internal Matrix localToWorld
		{
			get
			{
				if (dirty)
				{
					Matrix m = Matrix.TRS(lpos, lrot, lscale);
					world = parentT == null ? m : parentT.localToWorld * m;
					dirty = false;
					stamp = ++stamps;
				}
				return world;
			}
		}

		public Vector3 localPosition { get { return lpos; } set { lpos = value; Dirty(); } }
		public Quaternion localRotation { get { return lrot; } set { lrot = value; Dirty(); } }
		public Vector3 localScale { get { return lscale; } set { lscale = value; Dirty(); } }

		public Vector3 position
		{
			get { Matrix m = localToWorld; return new Vector3(m.m03, m.m13, m.m23); }
			set { localPosition = parentT == null ? value : parentT.localToWorld.Inverse().Point(value); }
		}

		// World rotation is the product of the local rotations (scale ignored), as in Unity.
		public Quaternion rotation
		{
			get { return parentT == null ? lrot : parentT.rotation * lrot; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		/// <summary>
		/// Unity's lossyScale is public. Here it is internal, so game code cannot read it.
		/// </summary>
		internal Vector3 lossyScale
		{
			get { return parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool before = go.activeInHierarchy;
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
			Dirty();
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(ps.x == 0 ? lscale.x : scale.x / ps.x, ps.y == 0 ? lscale.y : scale.y / ps.y, ps.z == 0 ? lscale.z : scale.z / ps.z);
			}
			Engine.ActiveChanged(go, before);
		}

		public Vector3 InverseTransformPoint(Vector3 p) { return localToWorld.Inverse().Point(p); }

		// About the object's own axes.
		public void Rotate(Vector3 eulers) { localRotation = lrot * Quaternion.Euler(eulers); }

		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 worldUp)
		{
			Vector3 d = target - position;
			if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }

		public int childCount { get { return children.Count; } }
		public int GetChildCount() { return children.Count; }
		public Transform GetChild(int index) { return children[index]; }
	}
}
