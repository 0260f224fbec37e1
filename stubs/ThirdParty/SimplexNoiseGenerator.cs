// Stand-in for the outside simplex-noise script the game's mission maker uses to shape its land (ProceduralMap).
// Not the game's own code: a small 3D simplex noise written from that one caller. The constructor takes 8 seeds and
// the same seeds always give the same values; coherentNoise sums octaves and returns a value in -1..1.
using System;

public class SimplexNoiseGenerator {
	// Skew and unskew factors between the cubic grid and the grid of tetrahedra (simplices) in 3D.
	private const float F3 = 1f / 3f;
	private const float G3 = 1f / 6f;

	// The 12 gradient directions: the midpoints of a cube's edges.
	private static readonly int[,] grad = {
		{1,1,0}, {-1,1,0}, {1,-1,0}, {-1,-1,0},
		{1,0,1}, {-1,0,1}, {1,0,-1}, {-1,0,-1},
		{0,1,1}, {0,-1,1}, {0,1,-1}, {0,-1,-1}
	};

	// 0..255 shuffled by the seeds, repeated once so that sums of two entries index it without wrapping.
	private readonly int[] perm = new int[512];

	/// <summary>
	/// Every seed given (the caller passes 8) is mixed into one state, which shuffles the permutation table.
	/// </summary>
	public SimplexNoiseGenerator(int[] seeds) {
		uint state = 0x9E3779B9u;
		foreach (int s in seeds) {
			state = (state ^ (uint)s) * 0x85EBCA6Bu + 0x27D4EB2Fu;
			state ^= state >> 15;
		}
		if (state == 0) {
			state = 0x6D2B79F5u;
		}
		int[] p = new int[256];
		for (int i = 0; i < 256; i++) {
			p[i] = i;
		}
		for (int i = 255; i > 0; i--) {
			state = XorShift(state);
			int j = (int)(state % (uint)(i + 1));
			int tmp = p[i];
			p[i] = p[j];
			p[j] = tmp;
		}
		for (int i = 0; i < 512; i++) {
			perm[i] = p[i & 255];
		}
	}

	private static uint XorShift(uint x) {
		x ^= x << 13;
		x ^= x >> 17;
		x ^= x << 5;
		return x;
	}

	/// <summary>
	/// Sums `octaves` layers of noise. The coordinates are first divided by `multiplier`; each later octave multiplies
	/// the frequency by `lacunarity` and the amplitude by `persistence`. The sum is clamped to -1..1.
	/// </summary>
	public float coherentNoise(float x, float y, float z, int octaves, int multiplier, float amplitude, float lacunarity, float persistence) {
		float sx = x / multiplier;
		float sy = y / multiplier;
		float sz = z / multiplier;
		float sum = 0f;
		for (int o = 0; o < octaves; o++) {
			sum += Noise(sx, sy, sz) * amplitude;
			sx *= lacunarity;
			sy *= lacunarity;
			sz *= lacunarity;
			amplitude *= persistence;
		}
		return Math.Clamp(sum, -1f, 1f);
	}

	/// <summary>
	/// One layer of 3D simplex noise, about -1..1.
	/// </summary>
	private float Noise(float x, float y, float z) {
		// Find the cube cell in the skewed grid, and the point's offset from the cell's origin corner.
		float s = (x + y + z) * F3;
		int i = FastFloor(x + s);
		int j = FastFloor(y + s);
		int k = FastFloor(z + s);
		float t = (i + j + k) * G3;
		float x0 = x - (i - t);
		float y0 = y - (j - t);
		float z0 = z - (k - t);

		// The cell splits into six tetrahedra; the one holding the point is walked from the origin corner along the
		// axes in the order of its largest to smallest offset.
		int i1, j1, k1, i2, j2, k2;
		if (x0 >= y0) {
			if (y0 >= z0) {
				i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0;
			} else if (x0 >= z0) {
				i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1;
			} else {
				i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1;
			}
		} else {
			if (y0 < z0) {
				i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1;
			} else if (x0 < z0) {
				i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1;
			} else {
				i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0;
			}
		}

		// Offsets from the other three corners, in unskewed space.
		float x1 = x0 - i1 + G3, y1 = y0 - j1 + G3, z1 = z0 - k1 + G3;
		float x2 = x0 - i2 + 2f * G3, y2 = y0 - j2 + 2f * G3, z2 = z0 - k2 + 2f * G3;
		float x3 = x0 - 1f + 3f * G3, y3 = y0 - 1f + 3f * G3, z3 = z0 - 1f + 3f * G3;

		int ii = i & 255;
		int jj = j & 255;
		int kk = k & 255;
		float n = Corner(perm[ii + perm[jj + perm[kk]]] % 12, x0, y0, z0);
		n += Corner(perm[ii + i1 + perm[jj + j1 + perm[kk + k1]]] % 12, x1, y1, z1);
		n += Corner(perm[ii + i2 + perm[jj + j2 + perm[kk + k2]]] % 12, x2, y2, z2);
		n += Corner(perm[ii + 1 + perm[jj + 1 + perm[kk + 1]]] % 12, x3, y3, z3);
		// Scales the sum of the four falloff-weighted contributions to about -1..1.
		return 32f * n;
	}

	// A corner's contribution: its gradient dotted with the offset, weighted by a falloff that reaches 0 at
	// a squared distance of 0.6.
	private static float Corner(int g, float dx, float dy, float dz) {
		float t = 0.6f - dx * dx - dy * dy - dz * dz;
		if (t < 0f) {
			return 0f;
		}
		t *= t;
		return t * t * (grad[g, 0] * dx + grad[g, 1] * dy + grad[g, 2] * dz);
	}

	private static int FastFloor(float v) {
		int i = (int)v;
		return v < i ? i - 1 : i;
	}
}
