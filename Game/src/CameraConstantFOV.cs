/*
 * Scales the vertical field of view by 4:3 over the screen aspect; 16:9 turns 20 into 15.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraConstantFOV : MonoBehaviour {
	public Camera cam;
	
	public float fov=20f;
	
	void LateUpdate () {
		cam.fieldOfView=fov*4f/3f / ((float)Screen.width/Screen.height);
	}
}
