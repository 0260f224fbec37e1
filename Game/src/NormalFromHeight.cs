using UnityEngine;

/// <summary>
/// Turns a grey height map into a tangent-space normal map.
/// </summary>
public class NormalFromHeight {

	/// <summary>
	/// heights is w*h pixels, rows from the bottom (index x + y*w); the red channel is the height.
	/// Slopes are central differences (one-sided at the border) scaled by strength. Each result
	/// pixel holds the normal in rgb as (n*0.5+0.5)*255 and the height in alpha; a flat area gives
	/// (128,128,255).
	/// </summary>
	public static Color32[] GetNormalMap(Color32[] heights, int w, int h, float strength) {
		Color32[] normals = new Color32[w * h];
		for (int y = 0; y < h; y++) {
			for (int x = 0; x < w; x++) {
				int xl = x > 0 ? x - 1 : x;
				int xr = x < w - 1 ? x + 1 : x;
				int yd = y > 0 ? y - 1 : y;
				int yu = y < h - 1 ? y + 1 : y;
				float dx = 0f;
				float dy = 0f;
				if (xr > xl) {
					dx = (heights[xr + y * w].r - heights[xl + y * w].r) / 255f / (xr - xl);
				}
				if (yu > yd) {
					dy = (heights[x + yu * w].r - heights[x + yd * w].r) / 255f / (yu - yd);
				}
				Vector3 n = new Vector3(-dx * strength, -dy * strength, 1f);
				float len = Mathf.Sqrt(n.x * n.x + n.y * n.y + n.z * n.z);
				normals[x + y * w] = new Color32(
					ToByte(n.x / len), ToByte(n.y / len), ToByte(n.z / len), heights[x + y * w].r);
			}
		}
		return normals;
	}

	static byte ToByte(float v) {
		return (byte)Mathf.RoundToInt((v * 0.5f + 0.5f) * 255f);
	}
}
