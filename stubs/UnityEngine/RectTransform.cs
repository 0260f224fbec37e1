// Stand-in for UnityEngine.RectTransform: the Transform of UI objects, a rectangle placed by anchors, pivot and size.
// The UI canvas is taken to sit on the plane z = 1 (in front of the UI camera), so world corners report z == 1.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public sealed class RectTransform : Transform {
		Vector2 anchorMinV = new Vector2(0.5f, 0.5f), anchorMaxV = new Vector2(0.5f, 0.5f);
		Vector2 pivotV = new Vector2(0.5f, 0.5f);
		Vector2 sizeDeltaV = new Vector2(100, 100);

		public Vector2 sizeDelta { get { return sizeDeltaV; } set { sizeDeltaV = value; SizeChanged(); } }

		internal override void CopyPlacement(Transform t) {
			base.CopyPlacement(t);
			if (t is RectTransform r) {
				anchorMinV = r.anchorMinV;
				anchorMaxV = r.anchorMaxV;
				pivotV = r.pivotV;
				sizeDeltaV = r.sizeDeltaV;
			}
		}

		Rect ParentRect => parentT is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

		/// <summary>The rectangle in local space, relative to the pivot.</summary>
		public Rect rect {
			get {
				Rect pr = ParentRect;
				float w = pr.width * (anchorMaxV.x - anchorMinV.x) + sizeDeltaV.x;
				float h = pr.height * (anchorMaxV.y - anchorMinV.y) + sizeDeltaV.y;
				return new Rect(-pivotV.x * w, -pivotV.y * h, w, h);
			}
		}

		/// <summary>Where the pivot would sit in the parent's space with anchoredPosition zero.</summary>
		Vector2 AnchorReference {
			get {
				Rect pr = ParentRect;
				return new Vector2(pr.x + pr.width * (anchorMinV.x + (anchorMaxV.x - anchorMinV.x) * pivotV.x),
					pr.y + pr.height * (anchorMinV.y + (anchorMaxV.y - anchorMinV.y) * pivotV.y));
			}
		}

		public Vector2 anchoredPosition {
			get { return (Vector2)localPosition - AnchorReference; }
			set { Vector2 r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
		}

		public Vector2 offsetMin {
			get { return anchoredPosition - Vector2.Scale(sizeDeltaV, pivotV); }
			set {
				Vector2 offset = value - offsetMin;
				Vector2 ap = anchoredPosition;
				sizeDeltaV -= offset;
				anchoredPosition = ap + Vector2.Scale(offset, Vector2.one - pivotV);
				SizeChanged();
			}
		}

		public Vector2 offsetMax {
			get { return anchoredPosition + Vector2.Scale(sizeDeltaV, Vector2.one - pivotV); }
			set {
				Vector2 offset = value - offsetMax;
				Vector2 ap = anchoredPosition;
				sizeDeltaV += offset;
				anchoredPosition = ap + Vector2.Scale(offset, pivotV);
				SizeChanged();
			}
		}

		/// <summary>Fills bottom-left, top-left, top-right, bottom-right in world space, on the canvas plane z = 1.</summary>
		public void GetWorldCorners(Vector3[] corners) {
			Rect r = rect;
			corners[0] = Corner(r.x, r.y);
			corners[1] = Corner(r.x, r.y + r.height);
			corners[2] = Corner(r.x + r.width, r.y + r.height);
			corners[3] = Corner(r.x + r.width, r.y);
		}

		Vector3 Corner(float x, float y) {
			Vector3 w = TransformPoint(new Vector3(x, y, 0));
			return new Vector3(w.x, w.y, 1);
		}

		/// <summary>Delivers OnRectTransformDimensionsChange to this object and its descendants, active or not.</summary>
		internal void SizeChanged() {
			if (go == null) return;
			List<GameObject> all = new List<GameObject>();
			Walk(all);
			foreach (GameObject g in all)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb) Lifecycle.Send(mb, "OnRectTransformDimensionsChange");
		}
	}
}
