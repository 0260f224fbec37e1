/*
 * Starts built-in missions by name in the story or inception category, with no heap (ID -1).
 */
using UnityEngine;

public class MissionsManager : MonoBehaviour {
	public void LaunchEmbeddedMission(string mission) {
		LoadingScreen.LoadGame(mission,true,false,GameSpace.CATEGORY.STORY,-1);
	}

	public void LaunchEmbeddedInceptionMission(string mission) {
		LoadingScreen.LoadGame(mission,true,false,GameSpace.CATEGORY.INCEPTION,-1);
	}
}
