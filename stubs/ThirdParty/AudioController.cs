// Stand-in for an audio asset's AudioController. There is no sound device: it only records what would be playing,
// in public static fields the host can read.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour {
	/// <summary>Every sound asked for with Play, in order.</summary>
	public static List<string> played = new List<string>();
	/// <summary>The music playlist last set.</summary>
	public static string[] musicPlaylist = new string[0];
	public static bool musicPlaying;

	public static void Play(string audioID) { played.Add(audioID); }

	public static void StopMusic() { musicPlaying = false; }

	public static void SetMusicPlaylist(string[] playlist) { musicPlaylist = playlist ?? new string[0]; }

	public static void PlayMusicPlaylist() { musicPlaying = true; }
}
