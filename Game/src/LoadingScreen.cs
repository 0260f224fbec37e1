using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts a mission: keeps what to load where the game scene reads it (GameSpace's statics) and asks
/// the engine for the "GameSpace" scene. The engine stand-in loads a scene at once, so
/// GameSettings.synchronousLoad makes no difference here.
/// </summary>
public class LoadingScreen {

	/// <summary>A mission file (a save, or an embedded mission's resource name when embedded).</summary>
	public static void LoadGame(string file, bool embedded, bool editMode, GameSpace.CATEGORY cat, int heapID) {
		GameSpace.fileToLoad = file;
		GameSpace.embeddedLoad = embedded;
		GameSpace.proceduralMap = null;
		Load(editMode, cat, heapID);
	}

	/// <summary>A map from the mission maker.</summary>
	public static void LoadGame(ProceduralMap map, bool editMode, GameSpace.CATEGORY cat, int heapID) {
		GameSpace.fileToLoad = null;
		GameSpace.embeddedLoad = false;
		GameSpace.proceduralMap = map;
		Load(editMode, cat, heapID);
	}

	private static void Load(bool editMode, GameSpace.CATEGORY cat, int heapID) {
		GameSpace.editMode = editMode;
		GameSpace.category = cat;
		GameSpace.heapID = heapID;
		SceneManager.LoadScene("GameSpace");
	}
}
