/*
 * Drives the game scene through TestHost command scripts (waits, swipes, key presses and sent
 * messages), then checks the player, HUD objects, captured audio lines and saved PlayerPrefs. Most
 * tests begin with StartRunning, which starts the scene with the tutorial marked done and waits
 * out the cutscene. Place and its Obstacle and Item wrappers drop PathGenerator prefabs in front
 * of the player. The corner helpers poll the player's position until it is inside the turn area
 * and only then swipe. The helpers read the PlayerControl.Instance singleton through Player, so
 * each step sees the player as the previous command left it.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// A run in the game scene as the example plays it: the start, swipes, attacks and costumes,
/// corners and choices, pickups, crash and resurrect, game over, pause, the HUD items and restart.
/// The first stretch is straight up to a corner tile at z = 80 (turn area from z = 70); input
/// starts about 5.8 s in, at the end of the cutscene.
/// </summary>
public class GameTests
{
	/// <summary>
	/// A tab-separated key, type and value preset into PlayerPrefs when the scene starts, the same
	/// layout MenuTests finds in the saved prefs file; it marks the tutorial finished so runs skip
	/// it.
	/// </summary>
	const string NoTutorial = "TutorialFinished\tint\t1";

	/// <summary>
	/// Reads Instance on every access, so after a restart or ResetGame it returns whatever player
	/// Instance holds at that moment rather than one captured earlier.
	/// </summary>
	static PlayerControl Player
	{
		get { return PlayerControl.Instance; }
	}

	/// <summary>
	/// A normal run, past its cutscene.
	/// </summary>
	static void StartRunning(int seed = 1)
	{
		TestHost.Start(seed, "GameScene", NoTutorial);
		// Waiting 5.9 s puts the next command just after input opens at about 5.8 s, so the first
		// swipe or press acts on a running player.
		TestHost.Run("wait 5.9");
	}

	/// <summary>
	/// One of the path generator's obstacle or item prefabs placed ahead of the player, as the
	/// generator places them.
	/// </summary>
	static GameObject Place(GameObject prefab, float ahead, int lane = 0)
	{
		Transform t = Player.transform;
		// Lanes are one world unit apart along the player's right vector. For a player at the
		// origin facing +z, lane 1 at 5 ahead gives (1, y, 5), which matches the lane test's x = 1
		// for lane 1.
		Vector3 position = t.position + t.forward * ahead + t.right * lane;
		// Crash-tagged prefabs sit on the ground at y = 0, and anything else is lifted to 0.35;
		// the height set here overrides the player's own y.
		position.y = prefab.CompareTag("Crash") ? 0f : 0.35f;
		// Instantiate returns Object, hence the cast. Using the player's rotation keeps the prefab
		// aligned with the run after a corner as well.
		return (GameObject)Object.Instantiate(prefab, position, t.rotation);
	}

	/// <summary>
	/// Indexes into the generator's obstacle list; the tests' assertions treat 2 as a locker, 3 as
	/// a dartboard, 4 as a log and 9 as a door.
	/// </summary>
	static GameObject Obstacle(int index, float ahead, int lane = 0)
	{
		return Place(PathGenerator.Instance.obstacles[index], ahead, lane);
	}

	/// <summary>
	/// Items have no lane argument and land at the player's current sideways position, so a pickup
	/// is met without swiping.
	/// </summary>
	static GameObject Item(int index, float ahead)
	{
		return Place(PathGenerator.Instance.itemPrefabs[index], ahead);
	}

	/// <summary>
	/// Metres run over the next second.
	/// </summary>
	static float MetresInOneSecond()
	{
		// The result is straight-line distance. It gives a speed only while no corner falls inside
		// the second, which is why callers measure before the turn or well after it.
		Vector3 before = Player.transform.position;
		TestHost.Run("wait 1");
		return (Player.transform.position - before).magnitude;
	}

	/// <summary>
	/// Waits until the player is inside the turn area of the first corner.
	/// </summary>
	static void RunIntoFirstCorner()
	{
		// Polls in 0.1 s steps until z reaches 74, four metres into the turn area that starts at
		// 70. A crash also ends the loop, so a player who never gets there does not keep it
		// spinning. At about 11 m/s each step covers about 1.1 m, so the loop stops roughly
		// between 74 and 75.
		while (Player.transform.position.z < 74f && !Player.IsPlayerCrashed())
		{
			TestHost.Run("wait 0.1");
		}
	}

	/// <summary>
	/// Which way the first corner turns: the path begins with either.
	/// </summary>
	static string FirstCorner()
	{
		// Only tests whether a right-turn tile exists, and reads its absence as a left corner.
		return Program.Find("PathTileRight(Clone)") != null ? "right" : "left";
	}

	/// <summary>
	/// Swipes the way the first corner turns, once inside its turn area.
	/// </summary>
	static void TurnFirstCorner()
	{
		// The direction is read before running in, while the first corner is the tile the search
		// finds.
		string corner = FirstCorner();
		RunIntoFirstCorner();
		// The 0.7 s wait lets the turn complete before the heading is checked.
		TestHost.Run("swipe " + corner, "wait 0.7");
		// After a quarter turn from +z the forward vector lies along the x axis, so its z part is
		// 0 to three decimals whichever way the corner went.
		Assert.Equal(0f, Player.transform.forward.z, 3);
	}

	[Fact]
	public void AfterTheCutsceneThePlayerRunsForwardAndTheDistanceCounts()
	{
		// Started without StartRunning so the cutscene itself can be observed.
		TestHost.Start("GameScene", NoTutorial);
		// The cutscene, after the start's 1.1 s of preloading: the bully is there and the run has
		// not begun.
		TestHost.Run("wait 1.2");
		Assert.True(TestHost.Active("Bully"));
		Assert.False(TestHost.Active("ButtonAttack"));
		// At 6.2 s the cutscene is over, so the bully is gone and the attack button is shown.
		TestHost.Run("wait 5");
		Assert.False(TestHost.Active("Bully"));
		Assert.True(TestHost.Active("ButtonAttack"));
		float z = Player.transform.position.z;
		// The label reads like "52m"; trimming the m leaves the number, expected between 45 and 60
		// just after the cutscene.
		int metres = int.Parse(TestHost.Label("DistanceLabel").TrimEnd('m'));
		Assert.InRange(metres, 45, 60);

		TestHost.Run("wait 1");
		// The starting run speed is about 11 m/s, so one second moves z by 10.5 to 11.5.
		Assert.InRange(Player.transform.position.z - z, 10.5f, 11.5f);
		// The label is z truncated to whole metres: z = 63.8 shows "63m". This holds only while
		// the run is still along +z.
		Assert.Equal((int)Player.transform.position.z + "m", TestHost.Label("DistanceLabel"));
	}

	[Fact]
	public void SwipesChangeLaneButNotPastTheOuterOne()
	{
		StartRunning();
		// Two lefts from the middle lane stop at -1; the second swipe does not go past the outer
		// lane.
		TestHost.Run("swipe left", "swipe left", "wait 0.3");
		Assert.Equal(-1, Player.GetCurrentLane());
		// Two rights from -1 reach +1 at x = 1, which gives one metre per lane.
		TestHost.Run("swipe right", "swipe right", "wait 0.6");
		Assert.Equal(1, Player.GetCurrentLane());
		Assert.Equal(1f, Player.transform.position.x, 2);
	}

	[Fact]
	public void SwipeUpJumpsAndLandsAndSwipeDownRollsUnderTheShrunkCapsule()
	{
		StartRunning();
		TestHost.Run("swipe up", "wait 0.1");
		// 0.1 s after the swipe the player is already above 1 m.
		Assert.True(Player.transform.position.y > 1f);
		// Capture returns the output logged during its commands; here it holds the landing sound.
		string landing = TestHost.Capture("wait 0.8");
		Assert.Equal(0f, Player.transform.position.y);
		Assert.Contains("audio: Play EndJump", landing);
		Assert.True(TestHost.Active("EndJumpFX(Clone)"));

		// The cast expects the player's legacy collider property to hold a capsule.
		CapsuleCollider capsule = (CapsuleCollider)Player.collider;
		TestHost.Run("swipe down");
		// The roll shrinks the capsule from 2 to 1.2 and sets its centre to 0.6, half the new
		// height, so the bottom stays at the ground.
		Assert.Equal(1.2f, capsule.height, 3);
		Assert.Equal(0.6f, capsule.center.y, 3);
		TestHost.Run("wait 0.8");
		// 0.8 s later the roll is over and the full height of 2 is back.
		Assert.Equal(2f, capsule.height, 3);
	}

	[Fact]
	public void AnOrderGivenWhileBusyRunsWhenFreeOnlyWithinThreeTenthsOfASecond()
	{
		StartRunning();
		// An attack pressed 0.25 s into a roll is held while the player is busy, so the katana is
		// not out yet.
		TestHost.Run("swipe down", "wait 0.25", "send Player PressAttackButton");
		Assert.False(TestHost.Active("KatanaInHand"));
		TestHost.Run("wait 0.25");
		// It runs once the roll ends, which is within 0.3 s of the press.
		Assert.True(TestHost.Active("KatanaInHand"));

		// The press lands right at the start of a fresh roll, more than 0.3 s before the player is
		// free, so the attack is dropped.
		TestHost.Run("wait 1", "swipe down", "send Player PressAttackButton", "wait 0.6");
		Assert.False(TestHost.Active("KatanaInHand"));
	}

	[Fact]
	public void TheNinjaBreaksLockersAndOnlyClangsOnDartboards()
	{
		StartRunning();
		GameObject locker = Obstacle(2, 3.5f);
		string output = TestHost.Capture("send Player PressAttackButton", "wait 0.3");
		Assert.True(TestHost.Active("KatanaInHand"));
		Assert.Contains("audio: Play LockerSmash", output);
		Assert.True(TestHost.Active("HitKatanaLockerFX(Clone)"));
		// The broken locker loses its collider and shows its Destroyed child in place of the
		// intact model.
		Assert.False(locker.GetComponent<Collider>().enabled);
		Assert.True(locker.transform.Find("Destroyed").gameObject.activeSelf);

		TestHost.Run("wait 0.5");
		GameObject dartboard = Obstacle(3, 3.5f);
		output = TestHost.Capture("send Player PressAttackButton", "wait 0.2");
		Assert.Contains("audio: Play SwordClang", output);
		Assert.True(dartboard.GetComponent<Collider>().enabled);
		// The intact dartboard is hidden so it does not hit the player. Skipping the resurrect
		// ends the run, and the saved destroyed count is then 1, for the locker only.
		dartboard.SetActive(false);
		TestHost.Run("wait 0.5", "send Player SkipResurrect");
		Assert.Equal(1, PlayerPrefs.GetInt("TotalDestroyedObstacles"));
	}

	[Fact]
	public void TheCostumeButtonSwitchesToTheCowboyWhoBreaksDartboardsAndOnlyHitsLogs()
	{
		StartRunning();
		// The run starts as the ninja; one press switches to the cowboy.
		string output = TestHost.Capture("send Player PressCostumeButton", "wait 0.5");
		Assert.Equal(PlayerControl.Costumes.Cowboy, Player.GetActiveCostume());
		Assert.True(TestHost.Active("Cowboy"));
		Assert.False(TestHost.Active("Ninja"));
		Assert.Contains("audio: Play Shotgun", output);

		GameObject log = Obstacle(4, 3.5f);
		output = TestHost.Capture("send Player PressAttackButton", "wait 0.2");
		Assert.Contains("audio: Play HitWood", output);
		Assert.True(log.GetComponent<Collider>().enabled);
		// The log keeps its collider and is hidden for the same reason as the dartboard above.
		log.SetActive(false);

		TestHost.Run("wait 0.3");
		GameObject dartboard = Obstacle(3, 3.5f);
		output = TestHost.Capture("send Player PressAttackButton", "wait 0.3");
		Assert.Contains("audio: Play BulletRicochet", output);
		// Unlike the ninja's clang, the shotgun disables the dartboard's collider.
		Assert.False(dartboard.GetComponent<Collider>().enabled);
		Assert.True(TestHost.Active("HitShotgunDartboardFX(Clone)"));
	}

	[Fact]
	public void TheMatchingSwipeTurnsAtTheCornerAndTheRunSpeedsUpAfterTenSeconds()
	{
		StartRunning();
		string corner = FirstCorner();
		// The ratio to 11 m/s must be 1 to two decimals before the corner.
		Assert.Equal(1f, MetresInOneSecond() / 11f, 2);
		RunIntoFirstCorner();
		TestHost.Run("swipe " + corner, "wait 1");
		Assert.Equal(corner == "right" ? 1f : -1f, Player.transform.forward.x, 3);
		// The turn puts the player on the corner's line at z = 80.
		Assert.Equal(80f, Player.transform.position.z, 2);
		Assert.False(Player.IsPlayerCrashed());

		TestHost.Run("wait 2");
		// The extra two seconds take the run past ten seconds of running, after which the speed is
		// above 11.1 m/s.
		Assert.True(MetresInOneSecond() > 11.1f);
	}

	[Fact]
	public void TheOtherSwipeTurnsTheWrongWayIntoTheWallAndNoSwipeRunsIntoTheCorner()
	{
		StartRunning();
		string corner = FirstCorner();
		string other = corner == "right" ? "left" : "right";
		RunIntoFirstCorner();
		// The wrong swipe still turns, so forward.x has the opposite sign, and within 1.5 s the
		// player is crashed.
		TestHost.Run("swipe " + other, "wait 1.5");
		Assert.Equal(corner == "right" ? -1f : 1f, Player.transform.forward.x, 3);
		Assert.True(Player.IsPlayerCrashed());

		// StartRunning starts the scene again in the same test for the no-swipe case.
		StartRunning();
		TestHost.Run("wait 3");
		Assert.True(Player.IsPlayerCrashed());
		// With no swipe the heading stays +z, and the crash comes before z = 85, five metres past
		// the corner.
		Assert.Equal(0f, Player.transform.forward.x, 3);
		Assert.True(Player.transform.position.z < 85f);
	}

	[Fact]
	public void AChoiceTakesEitherBranchAndTheFirstOneEverIsFullOfCoins()
	{
		// With this seed the first corner turns left and the next stretch ends in a fork; ghost
		// potions on the way carry the player through the stretch's obstacles.
		StartRunning(131);
		TurnFirstCorner();
		Vector3 fork = TestHost.Find("PathTileChoice(Clone)").transform.position;
		// Starting at -10 makes the first check pass at once, so a potion is placed on the first
		// step.
		float ghostTime = -10f;
		// Stops within six metres of the fork tile, or on a crash.
		while ((Player.transform.position - fork).magnitude > 6f && !Player.IsPlayerCrashed())
		{
			// A new ghost potion every 4 s, shorter than the five seconds one lasts, keeps the
			// ghost on through the stretch's obstacles.
			if (Time.time - ghostTime > 4f)
			{
				Item(6, 1f);
				ghostTime = Time.time;
			}
			TestHost.Run("wait 0.1");
		}
		Vector3 heading = Player.transform.forward;
		string output = TestHost.Capture("swipe right", "wait 1");
		Assert.Equal(1, PlayerPrefs.GetInt("ChoiceSeen"));
		Assert.Contains("audio: Play CasinoSlots", output);
		Assert.False(Player.IsPlayerCrashed());
		Vector3 turned = Player.transform.forward;
		// A zero horizontal dot product of the old and new headings means a right-angle turn,
		// whichever branch was taken.
		Assert.Equal(0f, turned.x * heading.x + turned.z * heading.z, 3);
		int coinSets = 0;
		foreach (GameObject go in EngineHost.AllObjects)
		{
			// Counts active nine-coin sets more than 10 m from the fork, that is, out on the
			// branch. At least five is what the first choice ever fills.
			if (go.name == "CoinSet9(Clone)" && go.activeSelf && (go.transform.position - fork).magnitude > 10f)
			{
				coinSets++;
			}
		}
		Assert.True(coinSets >= 5);
	}

	[Fact]
	public void PickupsCountCoinsSaveFoilsAndAShieldTakesTheNextCrash()
	{
		StartRunning();
		// A second later the labels show five coins from item 0 and one foil from item 7.
		Item(0, 2f);
		Item(7, 9f);
		TestHost.Run("wait 1");
		Assert.Equal("5", TestHost.Label("CoinsLabel"));
		Assert.Equal(1, TestHost.Foils());

		Item(4, 1.5f);
		TestHost.Run("wait 0.3");
		Assert.True(TestHost.Active("ShieldAura"));
		Obstacle(0, 2f);
		// The shield takes the crash obstacle, so the player is not crashed and the aura is gone.
		TestHost.Run("wait 0.4");
		Assert.False(Player.IsPlayerCrashed());
		Assert.False(TestHost.Active("ShieldAura"));
	}

	[Fact]
	public void WithNoDestroyQuestTheGoldShieldStillBreaksADoorForNothing()
	{
		// The quest prefs preset here set up the case named in the test, with no destroy quest
		// active.
		TestHost.Start("GameScene", NoTutorial, "firstTimeQuests\tint\t1", "Q1\tint\t1", "Q1O\tint\t700");
		ValuableItemsManager.Instance.SaveShields3(1);
		// The gold shield is saved after Start, and the scene is restarted so it loads with that
		// count.
		TestHost.Restart("GameScene");
		TestHost.Run("wait 5.9", "send Player PressItemShield1");
		// The gold shield breaks the door, and three more crash obstacles still leave it up with
		// no crash.
		Obstacle(9, 2f);
		TestHost.Run("wait 0.4");
		for (int i = 0; i < 3; i++)
		{
			Obstacle(0, 2f);
			TestHost.Run("wait 0.4");
		}
		Assert.False(Player.IsPlayerCrashed());
		Assert.True(TestHost.Active("ShieldAura"));
	}

	[Fact]
	public void SpeedUpAddsFiveAndAGhostPassesObstaclesForFiveSeconds()
	{
		StartRunning();
		Item(5, 1.5f);
		TestHost.Run("wait 0.3");
		// The starting 11 m/s plus the boost's 5 gives 16, checked to the nearest metre.
		Assert.Equal(16f, MetresInOneSecond(), 0);
		// Turning here keeps the five seconds of ghost checks clear of the corner.
		TurnFirstCorner();

		Item(6, 1.5f);
		TestHost.Run("wait 0.3");
		Assert.True(TestHost.Active("GhostModel"));
		Assert.False(TestHost.Active("Ninja"));
		Obstacle(2, 3f);
		TestHost.Run("wait 0.5");
		Assert.False(Player.IsPlayerCrashed());
		// 0.3 + 0.5 + 3.5 = 4.3 s after pickup the ghost is still on; one more second, at 5.3 s,
		// ends it and the ninja is back.
		TestHost.Run("wait 3.5");
		Assert.True(TestHost.Active("GhostModel"));
		TestHost.Run("wait 1");
		Assert.False(TestHost.Active("GhostModel"));
		Assert.True(TestHost.Active("Ninja"));
	}

	[Fact]
	public void ALaneLockHoldsTheLaneForFourSeconds()
	{
		StartRunning();
		Item(3, 1.5f);
		// The lane lock is on, so the left swipe leaves the player in lane 0.
		TestHost.Run("wait 0.3", "swipe left", "wait 0.3");
		Assert.Equal(0, Player.GetCurrentLane());
		Assert.True(TestHost.Active("LockedLaneL") && TestHost.Active("LockedLaneR"));
		// The lock holds through the corner turn too.
		TurnFirstCorner();
		TestHost.Run("swipe left", "wait 0.3");
		Assert.Equal(0, Player.GetCurrentLane());

		// The extra 1.5 s takes it past four seconds, so the lock markers go and the swipe works.
		TestHost.Run("wait 1.5", "swipe left", "wait 0.3");
		Assert.False(TestHost.Active("LockedLaneL"));
		Assert.Equal(-1, Player.GetCurrentLane());
	}

	[Fact]
	public void ResurrectSpendsFoilsAndDoublesThePriceAndTooFewFoilsOnlyOfferToBuy()
	{
		StartRunning();
		ValuableItemsManager.Instance.SaveFoilCards(12);
		Obstacle(2, 2f);
		TestHost.Run("wait 1.2");
		Assert.True(TestHost.Active("ResurrectHUD"));
		// The first resurrect costs 5 of the 12 foils saved above.
		Assert.Equal("5", TestHost.Label("ResurrectPrice"));
		Assert.Equal("12", TestHost.Label("ResurrectFoils"));

		TestHost.Run("send Player Resurrect", "wait 0.1");
		Assert.False(Player.IsPlayerCrashed());
		Assert.False(TestHost.Active("ResurrectHUD"));
		// 12 - 5 = 7 foils left.
		Assert.Equal(7, TestHost.Foils());
		// Invincible for a second: the obstacle just hit is passed.
		TestHost.Run("wait 0.8");
		// The player passes through the obstacle that caused the crash.
		Assert.False(Player.IsPlayerCrashed());

		TestHost.Run("wait 0.5");
		Obstacle(2, 2f);
		TestHost.Run("wait 1.2");
		// The second price doubles to 10, more than the 7 held.
		Assert.Equal("10", TestHost.Label("ResurrectPrice"));
		TestHost.Run("send Player Resurrect");
		// Pressing with too few foils leaves the player crashed, opens the buy prompt, disables
		// the resurrect button and spends nothing.
		Assert.True(Player.IsPlayerCrashed());
		Assert.True(TestHost.Active("PromptBuyFoils"));
		Assert.False(TestHost.Find("ButtonResurrect").GetComponent<Collider>().enabled);
		Assert.Equal(7, TestHost.Foils());

		// The bar runs down over 5 s to game over.
		TestHost.Run("wait 4.5");
		Assert.False(TestHost.Active("GameOverHUD"));
		TestHost.Run("wait 0.6");
		Assert.True(TestHost.Active("GameOverHUD"));

		// The next run's offer can be taken again.
		TestHost.Run("send Player ResetGame", "wait 6");
		Obstacle(2, 2f);
		TestHost.Run("wait 1.2");
		// The resurrect button is enabled again in the new run.
		Assert.True(TestHost.Find("ButtonResurrect").GetComponent<Collider>().enabled);
	}

	[Fact]
	public void GameOverSavesTheRunAndShowsItsResults()
	{
		TestHost.Start("GameScene", NoTutorial, "MaxDistance\tint\t30", "TotalDistance\tint\t100", "TotalDeaths\tint\t2");
		// 40 coins saved before the run; the five picked up make 45.
		ValuableItemsManager.Instance.SaveCoins(40);
		TestHost.Run("wait 6");
		Item(0, 2f);
		Obstacle(2, 8f);
		// 1.5 s covers reaching the obstacle 8 m ahead and the crash; skipping the resurrect ends
		// the run at once.
		TestHost.Run("wait 1.5", "send Player SkipResurrect");
		int distance = Player.GetThisGameDistance();

		int coins = 0;
		Assert.True(ValuableItemsManager.Instance.ReadCoins(ref coins));
		Assert.Equal(45, coins);
		Assert.Equal(distance, PlayerPrefs.GetInt("MaxDistance"));
		// The run's distance is added to the preset 100.
		Assert.Equal(100 + distance, PlayerPrefs.GetInt("TotalDistance"));
		Assert.Equal(5, PlayerPrefs.GetInt("TotalCoinsInGame"));
		// The preset 2 deaths plus this one.
		Assert.Equal(3, PlayerPrefs.GetInt("TotalDeaths"));
		Assert.Equal(distance, PlayerPrefs.GetInt("QDistance"));
		Assert.Equal(distance + " meters", TestHost.Label("FinalDistance"));
		Assert.Equal("+ 5", TestHost.Label("FinalCoinsIncrement"));
		// The total starts at the old 40 and counts up to 45 over the next 2.5 s.
		Assert.Equal("40", TestHost.Label("FinalCoinsTotal"));
		TestHost.Run("wait 2.5");
		Assert.Equal("45", TestHost.Label("FinalCoinsTotal"));
		Assert.True(TestHost.Find("RecordStamp").GetComponent<UISprite>().enabled);

		// A run short of the record leaves it and hides the stamp.
		TestHost.Run("send Player ResetGame", "wait 6");
		Obstacle(2, 2f);
		TestHost.Run("wait 1.5", "send Player SkipResurrect");
		// The shorter second run leaves the record from the first run in place.
		Assert.Equal(distance, PlayerPrefs.GetInt("MaxDistance"));
		Assert.False(TestHost.Find("RecordStamp").GetComponent<UISprite>().enabled);
	}

	[Fact]
	public void TheBackKeyPausesThenAsksToQuitAndIsIgnoredAfterACrash()
	{
		StartRunning();
		TestHost.Run("key escape");
		Assert.True(Player.IsGamePaused());
		// Pausing drops the time scale to near zero.
		Assert.True(Time.timeScale < 0.001f);
		Assert.True(TestHost.Active("PauseMenu"));
		Assert.Equal("62 xp", TestHost.Label("PauseQuest1Xp"));
		// The pause menu's quest line begins with the saved Q1T text.
		Assert.StartsWith(PlayerPrefs.GetString("Q1T"), TestHost.Label("PauseQuest1"));

		TestHost.Run("key escape");
		Assert.True(TestHost.Active("PromptQuitGame"));
		// While the quit prompt is up, the resume button's collider is off.
		Assert.False(TestHost.Find("ButtonResume").GetComponent<Collider>().enabled);
		TestHost.Run("key escape");
		Assert.False(TestHost.Active("PromptQuitGame"));
		Assert.True(TestHost.Find("ButtonResume").GetComponent<Collider>().enabled);

		TestHost.Run("send Player PauseToggle");
		Assert.False(TestHost.Active("PauseMenu"));
		Assert.Equal(1f, Time.timeScale);
		// Pause then unpause in one step leaves the game running.
		TestHost.Run("send Player PauseGame", "send Player UnpauseGame");
		Assert.False(Player.IsGamePaused());

		Obstacle(2, 2f);
		TestHost.Run("wait 0.5", "key escape");
		// After a crash the back key no longer pauses.
		Assert.False(Player.IsGamePaused());
	}

	[Fact]
	public void LeavingThePausedGameForTheMenuRunsTheMenuAtNormalSpeed()
	{
		StartRunning();
		TestHost.Run("key escape", "send ButtonBackMenu LaunchMainMenuSceneNoLoading");
		Assert.Equal("MainMenuScene", EngineHost.CurrentScene);
		// Leaving from the paused game resets the time scale to 1 for the menu.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void SavedItemsShowOnTheHudAndUsingOneSavesTheNewCount()
	{
		TestHost.Start("GameScene", NoTutorial);
		ValuableItemsManager items = ValuableItemsManager.Instance;
		items.SaveShields1(2);
		items.SaveShields3(1);
		items.SavePotions(1);
		items.SaveSpeedReds(1);
		TestHost.Restart("GameScene");
		// Each saved kind takes one HUD slot: two bronze shields fill only slot 1, and gold takes
		// slot 2, leaving slot 3 off.
		Assert.Equal("shieldbronze", TestHost.Find("HudShield1").GetComponent<UISprite>().spriteName);
		Assert.Equal("shieldgold", TestHost.Find("HudShield2").GetComponent<UISprite>().spriteName);
		Assert.False(TestHost.Active("HudShield3"));
		Assert.Equal("watchblue", TestHost.Find("HudItemL1").GetComponent<UISprite>().spriteName);
		Assert.Equal("ghostpotion", TestHost.Find("HudItemL2").GetComponent<UISprite>().spriteName);

		TestHost.Run("wait 6", "send Player PressItemShield1");
		int count = 0;
		Assert.True(items.ReadShields1(ref count));
		// 2 - 1 = 1 bronze shield is saved.
		Assert.Equal(1, count);
		Assert.True(TestHost.Active("ShieldAura"));
		Assert.True(TestHost.Active("HudShield1"));
		// The slot stays shown, since one is left, but its collider is off while the shield is
		// active.
		Assert.False(TestHost.Find("HudShield1").GetComponent<Collider>().enabled);

		TestHost.Run("send Player PressItemShield2", "send Player PressItemL1", "send Player PressItemL2");
		ValuableItemsManager.Instance.ReadShields3(ref count);
		// The gold count drops from 1 to 0, and its slot and both item slots hide once used.
		Assert.Equal(0, count);
		Assert.False(TestHost.Active("HudShield2"));
		Assert.False(TestHost.Active("HudItemL1"));
		Assert.False(TestHost.Active("HudItemL2"));
		Assert.True(TestHost.Active("GhostModel"));
	}

	[Fact]
	public void RestartAfterGameOverStartsANewRunWithTheCutscene()
	{
		StartRunning();
		Item(0, 2f);
		// With no swipe the run hits the first corner within the 3 s.
		TestHost.Run("wait 3");
		Vector3 crashedAt = Player.transform.position;
		Assert.True(Player.IsPlayerCrashed());
		TestHost.Run("wait 1", "send Player SkipResurrect");
		Assert.True(TestHost.Active("GameOverHUD"));

		TestHost.Run("send Player ResetGame");
		Assert.False(TestHost.Active("GameOverHUD"));
		Assert.True(TestHost.Active("Bully"));
		Assert.Equal("0", TestHost.Label("CoinsLabel"));
		// ResetGame puts the player back at the origin with coins at zero and the cutscene's bully
		// showing.
		Assert.Equal(Vector3.zero, Player.transform.position);
		TestHost.Run("wait 6");
		Assert.False(Player.IsPlayerCrashed());
		// Past 45 but short of the last crash point shows that the new run started from zero.
		Assert.True(Player.transform.position.z > 45f && Player.transform.position.z < crashedAt.z);

		// A lane swipe still queued when the run ends is not carried into the next one.
		Obstacle(0, 3f, 1);
		// The obstacle in lane 1 ends the run right after the lane change.
		TestHost.Run("swipe right", "swipe right", "wait 2", "send Player SkipResurrect", "send Player ResetGame", "wait 6");
		Assert.Equal(0, Player.GetCurrentLane());
	}
}
