/// <summary>
/// A pair of grid coordinates, e.g. a design's command module location. A struct, so copies are
/// independent and a new BuildShipData's location is (0,0) rather than null.
/// </summary>
public struct IntPair {
	public int x;
	public int y;

	public IntPair(int x, int y) {
		this.x = x;
		this.y = y;
	}
}
