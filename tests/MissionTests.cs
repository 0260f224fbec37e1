/*
 * Plays whole missions through the game scene. A run resets EngineHost, registers GameScene,
 * starts an embedded story mission, a ProceduralMap or a save file through LoadingScreen, and
 * waits in AwaitLoad for a new GameSpace instance that has finished loading. The in-game save/load
 * page is reached through OpenMenu, and its buttons are pressed by calling their handlers, with
 * frames run wherever the page rebuilds its list. Saves sit in FileManager's saves directory for
 * the mission and category, which Play deletes first so names start at save-1. RunExample calls
 * the assembly's Program.Main by reflection and captures what it prints.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Missions: the game scene, the example that starts it, in-game save and load, edit mode, restart and leave.</summary>
public class MissionTests {
	/// <summary>Waits for the scene LoadingScreen asked for to replace old and finish loading.</summary>
	static GameSpace AwaitLoad(GameSpace old) {
		// At most five frames are run, waiting while there is no instance, the old one is still
		// current, or the new one hasn't loaded.
		for (int i = 0; i < 5 && (GameSpace.instance == null || GameSpace.instance == old || !GameSpace.instance.loaded); i++) TestSetup.Frames(1);
		// A load that takes longer than those five frames fails here.
		Assert.True(GameSpace.instance != old && GameSpace.instance.loaded);
		return GameSpace.instance;
	}

	/// <summary>Starts an embedded mission as the missions menu does, with no saves of it yet.</summary>
	static GameSpace Play(string mission, bool edit = false) {
		EngineHost.Reset();
		GameScene.Register();
		string saves = FileManager.GetSavesDir(mission, GameSpace.CATEGORY.STORY);
		// Deleting the whole saves folder means no old rows are listed and the suggested name
		// starts at save-1.
		if (Directory.Exists(saves)) Directory.Delete(saves, true);
		LoadingScreen.LoadGame(mission, true, edit, GameSpace.CATEGORY.STORY, -1);
		return AwaitLoad(null);
	}

	static ProceduralMap Map(int seed) {
		ProceduralMap map = new ProceduralMap(null);
		// One seed drives land, player and enemy placement alike.
		map.settings.mapLandSeed = map.settings.mapPlayerSeed = map.settings.mapEnemySeed = seed;
		map.Refresh();
		return map;
	}

	/// <summary>Opens the in-game menu and returns its save/load page once the list is filled.</summary>
	static SaveLoadMenuManager OpenMenu(GameSpace gs) {
		gs.gameControls.ShowMenu();
		// Three frames give the menu time to open and fill its save list.
		TestSetup.Frames(3);
		MenuManager menu = gs.gameControls.menuManager;
		// In edit mode the editModePanel holds the page instead of saveLoadPanel; both carry a
		// SaveLoadMenuManager.
		return (GameSpace.editMode ? menu.editModePanel : menu.saveLoadPanel).GetComponent<SaveLoadMenuManager>();
	}

	static InputField NameField(SaveLoadMenuManager page) => page.saveGameInputField.GetComponent<InputField>();

	/// <summary>
	/// Labels come back in the list's child order, which is the order on screen.
	/// </summary>
	static string[] Rows(Transform list) => list.GetComponentsInChildren<SaveGameEntry>().Select(e => e.nameText.text).ToArray();

	/// <summary>
	/// Every pool slot not waiting on quadStack counts as a live particle.
	/// </summary>
	static int LiveParticles(GameSpace gs) => gs.particles.MAX_PARTICLES - gs.particles.quadStack.Count;

	static string RunExample(params string[] args) {
		EngineHost.Reset();
		// Main is a non-public static method found on the type Program, in the assembly that holds
		// GameScene.
		MethodInfo main = typeof(GameScene).Assembly.GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
		TextWriter stdout = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			Assert.Equal(0, (int)main.Invoke(null, new object[] { args }));
		} finally {
			// Console output is restored even if Main throws or returns something other than 0.
			Console.SetOut(stdout);
		}
		return output.ToString();
	}

	[Fact]
	public void TheExamplePlaysTheEmbeddedMissionAMapAndItsOwnSave() {
		string save = Path.Combine(Directory.CreateTempSubdirectory().FullName, "run.pf1");
		// The first run plays the embedded mission for 150 ticks and writes a save; 150 ticks
		// shows as 0:05, at 30 ticks a second.
		string story = RunExample("1Story", "--ticks", "150", "--save", save);
		Assert.Contains("Mission 1Story (1Story), 128x96 cells, 3 designs to build", story);
		Assert.Contains("Building a Skiff (Ship0)", story);
		Assert.Matches(@"\[0:05 tick 150\] 5 Emitter, 3 CommandModule.*; [1-9]\d* particles", story);
		// Loading that save and running 150 more ticks reports both tick 150 and tick 300 (0:10),
		// and prints no Building line.
		string again = RunExample(save, "--ticks", "150");
		Assert.Contains("[0:05 tick 150]", again);
		Assert.Contains("[0:10 tick 300]", again);
		Assert.DoesNotContain("Building", again);
		// --seed builds a procedural map named after the seed.
		Assert.Contains("Mission Map 5 (", RunExample("--seed", "5", "--ticks", "30"));
	}

	[Fact]
	public void AMapPlaysWithItsEmittersAtThirtyTicksASecond() {
		EngineHost.Reset();
		GameScene.Register();
		ProceduralMap map = Map(7);
		LoadingScreen.LoadGame(map, false, GameSpace.CATEGORY.SIMULACRUM, -1);
		GameSpace gs = AwaitLoad(null);
		Assert.Equal(map.GUID, gs.missionGUID);
		// Stunner spawners also become GravityWell emitters in the scene, so they add to the
		// count.
		Assert.Equal(map.emitters.Count + map.stunnerSpawners.Count, gs.emitters.Count);
		foreach (ProceduralMap.MapEmitter em in map.emitters) {
			Assert.Contains(gs.emitters, w => w.gameSpaceX == em.cellX && w.gameSpaceY == em.cellY && w.enemy == em.enemy
				&& w.productionInterval == em.productionInterval && w.MAX_PARTICLE_COUNT == em.maxParticles);
		}
		GravityWell well = gs.emitters[0];
		int ticks = gs.tickCount;
		// One second of frame time is 30 ticks, and the emitter is updated once on every tick
		// since the mission loaded.
		EngineHost.Frame(1f);
		Assert.Equal(ticks + 30, gs.tickCount);
		Assert.Equal(gs.tickCount, well.updateCount);
		gs.paused = true;
		TestSetup.Frames(3);
		Assert.Equal(ticks + 30, gs.tickCount);
		// While paused, step advances exactly one tick and then clears itself.
		gs.step = true;
		TestSetup.Frames(2);
		Assert.Equal(ticks + 31, gs.tickCount);
		Assert.False(gs.step);
		gs.paused = false;
		// A speed multiple of 2 gives 60 ticks in one second: 31 + 60 = 91.
		gs.SPEED_MULTIPLE = 2;
		EngineHost.Frame(1f);
		Assert.Equal(ticks + 91, gs.tickCount);
		Assert.True(LiveParticles(gs) > 0);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void SaveAndLoadThroughTheMenuBringBackEveryUnitKind() {
		GameSpace gs = Play("1Story");
		// Pressing every build button starts ships so the save holds build progress.
		foreach (BuildShipButton b in gs.buildPanel.buildShipButtons) b.OnPointerDown(new PointerEventData());
		TestSetup.Frames(100);
		// The conversation, pickup design, emitter field and stunner wave delay set here are all
		// values the reload must bring back.
		gs.conversationsManager.GetConversations()["Intro"] = new Conversation();
		ShipPickup pickup = gs.gameControls.CreateShipPickup(40, 40);
		pickup.conversationAtPickup = "Intro";
		pickup.bsc.shipType = "Ship3";
		gs.emitters[0].hasField = true;
		gs.emitters[4].stunnerWaveInitialDelay = 110;
		TestSetup.Frames(12);
		Stunner stunner = gs.units.OfType<Stunner>().Single();

		SaveLoadMenuManager page = OpenMenu(gs);
		InputField name = NameField(page);
		// With no saves yet the suggested name is save-1, and after saving it moves on to save-2.
		Assert.Equal("save-1", name.text);
		page.SaveGameEntryClicked();
		TestSetup.Frames(1);
		string file = FileManager.GetSavesDir("1Story", GameSpace.CATEGORY.STORY) + "save-1.pf1";
		Assert.True(File.Exists(file));
		Assert.Equal("save-2", name.text);
		Assert.Equal(new[] { "save-1" }, Rows(page.saveGameFilePanel.transform));

		// Overwriting asks first; the confirmed save holds the state at that moment.
		name.text = "save-1";
		// Saving under an existing name only opens the confirm panel; nothing is written until
		// ConfirmSaveClicked.
		page.SaveGameEntryClicked();
		Assert.True(page.confirmSavePanel.activeSelf);
		TestSetup.Frames(5);
		// The state is captured five frames after the first click; matching it against the file
		// shows the save is taken when the overwrite is confirmed.
		byte[] saved = gs.GetMissionData(true);
		int tick = gs.tickCount;
		int[] particleUIDs = gs.particles.particles.Where(p => p != null).Select(p => p.UID).ToArray();
		// The field is cloned so the comparison uses the values at this moment.
		Vector3[] field = (Vector3[])Fields.instance.invisibleForceVectorField.Clone();
		int stunnerTarget = stunner.target.UID;
		page.ConfirmSaveClicked();
		Assert.False(page.confirmSavePanel.activeSelf);
		Assert.Equal(saved, SaveGameManager.ReadData(file));

		// The player picks the row, presses Load and confirms.
		TestSetup.Frames(1);
		// Clicking a row copies its name into the name field.
		page.saveGameFilePanel.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
		Assert.Equal("save-1", name.text);
		page.LoadGameEntryClicked();
		Assert.True(page.confirmLoadPanel.activeSelf);
		// Load also asks first; the scene stays the same until the load is confirmed.
		Assert.Same(gs, GameSpace.instance);
		page.ConfirmLoadClicked();
		GameSpace loaded = AwaitLoad(gs);

		// Every value written comes back: each unit with its UID, settings and timers, the ships'
		// plans and build progress, the pickup's design, the particles with their UIDs, the tick.
		Assert.Equal(saved, loaded.GetMissionData(true));
		Assert.Equal(tick, loaded.tickCount);
		Assert.Equal(particleUIDs, loaded.particles.particles.Where(p => p != null).Select(p => p.UID).ToArray());
		Assert.Equal(field, Fields.instance.invisibleForceVectorField);
		Assert.Same(UnitManager.GetUnitByUID(stunnerTarget), loaded.units.OfType<Stunner>().Single().target);
		ShipPickup pickup2 = loaded.units.OfType<ShipPickup>().Single();
		Assert.Equal("Intro", pickup2.conversationAtPickup);
		Assert.Equal("Ship3", pickup2.bsc.shipType);
		Assert.True(loaded.conversationsManager.GetConversations().ContainsKey("Intro"));
		foreach (BuildShipButton b in loaded.buildPanel.buildShipButtons) {
			Assert.Same(b, b.commandModule.buildShipButton);
		}
		Assert.Equal(3, loaded.commandModules.Count);
		Assert.Equal(1, loaded.headquartersShipBuiltCount);
		// nextUID stays above every loaded UID, so new units get UIDs no loaded unit has.
		Assert.True(loaded.nextUID > loaded.units.Max(u => u.UID));
		// Build state survives: one command module is still building and another still has hulls
		// queued.
		Assert.True(loaded.commandModules.Any(cm => cm.isBuilding) && loaded.commandModules.Any(cm => !cm.isBuilding && cm.hullToBuildCount > 0));

		// On the first tick the loaded particles find their emitter by UID.
		TestSetup.Frames(1);
		// Loaded particles find their emitter by UID only on the first tick, so the owner check
		// comes after a frame.
		Assert.All(loaded.particles.particles.Where(p => p != null), p => Assert.Contains(p.owner, loaded.emitters));
		TestSetup.Frames(29);
		// One tick per frame: the first frame plus 29 more make 30.
		Assert.Equal(tick + 30, loaded.tickCount);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void TheNextSaveNameDeleteAndSortOrder() {
		GameSpace gs = Play("1Story");
		string dir = FileManager.GetSavesDir("1Story", GameSpace.CATEGORY.STORY, true);
		Directory.CreateDirectory(dir);
		string[] names = { "save-2", "Save-10", "save-x", "alpha" };
		for (int i = 0; i < names.Length; i++) {
			SaveGameManager.SaveMission(dir + names[i] + ".pf1", true);
			File.SetLastWriteTime(dir + names[i] + ".pf1", DateTime.Now.AddMinutes(i));
		}
		File.WriteAllText(dir + "notes.txt", "");
		SaveLoadMenuManager page = OpenMenu(gs);
		InputField name = NameField(page);
		Assert.Equal("save-11", name.text);

		page.NameSortClicked();
		TestSetup.Frames(1);
		// Name order ignores case.
		Assert.Equal(new[] { "alpha", "Save-10", "save-2", "save-x" }, Rows(page.saveGameFilePanel.transform));
		GameSettings.sortLoadSave = 0;
		GameSettings.Read();
		// The chosen sort is kept in settings: it is set to 0 in memory, and reading the settings
		// brings back the 1 the name sort stored.
		Assert.Equal(1, GameSettings.sortLoadSave);
		page.TimeSortClicked();
		TestSetup.Frames(1);
		// Time order lists the newest first.
		Assert.Equal(new[] { "alpha", "save-x", "Save-10", "save-2" }, Rows(page.saveGameFilePanel.transform));
		GameSettings.Read();
		Assert.Equal(0, GameSettings.sortLoadSave);

		// Delete trims the name, and after Save-10 is gone the highest number left is 2, so save-3
		// is suggested.
		name.text = " Save-10 ";
		page.confirmDeletePanel.SetActive(true);
		page.ConfirmDeleteClicked();
		Assert.False(File.Exists(dir + "Save-10.pf1"));
		Assert.False(page.confirmDeletePanel.activeSelf);
		Assert.Equal("save-3", name.text);
		name.text = "save-2";
		// The delete still runs with the confirm panel hidden; once no numbered save is left, the
		// suggestion returns to save-1.
		page.ConfirmDeleteClicked();
		TestSetup.Frames(1);
		Assert.Equal("save-1", name.text);
		Assert.Equal(new[] { "alpha", "save-x" }, Rows(page.saveGameFilePanel.transform));
	}

	[Fact]
	public void EditModeShowsTheEditorAndSavesAFreshMission() {
		GameSpace gs = Play("1Story", edit: true);
		gs.buildPanel.AddBuildButton().shipType = "Ship3";
		TestSetup.Frames(60);
		GravityWell well = gs.emitters[1];
		// Emitters keep running in the editor.
		Assert.True(well.updateCount > 0 && well.particleCreationCount > 0);
		SaveLoadMenuManager page = OpenMenu(gs);
		Assert.True(gs.gameControls.menuManager.editModePanel.activeSelf);
		Assert.False(gs.gameControls.menuManager.saveLoadPanel.activeSelf);
		BuildShipButton[] buttons = gs.buildPanel.buildShipButtons.ToArray();
		// Only the first build button is kept from deletion; the one added above shows its delete
		// button.
		Assert.False(buttons[0].deleteButton.gameObject.activeSelf);
		Assert.True(buttons.Skip(1).All(b => b.deleteButton.gameObject.activeSelf));

		Text brush = new GameObject("BrushSize", typeof(RectTransform)).AddComponent<Text>();
		SetTextValue setText = brush.gameObject.AddComponent<SetTextValue>();
		setText.SetTextForBrushSize(4.7f);
		// The brush label shows one more than GetAdjustedFieldSize of the value, as the second
		// check spells out with 1000.
		Assert.Equal("5", brush.text);
		setText.SetTextForBrushSize(1000f);
		Assert.Equal((gs.gameControls.GetAdjustedFieldSize(1000) + 1).ToString(), brush.text);

		// The editor's save is a mission to play from the start: no tick count, particles or timers run.
		page.SaveGameEntryClicked();
		string file = FileManager.GetSavesDir("1Story", GameSpace.CATEGORY.STORY) + "save-1.pf1";
		LoadingScreen.LoadGame(file, false, false, GameSpace.CATEGORY.STORY, -1);
		GameSpace played = AwaitLoad(gs);
		// A save made in the editor starts fresh: tick 0, no particles, emitter counters at 0, but
		// its production interval and the added fourth build button are kept.
		Assert.Equal(0, played.tickCount);
		Assert.Equal(0, LiveParticles(played));
		GravityWell well2 = played.emitters[1];
		Assert.Equal(0, well2.updateCount);
		Assert.Equal(0, well2.particleCreationCount);
		Assert.Equal(well.productionInterval, well2.productionInterval);
		Assert.Equal(4, played.buildPanel.buildShipButtons.Count);

		// Loaded from the menu in edit mode and confirmed, the save opens in the editor.
		page = OpenMenu(played);
		NameField(page).text = "save-1";
		// Passing true loads the save into the editor rather than play.
		page.LoadGameEntryClicked(true);
		page.ConfirmLoadClicked();
		AwaitLoad(played);
		Assert.True(GameSpace.editMode);
	}

	[Fact]
	public void RestartPlaysTheMissionAgainAndLeaveGoesToTheMainMenu() {
		EngineHost.Reset();
		GameScene.Register();
		LoadingScreen.LoadGame(Map(3), false, GameSpace.CATEGORY.SIMULACRUM, -1);
		GameSpace gs = AwaitLoad(null);
		int[] cells = gs.emitters.Select(w => w.gameSpaceX * 1000 + w.gameSpaceY).ToArray();
		// Destroying an emitter and running frames changes the state that restart must throw away.
		gs.emitters[0].DestroyUnit();
		TestSetup.Frames(30);
		OpenMenu(gs).RestartMission();
		gs = AwaitLoad(gs);
		// Restarting a map rebuilds the same emitters at the same cells, starting from tick 0.
		Assert.Equal(cells, gs.emitters.Select(w => w.gameSpaceX * 1000 + w.gameSpaceY).ToArray());
		Assert.Equal(0, gs.tickCount);

		string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "m.pf1");
		TestSetup.Frames(20);
		SaveGameManager.SaveMission(file, true);
		LoadingScreen.LoadGame(file, false, false, GameSpace.CATEGORY.STORY, -1);
		gs = AwaitLoad(gs);
		TestSetup.Frames(40);
		SaveLoadMenuManager page = OpenMenu(gs);
		page.RestartMission();
		gs = AwaitLoad(gs);
		// A game loaded from a file restarts at that file's tick, 20 here, and keeps the file as
		// fileToLoad.
		Assert.Equal(20, gs.tickCount);
		Assert.Equal(file, GameSpace.fileToLoad);

		OpenMenu(gs).LeaveMission();
		TestSetup.Frames(1);
		Assert.Equal("MainMenuLoadingScreen", EngineHost.lastLoadedScene);
		// Leaving returns to the main menu showing the category the game was loaded with, and no
		// GameSpace or emitter is left.
		Assert.Equal(GameSpace.CATEGORY.STORY, MainMenu.categoryScreenToShow);
		Assert.Null(GameSpace.instance);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<GravityWell>());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void LoadGamePanelListsTheSavesAndLoadsTheSelectedOne() {
		GameSpace gs = Play("1Story");
		string dir = FileManager.GetSavesDir("1Story", GameSpace.CATEGORY.STORY, true);
		TestSetup.Frames(10);
		// Two saves are made ten frames apart, with early given a write time a minute older.
		SaveGameManager.SaveMission(dir + "early.pf1", true);
		File.SetLastWriteTime(dir + "early.pf1", DateTime.Now.AddMinutes(-1));
		TestSetup.Frames(10);
		SaveGameManager.SaveMission(dir + "late.pf1", true);
		// The game is left so the panel is used from the main menu, as a player would.
		gs.LeaveGame();
		TestSetup.Frames(1);

		// The mission's load panel in the main menu, with rows that select themselves when clicked.
		GameObject prefabs = new GameObject("Prefabs");
		// The prefab parent is inactive, so the row template stays hidden and only its copies
		// show.
		prefabs.SetActive(false);
		GameObject row = new GameObject("Row", typeof(RectTransform));
		row.transform.SetParent(prefabs.transform);
		SaveGameEntry entry = row.AddComponent<SaveGameEntry>();
		entry.nameText = new GameObject("Name", typeof(RectTransform)).AddComponent<Text>();
		entry.nameText.transform.SetParent(row.transform);
		entry.selectedHighlight = new GameObject("Highlight", typeof(RectTransform));
		entry.selectedHighlight.transform.SetParent(row.transform);
		// Each row's button is wired to its entry so a click selects that row.
		row.AddComponent<Button>().onClick.AddListener(entry.OnClick);
		GameObject go = new GameObject("LoadGamePanel", typeof(RectTransform));
		go.SetActive(false);
		LoadGamePanel panel = go.AddComponent<LoadGamePanel>();
		panel.rowPrefab = row;
		panel.filePanel = new GameObject("Files", typeof(RectTransform));
		panel.filePanel.transform.SetParent(go.transform);
		// Init runs while the panel is inactive; activating it and three frames then show the
		// rows.
		panel.Init("1Story", GameSpace.CATEGORY.STORY, -1);
		go.SetActive(true);
		TestSetup.Frames(3);
		SaveGameEntry[] rows = panel.filePanel.GetComponentsInChildren<SaveGameEntry>();
		Assert.Equal(new[] { "late", "early" }, rows.Select(r => r.nameText.text));
		// Rows are listed newest first, and the first row is selected from the start.
		Assert.True(rows[0].selected && rows[0].selectedHighlight.activeSelf && !rows[1].selected);
		rows[1].GetComponent<Button>().onClick.Invoke();
		Assert.True(rows[1].selected && !rows[0].selected);
		panel.LoadGameClicked();
		// The early save, made after 10 frames, loads at tick 10.
		Assert.Equal(10, AwaitLoad(null).tickCount);
	}

	[Fact]
	public void EveryStoryMissionOfTheChainLoadsAndPlays() {
		// Each story mission must have a Ship8 build button and an enemy goal unit, and must not
		// be complete after 30 frames.
		for (int n = 1; n <= GameSpace.STORY_MISSION_COUNT; n++) {
			GameSpace gs = Play(n + "Story");
			Assert.Equal(n + "Story", gs.missionName);
			Assert.Contains(gs.buildPanel.buildShipButtons, b => b.shipType == "Ship8");
			Assert.Contains(gs.units, u => u.isGoal && u.enemy);
			TestSetup.Frames(30);
			Assert.False(gs.missionStats.complete);
			Assert.Empty(EngineHost.errors);
		}
	}
}
