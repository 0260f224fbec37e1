using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// In-game controls: the selection, building ships from the build list, making units (by hand in the
/// map editor and by data name when a mission loads) and the in-game menu.
/// </summary>
public class GameControls : MonoBehaviour {
	/// <summary>The unit picked on the map (a ShipPickup in the map editor, for example), or null.</summary>
	[System.NonSerialized]
	public UnitManager selectedUnit;
	public ShipInfo shipInfoPanel;
	/// <summary>Shows the person of the selected ship's design.</summary>
	public CharacterPanel characterPanel;
	/// <summary>The in-game ship editor; its object carries an EditLoadoutPanel.</summary>
	public GameObject editLoadoutPanel;
	/// <summary>The in-game menu (its save/load pages are SaveLoadMenuManagers inside it).</summary>
	public MenuManager menuManager;

	/// <summary>The largest brush size of the map editor's field brush.</summary>
	const int MAX_FIELD_SIZE = 20;

	/// <summary>
	/// Drops the selection: the selected unit and any selected ship. With closePanels the in-game
	/// ship editor closes too.
	/// </summary>
	public void Cancel(bool closePanels) {
		selectedUnit = null;
		foreach (CommandModule cm in GameSpace.instance.commandModules) {
			if (cm.selected) {
				cm.selected = false;
			}
		}
		if (closePanels) {
			editLoadoutPanel.SetActive(false);
		}
		characterPanel.HideCharacter();
	}

	/// <summary>While a ship is selected, its design's character is shown; otherwise the panel is hidden.</summary>
	void Update() {
		foreach (CommandModule cm in GameSpace.instance.commandModules) {
			if (cm.selected && cm.buildShipButton != null && cm.buildShipButton.character != null) {
				characterPanel.ShowCharacter(cm.buildShipButton.character);
				return;
			}
		}
		characterPanel.HideCharacter();
	}

	/// <summary>
	/// Starts building a ship of the button's design at the free cell nearest the mission's build
	/// cell, and links the button and the new command module.
	/// </summary>
	public void BuildShip(BuildShipButton button) {
		BuildShipData design = button.GetBuildShipData();
		int cellX;
		int cellY;
		if (!FindFreeCell(design, out cellX, out cellY)) {
			return;
		}
		CommandModule cm = CommandModule.BuildShip(design, cellX, cellY, false);
		button.commandModule = cm;
		cm.buildShipButton = button;
	}

	/// <summary>
	/// Looks on square rings around the build cell, one ship's size apart, for a cell whose ship
	/// would stay on the map and clear of every other command module by that size.
	/// </summary>
	bool FindFreeCell(BuildShipData design, out int cellX, out int cellY) {
		int size = Mathf.Max(design.hullPlan.GetLength(0), design.hullPlan.GetLength(1)) + 2;
		int startX = GameSpace.instance.buildCellX;
		int startY = GameSpace.instance.buildCellY;
		int maxRing = Mathf.Max(GameSpace.GRID_WIDTH, GameSpace.GRID_HEIGHT) / size + 1;
		for (int ring = 0; ring <= maxRing; ring++) {
			for (int j = -ring; j <= ring; j++) {
				for (int i = -ring; i <= ring; i++) {
					if (Mathf.Abs(i) != ring && Mathf.Abs(j) != ring) {
						continue;
					}
					cellX = startX + i * size;
					cellY = startY + j * size;
					if (IsFree(cellX, cellY, size)) {
						return true;
					}
				}
			}
		}
		cellX = -1;
		cellY = -1;
		return false;
	}

	bool IsFree(int cellX, int cellY, int size) {
		if (cellX < size / 2 || cellY < size / 2 || cellX >= GameSpace.GRID_WIDTH - size / 2 || cellY >= GameSpace.GRID_HEIGHT - size / 2) {
			return false;
		}
		foreach (CommandModule cm in GameSpace.instance.commandModules) {
			if (!cm.dead && Mathf.Abs(cm.cellX - cellX) < size && Mathf.Abs(cm.cellY - cellY) < size) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Makes an emitter at the cell. The parts GravityWell uses in its Awake (sprite, loop animator,
	/// light, marker objects) are put on the object while it is inactive, then it is switched on.
	/// </summary>
	public GravityWell CreateEmitter(int cellX, int cellY) {
		GameObject go = new GameObject("Emitter");
		go.SetActive(false);
		go.transform.position = new Vector3(cellX * GameSpace.GRID_SIZE, cellY * GameSpace.GRID_SIZE, 0);
		go.AddComponent<tk2dSprite>();
		go.AddComponent<SimpleTKLoopAnimator>();
		GravityWell well = go.AddComponent<GravityWell>();
		well.light = CreatePart(go, "Light", true).AddComponent<Light>();
		well.latheNoTargetGO = CreatePart(go, "LatheNoTarget", false);
		well.latheFlipsGO = CreatePart(go, "LatheFlips", false);
		well.recallRing = CreatePart(go, "RecallRing", false);
		go.SetActive(true);
		return well;
	}

	static GameObject CreatePart(GameObject parent, string name, bool active) {
		GameObject part = new GameObject(name);
		part.transform.SetParent(parent.transform, false);
		part.SetActive(active);
		return part;
	}

	/// <summary>A ship pickup at the cell, holding a design (the default one until set).</summary>
	public ShipPickup CreateShipPickup(int cellX, int cellY) {
		GameObject go = new GameObject("ShipPickup");
		go.SetActive(false);
		go.transform.position = new Vector3(cellX * GameSpace.GRID_SIZE, cellY * GameSpace.GRID_SIZE, 0);
		go.AddComponent<BuildShipContainer>();
		ShipPickup pickup = go.AddComponent<ShipPickup>();
		go.SetActive(true);
		return pickup;
	}

	/// <summary>
	/// Makes a unit for a mission file entry from its data name; its ReadData then sets it up.
	/// Null for a name no unit has.
	/// </summary>
	public UnitManager CreateUnit(string dataName) {
		switch (dataName) {
		case "Emitter":
			return CreateEmitter(0, 0);
		case "CommandModule":
			return CommandModule.CreateCommandModule();
		case "Stunner":
			return Stunner.CreateStunner(Vector3.zero, null);
		case "ShipPickup":
			return CreateShipPickup(0, 0);
		}
		return null;
	}

	/// <summary>The field brush size for a slider value, kept within 0..MAX_FIELD_SIZE.</summary>
	public int GetAdjustedFieldSize(int size) {
		return Mathf.Clamp(size, 0, MAX_FIELD_SIZE);
	}

	// Pointer input over the map is the engine's part here; leaving the UI changes nothing.
	public void OutUI() {
	}

	public void OutMenuUI() {
	}

	/// <summary>The map editor's inventory: a design chosen in the ship browser joins the build list.</summary>
	public void AddChosenCustomShipToInventory(BuildShipItem item) {
		BuildShipButton button = GameSpace.instance.buildPanel.AddBuildButton();
		BuildShipData design = item.GetBuildShipData().GetCopy();
		button.AssignBuildShipData(design);
		button.shipName = design.shipName;
		button.RefreshIcon();
	}

	/// <summary>
	/// Opens the in-game menu, its save/load pages (the play one and the map editor's) set to the
	/// running mission's saves.
	/// </summary>
	public void ShowMenu() {
		foreach (SaveLoadMenuManager m in menuManager.GetComponentsInChildren<SaveLoadMenuManager>(true)) {
			m.Init(GameSpace.instance.missionGUID, GameSpace.category, GameSpace.heapID);
		}
		menuManager.gameObject.SetActive(true);
	}
}
