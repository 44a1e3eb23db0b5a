/*
 * Runs the player character of a lane-based endless runner as one Unity component, reachable
 * through the static Instance. Start caches components and settings, CoInitializePrefabs briefly
 * runs both costumes and the ghost, and the intro cutscene then hands over to StartGame, which is
 * what lets ProcessInput act. During play Update moves the player forward, ramps speed, integrates
 * jumps, times rolls and attacks, steers lane changes and corners and, after a crash, runs the
 * resurrect countdown; LateUpdate replays orders that arrived while the player was busy.
 * OnTriggerEnter turns collisions into coins, items, turn areas, shield hits or crashes. The
 * per-run counters it fills are checked against quests every frame and added to PlayerPrefs by
 * GameOver or ResetGame, whichever runs first.
 */
using UnityEngine;
using System.Collections;
using System;

public class PlayerControl : MonoBehaviour {

	/// <summary>
	/// ProcessInput only acts while the state is InputGame; as the first member, InputDisabled is
	/// also the value inputState holds until StartGame or cutscene phase 4 switches it.
	/// </summary>
	private enum InputStates
	{
		InputDisabled,
		InputGame,
		InputPause
	};
	
    /// <summary>
    /// While gameState is Cutscene, Update feeds cutsceneTimer into ProcessCutscenePhase and calls
    /// StartGame at the end, which sets NormalPlay again.
    /// </summary>
    public enum GameStates
    {
        NormalPlay,
        Cutscene,
    };
    
    /// <summary>
    /// NOTE: SwipeLeft and SwipeRight are swapped!
    /// </summary>
    public enum InputOrders
    {
        /// <summary>
        /// ProcessInput maps SwipeRight to ChangeLaneStart(true), which raises the lane index
        /// toward +1, and SwipeLeft to ChangeLaneStart(false); SwipeUp jumps, SwipeDown rolls,
        /// SingleTouchRightScreen attacks and SingleTouchLeftScreen changes costume.
        /// </summary>
        SwipeRight,
        SwipeLeft,
        SwipeUp,
        SwipeDown,
        SingleTouchRightScreen,
        SingleTouchLeftScreen,
        TouchHold
    };

    /// <summary>
    /// ChangeCostume only toggles between Cowboy and Ninja, and every branch here that checks
    /// activeCostume tests one of those two values.
    /// </summary>
    public enum Costumes
    {
        Cowboy,
        Ninja,
        None
    };

    /// <summary>
    /// The member values line up with the codes ObstacleManager.WhoAmI returns in the attack
    /// switches: 0 plays locker effects, 1 log effects, 2 dartboard effects and 3 door effects.
    /// </summary>
    public enum BreakableObstacleTypes
    {
        Locker,
        Log,
        Dartboard,
        Door
    };
    
	/// <summary>
	/// Assigned in Awake, so other components can reach this player from their own Start; a second
	/// PlayerControl in the scene would overwrite it.
	/// </summary>
	public static PlayerControl Instance;
    
    /// <summary>
    /// Position, rotation and parent for the shotgun muzzle effect that AttackStart plays for the
    /// cowboy.
    /// </summary>
    public Transform shotgunTransform;
	
	//Cam positions
	public Transform mainCameraT;
	/// <summary>
	/// Camera marks for the intro: StartFirstCutscene snaps the main camera to the first,
	/// ProcessCutscenePhase damps it toward the second and third, and mainCameraT is where both the
	/// cutscene and StartGame leave it.
	/// </summary>
	public Transform cutsceneCamera1T;
	public Transform cutsceneCamera2T;
	public Transform cutsceneCamera3T;
	
	//NEW CODE sprite mapping and animation
	public GameObject cowboyPrefab;
	/// <summary>
	/// Only one of the cowboy and ninja models is active at a time; ChangeCostume swaps them and
	/// ItemInvincibility hides the active one behind ghostPrefab.
	/// </summary>
	public GameObject ninjaPrefab;
	public GameObject ghostPrefab;
	/// <summary>
	/// AttackStart shows katanaInHand and hides katanaInCase for the ninja; AttackKatanaParentEnd
	/// swaps them back.
	/// </summary>
	public GameObject katanaInHand;
	public GameObject katanaInCase;
	/// <summary>
	/// Ray origin for every attack raycast; the auto-destroy in OnTriggerEnter starts its ray one
	/// unit behind it.
	/// </summary>
	public Transform shootSource;
	/// <summary>
	/// Its alpha is set to 0.6235 when the ghost starts and then driven by a cosine blink during
	/// the last 1.5 seconds of the ghost.
	/// </summary>
	public Material ghostMaterial;
	/// <summary>
	/// The four costume materials always share one shader: normalShader during play, fadeShader
	/// during the one-second invincibility after a resurrect or after a ghost.
	/// </summary>
	public Material ninjaMaterial1;
	public Material ninjaMaterial2;
	public Material cowboyMaterial1;
	public Material cowboyMaterial2;
	
	//Bully
	public GameObject bullyPrefab;

	//Hud
	public GameObject hudShield1;
	public GameObject hudShield2;
	public GameObject hudShield3;
	public GameObject hudItemL1;
	public GameObject hudItemL2;
	public GameObject buttonResurrect;
	public GameObject promptResurrect;
	/// <summary>
	/// AllocateItemsHud sets these sprite names from the inventory in the same step that sets the
	/// slot's function code, so a slot's picture and its press handler describe the same item.
	/// </summary>
	public UISprite hudShield1Spr;
	public UISprite hudShield2Spr;
	public UISprite hudShield3Spr;
	public UISprite hudItemL1Spr;
	public UISprite hudItemL2Spr;
	/// <summary>
	/// Start replaces whatever the inspector set here with the ButtonFunctions found on the
	/// matching HUD objects.
	/// </summary>
	public ButtonFunctions bfHudShield1;
	public ButtonFunctions bfHudShield2;
	public ButtonFunctions bfHudShield3;
	public ButtonFunctions bfHudItemL1;
	public ButtonFunctions bfHudItemL2;
	public ButtonFunctions bfButtonResurrect;
	public ButtonFunctions bfPromptResurrect;
	public GameObject resurrectHUD;
	public GameObject gameOverHUD;
	public GameObject spriteButtonAttack;
	public GameObject spriteButtonCostume;
	/// <summary>
	/// Receives QuestComplete(1), (2) or (3) for the run, destroy and misc quest slots when the
	/// Check methods see an objective reached.
	/// </summary>
	public QuestCompleteHUD questCompleteHUD;
	//Pause stuff
	public GameObject pauseButton;
	public ChangeLabelText pauseQuest1Label;
	public ChangeLabelText pauseQuest2Label;
	public ChangeLabelText pauseQuest3Label;
	public ChangeLabelText pauseQuest1xpLabel;
	public ChangeLabelText pauseQuest2xpLabel;
	public ChangeLabelText pauseQuest3xpLabel;
	public GameObject pauseQuest1Stamp;
	public GameObject pauseQuest2Stamp;
	public GameObject pauseQuest3Stamp;
	
	//Resurrect Slider
	public UISlider resurrectSlider;
	//Sounds----------------------------------
	public UIPlaySound[] buttonSounds; //array containing all the button sounds

	//Labels
	public ChangeLabelText coinsLabel;
	public ChangeLabelText distanceLabel;
	public ChangeLabelText resurrectPriceLabel;
	public ChangeLabelText resurrectCurrentFoilsLabel;
	public ChangeLabelText finalDistanceLabel;
	public ChangeLabelText finalCoinsIncrementLabel;
	public ChangeLabelText finalCoinsTotalLabel;
	//Tutorial
	public ChangeLabelText tutorialAdviceLabel;
	//Coin Counter
	public CoinIncrementGameOver coinIncGameOver;
	//Stamps
	public StampAnim distanceRecordStamp;
	
	//Ninja lane locked HUD
	public GameObject lockedLaneL;
	public GameObject lockedLaneR;
	
	//Shaders
	public Shader fadeShader;
    public Shader normalShader;
    
    //Shadow
    public Transform shadowDecal;
    
    //Shield Aura
	public GameObject shieldAura;

	//Lane lock aura
	public GameObject lockLaneAura;
	
	//Balloon sandwich
	public BalloonSandwichManager balloonSandwich;
	
	/// <summary>
	/// Cowboy shots raycast against breakableCowboyLayerMask and ninja slashes against
	/// breakableNinjaLayerMask; hitting an object on the other costume's mask only plays a blocked
	/// sound.
	/// </summary>
	public LayerMask breakableCowboyLayerMask;
	public LayerMask breakableNinjaLayerMask;

	//Variables of player prefs costume invetory
	private bool hasShield1 = false;
	private bool hasShield2 = false;
	private bool hasShield3 = false;
	/// <summary>
	/// Number of shield tiers owned, 0 to 3, recalculated by CalculateShieldItemsNum;
	/// AllocateItemsHud uses it to decide how many shield slots to show.
	/// </summary>
	private int nShields = 0;
	private bool hasGhost = false;
	private bool hasSpeedRed = false;
	/// <summary>
	/// Same idea for the two L items, ghost and speed reduction, so 0 to 2.
	/// </summary>
	private int nItemsL = 0;
	
	//int with current costume function type
	private int shield1Func = 0;
	/// <summary>
	/// Tier held by each HUD slot: 1 bronze, 2 silver, 3 gold; PressItemShield1 and
	/// PressItemShield2 read these to grant 1, 3 or 4 charges, and slot 3 needs no field because
	/// with three tiers it always holds gold. itemL1Func is 1 for the ghost and 2 for speed
	/// reduction.
	/// </summary>
	private int shield2Func = 0;
	private int itemL1Func = 0;
	
	//pending flag to activate ghost and shield hud
	private bool reactivateShieldHudPending;
	/// <summary>
	/// Set when a shield or ghost is used so the HUD buttons stay disabled; LateUpdate clears them
	/// and re-enables the buttons once shieldCount reaches zero or invincibility ends.
	/// </summary>
	private bool reactivateGhostHudPending;

	//Control variables--------------------------------
	private InputStates inputState;
	
	//Cutscene
	private GameStates gameState = GameStates.NormalPlay;
	
	//Costume in use
	private Costumes activeCostume = Costumes.Ninja;

	//Only one of both animations must be active
	private Animation animCowboy;
	/// <summary>
	/// Both Animation components are kept so their Run and Sprint speeds can be tuned together;
	/// myAnimation points at the active costume's one and is swapped by ChangeCostume.
	/// </summary>
	private Animation animNinja;
	private Animation myAnimation;
	private Transform myTransform;
    private Transform camTransform;
    
    //Tutorial variables
    private bool tutorialCallbackAttack;
    /// <summary>
    /// One flag per tutorial step, set by TutorialCallbackPending; the matching action clears it
    /// and calls PathGenerator.Instance.TutorialCallback, and while one is set ProcessInput rejects
    /// other orders during the tutorial.
    /// </summary>
    private bool tutorialCallbackCostume;
    private bool tutorialCallbackTurn;
    private bool tutorialCallbackJump;
    private bool tutorialCallbackRoll;
    private bool tutorialCallbackLane;
	/// <summary>
	/// The step with id 99: once set, an accepted input or a timeout fires the callback.
	/// AllowsAction false swallows the first order that arrives, CancelsTimer false makes input
	/// only restore normal time, and the timer is counted in real seconds as traced in Update.
	/// </summary>
	private bool tutorialCallbackAny = false;
	private bool tutorialCallbackAnyAllowsAction = true;
	private bool tutorialCallbackAnyCancelsTimer = true;
	private float tutorialCallbackAnyTimer = 5f;
    /// <summary>
    /// Slow motion requested while the player was busy; Update applies it as soon as isBusy clears.
    /// currentTimeScale is what unpausing restores, so a tutorial slowdown survives a pause.
    /// </summary>
    private bool timeScalePending;
    private float currentTimeScale = 1f;
    private bool costumeLocked;
    /// <summary>
    /// Code chosen in OnTriggerEnter from the obstacle's name and read by GameOverTutorial to pick
    /// the advice text.
    /// </summary>
    private int tutorialDeathType;

    //Game Session Data---------------------------------
	private float thisGameDistance;
	/// <summary>
	/// Last whole-unit distance shown, so the distance label is only rewritten when the truncated
	/// thisGameDistance changes.
	/// </summary>
	private int oldThisGameDistance;
	/// <summary>
	/// thisGameDestroyedObstacles counts every break; thisGameDestroyedQuest only the breaks the
	/// current destroy quest accepts.
	/// </summary>
	private int thisGameDestroyedObstacles;
	private int thisGameDestroyedQuest;
	private int thisGameCoins;
	
	/// <summary>
	/// Inventory counts read by ReadItemsPlayerPrefs; each Press method decrements one and saves it
	/// back through ValuableItemsManager.
	/// </summary>
	private int tmpShield1Count, tmpShield2Count, tmpShield3Count, tmpGhostCount, tmpSpeedRedCount;
    
	//quest tracking 
	private bool questRunTotal;
	/// <summary>
	/// -1 means no quest of that kind. With the matching Total flag set, progress is the stored
	/// PlayerPrefs total plus this run; without it only this run counts.
	/// </summary>
	private int questRunObjective = -1;
	private int questTotalDistance;
	private bool questDestroyTotal;
	private int questDestroyObjective = -1;
	/// <summary>
	/// -1 means any obstacle type counts; 0, 1 or 2 restricts counting to the matching WhoAmI code.
	/// </summary>
	private int questDestroyObstType = -1;
	private int questTotalDestroys;
	private bool questCoinsTotal;
	private int questCoinsObjective = -1;
	private int questTotalCoins;
	/// <summary>
	/// Misc quest flags; UpdateQuests leaves at most one of these, or the coin quest, active.
	/// </summary>
	private bool questKeepLane = false;
	private bool questFindTreasure = false;
	private bool questBeNinja = false;
	private bool questBeCowboy = false;
	/// <summary>
	/// Target in seconds for the keep-lane and costume quests.
	/// </summary>
	private float questMiscObjective;
	private bool questStartCountingTime = false; //misc quest: timer to count the time that the player holds its condition
	/// <summary>
	/// Reset by every lane change attempt in ChangeLaneStart, while timerQuestBeCostume is reset by
	/// every costume change.
	/// </summary>
	private float timerQuestKeepLane;
	private float timerQuestBeCostume;
	/// <summary>
	/// Set when a cumulative quest completes during the run, so GameOver and UpdatePauseQuests stop
	/// rewriting that quest's progress label.
	/// </summary>
	private bool quest1labelFlag;
	private bool quest2labelFlag;
	private bool quest3labelFlag;
	/// <summary>
	/// True after GameOver saved partial quest totals, so ResetGame does not add the same run a
	/// second time.
	/// </summary>
	private bool questSaved;
	

	//Lanes (laneIndex = -1,0,1, being 0 the center)
	public float laneWidth = 1f;
	/// <summary>
	/// Always -1, 0 or 1; ChangeLaneStart refuses to leave that range.
	/// </summary>
	private int lane = 0;
	/// <summary>
	/// Vertical speed in units per second, used by jumps and by the fall after a crash.
	/// </summary>
	private float VerticalVelocity = 0;

	//State
	private bool isBusy = false;
	/// <summary>
	/// isJumping marks the jump state and isReallyJumping gates the gravity step in Update;
	/// JumpStart and JumpEnd always set both together.
	/// </summary>
	private bool isJumping = false;
	private bool isReallyJumping = false;
	private bool isChangingLane = false;
	private bool isRolling = false;
	private bool isAttacking = false;

	/// <summary>
	/// Set by turn-area triggers; while any of the three is true ProcessInput treats swipes as
	/// turns and drops other orders.
	/// </summary>
	private bool insideTurnRightArea = false;
	private bool insideTurnLeftArea = false;
	private bool insideChoiceArea = false;
	/// <summary>
	/// Set by an accepted turn swipe and cleared by DoTurn; Update performs the turn when the
	/// player reaches the turn plane. choiceTurn marks that the area was a fork.
	/// </summary>
	private bool correctRightTurn = false;
	private bool correctLeftTurn = false;
	private bool choiceTurn = false;
	private bool incorrectRightTurn = false;
	private bool incorrectLeftTurn = false;
    
    //DoLaneAdjust
    private bool changeLaneAxisX;
    /// <summary>
    /// After ChangeLanePseudoEnd the player keeps sliding toward changeLaneTargetPos with this set,
    /// while isChangingLane is already false so another lane change can start.
    /// </summary>
    private bool changeLaneAdjust;
    /// <summary>
    /// Target coordinate on the axis chosen by changeLaneAxisX; changeLaneVel is the SmoothDamp
    /// velocity carried from frame to frame.
    /// </summary>
    private float changeLaneTargetPos;
    private float changeLaneVel;

	//Speed control
	private float playerSpeed;
	/// <summary>
	/// Speeds in units per second. Traced through Update: from 11 the player waits 10 s, then gains
	/// 0.09 per second and needs about 44 s to reach 15; after a 5 s wait it gains 0.08 and needs
	/// about 44 s more to reach 18.5; after a last 5 s wait it gains 0.07 until 32, about 193 s.
	/// </summary>
	private float initialPlayerSpeed = 11f;
	private float maxPlayerSpeed = 32f;

	private float firstIntervalNoSpeedUpTime = 10f;
	private float firstIntervalAcceleration = 0.09f;
	private float secondIntervalStartSpeed = 15f;

	private float secondIntervalNoSpeedUpTime = 5f;
	private float secondIntervalAcceleration = 0.08f;
	private float thirdIntervalStartSpeed = 18.5f;

	private float thirdIntervalNoSpeedUpTime = 5f;
	private float thirdIntervalAcceleration = 0.07f;
	private float resurrectAcceleration = 2f;

	/// <summary>
	/// Start of the current no-acceleration wait; reset in Start, in ResetGame, when a band's end
	/// speed is reached, and on every tutorial frame, so the tutorial never speeds up.
	/// </summary>
	private float speedTimer;

	//Logic Timers
	private float startRollTime;
	private float startAttackTime;

	//Jump
	private float JumpInitialVerticalVelocity = 19f;
	/// <summary>
	/// Rising uses gravityUp, falling gravityDown, and the fall stops accelerating at
	/// -TerminalVelocity. Traced: 19 at 100 per second gives 0.19 s up to about 1.8 units; falling
	/// at 16 lands after about 0.47 s, before reaching -10, so a jump lasts roughly 0.66 s.
	/// </summary>
	private float gravityUp = 100f;
	private float gravityDown = 16f;
	private float TerminalVelocity = 10f;

	//Attack
	private float attackDistance = 4f;
	/// <summary>
	/// The attack raycast fires once at 0.15 s, the clip hands back to Run or Sprint at
	/// attackAnimDuration, and the attack state, with isBusy, ends at attackLogicDuration.
	/// </summary>
	private float attackLogicDuration = 0.5f;
	private float attackAnimDuration = 0.27f;
	/// <summary>
	/// attackRaycasted keeps the raycast to one per attack; attackAnimEnd also decides whether a
	/// collision can still auto-destroy an obstacle.
	/// </summary>
	private bool attackRaycasted = false;
	private bool attackAnimEnd = true;

	//Roll
	private float rollLogicDuration = 0.8f;
	/// <summary>
	/// isBusy is released at the end of the roll clip, 0.45 s, but the shrunken collider stays
	/// until 0.8 s.
	/// </summary>
	private float rollAnimDuration = 0.45f;
	private bool rollAnimEnd = false;

	//Collider Control
	private float rollColliderShrinkFactor = 0.6f;
	/// <summary>
	/// Example: a capsule of height 2 centred at y 1 becomes height 1.2 centred at y 0.6, so its
	/// bottom stays at y 0 while rolling.
	/// </summary>
	private float colliderOriginalHeight;
	private Vector3 colliderOriginalCenter;
	private float colliderRollHeight;
	private Vector3 colliderRollCenter;
	private CapsuleCollider myCollider;

	//Ground detection
	private float groundedThreshold = 0.03f;

	//Crash (on Death)
	private bool crash = false;
	private bool attackCrash;
	private bool attackShieldCrash;
	/// <summary>
	/// After a crash the player slides backwards starting at 8 units per second and losing 8 per
	/// second, so it stops after 1 s and about 4 units.
	/// </summary>
	private float initialCrashSpeed = 8f;
	private float crashSpeed;
	private float crashSpeedDecay = 8f;
	private float crashStartTime;
	/// <summary>
	/// animRunPending and animJumpEndPending delay a CrossFade by animRunTimer or animJumpEndTimer
	/// seconds; Update counts them down.
	/// </summary>
	private bool animRunPending;
	private bool animJumpEndPending;
	/// <summary>
	/// Cutscene boundaries in seconds of cutsceneTimer: phase 1 until 0.8, phase 2 until 2.5, phase
	/// 3 until 4.7, phase 4 until 5, then StartGame.
	/// </summary>
	private float cutscenePhase1Time = 0.8f;
	private float cutscenePhase2Time = 2.5f;
	private float cutscenePhase3Time = 4.7f;
	private float cutscenePhase4Time = 5f;
    private float animRunTimer;
	private float animJumpEndTimer;
    private Transform turnTransform;
    

   	//Queued Actions-------------------
	private InputOrders orderQueued;
	/// <summary>
	/// Orders received as a ghost; LateUpdate replays them only after invincibility has ended.
	/// </summary>
	private InputOrders ghostOrderQueued;
	private bool actionQueued;
	private bool ghostActionQueued;
	private float actionQueuedStartTime;
	private float ghostActionQueuedStartTime;
	/// <summary>
	/// A queued order older than 0.3 s when the player frees up is dropped instead of played.
	/// </summary>
	private float actionQueuedLimit = 0.3f;
	/// <summary>
	/// True while the katana is out; the code that ends an attack swaps it back only if this is
	/// still set.
	/// </summary>
	private bool katanaMeshPending;
	/// <summary>
	/// A single slot: a further lane swipe during a lane change overwrites laneDirQueued, which is
	/// true for right.
	/// </summary>
	private bool laneQueued;
	private bool laneDirQueued = true;
	/// <summary>
	/// Set by SetPendingShaderChange and applied by the next DoTurn, curved or normal according to
	/// pendingCurvedShader.
	/// </summary>
	private bool pendingShaderChange;
	private bool pendingCurvedShader = false;
	
	//Speed difference counter
	private float oldPlayerSpeed = 0f;
	/// <summary>
	/// Accumulates small speed changes so clip speeds are only recalculated after about 0.5 units
	/// per second of drift.
	/// </summary>
	private float playerSpeedDiffSum = 0f;

    //Special Items---------------------------------------
	private float maxSpeedGame = 0f;
	
	//Invincibility
	private bool invincible = false;
	/// <summary>
	/// Counts down the current invincibility: a ghost lasts 5 s and is followed by 1 s with the
	/// fade shader before invincible clears; a resurrect starts directly at the 1 s phase.
	/// </summary>
	private float invincibilityTimer = 0f;
	private float invincibilityResurrectCooldown = 1f;
	private float invincibilityGhostCooldown = 5f;
	/// <summary>
	/// True only while the ghost model is shown; attack, roll and costume orders wait in the ghost
	/// queue during that time.
	/// </summary>
	private bool isGhost = false;
	
	//Shields
	private int shieldCount = 0;
	/// <summary>
	/// Set only when ItemShield receives a count of 4 and cleared with the last charge;
	/// OnTriggerEnter reads it when a door is hit.
	/// </summary>
	private bool infiniteShield = false;
	
	//Speed reduction
	private float speedReduction = 5.5f;
	
	//Speed increase
	private float speedIncrease = 5f;
	
	//Change Lane Lock
	private bool changeLaneLocked = false;
	/// <summary>
	/// A lane-lock pickup blocks ChangeLaneStart for this many seconds.
	/// </summary>
	private float changeLaneLockCooldown = 4f;
	private float changeLaneLockTimer = 0f;
	
	//Shortcuts wall immunity
	bool wallImmunity = false;
	/// <summary>
	/// Wall crashes are ignored while this counts down from 1 s after a correct turn;
	/// NotifyTileChange can end it early.
	/// </summary>
	float timerWallImmunity = 0f;
	
	//Wall crash flag
	bool wallCrash = false;
	/// <summary>
	/// Direction of the last turn area entered, used by Resurrect to finish the corner the player
	/// crashed at.
	/// </summary>
	bool lastTurnAreaRight = false;
	
	//Resurrect
	int resurrectPrice = PricesTradeAndBuy.resurrectFoilsPrice;
	/// <summary>
	/// Speed target after a resurrect; -1 means no recovery is running.
	/// </summary>
	float resurrectRecoverSpeed = -1f;

	//Animation change control vars
	private float sprintAnimThreshold = 15.01f;
	/// <summary>
	/// Which of the Run or Sprint clips is in use; it switches at sprintAnimThreshold, just above
	/// the 15 where the second speed band starts.
	/// </summary>
	private bool sprintActivated = false;
	/// <summary>
	/// Once the cutscene is over, the tutorial's any-input timeout reuses this as its counter.
	/// </summary>
	private float cutsceneTimer;
    
    //SmoothDamp velocities
    private float velX = 0.0f;
    /// <summary>
    /// SmoothDamp velocities for the cutscene camera, position in velX to velZ and rotation in the
    /// 2 variants; the phases share them so motion carries across phase changes.
    /// </summary>
    private float velY = 0.0f;
    private float velZ = 0.0f;
    private float velX2 = 0.0f;
    private float velY2 = 0.0f;
    private float velZ2 = 0.0f;

    //Resurrect HUD
    private float timerDeath = 0f;
    /// <summary>
    /// Length of the resurrect window in seconds; timerDeath counts down from it.
    /// </summary>
    private float cooldownDeath = 5f;
    /// <summary>
    /// Set once the crash clip has had its time; from then on the resurrect countdown runs, and
    /// Resurrect requires it.
    /// </summary>
    private bool crashAnimEnd = false;
    private bool gameOver = false;
    private bool gamePaused = false;
    /// <summary>
    /// Set through StopResurrectBar to freeze the countdown; CrashStart and ResumeResurrectBar
    /// clear it.
    /// </summary>
    private bool stopResurrectBar = false;

	//Footstep sound control
	private float timerFootStep;
	/// <summary>
	/// Current clip speeds, also used to space footsteps.
	/// </summary>
	private float cowboyAnimSpeed;
	private float ninjaAnimSpeed;
	private float cowboyRunAnimLegth;
	private float ninjaRunAnimLength;
	private float cowboySprintAnimLegth;
	private float ninjaSprintAnimLength;
	
	//Only start playing the music once
	bool flagMusicStarted = false;
	
	//Setting flags
	bool audioFxEnabled = true;
	/// <summary>
	/// Read from PlayerPrefs in Start: a stored 0 turns the category off, while any other value or
	/// a missing key keeps it on.
	/// </summary>
	bool audioMusicEnabled = true;
	/// <summary>
	/// Music category volume outside and during pause.
	/// </summary>
	float defaultMusicVolume = 0.6f;
	float pausedMusicVolume = 0.2f;
	
	//Achievement flags
	private bool achieve1000m = false;
	/// <summary>
	/// None of these are cleared by ResetGame, so each achievement call guarded by them is made at
	/// most once while this component lives.
	/// </summary>
	private bool achieve2000m = false;
	private bool achieve3000m = false;
	private bool achieve42195m = false;
	private bool achieveOutside = false;
	private bool achieveGhost = false;
	private bool achieve250c = false;
	private bool achieve5000c = false;

    //Unity Methods-------------------------------------------
    #region UnityMethods
	void Awake()
	{
		// Set in Awake rather than Start so it exists before other objects' Start methods look it
		// up.
		Instance = this;
	}
    
    /// <summary>
    /// Caches components, derives the roll collider shape, sets clip speeds and shaders, applies
    /// audio settings, builds the item HUD and loads quests, then starts CoInitializePrefabs, which
    /// ends by starting the intro cutscene.
    /// </summary>
    void Start()
	{
        //Get our transform
        myTransform = transform;
        
        //Cam
        camTransform = Camera.main.transform;
        
		//Speed setting
		playerSpeed = initialPlayerSpeed;
		speedTimer = Time.time;
        
		//Get reference to the capsule collider component
		myCollider = (CapsuleCollider)collider;
		colliderOriginalHeight = myCollider.height;
		colliderOriginalCenter = myCollider.center;
		colliderRollHeight = colliderOriginalHeight * rollColliderShrinkFactor;
		colliderRollCenter = new Vector3(colliderOriginalCenter.x, colliderOriginalCenter.y * rollColliderShrinkFactor, colliderOriginalCenter.z);
        
		//Costume setting
		activeCostume = Costumes.Ninja;

		//NEW CODE: animation setting
		animCowboy = cowboyPrefab.animation;
		animNinja = ninjaPrefab.animation;
		// The player starts as the ninja, so the ninja's Animation is the active one.
		myAnimation = animNinja;
        
        // Roll is assigned twice below; the later value, 1.2, is the one left in effect.
        animNinja["JumpStart"].speed = 1.2f;
        animNinja["JumpEnd"].speed = 2f;
        animNinja["Roll"].speed = 0.8f;
        animNinja["RollQuick"].speed = 1.5f;
        animNinja["Attack"].speed = 1.4f;
        animNinja["AttackQuick"].speed = 1.6f;
        animNinja["Roll"].speed = 1.2f;
        animNinja["Sprint"].speed = 0.8f;
                
        animCowboy["Run"].speed = 1.25f;
        animCowboy["JumpEnd"].speed = 1.4f;
        animCowboy["Attack"].speed = 1.5f;
        animCowboy["AttackQuick"].speed = 1.7f;
        animCowboy["RollQuick"].speed = 1.5f;
        animCowboy["Hit"].speed = 1.2f;
        animCowboy["Sprint"].speed = 0.95f;
        
		//Ninja shader initialization
		if(normalShader == null)
		{
			normalShader = Shader.Find("Mobile/Diffuse");
		}
        ninjaMaterial1.shader = normalShader;
		ninjaMaterial2.shader = normalShader;
		cowboyMaterial1.shader = normalShader;
		cowboyMaterial2.shader = normalShader;
		
		//Animations lengths to footstep freq calculation
		cowboyRunAnimLegth = animCowboy["Run"].length;
		ninjaRunAnimLength = animNinja["Run"].length;
		cowboySprintAnimLegth = animCowboy["Sprint"].length;
		ninjaSprintAnimLength = animNinja["Sprint"].length;
		
		//Initial item hud setup
		ReadItemsPlayerPrefs();
		
		//Read sound configuration
        
        if(PlayerPrefs.GetInt("audioFxEnabled", -1) == 0)
            audioFxEnabled = false;
        if(!audioFxEnabled)
        {
            AudioController.SetCategoryVolume("SFX", 0f);
			for(int i = 0; i < buttonSounds.Length; i++)
			{
				buttonSounds[i].enabled = false;
			}
        }
        
		if(PlayerPrefs.GetInt("audioMusicEnabled", -1) == 0)
            audioMusicEnabled = false;
		if(!audioMusicEnabled)
		{
			AudioController.SetCategoryVolume("Music", 0f);
		}
		// AllocateItemsHud reads the inventory again itself and decides which item slots are
		// visible.
		AllocateItemsHud();

		//button function class
		bfHudShield1 = hudShield1.GetComponent<ButtonFunctions>();
		bfHudShield2 = hudShield2.GetComponent<ButtonFunctions>();
		bfHudShield3 = hudShield3.GetComponent<ButtonFunctions>();
		bfHudItemL1 = hudItemL1.GetComponent<ButtonFunctions>();
		bfHudItemL2 = hudItemL2.GetComponent<ButtonFunctions>();
		bfButtonResurrect = buttonResurrect.GetComponent<ButtonFunctions>();
		bfPromptResurrect = promptResurrect.GetComponent<ButtonFunctions>();

		UpdateQuests();
		// Started last so the HUD and quest state above are in place before the warm-up runs.
		StartCoroutine(CoInitializePrefabs());
    }
    
    //HACK: start running all animations at the start to avoid initial freeze
    IEnumerator CoInitializePrefabs()
    {
		// Sound effects are muted through audioFxEnabled and speed is zero while the costumes, the
		// ghost and the invincibility effects each run once, so nothing is heard and the player
		// stays put; the saved setting is restored at the end.
		bool backupFXenabled = audioFxEnabled;
		audioFxEnabled = false;
				
		playerSpeed = 0f;
        //focused fx to 1st lane
        GameObject fx = new GameObject();
        // A throwaway transform is handed to FXManager.InitFX and destroyed once the warm-up is
        // over.
        FXManager.Instance.InitFX(fx.transform);
        
        yield return new WaitForSeconds(0.1f);

		// Two costume changes, ninja to cowboy and back, leave the ninja active; each also
		// triggers AttackStart, so the attack clips run once too. With preLoad the costume effects
		// spawn 300 units above the origin.
		ChangeCostume(true);
        yield return new WaitForSeconds(0.25f);
		
		// Passing true skips the ghost achievement; the two end calls below undo the ghost
		// straight away.
		ItemInvincibility(true);
		yield return new WaitForSeconds(0.25f);
		
		InvincibilityPseudoEnd();
		InvincibilityEnd();
		
		ChangeCostume(true);
		
        yield return new WaitForSeconds(0.5f);
	    Destroy(fx);
		audioFxEnabled = backupFXenabled;
		
		// The warm-up lasts 1.1 s in total (0.1 + 0.25 + 0.25 + 0.5) before normal speed returns
		// and the cutscene begins.
		playerSpeed = initialPlayerSpeed;
		//Do Start Cutscene
		StartFirstCutscene();
    }

	/// <summary>
	/// One frame in a fixed order: cutscene camera, then either the crash branch, which returns
	/// early, or timers, forward motion, speed bands, clip speeds, jump, roll, attack, lane
	/// movement, turns, quests and footsteps.
	/// </summary>
	void Update () 
	{
        //Cutscene time
        if(gameState == GameStates.Cutscene)
        {
            // Phases are tested from the last threshold down, so exactly one runs per frame.
            cutsceneTimer += Time.deltaTime;
            if(cutsceneTimer >= cutscenePhase4Time)
            {
                StartGame();
            }
            else if(cutsceneTimer >= cutscenePhase3Time)
            {
                ProcessCutscenePhase(4);
            }
            else if(cutsceneTimer >= cutscenePhase2Time)
            {
                ProcessCutscenePhase(3);
            }
            else if(cutsceneTimer >= cutscenePhase1Time)
            {
                ProcessCutscenePhase(2);
            }
            else //phase 1
            {
                ProcessCutscenePhase(1);
            }
        }
        
		//******CRASH
		if(crash)
        {
            //1 Move forward
            if(crashSpeed > 0f)
            {
                // Moves against forward, so the player slides backwards away from the obstacle.
                myTransform.position -= myTransform.forward * Time.deltaTime * crashSpeed;
                crashSpeed -= crashSpeedDecay * Time.deltaTime;
            }
            //2 Drop down fall if on a wall
			if(myTransform.position.y > 0)
			{
				// A crash in mid-air or on a raised surface falls under gravityDown and is clamped
				// at y 0.
				myTransform.position += new Vector3(0, VerticalVelocity,0) * Time.deltaTime;
				VerticalVelocity -= gravityDown * Time.deltaTime;
				
				if(myTransform.position.y < 0f)
				{
					myTransform.position = new Vector3(myTransform.position.x, 0f, myTransform.position.z);
				}
			}
			//New anim code
			if(!crashAnimEnd)
			{
				// The cowboy's crash clip is given 1.2 s and the ninja's 0.85 s before the idle
				// pose and the resurrect screen appear.
				if(activeCostume == Costumes.Cowboy)
				{
					if(Time.time - crashStartTime >= 1.2f)
	                {
	                    myAnimation.CrossFade("Idle", 0.2f);
	                    crashAnimEnd = true;
	                    // Outside the tutorial the resurrect offer opens with a full countdown,
	                    // the buy prompt hidden and the price and current foil count shown; a
	                    // failed foil read shows 0.
	                    if(!PathGenerator.Instance.IsTutorialActive())
	                    {
	                        timerDeath = cooldownDeath;
	                        resurrectHUD.SetActive(true);
							bfPromptResurrect.DeactivateInScene();
							bfButtonResurrect.EnableButton();
							resurrectPriceLabel.SetLabelText(resurrectPrice.ToString());

							int tmpFoils=0;
							if(!ValuableItemsManager.Instance.ReadFoilCards(ref tmpFoils))
							{
								resurrectCurrentFoilsLabel.SetLabelText("0");
							}
							else
							{
								resurrectCurrentFoilsLabel.SetLabelText(tmpFoils.ToString());
							}
	                    }
						//Crash tutorial
	                    else
	                    {
	                        // The tutorial has no resurrect; the run ends at once with advice
	                        // text.
	                        GameOverTutorial();
	                    }
	                }
				}
				else
				{
					if(Time.time - crashStartTime >= 0.85f)
	                {
	                    myAnimation.CrossFade("Idle", 0.2f);
	                    crashAnimEnd = true;
	                    if(!PathGenerator.Instance.IsTutorialActive())
	                    {
	                        timerDeath = cooldownDeath;
	                        resurrectHUD.SetActive(true);
							bfPromptResurrect.DeactivateInScene();
							bfButtonResurrect.EnableButton();
							resurrectPriceLabel.SetLabelText(resurrectPrice.ToString());

							int tmpFoils=0;
							if(!ValuableItemsManager.Instance.ReadFoilCards(ref tmpFoils))
							{
								resurrectCurrentFoilsLabel.SetLabelText("0");
							}
							else
							{
								resurrectCurrentFoilsLabel.SetLabelText(tmpFoils.ToString());
							}
	                    }
						//Crash tutorial
	                    else
	                    {
	                        GameOverTutorial();
	                    }
	                }
				}
			}
			//Resurrect
			else if(!gameOver)
			{
				// gameOver stops this countdown once GameOver has run. Example: with 2 s left and
				// the bar running, the slider shows 0.4.
				if(!stopResurrectBar)
				{
					timerDeath -= Time.deltaTime;
				}
				resurrectSlider.value = timerDeath / cooldownDeath;
				if(timerDeath <= 0f)
				{
					resurrectHUD.SetActive(false);
					GameOver();
				}
			}
			// Returning here skips everything below while crashed: no forward motion, speed
			// change, input effects or quest checks.
			return;
		}
		
		//WallCrash immunity after shortcut
		if(timerWallImmunity > 0f)
		{
			timerWallImmunity -= Time.deltaTime;
			if(timerWallImmunity <= 0f)
			{
				wallImmunity = false;
			}
		}
		
		//Invincibility timers
		if(invincible)
        {
			if(invincibilityTimer > 0f)
			{
				//invincibility visual
				if(invincibilityTimer < 1.5f)
				{
					// Blink during the last 1.5 s. The ghost alpha (cos(12.5t)+1.5)*0.25 swings
					// between 0.125 and 0.625; the costume alpha (cos(16t)+2.35)*0.3 between about
					// 0.4 and 1.
					if(isGhost)
					{
						Color c = Color.white;
						c.a = (Mathf.Cos(12.5f * invincibilityTimer) + 1.5f) * 0.25f;
						ghostMaterial.color = c;
					}
					else
					{
						Color c = Color.white;
						c.a = (Mathf.Cos(16f * invincibilityTimer) + 2.35f) * 0.3f;
						if(activeCostume == Costumes.Ninja)
						{
							ninjaMaterial1.color = c;
							ninjaMaterial2.color = c;
						}
						else
						{
							cowboyMaterial1.color = c;
							cowboyMaterial2.color = c;	
						}
					}
				}
			
				invincibilityTimer -= Time.deltaTime;
			}
			else
			{
				// When the timer runs out the ghost first hands over to the 1 s fade phase through
				// InvincibilityPseudoEnd, which clears isGhost, so the next expiry takes the
				// InvincibilityEnd branch.
				if(isGhost)
					InvincibilityPseudoEnd();
				else
					InvincibilityEnd();
			}   
		}
		
		// The lane lock ends by hiding the aura and both side markers.
		if(changeLaneLocked)
		{
			if(changeLaneLockTimer > 0f)
			{
				changeLaneLockTimer -= Time.deltaTime;
			}
			else
			{
				changeLaneLocked = false;
				//disable aura
				lockLaneAura.SetActive(false);
				lockedLaneL.SetActive(false);
				lockedLaneR.SetActive(false);
			}
		}
				
        //SPEED RECOVER CONTROL (from resurrection)
        if(resurrectRecoverSpeed > 0f)
        {
            // After a resurrect the speed climbs 2 per second from 11 to the target, then the
            // target resets to -1. Example: a target of 17 is reached after 3 s.
            playerSpeed += resurrectAcceleration * Time.deltaTime;
            if(playerSpeed > resurrectRecoverSpeed)
            {
                playerSpeed = resurrectRecoverSpeed;
                resurrectRecoverSpeed = -1f;
            }
        }
		
		//Control max player speed in game
		if(playerSpeed > maxSpeedGame)
		{
			maxSpeedGame = playerSpeed;
		}
		
		//Move forward always
		myTransform.position += myTransform.forward * Time.deltaTime * playerSpeed;	
        // Distance is speed times time, not the player's displacement, so turns and lane changes
        // do not change it.
        thisGameDistance += Time.deltaTime * playerSpeed;
		CheckQuestRun();
		
		// Truncation means the label and achievements use whole units; 999.9 counts as 999.
		int castTmpDist = (int)thisGameDistance;
		if(castTmpDist != oldThisGameDistance)
		{
			distanceLabel.SetLabelText(castTmpDist.ToString() + "m");
		}
		oldThisGameDistance = castTmpDist;
		//Achievement 1000m
		if(!achieve1000m && castTmpDist >= 1000)
		{
			achieve1000m = true; //unlock once per game
			PlayGameServices.unlockAchievement("ACHIEVEMENT_1000M_ID", true);
		}
		//Achievement 2000m
		if(!achieve2000m && castTmpDist >= 2000)
		{
			achieve2000m = true; //unlock once per game
			PlayGameServices.unlockAchievement("ACHIEVEMENT_2000M_ID", true);
		}
		//Achievement 3000m
		if(!achieve3000m && castTmpDist >= 3000)
		{
			achieve3000m = true; //unlock once per game
			PlayGameServices.unlockAchievement("ACHIEVEMENT_3000M_ID", true);
		}


		//Speed Increment---------------
        //Tutorial speed
		if(PathGenerator.Instance.IsTutorialActive())
		{
			// Resetting the band timer every frame keeps the tutorial at its current speed.
			speedTimer = Time.time;
			

			// A slowdown requested while busy is applied here as soon as the action ends; if every
			// step flag was cleared meanwhile, normal time is set instead.
			if(timeScalePending && !isBusy)
			{
				timeScalePending = false;
				if(tutorialCallbackAttack || tutorialCallbackCostume || 
					tutorialCallbackTurn || tutorialCallbackLane || tutorialCallbackJump ||
					tutorialCallbackRoll || tutorialCallbackAny)
				{
					currentTimeScale = 0.05f;
					Time.timeScale = currentTimeScale;
				}
				else
				{
					currentTimeScale = 1f;
					Time.timeScale = currentTimeScale;
				}

			}

			// cutsceneTimer grows in scaled time, so the limit is scaled the same way. Example: at
			// a time scale of 0.05 and a 5 s timer the callback fires at 0.25 scaled seconds,
			// which is 5 real seconds.
			if(tutorialCallbackAny && !IsGamePaused())
			{
				cutsceneTimer += Time.deltaTime;
				//IMPORTANT: time scale might change, remember counter adjustment

				if(cutsceneTimer > tutorialCallbackAnyTimer * Time.timeScale)
				{
					tutorialCallbackAny = false;
					PathGenerator.Instance.TutorialCallback();
				}
			}
		}
		//Normal game speed
		else if(playerSpeed < maxPlayerSpeed)
		{
			// Only one band runs per frame; reaching a band's end speed restarts speedTimer so the
			// next band begins with its own wait.
			if(playerSpeed < secondIntervalStartSpeed)
			{
				float tmpSpeedDiff = Time.time - speedTimer;
				if(tmpSpeedDiff >= firstIntervalNoSpeedUpTime)
				{
					playerSpeed += firstIntervalAcceleration * Time.deltaTime;
					if(playerSpeed >= secondIntervalStartSpeed)
					{
						speedTimer = Time.time;
					}
				}
			}
			else if(playerSpeed < thirdIntervalStartSpeed)
			{
				float tmpSpeedDiff = Time.time - speedTimer;
				if(tmpSpeedDiff >= secondIntervalNoSpeedUpTime)
				{
					playerSpeed += secondIntervalAcceleration * Time.deltaTime;
					if(playerSpeed >= thirdIntervalStartSpeed)
					{
						speedTimer = Time.time;
					}
				}
			}
			else
			{
				// The last band keeps accelerating until the outer check sees maxPlayerSpeed.
				float tmpSpeedDiff = Time.time - speedTimer;	
				if(tmpSpeedDiff >= thirdIntervalNoSpeedUpTime)
				{
					playerSpeed += thirdIntervalAcceleration * Time.deltaTime;
				}
			}
		}
		
		
		//Animation SpeedSprint anim control
		if(!sprintActivated && playerSpeed >= sprintAnimThreshold)
		{
			// Clip speeds are linear in player speed. At 15.01 the sprint plays at about 0.925 for
			// the cowboy and 0.75 for the ninja; at 11 the run plays at about 1.268 and 1.018.
			sprintActivated = true;
			cowboyAnimSpeed = 0.025f * playerSpeed + 0.55f;
			ninjaAnimSpeed = 0.05f * playerSpeed;
			
			animCowboy["Sprint"].speed = cowboyAnimSpeed;
	        animNinja["Sprint"].speed = ninjaAnimSpeed;
			
			myAnimation.CrossFade("Sprint");
		}
		else if(sprintActivated && playerSpeed < sprintAnimThreshold)
		{
			sprintActivated = false;
			cowboyAnimSpeed = 0.0369f * playerSpeed + 0.8622f;
			ninjaAnimSpeed = 0.0205f * playerSpeed + 0.7923f;
			
			animCowboy["Run"].speed = cowboyAnimSpeed;
	        animNinja["Run"].speed = ninjaAnimSpeed;
			
			myAnimation.CrossFade("Run");
		}
		
		//Animation speed control OPTIMIZATION
		float tmpSpeedDif = playerSpeed - oldPlayerSpeed;
		
		// Clip speeds are recalculated only after a sudden change or 0.5 of accumulated drift; at
		// the last band's 0.07 per second that is about every 7 s.
		playerSpeedDiffSum += tmpSpeedDif;
		
		if(Mathf.Abs(tmpSpeedDif) > 0.5f || Mathf.Abs(playerSpeedDiffSum) > 0.5f)
		{
			playerSpeedDiffSum = 0f;
			if(!sprintActivated)
			{
				cowboyAnimSpeed = 0.0369f * playerSpeed + 0.8622f;
				ninjaAnimSpeed = 0.0205f * playerSpeed + 0.7923f;
				
				animCowboy["Run"].speed = cowboyAnimSpeed;
				animNinja["Run"].speed = ninjaAnimSpeed;
			}
			else
			{
				cowboyAnimSpeed = 0.025f * playerSpeed + 0.55f;
				ninjaAnimSpeed = 0.05f * playerSpeed;
				
				animCowboy["Sprint"].speed = cowboyAnimSpeed;
				animNinja["Sprint"].speed = ninjaAnimSpeed;
			}		
		}		
		oldPlayerSpeed = playerSpeed;
		
		//Gravity jump control
		if(isJumping && isReallyJumping)
		{
			// The shadow moves opposite to the player so it stays on the ground.
			myTransform.position += new Vector3(0, VerticalVelocity,0) * Time.deltaTime;
            shadowDecal.position -= new Vector3(0, VerticalVelocity,0) * Time.deltaTime;
            //Lerp to terminal velocity
			if(VerticalVelocity > -TerminalVelocity)
			{
				// Once at or below -TerminalVelocity the velocity is left unchanged; landing is
				// only checked while falling.
				if(VerticalVelocity > 0)
				{
					VerticalVelocity -= gravityUp * Time.deltaTime;				
				}
				else
				{
					VerticalVelocity -= gravityDown * Time.deltaTime;				
				}
			}
			if(VerticalVelocity < 0 && IsPlayerGrounded())
			{
				JumpEnd();
			}
		}

		//Anim control lag control-------------
		if(animJumpEndPending)
		{
			// These timers fire delayed crossfades; the Run one also waits until the player is no
			// longer busy.
			if(animJumpEndTimer <= 0)
			{
				animJumpEndPending = false;
				myAnimation.CrossFade("JumpEnd", 0.1f);
			}
			else
			{
				animJumpEndTimer -= Time.deltaTime;
			}
		}
		if(animRunPending)
		{
			if(animRunTimer <= 0 && !isBusy)
			{
				animRunPending = false;
				if(!sprintActivated)
				{
					myAnimation.CrossFade("Run");			
				}
				else
				{
					myAnimation.CrossFade("Sprint");					
				}
			}
			else
			{
				animRunTimer -= Time.deltaTime;
			}
		}
		
		//Roll Control-----------------
		if(isRolling)
        {
			// The roll releases isBusy and restores the run clip at 0.45 s, but the collider stays
			// shrunk until RollEnd at 0.8 s.
			float tmpRollTime = Time.time - startRollTime;
			
			if(!rollAnimEnd && tmpRollTime >= rollAnimDuration)
			{
				RollPseudoEnd();
			}
			
            if(tmpRollTime >= rollLogicDuration)
            {
                RollEnd();
            }
        }
        //Attack Control------------------
        if(isAttacking)
        {    
            float t = Time.time - startAttackTime;
            // The raycast runs once per attack, 0.15 s in, from shootSource along forward up to
            // attackDistance.
            if(!attackRaycasted)
            {
                if(t >= 0.15f)
                {
                    attackRaycasted = true;
                    RaycastHit hit;
					//COWBOY SHOT
                    if(activeCostume == Costumes.Cowboy)
                    {
						// The shot only breaks objects on the cowboy mask. With an ObstacleManager
						// the obstacle starts its destruction in the current lane, with effects
						// and sound chosen by WhoAmI; without one the hit object is simply
						// deactivated.
						if(Physics.Raycast(shootSource.position,myTransform.forward, out hit, attackDistance, breakableCowboyLayerMask))
                        {    
							ObstacleManager manager = hit.collider.GetComponent<ObstacleManager>();

							if(manager != null)
							{
								// A tutorial attack step is satisfied by an actual break, which
								// also restores normal time.
								if(tutorialCallbackAttack)
								{
									CancelTimeScale();
									tutorialCallbackAttack = false;
									PathGenerator.Instance.TutorialCallback();
								}

								manager.DestroyStart(lane);
								switch(manager.WhoAmI())
								{
								case 0:
									FXManager.Instance.PlayFX(FXManager.Instance.hitShotgunLocker, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("LockerSmash");
									
									// Typed quests only count their own type here; doors, code 3,
									// never add to a typed quest.
									if(questDestroyObjective > -1 && questDestroyObstType == 0)
										thisGameDestroyedQuest++;
									PlayGameServices.incrementAchievement("ACHIEVEMENT_LOCKERS_ID", 1);
									break;
								case 2:
									FXManager.Instance.PlayFX(FXManager.Instance.hitShotgunDartboard, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("BulletRicochet");
										
									if(questDestroyObjective > -1 && questDestroyObstType == 2)
										thisGameDestroyedQuest++;
									PlayGameServices.incrementAchievement("ACHIEVEMENT_DARTBOARDS_ID", 1);
									
									break;
								case 3:
									FXManager.Instance.PlayFX(FXManager.Instance.hitShotgunDoor, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("DoorSmash");
										
									PlayGameServices.incrementAchievement("ACHIEVEMENT_DOORS_ID", 1);
									
									break;
								}
							}
							else
							{
								hit.collider.gameObject.SetActive(false);
							}
							// Every break counts toward the run total, and toward the quest when
							// it accepts any type.
							thisGameDestroyedObstacles++;
							//Quest1
							if(questDestroyObstType == -1)
								thisGameDestroyedQuest++;
                        }
						//Todavia no ataca si hay un escudo
						else if(Physics.Raycast(shootSource.position, myTransform.forward, out hit, attackDistance, breakableNinjaLayerMask))
						{
							// An object on the ninja mask blocks the shot: only a sound, no break
							// and no count.
							if(audioFxEnabled)
								AudioController.Play("HitWood");
						}
						
						
                    }
					//NINJA SLASH
					else if(activeCostume == Costumes.Ninja)
						{
						// Mirrors the cowboy branch with the ninja mask and katana effects; the
						// slash effect plays whether or not anything was hit.
						if(Physics.Raycast(shootSource.position,myTransform.forward, out hit, attackDistance, breakableNinjaLayerMask))
                        {    
							ObstacleManager manager = hit.collider.GetComponent<ObstacleManager>();

							if(manager != null)
							{
								if(tutorialCallbackAttack)
								{
									CancelTimeScale();
									tutorialCallbackAttack = false;
									PathGenerator.Instance.TutorialCallback();
								}

								manager.DestroyStart(lane);
								switch(manager.WhoAmI())
								{
								case 0:
									FXManager.Instance.PlayFX(FXManager.Instance.hitKatanaLocker, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("LockerSmash");

									if(questDestroyObjective > -1 && questDestroyObstType == 0)
										thisGameDestroyedQuest++;
									PlayGameServices.incrementAchievement("ACHIEVEMENT_LOCKERS_ID", 1);
									break;
								case 1:
									FXManager.Instance.PlayFX(FXManager.Instance.hitKatanaLog, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("SwordSwing");

									if(questDestroyObjective > -1 && questDestroyObstType == 1)
										thisGameDestroyedQuest++;									
									PlayGameServices.incrementAchievement("ACHIEVEMENT_LOGS_ID", 1);
									break;
								case 3:
									FXManager.Instance.PlayFX(FXManager.Instance.hitKatanaDoor, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("DoorSmash");
									
									PlayGameServices.incrementAchievement("ACHIEVEMENT_DOORS_ID", 1);
									break;
								}
							}
							//Teoricamente no se ejecuta, no quedan puertas rojas para puertas de madera
							else
							{
								hit.collider.gameObject.SetActive(false);
							}
							thisGameDestroyedObstacles++;
							//Quest1
							if(questDestroyObstType == -1)
								thisGameDestroyedQuest++;
                        }
						else if(Physics.Raycast(shootSource.position,myTransform.forward, out hit, attackDistance, breakableCowboyLayerMask))
						{
							// An object on the cowboy mask blocks the katana with a clang and
							// stays.
							if(audioFxEnabled)
								AudioController.Play("SwordClang");
						}
                        FXManager.Instance.PlaySlashFX();
                    }
                }
            }
			// Both checks use the same elapsed time, so a long frame can run the pseudo-end and
			// the end together.
			if(!attackAnimEnd && t >= attackAnimDuration)
			{
				AttackPseudoEnd();
			}
            if(t >= attackLogicDuration)
            {
                AttackEnd();
            }
        }
		
		//changeLaneAdjust and ChanngeLane-------
		if(isChangingLane || changeLaneAdjust)
		{
			// SmoothDamp with a 0.13 s smoothing time moves only the lane axis. Within 0.05 units
			// the lane change counts as done for input, and within 0.01 the position snaps to the
			// target and the adjustment stops.
			if(changeLaneAxisX)
			{
				float tmpX = Mathf.SmoothDamp(myTransform.position.x, changeLaneTargetPos, ref changeLaneVel, 0.13f);
				float tmpDist = Mathf.Abs(tmpX - changeLaneTargetPos);
				if(tmpDist < 0.01f)
				{
					ChangeLaneEnd();
					tmpX = changeLaneTargetPos;
				}
				else if(isChangingLane && tmpDist < 0.05f)
				{
					ChangeLanePseudoEnd();
				}
				myTransform.position = new Vector3(tmpX, myTransform.position.y, myTransform.position.z);
			}
			else
			{
				float tmpZ = Mathf.SmoothDamp(myTransform.position.z, changeLaneTargetPos, ref changeLaneVel, 0.13f);
				float tmpDist = Mathf.Abs(tmpZ - changeLaneTargetPos);
				if(tmpDist < 0.01f)
				{
					ChangeLaneEnd();
					tmpZ = changeLaneTargetPos;
				}
				else if(isChangingLane && tmpDist < 0.05f)
				{
					ChangeLanePseudoEnd();
				}
				myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, tmpZ);	
			}
		}

        //Turn Control-------------
        if(correctRightTurn || correctLeftTurn || incorrectLeftTurn || incorrectRightTurn)
        {
			// Reaching this point means a turn swipe was accepted, so the tutorial turn step is
			// done.
			if(tutorialCallbackTurn)
			{
				tutorialCallbackTurn = false;
				PathGenerator.Instance.TutorialCallback();
			}
            //Set plane
            Vector3 tmpPlanePos = Vector3.zero;
            // For side lanes a correct turn waits for a plane shifted one laneWidth from the turn
            // pivot, to the side given by the turn and fork kind; lane 0 and incorrect turns use
            // the pivot itself.
            if(lane == 1)
			{
				if(correctRightTurn)
				{
					if(!choiceTurn)
						tmpPlanePos = turnTransform.right;
					else
						tmpPlanePos = -turnTransform.forward;
				}
				else if(correctLeftTurn)
				{
					if(!choiceTurn)
						tmpPlanePos = turnTransform.right;
					else
						tmpPlanePos = turnTransform.forward;
				}
			}
			else if(lane == -1)
			{
				if(correctRightTurn)
				{
					if(!choiceTurn)
						tmpPlanePos = -turnTransform.right;
					else
						tmpPlanePos = turnTransform.forward;
				}
				else if(correctLeftTurn)
				{
					if(!choiceTurn)
						tmpPlanePos = -turnTransform.right;
					else
						tmpPlanePos = -turnTransform.forward;
				}
			}  

            // The plane faces backwards, so the distance is positive while the player is short of
            // it; the turn fires within 0.1 units of it or once past it.
            Plane limitPlane = new Plane(-myTransform.forward,
                                         turnTransform.position + tmpPlanePos * laneWidth);
            
            float planeDist = limitPlane.GetDistanceToPoint(myTransform.position);
            if(planeDist <= 0.1f)
            {
                if(correctRightTurn)
				{
					DoTurn(true, true);
				}
                else if(correctLeftTurn)
				{
					DoTurn(true, false);
				}
                else if(incorrectRightTurn)
				{
					DoTurn(false, true);
				}
                else if(incorrectLeftTurn)
				{
					DoTurn(false, false);
				}
            }
            
        }
		
		//Quests checking
		CheckQuestDestroy();
		// Each check that completes a quest reloads the next quest through UpdateQuests.
		CheckQuestCoins();
		CheckQuestKeepLane();
		CheckQuestBeNinja();
		CheckQuestBeCowboy();
		
		//FootstepSound
		if(!sprintActivated)
		{
			// One footstep per half run cycle: the interval is clip length over playback speed,
			// times 0.5. Example: a 0.8 s clip at speed 1.018 steps about every 0.39 s. The ninja
			// sprint uses a quarter cycle, and the timer resets whenever the expected clip is not
			// playing.
			if(myAnimation.IsPlaying("Run"))
			{
				timerFootStep += Time.deltaTime;
				
				if(activeCostume == Costumes.Cowboy)
				{
					if(timerFootStep > (cowboyRunAnimLegth / cowboyAnimSpeed) * 0.5f)
					{
						timerFootStep = 0f;
						if(audioFxEnabled)
							AudioController.Play("Footstep");
					}
				}
				else
				{
					if(timerFootStep > (ninjaRunAnimLength / ninjaAnimSpeed) * 0.5f)
					{
						timerFootStep = 0f;
						if(audioFxEnabled)
							AudioController.Play("Footstep");
					}
				}
			}	
			else
			{
				timerFootStep = 0f;
			}
		}
		else
		{
			if(myAnimation.IsPlaying("Sprint"))
			{
				timerFootStep += Time.deltaTime;
				if(activeCostume == Costumes.Cowboy)
				{
					if(timerFootStep > (cowboySprintAnimLegth / cowboyAnimSpeed) * 0.5f)
					{
						timerFootStep = 0f;
						if(audioFxEnabled)
							AudioController.Play("Footstep");
					}
				}
				else
				{
					if(timerFootStep > (ninjaSprintAnimLength / ninjaAnimSpeed) * 0.25f)
					{
						timerFootStep = 0f;
						if(audioFxEnabled)
							AudioController.Play("Footstep");
					}
				}
			}	
			else
			{
				timerFootStep = 0f;
			}
		}
	}
    
    /// <summary>
    /// Runs after Update, so when Update ends an action in a frame, a queued order can start in
    /// that same frame.
    /// </summary>
    void LateUpdate()
    {
		//Item HUD refresh
		if(reactivateShieldHudPending && shieldCount <= 0)
		{
			// Shield buttons stay disabled while a shield is active and are turned back on here
			// once all charges are gone.
			reactivateShieldHudPending = false;
			if(hudShield1.activeInHierarchy)
			{
				bfHudShield1.EnableUIButton();
			}
			if(hudShield2.activeInHierarchy)
			{
				bfHudShield2.EnableUIButton();
			}
			if(hudShield3.activeInHierarchy)
			{
				bfHudShield3.EnableUIButton();
			}

		}
		
		//delay for ghost activation and shield count
		if(reactivateGhostHudPending && !invincible)
		{
			reactivateGhostHudPending = false;
			// The ghost may sit in slot L1 or L2; itemL1Func 1 means L1 holds it.
			if(itemL1Func == 1)
			{
				if(hudItemL1.activeInHierarchy)
				{
					bfHudItemL1.EnableUIButton();
				}
			}
			else
			{
				if(hudItemL2.activeInHierarchy)
				{
					bfHudItemL2.EnableUIButton();
				}
			}
		}
		
		//Queued actions
		if(actionQueued)
		{
			// One queued order; if it waited longer than actionQueuedLimit it is discarded rather
			// than played late.
			if(!isBusy)
			{
				actionQueued = false;
				if((Time.time - actionQueuedStartTime) <= actionQueuedLimit)
					ProcessInput(orderQueued);
			}
		}
		
		//Lane changing queued
		if(laneQueued)
		{
			// A queued lane change starts as soon as the previous one passes its pseudo-end.
			if(!isChangingLane)
			{
				laneQueued = false;
				ChangeLaneStart(laneDirQueued);
			}
		}
		
		//Ghost queued actions
		if(ghostActionQueued)
		{
			// Ghost orders wait for the end of all invincibility, including the 1 s fade, and then
			// obey the same 0.3 s limit.
			if(!invincible)
			{
				if(!isBusy)
				{
					ghostActionQueued = false;
					if((Time.time - ghostActionQueuedStartTime) <= actionQueuedLimit)
						ProcessInput(ghostOrderQueued);
				}
			}
		}
    }
   
  
   /// <summary>
   /// Execute a turn
   /// </summary>
   /// <param name="correctTurn">If set to <c>true</c> Executes a correct turn.</param>
   /// <param name="rightTurn">If set to <c>true</c> performs a right turn, else a left turn.</param>
   private void DoTurn(bool correctTurn, bool rightTurn)
    {

		// A turn plays a quick roll and returns to the run clip 0.25 s later, unparents the camera
		// to follow the new heading and, for a correct turn, grants 1 s of wall immunity and asks
		// the path for the tile change.
		myAnimation.CrossFade("RollQuick", 0.05f);
		animRunPending = true;
		animRunTimer = 0.25f;
        
        //Camera control-----------
        CameraControl.Instance.UnparentAndFollow();
        
        if(correctTurn)
        {
			wallImmunity = true;
			timerWallImmunity = 1f;
            PathGenerator.Instance.SetPendingCallbackTileChange();
        }
        // Clearing the turn flags and isBusy ends the turn phase; any lane change in progress is
        // ended so the recentring below starts clean.
        correctRightTurn = false;
        correctLeftTurn = false;
        incorrectRightTurn = false;
        incorrectLeftTurn = false;
        
        //Locks when turning----------
        isBusy = false;
        
        ChangeLanePseudoEnd();
        ChangeLaneEnd();
        
        //(to the right)---------------
        if(choiceTurn)
        {
            insideChoiceArea = false;
            choiceTurn = false;
			// SetChoice receives 1 for right and 2 for left. On a fork the player faces
			// turnTransform.right when correctTurn equals rightTurn, otherwise its opposite.
			if(rightTurn)
	            PathGenerator.Instance.SetChoice(1);
			else
	            PathGenerator.Instance.SetChoice(2);
			
            if(correctTurn == rightTurn)
            {
                myTransform.forward = turnTransform.right;                
            }
            else
            {
                myTransform.forward = -turnTransform.right;
            }
			
			OnlyAdjustLaneStart();
            
        }
        else
        {
            // Outside a fork a correct turn faces turnTransform.forward and an incorrect one its
            // opposite; either way the player recentres on the new road keeping its lane index.
            insideTurnRightArea = false;
            insideTurnLeftArea = false;
            if(correctTurn)
            {
                myTransform.forward = turnTransform.forward;
				OnlyAdjustLaneStart();
            }
            else
            {
                myTransform.forward = -turnTransform.forward;
				OnlyAdjustLaneStart();

            }
        }
        
		//Shader changer
		if(pendingShaderChange)
		{
			// A shader switch requested through SetPendingShaderChange is applied here, at the
			// turn.
			if(pendingCurvedShader)
				PathGenerator.Instance.ApplyCurvedShader(false);
			else
				PathGenerator.Instance.ApplyNormalShader();
			
			pendingShaderChange = false;
		}
		
		// The keep-lane and costume quests only start timing after the first turn of a run.
		questStartCountingTime = true;
		
		if(audioFxEnabled)
		{
			StartCoroutine(CoStopSkidSound());

			AudioController.Play("SkidEnd");
		}
    }
	
	//HACK, sound end should be timed from the animation
	IEnumerator CoStopSkidSound()
	{
		// Stops the skid sound started by the turn swipe 0.1 s after the turn.
		yield return new WaitForSeconds(0.1f);
		if(audioFxEnabled)
		{
			AudioController.Stop("SkidStart");
		}
	}
	
	
	/// <summary>
	/// Toggles between cowboy and ninja, swapping the active model and Animation. As a ghost the
	/// change is queued for after invincibility instead. A pending tutorial costume step is
	/// satisfied first and bypasses costumeLocked; otherwise a lock cancels the change. Every
	/// change ends with an attack in the new costume and resets the costume quest timer.
	/// </summary>
	private void ChangeCostume(bool preLoad = false)
	{
		if(isGhost)
		{
			ghostOrderQueued = PlayerControl.InputOrders.SingleTouchLeftScreen;
			ghostActionQueued = true;
			ghostActionQueuedStartTime = Time.time;
			return;
		}
        
        //Tutorial callback
		if(tutorialCallbackCostume)
		{
			tutorialCallbackCostume = false;
			PathGenerator.Instance.TutorialCallback();
		}
		//Tutorial cant change
		else if(costumeLocked)
		{
			return;
		}
        
		if(activeCostume == Costumes.Cowboy)
		{		
			activeCostume = Costumes.Ninja;
			myAnimation = animNinja;
			
			cowboyPrefab.SetActive(false);
			ninjaPrefab.SetActive(true);
			
			// With preLoad the effect spawns 300 units up and without sound, so the warm-up stays
			// out of view.
			if(preLoad)
				FXManager.Instance.PlayFX(FXManager.Instance.costumeNinja, Vector3.up * 300f, myTransform);
			else
			{
				FXManager.Instance.PlayFX(FXManager.Instance.costumeNinja, myTransform.position, myTransform.rotation, myTransform);
				if(audioFxEnabled)
					AudioController.Play("CostumeNinja");
			}
		}
		else
		{
			activeCostume = Costumes.Cowboy;
			myAnimation = animCowboy;
			
			cowboyPrefab.SetActive(true);
			ninjaPrefab.SetActive(false);
			
			if(preLoad)
				FXManager.Instance.PlayFX(FXManager.Instance.costumeCowboy, Vector3.up * 300f, myTransform);
			else
			{
				FXManager.Instance.PlayFX(FXManager.Instance.costumeCowboy, myTransform.position, myTransform.rotation, myTransform);
				if(audioFxEnabled)
					AudioController.Play("CostumeCowboy");
			}
				
			}

		// Switching costume always starts an attack, so the tutorial attack step and auto-destroy
		// can be triggered by a costume change too.
		AttackStart();
		timerQuestBeCostume = 0f;
	}

    /// <summary>
    /// Starts the jump clip and schedules the landing clip at 0.55 s for the cowboy or 0.6 s for
    /// the ninja, with the return to running 0.12 s later, then sets the busy jump state and the
    /// launch velocity. Update's gravity step moves the player and calls JumpEnd on landing.
    /// </summary>
    private void JumpStart()
    {
		if(tutorialCallbackJump)
		{
			tutorialCallbackJump = false;
			PathGenerator.Instance.TutorialCallback();
		}

		//Anim control
		myAnimation.CrossFade("JumpStart", 0.05f);
		if(activeCostume == Costumes.Cowboy)
		{
        	animJumpEndPending = true;
			animJumpEndTimer = 0.55f;
		}
		else
		{
        	animJumpEndPending = true;
			animJumpEndTimer = 0.6f;
		}
		animRunPending = true;
		animRunTimer = animJumpEndTimer + 0.12f;

        isJumping = true;
		isBusy = true;
		VerticalVelocity = 0;
		isReallyJumping = true; //this is separated from isJumping to use just after attack
		VerticalVelocity = JumpInitialVerticalVelocity;
		
		if(audioFxEnabled)
			AudioController.Play("Jump");
    }
	
	/// <summary>
	/// Called by Update on landing: snaps to y 0, puts the shadow back at its local rest position
	/// and plays the landing effect at the shadow.
	/// </summary>
	private void JumpEnd()
	{
		VerticalVelocity = 0;
		isJumping = false;
		isReallyJumping = false;
		isBusy = false;
		//Recover Y pos
		myTransform.position = new Vector3(myTransform.position.x, 0f, myTransform.position.z);
		shadowDecal.localPosition = new Vector3(0f, 0.02f, -0.026f);
		//FX
		FXManager.Instance.PlayFX(FXManager.Instance.endJump, myTransform.position, shadowDecal);
		if(audioFxEnabled)
			AudioController.Play("EndJump");
	}
	
    
    /// <summary>
    /// Plays the roll clip at once, marks the player busy and rolling and shrinks the collider;
    /// Update's roll timer then calls RollPseudoEnd and RollEnd.
    /// </summary>
    private void RollStart()
    {
		if(tutorialCallbackRoll)
		{
			tutorialCallbackRoll = false;
			PathGenerator.Instance.TutorialCallback();
		}
        //Anim control
        myAnimation.CrossFadeQueued("Roll", 0.2f, QueueMode.PlayNow);
		isRolling = true;
		rollAnimEnd = false;
		isBusy = true;
        
        startRollTime = Time.time;
        myCollider.height = colliderRollHeight;
		myCollider.center = colliderRollCenter;
		
		if(audioFxEnabled)
			AudioController.Play("Roll");
    }

	/// <summary>
	/// Frees input and returns to Run or Sprint at the end of the roll clip; the collider is left
	/// to RollEnd.
	/// </summary>
	private void RollPseudoEnd()
	{
		//Player movement locked
		isBusy = false;
		
        rollAnimEnd = true;
		if(!sprintActivated)
		{
			myAnimation.CrossFade("Run");
		}
		else
		{
			myAnimation.CrossFade("Sprint");
		}
	}
	
	
	/// <summary>
	/// The height check lets this run more than once, as when a jump cuts a roll short.
	/// </summary>
	private void RollEnd()
	{
		//Collider settings is here so that roll anim time is independent from the colliders
		if(myCollider.height < colliderOriginalHeight)
        {
			myCollider.height = colliderOriginalHeight;
			myCollider.center = colliderOriginalCenter;
		}
		isRolling = false;
	}
    
    // Attack--------------------
    private void AttackStart()
    {
		// Stopping first restarts the clip when an attack is already playing.
		if(tutorialCallbackAttack)
		{
			tutorialCallbackAttack = false;
			PathGenerator.Instance.TutorialCallback();
		}
        if(myAnimation.IsPlaying("Attack"))
		{
			myAnimation.Stop("Attack");
		}

		// Arms the one raycast that Update fires 0.15 s from now; isBusy holds until AttackEnd.
		myAnimation.CrossFade("Attack", 0.1f);
        isAttacking = true;
        attackAnimEnd = false;
        isBusy = true;
        startAttackTime = Time.time;
		attackRaycasted = false;
		
		//SFX-------
		if(activeCostume == Costumes.Ninja)
		{
			katanaInHand.SetActive(true);
			katanaInCase.SetActive(false);
			katanaMeshPending = true;
			if(audioFxEnabled)
				AudioController.Play("Whip");
		}
		else if(activeCostume == Costumes.Cowboy)
		{
	        FXManager.Instance.PlayShotgunFX(shotgunTransform.position, shotgunTransform.rotation, shotgunTransform);
			if(audioFxEnabled)
				AudioController.Play("Shotgun");
	     }	
    }
	
	/// <summary>
	/// Returns to Run or Sprint at the end of the attack clip. In Sprint the katana goes back to
	/// its case now; in Run it waits for AttackEnd. The cowboy's muzzle effect stops here.
	/// </summary>
	private void AttackPseudoEnd()
	{
		if(!sprintActivated)
		{
			myAnimation.CrossFade("Run");
		}
		else
		{
			myAnimation.CrossFade("Sprint");
			AttackKatanaParentEnd();
		}
		attackAnimEnd = true;
		if(activeCostume == Costumes.Cowboy)
		{
			FXManager.Instance.StopShotgunFX();
		}
	}
	
	/// <summary>
	/// Puts the katana away and clears the pending flag so the swap is not repeated.
	/// </summary>
	private void AttackKatanaParentEnd()
	{
		katanaMeshPending = false;
		katanaInCase.SetActive(true);
		katanaInHand.SetActive(false);
	}
   
    /// <summary>
    /// Ends the attack state and frees input; also called by CrashStart and by the jump and roll
    /// cancels in ProcessInput.
    /// </summary>
    private void AttackEnd()
    {
        isAttacking = false;
        isBusy = false;
        if(katanaMeshPending)
		{
			AttackKatanaParentEnd();
		}
    }
   
   /// <summary>
   /// Ignored while the lane lock runs. Otherwise moves the lane index one step, right meaning +1,
   /// within -1..1; the target is the lane reference tile's position plus lane times laneWidth
   /// along the player's right, on X when facing mostly along Z and on Z otherwise. Example: tile
   /// at x 0, facing +Z, lane -1, width 1 gives x -1. The keep-lane timer resets even when the lane
   /// could not change.
   /// </summary>
   private void ChangeLaneStart(bool right)
   {
		if(!changeLaneLocked)
		{
			//Tutorial callback
			if(tutorialCallbackLane)
			{
				tutorialCallbackLane = false;
				PathGenerator.Instance.TutorialCallback();
			}
			
			//As you are facing the road and the lane 0 is in the middle, you want to go left
			//when right = true, this is lane = 1
			int tmpLane = lane;
			if(right)
			{
				tmpLane ++;
			}
			else
			{
				tmpLane --;
			}
			
			if(tmpLane <= 1 && tmpLane >= -1)
			{
                isChangingLane = true;
				lane = tmpLane;
				//Target pos to animate
				if(Mathf.Abs(myTransform.forward.z) > 0.05f)
				{
					changeLaneAxisX = true;
					changeLaneTargetPos = ((PathGenerator.Instance.GetLaneReferenceTile().position + myTransform.right * laneWidth * tmpLane)).x;
				}
				else
				{
					changeLaneAxisX = false;
					changeLaneTargetPos = ((PathGenerator.Instance.GetLaneReferenceTile().position + myTransform.right * laneWidth * tmpLane)).z;
				}
			}
			timerQuestKeepLane = 0f;
		}
	}
	
	/// <summary>
	/// Recentres after a turn: same lane index, measured from the turn pivot along the new right
	/// vector, moved by the lane smoothing in Update.
	/// </summary>
	private void OnlyAdjustLaneStart()
	{
		isChangingLane = true;
		//Target pos to animate
		if(Mathf.Abs(myTransform.forward.z) > 0.05f)
		{
			changeLaneAxisX = true;
			changeLaneTargetPos = (turnTransform.position.x) + ((lane * myTransform.right * laneWidth)).x;
		}
		else
		{
			changeLaneAxisX = false;
			changeLaneTargetPos = (turnTransform.position.z) + ((lane * myTransform.right * laneWidth)).z;
		}
	}
   
    /// <summary>
    /// Allows new lane input while the position keeps converging through changeLaneAdjust.
    /// </summary>
    private void ChangeLanePseudoEnd()
    {
        isChangingLane = false;
		changeLaneAdjust = true;
    }

   /// <summary>
   /// Stops all lane movement; Update snaps the position to the target when this is reached
   /// normally.
   /// </summary>
   private void ChangeLaneEnd()
   {	
	   	isChangingLane = false;
		changeLaneAdjust = false;
	}
	
    #endregion

	/// <summary>
	/// Dispatches on the trigger's tag; each pickup disables its trigger object so it cannot be
	/// taken twice.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Coin"))
		{
			other.gameObject.SetActive(false);
			thisGameCoins++;
			coinsLabel.SetLabelText(thisGameCoins.ToString());
			if(audioFxEnabled)
				AudioController.Play("CoinPickup");
		}
		else if(other.CompareTag("TurnRight"))
		{
			insideTurnRightArea = true;
			lastTurnAreaRight = true;
			// The turn area's parent is the pivot whose axes set the new heading and the turn
			// plane.
			turnTransform = other.transform.parent;
		}
		else if(other.CompareTag("TurnLeft"))
		{
			insideTurnLeftArea = true;
			lastTurnAreaRight = false;
			turnTransform = other.transform.parent;
		}
		else if(other.CompareTag("Choice"))
		{
			insideChoiceArea = true;
			turnTransform = other.transform.parent;
		}
		else if(other.CompareTag("Crash"))
		{
			// Crash-tagged hit while not invincible: an active shield absorbs it; without one the
			// player either breaks the obstacle with an attack in progress or crashes.
			if(!invincible)
			{
				if(shieldCount > 0)
				{
					//Hit with obstacle
					if(other.gameObject.layer >= 8 && other.gameObject.layer <= 10)
					{
						// Objects on layers 8 to 10 are counted as broken and, when they have an
						// ObstacleManager, destroyed; anything else only costs a charge.
						thisGameDestroyedObstacles++;
						//Quest1
						if(questDestroyObstType == -1)
							thisGameDestroyedQuest++;
						
						// Every other absorbed hit costs one charge; losing the last one hides the
						// aura and clears infiniteShield.
						bool useShieldCharge = true;
						ObstacleManager manager = other.GetComponent<ObstacleManager>();
						if(manager != null)
						{
							manager.DestroyStart(lane);
							if(questDestroyObjective > -1)
							{
								
								switch(manager.WhoAmI())
								{
								case 0:
									if(questDestroyObstType == 0)
										thisGameDestroyedQuest++;
									PlayGameServices.incrementAchievement("ACHIEVEMENT_LOCKERS_ID", 1);
									break;
								case 2:
									if(questDestroyObstType == 2)
										thisGameDestroyedQuest++;
									PlayGameServices.incrementAchievement("ACHIEVEMENT_DARTBOARDS_ID", 1);
									break;
								case 1:
									if(questDestroyObstType == 1)
										thisGameDestroyedQuest++;
									PlayGameServices.incrementAchievement("ACHIEVEMENT_LOGS_ID", 1);
									break;
								//Door red, door yellow
								case 3:
									// With the gold shield (count 4, infiniteShield), a door costs
									// no charge: clearing useShieldCharge skips the
									// decrement.
									if(infiniteShield)	//Shield aura normal
										useShieldCharge = false;
									PlayGameServices.incrementAchievement("ACHIEVEMENT_DOORS_ID", 1);
									break;
								}
							}
							// Without a destroy quest the gold shield still breaks a door for free.
							else if(infiniteShield && manager.WhoAmI() == 3)
								useShieldCharge = false;
						}
						
						//Handle door destroy once	
						if(useShieldCharge)
						{
							shieldCount--;

							if(shieldCount <= 0)
		                    {
								shieldAura.SetActive(false);
								infiniteShield = false;
							}
						}
					}
					else
					{
						shieldCount--;

						if(shieldCount <= 0)
	                    {
							shieldAura.SetActive(false);
							infiniteShield = false;
						}						
					}
					//Anim
					myAnimation.Play("Hit");
					// The Hit clip plays and running resumes 0.2 s later.
					animRunPending = true;
					animRunTimer = 0.2f;
			       
					//Shake cam
					CamShake.Instance.Shake(0.1f, 0.25f);
			        
					//Particles
					FXManager.Instance.PlayFX(FXManager.Instance.crashShield, myTransform.position, myTransform);
					
					//Sound
					if(audioFxEnabled)
						AudioController.Play("Crash");
				}
				else
				{
					// The auto-destroy ray starts one unit behind the usual origin and reaches one
					// unit further, so an obstacle already touching the player is still found; it
					// only runs while the attack clip is in its first part.
					bool destroyed = false;
					//Try auto destroy when hitting with the obstacle while attacking
					if(other.gameObject.layer >= 8 && other.gameObject.layer <= 10 && isAttacking && !attackAnimEnd)
					{
						//healthy player tries to autodestroy obstacle (using raycast just like joystick Attack touch--------)
						//shoot
						RaycastHit hit;
						//COWBOY SHOT
					    if(activeCostume == Costumes.Cowboy)
					    {
					      if(Physics.Raycast(shootSource.position - myTransform.forward ,myTransform.forward, out hit, attackDistance + 1f, breakableCowboyLayerMask))
					      {   
					      	destroyed = true; 
					        ObstacleManager manager = hit.collider.GetComponent<ObstacleManager>();

							if(manager != null)
							{
								if(tutorialCallbackAttack)
								{
									CancelTimeScale();
									tutorialCallbackAttack = false;
									PathGenerator.Instance.TutorialCallback();
								}

								manager.DestroyStart(lane);
								switch(manager.WhoAmI())
								{
								case 0:
									FXManager.Instance.PlayFX(FXManager.Instance.hitShotgunLocker, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("LockerSmash");
									
									if(questDestroyObjective > -1 && questDestroyObstType == 0)
										thisGameDestroyedQuest++;
									PlayGameServices.incrementAchievement("ACHIEVEMENT_LOCKERS_ID", 1);
									break;
								case 2:
									FXManager.Instance.PlayFX(FXManager.Instance.hitShotgunDartboard, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("BulletRicochet");
										
									if(questDestroyObjective > -1 && questDestroyObstType == 2)
										thisGameDestroyedQuest++;
									PlayGameServices.incrementAchievement("ACHIEVEMENT_DARTBOARDS_ID", 1);
									
									break;
								case 3:
									FXManager.Instance.PlayFX(FXManager.Instance.hitShotgunDoor, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("DoorSmash");

									PlayGameServices.incrementAchievement("ACHIEVEMENT_DOORS_ID", 1);
									
									break;
								}
							}
							else
							{
								hit.collider.gameObject.SetActive(false);
							}
							thisGameDestroyedObstacles++;
							//Quest1
							if(questDestroyObstType == -1)
								thisGameDestroyedQuest++;
					      }
						//Todavia no ataca si hay un escudo
						else if(Physics.Raycast(shootSource.position - myTransform.forward, myTransform.forward, out hit, attackDistance + 1f, breakableNinjaLayerMask))
						{
							if(audioFxEnabled)
								AudioController.Play("HitWood");
						}
					    }
						//NINJA SLASH
						else if(activeCostume == Costumes.Ninja)
					    {
					      if(Physics.Raycast(shootSource.position - myTransform.forward ,myTransform.forward, out hit, attackDistance + 1f, breakableNinjaLayerMask))
					      {    
					      	destroyed = true;
							ObstacleManager manager = hit.collider.GetComponent<ObstacleManager>();

							if(manager != null)
							{
								if(tutorialCallbackAttack)
								{
									CancelTimeScale();
									tutorialCallbackAttack = false;
									PathGenerator.Instance.TutorialCallback();
								}

								manager.DestroyStart(lane);
								switch(manager.WhoAmI())
								{
								case 0:
									FXManager.Instance.PlayFX(FXManager.Instance.hitKatanaLocker, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("LockerSmash");

									if(questDestroyObjective > -1 && questDestroyObstType == 0)
										thisGameDestroyedQuest++;
									PlayGameServices.incrementAchievement("ACHIEVEMENT_LOCKERS_ID", 1);
									break;
								case 1:
									FXManager.Instance.PlayFX(FXManager.Instance.hitKatanaLog, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("SwordSwing");
									
									if(questDestroyObjective > -1 && questDestroyObstType == 1)
										thisGameDestroyedQuest++;
									PlayGameServices.incrementAchievement("ACHIEVEMENT_LOGS_ID", 1);
									break;
								case 3:
									FXManager.Instance.PlayFX(FXManager.Instance.hitKatanaDoor, myTransform.position, myTransform.rotation, myTransform);
									if(audioFxEnabled)
										AudioController.Play("DoorSmash");
									
									PlayGameServices.incrementAchievement("ACHIEVEMENT_DOORS_ID", 1);
									break;
								}
							}
							//Se ejecuta si hay sombras
							else
							{
								hit.collider.gameObject.SetActive(false);
							}
							thisGameDestroyedObstacles++;
							//Quest1
							if(questDestroyObstType == -1)
								thisGameDestroyedQuest++;
					      }
						else if(Physics.Raycast(shootSource.position - myTransform.forward ,myTransform.forward, out hit, attackDistance + 1f, breakableCowboyLayerMask))
					      {
							if(audioFxEnabled)
								AudioController.Play("SwordClang");
					      }
						FXManager.Instance.PlaySlashFX();
						}
						
						//Anim
						myAnimation.Play("AttackQuick");
						
						// After an auto attack, hit or blocked, the attack ends at once with the
						// quick attack clip.
						AttackPseudoEnd();
						AttackEnd();
					}
					
					//Really damage the player and end the game
					if(!destroyed)
					{
						//Rolling obstacle animation
						ObstacleBCManager rollingObstacleManager = other.GetComponent<ObstacleBCManager>();
						// A rolling obstacle also plays its own crash animation before the
						// player's crash starts.
						if(rollingObstacleManager)
						{
							rollingObstacleManager.CrashAnimation();
						}
						
						if(!PathGenerator.Instance.IsTutorialActive())
						{
							CrashStart();
						}
						//DEATH TUTORIAL
                        else
                        {
							// Tutorial deaths map the obstacle's name to an advice code; names are
							// tested in the order A, C, D, B, E so the first match wins, and E
							// splits into normal or coloured door by tutorial section 4.
							string tmpName = other.name;
							if(tmpName.Contains("ObstacleA"))
							{
								tutorialDeathType = 0; //chest, pallet, can
							}
							else if(tmpName.Contains("ObstacleC"))
							{
								tutorialDeathType = 1; //dumpster
							}
							else if(tmpName.Contains("ObstacleD"))
							{
								tutorialDeathType = 2; //santa fe board
							}
							else if(tmpName.Contains("ObstacleB"))
							{
								tutorialDeathType = 3; //big door
							}
							else if(tmpName.Contains("ObstacleE"))
							{
								if(PathGenerator.Instance.GetTutorialSection() == 4)
									tutorialDeathType = 4; //normal door
								else
									tutorialDeathType = 5; //colored door
							}
							else
							{
								Debug.Log("Error! obstaculo no reconocido");
								tutorialDeathType = 10;
							}
							
							CrashStart();
                        }
					}
				}
			}
			//Invincible: outdoor barriers still change the shader
			else
			{
				// Crash-tagged hits do nothing else here, so the invincible player passes through.
				ObstacleEManager barrierManager = other.GetComponent<ObstacleEManager>();
				
				if(barrierManager && barrierManager.IsOutdoors())
				{
					barrierManager.ForceShaderChange();
				}
			}
		}
		//Wall collider
		else if(other.CompareTag("CrashWall"))
		{
			//Wall Crash
			if(!wallImmunity)
			{
				// wallCrash tells Resurrect to finish the missed corner.
				wallCrash = true;
				CrashStart();
			}
		}
		//Lock the lane!!!!
		else if(other.CompareTag("LockLane"))
		{
			if(!crash)
			{
				other.gameObject.SetActive(false);
				FXManager.Instance.PlayFX(FXManager.Instance.itemBadPickup, myTransform.position, myTransform);
				ItemLockLane();
				
				if(audioFxEnabled)
					AudioController.Play("LockLanePickup");
			}
		}
		else if(other.CompareTag("Shield"))
		{
			if(!crash)
			{
				other.gameObject.SetActive(false);
				//Particles
				FXManager.Instance.PlayFX(FXManager.Instance.itemGoodPickup, myTransform.position, myTransform);
				// A pickup only grants a shield when none is active, giving one charge and
				// disabling the HUD shields until it is used up; otherwise it is consumed for
				// nothing.
				if(shieldCount == 0)
				{
					ItemShield(1);
					reactivateShieldHudPending = true;
					if(hudShield1.activeInHierarchy)
					{
						bfHudShield1.DisableUIButton();
					}
					if(hudShield2.activeInHierarchy)
					{
						bfHudShield2.DisableUIButton();
					}
					if(hudShield3.activeInHierarchy)
					{
						bfHudShield3.DisableUIButton();
					}
				}
				if(audioFxEnabled)
					AudioController.Play("ShieldPickup");
			}
		}
		else if(other.CompareTag("SpeedInc"))
		{
			if(!crash)
			{
				other.gameObject.SetActive(false);
				FXManager.Instance.PlayFX(FXManager.Instance.itemBadPickup, myTransform.position, myTransform);
				ItemSpeedIncrease();
				
				if(audioFxEnabled)
					AudioController.Play("SpeedIncPickup");
			}
		}
		else if(other.CompareTag("Ghost"))
		{
			if(!crash)
			{
				other.gameObject.SetActive(false);
				FXManager.Instance.PlayFX(FXManager.Instance.itemGoodPickup, myTransform.position, myTransform);
				ItemInvincibility();
			}
		}
		else if(other.CompareTag("Foil"))
		{
			// The foil is added to the stored count; if reading fails nothing is saved, yet the
			// pickup is still removed.
			int tmpFoils=0;
			if(ValuableItemsManager.Instance.ReadFoilCards(ref tmpFoils))
			{				
				ValuableItemsManager.Instance.SaveFoilCards(tmpFoils+1);
			}
			else
			{
				Debug.Log("Error retrieving your foil cards.");
			}
			//set to false to avoid this collision
			other.gameObject.SetActive(false);
			//Particles
			FXManager.Instance.PlayFX(FXManager.Instance.foilPickup, myTransform.position, myTransform.rotation, myTransform);
			//Sound
			if(audioFxEnabled)
				AudioController.Play("FoilPickup");
		}
        else if(other.CompareTag("Tutorial"))
        {
            PathGenerator.Instance.NotifyTutorialTriggerEnter();
        }
	}
    	
	/// <summary>
	/// Stops the ghost and invincibility, ends any attack, hands the camera back to its parent and
	/// sets crash, which makes Update run only its crash branch and ProcessInput ignore orders. The
	/// path is told of the crash, the pause button hides, and any slowdown is lifted unless the
	/// game is paused.
	/// </summary>
	private void CrashStart()
	{
		//Stop special items
		if(invincible)
		{
			InvincibilityPseudoEnd();
			InvincibilityEnd();
		}
        
		AttackEnd();
        CameraControl.Instance.StopFollowAndForceParent();
        crash = true;
        isBusy = true;
        crashSpeed = initialCrashSpeed;
        crashStartTime = Time.time;
        
		//Animation
        myAnimation.Stop();
		myAnimation.Play("CriticalHit");
        
        //Cut Actions
        PathGenerator.Instance.SetPlayerCrashed(true);
        CamShake.Instance.Shake(0.1f, 0.25f);
        VerticalVelocity = 0;
        
		stopResurrectBar = false;
		
		pauseButton.SetActive(false);
		
		FXManager.Instance.PlayFX(FXManager.Instance.crash, myTransform.position, myTransform.rotation, null);
		if(!gamePaused)
		{
			if(Time.timeScale < 1f)
			{
				currentTimeScale = 1f;
				Time.timeScale = currentTimeScale;
			}
		}
		if(audioFxEnabled)
			AudioController.Play("Crash");
	}
	
	/// <summary>
	/// Pays resurrectPrice foils; with too few foils, or when they cannot be read, it disables the
	/// button and shows the buy prompt instead. The resurrect only takes effect after the crash
	/// clip and before GameOver.
	/// </summary>
	public void Resurrect()
	{
		int tmpFoils=0;
		bool readingFail=false;
		if(!ValuableItemsManager.Instance.ReadFoilCards(ref tmpFoils))
		{
			readingFail=true;
		}
		
		if(readingFail || tmpFoils<resurrectPrice)
		{
			bfButtonResurrect.DisableButton();
			bfPromptResurrect.ActivateInScene();
		}
		else
		{
			ValuableItemsManager.Instance.SaveFoilCards(tmpFoils-resurrectPrice);
		
		
		
		if(crash && crashAnimEnd && !gameOver)
		{
			// Each resurrect doubles the price of the next one in this run; ResetGame restores the
			// base price.
			resurrectPrice*=2;
			crash = false;
			isBusy = false;
			
            //Start speed partially recovered
            float tmpRecover = maxSpeedGame - 3f;
            // The recovery target is the best speed so far minus 3, never below 11; the player
            // restarts at 11 and climbs 2 per second. Example: a best of 25 gives 22, reached
            // after 5.5 s.
            if(tmpRecover < initialPlayerSpeed)
            {
                maxSpeedGame = initialPlayerSpeed;
                resurrectRecoverSpeed = initialPlayerSpeed;
            }
            else
            {
                maxSpeedGame = tmpRecover;
                resurrectRecoverSpeed = tmpRecover;
            }
            playerSpeed = initialPlayerSpeed;
			
			//Activate invincibility to prevent being killed on the same obstacle
			invincible = true;
			isGhost = false;
			crashAnimEnd = false;
			// Starting at the 1 s phase with isGhost false means Update calls InvincibilityEnd
			// when it expires.
			invincibilityTimer = invincibilityResurrectCooldown;
            
			//Brief animation
			if(!sprintActivated)
			{
				myAnimation.CrossFade("Run");
			}
			else
			{
				myAnimation.CrossFade("Sprint");
			}
			
			ninjaMaterial1.shader = fadeShader;
			ninjaMaterial2.shader = fadeShader;
			cowboyMaterial1.shader = fadeShader;
			cowboyMaterial2.shader = fadeShader;
			
			//Wall bug control
			if(wallCrash)
			{
				// A wall crash means the corner was missed; DoTurn with correctTurn true in the
				// last area's direction puts the player on the road, as a fork turn if still
				// inside a choice area.
				wallCrash = false;
				if(insideChoiceArea)
				{
					choiceTurn = true;
				}
                DoTurn(true, lastTurnAreaRight);                
			}
			
            PathGenerator.Instance.SetPlayerCrashed(false);
			
			pauseButton.SetActive(true);
			resurrectHUD.SetActive(false);
			
			FXManager.Instance.PlayFX(FXManager.Instance.resurrectAura, myTransform.position, myTransform.rotation, myTransform);
			
			if(audioFxEnabled)
				AudioController.Play("Resurrect");
		}
		}
	}
	
	/// <summary>
	/// Starts a 5 s ghost: the costume model is replaced by the ghost model, the ghost aura plays
	/// and invincible stops Crash-tagged hits in OnTriggerEnter. initializing suppresses the
	/// achievement during the warm-up.
	/// </summary>
	private void ItemInvincibility(bool initializing = false)
	{
		invincible = true;
		isGhost = true;
		invincibilityTimer = invincibilityGhostCooldown;
		
		if(activeCostume == Costumes.Ninja)
		{
            ninjaPrefab.SetActive(false);
		}
		else
		{
            cowboyPrefab.SetActive(false);
		}
		
		Color c = Color.white;
		c.a = 0.6235f;//160
		ghostMaterial.color = c;
		ghostPrefab.SetActive(true);
		
		FXManager.Instance.PlayFX(FXManager.Instance.ghostAura, myTransform.position, myTransform);
		
		if(audioFxEnabled)
			AudioController.Play("GhostPickup");
			
		if(!initializing && !achieveGhost)
		{
			achieveGhost = true;
			PlayGameServices.unlockAchievement("ACHIEVEMENT_GHOST_ID", true); //one go
		}
	}
	
	//Invincibility cooldown finished but the aura is stil active
	private void InvincibilityPseudoEnd()
	{
		// Ends the ghost part but keeps the player invincible for one more second with the fade
		// shader. The model swap only happens when isGhost is set, so ResetGame and CrashStart can
		// call this in any state.
		if(audioFxEnabled)
	        AudioController.Stop("GhostPickup");
		
		if(isGhost)
		{
			isGhost = false;
			
			if(activeCostume == Costumes.Ninja)
			{
	            ninjaPrefab.SetActive(true);
			}
			else
			{
	            cowboyPrefab.SetActive(true);
			}
			ghostPrefab.SetActive(false);
				
			if(isJumping)
			{
	            //Restore jumping animation
				myAnimation.CrossFade("JumpStart");
			}
		}		
		
		invincibilityTimer = invincibilityResurrectCooldown;
		
		if(!sprintActivated)
		{
			myAnimation.CrossFade("Run");
		}
		else
		{
			myAnimation.CrossFade("Sprint");
		}

		ninjaMaterial1.shader = fadeShader;
		ninjaMaterial2.shader = fadeShader;
		cowboyMaterial1.shader = fadeShader;
		cowboyMaterial2.shader = fadeShader;
	}
	
	//Invincibility cooldown finished and the aura also deactivated
	private void InvincibilityEnd()
	{
		// Ends invincibility fully and puts the normal shader back on all four materials.
		invincible = false;
		isGhost = false;
	
		ninjaMaterial1.shader = normalShader;
		ninjaMaterial2.shader = normalShader;
		cowboyMaterial1.shader = normalShader;
		cowboyMaterial2.shader = normalShader;
	}
	
	/// <summary>
	/// Example: speed 20 and best speed 22 become 14.5 and 16.5; both are floored at 11. Lowering
	/// the best speed also lowers a later resurrect target.
	/// </summary>
	private void ItemSpeedReduction()
	{
		playerSpeed -= speedReduction;
		
		if(playerSpeed < (initialPlayerSpeed))
		{
			playerSpeed = initialPlayerSpeed;
		}
		maxSpeedGame -= speedReduction;
		
		if(maxSpeedGame < (initialPlayerSpeed))
		{
			maxSpeedGame = initialPlayerSpeed;
		}
		
		FXManager.Instance.PlayFX(FXManager.Instance.speedRedAura, myTransform.position, myTransform.rotation, myTransform);
	}
	
	/// <summary>
	/// Capped at 32; Update raises the best-speed record on its next frame.
	/// </summary>
	private void ItemSpeedIncrease()
	{
		playerSpeed += speedIncrease;
		
		if(playerSpeed > maxPlayerSpeed)
		{
			playerSpeed = maxPlayerSpeed;
		}
		
		FXManager.Instance.PlayFX(FXManager.Instance.speedIncAura, myTransform.position, myTransform.rotation, myTransform);
	}
	
	/// <summary>
	/// Replaces the current charge count rather than adding to it.
	/// </summary>
	private void ItemShield(int count)
	{
		shieldCount = count;
		if(shieldCount == 4)
		{
			infiniteShield = true;
		}
		
		shieldAura.SetActive(true);
	}
	/// <summary>
	/// Starts the 4 s lock. Markers follow the current lane: both in lane 0, lockedLaneL alone in
	/// lane 1 and lockedLaneR alone in lane -1.
	/// </summary>
	private void ItemLockLane()
	{
		changeLaneLocked = true;
		changeLaneLockTimer = changeLaneLockCooldown;
		lockLaneAura.SetActive(true);
		switch(lane)
		{
			case 0:
				lockedLaneL.SetActive(true);
				lockedLaneR.SetActive(true);
				break;
			case 1:
				lockedLaneL.SetActive(true);
				break;
				
			case -1:
				lockedLaneR.SetActive(true);
				
				break;
		}
	}
	#region HelperMethods
	
	/// <summary>
	/// Counts as grounded at or below 0.03 units; JumpEnd then snaps the height to 0.
	/// </summary>
	private bool IsPlayerGrounded()
	{
		if(myTransform.position.y <= groundedThreshold)
		{
			return true;
		}
		return false;
	}
	#endregion
    
    /// <summary>
    /// Only records the request; DoTurn applies it at the next turn.
    /// </summary>
    public void SetPendingShaderChange(bool curved)
    {
        pendingCurvedShader = curved;
        pendingShaderChange = true;
    }
	
	/// <summary>
	/// Reloads the active quests from QuestManager and the stored cumulative totals from
	/// PlayerPrefs; called at start, on reset and after every completed quest. Misc quests are
	/// exclusive: the reported type turns its flag on and the others off, and any non-coin type
	/// disables the coin check by setting its objective to -1.
	/// </summary>
	private void UpdateQuests()
	{
		questRunObjective = QuestManager.Instance.GetQuestRunObjective();
		if(questRunObjective != -1)
		{
			questRunTotal = QuestManager.Instance.IsQuestRunTotal();
		}
		questDestroyObjective = QuestManager.Instance.GetQuestDestroyObjective();
		if(questDestroyObjective != -1)
		{
			questDestroyTotal = QuestManager.Instance.IsQuestDestroyTotal();
			questDestroyObstType =  QuestManager.Instance.GetQuestDestroyObstacleType();
		}

		switch(QuestManager.Instance.GetMiscQuest())
		{
		case QuestManager.QuestMiscType.CollectCoinsT:
			questCoinsTotal = true;
			questCoinsObjective = QuestManager.Instance.GetQuestMiscObjectiveCoins();
			questKeepLane = false;
			questBeNinja = false;
			questBeCowboy = false;
			questFindTreasure = false;
			break;
		case QuestManager.QuestMiscType.CollectCoinsG:
			questCoinsTotal = false;
			questCoinsObjective = QuestManager.Instance.GetQuestMiscObjectiveCoins();
			questKeepLane = false;
			questBeNinja = false;
			questBeCowboy = false;
			questFindTreasure = false;
			break;
		case QuestManager.QuestMiscType.KeepLaneSecsG:
			questKeepLane = true;
			questMiscObjective = QuestManager.Instance.GetQuestMiscObjectiveF();
			questCoinsObjective = -1;
			questBeNinja = false;
			questBeCowboy = false;
			questFindTreasure = false;
			break;
		case QuestManager.QuestMiscType.BeNinjaSecsG:
			questBeNinja = true;
			questMiscObjective = QuestManager.Instance.GetQuestMiscObjectiveF();
			questCoinsObjective = -1;
			questKeepLane = false;
			questBeCowboy = false;
			questFindTreasure = false;
			break;
		case QuestManager.QuestMiscType.BeCowboySecsG:
			questBeCowboy = true;
			questMiscObjective = QuestManager.Instance.GetQuestMiscObjectiveF();
			questCoinsObjective = -1;
			questKeepLane = false;
			questBeNinja = false;
			questFindTreasure = false;
			break;
		case QuestManager.QuestMiscType.FindTreasureG:
			questFindTreasure = true;
			questCoinsObjective = -1;
			questKeepLane = false;
			questBeNinja = false;
			questBeCowboy = false;
			break;
		default:
			questCoinsObjective = -1;
			questKeepLane = false;
			questBeNinja = false;
			questBeCowboy = false;
			questFindTreasure = false;
			break;
		}
		

		// Missing keys read as 0.
		questTotalDistance = PlayerPrefs.GetInt("QDistance");
		questTotalDestroys = PlayerPrefs.GetInt("QDestroy");
		questTotalCoins = PlayerPrefs.GetInt("QCoins");
	}
	#region Quest Methods
	/// <summary>
	/// Example for a cumulative quest: with 1200 stored and an objective of 2000 it completes when
	/// this run reaches 800. The cumulative path also marks the label done and records the final
	/// count before the quest is cleared and the next one loaded.
	/// </summary>
	private void CheckQuestRun()
	{
		if(questRunObjective != -1)
		{
			if(!questRunTotal)
			{
				if((int)thisGameDistance >= questRunObjective)
				{
					questCompleteHUD.QuestComplete(1);
					QuestManager.Instance.ClearQuestRun();
					UpdateQuests();
				}
			}
			else
			{
				if((int)thisGameDistance + questTotalDistance >= questRunObjective)
				{
					questCompleteHUD.QuestComplete(1);
					quest1labelFlag = true;
					QuestManager.Instance.AddQuestRunLabelTotalCount(questRunObjective, questRunObjective, true);
					QuestManager.Instance.ClearQuestRun();
					UpdateQuests();
				}
			}
		}
	}
	
	/// <summary>
	/// Same pattern for breaks, using thisGameDestroyedQuest, which the attack and shield code only
	/// raises for accepted types.
	/// </summary>
	private void CheckQuestDestroy()
	{
		if(questDestroyObjective != -1)
		{
			if(!questDestroyTotal)
			{
				if(thisGameDestroyedQuest >= questDestroyObjective)
				{
					questCompleteHUD.QuestComplete(2);
					QuestManager.Instance.ClearQuestDestroy();
					UpdateQuests();
				}
			}
			else
			{
				if(thisGameDestroyedQuest + questTotalDestroys >= questDestroyObjective)
				{
					questCompleteHUD.QuestComplete(2);
					quest2labelFlag = true;
					QuestManager.Instance.AddQuestDestroyLabelTotalCount(questDestroyObjective, questDestroyObjective, true);
					QuestManager.Instance.ClearQuestDestroy();
					UpdateQuests();
				}				
			}
		}
	}
	
	/// <summary>
	/// Same pattern for coins; questCoinsTotal is set only for the CollectCoinsT type.
	/// </summary>
	private void CheckQuestCoins()
	{
		if(questCoinsObjective != -1)
		{
			if(!questCoinsTotal)
			{
				if(thisGameCoins >= questCoinsObjective)
				{
					questCompleteHUD.QuestComplete(3);
					QuestManager.Instance.ClearQuestMisc();
					UpdateQuests();
				}
			}
			else
			{
				if(thisGameCoins + questTotalCoins >= questCoinsObjective)
				{
					questCompleteHUD.QuestComplete(3);
					quest3labelFlag = true;
					QuestManager.Instance.AddQuestCoinsLabelTotalCount(questCoinsObjective, questCoinsObjective, true);
					QuestManager.Instance.ClearQuestMisc();
					UpdateQuests();
				}
			}
		}
	}
	
	/// <summary>
	/// Counts seconds without a lane change attempt, starting from the first turn; ChangeLaneStart
	/// resets it.
	/// </summary>
	private void CheckQuestKeepLane()
	{
		if(questKeepLane)
		{
			if(questStartCountingTime)
			{
				timerQuestKeepLane += Time.deltaTime;

				if(timerQuestKeepLane >= questMiscObjective)
				{
					questCompleteHUD.QuestComplete(3);
					timerQuestKeepLane = 0f;
					QuestManager.Instance.ClearQuestMisc();
					UpdateQuests();
				}
			}
		}
	}
	
	/// <summary>
	/// Time only accumulates while the ninja is active, and ChangeCostume resets it, so the
	/// objective needs one unbroken stretch as the ninja.
	/// </summary>
	private void CheckQuestBeNinja()
	{
		if(questBeNinja)
		{
			if(questStartCountingTime)
			{
				if(activeCostume == Costumes.Ninja)
				{
					timerQuestBeCostume += Time.deltaTime;
				}
				if(timerQuestBeCostume >= questMiscObjective)
				{
					questCompleteHUD.QuestComplete(3);
					timerQuestBeCostume = 0f;
					QuestManager.Instance.ClearQuestMisc();
					UpdateQuests();
				}	
			}
		}
	}
	
	/// <summary>
	/// Same as the ninja check for the cowboy; the two share timerQuestBeCostume, but UpdateQuests
	/// never sets both flags.
	/// </summary>
	private void CheckQuestBeCowboy()
	{
		if(questBeCowboy)
		{
			if(questStartCountingTime)
			{
				if(activeCostume == Costumes.Cowboy)
				{
					timerQuestBeCostume += Time.deltaTime;
				}
				if(timerQuestBeCostume >= questMiscObjective)
				{
					questCompleteHUD.QuestComplete(3);
					timerQuestBeCostume = 0f;
					QuestManager.Instance.ClearQuestMisc();
					UpdateQuests();
				}
			}
		}
	}
	
	/// <summary>
	/// Completes the treasure quest at once when called while that quest is active; otherwise does
	/// nothing.
	/// </summary>
	public void NotifyQuestFindTreasure()
	{
		if(questFindTreasure)
		{
			questCompleteHUD.QuestComplete(3);
			QuestManager.Instance.ClearQuestMisc();
			UpdateQuests();
		}
	}
	#endregion
    #region GameOver
	/// <summary>
	/// Sets gameOver so the resurrect countdown stops calling it, adds the run's coins to the saved
	/// balance, updates records, lifetime totals and achievements, saves partial quest progress if
	/// not yet saved, flushes PlayerPrefs and fills the game over screen.
	/// </summary>
	private void GameOver()
	{
        gameOver = true;
		//coins
		int tmpCoins = 0;
		// tmpCoins holds the balance from before this run when the read succeeds; a failed read
		// saves only this run's coins.
		if(ValuableItemsManager.Instance.ReadCoins(ref tmpCoins))
		{				
			ValuableItemsManager.Instance.SaveCoins(tmpCoins+thisGameCoins);
		}
		else
		{
			Debug.Log("Error retrieving your coins.");
			ValuableItemsManager.Instance.SaveCoins(thisGameCoins);
		}
		
		//record
		bool recordFlag = false;
		// A new distance record is saved and submitted to the leaderboard; the flag drives the
		// record stamp below.
		if((int)thisGameDistance > PlayerPrefs.GetInt("MaxDistance"))
		{
			PlayerPrefs.SetInt("MaxDistance", (int)thisGameDistance);
			recordFlag = true;
            PlayGameServices.submitScore("LEADERBOARD_DISTANCE_ID", (long)thisGameDistance);
		}
		
		//maxCoins
		if(thisGameCoins > PlayerPrefs.GetInt("MaxCoins"))
		{
			PlayerPrefs.SetInt("MaxCoins", thisGameCoins);
			//Achievement 250 coins in one run
			if(!achieve250c && thisGameCoins >= 250)
			{
				achieve250c = true;
				PlayGameServices.unlockAchievement("ACHIEVEMENT_250_COINS_ID", true);
			}
		}
		
		//TotalDistance
		int tmpTotalDist = PlayerPrefs.GetInt("TotalDistance");
		tmpTotalDist += (int)thisGameDistance;
		PlayerPrefs.SetInt("TotalDistance", tmpTotalDist);

		//Achievement 42.195 meters in all plays
		if(!achieve42195m && tmpTotalDist >= 42195)
		{
			achieve42195m = true;
			PlayGameServices.unlockAchievement("ACHIEVEMENT_MARATHON_ID", true);
		}
		
		//TotalCoinsInGame
		int tmpTotalCoins = PlayerPrefs.GetInt("TotalCoinsInGame");
		tmpTotalCoins += thisGameCoins;
		PlayerPrefs.SetInt("TotalCoinsInGame", tmpTotalCoins);
		
		//Achievement 5000 coins in all plays
		if(!achieve5000c && tmpTotalCoins >= 5000)
		{
			achieve5000c = true;
			PlayGameServices.unlockAchievement("ACHIEVEMENT_5000_COINS_ID", true);
		}
		
		//TotalDestroyedObstacles
		PlayerPrefs.SetInt("TotalDestroyedObstacles", PlayerPrefs.GetInt("TotalDestroyedObstacles")+thisGameDestroyedObstacles);
		
		//TotalDeaths
		PlayerPrefs.SetInt("TotalDeaths", PlayerPrefs.GetInt("TotalDeaths")+1);
		
		//Save Quest partial data
		if(!questSaved)
		{
			// Adds this run to the cumulative quest totals in PlayerPrefs and in memory;
			// questSaved stops ResetGame from adding it again.
			questTotalDistance = PlayerPrefs.GetInt("QDistance");
			questTotalDestroys = PlayerPrefs.GetInt("QDestroy");
			questTotalCoins = PlayerPrefs.GetInt("QCoins");
			
			PlayerPrefs.SetInt("QDistance", questTotalDistance + (int)thisGameDistance);
			PlayerPrefs.SetInt("QDestroy", questTotalDestroys+thisGameDestroyedQuest);
			PlayerPrefs.SetInt("QCoins", questTotalCoins + thisGameCoins);
			
			questTotalDistance += (int)thisGameDistance;
			questTotalDestroys += thisGameDestroyedQuest;
			questTotalCoins += thisGameCoins;
			questSaved = true;
		}

		//Save changes to disk
		PlayerPrefs.Save();
		
		
		//HUD management
		gameOverHUD.SetActive(true);
		//Hud sound
		if(audioFxEnabled)
			AudioController.Play("PageFlip");
		//labels
		finalDistanceLabel.SetLabelText(((int)thisGameDistance).ToString() + " meters");
		finalCoinsIncrementLabel.SetLabelText("+ " + thisGameCoins.ToString());
		// The total label and counter start from the pre-run balance, and CoinIncrementGameOver
		// counts the run's coins on top of it.
		finalCoinsTotalLabel.SetLabelText(tmpCoins.ToString());
		
		coinIncGameOver.StartCounting(tmpCoins, thisGameCoins);
		
		//Stamp record
		if(recordFlag)
		{
			distanceRecordStamp.PlayStamp(0.5f, false);
			if(audioFxEnabled && !PathGenerator.Instance.IsTutorialActive())
				AudioController.Play("KidsCheer");
		}
		else
		{
			distanceRecordStamp.ResetAndHide();
		}

		QuestManager.Instance.UpdateQuestGUI();

		//Hacky cross check flags
		if(!quest1labelFlag)
		{
			// Quests finished during the run already have their final label; the others get the
			// accumulated count against their objective.
			QuestManager.Instance.AddQuestRunLabelTotalCount(questTotalDistance, questRunObjective, false);
		}
		if(!quest2labelFlag)
		{
			QuestManager.Instance.AddQuestDestroyLabelTotalCount(questTotalDestroys, questDestroyObjective, false);
		}
		if(!quest3labelFlag)
		{
			QuestManager.Instance.AddQuestCoinsLabelTotalCount(questTotalCoins, questCoinsObjective, false);
		}

	}
    #endregion
	
	/// <summary>
	/// Fills the pause menu from the quest texts and rewards stored in PlayerPrefs; does nothing
	/// during the tutorial.
	/// </summary>
	public void UpdatePauseQuests()
	{
		if(!PathGenerator.Instance.IsTutorialActive())
		{
			int tmpInt = PlayerPrefs.GetInt("Q1X");
			pauseQuest1xpLabel.SetLabelText(tmpInt + " xp");
			tmpInt = PlayerPrefs.GetInt("Q2X");
			pauseQuest2xpLabel.SetLabelText(tmpInt + " xp");
			tmpInt = PlayerPrefs.GetInt("Q3X");
			pauseQuest3xpLabel.SetLabelText(tmpInt + " xp");
	
			string tmpText = PlayerPrefs.GetString("Q1T", string.Empty);
			pauseQuest1Label.SetLabelText(tmpText);
			tmpText = PlayerPrefs.GetString("Q2T", string.Empty);
			pauseQuest2Label.SetLabelText(tmpText);
			tmpText = PlayerPrefs.GetString("Q3T", string.Empty);
			pauseQuest3Label.SetLabelText(tmpText);
	
			//Calculated quest totals
			if(!quest1labelFlag)
			{
				// Cumulative quests not finished this run get a live suffix, stored total plus
				// this run, such as " (1450/2000)".
				if(questRunObjective != -1 && QuestManager.Instance.IsQuestRunTotal())
				{
					tmpText = PlayerPrefs.GetString("Q1T", string.Empty);
					pauseQuest1Label.SetLabelText(tmpText);
					pauseQuest1Label.AddLabelText(" (" + (questTotalDistance + (int)thisGameDistance) + "/" + questRunObjective + ")");
				}
			}
			if(!quest2labelFlag)
			{
				if(questDestroyObjective != -1 && QuestManager.Instance.IsQuestDestroyTotal())
				{
					tmpText = PlayerPrefs.GetString("Q2T", string.Empty);
					pauseQuest2Label.SetLabelText(tmpText);
					pauseQuest2Label.AddLabelText(" (" + (questTotalDestroys + thisGameDestroyedQuest) + "/" + questDestroyObjective + ")");
				}
			}
			if(!quest3labelFlag)
			{
				QuestManager.Instance.AddQuestCoinsLabelTotalCount(questTotalCoins, questCoinsObjective, false);
				if(questCoinsObjective != -1 && QuestManager.Instance.IsQuestMiscCoinsTotal())
				{
					tmpText = PlayerPrefs.GetString("Q3T", string.Empty);
					pauseQuest3Label.SetLabelText(tmpText);
					pauseQuest3Label.AddLabelText(" (" + (questTotalCoins + thisGameCoins) + "/" + questCoinsObjective + ")");
				}
			}
			
			// Each stamp mirrors QuestManager's accomplished state.
			if(QuestManager.Instance.IsQuestRunAccomplished())
			{
				pauseQuest1Stamp.SetActive(true);
			}
			else
			{
				pauseQuest1Stamp.SetActive(false);
			}
			
			if(QuestManager.Instance.IsQuestDestroyAccomplished())
			{
				pauseQuest2Stamp.SetActive(true);
			}
			else
			{
				pauseQuest2Stamp.SetActive(false);
			}
			
			if(QuestManager.Instance.IsQuestMiscAccomplished())
			{
				pauseQuest3Stamp.SetActive(true);
			}
			else
			{
				pauseQuest3Stamp.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Picks advice for a tutorial death: a wall crash always wins, otherwise tutorialDeathType
	/// chooses, and code 10 matches no case and leaves the label unchanged. The run then ends
	/// through GameOver.
	/// </summary>
	private void GameOverTutorial()
	{

		if(wallCrash)
		{
			tutorialAdviceLabel.SetLabelText("You need to swipe in the correct direction before a corner to turn!");
		}
        else
		{
		    switch(tutorialDeathType)
		    {
		        case 0: //Obstacle A
				tutorialAdviceLabel.SetLabelText("You can dodge small obstacles moving horizontally or jumping");
		            break;
		        case 1: //Obstacle C
				tutorialAdviceLabel.SetLabelText("You have to jump before a wide obstacle to avoid it");
		            break;
		        case 2: //Obstacle D
				tutorialAdviceLabel.SetLabelText("You have to roll underneath a corkboard to avoid it");
		            break;
		        case 3: //Obstacle B
				tutorialAdviceLabel.SetLabelText("You can attack tall obstacles to destroy them, or dodge them by moving horizontally");
		            break;
		        case 4: //Obstacle E (normal door)
				tutorialAdviceLabel.SetLabelText("You have to attack doors to destroy them");
		            break;
		        case 5: //Obstacle E (colored door)
				tutorialAdviceLabel.SetLabelText("You need to attack doors with the correct costume to destroy them (yellow doors = cowboy, red doors = ninja, blue doors = any)");
		            break;
		    }
		}
        //Crash end, enable countinue prompt
        GameOver();
	}
	
	/// <summary>
	/// Puts the camera on the first cutscene mark, shows the bully and the balloon animation, and
	/// switches to Cutscene so Update drives the timeline.
	/// </summary>
	private void StartFirstCutscene()
	{
		gameState = GameStates.Cutscene;
        cutsceneTimer = 0f;
        camTransform.position = cutsceneCamera1T.position;
        camTransform.rotation = cutsceneCamera1T.rotation;
		PathGenerator.Instance.StartCutscene();
		
        bullyPrefab.SetActive(true);
		balloonSandwich.ForceAnimation();
		if(audioFxEnabled)
			AudioController.Play("BullyGrowl");
	}
	
	/// <summary>
	/// Called once the cutscene passes 5 s: starts the music unless phase 2 already did, enables
	/// input, ends the path cutscene, snaps the camera to its play position and, outside the
	/// tutorial, shows the attack and costume buttons.
	/// </summary>
	private void StartGame()
	{
		if(!flagMusicStarted)
		{
			flagMusicStarted = true;
			if(audioMusicEnabled)
				AudioController.Play("cyberwharf");
		}
		inputState = InputStates.InputGame;
		
		PathGenerator.Instance.EndCutscene();
		
        gameState = GameStates.NormalPlay;
		cutsceneTimer = 0f;
        camTransform.position = mainCameraT.position;
        camTransform.rotation = mainCameraT.rotation;
		bullyPrefab.SetActive(false);
		if(!PathGenerator.Instance.IsTutorialActive())
		{
			spriteButtonAttack.SetActive(true);
			spriteButtonCostume.SetActive(true);
		}
	}
	
    /// <summary>
    /// Phase 1 has no case, so the camera holds still. The shared velocity fields carry motion from
    /// one phase into the next.
    /// </summary>
    private void ProcessCutscenePhase(int phase)
    {
        switch(phase)
        {
            case 2:
				if(!flagMusicStarted)
				{
					flagMusicStarted = true;
					if(audioMusicEnabled)
						AudioController.Play("cyberwharf");
				}
                camTransform.position = new Vector3(Mathf.SmoothDamp(camTransform.position.x, cutsceneCamera2T.position.x, ref velX, 1.5f),
                                                    Mathf.SmoothDamp(camTransform.position.y, cutsceneCamera2T.position.y, ref velY, 1.5f),
                                                    Mathf.SmoothDamp(camTransform.position.z, cutsceneCamera2T.position.z, ref velZ, 1.5f));
                break;
            case 3:
                Vector3 tmpPos;
                // Phase 3 heads for the third mark during its first second, until 3.5 s, and for
                // the main camera after that, while the rotation is damped toward the main
                // camera's angles.
                if(cutsceneTimer < cutscenePhase2Time + 1f)
                    tmpPos = cutsceneCamera3T.position;
                else
                    tmpPos = mainCameraT.position;
                
                //Acuracy
                tmpPos.x = Mathf.SmoothDamp(camTransform.position.x, tmpPos.x, ref velX, 0.4f);
                tmpPos.y = Mathf.SmoothDamp(camTransform.position.y, tmpPos.y, ref velY, 0.4f);
                tmpPos.z = Mathf.SmoothDamp(camTransform.position.z, tmpPos.z, ref velZ, 0.4f);
                
                camTransform.position = tmpPos;
                
                Vector3 tmpRot = camTransform.rotation.eulerAngles;
                Vector3 tmpRot2 = mainCameraT.rotation.eulerAngles;
                
                tmpRot.x = Mathf.SmoothDamp(tmpRot.x, tmpRot2.x, ref velX2, 0.7f);
                tmpRot.y = Mathf.SmoothDamp(tmpRot.y, tmpRot2.y + 360f, ref velY2, 0.7f);
                tmpRot.z = Mathf.SmoothDamp(tmpRot.z, tmpRot2.z, ref velZ2, 0.7f);
                
                camTransform.rotation = Quaternion.Euler(tmpRot);
                break;
            case 4:
            
                // Phase 4 damps faster toward the main camera and enables input from 4.7 s, before
                // StartGame runs at 5 s.
                camTransform.position = new Vector3(Mathf.SmoothDamp(camTransform.position.x, mainCameraT.position.x, ref velX, 0.2f),
                                                    Mathf.SmoothDamp(camTransform.position.y, mainCameraT.position.y, ref velY, 0.2f),
                                                    Mathf.SmoothDamp(camTransform.position.z, mainCameraT.position.z, ref velZ, 0.2f));
                
                tmpRot = camTransform.rotation.eulerAngles;
                tmpRot2 = mainCameraT.rotation.eulerAngles;
                
                tmpRot.x = Mathf.SmoothDamp(tmpRot.x, tmpRot2.x, ref velX2, 0.18f);
                tmpRot.y = Mathf.SmoothDamp(tmpRot.y, tmpRot2.y + 360f, ref velY2, 0.18f);
                tmpRot.z = Mathf.SmoothDamp(tmpRot.z, tmpRot2.z, ref velZ2, 0.18f);
                
                camTransform.rotation = Quaternion.Euler(tmpRot);
				//Gameplay inputs
				inputState = InputStates.InputGame;
                break;
        }
    }
    
    /// <summary>
    /// Arms one tutorial step: 0 attack, 1 costume, 2 turn, 3 jump, 4 roll, 6 lane, 99 any input or
    /// timeout. A jump or roll already under way answers at once; a turn already committed is
    /// answered by Update's turn block. Otherwise time slows to 0.05 now, or once the player is no
    /// longer busy; an id with no branch here still slows time.
    /// </summary>
    public void TutorialCallbackPending(int callbackEventId, float anyTimer = 5f, bool anyAllowsAction = true, bool anyCancelsTimer = true)
    {
		//If player is already doing a tutorial action, process inmediatly
		bool instantCallback = false;
        if(callbackEventId == 0)
        {
            tutorialCallbackAttack = true;
        }
        else if(callbackEventId == 1)
        {
            tutorialCallbackCostume = true;
        }
        else if(callbackEventId == 2)
        {
			if(correctRightTurn || incorrectLeftTurn || correctLeftTurn || incorrectRightTurn)
			{
				instantCallback = true;
			}
            tutorialCallbackTurn = true;
        }
        else if(callbackEventId == 3)
        {
			if(isJumping)
			{
				instantCallback = true;
				PathGenerator.Instance.TutorialCallback();
			}
			else
			{
            	tutorialCallbackJump = true;
			}
        }
        else if(callbackEventId == 4)
        {
			if(isRolling)
			{
				instantCallback = true;
				PathGenerator.Instance.TutorialCallback();
			}
			else
			{
            	tutorialCallbackRoll = true;
			}
        }
        else if(callbackEventId == 6)
        {
            tutorialCallbackLane = true;
        }
		else if(callbackEventId == 99)
		{
			tutorialCallbackAny = true;
			cutsceneTimer = 0f;
			tutorialCallbackAnyAllowsAction = anyAllowsAction;
			tutorialCallbackAnyCancelsTimer = anyCancelsTimer;
			tutorialCallbackAnyTimer = anyTimer;
		}
        
		if(!instantCallback)
		{
			//set time scale
			if(!isBusy)
			{
				currentTimeScale = 0.05f;
				Time.timeScale = currentTimeScale;
			}
			else
			{
				timeScalePending = true;
			}
		}
    }
	
	/// <summary>
	/// Called when an attack step is satisfied and from outside; also clears any pending slowdown.
	/// </summary>
	public void CancelTimeScale()
	{
		timeScalePending = false;
		currentTimeScale = 1f;
		Time.timeScale = currentTimeScale;
	}
	
	//Deactivate costume change during some tutorial parts
	public void LockCostume()
	{
		// Blocks ChangeCostume until UnlockCostume or ResetGame, unless a costume step is pending.
		costumeLocked = true;
	}
	
	public void UnlockCostume()
	{
		costumeLocked = false;
	}
	
	//Pause the game
	public void PauseToggle()
	{
        // Refreshes the quest panel before pausing; pausing sets a near-zero time scale, and
        // unpausing restores currentTimeScale, so a tutorial slowdown is kept.
        if(gamePaused)
        {
            //UNPAUSE
            gamePaused = false;
            Time.timeScale = currentTimeScale;
			HudManager.Instance.HidePauseMenu();
			//Set music volume to default
			if(audioMusicEnabled)
				AudioController.SetCategoryVolume("Music", defaultMusicVolume);
        }
        else
        {
            //PAUSE
			UpdatePauseQuests();
            gamePaused = true;
            Time.timeScale = 0.00001f;
			HudManager.Instance.ShowPauseMenu();
			//Lower music volume
			if(audioMusicEnabled)
				AudioController.SetCategoryVolume("Music", pausedMusicVolume);
        }
	}
	
	//External access to pause only
	public void PauseGame()
	{
        // The pause half of PauseToggle; does nothing when already paused.
        if(!gamePaused)
        {
            UpdatePauseQuests();
            gamePaused = true;
            Time.timeScale = 0.00001f;
            HudManager.Instance.ShowPauseMenu();
			//Lower music volume
			if(audioMusicEnabled)
				AudioController.SetCategoryVolume("Music", pausedMusicVolume);
        }
	}
	
	//External access to only unpause
	public void UnpauseGame()
	{
		// The unpause half of PauseToggle; does nothing when not paused.
		if(gamePaused)
		{
			//UNPAUSE
            gamePaused = false;
            Time.timeScale = currentTimeScale;
			HudManager.Instance.HidePauseMenu();
			//Set music volume to default
			if(audioMusicEnabled)
				AudioController.SetCategoryVolume("Music", defaultMusicVolume);
		}
	}
	
	//Get if pause enabled
	public bool IsGamePaused()
	{
		return gamePaused;
	}
	
	/// <summary>
	/// Freezes the resurrect countdown in Update; the slider keeps showing the frozen value.
	/// </summary>
	public void StopResurrectBar()
	{
		stopResurrectBar = true;
	}
	
	public void ResumeResurrectBar()
	{
		stopResurrectBar = false;
	}
	
	/// <summary>
	/// Ends the run at once from the resurrect screen.
	/// </summary>
	public void SkipResurrect()
	{
		resurrectHUD.SetActive(false);
		GameOver();
	}
    
    /// <summary>
    /// Calculates playerdata.shield synchronized with hudshield
    /// </summary>
	private void CalculateShieldItemsNum()
	{
		// Counts owned shield tiers, not how many of each tier are owned.
		nShields = 0;
		if(hasShield1)
		{
			nShields ++;
		}
		if(hasShield2)
		{
			nShields ++;
		}
		if(hasShield3)
		{
			nShields ++;
		}
	}
    
	/// <summary>
	/// Counts owned L item kinds, at most 2.
	/// </summary>
	private void CalculateLItemsLNum()
	{
		nItemsL = 0;
		if(hasGhost)
		{
			nItemsL ++;
		}
		if(hasSpeedRed)
		{
			nItemsL ++;
		}
	}
    
    //Executed from prefabs
	private void ReadItemsPlayerPrefs()
	{	
		// Clears each flag, then sets it only when its stored count reads successfully and is
		// above zero.
		hasShield1 = false;
		hasShield2 = false;
		hasShield3 = false;
		hasGhost = false;
		hasSpeedRed = false;

		//shield1
		if(ValuableItemsManager.Instance.ReadShields1(ref tmpShield1Count))
		{
			if(tmpShield1Count>0){
				hasShield1 = true;
			}
		}
		else
		{
			hasShield1=false;
		}
		//shield2
		if(ValuableItemsManager.Instance.ReadShields2(ref tmpShield2Count))
		{
			if(tmpShield2Count>0){
				hasShield2 = true;
			}
		}
		else
		{
			hasShield2=false;
		}
		//shield3
		if(ValuableItemsManager.Instance.ReadShields3(ref tmpShield3Count))
		{
			if(tmpShield3Count>0){
				hasShield3 = true;
			}
		}
		else
		{
			hasShield3=false;
		}
		//ghost
		if(ValuableItemsManager.Instance.ReadPotions(ref tmpGhostCount))
		{
			if(tmpGhostCount>0){
				hasGhost = true;
			}
		}
		else
		{
			hasGhost=false;
		}
		//speedRed
		if(ValuableItemsManager.Instance.ReadSpeedReds(ref tmpSpeedRedCount))
		{
			if(tmpSpeedRedCount>0){
				hasSpeedRed = true;
			}
		}
		else
		{
			hasSpeedRed=false;
		}
	}
	
	/// <summary>
	/// Hides every item slot, then fills them left to right in tier order. Example: owning silver
	/// and gold but no bronze puts silver in slot 1 with function 2 and gold in slot 2 with
	/// function 3. With three tiers slot 3 is always gold, as PressItemShield3 expects; with both L
	/// items the speed reduction takes L1 and the ghost L2, as PressItemL2 expects.
	/// </summary>
	private void AllocateItemsHud()
	{
		hudShield1.SetActive(false);
		hudShield2.SetActive(false);
		hudShield3.SetActive(false);
		hudItemL1.SetActive(false);
		hudItemL2.SetActive(false);
		
		ReadItemsPlayerPrefs();
		CalculateShieldItemsNum();
		//Shields
		if(nShields > 0)
		{
			if(nShields == 1)
			{
				if(hasShield1)
				{
					hudShield1.SetActive(true);
					shield1Func = 1;
					hudShield1Spr.spriteName = "shieldbronze";
				}
				else if(hasShield2)
				{
					hudShield1.SetActive(true);
					shield1Func = 2;
					hudShield1Spr.spriteName = "shieldsilver";
				}
				else if(hasShield3)
				{
					hudShield1.SetActive(true);
					shield1Func = 3;
					hudShield1Spr.spriteName = "shieldgold";
				}
			}
			else if(nShields == 2)
			{
				if(hasShield1)
				{
					hudShield1.SetActive(true);
					shield1Func = 1;
					hudShield1Spr.spriteName = "shieldbronze";
					if(hasShield2)
					{
						hudShield2.SetActive(true);
						shield2Func = 2;
						hudShield2Spr.spriteName = "shieldsilver";			
					}
					else if(hasShield3)
					{
						hudShield2.SetActive(true);
						shield2Func = 3;
						hudShield2Spr.spriteName = "shieldgold";
					}
				}
				else
				{
					if(hasShield2)
					{
						hudShield1.SetActive(true);
						shield1Func = 2;
						hudShield1Spr.spriteName = "shieldsilver";
					}
					if(hasShield3)
					{
						hudShield2.SetActive(true);
						shield2Func = 3;
						hudShield2Spr.spriteName = "shieldgold";
					}
				}
			}
			else if(nShields == 3)
			{
				if(hasShield1)
				{
					hudShield1.SetActive(true);
					shield1Func = 1;
					hudShield1Spr.spriteName = "shieldbronze";
				}
				if(hasShield2)
				{
					hudShield2.SetActive(true);
					shield2Func = 2;
					hudShield2Spr.spriteName = "shieldsilver";
				}
				if(hasShield3)
				{
					hudShield3.SetActive(true);
					hudShield3Spr.spriteName = "shieldgold";
				}
			}
		}
		
		
		//Items L
		CalculateLItemsLNum();
		if(nItemsL > 0)
		{
			if(nItemsL == 1)
			{
				if(hasGhost)
				{
					hudItemL1.SetActive(true);
					itemL1Func = 1;
					hudItemL1Spr.spriteName = "ghostpotion";
				}
				else if(hasSpeedRed)
				{
					hudItemL1.SetActive(true);
					itemL1Func = 2;
					hudItemL1Spr.spriteName = "watchblue";
				}
			}
			else if(nItemsL == 2)
			{
				if(hasSpeedRed)
				{
					hudItemL1.SetActive(true);
					itemL1Func = 2;
					hudItemL1Spr.spriteName = "watchblue";
				}
				if(hasGhost)
				{
					hudItemL2.SetActive(true);
					hudItemL2Spr.spriteName = "ghostpotion";
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the tier in slot 1: bronze gives 1 charge, silver 3 and gold 4 with free doors. One
	/// item is taken from the stored count and saved. The slot stays visible but disabled if more
	/// remain, otherwise it hides; the other shield slots stay disabled until LateUpdate sees the
	/// charges run out.
	/// </summary>
	public void PressItemShield1()
	{
		//here also must decrease the inventory count and call playerprefs
		bool hasToEnable = false;
		switch(shield1Func)
		{
		case 1:
			ItemShield(1);
			hasShield1 = false;
			tmpShield1Count--;
			ValuableItemsManager.Instance.SaveShields1(tmpShield1Count);
			if(tmpShield1Count > 0)
			{
				hasToEnable = true;
			}
			break;
		case 2:
			ItemShield(3);
			hasShield2 = false;
			tmpShield2Count--;
			ValuableItemsManager.Instance.SaveShields2(tmpShield2Count);
			if(tmpShield2Count > 0)
			{
				hasToEnable = true;
			}
			break;
		case 3:
			ItemShield(4);
			hasShield3 = false;
			tmpShield3Count--;
			ValuableItemsManager.Instance.SaveShields3(tmpShield3Count);
			if(tmpShield3Count > 0)
			{
				hasToEnable = true;
			}
			break;
		}
		
		reactivateShieldHudPending = true;
		if(hudShield2.activeInHierarchy)
		{
			bfHudShield2.DisableUIButton();
		}
		if(hudShield3.activeInHierarchy)
		{
			bfHudShield3.DisableUIButton();
		}
		if(hasToEnable)
		{
			bfHudShield1.DisableUIButton();		
		}
		else
		{
			hudShield1.SetActive(false);
		}
		if(audioFxEnabled)
			AudioController.Play("ShieldPickup");		
	}
	
	/// <summary>
	/// Same as slot 1 for slot 2, which only ever holds silver or gold.
	/// </summary>
	public void PressItemShield2()
	{
		//here also must decrease the inventory count and call playerprefs
		bool hasToEnable = false;
		switch(shield2Func)
		{
		case 2:
			ItemShield(3);
			hasShield2 = false;
			tmpShield2Count--;
			ValuableItemsManager.Instance.SaveShields2(tmpShield2Count);
			if(tmpShield2Count > 0)
			{
				hasToEnable = true;
			}
			break;
		case 3:
			ItemShield(4);
			hasShield3 = false;
			tmpShield3Count--;
			ValuableItemsManager.Instance.SaveShields3(tmpShield3Count);
			if(tmpShield3Count > 0)
			{
				hasToEnable = true;
			}
			break;
		}
		
		reactivateShieldHudPending = true;
		if(hudShield1.activeInHierarchy)
		{
			bfHudShield1.DisableUIButton();
		}
		if(hudShield3.activeInHierarchy)
		{
			bfHudShield3.DisableUIButton();
		}
		if(hasToEnable)
		{
			bfHudShield2.DisableUIButton();
		}
		else
		{
			hudShield2.SetActive(false);
		}
		if(audioFxEnabled)
			AudioController.Play("ShieldPickup");		
	}
	
	/// <summary>
	/// Slot 3 always holds gold, so this grants 4 charges without checking a function code.
	/// </summary>
	public void PressItemShield3()
	{
		//here also must decrease the inventory count and call playerprefs
		ItemShield(4);
		hasShield3 = false;
		tmpShield3Count--;
		ValuableItemsManager.Instance.SaveShields3(tmpShield3Count);
		if(tmpShield3Count > 0)
		{
			bfHudShield3.DisableUIButton();
		}
		else
		{
			hudShield3.SetActive(false);
		}
		reactivateShieldHudPending = true;
		if(hudShield1.activeInHierarchy)
		{
			bfHudShield1.DisableUIButton();
		}
		if(hudShield2.activeInHierarchy)
		{
			
			bfHudShield2.DisableUIButton();
		}
		if(audioFxEnabled)
			AudioController.Play("ShieldPickup");		
	}
	
	/// <summary>
	/// A ghost use marks the button for re-enabling once invincibility ends; a speed reduction with
	/// more left leaves the button disabled until ResetGame enables it again.
	/// </summary>
	public void PressItemL1()
	{
		//here also must decrease the inventory count and call playerprefs
		bool hasToEnable = false;
		switch(itemL1Func)
		{
		case 1:
			ItemInvincibility();
			hasGhost = false;
			tmpGhostCount--;
			ValuableItemsManager.Instance.SavePotions(tmpGhostCount);
			if(tmpGhostCount > 0)
			{
				hasToEnable = true;
				reactivateGhostHudPending = true;
			}
			break;
		case 2:
			ItemSpeedReduction();
			hasSpeedRed = false;
			tmpSpeedRedCount--;
			ValuableItemsManager.Instance.SaveSpeedReds(tmpSpeedRedCount);
			if(tmpSpeedRedCount > 0)
			{
				hasToEnable = true;
			}
			if(audioFxEnabled)
				AudioController.Play("SpeedRedPickup");		
			break;
		}
		if(hasToEnable)
		{
			bfHudItemL1.DisableUIButton();
		}
		else
		{
			hudItemL1.SetActive(false);
		}
	}
	
	/// <summary>
	/// Slot L2 always holds the ghost.
	/// </summary>
	public void PressItemL2()
	{
		//here also must decrease the inventory count and call playerprefs
		ItemInvincibility();
		hasGhost = false;
		tmpGhostCount--;
		ValuableItemsManager.Instance.SavePotions(tmpGhostCount);
		if(tmpGhostCount > 0)
		{
			reactivateGhostHudPending = true;
			bfHudItemL2.DisableUIButton();
		}
		else
		{
			hudItemL2.SetActive(false);
		}
	}
	
	/// <summary>
	/// The HUD buttons reuse the same order path as screen touches.
	/// </summary>
	public void PressAttackButton()
	{
		ProcessInput(InputOrders.SingleTouchRightScreen);
	}
	
	public void PressCostumeButton()
	{
		ProcessInput(InputOrders.SingleTouchLeftScreen);
	}
	
	//Accesors
	public Costumes GetActiveCostume()
	{
		return activeCostume;
	}
    
    public bool IsPlayerCrashed()
    {
        return crash;
    }
	
	public int GetThisGameDistance()
	{
		return (int)thisGameDistance;
	}
	
	public int GetCurrentLane()
	{
		return lane;
	}
	
	public bool IsAchieveOutside()
	{
		return achieveOutside;
	}
	
	public void SetAchieveOutside()
	{
		achieveOutside = true;
	}
    
    /// <summary>
    /// Ends wall immunity as soon as the path reports a new tile.
    /// </summary>
    public void NotifyTileChange()
    {
        wallImmunity = false;
        timerWallImmunity = 0f;
    }
	
	public bool IsAudioFxEnabled(){
		return audioFxEnabled;
	}
	
	//Input processing-------------------------------------------------
	public void ProcessInput(InputOrders order)
	{
		// Orders are ignored unless input is enabled and the player has not crashed.
		if(inputState == InputStates.InputGame)
		{
            if(!crash)
            {
				//Tutorial timer
				if(tutorialCallbackAny)
				{
					// A pending any-input step is answered by this input, or with CancelsTimer
					// false only lifts the slowdown; with AllowsAction false this first order is
					// consumed and the flag resets.
					if(tutorialCallbackAnyCancelsTimer)
					{
						tutorialCallbackAny = false;
						PathGenerator.Instance.TutorialCallback();
					}
					else
					{
						//Resume time scale
						currentTimeScale = 1f;
						Time.timeScale = currentTimeScale;
					}

					//Dont allow this order to be executed
					if(!tutorialCallbackAnyAllowsAction)
					{
						tutorialCallbackAnyAllowsAction = true;
						return;
					}
				}

				//Turned the order upside down
				//The cam points to -Z, we are the world, so the player is moving in the +Z, this is why everything is reversed
				//Normal actions--------------
				if(!insideTurnRightArea && !insideTurnLeftArea && !insideChoiceArea)
				{
					// In the tutorial, while a step is pending, only that step's own order passes.
					if(PathGenerator.Instance.IsTutorialActive())
					{
						if(tutorialCallbackAttack && order != InputOrders.SingleTouchRightScreen)
						{
							return;
						}
						if(tutorialCallbackCostume && order != InputOrders.SingleTouchLeftScreen)
						{
							return;
						}
						if(tutorialCallbackJump && order != InputOrders.SwipeUp)
						{
							return;
						}
						if(tutorialCallbackRoll && order != InputOrders.SwipeDown)
						{
							return;
						}
						if(tutorialCallbackLane && (order != InputOrders.SwipeRight && order != InputOrders.SwipeLeft))
						{
							return;
						}
					}

					//Lane change (SwipeLeft or SwipeRight)
					if(order == InputOrders.SwipeRight || order == InputOrders.SwipeLeft)
					{	
						// Lane swipes ignore isBusy, so lanes can change during jumps, rolls and
						// attacks; during another lane change the swipe is queued instead.
						if(!isChangingLane)
						{
							if(order == InputOrders.SwipeRight)
							{
								ChangeLaneStart(true);
							}
							else
							{
								ChangeLaneStart(false);							
							}
						}
						//Can't queue this order if is changing lane
						else
						{
							laneQueued = true;
							//right
							if(order == InputOrders.SwipeRight)
								laneDirQueued = true;
							//left
							else
								laneDirQueued = false;
						}
					}
					//When player is busy
					else if(isBusy)
					{
						//If it is running or rolling, inmediatly jump
						if(order == InputOrders.SwipeUp)
						{
							// While busy, a jump cancels a roll or attack at once and a jump
							// during a jump is queued; a roll cancels an attack, or waits in the
							// ghost queue as a ghost; anything else goes into the single action
							// queue, newest replacing older.
							if(isRolling)
							{
								RollPseudoEnd();
								RollEnd();
								JumpStart();
							}
                            else if(isAttacking)
							{
								AttackPseudoEnd();
								if(katanaMeshPending)
								{
									AttackKatanaParentEnd();
								}
								AttackEnd();
								JumpStart();
							}
							else
							{
								//warning, if fruth actions are allowed make this block else if
								//Queue this order
								orderQueued = order;
								actionQueued = true;
								actionQueuedStartTime = Time.time;
							}
						}
						
						//If it is attacking inmediatly roll (if not ghost)
						else if(order == InputOrders.SwipeDown && isAttacking)
						{
							AttackPseudoEnd();
							if(katanaMeshPending)
							{
									AttackKatanaParentEnd();
							}
							AttackEnd();
							if(!isGhost)
							{
								RollStart();
							}
							else
							{
								//Queue this order
								ghostOrderQueued = order;
								ghostActionQueued = true;
								ghostActionQueuedStartTime = Time.time;
							}
						}
						else//Queue this order
						{
							orderQueued = order;
							actionQueued = true;
							actionQueuedStartTime = Time.time;
						}
					}
					//Normal actions: SwipeUp (Jump), SwipeDown (Roll), Single Touch right screen (Attack)
					else
					{
						// When free, jump and costume change run at once; attack and roll as a
						// ghost wait for invincibility to end.
						if(order == InputOrders.SwipeUp)//SwipeUp
						{
							JumpStart();
						}
					    else if(order == InputOrders.SingleTouchRightScreen)//Single Touch right screen
						{	
						    if(!isGhost)
					        {
					            AttackStart();
					        }
					        else
					        {
								ghostOrderQueued = order;
								ghostActionQueued = true;
								ghostActionQueuedStartTime = Time.time;
					        }
						}
						else if(order == InputOrders.SwipeDown)//SwipeDown
						{
							if(!isGhost)
						    {
				                RollStart();
				            }
				            else
				            {
								ghostOrderQueued = order;
								ghostActionQueued = true;
								ghostActionQueuedStartTime = Time.time;
				            }
						}
						else if(order == InputOrders.SingleTouchLeftScreen)
						{
							ChangeCostume();
						}
					}
				}
				//Turn(Right or left area, choice)-----------
				else if(!correctRightTurn && !incorrectLeftTurn && !correctLeftTurn && !incorrectRightTurn)
				{
					if(insideTurnRightArea)
					{
						// In a right-turn area a right swipe commits the correct turn and a left
						// swipe the incorrect one, which DoTurn sends toward
						// -turnTransform.forward.
						if(order == InputOrders.SwipeRight)
						{
							//queue turn
							myAnimation.CrossFade("SlideRight", 0.1f);
							
							correctRightTurn = true;
							isBusy = true;
							
							if(audioFxEnabled)
								AudioController.Play("SkidStart");
						}
						else if(order == InputOrders.SwipeLeft)
						{
							myAnimation.CrossFade("SlideLeft", 0.1f);
							
							incorrectLeftTurn = true;
							isBusy = true;
							if(audioFxEnabled)
								AudioController.Play("SkidStart");							
						}
					}
					else if(insideTurnLeftArea)
					{
						if(order == InputOrders.SwipeLeft)
						{
							//queue turn
							myAnimation.CrossFade("SlideLeft", 0.1f);
							correctLeftTurn = true;
							isBusy = true;
							
							if(audioFxEnabled)
								AudioController.Play("SkidStart");
						}
						else if(order == InputOrders.SwipeRight)
						{
							myAnimation.CrossFade("SlideRight", 0.1f);
							incorrectRightTurn = true;
							isBusy = true;

							if(audioFxEnabled)
								AudioController.Play("SkidStart");
						}
					}
					else if(insideChoiceArea)
					{
						// A fork accepts both directions as correct, with choiceTurn marking the
						// fork for DoTurn and PathGenerator.
						if(order == InputOrders.SwipeRight)
						{
							myAnimation.CrossFade("SlideRight", 0.1f);
							correctRightTurn = true;
							choiceTurn = true;
							isBusy = true;

							if(audioFxEnabled)
								AudioController.Play("SkidStart");
						}
						else if(order == InputOrders.SwipeLeft)
						{
							myAnimation.CrossFade("SlideLeft", 0.1f);
							correctLeftTurn = true;
							choiceTurn = true;
							isBusy = true;
						}
					}
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Starts a fresh run on the same scene objects: position, costume, speed, collider, movement
	/// and turn flags, crash and resurrect state, items, shaders, HUD, tutorial flags and pause are
	/// reset, the path is rebuilt, partial quest progress is saved if GameOver has not done so, run
	/// counters are zeroed, and the intro cutscene starts again with input off.
	/// </summary>
	public void ResetGame()
	{
		//Shortcut bug control
		timerWallImmunity = 0f;	
		wallImmunity = false;
		
		//Position
		myTransform.position = Vector3.zero;
		myTransform.rotation = Quaternion.identity;
		activeCostume = Costumes.Ninja;
		speedTimer = Time.time;
		
		//reset other animations
		myAnimation = animNinja;
        animCowboy["Run"].speed = 1.25f;
        animNinja["Run"].speed = 1f;
		cowboyPrefab.SetActive(false);
		ninjaPrefab.SetActive(true);		
		playerSpeed = initialPlayerSpeed;
        myCollider.height = colliderOriginalHeight;
		myCollider.center = colliderOriginalCenter;
		lane = 0;
		VerticalVelocity = 0;

		//State
		isBusy = false;
		isJumping = false;
		isReallyJumping = false;
		isChangingLane = false;
		laneQueued = false;
		isRolling = false;
		isAttacking = false;

		//Turns
		insideTurnRightArea = false;
		insideTurnLeftArea = false;
		insideChoiceArea = false;
		correctRightTurn = false;
		correctLeftTurn = false;
		choiceTurn = false;
		incorrectRightTurn = false;
		incorrectLeftTurn = false;
        
        //Lane Adjust
        changeLaneAxisX = false;
        changeLaneAdjust = false;
		
		//Special Actions
		attackAnimEnd = true;
        rollAnimEnd = false;
		
		//Crash end
        crash = false;
        animRunPending = false;
	    animJumpEndPending = false;
        
        //Resurrect
        resurrectRecoverSpeed = -1f;
		maxSpeedGame = 0f;
		invincibilityTimer = 0f;
		// With the timer at zero these put the costume model back if a ghost was active and
		// restore the normal shader.
		InvincibilityPseudoEnd();
		InvincibilityEnd();
		//Shortcuts
		wallCrash = false;
		resurrectPrice = PricesTradeAndBuy.resurrectFoilsPrice;
		
		//NEW CODE anim
		myAnimation.Play("Run");
		
		//Items
		shieldCount = 0;
		shieldAura.SetActive(false);
		lockLaneAura.SetActive(false);
		lockedLaneL.SetActive(false);
		lockedLaneR.SetActive(false);
		infiniteShield = false;
		changeLaneLocked = false;
		changeLaneLockTimer = 0f;
		sprintActivated = false;
		isGhost = false;
		ninjaMaterial1.shader = normalShader;
		ninjaMaterial2.shader = normalShader;
		cowboyMaterial1.shader = normalShader;
		cowboyMaterial2.shader = normalShader;
		
		//Pending flags
		timerDeath = 0f;
		crashAnimEnd = false;
        gameOver = false;
		costumeLocked = false;
		thisGameDestroyedObstacles = 0;
        pendingShaderChange = false;
        // Unpauses through PauseToggle so time scale and music volume return to normal.
        if(gamePaused)
			PauseToggle();
        PathGenerator.Instance.ResetPath();
		
		pauseButton.SetActive(true);

		//Item hud refresh
		AllocateItemsHud();
		if(reactivateShieldHudPending)
		{
			reactivateShieldHudPending = false;
			if(hudShield1.activeInHierarchy)
			{
				bfHudShield1.EnableUIButton();
			}
			if(hudShield2.activeInHierarchy)
			{
				bfHudShield2.EnableUIButton();
			}
			if(hudShield3.activeInHierarchy)
			{
				bfHudShield3.EnableUIButton();
			}
		}
		reactivateGhostHudPending = false;
		// L1's button is enabled whether or not the slot is shown; L2 only when shown.
		bfHudItemL1.EnableUIButton();
		if(hudItemL2.activeInHierarchy)
		{
			bfHudItemL2.EnableUIButton();
		}
		
		stopResurrectBar = false;
		resurrectHUD.SetActive(false);
		gameOverHUD.SetActive(false);
		coinsLabel.SetLabelText("0");
    	spriteButtonAttack.SetActive(false);
        spriteButtonCostume.SetActive(false);
		
		
		//Tutorial callback flags
        tutorialCallbackAttack = false;
        tutorialCallbackCostume = false;
        tutorialCallbackTurn = false;
        tutorialCallbackJump = false;
        tutorialCallbackRoll = false;
        tutorialCallbackLane = false;
		tutorialCallbackAny = false;
		tutorialCallbackAnyAllowsAction = true;
		tutorialCallbackAnyCancelsTimer = true;
        currentTimeScale = 1f;
		if(timeScalePending)
		{
			Time.timeScale = 1f;
			timeScalePending = false;
		}
		
		//Save quest partial data
		if(!questSaved)
		{
			// Same partial save as GameOver, skipped when GameOver already added this run.
			questTotalDistance = PlayerPrefs.GetInt("QDistance");
			questTotalDestroys = PlayerPrefs.GetInt("QDestroy");
			questTotalCoins = PlayerPrefs.GetInt("QCoins");
			
			PlayerPrefs.SetInt("QDistance", questTotalDistance + (int)thisGameDistance);
			PlayerPrefs.SetInt("QDestroy", questTotalDestroys+thisGameDestroyedQuest);
			PlayerPrefs.SetInt("QCoins", questTotalCoins + thisGameCoins);
			
			questTotalDistance += (int)thisGameDistance;
			questTotalDestroys += thisGameDestroyedQuest;
			questTotalCoins += thisGameCoins;
		}

		PlayerPrefs.Save();

		// Counters are cleared only after the save above has used them.
		thisGameDistance = 0f;
		thisGameDestroyedQuest = 0;
		thisGameCoins = 0;
		timerQuestKeepLane = 0f;
		timerQuestBeCostume = 0f;
		questSaved = false;
		questStartCountingTime = false;
		
		// Loads the quests and stored totals the new run will check against.
		UpdateQuests();
		quest1labelFlag = false;
		quest2labelFlag = false;
		quest3labelFlag = false;	
		
		//Input off until the cutscene ends
		inputState = InputStates.InputDisabled;

		//Detach camera
		CameraControl.Instance.StopFollowAndForceParent();
		
		//reset smooth damps
		velX = 0f;
		velY = 0f;
		velZ = 0f;
		velX2 = 0f;
		velY2 = 0f;
		velZ2 = 0f;
		//Start playing
		StartFirstCutscene();
	}
}
