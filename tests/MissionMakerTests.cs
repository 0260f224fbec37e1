/*
 * Covers the mission maker and the ProceduralMap it builds. MissionMakerManager builds a map from
 * its settings and paints one preview pixel per cell, with unit icons drawn over the cells. It
 * rebuilds the map and preview on the frame after a setting changes, keeps the settings through
 * GameSettings, and hands the map object itself to GameSpace on launch. The other facts work on
 * ProceduralMap directly: NewMap fixes seeds and unit counts, Refresh builds the land, plasma and
 * structure arrays and the unit lists, and the static helpers gather unit cells, test location
 * boxes and flatten a map into a string for comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The mission maker (Simulacrum): MissionMakerManager builds a ProceduralMap from its settings, shows the
/// preview, keeps the settings and launches the map.</summary>
public class MissionMakerTests {

	[Fact]
	public void MakingAMapShowsItsPreviewKeepsItsSettingsAndLaunchesIt() {
		EngineHost.Reset();
		// Clearing the kept mission maker data stops the manager from opening on settings an
		// earlier run left behind.
		GameSettings.missionMakerData = String.Empty;
		MissionMakerManager mm = new GameObject("MissionMaker").AddComponent<MissionMakerManager>();
		mm.previewImage = new GameObject("Preview").AddComponent<UnityEngine.UI.RawImage>();
		mm.map.settings.mapLandSeed = 5;
		mm.map.settings.mapPlayerSeed = 6;
		mm.map.settings.mapEnemySeed = 7;
		// One frame lets the manager build the map from the seeds set above and draw the preview
		// into previewImage.
		TestSetup.Frames(1);

		ProceduralMap map = mm.map;
		ProceduralMapSettings s = map.settings;
		Texture2D tex = (Texture2D)mm.previewImage.texture;
		Assert.Equal(s.mapWidth, tex.width);
		Assert.Equal(s.mapHeight, tex.height);
		// Only enemy emitters count toward s.emitters; player emitters have their own
		// playerEmitters count.
		Assert.Equal(s.emitters, map.emitters.Count(e => e.enemy));

		// Each cell away from the unit icons shows its land level (lighter a quarter of the way to white each level up),
		// plasma or structure band.
		HashSet<int> underIcons = new HashSet<int>();
		// Every unit cell marks an 11 by 11 square (±5) whose pixels the icons may cover; indices
		// are row-major, x + y * mapWidth.
		foreach ((int x, int y) c in UnitCells(map))
			for (int y = c.y - 5; y <= c.y + 5; y++)
				for (int x = c.x - 5; x <= c.x + 5; x++)
					underIcons.Add(x + y * s.mapWidth);
		int[] seen = new int[4];
		for (int i = 0; i < map.landData.Length; i++) {
			if (underIcons.Contains(i)) continue;
			Color want;
			int kind;
			if (map.landData[i] > 0 && map.landData[i] < 5) {
				// For level L from 1 to 4 the strip is sampled at (3 + 261 * (L - 1), 3), then
				// moved (L - 1) / 4 of the way to white: level 3 samples (525, 3) and goes halfway
				// to white.
				want = Color.Lerp(mm.landTextureStrip.GetPixel(3 + 261 * (map.landData[i] - 1), 3), Color.white, (map.landData[i] - 1) / 4f);
				kind = 0;
			} else if (map.landData[i] > 0) {
				// Land levels above 4 are not checked.
				continue;
			} else if (map.playerStrucData[i] != 0) {
				want = new Color(0.3f, 0.3f, 1f);
				kind = 1;
			} else if (map.enemyStrucData[i] != 0) {
				// An enemy structure over plasma has a blue of 1 instead of 0.3.
				want = new Color(1f, 0.3f, map.plasmaData[i] != 0 ? 1f : 0.3f);
				kind = 2;
			} else if (map.plasmaData[i] != 0) {
				want = new Color(0f, 0f, 0.7f);
				kind = 3;
			} else {
				// Open cells with nothing on them are not checked.
				continue;
			}
			// Cell i is drawn at pixel (i % mapWidth, i / mapWidth), so cell (x, y) sits at pixel
			// (x, y).
			AssertColor(want, tex.GetPixel(i % s.mapWidth, i / s.mapWidth));
			seen[kind]++;
		}
		Assert.All(seen, n => Assert.True(n > 0));
		// The last emitter drawn shows its 11-pixel icon centred on its cell.
		ProceduralMap.MapEmitter last = map.emitters.Last();
		// Icon pixel (5 + d, 5 + d) must land on cell (cellX + d, cellY + d); d = -5 puts the
		// icon's corner (0, 0) at (cellX - 5, cellY - 5).
		foreach (int d in new[] { -5, 0, 5 })
			AssertColor(mm.previewEmitterIcon.GetPixel(5 + d, 5 + d), tex.GetPixel(last.cellX + d, last.cellY + d));

		// Changing a setting rebuilds the map and its preview on the next frame.
		s.emitters = 7;
		TestSetup.Frames(1);
		Assert.Equal(7, map.emitters.Count(e => e.enemy));
		// The rebuild makes a new texture object rather than repainting the old one.
		Assert.NotSame(tex, mm.previewImage.texture);

		mm.LaunchMap();
		// The launch passes this very map object, and a null fileToLoad makes the scene build from
		// the map instead of a file.
		Assert.Same(map, GameSpace.proceduralMap);
		Assert.Null(GameSpace.fileToLoad);
		Assert.Equal(GameSpace.CATEGORY.SIMULACRUM, GameSpace.category);
		Assert.Equal("GameSpace", EngineHost.lastLoadedScene);

		// The next time (even after a restart of the game) the mission maker opens on the same settings.
		string guid = map.GUID;
		EngineHost.Reset();
		GameSettings.missionMakerData = String.Empty;
		// The in-memory data was just cleared, so emitters = 7 can only come back through the
		// settings GameSettings.Read loads.
		GameSettings.Read();
		MissionMakerManager again = new GameObject("MissionMaker").AddComponent<MissionMakerManager>();
		TestSetup.Frames(1);
		Assert.Equal(7, again.map.settings.emitters);
		Assert.Equal(guid, again.map.GUID);
	}

	[Fact]
	public void TheSameSeedsGiveTheSameMapAndTheEnemySeedMovesOnlyEnemyUnits() {
		ProceduralMap a = NewMap(0, 8);
		// Refreshing the same map twice must give the same text, so Refresh carries nothing over
		// from its previous build.
		a.Refresh();
		string first = Describe(a, true) + Describe(a, false);
		a.Refresh();
		Assert.Equal(first, Describe(a, true) + Describe(a, false));
		ProceduralMap b = NewMap(0, 8);
		b.Refresh();
		Assert.Equal(first, Describe(b, true) + Describe(b, false));
		// A second map with the same settings matches the first down to its GUID.
		Assert.Equal(a.GUID, b.GUID);

		b.settings.mapEnemySeed++;
		b.Refresh();
		// Describe(.., true) covers land, plasma, structures and player unit cells, so the enemy
		// seed must leave all of it unchanged.
		Assert.Equal(Describe(a, true), Describe(b, true));
		Assert.NotEqual(Describe(a, false), Describe(b, false));
		Assert.NotEqual(a.GUID, b.GUID);

		b.settings.mapEnemySeed--;
		// With the enemy seed put back, only the land seed differs, and the land layout must
		// change.
		b.settings.mapLandSeed++;
		b.Refresh();
		Assert.NotEqual(string.Join(",", a.landData), string.Join(",", b.landData));
	}

	[Fact]
	public void UnitsArePlacedInTheirLocationBoxes() {
		for (int player = 0; player < 8; player++) {
			// The enemy uses the opposite box, (player + 4) % 8, so player 1 (top left) meets
			// enemy 5 (bottom right), or else box 8, the whole map.
			foreach (int enemy in new[] { (player + 4) % 8, 8 }) {
				ProceduralMap map = NewMap(player, enemy);
				map.Refresh();
				ProceduralMapSettings s = map.settings;
				// energySources holds both sides; enemy ones are flagged enemyAndBuilt.
				Assert.Equal(s.energySources + s.enemyEnergySources, map.energySources.Count);
				Assert.Equal(s.emitters + s.playerEmitters, map.emitters.Count);
				Assert.Equal(s.stunnerSpawners, map.stunnerSpawners.Count);
				Assert.Equal(s.doppelSpawners, map.doppelSpawners.Count);
				Assert.Equal(s.shipSpawners, map.shipSpawners.Count);
				Assert.Equal(s.ampGems, map.ampGems.Count);
				Assert.Equal(s.energyPods, map.energyPods.Count);
				// There is exactly one factory, even though NewMap sets ampGemFactory to 3.
				Assert.Single(map.ampGemFactories);

				foreach ((int x, int y) c in PlayerCells(map))
					Assert.True(InBox(player, c, s), "player unit " + c + " outside box " + player);
				foreach ((int x, int y) c in EnemyCells(map)) {
					Assert.True(InBox(enemy, c, s), "enemy unit " + c + " outside box " + enemy);
					// Even when the enemy may use the whole map, its units stay out of the
					// player's box.
					if (enemy == 8) Assert.False(InBox(player, c, s), "enemy unit " + c + " in the player's box " + player);
				}
				// Emitters and spawners stand on open space.
				foreach ((int x, int y) c in map.emitters.Select(e => (e.cellX, e.cellY))
						.Concat(map.stunnerSpawners.Select(e => (e.cellX, e.cellY)))
						.Concat(map.shipSpawners.Select(e => (e.cellX, e.cellY))))
					Assert.Equal(0, map.landData[c.x + c.y * s.mapWidth]);
			}
		}
	}

	[Fact]
	public void EmitterRatesAndSpawnerTimesFollowTheDifficulty() {
		// Enemy interval = count * 30 / divisor[d]: at d = 1 with count 3 that is 90 / 5 = 18. The
		// cap is budget[d] / emitters: at d = 2 with 4 emitters, 1300 / 4 = 325.
		int[] divisor = { 2, 5, 10, 30 };
		int[] budget = { 500, 1000, 1300, 2500 };
		for (int d = 0; d < 4; d++) {
			ProceduralMap map = NewMap(0, 4);
			map.settings.emitterDifficulty = d;
			map.settings.doppelDifficulty = d;
			map.settings.shipDifficulty = d;
			// This runs the rate over -1, 0, 1 and 2.
			map.settings.playerEmitterRate = d - 1; // -1 and 0 give the plain rate of 30
			map.Refresh();
			foreach (ProceduralMap.MapEmitter em in map.emitters) {
				// count is the particle type's numeric value, times 4 when enemyPattern is 2.
				int count = (em.enemyPattern == (GravityWell.ENEMYPATTERN)2 ? 4 : 1) * (int)em.particleType;
				if (em.enemy) {
					Assert.Equal(count * 30 / divisor[d], em.productionInterval);
					Assert.Equal(budget[d] / map.settings.emitters, em.maxParticles);
					Assert.Equal(90, em.targetProbability);
				} else {
					// Rates 1 and 2 give round(30 / rate), that is 30 and 15 ticks per count.
					int interval = d <= 1 ? 30 : Mathf.RoundToInt(30f / (d - 1));
					Assert.Equal(interval * count, em.productionInterval);
					// Player emitters share 750 particles: with NewMap's 2 emitters that is 375
					// each.
					Assert.Equal(750 / map.settings.playerEmitters, em.maxParticles);
					Assert.Equal(3600, em.terminationTime);
				}
			}
			Assert.All(map.doppelSpawners, sp => {
				// The initial delay falls from 7200 ticks at d = 0 to 1800 at d = 3, the repeat
				// delay from 1200 to 300, and armour comes from d = 2 up.
				Assert.Equal(1800 * (4 - d), sp.initialDelay);
				Assert.Equal(300 * (4 - d), sp.delay);
				Assert.Equal(d, sp.weaponCount);
				Assert.Equal(d > 1, sp.hasArmor);
			});
			Assert.All(map.shipSpawners, sp => Assert.Equal(1800 * (4 - d), sp.initialDelay));
		}
	}

	// A map with fixed seeds and some of every unit.
	static ProceduralMap NewMap(int playerLocation, int enemyLocation) {
		// NewMap sets only the settings; callers may change more of them and must call Refresh
		// before the map has content.
		ProceduralMap map = new ProceduralMap(null);
		ProceduralMapSettings s = map.settings;
		s.mapLandSeed = 11;
		s.mapPlayerSeed = 22;
		s.mapEnemySeed = 33;
		s.playerLocation = playerLocation;
		s.enemyLocation = enemyLocation;
		s.emitters = 4;
		s.stunnerSpawners = 2;
		s.doppelSpawners = 2;
		s.shipSpawners = 2;
		s.enemyEnergySources = 2;
		s.energySources = 3;
		s.ampGems = 2;
		s.energyPods = 2;
		s.playerEmitters = 2;
		s.ampGemFactory = 3;
		return map;
	}

	// The boxes by id, half-open and 2 cells in from the map's edges: 0 left, 1 top left, 2 top, 3 top right,
	// 4 right, 5 bottom right, 6 bottom, 7 bottom left, 8 all.
	static bool InBox(int box, (int x, int y) c, ProceduralMapSettings s) {
		int w = s.mapWidth, h = s.mapHeight;
		// Both halves use integer division and stay 2 cells in from the edges: for a width of 128,
		// left is x 2 to 63 and right is x 64 to 125.
		bool left = c.x >= 2 && c.x < w / 2, right = c.x >= w / 2 && c.x < w - 2, across = c.x >= 2 && c.x < w - 2;
		// Top is the upper half of y values, so y grows upward; any id other than 0 to 7 falls
		// through to the whole map.
		bool bottom = c.y >= 2 && c.y < h / 2, top = c.y >= h / 2 && c.y < h - 2, upDown = c.y >= 2 && c.y < h - 2;
		switch (box) {
		case 0: return left && upDown;
		case 1: return left && top;
		case 2: return across && top;
		case 3: return right && top;
		case 4: return right && upDown;
		case 5: return right && bottom;
		case 6: return across && bottom;
		case 7: return left && bottom;
		default: return across && upDown;
		}
	}

	static IEnumerable<(int x, int y)> PlayerCells(ProceduralMap m) {
		// Player cells are non-enemy energy sources, gems, pods, factories and player emitters;
		// they also shape Describe's output, so their order is part of what the map comparisons
		// check.
		return m.energySources.Where(e => !e.enemyAndBuilt).Select(e => (e.cellX, e.cellY))
			.Concat(m.ampGems.Select(e => (e.cellX, e.cellY)))
			.Concat(m.energyPods.Select(e => (e.cellX, e.cellY)))
			.Concat(m.ampGemFactories.Select(e => (e.cellX, e.cellY)))
			.Concat(m.emitters.Where(e => !e.enemy).Select(e => (e.cellX, e.cellY)));
	}

	static IEnumerable<(int x, int y)> EnemyCells(ProceduralMap m) {
		return m.energySources.Where(e => e.enemyAndBuilt).Select(e => (e.cellX, e.cellY))
			.Concat(m.emitters.Where(e => e.enemy).Select(e => (e.cellX, e.cellY)))
			.Concat(m.stunnerSpawners.Select(e => (e.cellX, e.cellY)))
			.Concat(m.doppelSpawners.Select(e => (e.cellX, e.cellY)))
			.Concat(m.shipSpawners.Select(e => (e.cellX, e.cellY)));
	}

	static IEnumerable<(int x, int y)> UnitCells(ProceduralMap m) {
		return PlayerCells(m).Concat(EnemyCells(m));
	}

	// The land, plasma and structures with the player's units, or the enemy's units with their settings.
	static string Describe(ProceduralMap m, bool player) {
		if (player)
			return string.Join(",", m.landData) + "|" + string.Join(",", m.plasmaData) + "|" + string.Join(",", m.playerStrucData)
				+ "|" + string.Join(",", m.enemyStrucData) + "|" + string.Join(";", PlayerCells(m));
		// The enemy side adds each emitter's interval, particle type and pattern, the stunner
		// timings, the ship and doppel behaviours and enemy energy rates, so a seed that changes
		// any of these shows up.
		return string.Join(";", EnemyCells(m)) + "|" + string.Join(";", m.emitters.Where(e => e.enemy).Select(e => e.productionInterval + " " + e.particleType + " " + e.enemyPattern))
			+ "|" + string.Join(";", m.stunnerSpawners.Select(e => e.count + " " + e.initialDelay + " " + e.delay))
			+ "|" + string.Join(";", m.shipSpawners.Concat<object>(m.doppelSpawners).Select(e => e is ProceduralMap.MapShipSpawner ss ? ss.shipBehavior : ((ProceduralMap.MapDoppelSpawner)e).shipBehavior))
			+ "|" + string.Join(";", m.energySources.Where(e => e.enemyAndBuilt).Select(e => e.energyRate));
	}

	static void AssertColor(Color want, Color got) {
		// Red, green and blue must each lie within 0.01; alpha is not compared.
		Assert.True(Math.Abs(want.r - got.r) < 0.01f && Math.Abs(want.g - got.g) < 0.01f && Math.Abs(want.b - got.b) < 0.01f,
			"want " + want + " got " + got);
	}
}
