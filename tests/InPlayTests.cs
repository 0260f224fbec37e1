/*
 * Runs a mission one tick per frame and checks what its parts produce: emitters spawning particle
 * groups, bonds and stunners, the force field wells add and take back, ships built from the build
 * list, the character panel and pool, pooled explosion effects and the ship pickup editor. Mission
 * resets the host and the GameSpace statics, builds a 128x128 scene and waits two frames until it
 * reports loaded. Press then adds a build button, gives it one frame for Start and presses it.
 * Each test builds its own mission first, and most end by asserting that the host logged no
 * errors.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using P = GravityWell.ENEMYPATTERN;

/// <summary>In play: emitters, ships from the build list, characters, effects and ship pickups, in a running mission.</summary>
public class InPlayTests {
	/// <summary>An empty 128x128 mission in the game scene, loaded; from now on each frame is one tick.</summary>
	internal static GameSpace Mission(bool edit = false) {
		// Every static is set here rather than taken from the last test, since the Ship8 and
		// pickup tests build edit-mode missions and leave editMode set.
		EngineHost.Reset();
		GameSpace.fileToLoad = null;
		GameSpace.proceduralMap = null;
		GameSpace.editMode = edit;
		GameSpace.GRID_WIDTH = 128;
		GameSpace.GRID_HEIGHT = 128;
		GameSpace gs = GameScene.Build();
		// Two frames pass before loaded turns true; the assert stops a test from running against a
		// half-built scene.
		TestSetup.Frames(2);
		Assert.True(gs.loaded);
		return gs;
	}

	/// <summary>A design of this type on the build list (its Start has run), pressed once.</summary>
	internal static BuildShipButton Press(GameSpace gs, string type) {
		BuildShipButton b = gs.buildPanel.AddBuildButton();
		b.shipType = type;
		// The design takes effect through Start, so shipType must be set before this frame and the
		// press must come after it.
		TestSetup.Frames(1);
		b.OnPointerDown(new PointerEventData());
		return b;
	}

	/// <summary>
	/// Counts particles in use as the pool size less the quads still free on quadStack; for
	/// example, 1000 slots with 996 free gives 4.
	/// </summary>
	static int Live(GameSpace gs) => gs.particles.MAX_PARTICLES - gs.particles.quadStack.Count;
	/// <summary>
	/// Empty slots in the particle array are null, so only filled ones are returned.
	/// </summary>
	static Particle[] Particles(GameSpace gs) => gs.particles.particles.Where(p => p != null).ToArray();
	static int Bonds() => global::Bonds.instance.bonds.Count;
	/// <summary>
	/// Adds up |x| + |y| of every vector in the hidden force field, so the total is zero only when
	/// every well's field has been taken away.
	/// </summary>
	static float FieldSize() => Fields.instance.invisibleForceVectorField.Sum(v => Mathf.Abs(v.x) + Mathf.Abs(v.y));

	[Fact]
	public void EmitterSpawnsAfterItsDelayFiresStunnersAndFlipsOrDies() {
		GameSpace gs = Mission();
		CommandModule cm = Press(gs, "Ship0").commandModule;
		// The emitter sits three cells right of the ship, so the stunner and the targeted particle
		// have a short way to go, and the ship stays in recall range until it is moved away below.
		GravityWell w = gs.gameControls.CreateEmitter(cm.cellX + 3, cm.cellY);
		w.enemyPattern = P.BOX;
		(w.initialDelay, w.productionInterval, w.shipTargetProbability) = (5, 10, 100);
		(w.stunnerWaveCount, w.stunnerWaveInitialDelay, w.stunnerWaveDelay, w.hasField) = (1, 8, 0, true);
		// With initialDelay 5, nothing exists after five ticks, and the first BOX of four
		// particles and six bonds appears on the sixth.
		TestSetup.Frames(5);
		Assert.Equal(0, Live(gs));
		TestSetup.Frames(1);
		Assert.Equal((4, 6), (Live(gs), Bonds()));
		// Every spawned particle starts with 20 plasma, and shipTargetProbability 100 makes
		// exactly one of the group aim at the ship.
		Assert.All(Particles(gs), p => Assert.Equal(20, p.plasma));
		Assert.Single(Particles(gs), p => p.target == cm);
		Assert.Equal("Stunner\n[1 in 0.1 sec]", gs.inGameCanvas.GetComponentInChildren<Text>().text);
		Assert.True(w.recallChildParticles && w.recallRing.activeSelf);

		// The stunner wave's initial delay of 8 is met here, 5 + 1 + 2 ticks after the emitter was
		// made.
		TestSetup.Frames(2);
		Stunner s = gs.units.OfType<Stunner>().Single();
		Assert.True(s.enemy && s.target == cm);
		// Within 20 ticks the stunner crosses the three cells, stuns the ship and is marked dead.
		TestSetup.Frames(20);
		Assert.True(cm.stunTicks > 0 && s.dead);

		// Moving the ship to cell 100,100 takes it out of recall range, and one tick later the
		// recall flag and ring are both off.
		cm.SetPosition(new Vector3(100, 100, 0) * GameSpace.GRID_SIZE);
		TestSetup.Frames(1);
		Assert.False(w.recallChildParticles || w.recallRing.activeSelf);

		AudioController.played.Clear();
		// With latheFlips set, damage converts the well instead of harming it. The first Damage(5)
		// returns false and turns the well friendly, so enemy is false and the short-circuit goes
		// on. The second hit turns it back into an enemy with full health.
		w.latheFlips = true;
		Assert.False(w.Damage(5) || w.enemy || w.Damage(5));
		Assert.True(w.enemy && w.health == w.maxHealth && !w.dead);
		Assert.Equal(new[] { "EmitterFlippedGood", "EmitterFlippedBad" }, AudioController.played);
		Assert.Equal(new[] { "ENEMY EMITTER CONVERTED", "EMITTER CONVERTED" }, GameEventManager.instance.events.Select(e => e.text).TakeLast(2));
		w.latheFlips = false;
		// Without flipping, the same 5 damage kills it: Damage returns true, the well leaves
		// gs.emitters, its field drops to zero, and the explosion sound, effect and event follow.
		Assert.True(w.Damage(5) && w.dead && gs.emitters.Count == 0);
		Assert.Equal(0, FieldSize());
		Assert.Equal("GiantExplosion", AudioController.played.Last());
		Assert.NotNull(GameObject.Find("GiantExplosion(Clone)"));
		Assert.Equal("EMITTER DESTROYED", GameEventManager.instance.events.Last().text);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void EachSpawnPatternMakesItsParticlesAndBonds() {
		// pattern: particles and bonds after one spawn, after two, and particles with a target after two
		var cases = new (P, int, int, int, int, int)[] {
			(P.SINGLE, 1, 0, 2, 0, 2), (P.CHAIN, 1, 0, 2, 1, 1),
			(P.BOX, 4, 6, 8, 12, 2), (P.CENTI, 3, 3, 6, 7, 1),
			(P.BAR, 8, 16, 16, 32, 2), (P.WHEEL, 5, 8, 10, 16, 2) };
		// Each pattern gets a fresh mission, so counts do not carry over. Chains are fixed at
		// length 4, and productionInterval 3 puts the second spawn three ticks after the first.
		// For example, BOX gives 4 particles and 6 bonds, then 8 and 12, with one targeted
		// particle per group.
		foreach (var (pattern, p1, b1, p2, b2, targeted) in cases) {
			GameSpace gs = Mission();
			CommandModule cm = Press(gs, "Ship0").commandModule;
			GravityWell w = gs.gameControls.CreateEmitter(60, 60);
			w.enemyPattern = pattern;
			w.productionInterval = 3;
			w.minChainLength = w.maxChainLength = 4;
			TestSetup.Frames(1);
			Assert.Equal((p1, b1), (Live(gs), Bonds()));
			TestSetup.Frames(3);
			Assert.Equal((p2, b2), (Live(gs), Bonds()));
			Assert.Equal(targeted, Particles(gs).Count(p => p.target == cm));
			// particleCreationCount counts every particle the well made; here it equals those
			// alive, since none has died.
			Assert.Equal(p2, w.particleCreationCount);
		}
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void SpawningKeepsToTheReserveTheMaximumAndTheChainsReachAndCap() {
		GameSpace gs = Mission();
		GravityWell w = gs.gameControls.CreateEmitter(60, 60);
		// A MAX_PARTICLE_COUNT of 3 holds the well at three particles however many ticks pass.
		w.MAX_PARTICLE_COUNT = 3;
		TestSetup.Frames(5);
		Assert.Equal(3, Live(gs));
		w.MAX_PARTICLE_COUNT = 10;
		// Setting the reserve to the number of free quads leaves nothing above the reserve, so
		// even with the cap raised to 10 no more particles spawn.
		gs.particleCountReserve = gs.particles.quadStack.Count;
		TestSetup.Frames(2);
		Assert.Equal(3, Live(gs));

		gs = Mission();
		w = gs.gameControls.CreateEmitter(60, 60);
		w.enemyPattern = P.CHAIN;
		w.minChainLength = w.maxChainLength = 2;
		// a chain holds cap + 1 links: four particles, three bonds, then a new chain
		TestSetup.Frames(5);
		Assert.Equal((5, 3), (Live(gs), Bonds()));
		// The newest particle, the one with the highest UID, is moved 100 units away. The sixth
		// particle then arrives without a new bond, and a fourth bond appears only one tick later.
		Particles(gs).OrderBy(p => p.UID).Last().position += new Vector3(100, 0, 0);
		TestSetup.Frames(1);
		Assert.Equal((6, 3), (Live(gs), Bonds()));
		TestSetup.Frames(1);
		Assert.Equal(4, Bonds());

		// A bar of n rungs is centred on its own n: the first rung stands n/2 bond lengths right of the well.
		gs = Mission();
		w = gs.gameControls.CreateEmitter(60, 60);
		(w.enemyPattern, w.minChainLength, w.maxChainLength) = (P.BAR, 2, 9);
		UnityEngine.Random.InitState(1);
		TestSetup.Frames(1);
		Particle[] bar = Particles(gs);
		// A rung count between 2 and 9 is drawn with seed 1. With two particles per rung, n is
		// bar.Length / 2, and a first rung n/2 bond lengths right of the well gives Length / 4.
		// For example, 6 particles make 3 rungs, which puts the first rung 1.5 bond lengths right.
		Assert.Equal(w.transform.position.x + w.BOND_DISTANCE * bar.Length / 4f, bar.Max(p => p.position.x), 0.5f);
	}

	[Fact]
	public void FieldIsTakenBackExactlyAndClonesCopyTheWell() {
		GameSpace gs = Mission();
		GravityWell w = gs.gameControls.CreateEmitter(40, 40);
		Vector3[] f = Fields.instance.invisibleForceVectorField;
		w.hasField = true;
		// The field is indexed x + y * 128. Three cells right of the well it points back towards
		// it at -0.05, and eight cells right it is untouched.
		Assert.Equal(-0.05f, f[43 + 40 * 128].x, 6);
		Assert.Equal(Vector3.zero, f[48 + 40 * 128]);
		// Keeps a copy of the field holding this one well's share, to check later that the clone's
		// share is taken back exactly.
		Vector3[] one = (Vector3[])f.Clone();

		(w.enemyPattern, w.productionInterval, w.stunnerWaveCount, w.latheFlips, w.particleHealth, w.recallRange) = (P.WHEEL, 7, 3, true, 2.5f, 9);
		GravityWell c = (GravityWell)w.CreateClonedUnit(44, 40);
		// CreateClonedUnit places the clone; CloneUnitSettings then copies the pattern, timings,
		// wave count, health, range and the field and flip flags.
		w.CloneUnitSettings(c);
		Assert.Equal((44, 40, P.WHEEL, 7, 3, 2.5f, 9), (c.gameSpaceX, c.gameSpaceY, c.enemyPattern, c.productionInterval, c.stunnerWaveCount, c.particleHealth, c.recallRange));
		Assert.True(c.hasField && c.latheFlips && c.enemy);
		Assert.NotEqual(one, f);
		c.DestroyUnit(true);
		// Destroying the clone leaves the field within 1e-6 of the copy, so its share was
		// subtracted just as it was added.
		Assert.True(one.Zip(f, (a, b) => (a - b).magnitude).Max() < 1e-6f);
		w.hasField = false;
		Assert.True(FieldSize() < 1e-6f);
		w.hasField = true;
		w.DestroyUnit();
		Assert.True(FieldSize() < 1e-6f);
	}

	[Fact]
	public void PressingADesignBuildsItsShipAndTheButtonFollowsIt() {
		GameSpace gs = Mission();
		BuildShipButton b = Press(gs, "Ship0");
		CommandModule cm = b.commandModule;
		Assert.True(cm.buildShipButton == b && b.character.inUse && cm.shipPlan is Ship0 && cm.totalHullSize == 41);
		// the info panel promises half the cost in seconds: 30 ticks a second
		Assert.Equal(ShipPlan.GetCommandModuleBuildCostFromPlan(Ship0.shipPlan), cm.BUILD_COST);
		// Half the cost in seconds at 30 ticks a second is BUILD_COST * 15 ticks, and half of that
		// reads 50%. For example, a cost of 40 is 300 of 600 ticks.
		TestSetup.Frames(cm.BUILD_COST * 15 / 2);
		Assert.Equal("50%", b.cmtext.text);
		TestSetup.Frames(cm.BUILD_COST * 15 / 2);
		Assert.False(cm.isBuilding || b.cmtext.gameObject.activeSelf);
		Assert.True(b.hulltext.gameObject.activeSelf && b.energySlider.gameObject.activeSelf);
		Assert.Equal("0%", b.hulltext.text);
		Assert.Equal(Color.green, b.image.color);
		// Ticks counted from here feed the energy total checked once the hull and modules are
		// done.
		int builtTick = gs.tickCount;

		b.OnPointerDown(new PointerEventData());
		Assert.True(cm.selected && gs.gameControls.selectedUnit == cm);
		// The second press selects the ship and moves the map camera to its x.
		Assert.Equal(cm.transform.position.x, gs.inputManager.mapCamera.transform.position.x);

		b.OnPointerEnter(null);
		// 60 ticks of hovering bring up the info panel for this button.
		TestSetup.Frames(60);
		ShipInfo info = gs.gameControls.shipInfoPanel;
		Assert.True(info.gameObject.activeSelf && info.buildShipButton == b);
		Assert.Equal("Energy:", info.infoLabelText.text);
		int built = cm.scannedHullCount - cm.hullToBuildCount;
		// Hull is shown as sections built out of 41 with a whole percent. For example, 10 built
		// shows 10/41 (24%), since 1000 / 41 rounds down.
		Assert.Equal(built + "/41 (" + built * 100 / 41 + "%)", info.info2Text.text);
		Assert.Equal(new Color32(255, 0, 0, 255), info.hullDisplay.GetQuadColor(0, 1));
		b.OnPointerExit(null);
		TestSetup.Frames(1);
		Assert.False(info.gameObject.activeSelf);
		// The setting is saved and put back so later tests see its old value; with it on,
		// ShowHilight alone opens the panel.
		bool setting = GameSettings.shipInfoOnMouseOver;
		GameSettings.shipInfoOnMouseOver = true;
		b.ShowHilight();
		TestSetup.Frames(1);
		GameSettings.shipInfoOnMouseOver = setting;
		Assert.True(info.gameObject.activeSelf && info.buildShipButton == b);

		// Then the hull and the modules are built, each at its cost, from the energy the ship takes in.
		HullSection[] hull = cm.shipPlan.GetHullSections().Cast<HullSection>().Where(h => h != null).ToArray();
		Func<Module[]> modules = () => gs.units.OfType<Module>().Where(m => m.plan == cm.shipPlan && m != cm).ToArray();
		Func<bool> complete = () => hull.All(h => !h.isBuilding && !h.dead) && modules().Length == cm.shipPlan.modules.Count && modules().All(m => !m.isBuilding);
		// Allows up to 3000 ticks for every hull section and module to finish.
		for (int i = 0; i < 3000 && !complete(); i++) TestSetup.Frames(1);
		Assert.True(complete());
		// Energy taken in is ticks times RECEIVE_RATE, less what is still stored. It must equal
		// the hull and module costs within 0.15.
		float spent = (gs.tickCount - builtTick) * cm.packReceiverModule.RECEIVE_RATE - cm.energyStore;
		Assert.Equal(hull.Sum(h => h.buildCost) + modules().Sum(m => m.BUILD_COST), spent, 0.15f);

		// A design's own textures go with it to the ship it builds.
		BuildShipButton custom = gs.buildPanel.AddBuildButton();
		(custom.shipType, custom.customTexture, custom.customBumpMapTexture) = ("Ship2", new byte[] { 1 }, new byte[] { 2 });
		TestSetup.Frames(1);
		custom.OnPointerDown(new PointerEventData());
		ShipPlan plan = custom.commandModule.shipPlan;
		// The tuple compares the arrays by reference, so the plan holds the button's own texture
		// arrays.
		Assert.Equal((custom.customTexture, custom.customBumpMapTexture), (plan.customTexture, plan.customBumpMapTexture));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void Ship8IsPrebuiltItsHullTurnsWithItAndCutOffHullIsDestroyed() {
		GameSpace gs = Mission();
		BuildShipButton b = Press(gs, "Ship8");
		CommandModule cm = b.commandModule;
		ShipPlan plan = cm.shipPlan;
		// Ship8 comes fully built: no crew member, no hull left to build, and its HQ counted as
		// built.
		Assert.True(b.character == null && !cm.isBuilding && cm.shipPlan.HasBuiltHQ() && cm.hullToBuildCount == 0);
		// The texture is 13 x 11 cells of 16 pixels, made twice as tall. ScanHull then finds all
		// 13 x 11 = 143 sections reached and none to build.
		Assert.Equal((13 * 16, 11 * 16 * 2), (cm.hullTexture.width, cm.hullTexture.height));
		Assert.Empty(plan.ScanHull(out float e, out bool[,] scanned, out int n));
		Assert.Equal(143, n);

		cm.transform.eulerAngles = new Vector3(0, 0, 90);
		TestSetup.Frames(1);
		HullSection[,] hs = plan.GetHullSections();
		Vector3 d = hs[plan.commandModuleX + 2, plan.commandModuleY].position - cm.transform.position;
		// Turned 90 degrees, the section two cells right of the command module sits two cells
		// above it after one tick.
		Assert.True((d - new Vector3(0, 2 * GameSpace.GRID_SIZE, 0)).magnitude < 1e-4f);

		Assert.Equal(7, gs.units.OfType<Module>().Count(m => m.plan == plan));
		for (int y = 0; y < 11; y++) {
			// Destroying column 5 in every row cuts the hull in two.
			hs[5, y].DestroyHullSection(false, false);
		}
		// the walk stops at the cut: columns 0..5 reached, the cut's 11 sections to build (2 armour at 3, 9 hull at 1)
		Assert.Equal(11, plan.ScanHull(out e, out scanned, out n).Count);
		Assert.Equal((15f, 66), (e, n));
		TestSetup.Frames(2);
		// Of the 143 sections, the 11 destroyed plus the 77 beyond the cut (143 - 66) die, 88 in
		// all, and only 2 of the 7 modules survive.
		Assert.Equal(88, hs.Cast<HullSection>().Count(h => h.dead));
		Assert.Equal(2, gs.units.OfType<Module>().Count(m => m.plan == plan && !m.dead));
		Assert.False(cm.shipPlan.HasBuiltHQ());
		// An unbuilt HQ turns the button orange.
		Assert.Equal(new Color(1f, 0.5f, 0), b.image.color);

		// a second Ship8 is refused unless the mission was won, or in the map editor
		BuildShipButton second = Press(gs, "Ship8");
		Assert.Null(second.commandModule);
		gs.missionStats.complete = gs.missionStats.completeVictory = true;
		second.OnPointerDown(new PointerEventData());
		// Once the mission is won, the same button builds a second HQ ship, and the count reaches
		// 2.
		Assert.Equal(2, gs.headquartersShipBuiltCount);
		gs = Mission(true);
		Press(gs, "Ship8");
		// In edit mode, two presses in a row both build.
		Assert.NotNull(Press(gs, "Ship8").commandModule);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void DeletingTheDesignTheEditorHoldsMovesItToShip99() {
		GameSpace gs = Mission();
		gs.buildPanel.AddBuildButton().shipType = "Ship1";
		BuildShipButton b = gs.buildPanel.AddBuildButton();
		b.shipType = "Ship3";
		TestSetup.Frames(1);
		Character ch = b.character;
		gs.openingPanel.gameObject.SetActive(true);
		b.OnPointerDown(new PointerEventData());
		// With the opening panel up, pressing a design hands the button to the loadout editor
		// instead of building a ship.
		Assert.Same(b, gs.openingPanel.elop.buildShipContainer);
		TestSetup.Frames(1);
		Assert.True(b.deleteButton.gameObject.activeSelf);
		b.deleteButton.onClick.Invoke();
		TestSetup.Frames(1);
		Assert.Equal(new[] { "Ship1" }, gs.buildPanel.buildShipButtons.Select(x => x.shipType));
		// After a frame, the deleted button is a destroyed Unity object that compares equal to
		// null, and its crew member is back in the pool.
		Assert.True(b == null && !ch.inUse);
		Assert.Equal("Ship99", gs.openingPanel.elop.shipType);
		Assert.Same(gs.openingPanel.elop, gs.openingPanel.elop.buildShipContainer);
	}

	[Fact]
	public void TheSelectedShipsPersonIsShownAndThePoolHandsEachOutOnce() {
		GameSpace gs = Mission();
		BuildShipButton b = Press(gs, "Ship0");
		BuildShipButton hq = Press(gs, "Ship8");
		CharacterPanel panel = gs.gameControls.characterPanel;
		Character c = b.character;
		// Two one-pixel sprites go into the pool's arrays at this character's own slots, so the
		// panel can only be showing this person when they appear.
		Sprite head = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		Sprite body = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		(c.female ? gs.characters.females : gs.characters.males)[c.person] = head;
		(c.female ? gs.characters.femaleUniforms : gs.characters.maleUniforms)[(int)c.rank] = body;
		TestSetup.Frames(1);
		Assert.False(panel.gameObject.activeSelf);
		b.OnPointerDown(new PointerEventData());
		TestSetup.Frames(1);
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal((head, body), (panel.characterHead.sprite, panel.characterBody.sprite));
		Assert.Equal(c.GetRankString() + "\n" + c.GetName(), panel.characterText.text);
		// Shown again each frame, the same person is not redrawn.
		panel.characterHead.sprite = null;
		TestSetup.Frames(1);
		Assert.Null(panel.characterHead.sprite);
		(b.commandModule.selected, hq.commandModule.selected) = (false, true);
		// After the HQ ship, which has no crew member, is selected, one tick hides the panel.
		TestSetup.Frames(1);
		Assert.False(panel.gameObject.activeSelf);
		b.OnPointerDown(new PointerEventData());
		TestSetup.Frames(1);
		// Re-selecting the first ship draws the person again.
		Assert.Same(head, panel.characterHead.sprite);
		gs.gameControls.Cancel(true);
		Assert.False(panel.gameObject.activeSelf);

		Characters pool = Mission().characters;
		Character[] all = Enumerable.Range(0, 24).Select(i => pool.GetCharacter()).ToArray();
		// The pool hands out 24 different people and then returns null once empty; a returned
		// person is the next one handed out.
		Assert.Equal(24, all.Select(x => (x.female, x.person)).Distinct().Count());
		Assert.Null(pool.GetCharacter());
		pool.ReturnCharacter(all[5]);
		Assert.Same(all[5], pool.GetCharacter());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ADestroyedHullSectionExplodesAndTheEffectGoesBackToItsPoolAfterItsClip() {
		GameSpace gs = Mission();
		CommandModule cm = Press(gs, "Ship8").commandModule;
		gs.paused = true;
		HullSection hs = cm.shipPlan.GetHullSections()[0, 5];
		hs.DestroyHullSection(false, false);
		EffectManager effect = UnityEngine.Object.FindObjectsOfType<EffectManager>().Single(e => e.transform.position == hs.position);
		Assert.True(effect.gameObject.activeSelf && effect.GetComponent<Animator>().currentState == "Animation");
		// While the game is paused the effect's clip does not advance, so it is still active after
		// 60 ticks.
		TestSetup.Frames(60);
		Assert.True(effect.gameObject.activeSelf);
		gs.paused = false;
		gs.SPEED_MULTIPLE = 2;
		// At double speed the effect is still active after 14 ticks and back in the pool by 16,
		// where GetEffect hands out the same object again.
		TestSetup.Frames(14);
		Assert.True(effect.gameObject.activeSelf);
		TestSetup.Frames(2);
		Assert.False(effect.gameObject.activeSelf);
		Assert.Same(effect, gs.effectPool.GetEffect(Vector3.zero));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ShipPickupEditorListsConversationsAppliesAndOpensTheDesign() {
		GameSpace gs = Mission(true);
		ShipPickup pickup = gs.gameControls.CreateShipPickup(20, 20);
		foreach (string name in new[] { "Intro", "Outro" }) {
			gs.conversationsManager.GetConversations()[name] = new Conversation();
		}
		(pickup.conversationAtPickup, pickup.bsc.shipType) = ("Outro", "Ship2");
		gs.gameControls.selectedUnit = pickup;
		GameObject go = new GameObject("ShipPickupEditor", typeof(RectTransform));
		go.SetActive(false);
		ShipPickupEditor editor = go.AddComponent<ShipPickupEditor>();
		editor.conversationDropdown = new GameObject("Dropdown", typeof(Dropdown)).GetComponent<Dropdown>();
		// The editor is switched on only after its dropdown is set, since the options are filled
		// as it turns on.
		go.SetActive(true);
		Assert.Equal(new[] { "NONE", "Intro", "Outro" }, editor.conversationDropdown.options.Select(o => o.text));
		// Index 0 is NONE, so the pickup's Outro is at 2; choosing NONE and applying clears the
		// conversation to null.
		Assert.Equal(2, editor.conversationDropdown.value);
		editor.conversationDropdown.value = 1;
		editor.Apply();
		Assert.Equal("Intro", pickup.conversationAtPickup);
		editor.conversationDropdown.value = 0;
		editor.Apply();
		Assert.Null(pickup.conversationAtPickup);

		editor.SetShipClicked();
		EditLoadoutPanel elop = gs.openingPanel.elop;
		Assert.True(gs.openingPanel.gameObject.activeSelf && elop.gameObject.activeSelf);
		Assert.Equal(("Ship2", Ship2.shipName), (elop.shipType, elop.shipName));
		// The loadout editor gets copies: its build data and hull plan are not the pickup's own
		// objects.
		Assert.True(pickup.bsc.GetBuildShipData() != elop.GetBuildShipData() && pickup.bsc.hullPlan != elop.hullPlan);
	}
}
