/*
 * Switches a settings menu between six panels, one at a time, because each Show method hides every
 * panel first. Enabling the menu opens the save/load page, or the edit-mode page while a game runs
 * in edit mode. Disabling the menu raises onDisabled.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour {
	[System.Serializable]
	public class OnDisableEvent : UnityEngine.Events.UnityEvent {
		
	}

	public GameObject		saveLoadPanel;
	public GameObject		editModePanel;
	public GameObject		graphicsPanel;
	public GameObject		soundPanel;
	public GameObject		miscPanel;
	public GameObject		controlsPanel;

	public OnDisableEvent onDisabled;

	public void OnEnable() {
		SaveLoadPanelShow();
	}
	public void OnDisable() {
		if (onDisabled != null) {
			onDisabled.Invoke();
		}
	}

	public void HideAllPanels() {
		saveLoadPanel.SetActive(false);
		graphicsPanel.SetActive(false);
		soundPanel.SetActive(false);
		editModePanel.SetActive(false);
		miscPanel.SetActive(false);
		controlsPanel.SetActive(false);
	}

	public void SaveLoadPanelShow() {
		HideAllPanels();
		// The instance check comes first, so editMode is only read while a GameSpace exists.
		if (GameSpace.instance != null && GameSpace.editMode) {
			editModePanel.SetActive(true);
		} else {
			saveLoadPanel.SetActive(true);
		}
	}
	
	public void GraphicsPanelShow() {
		HideAllPanels();
		graphicsPanel.SetActive(true);
	}
	
	public void SoundPanelShow() {
		HideAllPanels();
		soundPanel.SetActive(true);
	}
	
	public void MiscPanelShow() {
		HideAllPanels();
		miscPanel.SetActive(true);
	}

	public void ControlsPanelShow() {
		HideAllPanels();
		controlsPanel.SetActive(true);
	}
}
