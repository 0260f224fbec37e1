/*
 * Runs the codex screen. It makes sure an AudioController exists, loads the Codex text resource
 * into the input field and starts the codex music unless muted. It then steps through panels one
 * at a time. The engage button appears only on the last panel, and it records completion, saves
 * stats and returns to the main menu's story category.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text;

public class CodexConvPanel : MonoBehaviour {
	public GameObject audioControllerRef;
	public InputField codex;
	public GameObject prevButton;
	public GameObject nextButton;
	public GameObject engageButton;
	public GameObject[] panels;
	private int currentPanel;

	void Awake(){
		// Only instantiates the controller when none named AudioController exists, so revisiting
		// the scene does not duplicate it.
		if(!GameObject.Find("AudioController")){
			Debug.Log ("Created AudioController");
			GameObject ac=Instantiate(audioControllerRef);
			ac.name="AudioController";
		}

		TextAsset ta=Resources.Load("Codex") as TextAsset;
		codex.text=Encoding.UTF8.GetString(ta.bytes);

		ShowPanel(0);
		AudioController.SetMusicPlaylist(new string[]{"Codex"});
		if(!GameSettings.muteMusic){
			AudioController.PlayMusicPlaylist();
		}
	}

	private void ShowPanel(int p){
		// Clamps the index into range, so previous on the first panel and next on the last stay
		// put.
		if(p<0) p=0;
		if(p>=panels.Length) p=panels.Length-1;
		currentPanel=p;
		foreach(GameObject o in panels){
			o.SetActive(false);
		}
		panels[currentPanel].SetActive(true);
		UpdateButtonVisibility();
	}

	private void UpdateButtonVisibility(){
		prevButton.SetActive(true);
		nextButton.SetActive(true);
		if(currentPanel<=0){
			prevButton.SetActive(false);
		}
		// On the last panel, engage replaces next.
		if(currentPanel>=panels.Length-1){
			nextButton.SetActive(false);
			engageButton.SetActive(true);
		}
		else{
			engageButton.SetActive(false);
		}
	}

	public void OnNextClicked(){
		ShowPanel(currentPanel+1);
	}

	public void OnPrevClicked(){
		ShowPanel(currentPanel-1);
	}

	public void OnEngageClicked(){
		MissionCompletionStats.SetData("Codex", 1);
		Achievements.instance.UnlockAchievement(Achievements.Achievement.ACH_17, false);
		GameSpace.UpdateStoryCompletion(false);
		SaveGameManager.SaveAchievementsAndStats();
		MainMenu.categoryScreenToShow=GameSpace.CATEGORY.STORY;
		// Story completion and the save run before the scene load.
		SceneManager.LoadScene("MainMenuLoadingScreen");
	}
}
