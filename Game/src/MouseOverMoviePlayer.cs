/*
 * Keeps a looping movie on a RawImage paused on an early frame until PlayMovie resumes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MouseOverMoviePlayer : MonoBehaviour {
	MovieTexture movie;
	int updateCount;
	bool played;

	void Awake () {
		movie = GetComponent<RawImage>().texture as MovieTexture;
		movie.loop = true;
		movie.Play();
	}

	void Start() {
		movie.Pause();
	}

	void Update() {
		if (!played && movie.isReadyToPlay) {
			movie.Play();
			played = true;
		}
		if (played) {
			updateCount++;
			// Play starts on the frame where updateCount becomes 1, so the pause lands one frame
			// later and leaves a frame showing.
			if (updateCount == 2) {
				movie.Pause();
			}
		}
	}

	public void PauseMovie() {
		if (movie != null) {
			movie.Pause();
		}
	}

	public void PlayMovie() {
		if (movie != null) {
			movie.Play();
		}
	}
}
