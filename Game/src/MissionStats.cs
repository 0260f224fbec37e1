using UnityEngine;

/// <summary>How the mission stands: complete is set when it ends, completeVictory when it was won (GameSpace judges it each tick).</summary>
public class MissionStats : MonoBehaviour {
	public bool complete;
	public bool completeVictory;
}
