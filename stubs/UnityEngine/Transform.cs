// Stand-in for the game engine (UnityEngine): Transform, the hierarchy of GameObjects.
// A plain stand-in: positions are kept as numbers (a parent's position and scale apply to its
// children; rotations are stored, not applied), nothing is drawn.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform> ();
		Transform parentT;
		Vector3 localPos = Vector3.zero;
		Vector3 localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		internal void CopyLocal (Transform src)
		{
			localPos = src.localPos;
			localScl = src.localScl;
			localRot = src.localRot;
		}

		public Transform parent { get { return parentT; } set { SetParent (value, true); } }
		public IEnumerator GetEnumerator () { return children.ToArray ().GetEnumerator (); }

		public void SetParent (Transform p) { SetParent (p, true); }
		/// <summary>
		/// Only the world position is kept when worldPositionStays is true; the engine also keeps
		/// the world rotation and scale.
		/// </summary>
		public void SetParent (Transform p, bool worldPositionStays)
		{
			if (p == parentT)
				return;
			Vector3 world = position;
			bool was = gameObject.activeInHierarchy;
			if (parentT != null)
				parentT.children.Remove (this);
			parentT = p;
			if (p != null)
				p.children.Add (this);
			if (worldPositionStays)
				position = world;
			bool now = gameObject.activeInHierarchy;
			if (was != now)
				PlayerLoop.ActivationChanged (gameObject, now);
		}
		public bool IsChildOf (Transform p)
		{
			for (Transform t = this; t != null; t = t.parentT)
				if (t == p)
					return true;
			return false;
		}

		public Transform Find (string path)
		{
			Transform t = this;
			foreach (string part in path.Split ('/')) {
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part) { next = c; break; }
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		/// <summary>The names from the scene's root down to this one, joined by '/'.</summary>
		public string GetPath () { return parentT == null ? name : parentT.GetPath () + "/" + name; }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler (value); } }
		public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale (parentT.lossyScale, localScl); } }
		public Vector3 position {
			get { return parentT == null ? localPos : parentT.position + Vector3.Scale (parentT.lossyScale, localPos); }
			set {
				if (parentT == null) { localPos = value; return; }
				Vector3 s = parentT.lossyScale, d = value - parentT.position;
				localPos = new Vector3 (s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}
		public Quaternion rotation {
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT == null ? value : Quaternion.Inverse (parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }

		public void Translate (Vector3 v) { localPos += v; }
		public void Translate (float x, float y, float z) { localPos += new Vector3 (x, y, z); }
		/// <summary>
		/// The space argument is ignored and the move is simply added to the local position. The
		/// engine instead moves in world units, along world axes or along the transform's own
		/// rotated axes.
		/// </summary>
		public void Translate (Vector3 v, Space space) { Translate (v); }
		/// <summary>
		/// These bodies are empty, so nothing turns; the engine rotates the transform to face the
		/// target.
		/// </summary>
		public void LookAt (Transform target) { }
		public void LookAt (Vector3 target) { }
		public void LookAt (Transform target, Vector3 worldUp) { }
	}

	public enum Space { World, Self }
}
