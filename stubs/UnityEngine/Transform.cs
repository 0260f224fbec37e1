// Stand-in for UnityEngine.Transform: position, rotation and scale relative to a parent, and the list of children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal void CopyFrom(Transform t) {
			parentT = t.parentT;
			children.AddRange(t.children);
			CopyPlacement(t);
			if (parentT != null) parentT.children[parentT.children.IndexOf(t)] = this;
			foreach (Transform c in children) c.parentT = this;
		}

		internal virtual void CopyPlacement(Transform t) {
			localPos = t.localPos;
			localRot = t.localRot;
			localScl = t.localScl;
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position {
			get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

		/// <summary>
		/// Combines world rotation with lossyScale instead of a full matrix. It can therefore
		/// differ from Unity when a child is rotated under a non-uniformly scaled ancestor, where
		/// Unity's result is skewed.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public Transform parent { get { return parentT; } set { SetParent(value); } }

		public void SetParent(Transform p) { SetParent(p, true); }

		/// <summary>Moves the transform under a new parent; with worldPositionStays it keeps its world place.</summary>
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == parentT) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
			}
			if (this is RectTransform rt) rt.SizeChanged();
			Lifecycle.ActiveChanged(go, was);
		}

		/// <summary>
		/// An out-of-range index throws the List's ArgumentOutOfRangeException here; Unity throws a
		/// UnityException for a child out of bounds.
		/// </summary>
		public Transform GetChild(int index) => children[index];

		/// <summary>Walks a copy of the direct children, so destroying them inside the loop is safe.</summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		/// <summary>Self first, then children depth-first; inactive objects are skipped unless asked for.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default;
		}

		void Collect<T>(List<T> list, bool includeInactive) {
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components)
				if (c is T t) list.Add(t);
			foreach (Transform child in children) child.Collect(list, includeInactive);
		}

		/// <summary>Self and every descendant, depth-first.</summary>
		internal void Walk(List<GameObject> list) {
			list.Add(go);
			foreach (Transform c in children) c.Walk(list);
		}
	}
}
