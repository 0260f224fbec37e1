using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using NBT.Tags;

/// <summary>
/// The heart of the game scene. It plays the mission LoadingScreen left in the statics below, holds
/// the scene's parts and runs the game: 30 ticks to a game second, each calling GameUpdate on every
/// unit, then on the particles and the bonds.
/// </summary>
public class GameSpace : MonoBehaviour {
	public enum CATEGORY {STORY, INCEPTION, SIMULACRUM, HEAP};

	public static GameSpace instance;

	// The arguments of the current LoadingScreen.LoadGame, kept so Restart can play the mission
	// again. fileToLoad is null for a mission-maker map, proceduralMap null otherwise.
	public static string fileToLoad;
	public static bool embeddedLoad;
	public static bool editMode;
	public static int heapID = -1;
	public static ProceduralMap proceduralMap;
	public static CATEGORY category;

	/// <summary>World units per grid cell; cell (x,y) starts at (x*GRID_SIZE, y*GRID_SIZE).</summary>
	public static float GRID_SIZE = 4f;
	public static int GRID_WIDTH = 128;
	public static int GRID_HEIGHT = 128;
	public const int TICKS_PER_SECOND = 30;
	const float TICK_TIME = 1f / TICKS_PER_SECOND;

	// The scene's parts, wired by the scene.
	public Particles particles;
	public Characters characters;
	public GameControls gameControls;
	public OpeningPanel openingPanel;
	public BuildPanel buildPanel;
	public ConversationsManager conversationsManager;
	public InputManager inputManager;
	public MissionStats missionStats;
	public RectTransform flatCanvas;
	public Camera uiPerspectiveCamera;
	public Camera flatCanvasCamera;
	public RectTransform inGameCanvas;
	public UnityEngine.UI.Text inGameTextPrefab;
	public GameObject giantExplosionPrefab;
	/// <summary>The explosions played where a ship's hull section or module is destroyed in play.</summary>
	public EffectPool effectPool;

	// Defaults the units read.
	public float DEFAULT_MAX_DELTA = 0.75f;
	/// <summary>Emitters spawn only while the free-particle pool holds more than this.</summary>
	public int particleCountReserve = 100;
	public float particle0Health = 1f;
	public float particle1Health = 2f;
	public float particle2Health = 3f;
	/// <summary>The mission is lost once every headquarters ship built has been destroyed.</summary>
	public bool failOnHQLoss;

	/// <summary>Where the player's ships are built: the free cell nearest to this one.</summary>
	public int buildCellX;
	public int buildCellY;

	// Play state. While paused, setting step runs a single tick; step holds for the rest of that
	// frame (effects advance one frame too) and is cleared in LateUpdate.
	public bool paused;
	public bool step;
	/// <summary>Game speed: ticks and effect animations run this many times faster.</summary>
	public float SPEED_MULTIPLE = 1f;

	public List<UnitManager> units = new List<UnitManager>();
	public int nextUID = 1;
	public int tickCount;
	public List<GravityWell> emitters = new List<GravityWell>();
	public List<CommandModule> commandModules = new List<CommandModule>();
	public List<CommandModule> headquartersShips = new List<CommandModule>();
	public int headquartersShipBuiltCount;
	/// <summary>Command modules by cell, index x + y*GRID_WIDTH.</summary>
	public List<CommandModule>[] commandModuleGrid;

	/// <summary>
	/// Names the mission's saves: the map's GUID, or the embedded mission's name (which is also its
	/// name for the completion stats). Heap missions are saved by heapID instead.
	/// </summary>
	public string missionGUID;
	public string missionName;
	/// <summary>False until the whole mission is read; no tick runs before.</summary>
	public bool loaded;

	float tickTimer;
	bool goalsSeen;

	void Awake() {
		instance = this;
		if (GetComponent<Particles>() == null) gameObject.AddComponent<Particles>();
		if (GetComponent<Bonds>() == null) gameObject.AddComponent<Bonds>();
		if (GetComponent<Fields>() == null) gameObject.AddComponent<Fields>();
		if (GetComponent<GameEventManager>() == null) gameObject.AddComponent<GameEventManager>();
		particles = GetComponent<Particles>();
		SetGridSize(GRID_WIDTH, GRID_HEIGHT);
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>Plays what LoadingScreen asked for: a map, or a mission file (embedded or saved).</summary>
	void Start() {
		TagList buildList = null;
		if (proceduralMap != null) {
			LoadMap(proceduralMap);
		} else if (fileToLoad != null) {
			byte[] data = embeddedLoad ? SaveGameManager.ReadDataEmbedded(fileToLoad) : SaveGameManager.ReadData(fileToLoad);
			buildList = LoadMission(data);
			if (embeddedLoad) {
				missionGUID = fileToLoad;
				missionName = fileToLoad;
			}
		}
		StartCoroutine(ReadBuildList(buildList));
	}

	/// <summary>
	/// The build buttons are read once their Start has run (a frame later), as BuildShipButton.ReadData
	/// expects: it replaces the character Start gave with the saved one.
	/// </summary>
	IEnumerator ReadBuildList(TagList buildList) {
		List<BuildShipButton> buttons = new List<BuildShipButton>();
		if (buildList != null) {
			foreach (Tag t in buildList) {
				buttons.Add(buildPanel.AddBuildButton());
			}
		}
		yield return null;
		int i = 0;
		if (buildList != null) {
			foreach (Tag t in buildList) {
				buttons[i++].ReadData(t);
			}
		}
		loaded = true;
	}

	void Update() {
		// A scene that is being replaced (its objects go at the end of the frame) no longer ticks.
		if (!loaded || instance != this) {
			return;
		}
		if (paused) {
			if (step) {
				Tick();
			}
			return;
		}
		tickTimer += Time.deltaTime * SPEED_MULTIPLE;
		// The small margin keeps float rounding from dropping a tick at one tick a frame.
		while (tickTimer >= TICK_TIME - 0.0001f) {
			tickTimer -= TICK_TIME;
			Tick();
		}
	}

	void LateUpdate() {
		step = false;
	}

	/// <summary>One game tick.</summary>
	public void Tick() {
		tickCount++;
		foreach (UnitManager u in units.ToArray()) {
			if (!u.dead) {
				u.GameUpdate();
			}
		}
		particles.GameUpdate();
		Bonds.instance.GameUpdate();
		CheckMissionComplete();
	}

	/// <summary>
	/// Won once no hostile goal is left (after there was one); lost when failOnHQLoss is set and every
	/// headquarters ship built is gone. Not judged in edit mode.
	/// </summary>
	void CheckMissionComplete() {
		if (editMode || missionStats.complete) {
			return;
		}
		bool goalLeft = false;
		foreach (UnitManager u in units) {
			if (u.isGoal && u.enemy && !u.dead) {
				goalLeft = true;
				break;
			}
		}
		if (goalLeft) {
			goalsSeen = true;
		} else if (goalsSeen) {
			MissionComplete(true);
			return;
		}
		if (failOnHQLoss && headquartersShipBuiltCount > 0) {
			foreach (CommandModule cm in headquartersShips) {
				if (!cm.dead) {
					return;
				}
			}
			MissionComplete(false);
		}
	}

	/// <summary>A won story or inception mission is recorded with its time in ticks.</summary>
	void MissionComplete(bool victory) {
		missionStats.complete = true;
		missionStats.completeVictory = victory;
		if (victory && !string.IsNullOrEmpty(missionName) && (category == CATEGORY.STORY || category == CATEGORY.INCEPTION)) {
			MissionCompletionStats.SetData(missionName, tickCount);
			UpdateStoryCompletion(true);
		}
	}

	/// <summary>Sets the grid size and makes the per-cell tables to match.</summary>
	public void SetGridSize(int width, int height) {
		GRID_WIDTH = width;
		GRID_HEIGHT = height;
		commandModuleGrid = new List<CommandModule>[width * height];
		for (int i = 0; i < commandModuleGrid.Length; i++) {
			commandModuleGrid[i] = new List<CommandModule>();
		}
		Fields.instance.invisibleForceVectorField = new Vector3[width * height];
	}

	/// <summary>
	/// A mission-maker map: its emitters become GravityWells with the map's settings for each, and
	/// its stunner spawners wells that make no particles but fire stunner waves. The build list
	/// starts with the headquarters design (Ship8). Ships are built near the player's units.
	/// </summary>
	void LoadMap(ProceduralMap map) {
		SetGridSize(map.settings.mapWidth, map.settings.mapHeight);
		missionGUID = map.GUID;
		missionName = map.mapName;
		int sumX = 0;
		int sumY = 0;
		int playerCount = 0;
		foreach (ProceduralMap.MapEmitter em in map.emitters) {
			GravityWell well = gameControls.CreateEmitter(em.cellX, em.cellY);
			well.enemy = em.enemy;
			well.isGoal = em.enemy;
			well.productionInterval = em.productionInterval;
			well.particleType = em.particleType;
			well.enemyPattern = em.enemyPattern;
			well.targetProbability = em.targetProbability;
			well.emitterTargetProbability = em.emitterTargetProbability;
			well.MAX_PARTICLE_COUNT = em.maxParticles;
			// 0 means the particles keep the well's default lifetime.
			if (em.terminationTime > 0) {
				well.terminationTime = em.terminationTime;
			}
			if (!em.enemy) {
				sumX += em.cellX;
				sumY += em.cellY;
				playerCount++;
			}
		}
		foreach (ProceduralMap.MapStunnerSpawner ss in map.stunnerSpawners) {
			GravityWell well = gameControls.CreateEmitter(ss.cellX, ss.cellY);
			well.enemy = ss.enemy;
			well.isGoal = ss.enemy;
			well.productionInterval = 0;
			well.stunnerWaveCount = ss.count;
			well.stunnerWaveInitialDelay = ss.initialDelay;
			well.stunnerWaveDelay = ss.delay;
		}
		foreach (ProceduralMap.MapEnergySource es in map.energySources) {
			if (!es.enemyAndBuilt) {
				sumX += es.cellX;
				sumY += es.cellY;
				playerCount++;
			}
		}
		foreach (ProceduralMap.MapEnergyPod pod in map.energyPods) {
			sumX += pod.cellX;
			sumY += pod.cellY;
			playerCount++;
		}
		if (playerCount > 0) {
			buildCellX = sumX / playerCount;
			buildCellY = sumY / playerCount;
		} else {
			buildCellX = GRID_WIDTH / 2;
			buildCellY = GRID_HEIGHT / 2;
		}
		// Set as the scene's inspector would, so the info panel shows the headquarters as prebuilt.
		BuildShipButton hq = buildPanel.AddBuildButton();
		hq.manualShipType = "Ship8";
		hq.shipType = "Ship8";
	}

	/// <summary>
	/// Reads a mission file (the layout GetMissionData writes): the units first (made by data name,
	/// then ReadData on each, the play state, then ReadDataLate on each once all exist). Returns the
	/// build list, which Start reads a frame later.
	/// </summary>
	TagList LoadMission(byte[] data) {
		MemoryStream stream = new MemoryStream(data);
		stream.ReadByte();
		TagString.ReadString(stream);
		TagCompound root = new TagCompound(stream);

		SetGridSize((int)root["gw"], (int)root["gh"]);
		missionGUID = (string)root["guid"];
		missionName = (string)root["mn"];
		failOnHQLoss = (byte)root["fhl"] != 0;
		buildCellX = (int)root["bx"];
		buildCellY = (int)root["by"];

		// Units made while loading (a ship's modules, for one) take UIDs above every saved one.
		foreach (Tag t in (TagList)root["units"]) {
			int uid = (int)t["d"]["uid"];
			if (uid >= nextUID) {
				nextUID = uid + 1;
			}
		}
		List<UnitManager> loadedUnits = new List<UnitManager>();
		List<Tag> unitData = new List<Tag>();
		foreach (Tag t in (TagList)root["units"]) {
			UnitManager u = gameControls.CreateUnit((string)t["dn"]);
			if (u == null) {
				Debug.Log("GameSpace: unknown unit " + (string)t["dn"]);
				continue;
			}
			loadedUnits.Add(u);
			unitData.Add(t["d"]);
		}
		for (int i = 0; i < loadedUnits.Count; i++) {
			loadedUnits[i].ReadData(unitData[i]);
		}
		foreach (UnitManager u in units) {
			if (u.UID >= nextUID) {
				nextUID = u.UID + 1;
			}
		}
		if (root.Contains("t")) {
			particles.ReadData(root["p"]);
			Bonds.instance.ReadData(root["b"]);
			tickCount = (int)root["t"];
			missionStats.complete = (byte)root["mc"] != 0;
			missionStats.completeVictory = (byte)root["mv"] != 0;
		}
		foreach (UnitManager u in loadedUnits) {
			u.ReadDataLate();
		}
		conversationsManager.ReadData(root["cv"]);
		return (TagList)root["bb"];
	}

	/// <summary>
	/// The mission file's bytes: byte 10, the name "root", then the root compound:
	/// guid, mn (strings), gw, gh, bx, by (ints), fhl (byte), units (list of {dn, d}), bb (the build
	/// list, BuildShipButton.WriteData each), cv (the conversations).
	/// playSave is true for a save of a mission in play and adds the play state: p (particles),
	/// b (bonds), t (tick count), mc, mv (mission complete, won). The in-game menu passes
	/// !editMode, so a mission saved from the map editor is a fresh mission that starts at tick 0
	/// with no particles, as the embedded missions are.
	/// </summary>
	public byte[] GetMissionData(bool playSave) {
		TagCompound root = new TagCompound();
		root.Add("guid", new TagString(missionGUID == null ? string.Empty : missionGUID));
		root.Add("mn", new TagString(missionName == null ? string.Empty : missionName));
		root.Add("gw", new TagInt(GRID_WIDTH));
		root.Add("gh", new TagInt(GRID_HEIGHT));
		root.Add("bx", new TagInt(buildCellX));
		root.Add("by", new TagInt(buildCellY));
		root.Add("fhl", new TagByte(failOnHQLoss ? (byte)1 : (byte)0));
		TagList unitList = new TagList(Tag.TAG_COMPOUND);
		foreach (UnitManager u in units) {
			string dataName = u.GetDataName();
			if (u.dead || dataName == null) {
				continue;
			}
			TagCompound unitTag = new TagCompound();
			unitTag.Add("dn", new TagString(dataName));
			// In a fresh mission the units' play counters (the timers run on ticks, and the
			// particles made) start at zero too, as the tick count does.
			int updateCount = u.updateCount;
			int particleCreationCount = u.particleCreationCount;
			if (!playSave) {
				u.updateCount = 0;
				u.particleCreationCount = 0;
			}
			unitTag.Add("d", u.WriteData());
			u.updateCount = updateCount;
			u.particleCreationCount = particleCreationCount;
			unitList.Add(unitTag);
		}
		root.Add("units", unitList);
		TagList buildList = new TagList(Tag.TAG_COMPOUND);
		foreach (BuildShipButton b in buildPanel.buildShipButtons) {
			buildList.Add(b.WriteData());
		}
		root.Add("bb", buildList);
		root.Add("cv", conversationsManager.WriteData());
		if (playSave) {
			root.Add("p", particles.WriteData());
			root.Add("b", Bonds.instance.WriteData());
			root.Add("t", new TagInt(tickCount));
			root.Add("mc", new TagByte(missionStats.complete ? (byte)1 : (byte)0));
			root.Add("mv", new TagByte(missionStats.completeVictory ? (byte)1 : (byte)0));
		}
		MemoryStream stream = new MemoryStream();
		stream.WriteByte(Tag.TAG_COMPOUND);
		TagString.WriteString(stream, "root");
		root.writeTag(stream);
		return stream.ToArray();
	}

	/// <summary>The unit with this UID if it is a module (a command module is one), or null.</summary>
	public Module GetModuleByUID(int uid) {
		foreach (UnitManager u in units) {
			if (u.UID == uid && u is Module) {
				return (Module)u;
			}
		}
		return null;
	}

	/// <summary>Ends the mission and goes back to the main menu, on the mission's category.</summary>
	public void LeaveGame() {
		MainMenu.categoryScreenToShow = category;
		SceneManager.LoadScene("MainMenuLoadingScreen");
	}

	/// <summary>"m:ss", or "h:mm:ss" from an hour on; e.g. 185 gives "3:05".</summary>
	public static string GetTimeString(float seconds) {
		int s = (int)seconds;
		if (s >= 3600) {
			return (s / 3600) + ":" + (s / 60 % 60).ToString("00") + ":" + (s % 60).ToString("00");
		}
		return (s / 60) + ":" + (s % 60).ToString("00");
	}

	/// <summary>
	/// Seconds for a countdown: whole seconds rounded up, or to a tenth when wholeSeconds is false
	/// (13.33 gives "14" or "13.3").
	/// </summary>
	public static string GetTimeStringSeconds(float seconds, bool wholeSeconds) {
		if (wholeSeconds) {
			return Mathf.CeilToInt(seconds).ToString();
		}
		return seconds.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>Story missions 1Story to 16Story that are complete, recounted by UpdateStoryCompletion.</summary>
	public static int storyMissionsComplete;
	public const int STORY_MISSION_COUNT = 16;

	/// <summary>
	/// Recounts the complete story missions from the completion stats. With save, the stats are
	/// written too; the codex passes false because it saves them itself right after.
	/// </summary>
	public static void UpdateStoryCompletion(bool save) {
		storyMissionsComplete = 0;
		for (int i = 1; i <= STORY_MISSION_COUNT; i++) {
			if (MissionCompletionStats.IsMissionComplete(i + "Story")) {
				storyMissionsComplete++;
			}
		}
		if (save) {
			SaveGameManager.SaveAchievementsAndStats();
		}
	}
}
