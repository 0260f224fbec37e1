/*
 * Syncs the master and music sliders with GameSettings and applies each change at once. The new
 * value goes to SoundManager and is stored in GameSettings, GameSettings.Write runs, and the
 * percentage labels update.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///	Handles option to change volume
/// </summary>
public class SoundMenuManager : MonoBehaviour {
	public Slider masterVolumeSlider;
	public Slider musicVolumeSlider;
	public Text masterVolumeText;
	public Text musicVolumeText;

	public void OnEnable() {
		masterVolumeSlider.value = GameSettings.globalVolume;
		musicVolumeSlider.value = GameSettings.musicVolume;
		SetText();
	}

	private void SetText() {
		// Values are scaled by 100 and rounded, so 0.756 shows as 76%.
		masterVolumeText.text = Mathf.RoundToInt(masterVolumeSlider.value * 100).ToString() + "%";
		musicVolumeText.text = Mathf.RoundToInt(musicVolumeSlider.value * 100).ToString() + "%";
	}

	public void OnMasterVolumeChange(float val) {
		SoundManager.SetGlobalVolume(masterVolumeSlider.value);
		GameSettings.globalVolume = val;
		GameSettings.Write();
		SetText();
	}

	//For music, just set the volume
	public void OnMusicVolumeChange(float val) {
		
		SoundManager.SetMusicVolume(musicVolumeSlider.value);
		GameSettings.musicVolume = val;
		GameSettings.Write();
		SetText();
	}

	public void OnMusicMute(bool val) {
		// Muting stops music at once; unmuting only saves the flag.
		if (val) {
			AudioController.StopMusic();
		}
		GameSettings.muteMusic = val;
		GameSettings.Write();
	}
}
