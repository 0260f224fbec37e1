using UnityEngine;

/// <summary>
/// Loops a sprite animation on game ticks rather than frames, so it stops while the game is paused.
/// </summary>
public class SimpleTKLoopAnimator : MonoBehaviour {
	/// <summary>Frames in the loop.</summary>
	public int frameCount = 1;
	/// <summary>Ticks each frame is shown.</summary>
	public int ticksPerFrame = 2;
	/// <summary>Frame shown now, 0 to frameCount - 1.</summary>
	public int frame;
	int tick;

	public void GameUpdate() {
		tick++;
		if (tick >= ticksPerFrame) {
			tick = 0;
			frame++;
			if (frame >= frameCount) {
				frame = 0;
			}
		}
	}
}
