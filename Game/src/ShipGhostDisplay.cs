using UnityEngine;

/// <summary>
/// Draws a ship's hull shape as quads, one per cell. GetCornersOfQuadS gives a cell's four corners
/// for its HullType, as offsets from the cell's lower-left corner.
/// </summary>
public class ShipGhostDisplay : MonoBehaviour {

	/// <summary>
	/// cell is the cell's side and half its half side. Corners are ordered for the triangles (0,2,1)
	/// (2,0,3), which split the cell on the 0-2 diagonal; types 2/4 (12/14) are split on the 1-3
	/// diagonal with the triangles (1,0,3) (3,2,1). A half-cell or quarter shape collapses one corner
	/// onto another, so one triangle is empty. Armour types (11..19) have the shapes of 1..9; NONE
	/// and unknown values give an empty quad.
	/// </summary>
	public static void GetCornersOfQuadS(int cell, int half, int hullSectionType,
			out float x1, out float y1, out float x2, out float y2,
			out float x3, out float y3, out float x4, out float y4) {
		float c = cell;
		float h = half;
		int t = hullSectionType > 10 ? hullSectionType - 10 : hullSectionType;
		x1 = y1 = x2 = y2 = x3 = y3 = x4 = y4 = 0f;
		if (t == 1) {
			// Whole cell: lower-left, lower-right, upper-right, upper-left.
			x2 = c; x3 = c; y3 = c; y4 = c;
		} else if (t == 2) {
			// Left and bottom triangles: the lower-left half.
			x2 = c; x3 = c; y4 = c;
		} else if (t == 3) {
			// Bottom and right: the lower-right half.
			x2 = c; x3 = c; y3 = c;
		} else if (t == 4) {
			// Top and right: the upper-right half.
			x1 = c; x2 = c; x3 = c; y3 = c; y4 = c;
		} else if (t == 5) {
			// Top and left: the upper-left half.
			x3 = c; y3 = c; y4 = c;
		} else if (t == 6) {
			// Bottom quarter.
			x2 = c; x3 = h; y3 = h; x4 = h; y4 = h;
		} else if (t == 7) {
			// Right quarter.
			x1 = c; x2 = c; y2 = c; x3 = h; y3 = h; x4 = h; y4 = h;
		} else if (t == 8) {
			// Top quarter.
			x1 = c; y1 = c; y2 = c; x3 = h; y3 = h; x4 = h; y4 = h;
		} else if (t == 9) {
			// Left quarter.
			y1 = c; x3 = h; y3 = h; x4 = h; y4 = h;
		}
	}
}
