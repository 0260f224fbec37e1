/*
 * Generates a procedural mission map from a ProceduralMapSettings object and renders it as a
 * preview texture. Refresh reseeds three System.Random streams (land, player, enemy) and clears
 * every unit list. It then fills the land and structure grids, draws plasma bands over open cells,
 * and places player units before enemy units. The land grid must exist before plasma and placement
 * run, because both read it. Placement rejects spots near units already in the lists, so the
 * generation order shapes the result. GeneratePreviewTexture reads the filled grids and lists,
 * plus icon and land-colour textures from the owning MissionMakerManager, to paint a colour map
 * with unit icons on top.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A ProceduralMap handles all generation of mission map data and the data that makes up a generated map.
/// MissionMakerManager is a customer of ProceduralMap.
/// </summary>
public class ProceduralMap 
{
	/// <summary>
	/// Owner of the land texture strip and the preview icon textures; it is only read in
	/// GeneratePreviewTexture.
	/// </summary>
	private MissionMakerManager manager;
	/// <summary>
	/// Every generation input (sizes, seeds, counts, difficulties, locations) is read from here on
	/// each Refresh. Changing it has no effect until Refresh runs again.
	/// </summary>
	public ProceduralMapSettings settings;

	// Map Data //

	public string mapName;
	public string mapDesc;
	/// <summary>
	/// Set at the end of Refresh from the settings encoding, not from the generated grids or lists.
	/// </summary>
	public string GUID;

	/// <summary>
	/// Chosen in the range 0..14, because UnityEngine.Random.Range with int arguments excludes the
	/// upper bound.
	/// </summary>
	public int backgroundImage;

	// encoded land type
	public int[] landData;

	// plasma
	public int[] plasmaData;

	// structures - player
	public int[] playerStrucData;

	// structures - enemy
	public int[] enemyStrucData;

	/// <summary>
	/// Holds both enemy and player emitters; the enemy flag tells them apart, and the preview uses
	/// it to pick the icon.
	/// </summary>
	public List<MapEmitter> emitters = new List<MapEmitter>();
	public class MapEmitter
	{
		public int cellX;
		public int cellY;
		public bool enemy; //if false, player can produce particles
		/// <summary>
		/// Filled from a rate computed from particle type, pattern and difficulty; see
		/// GenerateEnemy and GeneratePlayer.
		/// </summary>
		public int productionInterval;
		public Particle.ParticleType particleType;
		public GravityWell.ENEMYPATTERN enemyPattern;
		public int targetProbability; // so, the probability of a particle identifying ANY gravity well (enemy, only) 
		public int emitterTargetProbability; // if 100%, this gravity well will only produce particles that it claims.
		public int maxParticles; // globally for this gravity well
		public int terminationTime; // Seconds after which this emitter always kills itself (0 = Infinite)
	}

	public List<MapStunnerSpawner> stunnerSpawners = new List<MapStunnerSpawner>();
	public class MapStunnerSpawner
	{
		public int cellX;
		public int cellY;
		public bool enemy; //if false, player can produce particles
		/// <summary>
		/// Filled with 1 to 3 by GenerateEnemy.
		/// </summary>
		public int count;
		/// <summary>
		/// Stunner delays are filled in game ticks, as multiples of GameSpace.TICKS_PER_SECOND.
		/// </summary>
		public int initialDelay;
		public int delay;
	}

	public List<MapDoppelSpawner> doppelSpawners = new List<MapDoppelSpawner>();
	public class MapDoppelSpawner
	{
		public int cellX;
		public int cellY;
		public bool enemy; //if false, player can produce particles
		public int initialDelay;
		public int delay;
		/// <summary>
		/// One of the strings in GetShipType's table.
		/// </summary>
		public string shipType;
		/// <summary>
		/// One of the behaviour strings chosen by GetShipBehavior for the current shipDifficulty.
		/// </summary>
		public string shipBehavior;
		public int weaponCount;
		public bool hasArmor;
		public float intrinsicEnergyProduction;
		public int weaponRechargeTime;
	}

	public List<MapShipSpawner> shipSpawners = new List<MapShipSpawner>();
	public class MapShipSpawner
	{
		public int cellX;
		public int cellY;
		public bool enemy; //if false, player can produce particles
		public int initialDelay;
		public int delay;
		public string shipType;
		public string shipBehavior;
		public float intrinsicEnergyProduction;
	}

	public List<MapEnergySource> energySources = new List<MapEnergySource>();
	public class MapEnergySource
	{
		public int cellX;
		public int cellY;
		public bool enemyAndBuilt; // false means it's a typical powersource. true means it is an enemy mine (will be built at time of mission 0)
		/// <summary>
		/// Whole numbers only are produced by both generators, although the field is a float.
		/// </summary>
		public float energyRate;
	}

	public List<MapEnergyPod> energyPods = new List<MapEnergyPod>();
	public class MapEnergyPod
	{
		public int cellX;
		public int cellY;
	}

	public List<MapAmpGem> ampGems = new List<MapAmpGem>();
	public class MapAmpGem
	{
		public int cellX;
		public int cellY;
	}

	public List<MapAmpGemFactory> ampGemFactories = new List<MapAmpGemFactory>();
	public class MapAmpGemFactory
	{
		public int cellX;
		public int cellY;
		public int maxGems;
	}


	// RUNTIME

	private System.Random mapLandRand;
	/// <summary>
	/// The three generators are separate streams, so the land seed alone fixes the land grid and
	/// plasma. Player emitters also draw their particle type and pattern from mapEnemyRand, so the
	/// number of player emitters shifts the values the enemy placement later receives.
	/// </summary>
	private System.Random mapPlayerRand;
	private System.Random mapEnemyRand;

	// METHODS //

	public ProceduralMap(MissionMakerManager manager)
	{
		// The settings start from their defaults. The map arrays stay null until Refresh is
		// called, so GeneratePreviewTexture needs a Refresh first.
		this.manager = manager;
		this.settings = new ProceduralMapSettings ();
		settings.Defaults (true);
	}

	// Build a new map using the current settings
	public void Refresh ()
	{
		// Reseeding here makes each Refresh with the same seeds give the same land, plasma and
		// unit placement. The exception is backgroundImage, which comes from Unity's global
		// generator.
		mapLandRand = new System.Random (settings.mapLandSeed);
		mapPlayerRand = new System.Random (settings.mapPlayerSeed);
		mapEnemyRand = new System.Random (settings.mapEnemySeed);

		// Clear previously generated units
		emitters.Clear ();
		// The lists must be emptied before placement, because WithinRangeOfUnits checks them and
		// stale units would block or push new placements.
		stunnerSpawners.Clear ();
		doppelSpawners.Clear ();
		shipSpawners.Clear ();
		energySources.Clear ();
		energyPods.Clear ();
		ampGems.Clear ();
		ampGemFactories.Clear ();

		// Generate Land
		GenerateLandData ();

		// Generate Plasma
		GeneratePlasmaData ();

		// Generate Player 
		GeneratePlayer ();

		// Generate Enemy
		GenerateEnemy ();

		// Runs after generation but depends only on the settings bytes, so two maps with equal
		// settings share a GUID.
		GUID = CalculateMissionGUID (settings.GetEncodingData ());
	}

	/// <summary>
	/// Hashes the given bytes with SimpleMD5; a null array yields the literal "empty" instead of a
	/// hash.
	/// </summary>
	public static string CalculateMissionGUID (byte[] data)
	{
		if (data != null)
			return SimpleMD5.Hash (data);
		return "empty";
	}

	/// <summary>
	/// Samples coherent noise for every cell, maps it to the range 0..1 and buckets it into land
	/// levels 0..5. It marks structure cells just below the cutoff, then fills lone open cells. All
	/// three grids are indexed x + y * mapWidth.
	/// </summary>
	private void GenerateLandData()
	{
		// Drawn from Unity's global random generator rather than mapLandRand, so it is not fixed
		// by mapLandSeed.
		backgroundImage = UnityEngine.Random.Range (0, 15);

		// Build the 2D texture that we're gonna use as the land level map.
		landData = new int[settings.mapWidth * settings.mapHeight];
		playerStrucData = new int[settings.mapWidth * settings.mapHeight];
		enemyStrucData = new int[settings.mapWidth * settings.mapHeight];

		// create map creation random seeds
		int[] seeds = new int[8];
		// The eight seeds are taken from mapLandRand before NoiseGenerator receives the same
		// generator, so the draw order here fixes the noise field for a given land seed.
		for (int i = 0; i < 8; i++)               // generate 8 seeds
			seeds[i] = mapLandRand.Next ();

		SimplexNoiseGenerator sng = new SimplexNoiseGenerator(seeds); 
		NoiseGenerator nGen = new NoiseGenerator(mapLandRand);

		// seamless map?
		bool seamlessMap = false;

		// general frq
		int baseIndex = 2;
		// The +1 keeps the frequency multiplier at least 1 when the setting is 0.
		int multX = (1 + settings.mapMultiplierX);
		int multY = (1 + settings.mapMultiplierY);

		// common params
		float amplitude = (1.0f + settings.mapAmplitude/50.0f);
		// The non-seamless path doubles the noise amplitude to give about as many land features as
		// the seamless path.
		if (! seamlessMap)
			amplitude *= 2.0f; // To have the same amount of land structures as with seamless map;

		// With seamlessMap fixed to false, the seamless-only settings (NoiseGenerator, erosion,
		// the reduced lacunarity) never take effect.
		float persistence = 0.33333333f / 2.0f;
		float lacunarity = 5.0f;
		if (seamlessMap)
			lacunarity = lacunarity/3.0f;

		bool erosion = false;

		// level setup
		float separationLevel = 1.0f - settings.mapCutoff / 200.0f;
		float levelStep = separationLevel / 5.0f;

		// structure separation levels
		float playerLevelSeparation = settings.playerLandStruc / 200.0f;
		// Example: enemyLandStruc 20 gives 0.1, so with the 0.8 threshold, open cells with a level
		// in (0.7, 0.8) outside the player box get an enemy structure.
		float enemyLevelSeparation = settings.enemyLandStruc / 200.0f;



		// Calculate player "box" bounds
		int minX;
		int minY;
		int maxX;
		int maxY;
		// noBorder is true, so the player box reaches the map edge. Structure cells are split by
		// this box: player structures only inside it and enemy structures only outside.
		GetBoundBox (settings.playerLocation, out minX, out minY,out maxX,out maxY, true);

		// generate height level map
		for (int y = 0; y < settings.mapHeight; y++) {
			for (int x = 0; x < settings.mapWidth; x++) {

				float level = 0;
				if (seamlessMap)
					level = nGen.SeamlessNoise (settings.mapPanX + x + 1, settings.mapPanY + y + 1, settings.mapWidth, settings.mapHeight, erosion, baseIndex, multX, multY, amplitude, lacunarity, persistence);
				else
					level = sng.coherentNoise (settings.mapPanX + x + 1, settings.mapPanY + y + 1, baseIndex, multX, multY, amplitude, lacunarity, persistence);

				//fix to range 0..1
				level = (level + 1.0f)/2.0f;     

				int landLevel;

				// Typical case is that there's a swath of cutoff, followed by terrain types ordered by level.
				if (level < separationLevel ) 
				{
					landLevel = 0;
				}
				else if (level < separationLevel + levelStep)
				{
					landLevel = 1;
				}
				else if (level < separationLevel + 2.0f * levelStep)
				{
					landLevel = 2;
				}
				else if (level < separationLevel + 3.0f * levelStep)
				{
					landLevel = 3;
				}
				else if (level < separationLevel + 4.0f * levelStep)
				{
					landLevel = 4;
				}
				else
				{
					//hills color
					landLevel = 5;
				}

				// apply land type
				landData [x + y * settings.mapWidth] = landLevel;

				// Player structures
				if (settings.playerLandStruc > 0)
				{
					// The bounds test is half-open, matching GetBoundBox, where max values are
					// exclusive.
					if (x >= minX && y >= minY && x < maxX && y < maxY) // in player area
					{
						// Structure cells lie just under the cutoff, so they are always open cells
						// with landLevel 0. The preview only draws structures on open cells.
						if (level > separationLevel - playerLevelSeparation && level < separationLevel) // and in the structure separation level
						{
							// 1001 is only compared against zero by the code shown here.
							playerStrucData [x + y * settings.mapWidth] = 1001;
						}
					}
				}

				if (settings.enemyLandStruc > 0)
				{
					if (!(x >= minX && y >= minY && x < maxX && y < maxY)) // NOT in the player area
					{
						if (level > separationLevel - enemyLevelSeparation && level < separationLevel) // and in the structure separation level
						{
							enemyStrucData [x + y * settings.mapWidth] = 1001;
						}
					}
				}
			}
		}

		// post generation level modifications
		for (int y = 0; y < settings.mapHeight; y++) {
			// Fills any open cell whose four direct neighbours are all land. Cells at the map edge
			// count the outside as land. Diagonal neighbours are ignored.
			for (int x = 0; x < settings.mapWidth; x++) {
				//levels cleanup (single 0 level points with all around L1 -> L1)
				bool neighbourLeft = x == 0 || landData[x - 1 + y * settings.mapWidth] > 0;
				bool neighbourRight = x == settings.mapWidth - 1 || landData[x + 1 + y * settings.mapWidth] > 0;
				bool neighbourUp = y == settings.mapHeight - 1 || landData[x + (y + 1) * settings.mapWidth] > 0;
				bool neighbourDown = y == 0 || landData[x + (y - 1) * settings.mapWidth] > 0;

				// Two adjacent open cells keep each other open, so only isolated single cells are
				// filled. The in-place update cannot cascade, because a filled cell's neighbours
				// were all already land.
				if (landData [x + y * settings.mapWidth] == 0 && neighbourLeft && neighbourRight && neighbourUp && neighbourDown) {
					landData [x + y * settings.mapWidth] = 1;
				}
			}
		}
	}

	private void GeneratePlasmaData()
	{
		// Rebuilt on every Refresh, so it is all zeros when settings.plasma is 0.
		plasmaData = new int[settings.mapWidth * settings.mapHeight];

		// plasma
		if (settings.plasma > 0) 
		{
			// Each case draws one band or two crossing bands through the map centre, placed by
			// playerLocation. In two-band cases, extending one band by settings.plasma past the
			// centre line makes it overlap the other band.
			switch (settings.playerLocation) 
			{
			case 0: // top left
				DrawPlasma (0, settings.mapHeight, settings.mapWidth / 2, settings.plasma, false);
				break;
			case 1: // bot left - left then bot
				DrawPlasma (0, settings.mapWidth / 2 + settings.plasma, settings.mapHeight / 2, settings.plasma, true);
				DrawPlasma (settings.mapHeight / 2 - settings.plasma, settings.mapHeight, settings.mapWidth / 2, settings.plasma, false);
				break;
			case 2: // bot middle
				DrawPlasma (0, settings.mapWidth, settings.mapHeight / 2, settings.plasma, true);                             //bot (come from top)
				break;
			case 3: // bot right - bot then right
				DrawPlasma (settings.mapWidth / 2 - settings.plasma, settings.mapWidth, settings.mapHeight / 2, settings.plasma, true);//bot
				DrawPlasma (settings.mapHeight / 2 - settings.plasma, settings.mapHeight, settings.mapWidth / 2, settings.plasma, false);//right
				break;
			case 4: // right middle
				DrawPlasma (0, settings.mapHeight, settings.mapWidth / 2, settings.plasma, false);                                //right (come from left)
				break;
			case 5: // top right - right then top
				DrawPlasma (settings.mapWidth / 2 - settings.plasma, settings.mapWidth, settings.mapHeight / 2, settings.plasma, true);//bot
				DrawPlasma (0, settings.mapHeight / 2 + settings.plasma, settings.mapWidth / 2, settings.plasma, false);//right
				break;
			case 6: // top middle
				DrawPlasma (0, settings.mapWidth, settings.mapHeight / 2, settings.plasma, true);                            //top (come from bot)
				break;
			case 7: // top left - left then bot
				DrawPlasma (0, settings.mapWidth / 2 + settings.plasma, settings.mapHeight / 2, settings.plasma, true);//bot
				DrawPlasma (0, settings.mapHeight / 2 + settings.plasma, settings.mapWidth / 2, settings.plasma, false);//left
				break;
			default: // left middle
				DrawPlasma (0, settings.mapWidth, settings.mapHeight / 2, settings.plasma, true);                            //left (from right)
				DrawPlasma (0, settings.mapHeight, settings.mapWidth / 2, settings.plasma, false);                           //bot (from top)
				break;
			}
		}
	}

	// Draw a line of a width of plasma
	private void DrawPlasma(int start, int finish, int loc, int width, bool horizontal, bool enemy=false)
	{
		// Draws a band along start..finish-1 centred on loc. A horizontal band runs along x at row
		// loc. A vertical band swaps the roles, so x becomes the row and y the column. Each step
		// picks separate random thicknesses below and above the centre line in the range width-1
		// to width+4. Example: width 3 gives 2 to 7 cells on each side. Only open land (level 0)
		// inside the map is painted: 1 for a player band, 11 for an enemy band. Two land-stream
		// values are consumed per step even when every cell is clipped.
		for (int x = start; x < finish; x++)
		{
			int plasmaWidthL = width - 1 + mapLandRand.Next (0, 6);
			int plasmaWidthP = width - 1 + mapLandRand.Next (0, 6);

			for (int y = loc - plasmaWidthL; y <= loc + plasmaWidthP; y++)
			{

				if (horizontal)
				{	
					if (x >= 0 && y >= 0 && x < settings.mapWidth && y < settings.mapHeight && landData [x + y * settings.mapWidth] == 0)
						plasmaData [x + y * settings.mapWidth] = (enemy ? 10+1 : 1);
				}
				else 
				{
					if (y >= 0 && x >= 0 && y < settings.mapWidth && x < settings.mapHeight && landData [y + x * settings.mapWidth] == 0)
						plasmaData [y + x * settings.mapWidth] = (enemy ? 10+1 : 1); // enemy ? 11 : 1;
				}
			}
		}
	}

	/// <summary>
	/// Returns a half-open cell rectangle for a location code: the halves or quarters for 0..7, and
	/// the whole map for 8 and any other value. Example: a 64x48 map with the border for code 3
	/// gives x in [32, 62) and y in [24, 46). The border of 2 applies only on the map-edge sides; a
	/// half at the centre line gets no border.
	/// </summary>
	private void GetBoundBox(int locBox, out int minX, out int minY, out int maxX, out int maxY, bool noBorder = false)
	{
		int border = (noBorder ? 0 : 2);
		switch (locBox)
		{
		case 0:
			minX = border;
			maxX = settings.mapWidth / 2;
			minY = border;
			maxY = settings.mapHeight - border;
			break;
		case 1:
			minX = border;
			maxX = settings.mapWidth / 2;
			minY = settings.mapHeight / 2;
			maxY = settings.mapHeight - border;
			break;
		case 2:
			minX = border;
			maxX = settings.mapWidth - border;
			minY = settings.mapHeight / 2;
			maxY = settings.mapHeight - border;
			break;
		case 3:
			minX = settings.mapWidth / 2;
			maxX = settings.mapWidth - border;
			minY = settings.mapHeight / 2;
			maxY = settings.mapHeight - border;
			break;
		case 4:
			minX = settings.mapWidth / 2;
			maxX = settings.mapWidth - border;
			minY = border;
			maxY = settings.mapHeight - border;
			break;
		case 5:
			minX = settings.mapWidth / 2;
			maxX = settings.mapWidth - border;
			minY = border;
			maxY = settings.mapHeight / 2;
			break;
		case 6:
			minX = border;
			maxX = settings.mapWidth - border;
			minY = border;
			maxY = settings.mapHeight / 2;
			break;
		case 7:
			minX = border;
			maxX = settings.mapWidth / 2;
			minY = border;
			maxY = settings.mapHeight / 2;
			break;
		case 8:
			minX = border;
			maxX = settings.mapWidth - border;
			minY = border;
			maxY = settings.mapHeight - border;
			break;
		default:
			minX = border;
			maxX = settings.mapWidth - border;
			minY = border;
			maxY = settings.mapHeight - border;
			break;
		}
	}

	/// <summary>
	/// Rejection-samples a cell inside locBox until it passes the enabled checks. The checks are:
	/// outside avoidBox (only when locBox is 8), on open land when avoidLand is set, and farther
	/// than avoidUnitDistance from placed units. The player flag picks the random stream, so player
	/// and enemy placements follow their own seeds.
	/// </summary>
	private void GetLocation(int locBox, int avoidBox, out int cellX, out int cellY, bool avoidLand, int avoidUnitDistance, bool player)
	{
		int minX;
		int minY;
		int maxX;
		int maxY;
		GetBoundBox (locBox, out minX, out minY, out maxX, out maxY, false);

		bool ok = false;
		int count = 0;
		do 
		{
			if (player)
			{
				cellX = mapPlayerRand.Next (minX, maxX);
				cellY = mapPlayerRand.Next (minY, maxY);
			}
			else
			{
				cellX = mapEnemyRand.Next (minX, maxX);
				cellY = mapEnemyRand.Next (minY, maxY);
			}

			ok = true;

			// Optionally avoid a different area
			if (locBox == 8)
			{
				int avoidMinX;
				int avoidMinY;
				int avoidMaxX;
				int avoidMaxY;
				GetBoundBox (avoidBox, out avoidMinX, out avoidMinY, out avoidMaxX, out avoidMaxY, false);
				// Uses inclusive upper bounds, so the avoided area is one cell wider and taller
				// than the half-open box it came from.
				if (cellX >= avoidMinX && cellX <= avoidMaxX && cellY >= avoidMinY && cellY <= avoidMaxY)
				{
					ok = false;
				}
			}

			// Optionally must be unoccupied (some objects don't care)
			if (ok && avoidLand && landData [cellX + cellY * settings.mapWidth] != 0)
			{
				ok = false;
			}

			// Optionally, must avoid things that were already placed.
			if (ok && avoidUnitDistance > 0 && WithinRangeOfUnits (cellX, cellY, avoidUnitDistance))
			{
				ok = false;
			}

			count++;
			// After 2001 failed tries, the last candidate is accepted even if it fails the checks.
			// A crowded or fully land-covered box therefore still returns a cell in range.
			if (count > 2000)
			{
				Debug.Log ("safety check");
				ok = true;
			}
		} while (!ok);

	}


	// distance is in cells of radius
	private bool WithinRangeOfUnits(int cellX, int cellY, int dist)
	{
		// Compares squared distances, so the test is a circle of radius dist. Example: dist 3
		// gives limit 9, so an offset of (2,2), which squares to 8, is in range, and (3,1), which
		// squares to 10, is not. Only emitters, stunner, doppel and ship spawners and energy
		// sources are checked. Pods, gems and factories do not block placement.
		foreach (MapEmitter emitter in emitters)
		{
			int x = (emitter.cellX - cellX);
			int y = (emitter.cellY - cellY);
			int d = x * x + y * y;
			if (d <= dist * dist)
				return true;
		}
		foreach (MapStunnerSpawner ss in stunnerSpawners)
		{
			int x = (ss.cellX - cellX);
			int y = (ss.cellY - cellY);
			int d = x * x + y * y;
			if (d <= dist * dist)
				return true;
		}
		foreach (MapDoppelSpawner s in doppelSpawners)
		{
			int x = (s.cellX - cellX);
			int y = (s.cellY - cellY);
			int d = x * x + y * y;
			if (d <= dist * dist)
				return true;
		}
		foreach (MapShipSpawner s in shipSpawners)
		{
			int x = (s.cellX - cellX);
			int y = (s.cellY - cellY);
			int d = x * x + y * y;
			if (d <= dist * dist)
				return true;
		}
		foreach (MapEnergySource s in energySources)
		{
			int x = (s.cellX - cellX);
			int y = (s.cellY - cellY);
			int d = x * x + y * y;
			if (d <= dist * dist)
				return true;
		}

		return false;
	}

	/// <summary>
	/// The cast enum value indexes this table directly, so enum value n maps to the nth string. A
	/// value past the last entry throws.
	/// </summary>
	private string GetShipType(bool doppel)
	{
		string[] allTypes =
		{
			"RANDOM",
			"RAND_MED",
			"RAND_SMALL",
			"MIRROR",
			"LATHE",
			"DESTROYER",
			"JOVEN",
			"CRUISER",
			"MICROTANK",
			"TANKER",
			"GRABBER",
			"HAMMER",
			"WOLF",
			"MARAUDER",
			"DISCHARGER",
			"BIGNOSE",
			"CCLASS",
			"CARRIER",
			"VARRO"
		};

		if (doppel)
		{
			return allTypes [(int)settings.doppelType];
		}

		return allTypes [(int)settings.shipType];
	}

	private string GetShipBehavior()
	{
		string[] allBehaviors;

		// The cases are labelled easy, medium, hard and brutal. Any value other than 0..2 falls to
		// the most active pair.
		switch (settings.shipDifficulty)
		{
		case 0: // easy: more stationary
			allBehaviors = new string[]{ "ROTATE", "ROTATE_NEAREST_SHIP" };
			break;
		case 1: // med: moves a bit
			allBehaviors = new string[]{ "DEFEND", "DEFEND_ROAM" };
			break;
		case 2: // hard:	moves closer
			allBehaviors = new string[]{ "DEFEND_ROAM", "MOVE_TO_SHIP_SMART" };
			break;
		case 3: // brutal: active
		default:
			allBehaviors = new string[]{ "MOVE_TO_SHIP", "MOVE_TO_SHIP_SMART" };
			break;
		}

		// Picks one of the two behaviours with equal chance from the enemy stream, so each call
		// also advances enemy placement.
		int choice = mapEnemyRand.Next (0, allBehaviors.Length);
		return allBehaviors[choice];
	}

	/// <summary>
	/// Runs after GeneratePlayer, so enemy units must also keep their distance from player units.
	/// Enemy locations avoid the player box only when enemyLocation is 8.
	/// </summary>
	private void GenerateEnemy()
	{
		for (int i = 0; i < settings.emitters; i++) 
		{
			MapEmitter em = new MapEmitter ();
			int x;
			int y;
			GetLocation (settings.enemyLocation, settings.playerLocation, out x, out y, true, 3, false);

			// The particle type is 1..3 and the pattern 0..2, because Next excludes its upper
			// bound.
			int particleType = mapEnemyRand.Next (1, 4);
			int enemyPattern = mapEnemyRand.Next (0, 3);

			int unitsPerShot = (enemyPattern == 2 ? 4 : 1);
			// Example: particle type 2 with pattern 2 gives 4 * 2 = 8. At difficulty 1 the rate is
			// 8 * 30 / 5 = 48.
			int particleCount = unitsPerShot * particleType;

			int rate;
			int maxParticles;
			if (settings.emitterDifficulty == 0) 
			{	// P-Wave
				rate = (particleCount*30/2);
				// Each difficulty's particle budget is shared evenly among the emitters. The loop
				// only runs when settings.emitters is positive, so the division never sees zero.
				maxParticles = (500 / settings.emitters);
			}
			else if (settings.emitterDifficulty == 1) 
			{ // Weak
				rate = (particleCount*30/5);
				maxParticles = (1000 / settings.emitters);
			}
			else if (settings.emitterDifficulty == 2) 
			{ // Medium
				rate = (particleCount*30/10);
				maxParticles = (1300 / settings.emitters);
			}
			else 
			{
				// Powerful
				rate = (particleCount*30/30);
				maxParticles = (2500 / settings.emitters);
			}

			em.cellX = x;
			em.cellY = y;
			em.enemy = true;
			em.productionInterval = rate;
			em.particleType = (particleType == 1 ? Particle.ParticleType.Normal : particleType == 2 ? Particle.ParticleType.Modified : Particle.ParticleType.BigBadSwarm);
			em.enemyPattern = (GravityWell.ENEMYPATTERN)enemyPattern;
			em.targetProbability = 90;
			em.emitterTargetProbability = 10;
			em.maxParticles = maxParticles;

			emitters.Add (em);
		}

		for (int i = 0; i < settings.stunnerSpawners; i++) 
		{
			MapStunnerSpawner e = new MapStunnerSpawner ();
			int x;
			int y;
			GetLocation (settings.enemyLocation, settings.playerLocation, out x, out y, true, 3, false);

			int count = mapEnemyRand.Next (1, 4); // 1, 2, or 3 stunners
			// The upper bound is +1 because Next excludes it, giving a first spawn between 3 and 6
			// minutes of ticks inclusive.
			int initialDelay = mapEnemyRand.Next (GameSpace.TICKS_PER_SECOND * 60 * 3, GameSpace.TICKS_PER_SECOND * 60 * 6 + 1);
			int delay = mapEnemyRand.Next (GameSpace.TICKS_PER_SECOND * 60 * 2, GameSpace.TICKS_PER_SECOND * 60 * 4 + 1);

			e.cellX = x;
			e.cellY = y;
			e.enemy = true;
			e.count = count;
			e.initialDelay = initialDelay; // first spawn time
			e.delay = delay; // interval between spawns

			stunnerSpawners.Add (e);
		}

		// Doppel spawners
		for (int i = 0; i < settings.doppelSpawners; i++) 
		{
			MapDoppelSpawner s = new MapDoppelSpawner ();
			int x;
			int y;
			GetLocation (settings.enemyLocation, settings.playerLocation, out x, out y, true, 3, false);

			// Ship Type
			string shipType = GetShipType (true);
			string shipBehavior = GetShipBehavior ();

			// How well armed & guarded?
			s.cellX = x;
			s.cellY = y;
			s.enemy = true;
			// Higher difficulty spawns sooner and more often. Example: doppelDifficulty 2 gives
			// initialDelay 3600, delay 600, two weapons, armour, energy 0.03 and recharge time 20.
			s.initialDelay = 1800 + (3-settings.doppelDifficulty)*1800;
			s.delay = 300 + (3-settings.doppelDifficulty)*300;
			s.shipType = shipType;
			s.shipBehavior = shipBehavior;
			s.weaponCount = settings.doppelDifficulty;
			s.hasArmor = (settings.doppelDifficulty > 1);
			s.intrinsicEnergyProduction = 0.01f + 0.01f * settings.doppelDifficulty;
			s.weaponRechargeTime = 40 - (settings.doppelDifficulty*10);

			doppelSpawners.Add (s);
		}

		for (int i = 0; i < settings.shipSpawners; i++) 
		{
			MapShipSpawner s = new MapShipSpawner ();
			int x;
			int y;
			GetLocation (settings.enemyLocation, settings.playerLocation, out x, out y, true, 3, false);

			// Ship Type
			string shipType = GetShipType(false);
			string shipBehavior = GetShipBehavior ();

			// How well armed & guarded?
			s.cellX = x;
			s.cellY = y;
			s.enemy = true;
			// Example: shipDifficulty 1 gives initialDelay 5400, delay 900 and intrinsic energy
			// 0.3.
			s.initialDelay = 1800 + (3-settings.shipDifficulty)*1800;
			s.delay = 300 + (3-settings.shipDifficulty)*300;
			s.shipType = shipType;
			s.shipBehavior = shipBehavior;
			s.intrinsicEnergyProduction = 0.1f + settings.shipDifficulty * 0.2f;

			shipSpawners.Add (s);
		}

		// Energy Sources
		for (int i = 0; i < settings.enemyEnergySources; i++) 
		{
			MapEnergySource en = new MapEnergySource ();
			int x;
			int y;
			// Enemy energy sources may sit on land and need a wider gap (8 cells) from placed
			// units than other enemy units.
			GetLocation (settings.enemyLocation, settings.playerLocation, out x, out y, false, 8, false);

			// How much energy - 1-2 ?
			int energyRate = mapEnemyRand.Next(1, 3);

			en.cellX = x;
			en.cellY = y;

			// When enemyMinesBuilt is 0, enemyAndBuilt keeps its default of false.
			if (settings.enemyMinesBuilt != 0)
			{
				en.enemyAndBuilt = true; // Enemy mines are out there
			}

			en.energyRate = energyRate; 

			energySources.Add (en);
		}

	}
		
	// add the brontosaurus and the amplifier
	private void GeneratePlayer()
	{	
		// Energy Sources
		for (int i = 0; i < settings.energySources; i++) 
		{
			// Player units are placed first, each in playerLocation's box with the wider border.
			// Only player emitters require open land.
			MapEnergySource en = new MapEnergySource ();
			int x;
			int y;
			GetLocation (settings.playerLocation, settings.enemyLocation, out x, out y, false, 8, true);

			// How much energy?
			int energyRateLow = settings.energySourceRate-1;
			if (energyRateLow < 0)
				energyRateLow = 0;
			int energyRateHigh = settings.energySourceRate+1;
			// The rate spans energySourceRate ±1 inclusive, with the low end clamped at 0.
			// Example: a rate of 3 gives 2..4, and a rate of 0 gives 0..1.
			int energyRate = mapPlayerRand.Next(energyRateLow, energyRateHigh+1);


			en.cellX = x;
			en.cellY = y;
			en.energyRate = energyRate;
			energySources.Add (en);
		}

		// Amp Gems
		for (int i = 0; i < settings.ampGems; i++) 
		{
			MapAmpGem gem = new MapAmpGem ();
			int x;
			int y;
			GetLocation (settings.playerLocation, settings.enemyLocation, out x, out y, false, 3, true);

			gem.cellX = x;
			gem.cellY = y;
			ampGems.Add (gem);
		}

		// Energy Pods
		for (int i = 0; i < settings.energyPods; i++) 
		{
			MapEnergyPod pod = new MapEnergyPod ();
			int x;
			int y;
			GetLocation (settings.playerLocation, settings.enemyLocation, out x, out y, false, 3, true);
			
			pod.cellX = x;
			pod.cellY = y;
			energyPods.Add (pod);
		}

		// Player emitters
		for (int i = 0; i < settings.playerEmitters; i++) 
		{
			MapEmitter em = new MapEmitter ();
			int x;
			int y;
			GetLocation (settings.playerLocation, settings.enemyLocation, out x, out y, true, 3, true);

			// These draws come from mapEnemyRand, not mapPlayerRand, so the number of player
			// emitters changes what the enemy stream later gives to enemy units.
			int particleType = mapEnemyRand.Next (1, 4);
			int enemyPattern = mapEnemyRand.Next (0, 3);

			int unitsPerShot = (enemyPattern == 2 ? 4 : 1);
			int particleCount = unitsPerShot * particleType;

			int rate;
			int maxParticles;
			int terminationTime = 3600;

			if (settings.playerEmitterRate <= 0)
			{
				// otherwise we get overly weak field..
				rate = 30; 
			}
			else {
				// Larger values mean slower emission. Small values mean large forces. (Seems backwards, but ...)
				rate = Mathf.RoundToInt (30f / settings.playerEmitterRate);
			}

			rate *= particleCount;

			// Runs only inside the loop, so playerEmitters is at least 1 here.
			maxParticles = 750 / settings.playerEmitters;
			
			em.cellX = x;
			em.cellY = y;
			em.enemy = false;
			em.productionInterval = rate;
			em.particleType = (particleType == 1 ? Particle.ParticleType.Normal : particleType == 2 ? Particle.ParticleType.Modified : Particle.ParticleType.BigBadSwarm);
			em.enemyPattern = (GravityWell.ENEMYPATTERN)enemyPattern;
			// Zero targeting values distinguish player emitters from the 90/10 used for enemy
			// emitters.
			em.targetProbability = 0;
			em.emitterTargetProbability = 0;
			em.maxParticles = maxParticles;
			em.terminationTime = terminationTime;

			emitters.Add (em);
		}

		// Amp Factory - should be generated after ALL player stuff.. 
		if (settings.ampGemFactory > 0) {
			MapAmpGemFactory fact = new MapAmpGemFactory ();
			int x;
			int y;
			// Placed after the player emitters, so its distance check includes them. maxGems takes
			// the setting's value directly.
			GetLocation (settings.playerLocation, settings.enemyLocation, out x, out y, false, 3, true);
			
			fact.cellX = x;
			fact.cellY = y;
			fact.maxGems = settings.ampGemFactory;
			ampGemFactories.Add (fact);
		}

	}

	/// <summary>
	/// A multiplier above 1 moves each channel toward 1.0 by the fraction multiplier - 1; a
	/// multiplier of 1 or less scales the channel. Example: red 0.4 with multiplier 1.5 becomes 0.4
	/// + 0.6 * 0.5 = 0.7. Results are capped at 1, and alpha is not touched.
	/// </summary>
	public static void ColorTransformPixel(ref Color c, float multiplier)
	{
		float newR;
		float newG;
		float newB;
		if (multiplier > 1.0f) {
			float colorLerp = multiplier - 1.0f; 
			newR = c.r + (1.0f - c.r) * colorLerp;
			newG = c.g + (1.0f - c.g) *	colorLerp;
			newB = c.b + (1.0f - c.b) * colorLerp;
			if (newR > 1.0f)
				newR = 1.0f;
			if (newG > 1.0f)
				newG = 1.0f;
			if (newB > 1.0f)
				newB = 1.0f;
		} else {
			newR = c.r * multiplier;
			if (newR > 1.0f)
				newR = 1.0f;
			newG = c.g * multiplier;
			if (newG > 1.0f)
				newG = 1.0f;
			newB = c.b * multiplier;
			if (newB > 1.0f)
				newB = 1.0f;
		}

		// apply new color
		c.r = newR;
		c.g = newG;
		c.b = newB;

	}

	/// Generate a color map that fits onto a UI "Image" with a preserved aspect ratio
	public Texture2D GeneratePreviewTexture (FilterMode fm=FilterMode.Trilinear)
	{
		// Requires Refresh to have filled landData, plasmaData and both structure grids. Texture
		// pixel (x, y) maps to the grid cell at the same index.
		int width = settings.mapWidth;
		int height = settings.mapHeight;

		Texture2D tex = new Texture2D (width, height, TextureFormat.ARGB32, false);
		tex.wrapMode = TextureWrapMode.Clamp;
		tex.filterMode = fm;

		for (int y = 0; y < height; y++) 
		{
			for (int x = 0; x < width; x++) 
			{
				// Land 
				int landLevel = landData [x + y * settings.mapWidth];

				Color c;
				if (landLevel == 0) {

					// Plasma
					int plasmaLevel = plasmaData [x + y * settings.mapWidth];
					if (plasmaLevel != 0)
					{
						// Values above 10 are the enemy plasma code 11 and are shown red; player
						// plasma (1) is shown blue.
						if (plasmaLevel > 10)
						{
							c = new Color (0.7f, 0f, 00f, 1.0f);
						}
						else
						{
							c = new Color (0f, 0f, 0.7f, 1.0f);
						}
					}
					else
					{
						c = new Color (0f, 0f, 0f, 1.0f);
					}
					int struc = playerStrucData [x + y * settings.mapWidth];
					// A player structure takes precedence; an enemy structure tint applies only
					// when no player structure is on the cell. Channels can go past 1.0 here.
					if (struc != 0) 
					{
						c = new Color (c.r + 0.3f, c.g + 0.3f, c.b + 1.0f, c.a);

					} 
					else 
					{
						// enemy lasers?
						struc = enemyStrucData [x + y * settings.mapWidth];
						if (struc != 0)
							c = new Color (c.r + 1.0f, c.g + 0.3f, c.b + 0.3f, c.a);
					}
				} 
				else 
				{
					// Samples one pixel from a horizontal strip, 261 pixels apart per land level.
					// Level 1 reads x = 3 and level 5 reads x = 1047. The multiplier then
					// brightens it: 1.0 for level 1 up to 2.0 for level 5, which is pure white.
					int landX = 3 + (261 * (landLevel - 1));
					int landY = 3;

					// get land color pixel from land texture strip
					c = manager.landTextureStrip.GetPixel (landX, landY);
					ColorTransformPixel (ref c, (1 + (landLevel - 1) / 4.0f));
				}

				tex.SetPixel (x, y, c);
			}
		}

		// Next we need to do overlays
		Color[] energySourcePixels = manager.previewEnergySourceIcon.GetPixels ();
		Color[] enemyEnergyPixels = manager.previewEnemyEnergyMineIcon.GetPixels ();
		Color[] ampGemPixels = manager.previewAmpGemIcon.GetPixels ();
		Color[] ampGemFactoryPixels = manager.previewAmpGemFactoryIcon.GetPixels ();
		Color[] energyPodPixels = manager.previewEnergyPodIcon.GetPixels ();
		Color[] emitterPixels = manager.previewEmitterIcon.GetPixels ();
		Color[] playerEmitterPixels = manager.previewPlayerEmitterIcon.GetPixels ();
		Color[] stunnerSpawnerPixels = manager.previewStunnerSpawnerIcon.GetPixels ();
		Color[] doppelPixels = manager.previewDoppelSpawnerIcon.GetPixels ();
		Color[] shipPixels = manager.previewShipSpawnerIcon.GetPixels ();
			
		// Energy sources (of each type)			
		int iconWidth = 11; // icons are 11 pixels wide
		// Subtracting half the width (5) centres each 11-pixel icon on its cell.
		int halfIconWidth = iconWidth / 2;
		// Icons are merged into one CPU-side pixel array and written back once, instead of pixel
		// by pixel. Later overlays draw over earlier ones, so emitters end up on top.
		Color[] pixels = tex.GetPixels ();
		foreach (MapEnergySource enSource in energySources)
		{
			MergePixels (enSource.cellX-halfIconWidth, enSource.cellY-halfIconWidth, tex.width, iconWidth, energySourcePixels, pixels);
			// Built enemy mines draw their icon over the energy source icon at the same spot.
			if (enSource.enemyAndBuilt)
			{
				// blend the enemy grav mine onto the energy source
				MergePixels (enSource.cellX-halfIconWidth, enSource.cellY-halfIconWidth, tex.width, iconWidth, enemyEnergyPixels, pixels);
			}
		}

		// Energy Pods
		foreach (MapEnergyPod pod in energyPods)
		{
			MergePixels (pod.cellX-halfIconWidth, pod.cellY-halfIconWidth, tex.width, iconWidth, energyPodPixels, pixels);
		}

		// Amp Gems
		foreach (MapAmpGem gem in ampGems)
		{
			MergePixels (gem.cellX-halfIconWidth, gem.cellY-halfIconWidth, tex.width, iconWidth, ampGemPixels, pixels);
		}

		// Amp Gem Factory
		foreach (MapAmpGemFactory factory in ampGemFactories)
		{
			MergePixels (factory.cellX-halfIconWidth, factory.cellY-halfIconWidth, tex.width, iconWidth, ampGemFactoryPixels, pixels);
		}

		// Stunner Spawner
		foreach (MapStunnerSpawner ss in stunnerSpawners)
		{
			MergePixels (ss.cellX-halfIconWidth, ss.cellY-halfIconWidth, tex.width, iconWidth, stunnerSpawnerPixels, pixels);
		}

		foreach (MapDoppelSpawner ds in doppelSpawners)
		{
			MergePixels (ds.cellX-halfIconWidth, ds.cellY-halfIconWidth, tex.width, iconWidth, doppelPixels, pixels);
		}

		foreach (MapShipSpawner ss in shipSpawners)
		{
			MergePixels (ss.cellX-halfIconWidth, ss.cellY-halfIconWidth, tex.width, iconWidth, shipPixels, pixels);
		}


		// Emitters
		foreach (MapEmitter em in emitters)
		{
			if (em.enemy)
			{
				MergePixels (em.cellX-halfIconWidth, em.cellY-halfIconWidth, tex.width, iconWidth, emitterPixels, pixels);
			}
			else
			{
				MergePixels (em.cellX-halfIconWidth, em.cellY-halfIconWidth, tex.width, iconWidth, playerEmitterPixels, pixels);
			}
		}

		tex.SetPixels (pixels);
		// Passing false skips mipmap updates; the texture was created without mipmaps.
		tex.Apply(false); // Upload the changes

		Resources.UnloadUnusedAssets ();
		GC.Collect ();

		return tex;
	}

	/// <summary>
	/// Alpha-blends an icon onto a row-major destination array at (dstX, dstY), skipping any icon
	/// pixel that falls outside it. The icon height is derived from its length divided by srcW.
	/// Example: an icon centred at cell (2,2) starts at -3, so its first three columns and rows are
	/// skipped.
	/// </summary>
	private void MergePixels(int dstX, int dstY, int dstW, int srcW, Color[] srcPixels, Color[] dstPixels)
	{
		int dstH = dstPixels.Length / dstW;
		for (int srcIndex = 0; srcIndex < srcPixels.Length; srcIndex++) 
		{
			int x = srcIndex % srcW;
			int y = srcIndex / srcW;

			if ((dstX + x) >= 0 && (dstX + x) < dstW && (dstY + y) >= 0 && (dstY + y) < dstH) {

				int i = dstX + x + ((dstY + y) * dstW);

				// overlay only changes the color if it has an alpha
				Color c = srcPixels [srcIndex];
				// Source alpha is the blend weight: 0 keeps the map pixel, and 1 replaces it. The
				// result is then stored fully opaque.
				Color mc = Color.Lerp (dstPixels [i], c, c.a);
				dstPixels [i] = new Color (mc.r, mc.g, mc.b, 1.0f);
			}
		}
	}

}
