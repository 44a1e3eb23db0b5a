/*
 * Builds the running path as a chain of pooled 10-unit tiles, fills it with obstacles, item sets,
 * wall decals and outdoor props, and hides whatever the player has passed so it can be reused.
 * Each frame, Update turns the player's position into a packed tile ID with CheckTile. When that
 * ID changes, Update hides what was left behind, and on reaching lastVisibleTile it appends the
 * next section through SpawnTilesVisibility, or through SpawnTilesTutorial while the tutorial
 * runs. tileHash maps tile IDs to active tiles and obstacleHash maps tile IDs to the obstacles and
 * items standing in them, so both are filled and cleared through the same CheckTile keys. A
 * section ends in a turn, an outdoor entry or a fork; at a fork, the externally called SetChoice
 * keeps one branch, draws a luck outcome and builds the next section. Shader swaps, the world
 * atlas texture and the scripted tutorial with its HUD messages are driven from these same spawn
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathGenerator : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake so other scripts reach the generator through this static field; if several
    /// instances wake, the last one assigned wins.
    /// </summary>
    public static PathGenerator Instance;
    public Transform tilesParent;
    public Transform obstacleParent;
    public Transform itemsParent;
    public Transform propsParent;
    /// <summary>
    /// Ordered by tile type: indices below straightTilesStartIndex are turns that decrease
    /// orientationHelper, indices from rightTilesStartIndex are turns that increase it, and the
    /// block between holds straight and fork tiles. Fixed offsets straightTilesStartIndex+1 to +4
    /// are used as wall, outdoor and outdoor-closing tiles, so the array order is part of the
    /// contract.
    /// </summary>
    public GameObject[] pathTiles;
    /// <summary>
    /// Indexed by obstacle type; the spawning code uses types 0 to 11, with 9 to 11 serving as the
    /// walls placed at outdoor entries and exits.
    /// </summary>
    public GameObject[] obstacles;
    public int obstacleTypes = 5;
    /// <summary>
    /// With notWallObstacleTypesNumber, this bounds the random obstacle category in
    /// SpawnTilesVisibility: categories below this count are short, and those from it up to
    /// notWallObstacleTypesNumber are long.
    /// </summary>
    public int shortObstacleTypesNumber = 2;
    /// <summary>
    /// Exclusive upper bound of the category draw, so with the default of 4 the categories drawn
    /// are 0 to 3.
    /// </summary>
    public int notWallObstacleTypesNumber = 4;
    /// <summary>
    /// Indexed by item set number; sets 0 to 2 are the normal draws, 3 to 6 the luck sets, and 7 is
    /// placed only by the Foil outcome.
    /// </summary>
    public GameObject[] itemPrefabs;
    public GameObject[] tutorialMsgPrefabs;
    public GameObject spriteButtonAttack;
    public GameObject spriteButtonCostume;
    /// <summary>
    /// Shared materials whose shader is swapped between curved and normal variants; element 4 also
    /// receives the world atlas texture in ChangeWorldAtlasTex, so the array needs at least five
    /// entries.
    /// </summary>
    public Material[] curvableMaterials;
    public Texture[] atlasWorldTextures;
    public Material[] curvableParticleAddMaterials;
    public Material[] curvableParticleMultMaterials;
    public Material[] curvableUnlitMaterials;
    /// <summary>
    /// Each curved shader pairs with the normal one declared after it; ApplyCurvedShader and
    /// ApplyNormalShader move the four material arrays between these pairs.
    /// </summary>
    public Shader curvedShader;
    public Shader normalShader;
    public Shader curvedParticleAddShader;
    public Shader particleAddShader;
    public Shader curvedParticleMultShader;
    public Shader particleMultShader;
    public Shader curvedUnlitShader;
    public Shader unlitShader;

    /// <summary>
    /// A single shared object that is moved beside the most recent wall-variant tile and hidden
    /// when a new section starts, so at most one is shown at a time.
    /// </summary>
    public GameObject OutsideWall;

    /// <summary>
    /// Template that InitializeOutdoorsProps clones once per possible outdoor tile to build the
    /// props pool.
    /// </summary>
    public GameObject outdoorsPropsTileBase;
    public GameObject[] outdoorsPropsGround;
    public GameObject[] outdoorsPropsTrees;
    public GameObject[] indoorsDecals;

    public Light worldLight1;
    public Light worldLight2;

    /// <summary>
    /// These three indices split pathTiles as described above; fork tiles occupy the range from
    /// choiceTilesStartIndex up to, but not including, rightTilesStartIndex.
    /// </summary>
    public int straightTilesStartIndex;
    public int choiceTilesStartIndex;
    public int rightTilesStartIndex;

    /// <summary>
    /// Shown by StartCutscene and hidden again by EndCutscene.
    /// </summary>
    public GameObject cutsceneTileToDelete;
    public GameObject tutorialWidgetHUD;

    /// <summary>
    /// Packed tile ID from CheckTile mapped to the tile active there. Entries are added with
    /// Dictionary.Add, so an ID must be removed before another tile can be registered at the same
    /// spot.
    /// </summary>
    private Dictionary<uint, GameObject> tileHash;
    /// <summary>
    /// Pool of every tile instantiated, per tile type; tiles are only deactivated, never destroyed,
    /// and an inactive one is reused before a new one is created.
    /// </summary>
    private Dictionary<int, List<GameObject>> instantiatedTiles;
    /// <summary>
    /// Tile ID mapped to the obstacles and items whose final position falls inside that tile; the
    /// whole list is deactivated once the player has moved past that tile.
    /// </summary>
    private Dictionary<uint, List<GameObject>> obstacleHash;
    /// <summary>
    /// Per-type pools for obstacles and item sets, searched for an inactive member before
    /// instantiating.
    /// </summary>
    private Dictionary<int, List<GameObject>> instantiatedObstacles;
    private Dictionary<int, List<GameObject>> instantiatedSetsItems;
    /// <summary>
    /// First tiles of the right and left branches at a fork; SetChoice marks the branch not taken
    /// for removal.
    /// </summary>
    private GameObject path1Tile;
    private GameObject path2Tile;

    private Transform playerTransform;
    /// <summary>
    /// World length of a tile; CheckTile, tile placement and all obstacle and item spacing are
    /// measured in it.
    /// </summary>
    private float tileLenght = 10f;
    /// <summary>
    /// Derived in Start: with a length of 10, the inverse is 0.1 and the half length is 5.
    /// </summary>
    private float tileHalfLength;
    private float tileInv;
    /// <summary>
    /// Last tile appended; the next tile is placed relative to it. Null means the path is empty,
    /// which puts the next tile at the origin and lets SpawnTilesVisibility apply shaders at once
    /// instead of deferring the change.
    /// </summary>
    private Transform currentTile;
    /// <summary>
    /// At a fork, tempCurrentTile1 holds the right branch tile so SetChoice can continue from it;
    /// tempCurrentTile2 is the last straight tile of the section, from which obstacles and items
    /// are laid out.
    /// </summary>
    private Transform tempCurrentTile1;
    private Transform tempCurrentTile2;

    /// <summary>
    /// ID of the tile the player stood on at the last processed change; seeded with a fixed value
    /// in Start and ResetPath.
    /// </summary>
    private uint playerTile;
    /// <summary>
    /// Path heading in quarter turns; every tile, wall and decal is rotated by 90 times this value.
    /// The value is never wrapped, and Euler angles handle that, since 5 gives 450 degrees, the
    /// same as 90.
    /// </summary>
    private int orientationHelper;
    /// <summary>
    /// Heading of the straight run being populated, saved before the end tile can change
    /// orientationHelper, and used to rotate obstacles and items.
    /// </summary>
    private int tempOrientationHelper;
    /// <summary>
    /// The tile the player just left is deactivated only on the following tile change, so one tile
    /// always stays visible behind the player.
    /// </summary>
    private GameObject tileMarkedToDelete;
    private GameObject pathMarkedToDelete;
    /// <summary>
    /// ID whose obstacleHash entry is cleared on the next tile change.
    /// </summary>
    private uint tileIDMarkedToDelete;

    /// <summary>
    /// ID of the last tile whose arrival triggers the next section.
    /// </summary>
    private uint lastVisibleTile;
    /// <summary>
    /// Set when a section ends in a fork; SetChoice acts only while this is set, and clears it.
    /// </summary>
    private bool choiceActive;

    /// <summary>
    /// Costume obstacles stay off until 15 seconds of non-tutorial running have passed; once on,
    /// category 1 and 4 obstacles and the outdoor walls can use their extra variants. A negative
    /// limit keeps the timer from running.
    /// </summary>
    private bool costumeObstaclesEnabled;
    private float timeWithoutCostumeObstacles = 15f;
    private float timerCostumeObstacles;

    /// <summary>
    /// Both are thresholds on one random value in SpawnTilesVisibility: below 0.15 the section ends
    /// in a fork, from 0.15 to 0.4 in an outdoor entry, and otherwise in a turn, so an outdoor
    /// entry happens about 25% of the time.
    /// </summary>
    private float tileChoiceChance = 0.15f;
    private float outdoorsChance = 0.4f;
    /// <summary>
    /// Cumulative thresholds on one random value in SetChoice: below 0.04 gives Foil, below 0.16
    /// Ghost, below 0.33 Lock and below 0.5 Coins. That makes Ghost 12%, Lock 17%, Coins 17% and no
    /// luck 50%.
    /// </summary>
    private float luckChoiceFoilChance = 0.04f;
    private float luckChoiceGhostChance = 0.16f;
    private float luckChoiceLockChance = 0.33f;
    private float luckChoiceCoinsChance = 0.5f;

    /// <summary>
    /// The tile the player stood on when the latest section was generated; other scripts read it
    /// through GetLaneReferenceTile.
    /// </summary>
    private Transform laneReferenceTile;

    /// <summary>
    /// Tracks which shader set is applied, so a deferred change is requested only when the wanted
    /// set differs.
    /// </summary>
    private bool curvedShaderActive;

    /// <summary>
    /// Run lengths in tiles for the exclusive-max integer Random.Range: indoor runs get 4 to 14
    /// tiles and outdoor runs 12 to 17. An indoor run of 10 or more tiles asks for the curved
    /// shader.
    /// </summary>
    private int minStraightPathTiles = 4;
    private int maxStraightPathTiles = 15;
    private int minStraightPathOutdoorsTiles = 12;
    private int maxStraightPathOutdoorsTiles = 18;
    private int minTilesForCurvedShader = 10;

    /// <summary>
    /// Obstacle spacing range in world units; Update narrows it over time once the run has lasted
    /// 25 seconds.
    /// </summary>
    private float minObstacleDist = 12f;
    private float maxObstacleDist = 27f;
    /// <summary>
    /// After a long obstacle is drawn, this many short ones must follow before another long one can
    /// be picked.
    /// </summary>
    private int lockLongObstaclesCount = 2;

    private float minSetItemsDist = 10f;
    private float maxSetItemsDist = 20f;

    /// <summary>
    /// tutorialSection counts the sections spawned while the tutorial runs, and selects both the
    /// scripted layout and the trigger messages.
    /// </summary>
    private bool tutorialActive;
    private int tutorialSection;
    /// <summary>
    /// While set, Update only records tile changes and skips removal, spawning and timers.
    /// </summary>
    private bool playerCrashed;

    /// <summary>
    /// Set when a tile change happens during a crash, so the first change after recovery is also
    /// only recorded and not treated as progress.
    /// </summary>
    private bool ignoreNextTileTravese;

    /// <summary>
    /// Spacing drawn after the last obstacle placed. It carries over into the next section, so the
    /// minimum gap before a wall-type obstacle also holds across a section boundary.
    /// </summary>
    private float distObst;
    /// <summary>
    /// Counts sections in a row that had no luck set; on reaching maxSectionsWithoutItem (4), the
    /// next slot is forced to a luck set.
    /// </summary>
    private int sectionsWithoutItem;
    private int maxSectionsWithoutItem = 4;


    /// <summary>
    /// Start time of the obstacle spacing ramp, pinned to the current time while the tutorial runs.
    /// </summary>
    private float obstDistTimer;

    /// <summary>
    /// Outcome drawn at a fork in SetChoice, which shapes the length, obstacles and items of the
    /// next section.
    /// </summary>
    private enum LuckOptions {Nothing, Coins, Lock, Ghost, Foil}
    /// <summary>
    /// Copied from PlayerControl in Start; lane indices -1, 0 and 1 are multiplied by it along an
    /// object's right vector.
    /// </summary>
    private float laneWidth = 1f;

    private GameObject tutorialPrefab;
    /// <summary>
    /// Five slots that hold tiles left behind during a cutscene until EndCutscene hides them.
    /// </summary>
    private GameObject[] tilesCutsceneToDelete;
    private GameObject[] tutorialMsgs;
    private GameObject tutorialMsgHUD;
    private GameObject buttonGlowHUD;
    private GameObject buttonGlow;
    /// <summary>
    /// How many tutorial triggers have fired in the current tutorial section; reset whenever a
    /// section is spawned.
    /// </summary>
    private int tutorialMsgInd;
    /// <summary>
    /// While the callback is pending, Update counts the timer down and, at zero, destroys the HUD
    /// message and the button glow.
    /// </summary>
    private float timerTutorialMsg;
    private bool tutorialMsgCallbackPending;

    /// <summary>
    /// Item set to place at the next slot, or -1 for a random draw. A luck set that fails its
    /// clearance check stays forced, so it is retried at the next slot.
    /// </summary>
    private int forcedItem = -1;

    /// <summary>
    /// Costume the player wore when the current tutorial section was spawned; sections 4 to 6
    /// choose obstacles and messages from it.
    /// </summary>
    private PlayerControl.Costumes tutorialAuxCostume;

    /// <summary>
    /// Set when an indoor section ends in an outdoor entry; the next SpawnTilesVisibility call then
    /// builds the outdoor stretch and clears it.
    /// </summary>
    private bool outdoors;
    /// <summary>
    /// Makes the next SpawnTile place an entry wall on the tile it spawns.
    /// </summary>
    private bool outdoorsStart;
    /// <summary>
    /// How many prop tiles have had their props instantiated so far; grows only when an outdoor run
    /// is longer than any before it.
    /// </summary>
    private int maxInstantiatedPropsOutdoors;
    /// <summary>
    /// Inactive prop tiles, consumed from the front and parented to childless outdoor tiles.
    /// </summary>
    private List<GameObject> outdoorsPropsTiles;
    /// <summary>
    /// At 5 or more, tiles the player leaves are hidden at once; while below 5, during a cutscene,
    /// they are stored at this index in tilesCutsceneToDelete instead.
    /// </summary>
    private int postponeDeletesIndex = 5;
    private bool firstOutdoors = true;

    /// <summary>
    /// Set by SpawnTile only when it had to instantiate, so decals from the fixed cycle go only
    /// onto freshly created tiles.
    /// </summary>
    private bool newTileSpawned;
    /// <summary>
    /// Fixed cycle of indoorsDecals indices walked by decalSpawnIndex.
    /// </summary>
    private int[] decalsSpawnOrder;
    private int decalSpawnIndex;

    private int worldTexIndex;

    /// <summary>
    /// Set when an outdoor stretch is built, so the next section starts with a different world
    /// atlas texture.
    /// </summary>
    private bool changeWallTexPending;

    /// <summary>
    /// Keep the luck achievements from being unlocked again within this component's lifetime.
    /// </summary>
    private bool achieveLuck1;
    private bool achieveLuck2;

    /// <summary>
    /// One-shot request from SetPendingCallbackTileChange: the next tile change calls
    /// PlayerControl.NotifyTileChange.
    /// </summary>
    private bool callbackTileChange;

    /// <summary>
    /// The tutorial runs until the PlayerPrefs key TutorialFinished holds 1; a missing key reads as
    /// 0, so a first launch starts in the tutorial.
    /// </summary>
    private void Awake() {
        Instance = this;
        if (PlayerPrefs.GetInt("TutorialFinished") != 1) {
            tutorialActive = true;
        }
        else {
            tutorialActive = false;
        }
    }

    // Use this for initialization
    private void Start() {
        // PlayerControl.Instance must already be assigned here; Unity runs every scene Awake
        // before any Start.
        playerTransform = PlayerControl.Instance.transform;

        // ResetPath seeds the same value.
        playerTile = 2147450879;

        tileHash = new Dictionary<uint, GameObject>();
        instantiatedTiles = new Dictionary<int, List<GameObject>>();
        obstacleHash = new Dictionary<uint, List<GameObject>>();
        instantiatedObstacles = new Dictionary<int, List<GameObject>>();
        instantiatedSetsItems = new Dictionary<int, List<GameObject>>();

        obstDistTimer = Time.time;
        minObstacleDist = 12f;
        maxObstacleDist = 27f;

        // Stores the inverse so CheckTile can multiply instead of divide.
        tileInv = 1.0f/tileLenght;
        tileHalfLength = tileLenght*0.5f;

        laneWidth = PlayerControl.Instance.laneWidth;

        if (normalShader == null) {
            normalShader = Shader.Find ("Mobile/Diffuse");
        }

        // Entries 4, 9 and 11 select special placements in SpawnTilesVisibility; every other entry
        // uses the generic side-wall placement.
        decalsSpawnOrder = new int[15];
        decalsSpawnOrder[0] = 11;
        decalsSpawnOrder[1] = 8;
        decalsSpawnOrder[2] = 10;
        decalsSpawnOrder[3] = 2;
        decalsSpawnOrder[4] = 4;
        decalsSpawnOrder[5] = 6;
        decalsSpawnOrder[6] = 3;
        decalsSpawnOrder[7] = 5;
        decalsSpawnOrder[8] = 11;
        decalsSpawnOrder[9] = 7;
        decalsSpawnOrder[10] = 1;
        decalsSpawnOrder[11] = 4;
        decalsSpawnOrder[12] = 9;
        decalsSpawnOrder[13] = 0;
        decalsSpawnOrder[14] = 11;

        // The tutorial message prefabs and the button glow are loaded only while the tutorial is
        // active; slot 19 is the closing message shown when the tutorial ends.
        if (tutorialActive) {
            tutorialMsgs = new GameObject[20];
            tutorialMsgs[0] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto1_1", typeof(GameObject)) as GameObject;
            tutorialMsgs[1] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto2_1", typeof(GameObject)) as GameObject;
            tutorialMsgs[2] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto2_2", typeof(GameObject)) as GameObject;
            tutorialMsgs[3] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto3_1", typeof(GameObject)) as GameObject;
            tutorialMsgs[4] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto3_2", typeof(GameObject)) as GameObject;
            tutorialMsgs[5] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto3_3", typeof(GameObject)) as GameObject;
            tutorialMsgs[6] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto4_1", typeof(GameObject)) as GameObject;
            tutorialMsgs[7] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto4_2", typeof(GameObject)) as GameObject;
            tutorialMsgs[8] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto5_1", typeof(GameObject)) as GameObject;
            tutorialMsgs[9] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto5_2a", typeof(GameObject)) as GameObject;
            tutorialMsgs[10] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto5_2b", typeof(GameObject)) as GameObject;
            tutorialMsgs[11] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto5_3a", typeof(GameObject)) as GameObject;
            tutorialMsgs[12] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto5_3b", typeof(GameObject)) as GameObject;
            tutorialMsgs[13] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto6_1a", typeof(GameObject)) as GameObject;
            tutorialMsgs[14] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto6_1b", typeof(GameObject)) as GameObject;
            tutorialMsgs[15] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto6_2a", typeof(GameObject)) as GameObject;
            tutorialMsgs[16] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto6_2b", typeof(GameObject)) as GameObject;
            tutorialMsgs[17] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto7_1", typeof(GameObject)) as GameObject;
            tutorialMsgs[18] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/Tuto7_2", typeof(GameObject)) as GameObject;
            tutorialMsgs[19] = Resources.Load("Prefabs/Tutorial/TutorialMsgs/TutoEnd", typeof(GameObject)) as GameObject;

            buttonGlow = Resources.Load("Prefabs/Tutorial/ButtonGlow", typeof(GameObject)) as GameObject;
        }

        // The props pool is built before the first section is spawned, and every run starts on
        // atlas texture 0.
        ChangeWorldAtlasTex(0);

        InitializeOutdoorsProps();

        SpawnFirstSection();
    }

    // Update is called once per frame
    private void Update() {
        // The player's tile is resolved every frame, but the block below runs only on the frame it
        // changes.
        uint checkTilesID = CheckTile(playerTransform.position.x, playerTransform.position.z);

        if (playerTile != checkTilesID) {

            if (callbackTileChange) {
                callbackTileChange = false;
                PlayerControl.Instance.NotifyTileChange();
            }

            // During a crash, the new tile is only recorded, and the flag makes the next change
            // skip removal and spawning as well.
            if (playerCrashed) {
                playerTile = checkTilesID;
                ignoreNextTileTravese = true;
                return;
            }

            if (ignoreNextTileTravese) {
                playerTile = checkTilesID;
                ignoreNextTileTravese = false;
                return;
            }

            // Normally the tile left one change earlier is hidden and unregistered. During a
            // cutscene, it is stored in the next free slot instead, and once five are stored the
            // index passes 4, so hiding resumes.
            if (postponeDeletesIndex > 4) {
                if (tileMarkedToDelete != null) {
                    tileMarkedToDelete.SetActive(false);
                    tileHash.Remove(CheckTile(tileMarkedToDelete.transform.position.x, tileMarkedToDelete.transform.position.z));
                    tileMarkedToDelete = null;
                }
            }
            else {
                if (tileMarkedToDelete != null) {
                    if (postponeDeletesIndex < tilesCutsceneToDelete.Length) {
                        tilesCutsceneToDelete[postponeDeletesIndex] = tileMarkedToDelete;
                        postponeDeletesIndex++;
                    }
                }
            }

            // Hides the unchosen fork branch that SetChoice marked.
            if (pathMarkedToDelete != null) {
                pathMarkedToDelete.SetActive(false);
                tileHash.Remove(CheckTile(pathMarkedToDelete.transform.position.x, pathMarkedToDelete.transform.position.z));
                pathMarkedToDelete = null;
            }

            // Obstacles and items registered in the tile left one change earlier are hidden
            // together and their entry is dropped.
            List<GameObject> obstaclesMarkedToDelete;
            if (obstacleHash.TryGetValue(tileIDMarkedToDelete, out obstaclesMarkedToDelete)) {
                for (int i = 0; i < obstaclesMarkedToDelete.Count; i++) {
                    obstaclesMarkedToDelete[i].SetActive(false);
                }
                obstacleHash.Remove(tileIDMarkedToDelete);
            }

            // The tile just left becomes the next one to hide, which keeps removal one tile behind
            // the player.
            GameObject checkTile;
            if (tileHash.TryGetValue(playerTile, out checkTile)) {
                tileMarkedToDelete = checkTile;
            }

            tileIDMarkedToDelete = playerTile;
            playerTile = checkTilesID;

            // Sections are appended only when the player steps onto the last tile of the previous
            // one, so the path stays exactly one section ahead.
            if (checkTilesID == lastVisibleTile) {
                if (!tutorialActive) {
                    SpawnTilesVisibility(-1, true, true);
                }
                else {
                    SpawnTilesTutorial();
                }
            }
        
        }

        if (playerCrashed) return;

        // The costume-obstacle timer does not advance during the tutorial or while crashed.
        if (!costumeObstaclesEnabled && !tutorialActive && timeWithoutCostumeObstacles >= 0f) {
            timerCostumeObstacles += Time.deltaTime;
            if (timerCostumeObstacles >= timeWithoutCostumeObstacles) {
                costumeObstaclesEnabled = true;
            }
        }

        if (tutorialMsgCallbackPending) {
            if (timerTutorialMsg > 0f) {
                timerTutorialMsg -= Time.deltaTime;
            }
            else {
                tutorialMsgCallbackPending = false;
                if (tutorialMsgHUD != null) {
                    Destroy(tutorialMsgHUD);
                }
                if (buttonGlowHUD != null) {
                    Destroy(buttonGlowHUD);
                }
            }
        }

        // Pinning the ramp start during the tutorial makes the 25-second delay count from the end
        // of the tutorial.
        if (tutorialActive) {
            obstDistTimer = Time.time;
        }
        else {
            // Linear ramp that stops once the minimum drops below 7. At 25 s it gives about 12.0
            // and 27.0; the minimum reaches 7 near 179.75 s, when the maximum is about 24.0, and
            // the last update lands just under 7.
            if (minObstacleDist > 7f) {
                float elapsed = Time.time - obstDistTimer;
                if (elapsed >= 25f) {
                    minObstacleDist = -0.0323f*elapsed + 12.806f;
                    maxObstacleDist = -0.0194f*elapsed + 27.484f;
                }
            }
        }
    }

    #region tiles_check
    /// <summary>
    /// Tile n covers world coordinates [10n-5, 10n+5), so tiles centred on multiples of 10 map to a
    /// whole index despite float error. The 32767 offset and 16-bit mask make negative indices
    /// unsigned, and Z goes in the high half. Example: (-3, 27) gives x index 0, so 32767, and z
    /// index 3, so 32770, which pack to 2147647487. Indices outside -32767 to 32768 wrap.
    /// </summary>
    private uint CheckTile(float posX, float posZ) {
        uint tileX = (uint)(((Mathf.FloorToInt((posX+tileHalfLength)*tileInv)) + 32767) & 0xffff);
        uint tileZ = (uint)(((Mathf.FloorToInt((posZ+tileHalfLength)*tileInv)) + 32767) & 0xffff);

        return ((tileZ << 16) | tileX);
    }

    /// <summary>
    /// Per-axis halves of CheckTile, used only for logging.
    /// </summary>
    private uint DebugCheckTileX(float posX) {
        uint tileX = (uint)(((Mathf.FloorToInt((posX+tileHalfLength)*tileInv)) + 32767) & 0xffff);
        return tileX;
    }

    private uint DebugCheckTileZ(float posZ) {
        uint tileZ = (uint)(((Mathf.FloorToInt((posZ+tileHalfLength)*tileInv)) + 32767) & 0xffff);
        return tileZ;
    }

    /// <summary>
    /// Unpacks an ID; startAtZero removes the 32767 offset to show signed tile indices.
    /// </summary>
    private void DebugPrintTile(uint tileID, bool startAtZero = false) {
        uint tileX = (tileID & 0xffff);
        uint tileZ = (tileID >> 16) & 0xffff;

        if (startAtZero) {
            int aux = (int)tileX;
            int aux2 = (int)tileZ;
            aux -= 32767;
            aux2 -= 32767;
            Debug.Log("tx: " + aux + ",tz: " + aux2);
        }
        else {
            Debug.Log("tx: " + tileX + ",tz: " + tileZ);
        }
    }
    #endregion

    /// <summary>
    /// Chooses a tile type, updates the heading, reuses an inactive pooled tile or instantiates
    /// one, and places it after currentTile: ahead, or to the right or left for fork branches. It
    /// registers the tile in tileHash, moves lastVisibleTile to it and returns the type. It also
    /// places walls at outdoor entries and exits.
    /// </summary>
    private int SpawnTile(bool onlyOcclusion = false, int forcePathIndex = 255,
                          bool choicePath1 = false, bool choicePath2 = false) {

        int tileType = 0;

        // 255 means no type was forced.
        if (forcePathIndex == 255) {
            if (!onlyOcclusion) {
                tileType = UnityEngine.Random.Range(0, pathTiles.Length);
            }
            else {
                // Draws a fork with tileChoiceChance, otherwise a turn; the range skips the
                // straight and fork block. Example: with straight start 3, right start 8 and 11
                // tiles, Range(0, 6) gives a draw of 4, which is shifted by 5 to type 9.
                if (UnityEngine.Random.value < tileChoiceChance) {
                    tileType = choiceTilesStartIndex;
                }
                else {
                
                    tileType = UnityEngine.Random.Range(0, straightTilesStartIndex +
                                                        (pathTiles.Length - rightTilesStartIndex));

                    if (tileType >= straightTilesStartIndex) {
                        tileType += rightTilesStartIndex - straightTilesStartIndex;
                    }
                }
            }
        }
        else {
            tileType = forcePathIndex;
        }

        // The heading changes before placement, so the new tile's rotation includes its own turn
        // while its position follows the previous tile's axes.
        if (tileType < straightTilesStartIndex) {
            orientationHelper--;

        }
        else if (tileType >= rightTilesStartIndex) {
            orientationHelper++;
        }

        GameObject newTile = null;
        List<GameObject> tileList = null;

        // Check existing tiles
        instantiatedTiles.TryGetValue(tileType, out tileList);
        if (tileList != null) {
            for (int i = 0; i < tileList.Count; i++) {
                // Random swap
                int idx = UnityEngine.Random.Range(i, tileList.Count);
                if (!tileList[idx].activeInHierarchy) {
                    newTile = tileList[idx];
                    break;
                }
                else {
                    GameObject aux = tileList[i];
                    tileList[i] = tileList[idx];
                    tileList[idx] = aux;
                }
            }
        }

        Vector3 newPosition = Vector3.zero;

        // An empty path places the tile at the origin.
        if (currentTile != null) {
            if (choicePath1) {
                // Branch 1 sits to the right of the fork tile and branch 2 to its left.
                newPosition = currentTile.position + currentTile.right * tileLenght;
            }
            else if (choicePath2) {
                newPosition = currentTile.position - currentTile.right * tileLenght;
            }
            else {
                newPosition = currentTile.position + currentTile.forward * tileLenght;
            }
        }

        // Fresh instances join the pool for their type so later calls can reuse them.
        if (newTile == null) {
            newTileSpawned = true;
            newTile = Instantiate(pathTiles[tileType], newPosition, Quaternion.Euler(0f,90*orientationHelper,0f)) as GameObject;
            newTile.transform.parent = tilesParent;

            List<GameObject> auxList;
            if (instantiatedTiles.TryGetValue(tileType, out auxList)) {
                instantiatedTiles[tileType].Add(newTile);
            }
            else {
                auxList = new List<GameObject>();
                auxList.Add(newTile);
                instantiatedTiles.Add(tileType, auxList);
            }
        }
        else {
            newTile.SetActive(true);
            newTile.transform.position = newPosition;
            newTile.transform.rotation = Quaternion.Euler(0f,90*orientationHelper,0f);
        }

        currentTile = newTile.transform;

        // The key comes from the tile's final position, the same way Update later looks it up.
        uint key = CheckTile(currentTile.position.x, currentTile.position.z);
        tileHash.Add(key, newTile);
        lastVisibleTile = key;

        if (choicePath1) {
            path1Tile = newTile;
        }
        if (choicePath2) {
            path2Tile = newTile;
        }

        // Entry tile of an outdoor stretch: a wall is placed at its far edge and told it is
        // outdoors. Type 9 is used, or, once costume obstacles are on, 10 below 0.33, 11 below
        // 0.66, and 9 otherwise.
        if (outdoorsStart) {
            outdoorsStart = false;
            int auxIndex = 9;
            if (costumeObstaclesEnabled) {
                float rval = UnityEngine.Random.value;
                if (rval < 0.33f) {
                    auxIndex = 10;
                }
                else if (rval < 0.66f) {
                    auxIndex = 11;
                }

            }
            GameObject wallRight = SpawnObstacle(auxIndex, 0, currentTile.position+currentTile.forward*tileHalfLength);

            ObstacleEManager manager = wallRight.GetComponent<ObstacleEManager>();
            if (manager != null) {
                manager.SetOutdoors(true);
            }
        }
        else if (forcePathIndex == straightTilesStartIndex + 4) {
            int auxIndex = 9;
            if (costumeObstaclesEnabled) {
                float rval = UnityEngine.Random.value;
                if (rval < 0.33f) {
                    auxIndex = 10;
                }
                else if (rval < 0.66f) {
                    auxIndex = 11;
                }
            }
            GameObject wallRight = SpawnObstacle(auxIndex, 0, currentTile.position-currentTile.forward*(tileHalfLength-0.05f));

            ObstacleEManager manager = wallRight.GetComponent<ObstacleEManager>();
            if (manager != null) {
                manager.SetOutdoors(false);
            }
        }

        return tileType;
    }

    /// <summary>
    /// Appends one section and populates it. Indoors, it lays a straight run and an end tile that
    /// is a turn, a fork or an outdoor entry. If the previous section ended in an outdoor entry, it
    /// lays an outdoor run and a closing tile instead. Obstacles and items are then laid from the
    /// end of the run back toward its start, and tutorial elements are added last.
    /// </summary>
    private void SpawnTilesVisibility(int numberOfStraightTiles = -1, bool spawnObstacles = true,
                                      bool spawnItems = true, int forceOcclusionPathIndex = 255,
                                      LuckOptions luck = LuckOptions.Nothing) {

        if (changeWallTexPending) {
            ChangeWorldAtlasTex(-1);
            changeWallTexPending = false;
        }

        // Records the player's current tile as the lane reference before the path changes.
        GameObject playerCurrentTile;
        if (tileHash.TryGetValue(playerTile, out playerCurrentTile)) {
            laneReferenceTile = playerCurrentTile.transform;
        }

        int pathTileIndex;
        int numberOfStraightPath = numberOfStraightTiles;

        if (!outdoors) {
            // Coins always gives a 12-tile run, overriding any length passed in, so it gets the
            // curved shader. Foil draws 4 to 9 tiles, so it stays on the normal shader.
            if (luck == LuckOptions.Coins) {
                numberOfStraightPath = 12;
            }
            else if (luck == LuckOptions.Foil) {
                numberOfStraightPath = UnityEngine.Random.Range(minStraightPathTiles, minTilesForCurvedShader);
            }

            if (numberOfStraightPath == -1) {
                numberOfStraightPath = UnityEngine.Random.Range(minStraightPathTiles, maxStraightPathTiles);
            }
            
            // On an empty path the shader is applied at once; otherwise PlayerControl is asked to
            // switch later, and only when the current state differs.
            if (numberOfStraightPath >= minTilesForCurvedShader) {
                if (currentTile == null) {
                    ApplyCurvedShader();
                }
                else {
                    if (!curvedShaderActive) {
                        PlayerControl.Instance.SetPendingShaderChange(true);
                    }
                }
            }
            else {
                if (currentTile == null) {
                    ApplyNormalShader();
                }
                else {
                    if (curvedShaderActive) {
                        PlayerControl.Instance.SetPendingShaderChange(false);
                    }
                }
            }
            

            int orientation = 0;
            int forcedPathTile = 255;

            if (forceOcclusionPathIndex == 255) {
                float value = UnityEngine.Random.value;
                // The fork end uses orientation 0. The outdoor end uses a straight tile as its
                // entry and picks a random side for wall tiles. A turn sets orientation to -1 for
                // a left-type tile and 1 for a right-type tile, which then decides the side of the
                // wall tiles in the run.
                if (value < tileChoiceChance) {
                    forcedPathTile = choiceTilesStartIndex;
                    orientation = 0;
                }
                else if (value < outdoorsChance) {
                    forcedPathTile = straightTilesStartIndex;
                    outdoors = true;
                    if (UnityEngine.Random.value < 0.5f) {
                        orientation = -1;
                    }
                    else {
                        orientation = 1;
                    }
                }
                else {
                    forcedPathTile = UnityEngine.Random.Range(0, straightTilesStartIndex + 
                                            (pathTiles.Length - rightTilesStartIndex));
                    orientation = -1;
                    if (forcedPathTile >= straightTilesStartIndex) {
                        forcedPathTile += rightTilesStartIndex - straightTilesStartIndex;
                        orientation = 1;
                    }
                }
            }
            else {
                forcedPathTile = forceOcclusionPathIndex;
                orientation = 0;

                if (forcedPathTile < straightTilesStartIndex) {
                    orientation = -1;
                }
                else if (forcedPathTile >= rightTilesStartIndex) {
                    orientation = 1;
                }
            }

            if (OutsideWall.activeInHierarchy) {
                OutsideWall.SetActive(false);
            }

            int timerinstDecals = 0;
            int lastOrientationIndoorsAux = 0;
            for (int i = 0; i < numberOfStraightPath; i++) {

                // A wall tile is drawn with a 10% chance per tile, then timerinstDecals, set to 3
                // and decremented each pass, blocks two tiles, so at least two plain tiles
                // separate wall tiles. Orientation picks variant +2 with OutsideWall 11 units
                // right, or +1 with it 11 units left and turned half round; orientation 0 lays a
                // plain tile without a wall.
                if (timerinstDecals <= 0 && UnityEngine.Random.value < 0.1f) {
                    if (orientation == -1) {
                        OutsideWall.transform.rotation = Quaternion.Euler(0f, 90*orientationHelper, 0f);
                        pathTileIndex = straightTilesStartIndex + 2;
                        SpawnTile(false, pathTileIndex);
                        
                        OutsideWall.transform.position = currentTile.position + currentTile.right*11f - Vector3.up*0.3f;
                        if (!OutsideWall.activeInHierarchy) {
                            OutsideWall.SetActive(true);
                        }
                        lastOrientationIndoorsAux = -1;
                    }
                    else if (orientation == 1) {
                        OutsideWall.transform.rotation = Quaternion.Euler(0f, 90*(orientationHelper+2), 0f);
                        pathTileIndex = straightTilesStartIndex + 1;
                        SpawnTile(false, pathTileIndex);
                        
                        OutsideWall.transform.position = currentTile.position - currentTile.right*11f - Vector3.up*0.3f;
                        if (!OutsideWall.activeInHierarchy) {
                            OutsideWall.SetActive(true);
                        }
                        lastOrientationIndoorsAux = 1;
                    }
                    else if (orientation == 0) {
                        pathTileIndex = straightTilesStartIndex + 0;
                        SpawnTile(false, pathTileIndex);
                    }

                    timerinstDecals = 3;
                }
                else {
                    // Cleared before SpawnTile so it reports whether this particular tile was
                    // freshly instantiated.
                    newTileSpawned = false;
                    pathTileIndex = straightTilesStartIndex;

                    SpawnTile(false, pathTileIndex);

                    // Only childless tiles are decorated; decals are parented to their tile, so a
                    // reused tile keeps the decal it already has. A reused childless tile gets
                    // decal 4, and a fresh tile takes the next entry of the cycle.
                    if (currentTile.childCount == 0) {

                        int dynamicID = 0;
                        int rndID = 0;
                        if (!newTileSpawned) {
                            rndID = 4;
                        }
                        else {
                            rndID = decalsSpawnOrder[decalSpawnIndex];
                            decalSpawnIndex = (decalSpawnIndex + 1) % decalsSpawnOrder.Length;
                        }

                        // Decal 4 uses placement 1, decal 9 placement 2, decal 11 placement 3, and
                        // all others placement 0.
                        if (rndID == 4) {
                            dynamicID = 1;
                        }
                        else if (rndID == 9) {
                            dynamicID = 2;
                        }
                        else if (rndID == 11) {
                            dynamicID = 3;
                        }

                        // Generic placement: on a side wall 1.9 from the centre, anywhere along
                        // the tile except within 1 unit of its ends, at height 1.4 to 2.7. An aux
                        // of 2 turns it half round to face inward from the right wall.
                        if (dynamicID == 0) {
                            Vector3 posSpawnDecal = currentTile.position+currentTile.forward*UnityEngine.Random.Range(-tileHalfLength+1f, tileHalfLength-1f);
                            int aux = 0;
                            if (UnityEngine.Random.value < 0.5f) {
                                posSpawnDecal += currentTile.right*1.9f;
                                aux = 2;
                            }
                            else {
                                posSpawnDecal -= currentTile.right*1.9f;
                            }

                            posSpawnDecal.y = UnityEngine.Random.Range(1.4f, 2.7f);
                            GameObject decal = Instantiate(indoorsDecals[rndID], posSpawnDecal, Quaternion.Euler(0f,90*(orientationHelper+aux),0f)) as GameObject;
                            decal.transform.parent = currentTile;
                        }
                        else if (dynamicID == 1) {
                            Vector3 posSpawnDecal = currentTile.position+currentTile.forward*UnityEngine.Random.Range(-tileHalfLength+1f, tileHalfLength-1f);
                            int aux = 0;
                            if (lastOrientationIndoorsAux == 0) {
                                if (UnityEngine.Random.value < 0.5f) {
                                    posSpawnDecal += currentTile.right*1.95f;
                                    aux = 2;
                                }
                                else {
                                    posSpawnDecal -= currentTile.right*1.95f;
                                }
                            }
                            else if (lastOrientationIndoorsAux == -1) {
                                posSpawnDecal += currentTile.right*1.95f;
                                aux = 2;
                            }
                            else if (lastOrientationIndoorsAux == 1) {
                                posSpawnDecal -= currentTile.right*1.95f;
                            }

                            GameObject decal = Instantiate(indoorsDecals[rndID], posSpawnDecal, Quaternion.Euler(0f,90*(orientationHelper+aux),0f)) as GameObject;
                            decal.transform.parent = currentTile;
                        }
                        else if (dynamicID == 2) {
                            Vector3 posSpawnDecal = currentTile.position+currentTile.forward*UnityEngine.Random.Range(-tileHalfLength+1f, tileHalfLength-1f);
                            posSpawnDecal.y = 3.95f;
                            posSpawnDecal += currentTile.right*UnityEngine.Random.Range(-1.6f, 1.6f);

                            GameObject decal = Instantiate(indoorsDecals[rndID], posSpawnDecal, Quaternion.Euler(0f,90*(orientationHelper),0f)) as GameObject;
                            decal.transform.parent = currentTile;
                        }
                        else if (dynamicID == 3) {
                            Vector3 posSpawnDecal = currentTile.position+currentTile.forward*UnityEngine.Random.Range(-tileHalfLength+1f, tileHalfLength-1f);
                            int aux = 0;
                            if (UnityEngine.Random.value < 0.5f) {
                                posSpawnDecal += currentTile.right*1.95f;
                                aux = 2;
                            }
                            else {
                                posSpawnDecal -= currentTile.right*1.95f;
                            }

                            if (UnityEngine.Random.value < 0.5f) {
                                posSpawnDecal.y = 0.5f;
                            }
                            else {
                                posSpawnDecal.y = 3.5f;
                            }

                            GameObject decal = Instantiate(indoorsDecals[rndID], posSpawnDecal, Quaternion.Euler(0f,90*(orientationHelper+aux),0f)) as GameObject;
                            decal.transform.parent = currentTile;

                        }
                    }



                }
                
                timerinstDecals--;
            }
            // Saves the last straight tile and its heading before the end tile can change
            // currentTile and orientationHelper; obstacles and items are laid out from them.
            tempCurrentTile2 = currentTile;
            tempOrientationHelper = orientationHelper;

            if (outdoors) {
                outdoorsStart = true;
            }

            // Spawns the end tile, which receives the entry wall if outdoorsStart was just set.
            pathTileIndex = forcedPathTile;
            int pathTileTypeIndex = SpawnTile(false, pathTileIndex);

            // Gives the outdoor-entry tile an empty child, so if it is later reused as a plain
            // straight tile, the childCount checks skip decorating it.
            if (forcedPathTile == straightTilesStartIndex) {
                GameObject wind = new GameObject();
                wind.transform.parent = currentTile;
            }

            // Fork: the right branch is spawned with the heading turned by +1, then the fork tile
            // is restored and the heading turned by -2 for the left branch. currentTile and
            // orientationHelper are left on the left branch; SetChoice moves them to the right
            // branch when needed.
            if (pathTileTypeIndex >= choiceTilesStartIndex &&
                pathTileTypeIndex < rightTilesStartIndex) {

                choiceActive = true;

                //Choose the two options
                tempCurrentTile2 = currentTile;
                orientationHelper++;
                pathTileIndex = straightTilesStartIndex;
                SpawnTile(false, pathTileIndex, true);
                tempCurrentTile1 = currentTile;

                currentTile = tempCurrentTile2;
                orientationHelper-=2;

                pathTileIndex = straightTilesStartIndex;
                SpawnTile(false, pathTileIndex, false, true);
            }
            
        }
        else {

            // Outdoor stretch: clears the flag, requests a new atlas texture for the next section,
            // and hides the shared wall.
            outdoors = false;
            changeWallTexPending = true;

            if (OutsideWall.activeInHierarchy) {
                OutsideWall.SetActive(false);
            }

            int outdoorsNumberTiles = UnityEngine.Random.Range(minStraightPathOutdoorsTiles,
                                                               maxStraightPathOutdoorsTiles);
            numberOfStraightPath = outdoorsNumberTiles;

            // Props are instantiated only on as many extra pooled tiles as this run exceeds the
            // previous longest. Example: on the first outdoor run, 15 tiles gives a difference of
            // 3, so indices 12 to 14 get props, after the 12 prepared at start. Later runs
            // reshuffle the shrinking list first and take indices from 0.
            if (outdoorsNumberTiles > maxInstantiatedPropsOutdoors) {
                int diff = outdoorsNumberTiles - maxInstantiatedPropsOutdoors;

                maxInstantiatedPropsOutdoors = outdoorsNumberTiles;

                if (!firstOutdoors) {
                    if (outdoorsPropsTiles.Count > 1) {
                        for (int i = 0; i < outdoorsPropsTiles.Count; i++) {
                            GameObject aux = outdoorsPropsTiles[i];
                            int rand = UnityEngine.Random.Range(i, outdoorsPropsTiles.Count);
                            outdoorsPropsTiles[i] = outdoorsPropsTiles[rand];
                            outdoorsPropsTiles[rand] = aux;
                        }
                    }
                }
                
                int startID = 0;
                int endID = diff;

                if (firstOutdoors) {
                    startID = minStraightPathOutdoorsTiles;
                    endID = minStraightPathOutdoorsTiles + diff;
                }

                for (int i = startID; i < endID; i++) {
                    // The pool shrinks as tiles take prop tiles, so indices past its end are
                    // skipped.
                    if (i < outdoorsPropsTiles.Count) {
                        PropsOutdoorsManager manager = outdoorsPropsTiles[i].GetComponent<PropsOutdoorsManager>();
                        manager.TryInstantiateProps();
                    }
                }
            }

            firstOutdoors = false;

            for (int i = 0; i < outdoorsNumberTiles; i++) {
                pathTileIndex = straightTilesStartIndex+3;
                SpawnTile(false, pathTileIndex);

                // Childless outdoor tiles take the first prop tile of the pool, which is moved,
                // rotated and parented to the tile, then removed from the list.
                if (currentTile.childCount == 0) {
                    GameObject aux = outdoorsPropsTiles[0];
                    if (aux != null) {
                        aux.SetActive(true);
                        Transform auxTransform = aux.transform;
                        auxTransform.position = currentTile.position;
                        auxTransform.rotation = currentTile.rotation;
                        auxTransform.parent = currentTile;

                        outdoorsPropsTiles.RemoveAt(0);
                    }
                }
            }

            // The closing tile is spawned, but lastVisibleTile is restored, so the next section
            // triggers on the last outdoor tile rather than on the closing tile.
            tempCurrentTile2 = currentTile;
            tempOrientationHelper = orientationHelper;
            uint auxLastVisibleTile = lastVisibleTile;

            pathTileIndex = straightTilesStartIndex+4;
            SpawnTile(false, pathTileIndex);
            lastVisibleTile = auxLastVisibleTile;
        }

        // Obstacles start at the back edge of the last straight tile, or one tile further back
        // after a fork, and walk toward the run's start until the covered distance exceeds
        // (n-2)*10, minus 9 for Foil. Coins sections get none. Example: n = 8 allows 60 units,
        // which holds 6 obstacles at 12-unit spacing or 3 at 27.
        if (spawnObstacles && luck != LuckOptions.Coins) {
            Vector3 posObstacle = tempCurrentTile2.position - tempCurrentTile2.forward*tileHalfLength;

            if (choiceActive) {
                posObstacle -= tempCurrentTile2.forward*tileLenght;
            }

            float distSecuriBlock = 0f;

            float auxObstacleLenghtPath = (numberOfStraightPath-2)*tileLenght;

            if (luck == LuckOptions.Foil) {
                auxObstacleLenghtPath -= 9f;
            }

            int countLongObstacleDelay = 0;

            while (distSecuriBlock <= auxObstacleLenghtPath) {
                int obstacleIndex = 0;

                // With no delay running, any non-wall category can be drawn; a long category
                // starts the delay, and the following picks come from the short categories only.
                if (countLongObstacleDelay == 0) {
                    obstacleIndex = UnityEngine.Random.Range(0, notWallObstacleTypesNumber);
                    if (obstacleIndex >= shortObstacleTypesNumber) {
                        countLongObstacleDelay = lockLongObstaclesCount;
                    }
                }
                else {
                    obstacleIndex = UnityEngine.Random.Range(0, shortObstacleTypesNumber);
                    countLongObstacleDelay--;
                }

                int obstacleType = 0;

                // Category to obstacle type: 0 gives 0 or 1; 1 gives 2, or 2 to 4 with costumes; 2
                // gives 5 or 6; 3 gives 7 or 8; 4 gives 9, or 9 to 11 with costumes.
                switch (obstacleIndex) {
                    case 0: {
                        obstacleType = UnityEngine.Random.value < 0.5f ? 0 : 1;
                    }
                    break;

                    case 1: {
                        if (!costumeObstaclesEnabled) {
                            obstacleType = 2;
                        }
                        else {
                            obstacleType = UnityEngine.Random.Range(2, 5);
                        }
                    }
                    break;

                    case 2: {
                        obstacleType = UnityEngine.Random.value < 0.5f ? 5 : 6;
                    }
                    break;

                    case 3: {
                        obstacleType = UnityEngine.Random.value < 0.5f ? 7 : 8;
                    }
                    break;

                    case 4: {
                        if (!costumeObstaclesEnabled) {
                            obstacleType = 9;
                        }
                        else {
                            obstacleType = UnityEngine.Random.Range(9, 12);
                        }
                    }
                    break;

                }

                // Only short categories get a random lane from -1 to 1; the others stay centred.
                int laneIndex = 0;
                if (obstacleIndex == 0 || obstacleIndex == 1) {
                    laneIndex = UnityEngine.Random.Range(-1, 1+1);
                }

                // Types 5 and above need at least 10 units after the previous obstacle. Example: a
                // previous spacing of 7 pushes this one 3 units further, and the 3 counts toward
                // the section length.
                if (obstacleType >= 5 && distObst < 10) {
                    float diff = 10 - distObst;
                    posObstacle -= tempCurrentTile2.forward*diff;
                    distSecuriBlock += diff;

                    distObst += diff;
                }

                GameObject obstacle = null;
                List<GameObject> obstacleList = null;

                instantiatedObstacles.TryGetValue(obstacleType, out obstacleList);
                if (obstacleList != null) {
                    for (int i = 0; i < obstacleList.Count; i++) {

                        if (!obstacleList[i].activeInHierarchy) {
                            obstacle = obstacleList[i];
                            break;
                        }

                    }
                }

                if (obstacle == null) {

                    obstacle = Instantiate(obstacles[obstacleType], posObstacle, Quaternion.Euler(0f,90*tempOrientationHelper,0f)) as GameObject;
                    obstacle.transform.parent = obstacleParent;
                
                    List<GameObject> auxList;
                    if (instantiatedObstacles.TryGetValue(obstacleType, out auxList)) {
                        instantiatedObstacles[obstacleType].Add(obstacle);
                    }
                    else {
                        auxList = new List<GameObject>();
                        auxList.Add(obstacle);
                        instantiatedObstacles.Add(obstacleType, auxList);
                    }
                }
                else {
                    obstacle.SetActive(true);
                    obstacle.transform.position = posObstacle;
                    obstacle.transform.rotation = Quaternion.Euler(0f,90*tempOrientationHelper,0f);

                    // Reused obstacles are reset through their ObstacleManager before use.
                    ObstacleManager obsManager = obstacle.GetComponent<ObstacleManager>();
                    if (obsManager != null) {
                        obsManager.ResetObstacle();
                    }
                }

                Transform auxTransform = obstacle.transform;

                // The lane offset is applied along the obstacle's own right vector after it is
                // positioned.
                if (laneIndex != 0) {
                    auxTransform.position += auxTransform.right*laneIndex*laneWidth;
                }
            

                // Registered under the tile of its final position, so Update hides it once the
                // player leaves that tile.
                uint key = CheckTile(auxTransform.position.x, auxTransform.position.z);

                List<GameObject> obstacleList2;
                if (obstacleHash.TryGetValue(key, out obstacleList2)) {
                    obstacleList2.Add(obstacle);
                }
                else {
                    obstacleList2 = new List<GameObject>();
                    obstacleList2.Add(obstacle);
                    obstacleHash.Add(key, obstacleList2);
                }

                distObst = UnityEngine.Random.Range(minObstacleDist, maxObstacleDist);
                posObstacle -= tempCurrentTile2.forward*distObst;
                distSecuriBlock += distObst;
            }
        }

        if (spawnItems) {

            // Item slots start at the same point as obstacles, at height 0.45, with a random lane
            // each.
            Vector3 posItem = tempCurrentTile2.position - tempCurrentTile2.forward*tileHalfLength;

            if (choiceActive) {
                posItem -= tempCurrentTile2.forward*tileLenght;
            }

            posItem.y = 0.45f;

            bool sectionWithoutItem = false;

            float distSecuriBlock = 0f;
            float auxItemsLenghtPath = (numberOfStraightPath-2)*tileLenght;

            if (luck == LuckOptions.Foil) {
                auxItemsLenghtPath -= 9f;
            }

            while (distSecuriBlock <= auxItemsLenghtPath) {

                Vector3 posItemNow = posItem;
                int laneIndex = UnityEngine.Random.Range(-1, 1+1);
                posItemNow += tempCurrentTile2.right*laneIndex*laneWidth;

                float yDestIfObstacle= 0f;
                int setItems = 0;

                // Lock forces set 3 into every slot of the section.
                if (luck == LuckOptions.Lock) {
                    forcedItem = 3;
                }

                bool luckPicked = false;

                // Coins gives set 2 in every slot. Otherwise a luck set is picked when 4 sections
                // in a row passed without one, or with a 6% chance: set 5 at 30%, 3 at 25%, 6 at
                // 30%, and 4 at 15%. Failing that, sets 0 to 2 are drawn.
                if (forcedItem == -1) {
                    if (luck == LuckOptions.Coins) {
                        setItems = 2;
                        yDestIfObstacle = 6.8f;
                    }
                    else {
                        if (sectionsWithoutItem >= maxSectionsWithoutItem) {
                            luckPicked = true;
                        }

                        if (!luckPicked) {
                            float randomTest = UnityEngine.Random.value;
                            if (randomTest < 0.06f) {
                                luckPicked = true;
                            }
                        }
                    
                        if (luckPicked) {
                            sectionsWithoutItem = 0;
                            sectionWithoutItem = true;
                            yDestIfObstacle = 2f;

                            float randomLuck = UnityEngine.Random.value;
                            if (randomLuck < 0.3f) {
                                setItems = 5;
                            }
                            else if (randomLuck < 0.55f) {
                                setItems = 3;
                            }
                            else if (randomLuck < 0.85f) {
                                setItems = 6;
                            }
                            else {
                                setItems = 4;
                            }
                            // Stays forced until placement succeeds, so a blocked luck set moves
                            // to the next slot.
                            forcedItem = setItems;
                        }
                        else {
                            // The clearance behind the slot grows with the normal set: 3.8 for set
                            // 0, 5.25 for set 1, and 6.8 for set 2.
                            int rndSetItems = UnityEngine.Random.Range(2,5);
                            setItems = rndSetItems-2;
                        
                            if (rndSetItems == 2) {
                                yDestIfObstacle = 3.8f;
                            }
                            else if (rndSetItems == 3) {
                                yDestIfObstacle = 5.25f;
                            }
                            else if (rndSetItems == 4) {
                                yDestIfObstacle = 6.8f;
                            }
                        }
                    }

                }
                else {
                    setItems = forcedItem;
                    yDestIfObstacle = 2f;


                    if (setItems >= 3) {
                        luckPicked = true;
                    }
                }

                Vector3 aux = posItemNow - tempCurrentTile2.forward*yDestIfObstacle;
                // The clearance must be free of colliders in both directions. The reverse cast
                // catches a collider that contains the start point, which a Unity linecast
                // starting inside it does not report.
                if (!Physics.Linecast(posItemNow, aux) && !Physics.Linecast(aux, posItemNow)) {
                    
                    bool itemBlocked = false;
                    // Luck sets also need the same line to be clear 0.45 units higher.
                    if (luckPicked) {
                        Vector3 test = posItemNow + Vector3.up*0.45f;
                        Vector3 aux2 = aux + Vector3.up*0.45f;

                        if (Physics.Linecast(test, aux2) || Physics.Linecast(aux2, test)) {
                            itemBlocked = true;
                        }
                    }

                    if (!itemBlocked) {

                        forcedItem = -1;

                        // Placed 0.75 units back from the slot; normal sets sit 0.1 lower than
                        // luck sets.
                        posItemNow -= tempCurrentTile2.forward*0.75f;

                        GameObject item = null;
                        List<GameObject> itemsList = null;

                        instantiatedSetsItems.TryGetValue(setItems, out itemsList);
                        if (itemsList != null) {
                            for (int i = 0; i < itemsList.Count; i++) {

                                if (!itemsList[i].activeInHierarchy) {
                                    item = itemsList[i];
                                    break;
                                }

                            }
                        }

                        if (item == null) {

                            Vector3 newPos = posItemNow;
                            if (!luckPicked) {
                                newPos -= Vector3.up*0.1f;
                            }

                            item = Instantiate(itemPrefabs[setItems], newPos, Quaternion.Euler(0f,90*(tempOrientationHelper+2),0f)) as GameObject;
                            item.transform.parent = itemsParent;

                            List<GameObject> auxList;
                            if (instantiatedSetsItems.TryGetValue(setItems, out auxList)) {
                                instantiatedSetsItems[setItems].Add(item);
                            }
                            else {
                                auxList = new List<GameObject>();
                                auxList.Add(item);
                                instantiatedSetsItems.Add(setItems, auxList);
                            }
                        }
                        else {
                            item.SetActive(true);
                            Vector3 newPos = posItemNow;
                            if (!luckPicked) {
                                newPos -= Vector3.up*0.1f;
                            }
                            item.transform.position = newPos;
                            item.transform.rotation = Quaternion.Euler(0f,90*(tempOrientationHelper+2),0f);
                        }

                        // Under Lock, the set 3 items have their effects turned off.
                        if (luck == LuckOptions.Lock && setItems == 3) {
                            FxDeactivator fxdeactivator = item.GetComponent<FxDeactivator>();
                            if (fxdeactivator) {
                                fxdeactivator.DeactivateFX();
                            }
                        }

                        // Items share obstacleHash with obstacles, so they are hidden by the same
                        // tile-leave step.
                        uint key = CheckTile(posItemNow.x, posItemNow.z);

                        List<GameObject> itemObstacleList;
                        if (obstacleHash.TryGetValue(key, out itemObstacleList)) {
                            itemObstacleList.Add(item);
                        }
                        else {
                            itemObstacleList = new List<GameObject>();
                            itemObstacleList.Add(item);
                            obstacleHash.Add(key, itemObstacleList);
                        }
                    }
                }

                // Slot spacing is 6 for Coins, 4.5 for Lock, and otherwise random from 10 to 20.
                float dist = 0f;

                if (luck == LuckOptions.Coins) {
                    dist = 6f;
                }
                else if (luck == LuckOptions.Lock) {
                    dist = 4.5f;
                }
                else {
                    dist = UnityEngine.Random.Range(minSetItemsDist, maxSetItemsDist);
                }

                posItem -= tempCurrentTile2.forward*dist;
                distSecuriBlock += dist;
            }

            // The sections-without-luck counter grows only when no slot in this section picked a
            // luck set.
            if (!sectionWithoutItem) {
                sectionsWithoutItem++;
            }

            // The special rows go (n-1)*10+2 units behind the last tile's back edge, which is 2
            // units before the run's first tile, or 7 units inside it for Foil because of its
            // 9-unit cut. Ghost puts set 6 across all lanes with set 4 three units further back;
            // Lock puts a single set 3 and Foil a single set 7, both raised 0.35.
            if (luck == LuckOptions.Ghost) {
                posItem = tempCurrentTile2.position - tempCurrentTile2.forward*tileHalfLength;
                posItem -= tempCurrentTile2.forward*tileLenght;
                posItem -= tempCurrentTile2.forward*(auxItemsLenghtPath + 2);

                SpawnItem(6, -1, posItem, true);
                SpawnItem(6, 0, posItem, true);
                SpawnItem(6, 1, posItem, true);

                posItem -= tempCurrentTile2.forward*3;

                SpawnItem(4, -1, posItem, true);
                SpawnItem(4, 0, posItem, true);
                SpawnItem(4, 1, posItem, true);
            }
            else if (luck == LuckOptions.Lock) {

                posItem = tempCurrentTile2.position - tempCurrentTile2.forward*tileHalfLength;
                posItem -= tempCurrentTile2.forward*tileLenght;
                posItem -= tempCurrentTile2.forward*(auxItemsLenghtPath + 2);
                posItem += Vector3.up*0.35f;

                SpawnItem(3, 0, posItem, true);
            }
            else if (luck == LuckOptions.Foil) {

                posItem = tempCurrentTile2.position - tempCurrentTile2.forward*tileHalfLength;
                posItem -= tempCurrentTile2.forward*tileLenght;
                posItem -= tempCurrentTile2.forward*(auxItemsLenghtPath + 2);
                posItem += Vector3.up*0.35f;

                SpawnItem(7, 0, posItem);
            }
        }

        // Elements are spawned for the current tutorial section number before it is incremented,
        // and the trigger message index restarts.
        if (tutorialActive) {
            tutorialAuxCostume = PlayerControl.Instance.GetActiveCostume();
            SpawnTutorialElements(numberOfStraightPath);
            tutorialSection++;
            tutorialMsgInd = 0;
        }
    }

    /// <summary>
    /// Places one obstacle of an exact type in a lane from the pool and registers its tile. Its
    /// rotation uses tempOrientationHelper, so the heading of the section being built must already
    /// be saved; SpawnTile's wall placements rely on this.
    /// </summary>
    private GameObject SpawnObstacle(int obstacleIndex, int lane, Vector3 obstaclePos) {
        GameObject obstacle = null;

        List<GameObject> obstacleList = null;

        instantiatedObstacles.TryGetValue(obstacleIndex, out obstacleList);
        if (obstacleList != null) {
            for (int i = 0; i < obstacleList.Count; i++) {
                if (!obstacleList[i].activeInHierarchy) {
                    obstacle = obstacleList[i];
                    break;
                }
            }
        }

        if (obstacle == null) {
            obstacle = Instantiate(obstacles[obstacleIndex],
                                   obstaclePos,
                                   Quaternion.Euler(0f, 90*tempOrientationHelper, 0f)) as GameObject;
            obstacle.transform.parent = obstacleParent;

            List<GameObject> auxList;
            if (instantiatedObstacles.TryGetValue(obstacleIndex, out auxList)) {
                instantiatedObstacles[obstacleIndex].Add(obstacle);
            }
            else {
                auxList = new List<GameObject>();
                auxList.Add(obstacle);
                instantiatedObstacles.Add(obstacleIndex, auxList);
            }
        }
        else {
            obstacle.SetActive(true);
            obstacle.transform.position = obstaclePos;
            obstacle.transform.rotation = Quaternion.Euler(0f, 90*tempOrientationHelper, 0f);

            ObstacleManager obsManager = obstacle.GetComponent<ObstacleManager>();
            if (obsManager != null) {
                obsManager.ResetObstacle();
            }
        }

        Transform obstacleTransform = obstacle.transform;

        if (lane != 0) {
            obstacleTransform.position += obstacleTransform.right*lane*laneWidth;
        }

        uint key = CheckTile(obstacleTransform.position.x, obstacleTransform.position.z);

        List<GameObject> obstacleList2;
        if (obstacleHash.TryGetValue(key, out obstacleList2)) {
            obstacleList2.Add(obstacle);
        }
        else {
            obstacleList2 = new List<GameObject>();
            obstacleList2.Add(obstacle);
            obstacleHash.Add(key, obstacleList2);
        }

        return obstacle;
    }

    /// <summary>
    /// Places one item set in a lane from the pool, rotated to face back toward the player,
    /// registers it in obstacleHash, and can switch off its effects.
    /// </summary>
    private void SpawnItem(int itemIndex, int lane, Vector3 itemPos, bool deactivateFX = false) {
        GameObject item = null;

        List<GameObject> itemList = null;

        instantiatedSetsItems.TryGetValue(itemIndex, out itemList);
        if (itemList != null) {
            for (int i = 0; i < itemList.Count; i++) {

                if (!itemList[i].activeInHierarchy) {
                    item = itemList[i];
                    break;
                }

            }
        }

        if (item == null) {

            item = Instantiate(itemPrefabs[itemIndex], itemPos, Quaternion.Euler(0f, 90*(tempOrientationHelper+2), 0f)) as GameObject;
            item.transform.parent = itemsParent;

            List<GameObject> auxList;
            if (instantiatedSetsItems.TryGetValue(itemIndex, out auxList)) {
                instantiatedSetsItems[itemIndex].Add(item);
            }
            else {
                auxList = new List<GameObject>();
                auxList.Add(item);
                instantiatedSetsItems.Add(itemIndex, auxList);
            }
        }
        else {
            item.SetActive(true);
            item.transform.position = itemPos;
            item.transform.rotation = Quaternion.Euler(0f, 90*(tempOrientationHelper+2), 0f);
        }

        Transform auxTransform = item.transform;
        if (lane != 0) {
            auxTransform.position += auxTransform.right*lane*laneWidth;
        }

        uint key = CheckTile(auxTransform.position.x, auxTransform.position.z);

        List<GameObject> itemObstacleList;
        if (obstacleHash.TryGetValue(key, out itemObstacleList)) {
            itemObstacleList.Add(item);
        }
        else {
            itemObstacleList = new List<GameObject>();
            itemObstacleList.Add(item);
            obstacleHash.Add(key, itemObstacleList);
        }

        if (deactivateFX) {
            FxDeactivator fxdeactivator = item.GetComponent<FxDeactivator>();
            if (fxdeactivator) {
                fxdeactivator.DeactivateFX();
            }
        }
    }

    /// <summary>
    /// Starts a path from the origin: a first straight tile with an empty child so it gets no
    /// decal, then a 7-tile section with no obstacles or items. The section ends in a forced turn:
    /// always a right-type tile in the tutorial, otherwise a right-type tile or index 0 with equal
    /// chance. The normal shader is then applied directly, whatever was deferred.
    /// </summary>
    private void SpawnFirstSection() {
        GameObject firstTrigger;
        int pathTileIndex;

        pathTileIndex = straightTilesStartIndex;
        SpawnTile(false, pathTileIndex);

        firstTrigger = new GameObject();
        firstTrigger.transform.parent = currentTile;

        laneReferenceTile = currentTile;

        if (tutorialActive) {
            tutorialPrefab = Instantiate(tutorialMsgPrefabs[0],
                                         Vector3.zero, Quaternion.identity) as GameObject;
            SpawnTilesVisibility(7, false, false, rightTilesStartIndex);

            // The end tile must have a child named TriggerArea; it is enlarged so the first
            // tutorial trigger is hard to miss.
            Transform triggerArea = currentTile.Find("TriggerArea");
            triggerArea.localScale = new Vector3(12f, 4f, 4f);
            triggerArea.localPosition = new Vector3(4f, 2f, 0f);
        }
        else {
            if (UnityEngine.Random.value < 0.5f) {
                SpawnTilesVisibility(7, false, false, rightTilesStartIndex);
            }
            else {
                SpawnTilesVisibility(7, false, false, 0);
            }
        }

        ApplyNormalShader();
    }

    /// <summary>
    /// Runs instead of normal spawning while the tutorial is active. Each case replaces the message
    /// prefab at the end tile just reached and adds a fixed-length section without random obstacles
    /// or items; SpawnTutorialElements then adds the scripted layout.
    /// </summary>
    private void SpawnTilesTutorial() {
        switch (tutorialSection) {
            case 1: {

                Destroy(tutorialPrefab);
                tutorialPrefab = Instantiate(tutorialMsgPrefabs[1],
                                             currentTile.position, Quaternion.Euler(0f, 90*orientationHelper,0f)) as GameObject;
                SpawnTilesVisibility(7, false, false, rightTilesStartIndex);

                // Sections 1 to 3 resize the new end tile's TriggerArea, each to its own width.
                Transform triggerArea = currentTile.Find("TriggerArea");
                triggerArea.localScale = new Vector3(14f, 4f, 4f);

            }
            break;

            case 2: {

                Destroy(tutorialPrefab);
                tutorialPrefab = Instantiate(tutorialMsgPrefabs[2],
                                             currentTile.position, Quaternion.Euler(0f, 90*orientationHelper,0f)) as GameObject;
                SpawnTilesVisibility(8, false, false, 0);

                Transform triggerArea = currentTile.Find("TriggerArea");
                triggerArea.localScale = new Vector3(12f, 4f, 4f);

            }
            break;

            case 3: {

                Destroy(tutorialPrefab);
                tutorialPrefab = Instantiate(tutorialMsgPrefabs[3],
                                             currentTile.position, Quaternion.Euler(0f, 90*orientationHelper,0f)) as GameObject;
                SpawnTilesVisibility(7, false, false, 0);

                Transform triggerArea = currentTile.Find("TriggerArea");
                triggerArea.localScale = new Vector3(10f, 4f, 4f);

            }
            break;

            case 4: {
                Destroy(tutorialPrefab);
                tutorialPrefab = Instantiate(tutorialMsgPrefabs[4],
                                             currentTile.position, Quaternion.Euler(0f, 90*orientationHelper,0f)) as GameObject;
                SpawnTilesVisibility(10, false, false, 0);
            }
            break;

            case 5: {
                Destroy(tutorialPrefab);
                tutorialPrefab = Instantiate(tutorialMsgPrefabs[5],
                                             currentTile.position, Quaternion.Euler(0f, 90*orientationHelper,0f)) as GameObject;
                SpawnTilesVisibility(6, false, false, 0);

                ActivateAndPlayTweenAttackAndCostumeButtons();
            }
            break;

            case 6: {
                Destroy(tutorialPrefab);
                tutorialPrefab = Instantiate(tutorialMsgPrefabs[6],
                                             currentTile.position, Quaternion.Euler(0f, 90*orientationHelper,0f)) as GameObject;
                SpawnTilesVisibility(11, false, false, 0);
            }
            break;

            // End of tutorial
            default: {
                SpawnTilesVisibility(-1, true, true);

                tutorialActive = false;

                if (tutorialMsgHUD != null) {
                    Destroy(tutorialMsgHUD);
                }
                if (buttonGlowHUD != null) {
                    Destroy(buttonGlowHUD);
                }

                tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[19]);
                timerTutorialMsg = 2f;
                tutorialMsgCallbackPending = true;

                PlayerPrefs.SetInt("TutorialFinished", 1);
                PlayerPrefs.Save();

            }
            break;
        }
    }

    /// <summary>
    /// Places fixed obstacle and item layouts for a tutorial section, measured back from the centre
    /// of the last straight tile; section 0 and numbers above 6 match no case and place nothing.
    /// </summary>
    private void SpawnTutorialElements(int nStraight) {
        Vector3 aux2 = tempCurrentTile2.position;

        switch (tutorialSection) {
            case 1: {
                aux2 -= tempCurrentTile2.forward*(13);
                SpawnObstacle(0, 1, aux2);
                aux2 -= tempCurrentTile2.forward*(10);
                SpawnObstacle(1, -1, aux2);
                aux2 -= tempCurrentTile2.forward*(10);
                SpawnObstacle(0, 0, aux2);
            }
            break;

            case 2: {
                aux2 -= tempCurrentTile2.forward*(10);
                SpawnObstacle(7, 0, aux2);
                aux2 -= tempCurrentTile2.forward*(16);
                SpawnObstacle(1, -1, aux2);
                aux2 -= tempCurrentTile2.forward*(10);
                SpawnObstacle(0, 0, aux2);
                aux2 -= tempCurrentTile2.forward*(20);
                SpawnObstacle(5, 0, aux2);
            }
            break;

            case 3: {
                aux2 -= tempCurrentTile2.forward*(7);
                SpawnObstacle(2, 0, aux2);
                aux2 -= tempCurrentTile2.forward*(15);
                SpawnObstacle(2, -1, aux2);
                SpawnObstacle(2, 0, aux2);
                SpawnObstacle(2, 1, aux2);
                aux2 -= tempCurrentTile2.forward*(18);
                SpawnObstacle(9, 0, aux2);
            }
            break;

            case 4: {
                // Obstacle 11 comes first if a costume was worn when the section spawned and 10
                // first if not, so the player meets the other kind second; the costume is locked
                // for this section.
                bool costumeLocked = true;

                if (tutorialAuxCostume == PlayerControl.Costumes.None) {
                    costumeLocked = false;
                }

                PlayerControl.Instance.LockCostume();

                aux2 -= tempCurrentTile2.forward*(8);

                if (costumeLocked) {
                    SpawnObstacle(11, 0, aux2);
                }
                else {
                    SpawnObstacle(10, 0, aux2);
                }

                aux2 -= tempCurrentTile2.forward*(40);

                if (costumeLocked) {
                    SpawnObstacle(10, 0, aux2);
                }
                else {
                    SpawnObstacle(11, 0, aux2);
                }
            }
            break;

            case 5: {
                // Same swap with full rows of types 3 and 4, and the costume is unlocked again.
                bool costumeLocked = true;

                if (tutorialAuxCostume == PlayerControl.Costumes.None) {
                    costumeLocked = false;
                }

                PlayerControl.Instance.UnlockCostume();

                aux2 -= tempCurrentTile2.forward*(10);
                if (costumeLocked) {
                    SpawnObstacle(3, -1, aux2);
                    SpawnObstacle(3, 0, aux2);
                    SpawnObstacle(3, 1, aux2);
                }
                else {
                    SpawnObstacle(4, -1, aux2);
                    SpawnObstacle(4, 0, aux2);
                    SpawnObstacle(4, 1, aux2);
                }

                aux2 -= tempCurrentTile2.forward*(30);
                if (costumeLocked) {
                    SpawnObstacle(4, -1, aux2);
                    SpawnObstacle(4, 0, aux2);
                    SpawnObstacle(4, 1, aux2);
                }
                else {
                    SpawnObstacle(3, -1, aux2);
                    SpawnObstacle(3, 0, aux2);
                    SpawnObstacle(3, 1, aux2);
                }
            }
            break;

            case 6: {

                // Luck rows are placed at height 0.45; the single items after them sit 0.1 lower,
                // matching the heights of the random layout.
                aux2 += Vector3.up*0.45f;
                aux2 -= tempCurrentTile2.forward*(18);
                SpawnItem(3, -1, aux2);
                SpawnItem(3, 0, aux2);
                SpawnItem(3, 1, aux2);

                aux2 -= tempCurrentTile2.forward*(8);
                SpawnItem(4, -1, aux2);
                SpawnItem(4, 0, aux2);
                SpawnItem(4, 1, aux2);

                aux2 -= Vector3.up*0.1f;

                aux2 -= tempCurrentTile2.forward*(15);
                SpawnItem(1, -1, aux2);

                aux2 -= tempCurrentTile2.forward*(12);
                SpawnItem(0, 1, aux2);

                aux2 -= tempCurrentTile2.forward*(12);
                SpawnItem(2, 0, aux2);
            }
            break;
        }
    }

    /// <summary>
    /// Switches all four material arrays to their curved shaders and sets _QOffset to plus or minus
    /// 20 on x at random; the outdoors variant adds 10 on y and unlocks the outside achievement the
    /// first time. The materials are shared, so every renderer using them changes.
    /// </summary>
    public void ApplyCurvedShader(bool shaderOutdoors = false) {

        curvedShaderActive = true;
        Vector4 value = Vector4.zero;

        if (!shaderOutdoors) {
            if (UnityEngine.Random.value < 0.5f) {
                value = new Vector4(20, 0, 0, 0);
            }
            else {
                value = new Vector4(-20, 0, 0, 0);
            }
        }
        else {
            if (!PlayerControl.Instance.IsAchieveOutside()) {
                PlayerControl.Instance.SetAchieveOutside();
                PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_OUTSIDE", true);
            }

            if (UnityEngine.Random.value < 0.5f) {
                value = new Vector4(20, 10, 0, 0);
            }
            else {
                value = new Vector4(-20, 10, 0, 0);
            }
        }


        for (int i = 0; i < curvableMaterials.Length; i++) {
            curvableMaterials[i].shader = curvedShader;
            curvableMaterials[i].SetVector("_QOffset", value);
        }

        for (int i = 0; i < curvableParticleAddMaterials.Length; i++) {
            curvableParticleAddMaterials[i].shader = curvedParticleAddShader;
            curvableParticleAddMaterials[i].SetVector("_QOffset", value);
        }
        for (int i = 0; i < curvableParticleMultMaterials.Length; i++) {
            curvableParticleMultMaterials[i].shader = curvedParticleMultShader;
            curvableParticleMultMaterials[i].SetVector("_QOffset", value);
        }
        for (int i = 0; i < curvableUnlitMaterials.Length; i++) {
            curvableUnlitMaterials[i].shader = curvedUnlitShader;
            curvableUnlitMaterials[i].SetVector("_QOffset", value);
        }
    }

    /// <summary>
    /// Restores the normal shaders and leaves _QOffset as it was.
    /// </summary>
    public void ApplyNormalShader() {
        curvedShaderActive = false;

        for (int i = 0; i < curvableMaterials.Length; i++) {
            curvableMaterials[i].shader = normalShader;
        }

        for (int i = 0; i < curvableParticleAddMaterials.Length; i++) {
            curvableParticleAddMaterials[i].shader = particleAddShader;
        }
        for (int i = 0; i < curvableParticleMultMaterials.Length; i++) {
            curvableParticleMultMaterials[i].shader = particleMultShader;
        }
        for (int i = 0; i < curvableUnlitMaterials.Length; i++) {
            curvableUnlitMaterials[i].shader = unlitShader;
        }
    }

    /// <summary>
    /// Called with the chosen branch while a fork is pending. The first fork ever seen, tracked by
    /// the ChoiceSeen key, always yields Coins. Later forks draw luck from the cumulative
    /// thresholds; Foil, Ghost and Coins notify the treasure quest. Any value other than 1 or 2
    /// clears the fork without building a section.
    /// </summary>
    public void SetChoice(int ch) {
        if (choiceActive) {
            choiceActive = false;
            LuckOptions luck = LuckOptions.Nothing;
            int nStraightAux = -1;

            if (PlayerPrefs.GetInt("ChoiceSeen") == 0) {
                PlayerPrefs.SetInt("ChoiceSeen", 1);
                PlayerPrefs.Save();

                if (PlayerControl.Instance.IsAudioFxEnabled()) {
                    AudioController.Play("CasinoSlots");
                }

                luck = LuckOptions.Coins;
                nStraightAux = 10;

                PlayerControl.Instance.NotifyQuestFindTreasure();

                if (!achieveLuck1) {
                    achieveLuck1 = true;
                    PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_LUCK_1", true);
                }
            }
            else {

                float randomLuck = UnityEngine.Random.value;
                if (randomLuck < luckChoiceFoilChance) {
                    if (PlayerControl.Instance.IsAudioFxEnabled()) {
                        AudioController.Play("KidsCheer");
                    }
                    luck = LuckOptions.Foil;

                    PlayerControl.Instance.NotifyQuestFindTreasure();
                    
                    if (!achieveLuck2) {
                        achieveLuck2 = true;
                        PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_LUCK_2", true);
                    }
                }
                else if (randomLuck < luckChoiceGhostChance) {
                    if (PlayerControl.Instance.IsAudioFxEnabled()) {
                        AudioController.Play("GoodLuck");
                    }
                    luck = LuckOptions.Ghost;

                    PlayerControl.Instance.NotifyQuestFindTreasure();
                }
                else if (randomLuck < luckChoiceLockChance) {
                    if (PlayerControl.Instance.IsAudioFxEnabled()) {
                        AudioController.Play("BadLuck");
                    }
                    luck = LuckOptions.Lock;
                }
                else if (randomLuck < luckChoiceCoinsChance) {
                    if (PlayerControl.Instance.IsAudioFxEnabled()) {
                        AudioController.Play("CasinoSlots");
                    }
                    luck = LuckOptions.Coins;
                    nStraightAux = 10;

                    PlayerControl.Instance.NotifyQuestFindTreasure();

                    if (!achieveLuck1) {
                        achieveLuck1 = true;
                        PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_LUCK_1", true);
                    }
                }
            }

            // Branch 2 is the left branch, where currentTile and the heading already point, so the
            // right branch is marked for removal; Coins also applies the curved shader at once.
            if (ch == 2) {
                pathMarkedToDelete = path1Tile;
                SpawnTilesVisibility(nStraightAux, true, true, 255, luck);
                if (luck == LuckOptions.Coins) {
                    ApplyCurvedShader();
                }
            }
            else if (ch == 1) {
                // Branch 1 marks the left branch for removal, turns the heading from the left
                // branch's to the right branch's with +2, and continues from the stored right
                // branch tile.
                pathMarkedToDelete = path2Tile;

                orientationHelper += 2;

                currentTile = tempCurrentTile1;
                SpawnTilesVisibility(-1, true, true, 255, luck);
            }
        } 
    }

    #region get_set
    public Transform GetLaneReferenceTile() {
        return laneReferenceTile;
    }

    /// <summary>
    /// The HUD message is destroyed only when a crash starts, but the button glow is destroyed on
    /// every call.
    /// </summary>
    public void SetPlayerCrashed(bool val) {
        playerCrashed = val;

        if (playerCrashed && tutorialMsgHUD != null) {
            Destroy(tutorialMsgHUD);
        }
        if (buttonGlowHUD != null) {
            Destroy(buttonGlowHUD);
        }
    }

    public bool IsTutorialActive() {
        return tutorialActive;
    }

    /// <summary>
    /// Clears the five slots and sets the index to 0, so Update stores tiles left during the
    /// cutscene instead of hiding them.
    /// </summary>
    public void StartCutscene() {
        if (tilesCutsceneToDelete == null) {
            tilesCutsceneToDelete = new GameObject[5];
        }
        else {
            tilesCutsceneToDelete[0] = null;
            tilesCutsceneToDelete[1] = null;
            tilesCutsceneToDelete[2] = null;
            tilesCutsceneToDelete[3] = null;
            tilesCutsceneToDelete[4] = null;
        }

        cutsceneTileToDelete.SetActive(true);

        postponeDeletesIndex = 0;
    }

    /// <summary>
    /// Hides and unregisters the stored tiles, then sets the index to 5 so tiles are hidden at once
    /// again.
    /// </summary>
    public void EndCutscene() {
        cutsceneTileToDelete.SetActive(false);

        if (tilesCutsceneToDelete != null) {
            for (int i = 0; i < tilesCutsceneToDelete.Length; i++) {
                if (tilesCutsceneToDelete[i] != null) {
                    tilesCutsceneToDelete[i].SetActive(false);
                    tileHash.Remove(CheckTile(tilesCutsceneToDelete[i].transform.position.x,
                                              tilesCutsceneToDelete[i].transform.position.z));
                }
            }
        }

        postponeDeletesIndex = 5;
    }

    /// <summary>
    /// Called when a tutorial trigger fires; the section number and how many triggers already fired
    /// choose which message and button glow to show and which callback to request from
    /// PlayerControl. Messages flagged as pending are removed by Update's timer; the others stay
    /// until the next trigger or callback.
    /// </summary>
    public void NotifyTutorialTriggerEnter() {
        switch (tutorialSection) {
            case 1: {

                if (tutorialMsgHUD != null) {
                    Destroy(tutorialMsgHUD);
                }
                if (buttonGlowHUD != null) {
                    Destroy(buttonGlowHUD);
                }

                tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[0]);
                PlayerControl.Instance.TutorialCallbackPending(2, 5f, true, true);
                tutorialMsgCallbackPending = false;
            }
            break;

            case 2: {

                if (tutorialMsgHUD != null) {
                    Destroy(tutorialMsgHUD);
                }
                if (buttonGlowHUD != null) {
                    Destroy(buttonGlowHUD);
                }

                if (tutorialMsgInd == 0) {
                    tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[1]);

                    // The follow-up request depends on whether the player is in the centre lane
                    // when the trigger fires.
                    if (PlayerControl.Instance.GetCurrentLane() == 0) {
                        PlayerControl.Instance.TutorialCallbackPending(6, 5f, true, true);
                    }
                    else {
                        PlayerControl.Instance.TutorialCallbackPending(99, 3f, true, false);
                    }

                    tutorialMsgCallbackPending = false;
                }
                else {
                    tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[2]);
                    tutorialMsgCallbackPending = true;
                    timerTutorialMsg = 1.15f;
                }

                tutorialMsgInd++;

            }
            break;

            case 3: {
                if (tutorialMsgHUD != null) {
                    Destroy(tutorialMsgHUD);
                }
                if (buttonGlowHUD != null) {
                    Destroy(buttonGlowHUD);
                }

                if (tutorialMsgInd == 0) {
                    tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[3]);
                    PlayerControl.Instance.TutorialCallbackPending(3, 5f, true, true);
                    tutorialMsgCallbackPending = false;
                }
                else if (tutorialMsgInd == 1) {
                    tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[4]);
                    PlayerControl.Instance.TutorialCallbackPending(4, 5f, true, true);
                    tutorialMsgCallbackPending = false;
                }
                else {
                    tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[5]);
                    tutorialMsgCallbackPending = true;
                    timerTutorialMsg = 1.1f;
                }

                tutorialMsgInd++;

            }
            break;

            case 4: {
                if (tutorialMsgHUD != null) {
                    Destroy(tutorialMsgHUD);
                }
                if (buttonGlowHUD != null) {
                    Destroy(buttonGlowHUD);
                }

                if (tutorialMsgInd == 0) {

                    tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[6]);

                    ActivateAttackButtonSpriteTutorial();

                    PlayerControl.Instance.TutorialCallbackPending(0, 5f, true, true);

                    buttonGlowHUD = NGUITools.AddChild(spriteButtonAttack, buttonGlow);
                }
                else {
                    tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[7]);

                    PlayerControl.Instance.CancelTimeScale();

                    PlayerControl.Instance.TutorialCallbackPending(0, 5f, true, true);

                    buttonGlowHUD = NGUITools.AddChild(spriteButtonAttack, buttonGlow);
                }

                tutorialMsgCallbackPending = false;
                tutorialMsgInd++;

            }
            break;

            case 5: {

                if (tutorialMsgHUD != null) {
                    Destroy(tutorialMsgHUD);
                }
                if (buttonGlowHUD != null) {
                    Destroy(buttonGlowHUD);
                }

                if (tutorialMsgInd == 0) {
                    tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[8]);

                    ActivateCostumeButtonSpriteTutorial();

                    PlayerControl.Instance.TutorialCallbackPending(1, 5f, true, true);

                    buttonGlowHUD = NGUITools.AddChild(spriteButtonCostume, buttonGlow);
                }
                else if (tutorialMsgInd == 1) {    
                    // The message shown depends on whether the player wore this costume when the
                    // section spawned.
                    if (tutorialAuxCostume == PlayerControl.Costumes.Ninja) {
                        tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[9]);
                    }
                    else {
                        tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[10]);
                    }

                    PlayerControl.Instance.CancelTimeScale();

                    PlayerControl.Instance.TutorialCallbackPending(0, 5f, true, true);

                    buttonGlowHUD = NGUITools.AddChild(spriteButtonAttack, buttonGlow);
                }
                else if (tutorialMsgInd == 2) {
                    if (tutorialAuxCostume == PlayerControl.Costumes.Ninja) {
                        tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[11]);

                        PlayerControl.Instance.TutorialCallbackPending(1, 5f, true, true);

                        buttonGlowHUD = NGUITools.AddChild(spriteButtonCostume, buttonGlow);
                    }
                    else {
                        tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[12]);

                        PlayerControl.Instance.TutorialCallbackPending(1, 5f, true, true);
                        buttonGlowHUD = NGUITools.AddChild(spriteButtonCostume, buttonGlow);
                    }
                }
                else {
                    PlayerControl.Instance.CancelTimeScale();
                }

                tutorialMsgCallbackPending = false;
                tutorialMsgInd++;

            }
            break;

            case 6: {

                if (tutorialMsgHUD != null) {
                    Destroy(tutorialMsgHUD);
                }
                if (buttonGlowHUD != null) {
                    Destroy(buttonGlowHUD);
                }

                if (tutorialMsgInd == 0) {
                    if (tutorialAuxCostume == PlayerControl.Costumes.None) {
                        tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[13]);
                        PlayerControl.Instance.CancelTimeScale();

                        // Sections 6 messages pick the button to highlight from the costume worn
                        // now, not the one recorded at spawn.
                        if (PlayerControl.Instance.GetActiveCostume() == PlayerControl.Costumes.Ninja) {
                            PlayerControl.Instance.TutorialCallbackPending(1, 5f, true, true);
                            buttonGlowHUD = NGUITools.AddChild(spriteButtonCostume, buttonGlow);
                        }
                        else {
                            PlayerControl.Instance.TutorialCallbackPending(0, 5f, true, true);
                            buttonGlowHUD = NGUITools.AddChild(spriteButtonAttack, buttonGlow);
                        }
                    }
                    else {
                        tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[14]);
                        PlayerControl.Instance.CancelTimeScale();

                        if (PlayerControl.Instance.GetActiveCostume() == PlayerControl.Costumes.Ninja) {
                            PlayerControl.Instance.TutorialCallbackPending(0, 5f, true, true);
                            buttonGlowHUD = NGUITools.AddChild(spriteButtonAttack, buttonGlow);
                        }
                        else {
                            PlayerControl.Instance.TutorialCallbackPending(1, 5f, true, true);
                            buttonGlowHUD = NGUITools.AddChild(spriteButtonCostume, buttonGlow);
                        }
                    }
                }
                else if (tutorialMsgInd == 1) {
                    if (tutorialAuxCostume == PlayerControl.Costumes.None) {
                        tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[15]);
                        PlayerControl.Instance.CancelTimeScale();

                        if (PlayerControl.Instance.GetActiveCostume() == PlayerControl.Costumes.Ninja) {
                            PlayerControl.Instance.TutorialCallbackPending(0, 5f, true, true);
                            buttonGlowHUD = NGUITools.AddChild(spriteButtonAttack, buttonGlow);
                        }
                        else {
                            PlayerControl.Instance.TutorialCallbackPending(1, 5f, true, true);
                            buttonGlowHUD = NGUITools.AddChild(spriteButtonCostume, buttonGlow);
                        }
                    }
                    else {
                        tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[16]);
                        PlayerControl.Instance.CancelTimeScale();

                        if (PlayerControl.Instance.GetActiveCostume() == PlayerControl.Costumes.Ninja) {
                            PlayerControl.Instance.TutorialCallbackPending(1, 5f, true, true);
                            buttonGlowHUD = NGUITools.AddChild(spriteButtonCostume, buttonGlow);
                        }
                        else {
                            PlayerControl.Instance.TutorialCallbackPending(0, 5f, true, true);
                            buttonGlowHUD = NGUITools.AddChild(spriteButtonAttack, buttonGlow);
                        }
                    }
                }
                else {
                    PlayerControl.Instance.CancelTimeScale();
                }

                tutorialMsgCallbackPending = false;
                tutorialMsgInd++;

            }
            break;

            case 7: {
                if (tutorialMsgHUD != null) {
                    Destroy(tutorialMsgHUD);
                }
                if (buttonGlowHUD != null) {
                    Destroy(buttonGlowHUD);
                }

                if (tutorialMsgInd == 0) {
                    tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[17]);
                    PlayerControl.Instance.CancelTimeScale();

                    PlayerControl.Instance.TutorialCallbackPending(99, 5f, false, true);
                }
                else {
                    tutorialMsgHUD = NGUITools.AddChild(tutorialWidgetHUD, tutorialMsgs[18]);

                    PlayerControl.Instance.TutorialCallbackPending(99, 5f, false, false);
                }

                tutorialMsgCallbackPending = false;
                tutorialMsgInd++;
                
            }
            break;

            default: {
                if (tutorialMsgHUD != null) {
                    Destroy(tutorialMsgHUD);
                }
                if (buttonGlowHUD != null) {
                    Destroy(buttonGlowHUD);
                }

            }
            break;
        }
    }

    /// <summary>
    /// Called back when a tutorial pause ends: restores time scale and removes the current message
    /// and glow.
    /// </summary>
    public void TutorialCallback() {
        PlayerControl.Instance.CancelTimeScale();

        if (tutorialMsgHUD != null) {
            Destroy(tutorialMsgHUD);
        }
        if (buttonGlowHUD != null) {
            Destroy(buttonGlowHUD);
        }
    }

    /// <summary>
    /// Shows the button and disables its alpha tween one frame later, through the coroutine below,
    /// so it stays visible without fading.
    /// </summary>
    public void ActivateAttackButtonSpriteTutorial() {
        spriteButtonAttack.SetActive(true);
        StartCoroutine(CoDisableTweenAttackButton());
    }

    public void ActivateCostumeButtonSpriteTutorial() {
        spriteButtonCostume.SetActive(true);
        StartCoroutine(CoDisableTweenCostumeButton());
    }

    /// <summary>
    /// Yielding null waits one frame before the tween is switched off.
    /// </summary>
    private IEnumerator CoDisableTweenAttackButton() {
        yield return null;

        TweenAlpha aux = spriteButtonAttack.GetComponent<TweenAlpha>();
        aux.enabled = false;
    }

    private IEnumerator CoDisableTweenCostumeButton() {
        yield return null;

        TweenAlpha aux = spriteButtonCostume.GetComponent<TweenAlpha>();
        aux.enabled = false;
    }

    /// <summary>
    /// Re-enables both button tweens and plays them forward.
    /// </summary>
    public void ActivateAndPlayTweenAttackAndCostumeButtons() {
        TweenAlpha aux = spriteButtonAttack.GetComponent<TweenAlpha>();
        aux.enabled = true;
        aux.PlayForward();

        aux = spriteButtonCostume.GetComponent<TweenAlpha>();
        aux.enabled = true;
        aux.PlayForward();
    }

    public int GetTutorialSection() {
        return tutorialSection;
    }

    public void SetPendingCallbackTileChange() {
        callbackTileChange = true;
    }
    #endregion

    #region outdoors
    /// <summary>
    /// Builds one prop tile per possible outdoor tile. Ground variants cycle through the ground
    /// array with sides alternating by index, and a tree is added at a 50% chance, cycling through
    /// the tree array on the opposite side. The tiles are shuffled with a Fisher-Yates pass, and
    /// props are instantiated only on the first 12, enough for the shortest outdoor run.
    /// </summary>
    private void InitializeOutdoorsProps() {
        outdoorsPropsTiles = new List<GameObject>();

        PropsOutdoorsManager manager;

        int groundCount = 0;
        int treeCount = 0;

        for (int i = 0; i < maxStraightPathOutdoorsTiles; i++) {
            GameObject aux = Instantiate(outdoorsPropsTileBase) as GameObject;
            outdoorsPropsTiles.Add(aux);

            manager = aux.GetComponent<PropsOutdoorsManager>();
            if (manager) {
                if (groundCount >= outdoorsPropsGround.Length) {
                    groundCount = 0;
                }
                manager.SetPendingPropGroundFixed(groundCount, i%2);
                groundCount++;

                if (UnityEngine.Random.value < 0.5f) {
                    if (treeCount >= outdoorsPropsTrees.Length) {
                        treeCount = 0;
                    }
                    manager.SetPendingPropTreeFixed(treeCount, (i+1)%2);
                    treeCount++;
                }
            }

            aux.SetActive(false);
            aux.transform.parent = propsParent;
        }

        for (int i = 0; i < outdoorsPropsTiles.Count; i++) {
            GameObject aux = outdoorsPropsTiles[i];
            int rand = UnityEngine.Random.Range(i, outdoorsPropsTiles.Count);
            outdoorsPropsTiles[i] = outdoorsPropsTiles[rand];
            outdoorsPropsTiles[rand] = aux;
        }

        for (int i = 0; i < minStraightPathOutdoorsTiles; i++) {
            manager = outdoorsPropsTiles[i].GetComponent<PropsOutdoorsManager>();
            manager.TryInstantiateProps();
        }

        maxInstantiatedPropsOutdoors = minStraightPathOutdoorsTiles;
    }
    #endregion

    #region atlas_wall
    /// <summary>
    /// With -1, picks a random texture different from the current one: a repeated draw moves to the
    /// next index, wrapping, so with 3 textures, current 2 and a draw of 2, it picks 0. With a
    /// single texture it stays on 0.
    /// </summary>
    private void ChangeWorldAtlasTex(int forceTexIndex = -1) {
        if (forceTexIndex == -1) {
            int rnd = UnityEngine.Random.Range(0, atlasWorldTextures.Length);
            if (worldTexIndex != rnd) {
                worldTexIndex = rnd;
            }
            else {
                worldTexIndex = (rnd+1)%atlasWorldTextures.Length;
            }
        }
        else {
            worldTexIndex = forceTexIndex;
        }

        curvableMaterials[4].mainTexture = atlasWorldTextures[worldTexIndex];
    }

    #endregion

    /// <summary>
    /// Hides every tracked tile, obstacle and item, replaces both ID maps, and resets the path
    /// state to its starting values. It then rereads the tutorial flag, clears tutorial HUD pieces
    /// and rebuilds the first section. The per-type pools are kept, so the hidden objects are
    /// reused.
    /// </summary>
    public void ResetPath() {

        foreach (KeyValuePair<uint, GameObject> kpGO in tileHash) {
            kpGO.Value.SetActive(false);
        }

        tileHash = new Dictionary<uint, GameObject>();

        foreach (KeyValuePair<uint, List<GameObject>> kpGO in obstacleHash) {

            List<GameObject> obstacles = kpGO.Value;

            for (int i = 0; i < obstacles.Count; i++) {
                obstacles[i].SetActive(false);
            }
        }

        obstacleHash = new Dictionary<uint, List<GameObject>>();

        currentTile = null;
        playerTile = 2147450879;
        orientationHelper = 0;
        tileMarkedToDelete = null;
        pathMarkedToDelete = null;
        tileIDMarkedToDelete = 0;
        lastVisibleTile = 0;
        choiceActive = false;
        playerCrashed = false;
        ignoreNextTileTravese = false;
        callbackTileChange = false;
        timerCostumeObstacles = 0f;
        costumeObstaclesEnabled = false;
        forcedItem = -1;
        sectionsWithoutItem = 0;
        // The obstacle spacing ramp restarts from the base range.
        obstDistTimer = Time.time;
        minObstacleDist = 12f;
        maxObstacleDist = 27f;

        outdoors = false;
        outdoorsStart = false;
        timerTutorialMsg = 0f;
        tutorialMsgCallbackPending = false;

        if (PlayerPrefs.GetInt("TutorialFinished") != 1) {
            tutorialActive = true;
        }
        else {
            tutorialActive = false;
        }

        if (tutorialActive) {
            tutorialSection = 0;
            if (tutorialPrefab != null) {
                Destroy(tutorialPrefab);
            }
            tutorialMsgInd = 0;
            PlayerControl.Instance.CancelTimeScale();
            if (tutorialMsgHUD != null) {
                Destroy(tutorialMsgHUD);
            }
            if (buttonGlowHUD != null) {
                Destroy(buttonGlowHUD);
            }
        }

        // The pending texture change is dropped, because the atlas is forced back to 0.
        ChangeWorldAtlasTex(0);
        changeWallTexPending = false;
        SpawnFirstSection();

    }
}
