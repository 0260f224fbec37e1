using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Starts the game on one mission and runs it, playing the engine's part: the game scene is built when the
/// game loads it (GameScene), and each frame is one game tick (EngineHost.Frame at 30 a second).
/// </summary>
static class Program {
	const string USAGE = "usage: Example <save file | embedded mission | --seed N> [--ticks N] [--save FILE]";

	static int Main(string[] args) {
		string mission = null;
		int? seed = null;
		int ticks = 900;
		string saveTo = null;
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
			case "--seed": seed = int.Parse(args[++i]); break;
			case "--ticks": ticks = int.Parse(args[++i]); break;
			case "--save": saveTo = Path.GetFullPath(args[++i]); break;
			default: mission = args[i]; break;
			}
		}
		if (mission == null && seed == null) {
			Console.WriteLine(USAGE);
			return 1;
		}

		GameScene.Register();
		// The main menu reads the settings before any mission starts (MainMenu.Awake); this host starts from here.
		GameSettings.Read();
		if (seed != null) {
			ProceduralMap map = new ProceduralMap(null);
			map.settings.mapLandSeed = seed.Value;
			map.settings.mapPlayerSeed = seed.Value;
			map.settings.mapEnemySeed = seed.Value;
			map.Refresh();
			map.mapName = "Map " + seed.Value;
			LoadingScreen.LoadGame(map, false, GameSpace.CATEGORY.SIMULACRUM, -1);
		} else if (File.Exists(mission)) {
			LoadingScreen.LoadGame(Path.GetFullPath(mission), false, false, GameSpace.CATEGORY.STORY, -1);
		} else if (SaveGameManager.ReadDataEmbedded(mission) != null) {
			LoadingScreen.LoadGame(mission, true, false, GameSpace.CATEGORY.STORY, -1);
		} else {
			Console.WriteLine("No save file or embedded mission named " + mission);
			return 1;
		}
		for (int i = 0; i < 10 && !GameSpace.instance.loaded; i++) {
			EngineHost.Frame();
		}
		GameSpace gs = GameSpace.instance;
		if (!gs.loaded) {
			Console.WriteLine("The mission did not load.");
			return 1;
		}
		Console.WriteLine("Mission " + gs.missionName + " (" + gs.missionGUID + "), " + GameSpace.GRID_WIDTH + "x" + GameSpace.GRID_HEIGHT
			+ " cells, " + gs.buildPanel.buildShipButtons.Count + " designs to build");

		// As a player would, press each design that has no ship yet.
		foreach (BuildShipButton button in gs.buildPanel.buildShipButtons) {
			if (button.commandModule == null) {
				Console.WriteLine("Building a " + button.shipName + " (" + button.shipType + ")");
				button.OnPointerDown(new PointerEventData());
			}
		}
		Print(gs);
		for (int i = 0; i < ticks; i++) {
			EngineHost.Frame();
			if (gs.tickCount % 150 == 0) {
				Print(gs);
			}
		}
		if (saveTo != null) {
			SaveGameManager.SaveMission(saveTo, !GameSpace.editMode);
			Console.WriteLine("Saved to " + saveTo);
		}
		// The engine has logged each error as it happened.
		return EngineHost.errors.Count == 0 ? 0 : 1;
	}

	/// <summary>Time, units by kind, particles and bonds, and each ship with how far it is built.</summary>
	static void Print(GameSpace gs) {
		string units = string.Join(", ", gs.units.GroupBy(u => u.GetDataName() ?? u.GetType().Name)
			.Select(g => g.Count() + " " + g.Key));
		Particles p = gs.particles;
		Console.WriteLine("[" + GameSpace.GetTimeString(gs.tickCount / (float)GameSpace.TICKS_PER_SECOND) + " tick " + gs.tickCount + "] "
			+ (units.Length > 0 ? units : "no units") + "; " + (p.MAX_PARTICLES - p.quadStack.Count) + " particles, "
			+ Bonds.instance.bonds.Count + " bonds" + (gs.missionStats.complete ? (gs.missionStats.completeVictory ? "; WON" : "; LOST") : ""));
		foreach (CommandModule cm in gs.commandModules) {
			string state = cm.isBuilding ? "building " + (int)(cm.builtAmt / cm.BUILD_COST * 100) + "%"
				: cm.hullToBuildCount > 0 ? "hull " + (int)((float)(cm.scannedHullCount - cm.hullToBuildCount) / cm.totalHullSize * 100) + "%" : "built";
			Console.WriteLine("    " + (cm.enemy ? "enemy " : "") + "ship " + cm.UID + " " + cm.shipPlan.GetType().Name
				+ " at " + cm.cellX + "," + cm.cellY + ": " + state);
		}
	}
}
