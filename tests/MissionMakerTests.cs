using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MissionMakerTests {
	readonly ITestOutputHelper o;
	public MissionMakerTests(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void Explore() {
		EngineHost.Reset();
		GameSettings.missionMakerData = String.Empty;
		MissionMakerManager m = new GameObject("mm").AddComponent<MissionMakerManager>();
		TestSetup.Frames(1);
		ProceduralMap map = m.map;
		var s = map.settings;
		o.WriteLine($"seeds {s.mapLandSeed} {s.mapPlayerSeed} {s.mapEnemySeed} guid {map.GUID}");
		int[] hist = new int[6];
		foreach (int l in map.landData) hist[l]++;
		o.WriteLine("land hist " + string.Join(",", hist) + " plasma " + map.plasmaData.Count(p => p != 0) + " pstruc " + map.playerStrucData.Count(p => p != 0) + " estruc " + map.enemyStrucData.Count(p => p != 0));
		for (int y = s.mapHeight - 1; y >= 0; y -= 2) {
			var sb = new System.Text.StringBuilder();
			for (int x = 0; x < s.mapWidth; x++) {
				int i = x + y * s.mapWidth;
				char c = map.landData[i] > 0 ? (char)('0' + map.landData[i]) : map.plasmaData[i] != 0 ? '~' : map.playerStrucData[i] != 0 ? 'p' : map.enemyStrucData[i] != 0 ? 'e' : '.';
				if (map.emitters.Any(e => e.cellX == x && (e.cellY == y || e.cellY == y-1))) c = 'E';
				if (map.energySources.Any(e => e.cellX == x && (e.cellY == y || e.cellY == y-1))) c = e(map, x, y);
				if (map.stunnerSpawners.Any(e => e.cellX == x && (e.cellY == y || e.cellY == y-1))) c = 'S';
				if (map.shipSpawners.Any(e => e.cellX == x && (e.cellY == y || e.cellY == y-1))) c = 'H';
				if (map.ampGems.Any(e => e.cellX == x && (e.cellY == y || e.cellY == y-1))) c = 'G';
				if (map.energyPods.Any(e => e.cellX == x && (e.cellY == y || e.cellY == y-1))) c = 'P';
				sb.Append(c);
			}
			o.WriteLine(sb.ToString());
		}
		foreach (var e in map.emitters) o.WriteLine($"em {e.cellX},{e.cellY} {e.productionInterval} {e.particleType} {e.enemyPattern} {e.maxParticles}");
		foreach (var e in map.energySources) o.WriteLine($"es {e.cellX},{e.cellY} {e.energyRate} {e.enemyAndBuilt}");
		o.WriteLine("preview " + m.previewTexture.width + "x" + m.previewTexture.height + " data " + GameSettings.missionMakerData);
	}
	static char e(ProceduralMap map, int x, int y) => map.energySources.First(q => q.cellX == x && (q.cellY == y || q.cellY == y-1)).enemyAndBuilt ? 'M' : 'N';
}
