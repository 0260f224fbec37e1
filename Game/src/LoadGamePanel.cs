/*
 * Lists the .pf1 save files for one map or heap as selectable rows and loads the chosen one. The
 * owner instantiates the panel and then calls Init. Enabling schedules RefreshList, which rebuilds
 * the rows under filePanel in the stored sort order and preselects the first row. LoadGameClicked
 * reads the selected row back and passes its path to LoadingScreen. CancelClicked only raises
 * onClosed, so the owner can tear the panel down.
 */
using UnityEngine;
using System.IO;

/// <summary>
///	Loads game from save load screen
/// </summary>
public class LoadGamePanel : MonoBehaviour {
	[System.Serializable]
	public class OnValueChanged : UnityEngine.Events.UnityEvent {
		
	}

	public GameObject rowPrefab;
	public GameObject filePanel;
	[System.NonSerialized] public string mapGUID;
	[System.NonSerialized] public GameSpace.CATEGORY category;
	public OnValueChanged onClosed;

	private int heapID;

	public void Init(string mapGUID,GameSpace.CATEGORY category,int heapID) {
		this.mapGUID = mapGUID;
		this.category = category;
		this.heapID = heapID;
	}

	public void OnEnable() {
		// The delay matters because StoryPanel calls Init right after Instantiate, which has
		// already fired OnEnable; it lets mapGUID and category be set before the folder is read.
		Invoke("RefreshList", 0.05f);
	}

	/// <summary>
	/// Heap saves are keyed by a non-negative heap ID, so heapID 7 gives "7". Every other case,
	/// including heapID -1, falls back to mapGUID.
	/// </summary>
	string GetSaveUID() {
		if (category == GameSpace.CATEGORY.HEAP && heapID >= 0) {
			return heapID.ToString();
		}
		return mapGUID;
	}

	public void RefreshList() {
		//Clean the file panel
		
		foreach (Transform child in filePanel.transform) {
			GameObject.Destroy(child.gameObject);
		}

		//Get files
		string activeFolder = FileManager.GetSavesDir(GetSaveUID(), category);
		if (!Directory.Exists(activeFolder)) {
			return;
		}
		DirectoryInfo info = new DirectoryInfo(activeFolder);
		FileInfo[] files = info.GetFiles("*.pf1");
		int sortMode = GameSettings.sortLoadSave;
		// Mode 0 puts the most recent write first. Any other value sorts names ascending, so
		// "save-10" comes before "save-2".
		if (sortMode == 0) {
			System.Array.Sort(files, delegate(FileInfo f1,FileInfo f2) {
				return f2.LastWriteTime.CompareTo(f1.LastWriteTime);
			});
		} else {
			System.Array.Sort(files, delegate(FileInfo f1,FileInfo f2) {
				return f1.Name.CompareTo(f2.Name);
			});
		}
		int fileIndex = 0;
		foreach (FileInfo f in files) {
			//Instantiate entry
			GameObject row = GameObject.Instantiate(rowPrefab);
			SaveGameEntry row_behav = row.GetComponent<SaveGameEntry>();
			row_behav.file = f;
			row_behav.selectable = true;
			// Only the first row after sorting starts selected, so LoadGameClicked has something
			// to load before the user picks a row.
			if (fileIndex == 0) {
				row_behav.selected = true;
			}
			
			row.transform.SetParent(filePanel.transform);
			row.transform.localScale = new Vector3(1,1,1);
			row.transform.localPosition = new Vector3(0,0,0);
			row.transform.localRotation = Quaternion.identity;
			
			fileIndex++;
		}
	}

	public void LoadGameClicked(bool forceEdit = false) {
		string fileName = null;

		// Takes the first selected row in child order. With no selection or no rows, the method
		// returns without loading.
		SaveGameEntry[] entryList = filePanel.GetComponentsInChildren<SaveGameEntry>();
		foreach (SaveGameEntry e in entryList) {
			if (e.selected) {
				fileName = Path.GetFileNameWithoutExtension(e.file.Name);
				break;
			}
		}

		if (fileName == null) {
			return;
		}

		fileName = fileName.Trim();
		if (fileName.Length <= 0) {
			return;
		}
		string filePath = FileManager.GetSavesDir(GetSaveUID(),category) + fileName + ".pf1";
		
		if (!File.Exists(filePath)) {
			return;
		}
		LoadingScreen.LoadGame(filePath, false, forceEdit, category, heapID);
	}

	public void CancelClicked() {
		if (onClosed != null) {
			onClosed.Invoke();
		}
	}

	public void TimeSortClicked() {
		GameSettings.sortLoadSave = 0;
		GameSettings.Write();
		RefreshList();
	}

	public void NameSortClicked() {
		GameSettings.sortLoadSave = 1;
		GameSettings.Write();
		RefreshList();
	}
}
