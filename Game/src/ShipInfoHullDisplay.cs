/*
 * Draws a ship's hull as one mesh of quads, one per cell of the hull plan grid, shaped by section
 * type and colored by build state. CreateQuads builds every array and the mesh. It must run before
 * UpdateColors, SetQuadColor or GetQuadColor, because those index the arrays it creates. Color
 * changes only touch the arrays and set dirty; LateUpdate pushes them to the mesh once per frame
 * through UpdateMesh.
 */
using UnityEngine;

public class ShipInfoHullDisplay : MonoBehaviour {

	[System.NonSerialized]
	public int 			width;
	[System.NonSerialized]
	public int 			height;

	Mesh 				lmesh;

	Vector3[] 			vs;
	int[] 				ts;
	Vector2[] 			uv;
	Color32[] 			colors;
	
	// Normals and tangents
	Vector3[] normals;
	Vector4[] tangents;

	[System.NonSerialized]
	public bool 		dirty;

	void Awake() {
		lmesh = new Mesh ();
	}

	public void Init() {
	}

	void LateUpdate() {
		UpdateMesh();
	}
		
	/// <summary>
	/// Empty cells turn fully transparent, sections still building turn red, and finished ones turn
	/// white. The grid is expected to match the size given to CreateQuads.
	/// </summary>
	public void UpdateColors( HullSection[,] hullSections ) {
		for( int j = 0; j < hullSections.GetLength(1); j++ ) {
			for( int i = 0; i < hullSections.GetLength(0); i++ ) {
				HullSection hs = hullSections[i,j];

				if( hs == null ) {
					SetQuadColor( i, j, new Color32( 0, 0, 0, 0 ) );
				} else {
					if( hs.isBuilding ) {
						SetQuadColor( i, j, new Color32( 255, 0, 0, 255 ) );
					} else {
						SetQuadColor( i, j, new Color32( 255, 255, 255, 255 ) );
					}
				}
			}
		}
	}

	/// <summary>
	/// Quad i covers cell (i % width, i / width), so a 3-wide grid puts quad 4 at (1,1);
	/// SetQuadColor uses the same layout.
	/// </summary>
	public void CreateQuads( int width, int height, float baseX, float baseY, int[,] hullPlan, float scale) {
		this.width = width;
		this.height = height;
		
		transform.localScale = new Vector3( scale, scale, 1f );


		int numQuads = width * height;
		
		
		lmesh.Clear(false);

		uv = new Vector2[4 * numQuads];
		ts = new int[6 * numQuads];
		vs = new Vector3[4 * numQuads];
		colors = new Color32[4 * numQuads];
		normals = new Vector3[4 * numQuads];
		tangents = new Vector4[4 * numQuads];
		
		Color c = new Color32 (255, 255, 255, 255);
		int gridSpacing = 6;
				
		// For each quad
		for( int i = 0; i < numQuads; i++ ) {


			int x = i % width;
			int y = i / width;
			int hullSectionType = hullPlan[x,y];

			// UV
			uv[i * 4 + 0] = new Vector2 (0f, 0f);
			uv[i * 4 + 1] = new Vector2 (0f, 0f);
			uv[i * 4 + 2] = new Vector2 (0f, 0f);
			uv[i * 4 + 3] = new Vector2 (0f, 0f);
			
			// Triangles
			if( hullSectionType == 4 || hullSectionType == 14 || hullSectionType == 2 || hullSectionType == 12 ) {
				// Reverse the triangles for this word so that it will be visible
				ts[i * 6 + 0] = i * 4 + 1;
				ts[i * 6 + 1] = i * 4 + 0;
				ts[i * 6 + 2] = i * 4 + 3;
				ts[i * 6 + 3] = i * 4 + 3;
				ts[i * 6 + 4] = i * 4 + 2;
				ts[i * 6 + 5] = i * 4 + 1;
			} else {
				// Both branches use the same four vertices; only the winding order differs.
				ts[i * 6 + 0] = i * 4 + 0;
				ts[i * 6 + 1] = i * 4 + 2;
				ts[i * 6 + 2] = i * 4 + 1;
				ts[i * 6 + 3] = i * 4 + 2;
				ts[i * 6 + 4] = i * 4 + 0;
				ts[i * 6 + 5] = i * 4 + 3;
			}
			
			// Colors
			colors[i * 4 + 0] = c;
			colors[i * 4 + 1] = c;
			colors[i * 4 + 2] = c;
			colors[i * 4 + 3] = c;
			
			// Centers the grid around 17.5 by 12.5 cells of 6 units each; a 10-wide plan at scale
			// 1 starts at (17.5 - 5) * 6 = 75.
			float baseXWorld = ( 17.5f - width*scale/2f ) * gridSpacing;
			float baseYWorld = ( 12.5f - height*scale/2f ) * gridSpacing;
			
			// Vertices
			float x1 = baseXWorld + ( x ) * gridSpacing;
			float y1 = baseYWorld + ( y ) * gridSpacing;
			
			float 
				xOne, yOne, xTwo, yTwo,
				xThree, yThree, xFour, yFour;

			// The corner offsets within the cell come from ShipGhostDisplay and depend on the
			// section type.
			ShipGhostDisplay.GetCornersOfQuadS( gridSpacing, gridSpacing/2, hullSectionType, out xOne, out yOne, out xTwo, out yTwo, out xThree, out yThree, out xFour, out yFour );

			float wholeWidth = width*gridSpacing;
			// UVs place each corner by its position in the whole hull. V runs over twice the
			// height, so it spans 0 to 0.5, and types above 10 add 0.5 to sample the upper half of
			// the texture.
			float wholeHeight = height*gridSpacing*2f;
			
			// FIXED NORMALS
			{

				float quadLeft = x*gridSpacing;
				float quadBottom = y*gridSpacing;

				float vOffset = 0f;
				if( hullSectionType > 10 ) {
					vOffset = 0.25f*2f;
				}

				normals[ i * 4 + 0] = new Vector3( 0, 0, -1 );
				normals[i * 4 + 1] = new Vector3( 0, 0, -1 );
				normals[i * 4 + 2] = new Vector3( 0, 0, -1 );
				normals[i * 4 + 3] = new Vector3( 0, 0, -1 );
				
				// Fix the UVs so that we can use a texture
				
				tangents[ i * 4 + 0] = new Vector4( 1f, 0f, 0f, -1f );
				tangents[i * 4 + 1] = new Vector4( 1f, 0f, 0f, -1f );
				tangents[i * 4 + 2] = new Vector4( 1f, 0f, 0f, -1f );
				tangents[i * 4 + 3] = new Vector4( 1f, 0f, 0f, -1f );
				
				uv[ i * 4 + 0 ] = new Vector2( (quadLeft+xOne)/wholeWidth, (quadBottom+yOne)/wholeHeight + vOffset );
				uv[i * 4 + 1] = new Vector2( (quadLeft+xTwo)/wholeWidth, (quadBottom+yTwo)/wholeHeight + vOffset );
				uv[i * 4 + 2] = new Vector2( (quadLeft+xThree)/wholeWidth, (quadBottom+yThree)/wholeHeight + vOffset );
				uv[i * 4 + 3] = new Vector2( (quadLeft+xFour)/wholeWidth, (quadBottom+yFour)/wholeHeight + vOffset );
				
				
			}
			
			
			vs[i * 4 + 0] = new Vector3( x1 + xOne, y1 + yOne, 0 ); 
			vs[i * 4 + 1] = new Vector3( x1 + xTwo, y1 + yTwo, 0 ); 
			vs[i * 4 + 2] = new Vector3( x1 + xThree, y1 + yThree, 0 ); 
			vs[i * 4 + 3] = new Vector3( x1 + xFour, y1 + yFour, 0 );
			
			
		}
		
		// Vertices are set before triangles because the mesh rejects triangle indices beyond its
		// current vertex count.
		lmesh.vertices = vs;
		lmesh.uv = uv;
		lmesh.triangles = ts;
		lmesh.colors32 = colors;

		// FIXED TANGENTS
		{
			lmesh.normals = normals;
			lmesh.tangents = tangents;
		}
		
		// Bounds are recomputed because the vertices changed.
		lmesh.RecalculateBounds ();
		
		GetComponent<MeshFilter> ().mesh = lmesh;
	}

	/// <summary>
	/// Writes the color to all four of the quad's vertices; the mesh picks it up at the next
	/// UpdateMesh.
	/// </summary>
	public void SetQuadColor( int i, int j, Color32 c ) {
		dirty = true;
		int q = i + j*width;
		colors [q * 4 + 0] = c;
		colors [q * 4 + 1] = c;
		colors [q * 4 + 2] = c;
		colors [q * 4 + 3] = c;
	}

	/// <summary>
	/// All four vertices share one color, so the first one stands for the whole quad.
	/// </summary>
	public Color32 GetQuadColor( int i, int j ) {
		int q = i + j*width;
		return colors[q*4];
	}

	/// <summary>
	/// Only uv and colors are re-sent; vertices and triangles stay as CreateQuads left them.
	/// </summary>
	public void UpdateMesh() {
		if( dirty ) {
			lmesh.uv = uv;
			lmesh.colors32 = colors;
		}
		dirty = false;
	}
}
