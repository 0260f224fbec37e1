/*
 * Draws a circle outline of pointCount segments with a LineRenderer, and redraws it on each
 * Update, in edit mode as well, so changes to colors, width, size or count show at once.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
[ExecuteInEditMode]
public class CircleOld : MonoBehaviour {
	private LineRenderer lineRenderer;
	public Color c1 = Color.white;
	public Color c2 = Color.white;
	public int pointCount=100;
	public float size=10;
	public float lineWidth=1;
	void Start(){
		lineRenderer=GetComponent<LineRenderer>();
		RenderCircle();
	}

	void Update(){
		RenderCircle();
	}

	public void RenderCircle(){
		// Points are in local space, so the circle follows the object's transform.
		lineRenderer.useWorldSpace=false;
		lineRenderer.SetColors(c1,c2);
		lineRenderer.SetWidth(lineWidth, lineWidth);
		// One extra point repeats the first one at angle 2π so the outline closes.
		lineRenderer.SetVertexCount(pointCount+1);
		for(int i=0; i<=pointCount; i++){
			// With pointCount 4 the angles are 0, π/2, π, 3π/2 and 2π.
			float angle=((float)i/pointCount)*Mathf.PI*2.0f;
			float xpos=size*Mathf.Cos(angle);
			float ypos=size*Mathf.Sin(angle);
			Vector3 pos=new Vector3(xpos,ypos,0);
			lineRenderer.SetPosition(i, pos);
		}
	}
}
