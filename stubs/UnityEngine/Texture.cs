// Stand-in for Unity's textures and assets: Texture, Texture2D (RGBA pixels, rows from the bottom), MovieTexture,
// Sprite, TextAsset and the texture enums. PNG/JPG decoding and PNG encoding go through StbImageSharp/StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture {
		int w, h;
		Color32[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// format and mipChain are ignored, and pixels are always kept as Color32; Unity stores the
		/// asked-for format and builds mipmaps when mipChain is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) {
			w = width;
			h = height;
			pixels = new Color32[w * h];
		}

		public override int width { get { return w; } set { } }
		public override int height { get { return h; } set { } }

		internal override Object CloneSelf() {
			Texture2D t = (Texture2D)base.CloneSelf();
			t.pixels = (Color32[])pixels.Clone();
			return t;
		}

		/// <summary>
		/// Always clamps here; Unity's GetPixel clamps or repeats out-of-range coordinates
		/// according to the texture's wrapMode.
		/// </summary>
		int Index(int x, int y) => Math.Clamp(x, 0, w - 1) + Math.Clamp(y, 0, h - 1) * w;

		public Color GetPixel(int x, int y) => pixels[Index(x, y)];
		public void SetPixel(int x, int y, Color color) {
			if (x >= 0 && y >= 0 && x < w && y < h) pixels[x + y * w] = color;
		}

		public Color[] GetPixels() {
			Color[] c = new Color[pixels.Length];
			for (int i = 0; i < c.Length; i++) c[i] = pixels[i];
			return c;
		}

		public void SetPixels(Color[] colors) {
			for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
		}

		public Color32[] GetPixels32() => (Color32[])pixels.Clone();

		public void SetPixels32(Color32[] colors) { Array.Copy(colors, pixels, pixels.Length); }

		public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors) {
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					pixels[x + i + (y + j) * w] = colors[i + j * blockWidth];
		}

		public bool Resize(int width, int height) {
			w = width;
			h = height;
			pixels = new Color32[w * h];
			return true;
		}

		/// <summary>
		/// Does nothing here; Unity's Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		/// <summary>Decodes a PNG or JPG, taking its size; false (texture unchanged) when the data cannot be decoded.</summary>
		public bool LoadImage(byte[] data) {
			ImageResult img;
			try {
				img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			} catch (Exception) {
				return false;
			}
			if (img == null || img.Data == null) return false;
			w = img.Width;
			h = img.Height;
			pixels = new Color32[w * h];
			for (int y = 0; y < h; y++) {
				int src = (h - 1 - y) * w * 4;
				for (int x = 0; x < w; x++, src += 4)
					pixels[x + y * w] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
			}
			return true;
		}

		public byte[] EncodeToPNG() {
			byte[] rgba = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++) {
					Color32 c = pixels[x + (h - 1 - y) * w];
					int d = (x + y * w) * 4;
					rgba[d] = c.r; rgba[d + 1] = c.g; rgba[d + 2] = c.b; rgba[d + 3] = c.a;
				}
			using (MemoryStream ms = new MemoryStream()) {
				new ImageWriter().WritePng(rgba, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}

	/// <summary>A video texture; nothing plays here, it only keeps its state.</summary>
	public class MovieTexture : Texture {
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public bool isReadyToPlay => true;
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }

		/// <summary>
		/// Ignores rect and pivot and keeps only the texture; a Unity sprite covers just rect and
		/// uses that pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
	}

	public class TextAsset : Object {
		readonly byte[] data;
		public TextAsset(byte[] bytes) { data = bytes; }
		public byte[] bytes => data;
		/// <summary>UTF-8 text without a leading byte order mark.</summary>
		public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
	}
}
