/*
 * Builds a flat ring mesh from pointCount segments, each a quad between an outer radius and an
 * inner radius. The inner radius is smaller by actualLineThickness. With constantThickness,
 * LateUpdate scales the thickness to the main camera's orthographic size and rebuilds. The ring
 * then keeps the same on-screen width as the camera zooms.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class Circle : MonoBehaviour {
	public Color lineColor = Color.white;
	public int pointCount=100;
	public float lineThickness=1;
	public float size=100;
	public bool constantThickness;
	
	private Mesh lmesh;
	private Camera cam;
	private float lastOrthographicSize;
	private float actualLineThickness=1;
	
	void Start(){
		actualLineThickness=lineThickness;
		RenderCircle();
		cam=Camera.main;
	}
	
	void LateUpdate(){
		if(constantThickness){
			if(cam.orthographicSize!=lastOrthographicSize){
				lastOrthographicSize=cam.orthographicSize;
				// Thickness grows with orthographic size, e.g. lineThickness 1 gives 1 at size 192
				// and 2 at size 384.
				actualLineThickness=(lineThickness*cam.orthographicSize)/192f;
				RenderCircle();
			}
		}
	}
	
	public void RenderCircle(){
		if(lmesh==null){
			lmesh=new Mesh();
			GetComponent<MeshFilter>().sharedMesh=lmesh;
		}
		lmesh.Clear();
		// Each point has an outer vertex at an even index and an inner vertex at the following odd
		// index.
		Vector3[] vertices=new Vector3[pointCount*2];
		Color[] colors=new Color[pointCount*2];
		Vector2[] uvs=new Vector2[pointCount*2];
		int[] tris=new int[pointCount*2*3];
		for(int i=0; i<pointCount; i++){
			// The angle spans a full turn in equal steps, e.g. 100 points puts i=25 at π/2.
			float angle=((float)i/pointCount)*Mathf.PI*2.0f;
			float xpos=size*Mathf.Cos(angle);
			float ypos=size*Mathf.Sin(angle);
			float xposInner=(size-actualLineThickness)*Mathf.Cos(angle);
			float yposInner=(size-actualLineThickness)*Mathf.Sin(angle);
			int vindex=i*2;
			
			vertices[vindex]=new Vector3(xpos,ypos,0);
			vertices[vindex+1]=new Vector3(xposInner, yposInner, 0);
			colors[vindex]=lineColor;
			colors[vindex+1]=lineColor;
			uvs[vindex]=new Vector2(1,1);
			uvs[vindex+1]=new Vector2(1,0);
		}

		for(int i=0; i<pointCount; i++){
			int vindex=i*2;
			// The last quad links back to vertices 0 and 1 to close the ring.
			if(i==pointCount-1){
				tris[i*6]=vindex;
				tris[i*6+1]=vindex+1;
				tris[i*6+2]=0;
				tris[i*6+3]=vindex+1;
				tris[i*6+4]=1;
				tris[i*6+5]=0;
			}
			else{
				tris[i*6]=vindex;
				tris[i*6+1]=vindex+1;
				tris[i*6+2]=vindex+2;
				tris[i*6+3]=vindex+1;
				tris[i*6+4]=vindex+3;
				tris[i*6+5]=vindex+2;
			}
		}

		lmesh.vertices=vertices;
		lmesh.uv=uvs;
		lmesh.triangles=tris;
		lmesh.colors=colors;
	}
}
