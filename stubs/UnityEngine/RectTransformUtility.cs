// Stand-in for UnityEngine.RectTransformUtility. With no renderer, screen points and UI world points are taken to be
// the same (x, y), whatever the camera.
namespace UnityEngine {

	public static class RectTransformUtility {
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);

		/// <summary>The screen point in the rectangle's local space (relative to its pivot).</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			localPoint = new Vector2(p.x, p.y);
			return true;
		}
	}
}
