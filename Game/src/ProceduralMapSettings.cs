using System;
using System.IO;

/// <summary>
/// The mission maker's settings: everything ProceduralMap reads to build a map. The same settings always give the
/// same map, and GetEncodingData turns them into the bytes the map's GUID is hashed from.
/// </summary>
public class ProceduralMapSettings {

	/// <summary>
	/// Ship types for the doppel and ship spawners. ProceduralMap indexes its list of type names with the value,
	/// so this order must match that list.
	/// </summary>
	public enum SHIP_TYPE {
		RANDOM, RAND_MED, RAND_SMALL, MIRROR, LATHE, DESTROYER, JOVEN, CRUISER, MICROTANK, TANKER,
		GRABBER, HAMMER, WOLF, MARAUDER, DISCHARGER, BIGNOSE, CCLASS, CARRIER, VARRO
	}

	// Seeds: land (land, plasma and noise setup), player units, enemy units.
	public int mapLandSeed;
	public int mapPlayerSeed;
	public int mapEnemySeed;

	// Land: size in cells, noise octaves (1+X) and scale (1+Y), contrast (/50), cutoff (/200; higher gives
	// more land), structure bands below the cutoff (/200), and the noise offset.
	public int mapWidth;
	public int mapHeight;
	public int mapMultiplierX;
	public int mapMultiplierY;
	public int mapAmplitude;
	public int mapCutoff;
	public int playerLandStruc;
	public int enemyLandStruc;
	public int mapPanX;
	public int mapPanY;

	// Location boxes 0..7 around the map (8 = the whole map) and the plasma lane width (0 = none).
	public int playerLocation;
	public int enemyLocation;
	public int plasma;

	// Enemy. Difficulties are 0..3 (emitters: 0 P-Wave, 1 Weak, 2 Medium, 3 Powerful).
	public int emitters;
	public int emitterDifficulty;
	public int stunnerSpawners;
	public int doppelSpawners;
	public int doppelDifficulty;
	public SHIP_TYPE doppelType;
	public int shipSpawners;
	public int shipDifficulty;
	public SHIP_TYPE shipType;
	public int enemyEnergySources;
	public int enemyMinesBuilt; // non-zero: the enemy's energy sources start with a built mine

	// Player.
	public int energySources;
	public int energySourceRate;
	public int ampGems;
	public int energyPods;
	public int playerEmitters;
	public int playerEmitterRate; // emissions per second; 0 or less gives one a second
	public int ampGemFactory; // the factory's most gems; 0 places no factory

	/// <summary>
	/// Sets every setting to its default. With newSeeds the three seeds are drawn afresh, so each new mission
	/// maker starts on a different map; without it the seeds are kept.
	/// </summary>
	public void Defaults(bool newSeeds) {
		if (newSeeds) {
			mapLandSeed = UnityEngine.Random.Range(0, 100000);
			mapPlayerSeed = UnityEngine.Random.Range(0, 100000);
			mapEnemySeed = UnityEngine.Random.Range(0, 100000);
		}

		mapWidth = 128;
		mapHeight = 96;
		mapMultiplierX = 2;
		mapMultiplierY = 15;
		mapAmplitude = 0;
		mapCutoff = 90;
		playerLandStruc = 20;
		enemyLandStruc = 20;
		mapPanX = 0;
		mapPanY = 0;

		playerLocation = 0;
		enemyLocation = 4;
		plasma = 3;

		emitters = 4;
		emitterDifficulty = 2;
		stunnerSpawners = 1;
		doppelSpawners = 0;
		doppelDifficulty = 1;
		doppelType = SHIP_TYPE.RANDOM;
		shipSpawners = 1;
		shipDifficulty = 1;
		shipType = SHIP_TYPE.RANDOM;
		enemyEnergySources = 2;
		enemyMinesBuilt = 1;

		energySources = 4;
		energySourceRate = 2;
		ampGems = 2;
		energyPods = 2;
		playerEmitters = 0;
		playerEmitterRate = 1;
		ampGemFactory = 0;
	}

	/// <summary>
	/// Visits every setting once, in a fixed order, giving each value to f and storing what f returns. The
	/// encoding and its reading both go through here, so they cannot disagree on the order.
	/// </summary>
	private void VisitAll(Func<int, int> f) {
		mapLandSeed = f(mapLandSeed);
		mapPlayerSeed = f(mapPlayerSeed);
		mapEnemySeed = f(mapEnemySeed);
		mapWidth = f(mapWidth);
		mapHeight = f(mapHeight);
		mapMultiplierX = f(mapMultiplierX);
		mapMultiplierY = f(mapMultiplierY);
		mapAmplitude = f(mapAmplitude);
		mapCutoff = f(mapCutoff);
		playerLandStruc = f(playerLandStruc);
		enemyLandStruc = f(enemyLandStruc);
		mapPanX = f(mapPanX);
		mapPanY = f(mapPanY);
		playerLocation = f(playerLocation);
		enemyLocation = f(enemyLocation);
		plasma = f(plasma);
		emitters = f(emitters);
		emitterDifficulty = f(emitterDifficulty);
		stunnerSpawners = f(stunnerSpawners);
		doppelSpawners = f(doppelSpawners);
		doppelDifficulty = f(doppelDifficulty);
		doppelType = (SHIP_TYPE)f((int)doppelType);
		shipSpawners = f(shipSpawners);
		shipDifficulty = f(shipDifficulty);
		shipType = (SHIP_TYPE)f((int)shipType);
		enemyEnergySources = f(enemyEnergySources);
		enemyMinesBuilt = f(enemyMinesBuilt);
		energySources = f(energySources);
		energySourceRate = f(energySourceRate);
		ampGems = f(ampGems);
		energyPods = f(energyPods);
		playerEmitters = f(playerEmitters);
		playerEmitterRate = f(playerEmitterRate);
		ampGemFactory = f(ampGemFactory);
	}

	/// <summary>
	/// Every setting as a 4-byte little-endian int in a fixed order. Equal settings give equal bytes and any
	/// change gives different bytes.
	/// </summary>
	public byte[] GetEncodingData() {
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		VisitAll(v => { w.Write(v); return v; });
		w.Flush();
		return ms.ToArray();
	}

	/// <summary>
	/// Takes the settings back from GetEncodingData's bytes (the mission maker keeps its last settings that way).
	/// Bytes of another length (not such an encoding) change nothing.
	/// </summary>
	public void SetEncodingData(byte[] data) {
		if (data.Length != GetEncodingData().Length) {
			return;
		}
		BinaryReader r = new BinaryReader(new MemoryStream(data));
		VisitAll(v => r.ReadInt32());
	}
}
