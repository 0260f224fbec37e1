using UnityEngine;

/// <summary>Moves the view over the map.</summary>
public class InputManager : MonoBehaviour {
	public Camera mapCamera;

	/// <summary>Centres the view on a world position; the camera keeps its distance.</summary>
	public void MoveMap(Vector3 worldPos) {
		Vector3 p = mapCamera.transform.position;
		mapCamera.transform.position = new Vector3(worldPos.x, worldPos.y, p.z);
	}
}
