// Stand-in for a texture-resize helper script: resizes a Texture2D in place with bilinear sampling.
using UnityEngine;

public static class TextureScale {

	/// <summary>Resizes the texture to newWidth x newHeight, each new pixel blending the four nearest old ones.</summary>
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight) {
		Color[] src = tex.GetPixels();
		int w = tex.width, h = tex.height;
		Color[] dst = new Color[newWidth * newHeight];
		float ratioX = newWidth > 1 ? (w - 1f) / (newWidth - 1f) : 0f;
		float ratioY = newHeight > 1 ? (h - 1f) / (newHeight - 1f) : 0f;
		for (int y = 0; y < newHeight; y++) {
			float fy = y * ratioY;
			int y0 = (int)fy, y1 = Mathf.Min(y0 + 1, h - 1);
			float ty = fy - y0;
			for (int x = 0; x < newWidth; x++) {
				float fx = x * ratioX;
				int x0 = (int)fx, x1 = Mathf.Min(x0 + 1, w - 1);
				float tx = fx - x0;
				Color bottom = Color.Lerp(src[x0 + y0 * w], src[x1 + y0 * w], tx);
				Color top = Color.Lerp(src[x0 + y1 * w], src[x1 + y1 * w], tx);
				dst[x + y * newWidth] = Color.Lerp(bottom, top, ty);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(dst);
		tex.Apply();
	}
}
