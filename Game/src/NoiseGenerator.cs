/// <summary>
/// Land noise that tiles across the map's edges, for ProceduralMap's seamless mode.
/// </summary>
public class NoiseGenerator {
	private SimplexNoiseGenerator sng;

	/// <summary>
	/// Draws 8 seeds from the given generator. ProceduralMap passes its land generator, so the plasma drawn
	/// after this depends on these draws too.
	/// </summary>
	public NoiseGenerator(System.Random rand) {
		int[] seeds = new int[8];
		for (int i = 0; i < 8; i++) {
			seeds[i] = rand.Next();
		}
		sng = new SimplexNoiseGenerator(seeds);
	}

	/// <summary>
	/// Noise at (x,y) that repeats every w cells across and h cells up, so the left edge matches the right and the
	/// bottom the top. Four samples one period apart are blended by the position inside the period. The other
	/// arguments go to SimplexNoiseGenerator.coherentNoise as ProceduralMap's plain path passes them (baseIndex as z,
	/// multX as octaves, multY as multiplier). Erosion folds the value into ridges. Returns -1..1.
	/// </summary>
	public float SeamlessNoise(float x, float y, int w, int h, bool erosion, int baseIndex, int multX, int multY, float amplitude, float lacunarity, float persistence) {
		// Reduced into the period, the position picks the blend, and the sample one period back takes over
		// towards the far edge, so the value at w equals the value at 0.
		float px = ((x % w) + w) % w;
		float py = ((y % h) + h) % h;
		float u = px / w;
		float v = py / h;
		float a = sng.coherentNoise(px, py, baseIndex, multX, multY, amplitude, lacunarity, persistence);
		float b = sng.coherentNoise(px - w, py, baseIndex, multX, multY, amplitude, lacunarity, persistence);
		float c = sng.coherentNoise(px, py - h, baseIndex, multX, multY, amplitude, lacunarity, persistence);
		float d = sng.coherentNoise(px - w, py - h, baseIndex, multX, multY, amplitude, lacunarity, persistence);
		float value = a * (1f - u) * (1f - v) + b * u * (1f - v) + c * (1f - u) * v + d * u * v;
		if (erosion) {
			value = 1f - 2f * System.Math.Abs(value);
		}
		return value;
	}
}
