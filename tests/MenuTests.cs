/*
 * Builds menus and UI parts from bare GameObjects and checks them against the settings and save
 * files in the app data folder. Make gives a script the children its public fields expect while it
 * is still switched off, so turning it on runs OnEnable as in the scene. Story nests a story entry
 * as the screen does and gives it switched-off prefabs. NoSettings, NoStats and Restart delete the
 * settings, stats and achievement files, or drop their cached copies, so each test starts like a
 * fresh run. Tests that change settings put them back or delete the file at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Settings, the sound/misc/in-game menus, the story screen, the codex and the small UI parts.</summary>
public class MenuTests {
	static string Data => FileManager.GetAppDataDir();

	static GameObject UI(string name, GameObject parent = null, bool active = true) {
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>A switched-off script whose GameObject and UI fields hold children, as the scene gives them.</summary>
	static T Make<T>(string name, GameObject parent = null) where T : MonoBehaviour {
		// The object starts switched off, so nothing on it runs before its fields are filled. Each
		// public GameObject field gets a child named after it, and each UnityEngine.UI field gets
		// a child carrying that component.
		GameObject go = UI(name, parent, false);
		T mb = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(GameObject)) f.SetValue(mb, UI(f.Name, go));
			else if (f.FieldType.Namespace == "UnityEngine.UI") f.SetValue(mb, UI(f.Name, go).AddComponent(f.FieldType));
		return mb;
	}

	static void NoSettings() {
		// Deleting the file and reading again returns every setting to its default for the next
		// test.
		File.Delete(Data + "GameSettings.xml");
		GameSettings.Read();
	}

	/// <summary>As on a new start: mission stats and achievements are not read from their files yet.</summary>
	static void Restart() {
		// Nulling the private missions field makes MissionCompletionStats read its file again on
		// next use, as on a fresh start.
		typeof(MissionCompletionStats).GetField("missions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Achievements.instance = new Achievements();
	}

	static void NoStats() {
		File.Delete(Data + "MissionStats.txt");
		File.Delete(Data + "Achievements.txt");
		Restart();
	}

	[Fact]
	public void SettingsWriteEveryFieldAndReadItBack() {
		FieldInfo[] fields = typeof(GameSettings).GetFields(BindingFlags.Public | BindingFlags.Static);
		object[] before = fields.Select(f => f.GetValue(null)).ToArray();
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Under de-DE, floats print with a decimal comma, so the round trip checks that Write and
		// Read agree whatever the culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			// The two passes use different values, so every field changes between passes and none
			// can pass by matching the value already stored.
			for (int pass = 0; pass < 2; pass++) {
				object[] set = new object[fields.Length];
				for (int i = 0; i < fields.Length; i++) {
					Type t = fields[i].FieldType;
					// Bools alternate with index and pass, and ints are i + 2 + pass. Floats stay
					// between 0.1 and 1.0; for i = 12 and pass 1, (3 + 1 + 1) / 10 = 0.5. Strings
					// and colours differ per field, and any other type gets a List<int>.
					set[i] = t == typeof(bool) ? (i + pass) % 2 == 0 : t == typeof(int) ? i + 2 + pass : t == typeof(float) ? (i % 9 + 1 + pass) / 10f
						: t == typeof(string) ? "s" + i + pass : t == typeof(Color) ? new Color(i / 100f, 0.5f, pass, 1f) : (object)new List<int> { 3, 7 + pass };
					fields[i].SetValue(null, set[i]);
				}
				GameSettings.Write();
				// Restoring the old values before reading means that anything matching afterwards
				// came from the file.
				for (int i = 0; i < fields.Length; i++) fields[i].SetValue(null, before[i]);
				// The game's first screen reads them at start.
				new GameObject("MainMenu").AddComponent<MainMenu>();
				for (int i = 0; i < fields.Length; i++) {
					object got = fields[i].GetValue(null);
					// Floats are compared within 1e-5, since they pass through text.
					if (got is float f) Assert.True(Math.Abs(f - (float)set[i]) < 1e-5, fields[i].Name);
					else if (got is List<int> l) Assert.Equal((List<int>)set[i], l);
					else Assert.True(set[i].Equals(got), fields[i].Name + ": " + set[i] + " read back as " + got);
				}
			}
			// Read parses what Write wrote: "True"/"False", "3,8", UIScaleI in tenths, floats with a decimal comma.
			Assert.Contains("<DontShowAgainDialogIDs>3,8</DontShowAgainDialogIDs>", File.ReadAllText(Data + "GameSettings.xml"));
		} finally {
			// The culture, the file and every field are put back even when an assert fails.
			CultureInfo.CurrentCulture = culture;
			File.Delete(Data + "GameSettings.xml");
			for (int i = 0; i < fields.Length; i++) fields[i].SetValue(null, before[i]);
		}
	}

	[Fact]
	public void SettingsMissingDamagedOrPartialFileGiveDefaultsAndFallbacks() {
		Directory.CreateDirectory(Data);
		Screen.SetResolution(1920, 1080, false);
		// Three files are tried: none at all, XML cut off before its end tag, and a whole file
		// with an out-of-range UIScaleI and an unparsable volume.
		foreach ((string text, bool partial) in new[] { (null, false), ("<GameSettings><Mute>True</Mute>", false),
				("<GameSettings><Mute>True</Mute><UIScaleI>55</UIScaleI><GlobalVolume>loud</GlobalVolume></GameSettings>", true) }) {
			if (text == null) File.Delete(Data + "GameSettings.xml"); else File.WriteAllText(Data + "GameSettings.xml", text);
			// Mute and fullScreen are set opposite to the expected result, and the other fields to
			// values Read must replace, so each assert shows that Read wrote them.
			GameSettings.mute = GameSettings.fullScreen = !partial;
			GameSettings.mapEmail = null;
			GameSettings.uiscale = 2f;
			GameSettings.Read();
			// Defaults (no file, or not XML): windowed, 1024x768 on a 1920-wide screen. A missing or bad element
			// takes that setting's fallback: full screen, 1024x720, volume 1; UIScaleI 55 is clamped to 4.
			Assert.Equal((partial, partial, partial ? 720 : 768, partial ? 4f : 1f), (GameSettings.mute, GameSettings.fullScreen, GameSettings.windowHeight, GameSettings.uiscale));
			Assert.Equal((1f, 0.75f, "", 90), (GameSettings.globalVolume, GameSettings.musicVolume, GameSettings.mapEmail, GameSettings.hqAlarmInterval));
			Assert.Equal(new Color(0.75f, 0.8f, 0.7f), GameSettings.cnBackgroundColor);
		}
		NoSettings();
	}

	[Fact]
	public void SoundMenuShowsSavesAndAppliesVolumes() {
		EngineHost.Reset();
		GameSettings.globalVolume = 0.424f;
		GameSettings.musicVolume = 0.5f;
		GameSettings.muteMusic = false;
		SoundMenuManager sm = Make<SoundMenuManager>("Sound");
		sm.masterVolumeSlider.onValueChanged.AddListener(sm.OnMasterVolumeChange);
		sm.musicVolumeSlider.onValueChanged.AddListener(sm.OnMusicVolumeChange);
		Toggle mute = UI("Mute", sm.gameObject).AddComponent<Toggle>();
		mute.onValueChanged.AddListener(sm.OnMusicMute);
		// Turning the menu on shows the stored volumes as whole percents, so 0.424 becomes 42%.
		sm.gameObject.SetActive(true);
		Assert.Equal(("42%", "50%"), (sm.masterVolumeText.text, sm.musicVolumeText.text));
		sm.masterVolumeSlider.value = 0.3f;
		sm.musicVolumeSlider.value = 0.6f;
		Assert.Equal((0.3f, "30%", 0.6f, "60%"), (SoundManager.globalVolume, sm.masterVolumeText.text, SoundManager.musicVolume, sm.musicVolumeText.text));
		AudioController.musicPlaying = true;
		mute.isOn = true;
		Assert.False(AudioController.musicPlaying);
		// Reading the settings back shows the slider and toggle changes were written as they were
		// made.
		GameSettings.Read();
		Assert.Equal((0.3f, 0.6f, true), (GameSettings.globalVolume, GameSettings.musicVolume, GameSettings.muteMusic));
		Assert.Empty(EngineHost.errors);
		NoSettings();
	}

	[Fact]
	public void MiscMenuAppliesSettingsAndTheDataFolder() {
		EngineHost.Reset();
		GameSettings.synchronousLoad = true;
		GameSettings.universalUnlock = GameSettings.muteMusic = false;
		MiscMenuManager mm = Make<MiscMenuManager>("Misc");
		mm.gameObject.SetActive(true);
		Assert.Equal((true, false, false, false), (mm.useSynchronousSceneLoadingToggle.isOn, mm.universalUnlockToggle.isOn, mm.useStorageLocationToggle.isOn, mm.errorText.activeSelf));
		Assert.Equal("DEFAULT: " + Data, mm.defaultStorageLocationText.text);
		// A fresh temp folder is chosen, and OnApply makes FileManager build its Ships and Saves
		// paths under it.
		string folder = Directory.CreateTempSubdirectory("menu-data").FullName;
		try {
			mm.dataStorageLocation.text = folder;
			mm.useStorageLocationToggle.isOn = mm.muteMusicToggle.isOn = true;
			AudioController.musicPlaying = true;
			mm.OnApply();
			Assert.False(AudioController.musicPlaying);
			Assert.Equal((folder + "/Ships/", folder + "/Saves/STORY/1Story/"), (FileManager.GetShipsDir(), FileManager.GetSavesDir("1Story", GameSpace.CATEGORY.STORY)));
			GameSettings.Read();
			Assert.True(GameSettings.muteMusic && GameSettings.synchronousLoad);
			// Unticked with the path cleared, the default folder is used again.
			mm.dataStorageLocation.text = "";
			mm.useStorageLocationToggle.isOn = false;
			mm.OnApply();
			Assert.Equal(Data + "Ships/", FileManager.GetShipsDir());
			mm.dataStorageLocation.text = folder;
			mm.useStorageLocationToggle.isOn = true;
			mm.OnApply();

			// The folder is gone when the menu opens again: the error shows and the default folder is used.
			Directory.Delete(folder, true);
			mm.gameObject.SetActive(false);
			mm.gameObject.SetActive(true);
			Assert.Equal((true, 0), (mm.errorText.activeSelf, PlayerPrefs.GetInt("USEDATASTORAGELOCATION")));
			mm.errorText.SetActive(false);
			mm.OnApply();
			Assert.Equal((true, Data + "Ships/"), (mm.errorText.activeSelf, FileManager.GetShipsDir()));
		} finally {
			// The prefs are deleted and FileManager refreshed so later tests use the default
			// folder.
			PlayerPrefs.DeleteKey("DATASTORAGELOCATION");
			PlayerPrefs.DeleteKey("USEDATASTORAGELOCATION");
			FileManager.RefreshPlayerPrefs();
			NoSettings();
		}
	}

	[Fact]
	public void InGameMenuShowsOnePanelAtATime() {
		EngineHost.Reset();
		MenuManager menu = Make<MenuManager>("Menu");
		GameObject[] panels = { menu.saveLoadPanel, menu.editModePanel, menu.graphicsPanel, menu.soundPanel, menu.miscPanel, menu.controlsPanel };
		int closed = 0;
		menu.onDisabled.AddListener(() => closed++);
		// only(n) asserts that panel n, and no other of the six, is active.
		Action<int> only = n => Assert.Equal(new[] { n }, Enumerable.Range(0, 6).Where(i => panels[i].activeSelf));
		menu.gameObject.SetActive(true);
		only(0);
		menu.GraphicsPanelShow(); only(2);
		menu.SoundPanelShow(); only(3);
		menu.MiscPanelShow(); only(4);
		menu.ControlsPanelShow(); only(5);
		menu.gameObject.SetActive(false);
		Assert.Equal(1, closed);

		// With a GameSpace in edit mode, the menu opens on the edit panel rather than save/load,
		// and SaveLoadPanelShow still switches back.
		GameSpace.editMode = true;
		new GameObject("GameSpace").AddComponent<GameSpace>();
		menu.gameObject.SetActive(true);
		only(1);
		GameSpace.editMode = false;
		menu.SaveLoadPanelShow();
		only(0);
	}

	/// <summary>A story-screen entry, three levels below the screen named screenName, as the scene nests it.</summary>
	static StoryPanel Story(string mission, string screenName = "StoryScreen") {
		GameObject screen = UI(screenName);
		StoryPanel p = Make<StoryPanel>(mission, UI("Content", UI("Viewport", screen)));
		p.missionName = mission;
		p.missionManager = screen.AddComponent<MissionsManager>();
		p.loadGamePanelContainer.SetActive(false);
		// The prefabs are not in the scene: switched off until instantiated.
		GameObject prefabs = UI("Prefabs", null, false);
		SaveGameEntry row = Make<SaveGameEntry>("SaveGameEntry", prefabs);
		row.gameObject.AddComponent<Button>().onClick.AddListener(row.OnClick);
		LoadGamePanel lgp = Make<LoadGamePanel>("LoadGamePanel", prefabs);
		lgp.rowPrefab = row.gameObject;
		p.loadGamePanelPrefab = lgp.gameObject;
		row.gameObject.SetActive(true);
		lgp.gameObject.SetActive(true);
		p.gameObject.SetActive(true);
		return p;
	}

	static string Saves(string uid, GameSpace.CATEGORY cat, params string[] newestLast) {
		string dir = FileManager.GetSavesDir(uid, cat, true);
		foreach (string f in Directory.GetFiles(dir)) File.Delete(f);
		for (int i = 0; i < newestLast.Length; i++) {
			File.WriteAllBytes(dir + newestLast[i], new byte[] { 1 });
			// The folder is emptied first, and file i is dated i - 10 hours from now, so the last
			// name given is the newest.
			File.SetLastWriteTime(dir + newestLast[i], DateTime.Now.AddHours(i - 10));
		}
		return dir;
	}

	static SaveGameEntry[] Rows(LoadGamePanel lgp) => lgp.filePanel.GetComponentsInChildren<SaveGameEntry>();

	static string[] Names(LoadGamePanel lgp) => Rows(lgp).Select(e => e.nameText.text).ToArray();

	[Fact]
	public void StoryPanelShowsTheMissionLaunchesItAndLoadsItsSaves() {
		EngineHost.Reset();
		NoStats();
		GameSettings.universalUnlock = false;
		GameSettings.sortLoadSave = 0;
		// 2Story is set twice, and the shown 3:01 is 5430 ticks at 30 a second, or 181 seconds,
		// rather than the 3:20 of 6000.
		MissionCompletionStats.SetData("1Story", 9000);
		MissionCompletionStats.SetData("2Story", 6000);
		MissionCompletionStats.SetData("2Story", 5430);
		string dir = Saves("2Story", GameSpace.CATEGORY.STORY, "old.pf1", "new.pf1");
		StoryPanel p = Story("2Story");
		Assert.Equal(("3:01", true, true, false), (p.timeText.text, p.completeText.gameObject.activeSelf, p.loadLastSaveButton.activeSelf, p.lockCover.activeSelf));
		// The launch button's right edge moves to -152 to make room for the load button, and sits
		// at -4 when there is none.
		Assert.Equal(-152, ((RectTransform)p.launchButton.transform).offsetMax.x);

		// The first pass cancels, which hides the container and destroys the panel by the next
		// frame; the second pass picks the older row and loads it.
		for (int open = 0; open < 2; open++) {
			p.LoadSavedMissionClicked();
			Assert.True(p.loadGamePanelContainer.activeSelf);
			TestSetup.Frames(2);
			LoadGamePanel lgp = p.loadGamePanelContainer.GetComponentInChildren<LoadGamePanel>();
			SaveGameEntry[] rows = Rows(lgp);
			Assert.Equal(new[] { "new", "old" }, Names(lgp));
			Assert.True(rows[0].selected);
			if (open == 0) {
				lgp.CancelClicked();
				Assert.False(p.loadGamePanelContainer.activeSelf);
				TestSetup.Frames(1);
				Assert.True(lgp == null);
				continue;
			}
			rows[1].GetComponent<Button>().onClick.Invoke();
			Assert.True(rows[1].selected && !rows[0].selected);
			Assert.Empty(EngineHost.errors);
			GameSpace.editMode = true;
			// editMode is set to true first, to show that loading a save switches it off.
			lgp.LoadGameClicked();
			Assert.Equal((dir + "old.pf1", false, false, GameSpace.CATEGORY.STORY, -1, "GameSpace"),
				(GameSpace.fileToLoad, GameSpace.embeddedLoad, GameSpace.editMode, GameSpace.category, GameSpace.heapID, EngineHost.lastLoadedScene));
		}

		p.LaunchMission();
		Assert.Equal(("2Story", true, GameSpace.CATEGORY.STORY), (GameSpace.fileToLoad, GameSpace.embeddedLoad, GameSpace.category));

		// Never played and no save: "-", no mark, no load button.
		p = Story("3Story");
		Assert.Equal(("-", false, false), (p.timeText.text, p.completeText.gameObject.activeSelf, p.loadLastSaveButton.activeSelf));
		Assert.Equal(-4, ((RectTransform)p.launchButton.transform).offsetMax.x);
		Directory.Delete(dir, true);
		NoStats();
	}

	[Fact]
	public void SaveListIsNewestFirstOrByNameAsChosen() {
		EngineHost.Reset();
		GameSettings.sortLoadSave = 0;
		// d.txt is not a .pf1 save and is left out; sorted by time, the list runs newest first: c,
		// a, b.
		string dir = Saves("7", GameSpace.CATEGORY.HEAP, "b.pf1", "a.pf1", "c.pf1", "d.txt");
		LoadGamePanel lgp = UnityEngine.Object.Instantiate(Story("1Story").loadGamePanelPrefab).GetComponent<LoadGamePanel>();
		lgp.Init("heap-map", GameSpace.CATEGORY.HEAP, 7);
		TestSetup.Frames(2);
		Assert.Equal(new[] { "c", "a", "b" }, Names(lgp));
		lgp.NameSortClicked();
		TestSetup.Frames(1);
		Assert.Equal(new[] { "a", "b", "c" }, Names(lgp));
		GameSettings.Read();
		// A change of sort is written to the settings file at once.
		Assert.Equal(1, GameSettings.sortLoadSave);
		lgp.TimeSortClicked();
		TestSetup.Frames(1);
		Assert.Equal(new[] { "c", "a", "b" }, Names(lgp));
		// Heap saves go by the heap id, whatever the map.
		Assert.True(SaveGameManager.HasSavedMission("other-map", GameSpace.CATEGORY.HEAP, 7));
		Assert.False(SaveGameManager.HasSavedMission("heap-map", GameSpace.CATEGORY.HEAP, 8));
		Directory.Delete(dir, true);
		NoSettings();
	}

	[Fact]
	public void StoryLocksFollowTheRules() {
		EngineHost.Reset();
		NoStats();
		GameSettings.universalUnlock = false;
		Func<string, bool> locked = m => Story(m).lockCover.activeSelf;
		string[] names = { "1Story", "5Story", "6Story", "Codex", "Epilogue", "3Inception" };
		// With nothing played, only 1Story and 3Inception are open. Completing 4Story and 15Story
		// opens 5Story and the codex, and universalUnlock opens them all.
		Assert.Equal(new[] { false, true, true, true, true, false }, names.Select(locked));
		MissionCompletionStats.SetData("4Story", 100);
		MissionCompletionStats.SetData("15Story", 100);
		Assert.Equal(new[] { false, false, true, false, true, false }, names.Select(locked));
		GameSettings.universalUnlock = true;
		Assert.DoesNotContain(true, names.Select(locked));
		GameSettings.universalUnlock = false;

		// The codex opens its own scene from the story screen, and launches as an inception mission from the
		// inception screen, whose saves are its own.
		Story("Codex").LaunchMission();
		Assert.Equal("Codex", EngineHost.lastLoadedScene);
		string dir = Saves("Codex", GameSpace.CATEGORY.INCEPTION, "x.pf1");
		StoryPanel p = Story("Codex", "ModalInceptionPanel");
		// The saved file counts only on the inception screen; the story-screen codex shows no load
		// button.
		Assert.Equal((true, false), (p.loadLastSaveButton.activeSelf, Story("Codex").loadLastSaveButton.activeSelf));
		p.LaunchMission();
		Assert.Equal(("Codex", GameSpace.CATEGORY.INCEPTION, "GameSpace"), (GameSpace.fileToLoad, GameSpace.category, EngineHost.lastLoadedScene));
		Directory.Delete(dir, true);
		NoStats();
	}

	static CodexConvPanel Codex(GameObject audioPrefab) {
		CodexConvPanel c = Make<CodexConvPanel>("Codex");
		c.audioControllerRef = audioPrefab;
		c.panels = new[] { UI("P0", c.gameObject), UI("P1", c.gameObject), UI("P2", c.gameObject) };
		c.gameObject.SetActive(true);
		return c;
	}

	static void AssertCodexShows(CodexConvPanel c, int panel) {
		Assert.Equal(new[] { panel }, Enumerable.Range(0, 3).Where(i => c.panels[i].activeSelf));
		// Prev shows on every panel but the first, Next on every panel but the last, and Engage
		// only on the last.
		Assert.Equal((panel > 0, panel < 2, panel == 2), (c.prevButton.activeSelf, c.nextButton.activeSelf, c.engageButton.activeSelf));
	}

	[Fact]
	public void CodexShowsItsTextAndRecordsItselfDone() {
		EngineHost.Reset();
		NoStats();
		GameObject audio = UI("AudioController", UI("Prefabs", null, false));
		audio.AddComponent<AudioController>();
		GameSettings.muteMusic = AudioController.musicPlaying = false;
		CodexConvPanel c = Codex(audio);
		Assert.NotNull(GameObject.Find("AudioController"));
		Assert.True(AudioController.musicPlaying);
		Assert.Equal(new[] { "Codex" }, AudioController.musicPlaylist);
		Assert.True(c.codex.text.Length > 100);
		Assert.Equal(((TextAsset)Resources.Load("Codex")).text, c.codex.text);
		AssertCodexShows(c, 0);
		// Prev on the first panel and Next past the last leave the panel unchanged.
		c.OnPrevClicked(); AssertCodexShows(c, 0);
		c.OnNextClicked(); c.OnNextClicked(); c.OnNextClicked(); AssertCodexShows(c, 2);
		c.OnPrevClicked(); AssertCodexShows(c, 1);

		MissionCompletionStats.SetData("1Story", 100);
		MainMenu.categoryScreenToShow = GameSpace.CATEGORY.HEAP;
		c.OnEngageClicked();
		// Engaging records the codex and ACH_17 and returns to the story list through the loading
		// scene. The story count is 1, from 1Story alone.
		Assert.Equal((GameSpace.CATEGORY.STORY, "MainMenuLoadingScreen", 1), (MainMenu.categoryScreenToShow, EngineHost.lastLoadedScene, GameSpace.storyMissionsComplete));
		Assert.Contains("ACH_17", File.ReadAllLines(Data + "Achievements.txt"));
		Assert.Contains("Codex\t1\t1", File.ReadAllLines(Data + "MissionStats.txt"));
		// On the next start both are read back: the codex counts as done, and saving keeps ACH_17.
		Restart();
		Assert.True(MissionCompletionStats.IsMissionComplete("Codex") && MissionCompletionStats.IsMissionComplete("1Story"));
		Achievements.instance.UnlockAchievement(Achievements.Achievement.ACH_2, false);
		SaveGameManager.SaveAchievementsAndStats();
		Assert.Equal(new[] { "ACH_17", "ACH_2" }, File.ReadAllLines(Data + "Achievements.txt").OrderBy(s => s));

		// A second codex finds the controller there; muted music stays off.
		GameSettings.muteMusic = true;
		AudioController.musicPlaying = false;
		Codex(audio);
		// The controller from the first codex is found again, so no second one is made.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioController>());
		Assert.False(AudioController.musicPlaying);
		GameSettings.muteMusic = false;
		Assert.Empty(EngineHost.errors);
		NoStats();
	}

	[Fact]
	public void ChooserStopsAtTheEndsAndAlwaysFires() {
		EngineHost.Reset();
		Chooser c = Make<Chooser>("Chooser");
		c.choices.AddRange(new[] { "a", "b", "c" });
		int clicks = 0;
		c.onClick.AddListener(() => clicks++);
		c.gameObject.SetActive(true);
		TestSetup.Frames(1);
		c.leftButton.onClick.Invoke();
		Assert.Equal("a", c.text.text);
		// Left at a and the third right press at c change nothing, but each still fires onClick,
		// so four presses give four clicks.
		for (int i = 0; i < 3; i++) c.rightButton.onClick.Invoke();
		Assert.Equal(("c", "c", 4), (c.GetSelectedChoice(), c.text.text, clicks));
		c.SetSelectedChoice("b");
		// An unknown choice is ignored, leaving b at index 1.
		c.SetSelectedChoice("none");
		Assert.Equal((1, "b"), (c.selectedChoice, c.text.text));
	}

	[Fact]
	public void SmallPartsFollowTheirInputs() {
		EngineHost.Reset();
		ButtonSelected b = Make<ButtonSelected>("Button");
		b.frame.SetActive(false);
		// initiallySelected shows the frame on enable, and setting selected afterwards hides it.
		b.initiallySelected = true;
		b.gameObject.SetActive(true);
		Assert.True(b.frame.activeSelf);
		b.selected = false;
		Assert.False(b.frame.activeSelf);

		Text text = UI("Label").AddComponent<Text>();
		SetTextValue s = text.gameObject.AddComponent<SetTextValue>();
		s.SetText(3);
		Assert.Equal("3", text.text);
		s.SetText(0.5f);
		Assert.Equal(0.5f.ToString(), text.text);
		s.SetTextPercent(0.256f);
		// As a percent, 0.256 rounds 25.6 up to 26%.
		Assert.Equal("26%", text.text);

		// On a 1921-wide screen the object centres at x 960, a whole pixel, and keeps its z of 5.
		// At 1920x1080 the camera ends at a field of view of 15.
		Screen.SetResolution(1921, 1080, false);
		GameObject go = new GameObject("Centered");
		go.transform.position = new Vector3(1, 2, 5);
		go.AddComponent<CenterGameObject>();
		CameraConstantFOV fov = go.AddComponent<CameraConstantFOV>();
		fov.cam = go.AddComponent<Camera>();
		TestSetup.Frames(1);
		Assert.Equal(new Vector3(960, 540, 5), go.transform.position);
		Screen.SetResolution(1920, 1080, false);
		TestSetup.Frames(1);
		Assert.Equal(15f, fov.cam.fieldOfView, 4);

		// The movie plays two frames, then holds its frame until played.
		GameObject m = UI("Movie", null, false);
		MovieTexture movie = new MovieTexture();
		m.AddComponent<RawImage>().texture = movie;
		MouseOverMoviePlayer player = m.AddComponent<MouseOverMoviePlayer>();
		m.SetActive(true);
		TestSetup.Frames(1);
		Assert.True(movie.isPlaying && movie.loop);
		TestSetup.Frames(3);
		Assert.False(movie.isPlaying);
		player.PlayMovie();
		TestSetup.Frames(1);
		Assert.True(movie.isPlaying);
		// PauseMovie takes effect at once, without waiting a frame.
		player.PauseMovie();
		Assert.False(movie.isPlaying);
	}

	[Fact]
	public void CirclesBuildTheirRingAndLine() {
		EngineHost.Reset();
		Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
		cam.tag = "MainCamera";
		cam.orthographicSize = 384;
		Circle c = new GameObject("Circle", typeof(Circle)).GetComponent<Circle>();
		c.pointCount = 8;
		c.size = 10;
		c.lineThickness = 2;
		TestSetup.Frames(1);
		Mesh m = c.GetComponent<MeshFilter>().sharedMesh;
		// Eight points give 16 vertices, an outer one at radius 10 and an inner one at 10 - 2 for
		// each point. The last six indices close the ring by joining vertices 14 and 15 to 0 and
		// 1.
		Assert.Equal(16, m.vertices.Length);
		Assert.Equal((new Vector3(10, 0, 0), new Vector3(8, 0, 0)), (m.vertices[0], m.vertices[1]));
		Assert.Equal(new[] { 14, 15, 0, 15, 1, 0 }, m.triangles.Skip(42));
		// With constant thickness the line is 2 * 384/192 = 4 thick.
		c.constantThickness = true;
		TestSetup.Frames(1);
		// The inner vertex moves in to 10 - 4 = 6.
		Assert.Equal(new Vector3(6, 0, 0), m.vertices[1]);

		CircleOld old = new GameObject("CircleOld", typeof(CircleOld)).GetComponent<CircleOld>();
		old.pointCount = 4;
		old.size = 10;
		old.lineWidth = 2;
		old.c2 = Color.red;
		TestSetup.Frames(1);
		LineRenderer lr = old.GetComponent<LineRenderer>();
		// CircleOld draws in local space with pointCount + 1 positions, the last one back on the
		// first to close the loop. Point 1 of 4 is a quarter turn round, at (0, 10, 0).
		Assert.Equal((false, 5, 2f, Color.red), (lr.useWorldSpace, lr.positionCount, lr.startWidth, lr.endColor));
		Assert.True((lr.GetPosition(1) - new Vector3(0, 10, 0)).magnitude < 1e-4);
		Assert.True((lr.GetPosition(4) - lr.GetPosition(0)).magnitude < 1e-4);
	}
}
