/*
 * Implements an emitter unit that, once its initial delay has passed, spawns particle groups every
 * productionInterval ticks in one of several shapes, gives each particle its settings, and sends
 * one particle per group (every particle for SINGLE) toward a target. The particles are joined by
 * bonds into chains, boxes, segmented lines, bars or wheels. Alongside production it can add a
 * radial force pattern to the shared force field around its cell, count down and fire stunner
 * waves, and switch sides instead of dying when lathe flipping is on. It also pulses a recall ring
 * while an opposing command module is within recallRange. GameUpdate runs these steps once per
 * tick, and DeployField keeps the shared field in step with the unit's cell. CloneUnitSettings
 * copies the settings to clones, while WriteData, ReadData and ReadDataLate save and restore them;
 * ReadDataLate resolves the saved particle references from the tag that ReadData keeps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using NBT;
using NBT.Tags;


public class GravityWell : UnitManager
{
    /// <summary>
    /// Declared with new to hide the inherited light member. SetColor tints it to match the unit's
    /// side, and GameUpdate switches its object on or off to follow GameSettings.pointLights.
    /// </summary>
    public new Light light;
    /// <summary>
    /// Indicator object that the latheCanTarget setter shows while the lathe cannot target this
    /// unit.
    /// </summary>
    public GameObject latheNoTargetGO;
    /// <summary>
    /// Indicator object that the latheFlips setter shows while damage converts this unit instead of
    /// destroying it.
    /// </summary>
    public GameObject latheFlipsGO;
    /// <summary>
    /// Optional controller. GameUpdate ticks it after production, DestroyUnit tears it down, and
    /// WriteData/ReadData nest its data under "EmC".
    /// </summary>
    public EmitterController emitterController;
    /// <summary>
    /// Ring that Update shows and scales in a 30-frame pulse while recallChildParticles is set.
    /// </summary>
    public GameObject recallRing;

    /// <summary>
    /// Whether the field force is currently added to the shared field. DeployField checks it so
    /// that a second deploy or a second removal does nothing, which keeps the force from being
    /// added twice or subtracted when absent.
    /// </summary>
    private bool deployed;

    /// <summary>
    /// Group shapes built by GameUpdate. SINGLE and CHAIN share the one-particle branch, and the
    /// others each have their own branch. The value is saved as a byte under "EP", so its order
    /// must stay fixed.
    /// </summary>
    public enum ENEMYPATTERN {SINGLE, CHAIN, BOX, CENTI, BAR, WHEEL };
    /// <summary>
    /// Copied into every spawned particle by SetParticleAttributes.
    /// </summary>
    [NonSerialized]
    public float terminationDistance;
    /// <summary>
    /// Percentages (0 to 100). Every FindTargetObject call divides these by 100 first, together
    /// with targetProbability and shipTargetProbability, so 25 becomes 0.25.
    /// </summary>
    [NonSerialized]
    public int emitterTargetProbability = 0;
    [NonSerialized]
    public int shipTargetProbability = 0;
    [NonSerialized]
    public bool destroyAtEdge;
    [NonSerialized]
    public float createPlasmaProbability;
    /// <summary>
    /// Anchor that the next group links to. In CHAIN it is the previous single particle, in CENTI
    /// the previous middle particle, in BAR the top particle of the previous column, and in WHEEL
    /// the previous rim particle. Since it is shared by all patterns, switching pattern can link to
    /// a particle from another shape. It is saved by UID and restored in ReadDataLate.
    /// </summary>
    Particle lastParticleCreated = null;
    /// <summary>
    /// Bottom particle of the previous BAR column. BAR bonds each new column to it.
    /// </summary>
    Particle lastParticleCreated2 = null;
    /// <summary>
    /// Links added to the running chain, and the random cap on them. The cap is drawn with the int
    /// overload of Random.Range, which excludes the maximum, so min 5 and max 40 give a cap from 5
    /// to 39.
    /// </summary>
    int currentChainLength = 0;
    int chainLengthCap = 0;
    /// <summary>
    /// Number of stunners created per wave. Zero turns off the whole stunner block, including the
    /// countdown text.
    /// </summary>
    [NonSerialized]
    public int stunnerWaveCount = 0;
    /// <summary>
    /// Latch set when a wave falls due. It is cleared only once some stunner finds a target, so a
    /// wave that finds none is retried on every later tick.
    /// </summary>
    bool fireStunnerWhenReady = false;

    /// <summary>
    /// When above zero, this replaces the per-type default health in SetParticleAttributes. Zero
    /// means the defaults are used.
    /// </summary>
    [NonSerialized]
    public float particleHealth = 0;

    private bool _hot = false;

    /// <summary>
    /// The setter tints the SpriteRenderer, if there is one. SetParticleAttributes also sets
    /// temperature 1 on particles from a hot emitter.
    /// </summary>
    public bool hot {
        get { return _hot; }
        set {
            _hot = value;
            SpriteRenderer s = GetComponent<SpriteRenderer>();
            if (s != null) {
                s.color = _hot ? new Color(255, 0, 0) : new Color(255, 255, 255);
            }
        }
    }
    private bool _hasField = false;
    /// <summary>
    /// The setter applies the field right away at the current cell. Because DeployField ignores
    /// repeats, setting the same value again does not stack the force.
    /// </summary>
    public bool hasField {
        get { return _hasField; }
        set {
            _hasField = value;
            DeployField(gameSpaceX, gameSpaceY, _hasField);
        }
    }

    int SCAN_COMMANDMODULE_DISTANCE = 50;
    /// <summary>
    /// Radius, in grid cells, of the force pattern that DeployField writes. Cells count when their
    /// squared distance is under R*R and not zero, so R = 8 covers cells up to about 7.94 cells
    /// away but never the emitter's own cell.
    /// </summary>
    [NonSerialized]
    public int R = 8;
    /// <summary>
    /// Scale of the field vectors. Each vector points toward the emitter with magnitude STRENGTH /
    /// distance, so a cell 5 cells away gets 0.15 / 5 = 0.03.
    /// </summary>
    [NonSerialized]
    public float STRENGTH = 0.15f;

    /// <summary>
    /// Cell where the field was last deployed. DeployField resets both values to -1 when it removes
    /// the field.
    /// </summary>
    private int fieldDeployedX = -1;
    private int fieldDeployedY = -1;

    /// <summary>
    /// Lifetime in ticks given to each particle. maxParticleSpeed becomes the particle's MAX_DELTA,
    /// and Awake overwrites it with the game-wide default.
    /// </summary>
    [NonSerialized]
    public int terminationTime = 2400;
    [NonSerialized]
    public float maxParticleSpeed = 0.75f;
    [NonSerialized]
    public int targetProbability = 100;
    /// <summary>
    /// Distance in grid cells. IsAnyBodyNearby compares it squared against squared cell distances.
    /// </summary>
    [NonSerialized]
    public int recallRange = 25;
    /// <summary>
    /// Ticks before the first stunner wave, then ticks between waves. With this field's default,
    /// the first wave comes 180 seconds in and later waves every 120 seconds.
    /// </summary>
    [NonSerialized]
    public int stunnerWaveInitialDelay = 180 * GameSpace.TICKS_PER_SECOND;
    [NonSerialized]
    public int stunnerWaveDelay = 120 * GameSpace.TICKS_PER_SECOND;

    /// <summary>
    /// Every side change goes through SetColor, including the flip in Damage, so the sprite and
    /// light always show the current side.
    /// </summary>
    public override bool enemy {
        get { return base.enemy; }
        set {
            base.enemy = value;
            SetColor();
        }
    }

    [NonSerialized]
    public Particle.ParticleType particleType = Particle.ParticleType.FREE;
    /// <summary>
    /// Ticks to wait before production. The first group appears when updateCount reaches
    /// initialDelay + 1.
    /// </summary>
    public int initialDelay = 0;
    /// <summary>
    /// Bounds for each random chain cap. CHAIN, CENTI, BAR and WHEEL all draw their cap or count
    /// from Random.Range(minChainLength, maxChainLength).
    /// </summary>
    [NonSerialized]
    public int minChainLength = 5;
    [NonSerialized]
    public int maxChainLength = 40;
    /// <summary>
    /// Spacing and bond rest length for most patterns. CHAIN also uses 8 * BOND_DISTANCE as the
    /// longest gap it will still bond across.
    /// </summary>
    [NonSerialized]
    public float BOND_DISTANCE = 4.0f;
    [NonSerialized]
    public float BOND_STIFFNESS = 1.0f;
    /// <summary>
    /// Offset that CENTI and BAR use to place the particles in each segment or column, and to set
    /// their rest lengths.
    /// </summary>
    [NonSerialized]
    public float SHAPE_SIZE = 4;
    
    private int _productionInterval = 1;
    /// <summary>
    /// Production stops once particleCreationCount reaches this cap.
    /// </summary>
    public int MAX_PARTICLE_COUNT = 200;
    public int PARTICLE_RESERVE_COUNT = 100;
    /// <summary>
    /// Ticks between spawns. GameUpdate produces only while the value is above zero, so 0 stops
    /// production. The setter also refreshes the text copy in sPRODUCTION_INTERVAL.
    /// </summary>
    public int productionInterval {
        get { return _productionInterval; }
        set {
            _productionInterval = value;
            float t;
            if (_productionInterval == 0) {
                t = 0.35f;
            } else {
                t = 1.25f - _productionInterval * 0.05f;
            }
            if (t < 0.35f) t = 0.35f;
            sPRODUCTION_INTERVAL = _productionInterval.ToString();
        }
    }

    private int _fieldType = 0;
    /// <summary>
    /// Stored value that is cloned and saved under "ft" and has no other effect here.
    /// </summary>
    public int fieldType {
        get { return _fieldType; }
        set {
            _fieldType = value;
        }
    }

    /// <summary>
    /// Shows latheNoTargetGO exactly while the lathe cannot target this unit.
    /// </summary>
    public override bool latheCanTarget {
        get { return base.latheCanTarget; }
        set {
            base.latheCanTarget = value;
            if (latheCanTarget) {
                latheNoTargetGO.SetActive(false);
            } else {
                latheNoTargetGO.SetActive(true);
            }
        }
    }

    private bool _latheFlips = false;
    /// <summary>
    /// Toggles latheFlipsGO with the flag. Damage reads the flag to choose between converting and
    /// being destroyed.
    /// </summary>
    public bool latheFlips {
        get { return _latheFlips; }
        set {
            _latheFlips = value;
            if (latheFlips) {
                latheFlipsGO.SetActive(true);
            } else {
                latheFlipsGO.SetActive(false);
            }
        }
    }

    [NonSerialized]
    public ENEMYPATTERN enemyPattern = ENEMYPATTERN.SINGLE;
    /// <summary>
    /// Text copies of numeric settings, filled once in Awake. After that only sPRODUCTION_INTERVAL
    /// is refreshed, by its setter, so the others can fall behind later changes to their fields.
    /// </summary>
    [NonSerialized]
    public string sMAX_PARTICLE_COUNT;
    [NonSerialized]
    public string sPRODUCTION_INTERVAL;
    [NonSerialized]
    public string sTERMINATION_DISTANCE;
    [NonSerialized]
    public string sBOND_DISTANCE;
    [NonSerialized]
    public string sBOND_STIFFNESS;
    [NonSerialized]
    public string sMAX_CHAIN_LENGTH;
    [NonSerialized]
    public string sMIN_CHAIN_LENGTH;
    [NonSerialized]
    public string sSHAPE_SIZE;

    /// <summary>
    /// Ticked at the end of every GameUpdate. It is fetched in Awake, so the component must be on
    /// the same object.
    /// </summary>
    SimpleTKLoopAnimator animator;

    public override void Awake() {
        // maxHealth is assigned before base.Awake runs, so the base setup runs with this value in
        // place.
        maxHealth = 1.0f;
        base.Awake();
        moveable = false;

        sMAX_PARTICLE_COUNT = MAX_PARTICLE_COUNT.ToString();
        sPRODUCTION_INTERVAL = productionInterval.ToString();
        sTERMINATION_DISTANCE = terminationDistance.ToString();
        sBOND_DISTANCE = BOND_DISTANCE.ToString();
        sBOND_STIFFNESS = BOND_STIFFNESS.ToString();
        sMAX_CHAIN_LENGTH = maxChainLength.ToString();
        sMIN_CHAIN_LENGTH = minChainLength.ToString();
        sSHAPE_SIZE = SHAPE_SIZE.ToString();

        // Registers in the global emitter list. DestroyUnit removes the entry.
        GameSpace.instance.emitters.Add(this);

        latheCanTarget = true;

        maxParticleSpeed = GameSpace.instance.DEFAULT_MAX_DELTA;

        // Goes through the enemy setter, so SetColor runs here. The light and tk2dSprite must
        // already be in place at this point.
        enemy = true;

        animator = GetComponent<SimpleTKLoopAnimator>();

        if(latheWeapon != null)
            latheWeapon.STRUC_BUILD_RATE = 1.0f / 15.0f;

        isBuilding = false;
        // enemy was just set true, so this branch always runs in Awake and every emitter starts as
        // a goal.
        if (enemy)
            isGoal = true;
    }

    /// <summary>
    /// Colors are set again after base.Start, which keeps the sprite and light matching whatever
    /// side the unit has at this point.
    /// </summary>
    public override void Start() {
        base.Start();
        SetColor();
        latheFireMode = LatheWeapon.FIRE_MODE.OTHER;
    }

    UnityEngine.UI.Text inGameText;
    /// <summary>
    /// Creates the label once under the in-game canvas and reuses it afterward. Update moves it 15
    /// units above the emitter, and DestroyUnit destroys it.
    /// </summary>
    private void SetInGameText(string val) {
        if (inGameText == null) {
            inGameText = Instantiate(GameSpace.instance.inGameTextPrefab);
            inGameText.transform.SetParent(GameSpace.instance.inGameCanvas.transform);
            inGameText.text = string.Empty;
            inGameText.color = Color.white;
        }
        inGameText.text = val;
    }

    /// <summary>
    /// Counts Update calls and drives the recall ring's pulse.
    /// </summary>
    int frameCount = 0;

    public override void Update() {
        base.Update();
        if (inGameText != null) {
            inGameText.rectTransform.localPosition = transform.position + new Vector3(0, 15, 0);
        }
        if (recallChildParticles) {
            if (!recallRing.activeSelf) recallRing.SetActive(true);
            // frameCount % 30 runs from 0 to 29, so the scale shrinks from 0.6 to 0.02 and then
            // snaps back. For example, frame 15 gives (30 - 15) / 30 * 0.6 = 0.3.
            float s = (30 - frameCount % 30) / 30.0f * 0.6f;
            recallRing.transform.localScale = new Vector3(s, s, 1);
        } else {
            if (recallRing.activeSelf) recallRing.SetActive(false);
        }

        frameCount++;
    }

    /// <summary>
    /// With latheFlips set, damage that would destroy the unit switches its side and restores full
    /// health, and the method returns false so callers never see it as destroyed.
    /// destroyOnZeroHealth is set before each base call because the flag can change at runtime.
    /// </summary>
    public override bool Damage(float amt) {
        if (latheFlips) {
            destroyOnZeroHealth = false;
            bool isDestroyed = base.Damage(amt);
            // The announcements use the side held before the flip. Converting an enemy is reported
            // as good, and losing a player emitter as bad.
            if (isDestroyed) {
                if (enemy) {
                    AudioController.Play("EmitterFlippedGood");
                    GameEventManager.instance.AddEventAtPixel(GameEventManager.EVENT_TYPE.GOOD, "ENEMY EMITTER CONVERTED", transform.position);
                } else {
                    AudioController.Play("EmitterFlippedBad");
                    GameEventManager.instance.AddEventAtPixel(GameEventManager.EVENT_TYPE.BAD, "EMITTER CONVERTED", transform.position);
                }
                enemy = !enemy;
                health = maxHealth;
            }
            return false;
        } else {
            destroyOnZeroHealth = true;
            return base.Damage(amt);
        }
    }

    /// <summary>
    /// Enemies show red on both the sprite and the light, and player units show blue.
    /// </summary>
    private void SetColor() {
        if (enemy)
        {
            GetComponent<tk2dSprite>().color = Color.red;
            light.color = Color.red;
        }
        else
        {
            GetComponent<tk2dSprite>().color = new Color(0.4f, 0.4f, 1.0f);
            light.color = new Color(0.3f, 0.3f, 1.0f);
        }
    }

    /// <summary>
    /// Copies this emitter's settings into a newly created particle. Enemy particles also get
    /// plasma 20. Health comes from particleHealth when that is positive; otherwise TRIANGLE uses
    /// particle1Health, SQUARE uses particle2Health, and every other type uses particle0Health.
    /// </summary>
    void SetParticleAttributes(Particle p, CommandModule nearCM) {
        p.destroyAtEdge = destroyAtEdge;
        if (enemy) {
            p.plasma = 20;
        }
        p.terminationDistance = terminationDistance;
        p.terminationTime = terminationTime;
        p.MAX_DELTA = maxParticleSpeed;
        p.returnWhenOwnerRecalls = true;
        p.destroyOnContact = true;
        p.createPlasmaProbability = createPlasmaProbability;

        if (particleHealth > 0) {
            p.health = particleHealth;
        } else {
            if (p.particleType == Particle.ParticleType.TRIANGLE) {
                p.health = GameSpace.instance.particle1Health;
            } else if (p.particleType == Particle.ParticleType.SQUARE) {
                p.health = GameSpace.instance.particle2Health;
            } else {
                p.health = GameSpace.instance.particle0Health;
            }
        }

        if (hot) p.temperature = 1;
    }
    
    /// <summary>
    /// Runs once per game tick, in this order: light toggle, field tracking, recall check,
    /// production, stunner waves, controller tick, animator tick.
    /// </summary>
    public override void GameUpdate() {
        base.GameUpdate();

        if (GameSettings.pointLights) {
            if (!light.gameObject.activeSelf) {
                light.gameObject.SetActive(true);
            }
        } else {
            if (light.gameObject.activeSelf) {
                light.gameObject.SetActive(false);
            }
        }

        if (hasField) {
            // The field is removed at the previous cell before it is added at the new one. In the
            // reverse order, the add would be skipped because deployed would still be true.
            if (gameSpaceX != lastGameSpaceX || gameSpaceY != lastGameSpaceY) {
                DeployField(lastGameSpaceX, lastGameSpaceY, false);
                DeployField(gameSpaceX, gameSpaceY, true);
            }
        }

        // Evaluated each tick, so the recall ring and recallChildParticles follow opposing command
        // modules as they come and go.
        recallChildParticles = IsAnyBodyNearby();

        // Nothing in this method changes it from 0, so the cap check below amounts to
        // particleCreationCount < MAX_PARTICLE_COUNT.
        int generatedParticleCount = 0;

        // Stays null and is passed to SetParticleAttributes as null.
        CommandModule nearestCommandModule = null;
        {
            if (updateCount >= initialDelay + 1) {
                // The spawn ticks are spaced from the first production tick. With initialDelay 10
                // and interval 3, groups appear at updateCount 11, 14, 17 and so on.
                if (productionInterval > 0 && (updateCount - (initialDelay + 1)) % productionInterval == 0) {
                    // A random drift of up to 0.2 per axis, shared by every particle in the group.
                    // The z component is dropped when the value is assigned to a Vector2. WHEEL
                    // rim particles are created with zero velocity instead.
                    Vector2 vel = new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f), 0);
                    // Both guards are checked once per group, before any particle in it is made.
                    // The global quad pool must hold more than particleCountReserve entries, and
                    // this emitter must be under its creation cap.
                    if (GameSpace.instance.particles.quadStack.Count > GameSpace.instance.particleCountReserve && particleCreationCount < MAX_PARTICLE_COUNT + generatedParticleCount) {
                        // Places four corners at plus or minus BOND_DISTANCE around the emitter
                        // and bonds them into a braced square. The edges rest at 2 * BOND_DISTANCE
                        // and the diagonals at that length times sqrt 2, so BOND_DISTANCE 4 gives
                        // edges of 8 and diagonals of about 11.31. Only corner c is sent toward a
                        // target.
                        if (enemyPattern == ENEMYPATTERN.BOX) {
                            float x = transform.position.x;
                            float y = transform.position.y;
                            Particle c = Particles.instance.CreateParticle(x - BOND_DISTANCE, y - BOND_DISTANCE, vel, particleType, enemy, this);
                            Particle c1 = Particles.instance.CreateParticle(x + BOND_DISTANCE, y - BOND_DISTANCE, vel, particleType, enemy, this);
                            Particle c2 = Particles.instance.CreateParticle(x + BOND_DISTANCE, y + BOND_DISTANCE, vel, particleType, enemy, this);
                            Particle c3 = Particles.instance.CreateParticle(x - BOND_DISTANCE, y + BOND_DISTANCE, vel, particleType, enemy, this);
                            Bond b = Bonds.instance.CreateBond(c, c1, true, BOND_DISTANCE * 2);
                            b.breakOnStretch = false;
                            b.STIFFNESS = BOND_STIFFNESS;
                            b = Bonds.instance.CreateBond(c1, c2, true, BOND_DISTANCE * 2);
                            b.breakOnStretch = false;
                            b.STIFFNESS = BOND_STIFFNESS;
                            b = Bonds.instance.CreateBond(c2, c3, true, BOND_DISTANCE * 2);
                            b.breakOnStretch = false;
                            b.STIFFNESS = BOND_STIFFNESS;
                            b = Bonds.instance.CreateBond(c3, c, true, BOND_DISTANCE * 2);
                            b.breakOnStretch = false;
                            b.STIFFNESS = BOND_STIFFNESS;
                            b = Bonds.instance.CreateBond(c, c2, true, BOND_DISTANCE * 2 * Mathf.Sqrt(2));
                            b.breakOnStretch = false;
                            b.STIFFNESS = BOND_STIFFNESS;
                            b = Bonds.instance.CreateBond(c1, c3, true, BOND_DISTANCE * 2 * Mathf.Sqrt(2));
                            b.breakOnStretch = false;
                            b.STIFFNESS = BOND_STIFFNESS;

                            SetParticleAttributes(c, nearestCommandModule);
                            SetParticleAttributes(c1, nearestCommandModule);
                            SetParticleAttributes(c2, nearestCommandModule);
                            SetParticleAttributes(c3, nearestCommandModule);
                            c.FindTargetObject(targetProbability / 100.0f, shipTargetProbability / 100.0f, emitterTargetProbability / 100.0f);
                        } else if (enemyPattern == ENEMYPATTERN.CENTI) {
                            float x = transform.position.x;
                            float y = transform.position.y;
                            Particle c = Particles.instance.CreateParticle(x, y - SHAPE_SIZE, vel, particleType, enemy, this);
                            Particle c1 = Particles.instance.CreateParticle(x, y, vel, particleType, enemy, this);
                            Particle c2 = Particles.instance.CreateParticle(x, y + SHAPE_SIZE, vel, particleType, enemy, this);
                            SetParticleAttributes(c, nearestCommandModule);
                            SetParticleAttributes(c1, nearestCommandModule);
                            SetParticleAttributes(c2, nearestCommandModule);
                            Bond b = Bonds.instance.CreateBond(c, c1, true, SHAPE_SIZE * 2);
                            b.breakOnStretch = false;
                            b.STIFFNESS = BOND_STIFFNESS;
                            b = Bonds.instance.CreateBond(c2, c1, true, SHAPE_SIZE * 2);
                            b.breakOnStretch = false;
                            b.STIFFNESS = BOND_STIFFNESS;
                            b = Bonds.instance.CreateBond(c, c2, true, SHAPE_SIZE * 4);
                            b.breakOnStretch = false;
                            b.STIFFNESS = BOND_STIFFNESS;

                            // Links the middle particle to the previous segment's middle while the
                            // chain is under its cap. The test is <=, so a cap of 5 allows 6 links
                            // before the next segment starts a new chain. That new segment draws a
                            // fresh cap and is the only one to pick a target.
                            if (lastParticleCreated != null && currentChainLength <= chainLengthCap) {
                                b = Bonds.instance.CreateBond(c1, lastParticleCreated, true, BOND_DISTANCE);
                                b.breakOnStretch = false;
                                b.STIFFNESS = BOND_STIFFNESS;
                                currentChainLength++;
                            } else {
                                currentChainLength = 0;
                                chainLengthCap = UnityEngine.Random.Range(minChainLength, maxChainLength);
                                c.FindTargetObject(targetProbability / 100.0f, shipTargetProbability / 100.0f, emitterTargetProbability / 100.0f);
                            }
                            lastParticleCreated = c1;
                        } else if (enemyPattern == ENEMYPATTERN.BAR) {
                            lastParticleCreated = null;
                            lastParticleCreated2 = null;
                            currentChainLength = 0;
                            chainLengthCap = UnityEngine.Random.Range(minChainLength, maxChainLength);

                            for (int i = 0; i < chainLengthCap; i++) {
                                // Columns start at the right and step left by BOND_DISTANCE. With
                                // cap 4 and BOND_DISTANCE 4, the x offsets are +8, +4, 0 and -4.
                                float x = transform.position.x + BOND_DISTANCE * chainLengthCap / 2.0f - i * BOND_DISTANCE;
                                float y = transform.position.y;
                                Particle c = Particles.instance.CreateParticle(x, y + SHAPE_SIZE, vel, particleType, enemy, this);
                                Particle c2 = Particles.instance.CreateParticle(x, y - SHAPE_SIZE, vel, particleType, enemy, this);

                                Bond b = Bonds.instance.CreateBond(c, c2, true, SHAPE_SIZE * 2);
                                b.breakOnStretch = false;
                                b.STIFFNESS = BOND_STIFFNESS;

                                // Rest length of the cross braces between a column's top and the
                                // neighbouring column's bottom. With SHAPE_SIZE 4 and
                                // BOND_DISTANCE 4, it is sqrt(64 + 16), about 8.94.
                                float diag = Mathf.Sqrt(4 * SHAPE_SIZE * SHAPE_SIZE + BOND_DISTANCE * BOND_DISTANCE);

                                // Column 0 has no anchors, so it only resets the count. Later
                                // columns raise it to at most cap - 1, so the <= cap test always
                                // passes inside a bar.
                                if (lastParticleCreated2 != null && currentChainLength <= chainLengthCap) {
                                    b = Bonds.instance.CreateBond(c, lastParticleCreated2, true, diag);
                                    b.breakOnStretch = false;
                                    b.STIFFNESS = BOND_STIFFNESS;
                                    b = Bonds.instance.CreateBond(c2, lastParticleCreated2, true, BOND_DISTANCE);
                                    b.breakOnStretch = false;
                                    b.STIFFNESS = BOND_STIFFNESS;
                                }

                                if (lastParticleCreated != null && currentChainLength <= chainLengthCap) {
                                    b = Bonds.instance.CreateBond(c, lastParticleCreated, true, BOND_DISTANCE);
                                    b.breakOnStretch = false;
                                    b.STIFFNESS = BOND_STIFFNESS;
                                    b = Bonds.instance.CreateBond(c2, lastParticleCreated, true, diag);
                                    b.breakOnStretch = false;
                                    b.STIFFNESS = BOND_STIFFNESS;

                                    currentChainLength++;
                                } else {
                                    currentChainLength = 0;
                                }
                                lastParticleCreated = c;
                                lastParticleCreated2 = c2;

                                SetParticleAttributes(c, nearestCommandModule);
                                SetParticleAttributes(c2, nearestCommandModule);
                                // Only the first column, the rightmost one, picks a target for the
                                // bar.
                                if (i == 0) {
                                    c.FindTargetObject(targetProbability / 100.0f, shipTargetProbability / 100.0f, emitterTargetProbability / 100.0f);
                                }
                            }
                        }
                        else if (enemyPattern == ENEMYPATTERN.WHEEL) {
                            // Builds a wheel of chainLengthCap rim particles on a circle of radius
                            // BOND_DISTANCE, each joined to the center by a spoke. Adjacent rim
                            // particles are bonded at the chord length 2 * BOND_DISTANCE * sin(th0
                            // / 2). For a cap of 6 and BOND_DISTANCE 4, th0 is 60 degrees and the
                            // chord is 8 * sin 30° = 4.
                            float center_x = transform.position.x;
                            float center_y = transform.position.y;
                            chainLengthCap = UnityEngine.Random.Range(minChainLength, maxChainLength);
                            Particle center = Particles.instance.CreateParticle(center_x, center_y,
                                    vel, particleType, enemy, this);
                            SetParticleAttributes(center, nearestCommandModule);

                            float th0 = 2 * Mathf.PI / chainLengthCap;

                            lastParticleCreated = null;
                            Particle first = null;
                            float distance = 2 * BOND_DISTANCE * Mathf.Sin(th0/2);

                            Bond b;

                            for (int i = 0; i < chainLengthCap; i++) {
                                float th = i * th0;

                                Particle c = Particles.instance.CreateParticle(
                                        center_x + Mathf.Cos(th) * BOND_DISTANCE,
                                        center_y + Mathf.Sin(th) * BOND_DISTANCE,
                                        Vector3.zero, particleType, enemy, this);
                                if (i == 0) {
                                    first = c;
                                }

                                b = Bonds.instance.CreateBond(c, center, true, BOND_DISTANCE);
                                b.breakOnStretch = false;
                                b.STIFFNESS = BOND_STIFFNESS;

                                SetParticleAttributes(c, nearestCommandModule);

                                if (lastParticleCreated != null) {
                                    b = Bonds.instance.CreateBond(c, lastParticleCreated, true, distance);
                                    b.breakOnStretch = false;
                                    b.STIFFNESS = BOND_STIFFNESS;
                                }

                                lastParticleCreated = c;

                                if (i == 0) {
                                    c.FindTargetObject(targetProbability / 100.0f, shipTargetProbability / 100.0f, emitterTargetProbability / 100.0f);
                                }
                            }

                            // Closes the rim by bonding the first particle to the last one.
                            // lastParticleCreated then still points at the final rim particle.
                            if (first != null) {
                                b = Bonds.instance.CreateBond(first, lastParticleCreated, true, distance);
                                b.breakOnStretch = false;
                                b.STIFFNESS = BOND_STIFFNESS;
                            }
                        }
                        else {
                            // Used for SINGLE, for CHAIN, and for any other pattern value. It
                            // spawns one particle at the emitter's grid cell, using game-space
                            // coordinates.
                            Particle instance = Particles.instance.CreateParticleGameSpaceCoords(gameSpaceX, gameSpaceY, vel, particleType, enemy, this);
                            SetParticleAttributes(instance, nearestCommandModule);

                            if (enemyPattern == ENEMYPATTERN.CHAIN) {

                                // Bonds to the previous particle while the chain is under its cap
                                // and the previous particle is within 8 * BOND_DISTANCE. With
                                // BOND_DISTANCE 4 that is 32 units, compared squared against 1024.
                                // A particle that has drifted farther away makes the new one start
                                // a fresh chain with a new cap and its own target.
                                if (lastParticleCreated != null && currentChainLength <= chainLengthCap) {
                                    float lastParticleSquaredDistance = (instance.position - lastParticleCreated.position).sqrMagnitude;
                                    if (lastParticleSquaredDistance <= (64.0f * BOND_DISTANCE * BOND_DISTANCE))
                                    {
                                        Bond b = Bonds.instance.CreateBond(lastParticleCreated, instance, true, BOND_DISTANCE);
                                        b.STIFFNESS = BOND_STIFFNESS;
                                        b.breakOnStretch = false;
                                        currentChainLength++;
                                    }
                                    else
                                    {
                                        currentChainLength = 0;
                                        chainLengthCap = UnityEngine.Random.Range(minChainLength, maxChainLength);
                                        instance.FindTargetObject(targetProbability / 100.0f, shipTargetProbability / 100.0f, emitterTargetProbability / 100.0f);
                                    }
                                }
                                else
                                {
                                    currentChainLength = 0;
                                    chainLengthCap = UnityEngine.Random.Range(minChainLength, maxChainLength);
                                    instance.FindTargetObject(targetProbability / 100.0f, shipTargetProbability / 100.0f, emitterTargetProbability / 100.0f);
                                }

                            } else {
                                instance.FindTargetObject(targetProbability / 100.0f, shipTargetProbability / 100.0f, emitterTargetProbability / 100.0f);
                            }

                            // Kept for every single spawn, so switching the pattern to CHAIN later
                            // can link to the most recent particle.
                            lastParticleCreated = instance;
                        }
                    }
                }
            }
        }
        if (stunnerWaveCount > 0) {
            int ticksUntilWave;
            // Countdown to the next wave. Before the initial delay it counts to that delay; after
            // it, it counts to the next multiple of stunnerWaveDelay. With an initial delay of
            // 100, a wave delay of 50 and updateCount 120, that is 50 - 20 % 50 = 30 ticks.
            if (updateCount < stunnerWaveInitialDelay) {
                ticksUntilWave = stunnerWaveInitialDelay - updateCount;
            } else {
                // The delay is raised to at least 30 and written back to the field. Since this
                // runs before both modulo uses, a delay of zero or less can never reach them.
                if (stunnerWaveDelay <= 30) {
                    stunnerWaveDelay = 30;
                }
                ticksUntilWave = stunnerWaveDelay - ((updateCount - stunnerWaveInitialDelay) % stunnerWaveDelay);
            }

            SetInGameText("Stunner\n[" 
                + stunnerWaveCount + " in " 
                + GameSpace.GetTimeStringSeconds((float)ticksUntilWave / GameSpace.TICKS_PER_SECOND, false) 
                + " sec]");
            if (updateCount >= stunnerWaveInitialDelay) {
                int offset = (updateCount - stunnerWaveInitialDelay) % stunnerWaveDelay;
                // Fires when the offset hits 0, or later while the latch is still set. Each of the
                // stunnerWaveCount attempts asks Stunner.FindTarget for a target, and the latch
                // clears as soon as any attempt gets one.
                if (fireStunnerWhenReady || offset == 0) {
                    fireStunnerWhenReady = true;
                    for (int i = 0; i < stunnerWaveCount; i++) {
                        object target = Stunner.FindTarget(!enemy);
                        if (target != null) {
                            Stunner s = Stunner.CreateStunner(transform.position, target);
                            s.enemy = enemy;
                            fireStunnerWhenReady = false;
                        }
                    }
                }
            }
        }

        if (emitterController != null) {
            emitterController.GameUpdate();
        }

        animator.GameUpdate();
    }

    /// <summary>
    /// Returns true at the first command module on the other side within recallRange, using squared
    /// cell distance and &lt;=. With a range of 25 the limit is 625, so a module 15 and 20 cells
    /// away (225 + 400 = 625) still counts.
    /// </summary>
    public bool IsAnyBodyNearby() {
        int distanceSquared = recallRange * recallRange;
        foreach (CommandModule cm in GameSpace.instance.commandModules) {
            if (cm.enemy == enemy) continue;
            float x_squared = (cm.cellX - gameSpaceX) * (cm.cellX - gameSpaceX);
            float y_squared = ((cm.cellY - gameSpaceY) * (cm.cellY - gameSpaceY));
            float thisSquaredDistance = x_squared + y_squared;
            if (thisSquaredDistance <= distanceSquared) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The dead check makes repeat calls do nothing. The field is removed, the unit is
    /// unregistered, and the label and controller are cleaned up. The explosion, sound and event
    /// are skipped in edit mode, and the event is raised only for enemy units. The base destruction
    /// runs last.
    /// </summary>
    public override void DestroyUnit(bool editMode = false) {
        if (dead) return;
        DeployField(lastGameSpaceX, lastGameSpaceY, false);
        GameSpace.instance.emitters.Remove(this);
        if (inGameText != null) Destroy(inGameText.gameObject);
        if (emitterController != null) {
            emitterController.DestroyEmitterController();
            emitterController = null;
        }
        if (!editMode) {
            Instantiate(GameSpace.instance.giantExplosionPrefab, new Vector3(transform.position.x, transform.position.y, -10), Quaternion.identity);
            AudioController.Play("GiantExplosion");
        }
        if (enemy) {
            if (!editMode) {
                GameEventManager.instance.AddEventAtCell(GameEventManager.EVENT_TYPE.GOOD, "EMITTER DESTROYED", gameSpaceX, gameSpaceY);
            }
        }

        base.DestroyUnit(editMode);
    }

    /// <summary>
    /// Adds the force pattern to the shared field, or subtracts it. The deployed flag makes a
    /// second call with the same deploy value return at once. Because removal negates exactly the
    /// vectors that were added, it cancels them only if it uses the same center cell, R and
    /// STRENGTH as the deployment.
    /// </summary>
    private void DeployField(int gameSpaceX, int gameSpaceY, bool deploy) {
        if (deploy && deployed)
            return;
        if (!deploy && !deployed)
            return;
        deployed = deploy;
        for (int cellY = gameSpaceY - R; cellY <= gameSpaceY + R; cellY++) {
            for (int cellX = gameSpaceX - R; cellX <= gameSpaceX + R; cellX++) {
                // Cells outside the grid are skipped, so near an edge the pattern is clipped and
                // not wrapped.
                if (cellX >= 0 && cellY >= 0 && cellX < GameSpace.GRID_WIDTH && cellY < GameSpace.GRID_HEIGHT) {
                    int squaredDistance = (gameSpaceX - cellX) * (gameSpaceX - cellX) + (gameSpaceY - cellY) * (gameSpaceY - cellY);
                    if (squaredDistance < R * R && squaredDistance != 0) {
                        float fx = (gameSpaceX - cellX);
                        float fy = (gameSpaceY - cellY);
                        float distance = Mathf.Sqrt(squaredDistance);
                        // The offset is divided by distance squared, giving a vector of magnitude
                        // STRENGTH / distance that points toward the emitter. A cell offset (3, 4)
                        // at distance 5 gets (0.018, 0.024) when STRENGTH is 0.15.
                        fx /= (distance * distance);
                        fx *= STRENGTH;
                        fy /= (distance * distance);
                        fy *= STRENGTH;
                        if (!deploy) {
                            fx = -fx;
                            fy = -fy;
                        }
                        // Row-major index into the shared field, in the same layout as the command
                        // module grid.
                        int idx = cellX + (cellY * GameSpace.GRID_WIDTH);
                        Fields.instance.invisibleForceVectorField[idx] += new Vector3(fx, fy, 0);
                    }
                }
            }
        }
        if (deploy) {
            fieldDeployedX = gameSpaceX;
            fieldDeployedY = gameSpaceY;
        }
        else {
            fieldDeployedX = -1;
            fieldDeployedY = -1;
        }
    }

    /// <summary>
    /// Searches square rings of radius 1 to R - 1 around the transform's grid cell, and keeps only
    /// cells within squared distance R*R that hold a command module. Within a ring, the smallest
    /// squared distance wins and ties go to the cell scanned later. The first ring with any hit
    /// ends the search. Both outputs stay -1 if nothing is found, and the center cell itself is
    /// never checked. The parameter R hides the instance field of the same name.
    /// </summary>
    public static void FindNearestCommandModule(Transform transform, int R, out int chosenX, out int chosenY) {
        chosenX = -1;
        chosenY = -1;
        int chosenDistance = System.Int32.MaxValue;
        int maxDistanceSquared = R * R;
        int GW = GameSpace.GRID_WIDTH;
        int GH = GameSpace.GRID_HEIGHT;
        List<CommandModule>[] gameSpaceGrid = GameSpace.instance.commandModuleGrid;
        int x = (int)(transform.localPosition.x / GameSpace.GRID_SIZE);
        int y = (int)(transform.localPosition.y / GameSpace.GRID_SIZE);
        for (int i = 1; i < R; i++) {
            int xmin = x - i;
            // The top and bottom rows share one squared distance because they lie the same
            // distance above and below the center.
            for (int cellX = xmin; cellX <= x + i; cellX++) {
                if (cellX >= 0 && cellX < GW) {
                    int cellY = y - i;
                    int squaredDistance = (cellX - x) * (cellX - x) + (cellY - y) * (cellY - y);
                    if (squaredDistance <= maxDistanceSquared) {
                        if (cellY >= 0 && cellY < GH && squaredDistance <= chosenDistance && ContainsCommandModule(gameSpaceGrid[cellX + cellY * GW])) {
                            chosenDistance = squaredDistance;
                            chosenX = cellX;
                            chosenY = cellY;
                        }

                        cellY = y + i;
                        if (cellY >= 0 && cellY < GH && squaredDistance <= chosenDistance && ContainsCommandModule(gameSpaceGrid[cellX + cellY * GW])) {
                            chosenDistance = squaredDistance;
                            chosenX = cellX;
                            chosenY = cellY;
                        }
                    }
                }
            }
            // The side columns skip the corner rows, which the row loop already covered.
            for (int cellY = y - i + 1; cellY <= y + i - 1; cellY++) {
                if (cellY >= 0 && cellY < GH) {
                    int cellX = x - i;
                    int squaredDistance = (cellX - x) * (cellX - x) + (cellY - y) * (cellY - y);
                    if (squaredDistance <= maxDistanceSquared) {
                        if (cellX >= 0 && cellX < GW && squaredDistance <= chosenDistance && ContainsCommandModule(gameSpaceGrid[cellX + cellY * GW])) {
                            chosenDistance = squaredDistance;
                            chosenX = cellX;
                            chosenY = cellY;
                        }

                        cellX = x + i;
                        if (cellX >= 0 && cellX < GW && squaredDistance <= chosenDistance && ContainsCommandModule(gameSpaceGrid[cellX + cellY * GW])) {
                            chosenDistance = squaredDistance;
                            chosenX = cellX;
                            chosenY = cellY;
                        }
                    }
                }
            }
            if (chosenX > -1) {
                break;
            }
        }
    }

    /// <summary>
    /// Counts a cell as occupied when its list holds at least one module.
    /// </summary>
    private static bool ContainsCommandModule(List<CommandModule> commandModules) {
        return commandModules.Count >= 1;
    }

    /// <summary>
    /// Clones are built through the game controls' emitter factory at the given cell, and
    /// CloneUnitSettings then fills in the settings.
    /// </summary>
    public override UnitManager CreateClonedUnit(int cellX, int cellY) {
        return GameSpace.instance.gameControls.CreateEmitter(cellX, cellY);
    }

    /// <summary>
    /// Chain progress and the stunner latch are copied, but the anchor particles are not, so a
    /// clone's first linked spawn starts a new chain. hot, hasField, productionInterval and
    /// latheFlips are set through their setters, so the copy gets its tint, field, text and
    /// indicator too.
    /// </summary>
    public override void CloneUnitSettings(UnitManager um) {
        base.CloneUnitSettings(um);
        GravityWell copy = um as GravityWell;
        copy.particleType = this.particleType;
        copy.terminationDistance = this.terminationDistance;
        copy.destroyAtEdge = this.destroyAtEdge;
        copy.createPlasmaProbability = this.createPlasmaProbability;
        copy.terminationTime = this.terminationTime;
        copy.maxParticleSpeed = this.maxParticleSpeed;
        copy.targetProbability = this.targetProbability;
        copy.emitterTargetProbability = this.emitterTargetProbability;
        copy.shipTargetProbability = this.shipTargetProbability;
        copy.currentChainLength = this.currentChainLength;
        copy.chainLengthCap = this.chainLengthCap;
        copy.minChainLength = this.minChainLength;
        copy.maxChainLength = this.maxChainLength;
        copy.BOND_DISTANCE = this.BOND_DISTANCE;
        copy.BOND_STIFFNESS = this.BOND_STIFFNESS;
        copy.SHAPE_SIZE = this.SHAPE_SIZE;
        copy.hot = this.hot;
        copy.fieldType = this.fieldType;
        copy.hasField = this.hasField;
        copy.productionInterval = this.productionInterval;
        copy.initialDelay = this.initialDelay;
        copy.enemyPattern = this.enemyPattern;
        copy.MAX_PARTICLE_COUNT = this.MAX_PARTICLE_COUNT;
        copy.PARTICLE_RESERVE_COUNT = this.PARTICLE_RESERVE_COUNT;
        copy.fireStunnerWhenReady = this.fireStunnerWhenReady;
        copy.stunnerWaveCount = this.stunnerWaveCount;
        copy.stunnerWaveInitialDelay = this.stunnerWaveInitialDelay;
        copy.stunnerWaveDelay = this.stunnerWaveDelay;
        copy.latheFlips = this.latheFlips;
        copy.particleHealth = this.particleHealth;
        copy.recallRange = this.recallRange;
    }

    public override string GetDataName() {
        return "Emitter";
    }

    public override void ReadData(Tag tag) {
        base.ReadData(tag);

        // Keys checked with Contains are optional, and a missing one leaves the current value in
        // place. All other keys are read without a check and must be present. Booleans are stored
        // as bytes, and any nonzero byte reads as true.
        if (((TagCompound)tag).Contains("pat"))
            particleType = (Particle.ParticleType)(int)tag["pat"];
        terminationDistance = (float)tag["td"];
        if (((TagCompound)tag).Contains("dae"))
            destroyAtEdge = !(((byte)tag["dae"]) == 0);
        if (((TagCompound)tag).Contains("lfe"))
            latheFlips = !(((byte)tag["lfe"]) == 0);
        if (((TagCompound)tag).Contains("cPp"))
            createPlasmaProbability = (float)tag["cPp"];
        if (((TagCompound)tag).Contains("eRR"))
            recallRange = (int)tag["eRR"];
        if (((TagCompound)tag).Contains("tt"))
            terminationTime = (int)tag["tt"];
        if (((TagCompound)tag).Contains("mps"))
            maxParticleSpeed = (float)tag["mps"];
        if (((TagCompound)tag).Contains("tp"))
            targetProbability = (int)tag["tp"];
        if (((TagCompound)tag).Contains("etp"))
            emitterTargetProbability = (int)tag["etp"];
        if (((TagCompound)tag).Contains("Stp"))
            shipTargetProbability = (int)tag["Stp"];
        if (((TagCompound)tag).Contains("pah"))
            particleHealth = (float)tag["pah"];
        currentChainLength = (int)tag["ccl"];
        chainLengthCap = (int)tag["clc"];
        minChainLength = (int)tag["mcl"];
        maxChainLength = (int)tag["macl"];
        BOND_DISTANCE = (float)tag["BD"];
        BOND_STIFFNESS = (float)tag["BS"];
        SHAPE_SIZE = (float)tag["SS"];
        // These assignments go through the setters, so reading them retints the sprite, deploys
        // the field at the current cell when hf is set, and refreshes the interval text.
        hot = !(((byte)tag["ho"]) == 0);
        fieldType = (int)tag["ft"];
        hasField = !(((byte)tag["hf"]) == 0);
        productionInterval = (int)tag["pi"];
        enemyPattern = (ENEMYPATTERN)((byte)tag["EP"]);
        MAX_PARTICLE_COUNT = (int)tag["mpc"];
        PARTICLE_RESERVE_COUNT = (int)tag["prc"];
        if (((TagCompound)tag).Contains("fswr"))
            fireStunnerWhenReady = !(((byte)tag["fswr"]) == 0);
        if (((TagCompound)tag).Contains("stwc"))
            stunnerWaveCount = (int)tag["stwc"];
        if (((TagCompound)tag).Contains("stwid"))
            stunnerWaveInitialDelay = (int)tag["stwid"];
        if (((TagCompound)tag).Contains("stwd"))
            stunnerWaveDelay = (int)tag["stwd"];
        // Read into the existing controller instance, nested under "EmC".
        if (((TagCompound)tag).Contains("EmC"))
            emitterController.ReadData(tag["EmC"]);
        if (((TagCompound)tag).Contains("eid"))
            initialDelay = (int)tag["eid"];

        // The tag is kept so ReadDataLate can resolve particle UIDs later. ReadDataLate must
        // therefore run after ReadData, and it releases the tag when it finishes.
        lateData = tag;
    }

    public override void ReadDataLate() {
        base.ReadDataLate();
        // Resolves the saved chain anchors by UID. A key that is absent leaves the anchor as it
        // was.
        if (((TagCompound)lateData).Contains("lpc"))
            lastParticleCreated = Particles.instance.GetParticleByUIDLoad((int)lateData["lpc"]);
        if (((TagCompound)lateData).Contains("lpc2"))
            lastParticleCreated2 = Particles.instance.GetParticleByUIDLoad((int)lateData["lpc2"]);
        lateData = null;
    }

    /// <summary>
    /// These keys must match the ones ReadData expects. pah and fswr are written only when set,
    /// because the reader treats them as optional, as are lpc and lpc2, the chain anchors' UIDs.
    /// </summary>
    public override TagCompound WriteData() {
        // The base unit's keys come first. This unit adds its own keys to the same compound.
        TagCompound tag = base.WriteData();
        tag.Add("pat", new TagInt((int)particleType));
        tag.Add("td", new TagFloat(terminationDistance));
        tag.Add("tt", new TagInt(terminationTime));
        tag.Add("mps", new TagFloat(maxParticleSpeed));
        tag.Add("tp", new TagInt(targetProbability));
        tag.Add("etp", new TagInt(emitterTargetProbability));
        tag.Add("Stp", new TagInt(shipTargetProbability));
        tag.Add("dae", new TagByte(destroyAtEdge ? (byte)1 : (byte)0));
        tag.Add("lfe", new TagByte(latheFlips ? (byte)1 : (byte)0));
        tag.Add("cPp", new TagFloat(createPlasmaProbability));
        tag.Add("eRR", new TagInt(recallRange));
        tag.Add("ccl", new TagInt(currentChainLength));
        tag.Add("clc", new TagInt(chainLengthCap));
        tag.Add("mcl", new TagInt(minChainLength));
        tag.Add("macl", new TagInt(maxChainLength));
        tag.Add("BD", new TagFloat(BOND_DISTANCE));
        tag.Add("BS", new TagFloat(BOND_STIFFNESS));
        tag.Add("SS", new TagFloat(SHAPE_SIZE));
        tag.Add("ho", new TagByte(hot ? (byte)1 : (byte)0));
        tag.Add("ft", new TagInt(fieldType));
        tag.Add("hf", new TagByte(hasField ? (byte)1 : (byte)0));
        tag.Add("pi", new TagInt(productionInterval));
        tag.Add("EP", new TagByte((byte)enemyPattern));
        tag.Add("mpc", new TagInt(MAX_PARTICLE_COUNT));
        tag.Add("prc", new TagInt(PARTICLE_RESERVE_COUNT));
        tag.Add("eid", new TagInt(initialDelay));
        tag.Add("stwc", new TagInt(stunnerWaveCount));
        tag.Add("stwid", new TagInt(stunnerWaveInitialDelay));
        tag.Add("stwd", new TagInt(stunnerWaveDelay));
        if (particleHealth != 0.0f)
            tag.Add("pah", new TagFloat(particleHealth));
        if (fireStunnerWhenReady)
            tag.Add("fswr", new TagByte(fireStunnerWhenReady ? (byte)1 : (byte)0));
        if (lastParticleCreated != null)
            tag.Add("lpc", new TagInt(lastParticleCreated.UID));
        if (lastParticleCreated2 != null)
            tag.Add("lpc2", new TagInt(lastParticleCreated2.UID));
        // The controller's data is stored as a nested compound, which ReadData passes back to the
        // controller.
        if (emitterController != null)
            tag.Add("EmC", emitterController.WriteData());
        return tag;
    }

}
