// Stand-in for Unity's Rect, Resolution, Mathf and UnityEngine.Random.
using System;

namespace UnityEngine {

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Resolution {
		public int width, height;
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static float Min(float a, float b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Ceil(float f) => (float)Math.Ceiling(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		/// <summary>Rounds halves to even, as Unity does through Math.Round.</summary>
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
	}

	/// <summary>UnityEngine.Random over one shared System.Random.</summary>
	public static class Random {
		static System.Random rng = new System.Random();

		/// <summary>Reseeds the generator.</summary>
		public static void InitState(int seed) { rng = new System.Random(seed); }

		/// <summary>Max excluded; returns min when max is not above min.</summary>
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

		/// <summary>Both ends included.</summary>
		public static float Range(float min, float max) => min + (max - min) * value;

		/// <summary>0..1, both ends included.</summary>
		public static float value => (float)(rng.Next(0, 0x1000001) / (double)0x1000000);
	}
}
