/*
 * Draws a ship's modules as one mesh of textured quads, one per module plus one for the command
 * module. Each quad is sized by the module's width and height in cells and cut from a 1024 by 512
 * icon atlas. CreateQuads builds the mesh from build data, and UpdateColors then tints the quads
 * from the live command module. SetQuadColor marks the mesh dirty, so LateUpdate sends the new
 * colors through UpdateMesh.
 */
using UnityEngine;

public class ShipInfoModuleDisplay : MonoBehaviour {
	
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
	
	/// <summary>
	/// Atlas size in pixels; icon pixel coordinates are divided by these values to give UVs.
	/// </summary>
	static float atlasWidth = 1024f;
	static float atlasHeight = 512f;
	
	/// <summary>
	/// Pixel x,y pairs for each module icon in the atlas, indexed by ModuleType ordinal, so entry
	/// idx sits at idx*2 and idx*2+1.
	/// </summary>
	static float[] moduleCoords = {
		102f, 202f,

		74f, 2f,

		2f, 2f,

		142f, 2f,

		38f, 2f,
		
		210f, 2f,

		2f, 102f,

		202f, 102f,
		
		102f, 102f,

		278f, 2f,
		
		2f, 366f,

		0f, 0f,

		302f, 102f,

		0f, 0f,
		
		402f, 102f,

		502f, 2f,

		2f, 202f,
		
		202f, 202f,

		378f, 2f,
	};
	
	void Awake() {
		lmesh = new Mesh ();
	}
	
	public void Init() {
	}
	
	void LateUpdate() {
		UpdateMesh();
	}

	/// <summary>
	/// Quad i is tinted from entry i of the live plan's module list, so that list must match the
	/// order and length CreateQuads built from. Missing or unfinished modules turn half-transparent
	/// red.
	/// </summary>
	public void UpdateColors( CommandModule cm ) {
		System.Collections.Generic.List<ShipPlan.ModulePlan> moduleList = cm.shipPlan.modules;
		int numQuads = moduleList.Count;

		// For each quad
		for( int i = 0; i < numQuads; i++ ) {
			ShipPlan.ModulePlan mp = moduleList[i];
			Module module = cm.shipPlan.GetModule( mp, null, true );

			if( module == null || module.isBuilding ) {
				SetQuadColor( i, new Color32( 255, 64, 64, 128 ) );
			} else {
				SetQuadColor( i, new Color32( 255, 255, 255, 255 ) );
			}
		}
	}
	
	public void CreateQuads( BuildShipData bsd, float scale ) {
		transform.localScale = new Vector3( scale, scale, 1f );

		int width = bsd.hullPlan.GetLength(0);
		int height = bsd.hullPlan.GetLength(1);
		
		System.Collections.Generic.List<ShipPlan.ModulePlan> moduleList = bsd.modulePlans;
		// Appends the command module to the data's own module list so it gets a quad too, placed
		// last.
		moduleList.Add( new ShipPlan.ModulePlan( ShipPlan.ModuleType.COMMAND, bsd.commandModuleLoc.x, bsd.commandModuleLoc.y ) );
		
		int numQuads = moduleList.Count;
		
		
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
			
			ShipPlan.ModulePlan mp = moduleList[i];

			// Module locations are grid cells with the same centering as the hull display, so each
			// module sits over its hull cells.
			int x = mp.locX;
			int y = mp.locY;
			
			// UV
			uv[i * 4 + 0] = new Vector2 (0f, 0f);
			uv[i * 4 + 1] = new Vector2 (0f, 0f);
			uv[i * 4 + 2] = new Vector2 (0f, 0f);
			uv[i * 4 + 3] = new Vector2 (0f, 0f);
			
			// Triangles
			ts[i * 6 + 0] = i * 4 + 0;
			ts[i * 6 + 1] = i * 4 + 2;
			ts[i * 6 + 2] = i * 4 + 1;
			ts[i * 6 + 3] = i * 4 + 2;
			ts[i * 6 + 4] = i * 4 + 0;
			ts[i * 6 + 5] = i * 4 + 3;
			
			// Colors
			colors[i * 4 + 0] = c;
			colors[i * 4 + 1] = c;
			colors[i * 4 + 2] = c;
			colors[i * 4 + 3] = c;

			float baseXWorld = ( 17.5f - width*scale/2f ) * gridSpacing;
			float baseYWorld = ( 12.5f - height*scale/2f ) * gridSpacing;
			
			// Vertices
			float x1 = baseXWorld + ( x ) * gridSpacing;
			float y1 = baseYWorld + ( y ) * gridSpacing;
			
			// FIXED NORMALS
			{
				normals[ i * 4 + 0] = new Vector3( 0, 0, -1 );
				normals[i * 4 + 1] = new Vector3( 0, 0, -1 );
				normals[i * 4 + 2] = new Vector3( 0, 0, -1 );
				normals[i * 4 + 3] = new Vector3( 0, 0, -1 );
				
				// Fix the UVs so that we can use a texture
				
				tangents[ i * 4 + 0] = new Vector4( 1f, 0f, 0f, -1f );
				tangents[i * 4 + 1] = new Vector4( 1f, 0f, 0f, -1f );
				tangents[i * 4 + 2] = new Vector4( 1f, 0f, 0f, -1f );
				tangents[i * 4 + 3] = new Vector4( 1f, 0f, 0f, -1f );
				
				int idx = (int)mp.moduleType;
				
				float coordX = moduleCoords[ idx*2 ] / atlasWidth;
				float coordY = moduleCoords[ idx*2 + 1 ] / atlasHeight;
				// Each module cell spans 32 atlas pixels, so a 2-wide icon spans 64/1024 = 0.0625
				// in U.
				float iconWidth = ShipPlan.GetModuleWidth( mp.moduleType ) * 32 / atlasWidth;
				float iconHeight = ShipPlan.GetModuleHeight( mp.moduleType ) * 32 / atlasHeight;
				
				uv[ i * 4 + 0 ] = new Vector2( coordX, coordY ); // Top left
				uv[i * 4 + 1] = new Vector2( coordX, coordY + iconHeight ); // Bottom left
				uv[i * 4 + 2] = new Vector2( coordX + iconWidth, coordY + iconHeight ); // Bottom right
				uv[i * 4 + 3] = new Vector2( coordX + iconWidth, coordY ); // Top right
				
				
			}
			
			float xOneShift = 0, yOneShift = 0;
			// Vertex 0 is the module's grid origin and vertex 2 is the opposite corner, with sides
			// of 6 units per cell, matching the UV corners above.
			float xTwoShift = 0, yTwoShift = ShipPlan.GetModuleHeight( mp.moduleType ) * gridSpacing;
			float xThreeShift = ShipPlan.GetModuleWidth( mp.moduleType ) * gridSpacing, yThreeShift = ShipPlan.GetModuleHeight( mp.moduleType ) * gridSpacing;
			float xFourShift = ShipPlan.GetModuleWidth( mp.moduleType ) * gridSpacing, yFourShift = 0;
			float moduleZ = 0;
			
			vs[i * 4 + 0] = new Vector3( x1 + xOneShift, y1 + yOneShift, moduleZ ); 
			vs[i * 4 + 1] = new Vector3( x1 + xTwoShift, y1 + yTwoShift, moduleZ ); 
			vs[i * 4 + 2] = new Vector3( x1 + xThreeShift, y1 + yThreeShift, moduleZ ); 
			vs[i * 4 + 3] = new Vector3( x1 + xFourShift, y1 + yFourShift, moduleZ );
			
			
		}
		
		// As with the hull, vertices are set before triangles so the triangle indices are in
		// range.
		lmesh.vertices = vs;
		lmesh.uv = uv;
		lmesh.triangles = ts;
		lmesh.colors32 = colors;
		
		// FIXED TANGENTS
		{
			lmesh.normals = normals;
			lmesh.tangents = tangents;
		}
		
		lmesh.RecalculateBounds ();
		
		GetComponent<MeshFilter> ().mesh = lmesh;
	}
	
	/// <summary>
	/// q is an index into the module list, not a grid cell.
	/// </summary>
	public void SetQuadColor( int q, Color32 c ) {
		dirty = true;
		colors [q * 4 + 0] = c;
		colors [q * 4 + 1] = c;
		colors [q * 4 + 2] = c;
		colors [q * 4 + 3] = c;
	}
	
	/// <summary>
	/// Only uv and colors are re-sent; the geometry stays as CreateQuads built it.
	/// </summary>
	public void UpdateMesh() {
		if( dirty ) {
			lmesh.uv = uv;
			lmesh.colors32 = colors;
		}
		dirty = false;
	}
}
