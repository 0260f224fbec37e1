using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the "GameSpace" scene: builds the objects the engine would load from the scene file
/// (the GameSpace object with its parts and effect pool, the cameras, the canvases with the build panel, ship info
/// panel, character panel, opening panel with its ship editor, the in-game ship editor and menu) and the prefabs the scripts
/// instantiate. The art is blank: each UI reference a script holds is a bare UI object of the right kind.
/// </summary>
public static class GameScene {
	static readonly List<GameObject> roots = new List<GameObject>();

	/// <summary>From now on, the game's loading "GameSpace" builds the scene (LoadingScreen.LoadGame).</summary>
	public static void Register() {
		EngineHost.sceneLoaded -= SceneLoaded;
		EngineHost.sceneLoaded += SceneLoaded;
	}

	/// <summary>As a scene change does, everything there was goes at the end of this frame; then the new scene.</summary>
	static void SceneLoaded(string name) {
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) {
			if (t.parent == null) {
				UnityEngine.Object.Destroy(t.gameObject);
			}
		}
		foreach (GameObject go in roots) {
			UnityEngine.Object.Destroy(go);
		}
		roots.Clear();
		if (name == "GameSpace") {
			Build();
		}
	}

	/// <summary>Builds the scene switched off, wires it, then switches it on (Awake runs; Start on the next frame).</summary>
	public static GameSpace Build() {
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		roots.Add(prefabs);
		GameObject root = new GameObject("GameSpace");
		root.SetActive(false);
		roots.Add(root);

		GameSpace gs = root.AddComponent<GameSpace>();
		gs.characters = root.AddComponent<Characters>();
		FillCharacters(gs.characters);
		GameControls controls = root.AddComponent<GameControls>();
		gs.gameControls = controls;
		gs.conversationsManager = root.AddComponent<ConversationsManager>();
		gs.inputManager = root.AddComponent<InputManager>();
		gs.missionStats = root.AddComponent<MissionStats>();

		Camera mapCamera = Child(root, "Main Camera", false).AddComponent<Camera>();
		mapCamera.tag = "MainCamera";
		mapCamera.transform.position = new Vector3(0, 0, -100);
		gs.inputManager.mapCamera = mapCamera;
		gs.uiPerspectiveCamera = Child(root, "UI Camera", false).AddComponent<Camera>();
		gs.flatCanvasCamera = Child(root, "Flat Canvas Camera", false).AddComponent<Camera>();

		GameObject flat = Child(root, "FlatCanvas", true);
		gs.flatCanvas = (RectTransform)flat.transform;
		gs.inGameCanvas = (RectTransform)Child(root, "InGameCanvas", true).transform;

		gs.inGameTextPrefab = Child(prefabs, "InGameText", true).AddComponent<Text>();
		gs.giantExplosionPrefab = Child(prefabs, "GiantExplosion", false);

		gs.buildPanel = Child(flat, "BuildPanel", true).AddComponent<BuildPanel>();
		gs.buildPanel.buildShipButtonPrefab = BuildShipButtonPrefab(prefabs);
		controls.shipInfoPanel = ShipInfoPanel(flat);
		controls.characterPanel = Child(flat, "CharacterPanel", true).AddComponent<CharacterPanel>();
		FillUI(controls.characterPanel);
		controls.characterPanel.gameObject.SetActive(false);
		gs.effectPool = Child(root, "EffectPool", false).AddComponent<EffectPool>();
		gs.effectPool.effectPrefab = EffectPrefab(prefabs);

		gs.openingPanel = Child(flat, "OpeningPanel", true).AddComponent<OpeningPanel>();
		gs.openingPanel.elop = EditLoadoutPanel(gs.openingPanel.gameObject);
		gs.openingPanel.gameObject.SetActive(false);
		controls.editLoadoutPanel = EditLoadoutPanel(flat).gameObject;
		controls.editLoadoutPanel.SetActive(false);
		controls.menuManager = Menu(flat, prefabs);

		root.SetActive(true);
		return gs;
	}

	/// <summary>A child object; a UI object (with a RectTransform) when ui is set.</summary>
	static GameObject Child(GameObject parent, string name, bool ui) {
		GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>
	/// What the scene file gives a script's empty UI references: a child UI object per GameObject field, and
	/// per field of a UI component type a child carrying that component.
	/// </summary>
	static void FillUI(MonoBehaviour mb) {
		for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
				if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(mb) != null) {
					continue;
				}
				if (f.FieldType == typeof(GameObject)) {
					f.SetValue(mb, Child(mb.gameObject, f.Name, true));
				} else if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Namespace == "UnityEngine.UI") {
					f.SetValue(mb, Child(mb.gameObject, f.Name, true).AddComponent(f.FieldType));
				}
			}
		}
	}

	/// <summary>A blank sprite for every head and uniform the character panel may show.</summary>
	static void FillCharacters(Characters characters) {
		Sprite blank = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		int ranks = Enum.GetValues(typeof(Character.RANK)).Length;
		characters.females = Sprites(blank, 12);
		characters.males = Sprites(blank, 12);
		characters.femaleUniforms = Sprites(blank, ranks);
		characters.maleUniforms = Sprites(blank, ranks);
	}

	static Sprite[] Sprites(Sprite sprite, int count) {
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++) {
			sprites[i] = sprite;
		}
		return sprites;
	}

	static GameObject BuildShipButtonPrefab(GameObject prefabs) {
		GameObject go = Child(prefabs, "BuildShipButton", true);
		BuildShipButton button = go.AddComponent<BuildShipButton>();
		FillUI(button);
		button.hilightImage.gameObject.SetActive(false);
		button.deleteButton.onClick.AddListener(button.OnDeleteClicked);
		return go;
	}

	/// <summary>An explosion: a one-second clip (blank art) whose end hides it and hands it back to its pool.</summary>
	static EffectManager EffectPrefab(GameObject prefabs) {
		GameObject go = Child(prefabs, "Explosion", false);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>().clipLength = 1f;
		return go.AddComponent<EffectManager>();
	}

	/// <summary>
	/// The ship info panel, hidden until a build button claims it; its displays draw into meshes. Its CITGRetriever
	/// answers into the panel's corporation controls.
	/// </summary>
	static ShipInfo ShipInfoPanel(GameObject parent) {
		GameObject go = Child(parent, "ShipInfo", true);
		go.SetActive(false);
		ShipInfo info = go.AddComponent<ShipInfo>();
		CITGRetriever citg = go.AddComponent<CITGRetriever>();
		((CITGRetriever.RetrievedEvent)typeof(CITGRetriever).GetField("onRetrieved", BindingFlags.Instance | BindingFlags.NonPublic)
			.GetValue(citg)).AddListener(info.SetCITGControls);
		GameObject hull = Child(go, "HullDisplay", true);
		hull.AddComponent<MeshFilter>();
		info.hullDisplay = hull.AddComponent<ShipInfoHullDisplay>();
		GameObject modules = Child(go, "ModuleDisplay", true);
		modules.AddComponent<MeshFilter>();
		info.moduleDisplay = modules.AddComponent<ShipInfoModuleDisplay>();
		FillUI(info);
		return info;
	}

	static EditLoadoutPanel EditLoadoutPanel(GameObject parent) {
		GameObject go = Child(parent, "EditLoadoutPanel", true);
		EditLoadoutPanel elop = go.AddComponent<EditLoadoutPanel>();
		FillUI(elop);
		return elop;
	}

	/// <summary>
	/// The in-game menu (hidden): its sections, two of which are save/load pages (the play one and the map
	/// editor's), each listing rows made from the save-row prefab.
	/// </summary>
	static MenuManager Menu(GameObject parent, GameObject prefabs) {
		GameObject go = Child(parent, "Menu", true);
		go.SetActive(false);
		MenuManager menu = go.AddComponent<MenuManager>();
		FillUI(menu);
		GameObject row = SaveGameEntryPrefab(prefabs);
		SaveLoadPage(menu.saveLoadPanel, row);
		SaveLoadPage(menu.editModePanel, row);
		menu.HideAllPanels();
		return menu;
	}

	static void SaveLoadPage(GameObject panel, GameObject rowPrefab) {
		SaveLoadMenuManager page = panel.AddComponent<SaveLoadMenuManager>();
		page.saveGameEntryPrefab = rowPrefab;
		page.saveGameInputField = Child(panel, "saveGameInputField", true);
		page.saveGameInputField.AddComponent<InputField>();
		FillUI(page);
		page.confirmDeletePanel.SetActive(false);
		page.confirmSavePanel.SetActive(false);
		page.confirmLoadPanel.SetActive(false);
	}

	/// <summary>A save-list row: its name, its highlight, and a button that clicks it.</summary>
	static GameObject SaveGameEntryPrefab(GameObject prefabs) {
		GameObject go = Child(prefabs, "SaveGameEntry", true);
		SaveGameEntry entry = go.AddComponent<SaveGameEntry>();
		FillUI(entry);
		entry.selectedHighlight.SetActive(false);
		go.AddComponent<Button>().onClick.AddListener(entry.OnClick);
		return go;
	}
}
