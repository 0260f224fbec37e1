/*
 * Edits miscellaneous options and a custom data-storage folder. OnEnable copies GameSettings and
 * the two PlayerPrefs keys into the controls. OnApply writes them back and checks that the folder
 * exists before enabling it. It then refreshes FileManager and saves GameSettings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class MiscMenuManager : MonoBehaviour {
	public Toggle useSynchronousSceneLoadingToggle;
	public Toggle universalUnlockToggle;
	public Toggle muteMusicToggle;

	public InputField dataStorageLocation;
	public Toggle useStorageLocationToggle;
	public Text defaultStorageLocationText;
	public GameObject errorText;

	public void OnEnable() {
		useSynchronousSceneLoadingToggle.isOn = GameSettings.synchronousLoad;
		universalUnlockToggle.isOn = GameSettings.universalUnlock;
		muteMusicToggle.isOn = GameSettings.muteMusic;
		defaultStorageLocationText.text = "DEFAULT: " + FileManager.GetPlatformBaseDir();
		string existingStorageLocation = string.Empty;
		if (PlayerPrefs.HasKey("DATASTORAGELOCATION")) {
			existingStorageLocation = PlayerPrefs.GetString("DATASTORAGELOCATION");
		}

		dataStorageLocation.text = existingStorageLocation;
		useStorageLocationToggle.isOn = (PlayerPrefs.HasKey("USEDATASTORAGELOCATION") && PlayerPrefs.GetInt("USEDATASTORAGELOCATION") > 0);

		// If the stored location no longer exists, the saved flag is cleared and the error is
		// shown, though the toggle itself stays on for this visit.
		if (useStorageLocationToggle.isOn && !Directory.Exists(existingStorageLocation)) {
			PlayerPrefs.SetInt("USEDATASTORAGELOCATION", 0);
			errorText.SetActive(true);
		} else {
			errorText.SetActive(false);
		}
	}

	public void OnApply() {
		GameSettings.synchronousLoad = useSynchronousSceneLoadingToggle.isOn;
		GameSettings.universalUnlock = universalUnlockToggle.isOn;
		GameSettings.muteMusic = muteMusicToggle.isOn;

		// Only muting takes effect at once; clearing the mute does not restart music here.
		if (GameSettings.muteMusic) {
			AudioController.StopMusic();
		}

		string dataStorageLocationText = dataStorageLocation.text.Trim();
		// A folder that does not exist disables the custom location, with the error shown when the
		// toggle is on. The stored path is left as it was.
		if (!Directory.Exists(dataStorageLocationText)) {
			PlayerPrefs.SetInt("USEDATASTORAGELOCATION", 0);
			if (useStorageLocationToggle.isOn) {
				errorText.SetActive(true);
			}
		} else {
			PlayerPrefs.SetInt("USEDATASTORAGELOCATION", useStorageLocationToggle.isOn ? 1 : 0);
			if (dataStorageLocation.text.Length > 0) PlayerPrefs.SetString("DATASTORAGELOCATION", dataStorageLocationText);
			errorText.SetActive(false);
		}
		// Runs after all the PlayerPrefs writes above, so any prefs FileManager reads already hold
		// the flag and the path chosen here.
		FileManager.RefreshPlayerPrefs();

		GameSettings.Write();
	}
}
