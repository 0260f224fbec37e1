/*
 * Each frame moves the object to the screen centre in pixels, keeping its depth.
 */
using UnityEngine;
using UnityEngine.UI;

public class CenterGameObject : MonoBehaviour {
	void LateUpdate () {
		transform.position=new Vector3(Screen.width/2, Screen.height/2, transform.position.z);
	}
}
