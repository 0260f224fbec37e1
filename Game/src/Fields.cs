using UnityEngine;

/// <summary>
/// The shared force field. Each cell holds the sum of the pulls put there (GravityWell adds and
/// later subtracts exactly its own), and particles add their cell's vector to their velocity each
/// tick.
/// </summary>
public class Fields : MonoBehaviour {
	public static Fields instance;

	/// <summary>One vector per cell, index x + y*GRID_WIDTH; z stays 0.</summary>
	public Vector3[] invisibleForceVectorField;

	/// <summary>Sized from GameSpace.GRID_WIDTH and GRID_HEIGHT, which must be set by then.</summary>
	void Awake() {
		instance = this;
		invisibleForceVectorField = new Vector3[GameSpace.GRID_WIDTH * GameSpace.GRID_HEIGHT];
	}

	/// <summary>The force at a world position; zero outside the map.</summary>
	public Vector3 GetForce(Vector3 position) {
		int x = (int)(position.x / GameSpace.GRID_SIZE);
		int y = (int)(position.y / GameSpace.GRID_SIZE);
		if (position.x < 0 || position.y < 0 || x >= GameSpace.GRID_WIDTH || y >= GameSpace.GRID_HEIGHT) {
			return Vector3.zero;
		}
		return invisibleForceVectorField[x + y * GameSpace.GRID_WIDTH];
	}
}
