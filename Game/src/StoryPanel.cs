/*
 * Drives one mission card in the story or inception menus. OnEnable fills in the best time and
 * completion state, sizes the launch button around an optional load-last-save button, and sets the
 * lock cover from the unlock rules. The category depends on whether the great-grandparent object
 * is named ModalInceptionPanel. Loading a save opens a LoadGamePanel keyed by the mission name,
 * and that panel's onClosed event destroys it again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StoryPanel : MonoBehaviour {
	public MissionsManager missionManager;
	public string missionName;
	public GameObject launchButton;
	public GameObject loadLastSaveButton;

	public Text titleText;
	public Text timeText;
	public Text completeText;

	public GameObject lockCover;

	public GameObject loadGamePanelPrefab;
	public GameObject loadGamePanelContainer;
	private LoadGamePanel lgp;

    public GameObject back;

	void OnEnable() {
		MissionCompletionStats.MissionCompletionData mcd = MissionCompletionStats.GetData(missionName);
		if (mcd == null || mcd.playCount == 0) {
			// Codex and Epilogue keep whatever time text they already show.
			if (missionName != "Codex" && missionName != "Epilogue") {
				timeText.text = "-";
			}
			completeText.gameObject.SetActive(false);
		} else {
			if (missionName != "Codex" && missionName != "Epilogue") {
				// The best time is stored in ticks, so dividing by TICKS_PER_SECOND gives seconds
				// for the formatter.
				timeText.text = GameSpace.GetTimeString((float)mcd.bestCompletionTime / GameSpace.TICKS_PER_SECOND);
			}
			completeText.gameObject.SetActive(mcd.playCount > 0);
		}
		GameSpace.CATEGORY category = (transform.parent.parent.parent.name == "ModalInceptionPanel" ? GameSpace.CATEGORY.INCEPTION : GameSpace.CATEGORY.STORY);
		bool hasSavedMission = SaveGameManager.HasSavedMission(missionName,category,-1);
		RectTransform launchRT = launchButton.transform as RectTransform;
		if (!hasSavedMission) {
			// The right edge of the launch button moves in to -152 to leave room for the load
			// button, or sits at -4 when that button is hidden.
			launchRT.offsetMax = new Vector2(-4,launchRT.offsetMax.y);
			loadLastSaveButton.SetActive(false);
		} else {
			launchRT.offsetMax = new Vector2(-152,launchRT.offsetMax.y);
			loadLastSaveButton.SetActive(true);
		}

		if (missionName == "Codex") {
			lockCover.SetActive(!(MissionCompletionStats.IsMissionComplete("15Story") || GameSettings.universalUnlock));
		}
		if (missionName == "Epilogue") {
			lockCover.SetActive(!(MissionCompletionStats.IsMissionComplete("16Story") || GameSettings.universalUnlock));
		}
		// Each numbered story mission unlocks after the one before it: 5Story needs 4Story, while
		// 1Story (required number 0) is always open, as is every mission under universalUnlock. A
		// name whose prefix isn't a number leaves the cover as set above.
		if (missionName.EndsWith("Story")) {
			int storyIndex = missionName.IndexOf("Story");
			string preStory = missionName.Substring(0,storyIndex);
			int missionNum;
			if (int.TryParse(preStory,out missionNum)) {
				int requiredMissionNum = missionNum - 1;
				if (requiredMissionNum == 0 || GameSettings.universalUnlock) {
					lockCover.SetActive(false);
				} else {
					lockCover.SetActive(!MissionCompletionStats.IsMissionComplete(requiredMissionNum.ToString() + "Story"));
				}
			}
		}
		if (missionName.EndsWith("Inception")) {
			lockCover.SetActive(false);
		}
	}
	
	public void LaunchMission() {
		if (transform.parent.parent.parent.name == "ModalInceptionPanel") {
			missionManager.LaunchEmbeddedInceptionMission(missionName);
		} else if (missionName == "Codex") {
			SceneManager.LoadScene("Codex");
		} else if (missionName == "Epilogue") {
			SceneManager.LoadScene("Epilogue");
		} else {
			missionManager.LaunchEmbeddedMission(missionName);
		}
	}

	public void LoadSavedMissionClicked() {
		GameSpace.CATEGORY category = (transform.parent.parent.parent.name == "ModalInceptionPanel" ? GameSpace.CATEGORY.INCEPTION : GameSpace.CATEGORY.STORY);
		loadGamePanelContainer.SetActive(true);
		lgp = GameObject.Instantiate(loadGamePanelPrefab).GetComponent<LoadGamePanel>();
		// The mission name serves as the map GUID, and -1 means no heap, so the panel's GetSaveUID
		// uses the name.
		lgp.Init(missionName,category,-1);
		// The panel's CancelClicked raises onClosed, which lands here to destroy the panel and
		// hide the container.
		lgp.onClosed.AddListener(CancelLoadMission);
		// After parenting, scale, position and rotation are reset, and zero offsets stretch the
		// panel over its container.
		lgp.transform.SetParent(loadGamePanelContainer.transform);
		lgp.transform.localScale = new Vector3(1,1,1);
		lgp.transform.localPosition = new Vector3(0,0,0);
		lgp.transform.localRotation = Quaternion.identity;
		
		(lgp.transform as RectTransform).offsetMin = new Vector2(0,0);
		(lgp.transform as RectTransform).offsetMax = new Vector2(0,0);

		loadGamePanelContainer.SetActive(true);
	}

	public void CancelLoadMission() {
		Destroy(lgp.gameObject);
		loadGamePanelContainer.SetActive(false);
	}

	void Update() {
    }
}
