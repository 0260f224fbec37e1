/*
 * Runs the in-game save/load page for one map or heap, set through Init. Enabling shows the nav
 * bar according to navBarVisible and schedules RefreshSaveLoadList, which lists the .pf1 saves and
 * writes a suggested next name into the input field. That input field is the shared state: row
 * clicks fill it, and load, save and delete all act on the name in it. Loading and overwriting go
 * through confirm panels, whose Confirm handlers call back with the force flag set.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

/// <summary>
///	Handles all behavior specific to the save / load menu page
/// </summary>
public class SaveLoadMenuManager : MonoBehaviour {
	public GameObject saveGameEntryPrefab;
	public GameObject 	saveGameFilePanel;
	public GameObject 	saveGameInputField;
	public GameObject 	confirmDeletePanel;
	public GameObject 	confirmSavePanel;
	public GameObject 	confirmLoadPanel;
	public GameObject navBar;

	public GameObject storyButtonNavBorder;
	public GameObject inceptionButtonNavBorder;
	public GameObject simulacrumButtonNavBorder;
	public GameObject heapButtonNavBorder;
	public bool navBarVisible;

	private string mapGUID;
	private GameSpace.CATEGORY category;
	private int heapID;
	private bool confirmLoadEdit;

	public void OnEnable() {
		navBar.SetActive(navBarVisible);
		// The delay lets a caller's Init land first; until mapGUID is set, the refresh returns at
		// once.
		Invoke("RefreshSaveLoadList",0.05f);
	}

	public void Init(string mapGUID,GameSpace.CATEGORY category,int heapID) {
		this.mapGUID = mapGUID;
		this.category = category;
		this.heapID = heapID;
	}

	string GetSaveUID() {
		if (category == GameSpace.CATEGORY.HEAP && heapID >= 0) {
			return heapID.ToString();
		}
		return mapGUID;
	}

	/// <summary>
	/// Reloads the current file if there is one, otherwise rebuilds the procedural map. With
	/// neither, nothing happens.
	/// </summary>
	public void RestartMission() {
		if (GameSpace.fileToLoad != null) {
			LoadingScreen.LoadGame(GameSpace.fileToLoad,GameSpace.embeddedLoad,GameSpace.editMode,category,GameSpace.heapID);
		} else if (GameSpace.proceduralMap != null) {
			LoadingScreen.LoadGame(GameSpace.proceduralMap,GameSpace.editMode,category,GameSpace.heapID);
		}
	}

	public void LeaveMission() {
		GameSpace.instance.LeaveGame();
	}
	
	public void RefreshSaveLoadList() {
		if (mapGUID == null) {
			return;
		}
		//Clean the file panel
		foreach (Transform child in saveGameFilePanel.transform) {
			GameObject.Destroy(child.gameObject);
		}
		
		//Get files
		string activeFolder = FileManager.GetSavesDir(GetSaveUID(),category);
		if (!Directory.Exists(activeFolder)) {
			// With no saves folder yet, the suggested first name is save-1.
			saveGameInputField.GetComponent<InputField>().text = "save-1";
			return;
		}
		DirectoryInfo info = new DirectoryInfo(activeFolder);
		FileInfo[] files = info.GetFiles("*.pf1");
		int sortMode = GameSettings.sortLoadSave;
		if (sortMode == 0) {
			System.Array.Sort(files, delegate(FileInfo f1,FileInfo f2) {
				return f2.LastWriteTime.CompareTo(f1.LastWriteTime);
			});
		} else {
			System.Array.Sort(files, delegate(FileInfo f1,FileInfo f2) {
				return f1.Name.CompareTo(f2.Name);
			});
		}

		// Tracks the largest N among names of the form save-N, ignoring case. For example, save-3,
		// SAVE-10 and notes give 10, so the field suggests save-11. Names whose suffix isn't an
		// integer are skipped.
		int highestSaveNum = -1;
		foreach (FileInfo f in files) {
			//Instantiate entry
			GameObject row = GameObject.Instantiate(saveGameEntryPrefab);
			SaveGameEntry row_behav = row.GetComponent<SaveGameEntry>();
			row_behav.file = f;
			
			row.transform.SetParent(saveGameFilePanel.transform);
			row.transform.localScale = Vector3.one;
			row.transform.localPosition = Vector3.zero;

			string fileChop = Path.GetFileNameWithoutExtension(f.Name);
			if (fileChop.ToLower().StartsWith("save-")) {
				string fileNumChop = fileChop.ToLower().Substring(5,fileChop.Length - 5);
				int fileNum;
				if (int.TryParse(fileNumChop,out fileNum)) {
					if (fileNum > highestSaveNum) {
						highestSaveNum = fileNum;
					}
				}
			}
		}

		string nextSaveFilename;
		// A value of -1 means no numbered save was found, including in an empty folder, so
		// numbering starts at 1.
		if (highestSaveNum > -1) {
			nextSaveFilename = "save-" + (highestSaveNum + 1).ToString();
		} else {
			nextSaveFilename = "save-1";
		}

		saveGameInputField.GetComponent<InputField>().text = nextSaveFilename;
	}

	public void SaveGameRowClicked(string file) {
		saveGameInputField.GetComponent<InputField>().text = file;
	}

	/// <summary>
	/// Without forceSave this only opens the confirm panel. ConfirmLoadClicked calls back with
	/// forceSave true and the same forceEdit to load. A missing file is silently ignored.
	/// </summary>
	public void LoadGameEntryClicked(bool forceEdit,bool forceSave) {
		string saveFile = saveGameInputField.GetComponent<InputField>().text;
		saveFile = saveFile.Trim();
		if (saveFile.Length <= 0) {
			return;
		}
		string filePath = FileManager.GetSavesDir(GetSaveUID(),category) + saveFile + ".pf1";

		if (!forceSave) {
			confirmLoadEdit = forceEdit;
			confirmLoadPanel.SetActive(true);
		} else if (File.Exists(filePath)) {
			LoadingScreen.LoadGame(filePath,false,forceEdit,category,GameSpace.heapID);
		}
	}
	/// <summary>
	/// Defaults forceSave to false, so this form always opens the confirm panel rather than
	/// loading.
	/// </summary>
	public void LoadGameEntryClicked(bool forceEdit = false) {
		LoadGameEntryClicked(forceEdit, false);
	}

	public void SaveGameEntryClicked(bool forceSave = false) {
		string saveFile = saveGameInputField.GetComponent<InputField>().text;
		saveFile = saveFile.Trim();
		if (saveFile.Length <= 0) {
			return;
		}
		string filePath = FileManager.GetSavesDir(GetSaveUID(),category,true) + saveFile + ".pf1";

		// Overwriting an existing file needs confirmation, and ConfirmSaveClicked reruns this
		// method with forceSave true. A new name saves straight away.
		if (!forceSave && File.Exists(filePath)) {
			confirmSavePanel.SetActive(true);
		} else {
			SaveGameManager.SaveMission(filePath,!GameSpace.editMode);
			// The refresh adds the new row and moves the suggestion past it, so saving save-4 as
			// the highest save makes the field read save-5.
			RefreshSaveLoadList();
		}
	}

	public void TimeSortClicked() {
		GameSettings.sortLoadSave = 0;
		GameSettings.Write();
		RefreshSaveLoadList();
	}

	public void NameSortClicked() {
		GameSettings.sortLoadSave = 1;
		GameSettings.Write();
		RefreshSaveLoadList();
	}
	
	public void ConfirmLoadClicked() {
		// Reuses the forceEdit value stored when the confirm panel was opened.
		LoadGameEntryClicked(confirmLoadEdit,true);
		confirmLoadPanel.SetActive(false);
	}
	
	public void ConfirmSaveClicked() {
		SaveGameEntryClicked(true);
		confirmSavePanel.SetActive(false);
	}
	
	public void ConfirmDeleteClicked() {
		string deleteTarget = saveGameInputField.GetComponent<InputField>().text;
		deleteTarget = deleteTarget.Trim();
		if (deleteTarget.Length <= 0) {
			return;
		}
		string filePath = FileManager.GetSavesDir(GetSaveUID(),category) + deleteTarget + ".pf1";
		
		if (File.Exists(filePath)) {
			File.Delete(filePath);
		}
		
		// The field is cleared before the refresh, which then writes the next suggested name
		// unless mapGUID is null, so it only stays empty in that case.
		saveGameInputField.GetComponent<InputField>().text = string.Empty;

		RefreshSaveLoadList();
		
		confirmDeletePanel.SetActive(false);
	}
}
