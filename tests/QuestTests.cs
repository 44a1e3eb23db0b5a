/*
 * These tests start the game scene with a prepared progress file and then check the saved keys and
 * the on-screen labels while a run, a crash and the results screen play out. Progress writes the
 * progress file. CrashAndShowResults brings each run to its results screen. Stamped reads a
 * stamp's sprite state. The tests cover how quests are drawn, how progress counts toward them, how
 * the results screen stamps and swaps quests, and how quest xp becomes levels.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Quests and XP in the game scene as the example plays it: the quests drawn, completed during a
/// run, counted over runs, stamped and swapped on the results screen, and the quest xp counted
/// up into levels. A normal run crashes into the wall of its first corner about 9 s in.
/// </summary>
public class QuestTests
{
	/// <summary>
	/// With this line in the file the game skips the tutorial, so runs start as normal runs with
	/// quests.
	/// </summary>
	const string NoTutorial = "TutorialFinished\tint\t1";

	/// <summary>
	/// After the tutorial, with quests drawn before: the xp level and three saved quests, given as
	/// type, objective and title, with xp 50, 51 and 52 (type 0 leaves the slot done); of two lines
	/// for one key the later one counts.
	/// </summary>
	static string[] Progress(int level, int xp, int xpToBeat, int q1, int o1, string t1, int q2, int o2, string t2, int q3, int o3, string t3, params string[] more)
	{
		// The firstTimeQuests line keeps the game from drawing new quests over the saved ones; cl,
		// cxp and xptb are the level, the xp within it and the xp that level needs.
		List<string> lines = new List<string> { NoTutorial, "firstTimeQuests\tint\t1", "cl\tint\t" + level, "cxp\tint\t" + xp, "xptb\tint\t" + xpToBeat };
		int[] types = { q1, q2, q3 };
		int[] objectives = { o1, o2, o3 };
		string[] titles = { t1, t2, t3 };
		for (int i = 0; i < 3; i++)
		{
			string n = "Q" + (i + 1);
			// A slot with type 0 gets no Q and QO lines, only a title and xp. The game then treats
			// that slot as already done.
			if (types[i] != 0)
			{
				lines.Add(n + "\tint\t" + types[i]);
				lines.Add(n + "O\tint\t" + objectives[i]);
			}
			lines.Add(n + "T\tstring\t" + titles[i]);
			// Slots 1, 2 and 3 carry 50, 51 and 52 xp, so a banner or total shows which slot paid.
			lines.Add(n + "X\tint\t" + (50 + i));
		}
		// Extra lines go last, so a key given again here (such as Q1X) overrides the line written
		// above.
		lines.AddRange(more);
		return lines.ToArray();
	}

	static bool Stamped(string stamp)
	{
		// A results stamp counts as shown when its sprite is enabled. The pause-menu stamps are
		// checked by object activity instead.
		return TestHost.Find(stamp).GetComponent<UISprite>().enabled;
	}

	/// <summary>
	/// Runs into the first corner's wall and declines the resurrect offer: the results screen.
	/// </summary>
	static void CrashAndShowResults()
	{
		// This waits at most 150 × 0.1 s = 15 s and stops as soon as the resurrect offer shows,
		// which gives room for the crash at about 9 s.
		for (int i = 0; i < 150 && !TestHost.Active("ResurrectHUD"); i++)
		{
			TestHost.Run("wait 0.1");
		}
		// Declining the offer is what opens the results screen that the asserts below read.
		TestHost.Run("send Player SkipResurrect");
		Assert.True(TestHost.Active("GameOverHUD"));
	}

	[Fact]
	public void FirstRunAfterTheTutorialDrawsARunADestroyAndAMiscQuest()
	{
		TestHost.Start("GameScene", NoTutorial);
		Assert.Equal("1", TestHost.Saved("cl"));
		Assert.Equal("100", TestHost.Saved("xptb"));
		Assert.Equal("1", TestHost.Label("LevelLabel"));
		Assert.Equal("100", TestHost.Label("XpToNextLevel"));
		// At level 1 the run quest is one of two types, and each has a fixed title and objective,
		// checked together on the next two lines.
		Assert.Contains(TestHost.Saved("Q1"), new[] { "1", "2" });
		Assert.Equal(TestHost.Saved("Q1") == "1" ? "Run a total of 700 meters" : "Reach 300 meters in a single run", TestHost.Saved("Q1T"));
		Assert.Equal(TestHost.Saved("Q1") == "1" ? "700" : "300", TestHost.Saved("Q1O"));
		// The destroy slot draws from types 1 to 8 and the misc slot from types 1 to 7, matching
		// the level49 table in the cycle test.
		Assert.InRange(int.Parse(TestHost.Saved("Q2")), 1, 8);
		Assert.InRange(int.Parse(TestHost.Saved("Q3")), 1, 7);
		for (int n = 1; n <= 3; n++)
		{
			Assert.Equal(TestHost.Saved("Q" + n + "T"), TestHost.Label("Quest" + n + "Title"));
			// At level 1 each quest pays between 60 and 66 xp, and the HUD shows that xp with the
			// suffix " xp".
			Assert.InRange(int.Parse(TestHost.Saved("Q" + n + "X")), 60, 66);
			Assert.Equal(TestHost.Saved("Q" + n + "X") + " xp", TestHost.Label("Quest" + n + "Xp"));
		}

		// Seven seconds in is before the crash, so the pause menu lists the quests mid-run.
		TestHost.Run("wait 7", "key escape");
		// The first two pause lines may add a progress suffix after the title, which is why they
		// are only checked with StartsWith.
		Assert.StartsWith(TestHost.Saved("Q1T"), TestHost.Label("PauseQuest1"));
		Assert.StartsWith(TestHost.Saved("Q2T"), TestHost.Label("PauseQuest2"));
		Assert.Equal(TestHost.Saved("Q3T"), TestHost.Label("PauseQuest3"));
		Assert.Equal(TestHost.Saved("Q1X") + " xp", TestHost.Label("PauseQuest1Xp"));
		Assert.False(TestHost.Active("PauseQuest1Stamp"));
	}

	[Fact]
	public void RunProgressCompletesAQuestAndTheResultsStampIt()
	{
		TestHost.Start("GameScene", Progress(1, 20, 100,
			2, 60, "Reach 60 meters in a single run",
			1, 8, "Destroy a total of 8 of any kind of breakable obstacle",
			3, 40, "Collect a total of 40 trading cards",
			"QDestroy\tint\t2", "QCoins\tint\t10"));
		// The 60 m single-run quest completes during these seven seconds. Its banner shows 50 xp,
		// the slot-1 value written by Progress.
		TestHost.Run("wait 7");
		Assert.True(TestHost.Active("QuestCompleteBanner"));
		Assert.Equal("50 xp", TestHost.Label("QuestCompleteXp"));
		// Completing a quest removes its type and objective from the save, while the other slots
		// keep theirs.
		Assert.Null(TestHost.Saved("Q1"));
		Assert.Null(TestHost.Saved("Q1O"));
		Assert.Equal("1", TestHost.Saved("Q2"));

		// On the results screen, total quests show their saved progress as (count/objective),
		// using the QDestroy and QCoins values given above.
		CrashAndShowResults();
		Assert.False(TestHost.Active("QuestCompleteBanner"));
		Assert.Equal("Destroy a total of 8 of any kind of breakable obstacle (2/8)", TestHost.Label("Quest2Title"));
		Assert.Equal("Collect a total of 40 trading cards (10/40)", TestHost.Label("Quest3Title"));
		// The stamp for the quest completed during the run appears only some time after the
		// results open, within the next 2 s.
		Assert.False(Stamped("Quest1Stamp"));
		TestHost.Run("wait 2");
		Assert.True(Stamped("Quest1Stamp"));
		Assert.False(Stamped("Quest2Stamp"));

		// In the next run the pause menu still marks slot 1 as done, and slot 2 keeps its total.
		TestHost.Run("send Player ResetGame", "wait 7", "key escape");
		Assert.True(TestHost.Active("PauseQuest1Stamp"));
		Assert.False(TestHost.Active("PauseQuest2Stamp"));
		Assert.Equal("Destroy a total of 8 of any kind of breakable obstacle (2/8)", TestHost.Label("PauseQuest2"));
	}

	[Fact]
	public void TotalsCarryOverRunsWhileSingleRunQuestsCountOneRun()
	{
		TestHost.Start("GameScene", Progress(1, 0, 100,
			1, 700, "Run a total of 700 meters",
			2, 3, "Destroy 3 of any kind of breakable obstacle in a single run",
			4, 15, "Collect 15 trading cards in a single run",
			"QDistance\tint\t600", "QDestroy\tint\t5", "QCoins\tint\t20"));
		TestHost.Run("wait 7", "key escape");
		// 600 saved meters plus about 7 s of running gives a total in the 600s, while the
		// objective stays at 700.
		Assert.Matches(@"^Run a total of 700 meters \(6\d\d/700\)$", TestHost.Label("PauseQuest1"));
		Assert.Equal("Destroy 3 of any kind of breakable obstacle in a single run", TestHost.Label("PauseQuest2"));
		TestHost.Run("send Player PauseToggle");
		CrashAndShowResults();
		// The whole run adds 70 to 99 meters, so the total stays short of 700 and the quest stays
		// open.
		int total = int.Parse(TestHost.Saved("QDistance"));
		Assert.InRange(total, 670, 699);
		Assert.Equal("Run a total of 700 meters (" + total + "/700)", TestHost.Label("Quest1Title"));
		Assert.Equal("Destroy 3 of any kind of breakable obstacle in a single run", TestHost.Label("Quest2Title"));
		// The saved 5 destroys and 20 cards do not finish the single-run quests for 3 and 15:
		// those count this run only, so their types stay saved.
		Assert.Equal("2", TestHost.Saved("Q2"));
		Assert.Equal("4", TestHost.Saved("Q3"));

		// The next run passes 700 meters within 3.5 s, which completes the total quest and clears
		// its objective.
		TestHost.Run("send Player ResetGame", "wait 3.5");
		Assert.True(TestHost.Active("QuestCompleteBanner"));
		Assert.Equal("Run a total of 700 meters (700/700)", TestHost.Label("Quest1Title"));
		Assert.Null(TestHost.Saved("Q1O"));
	}

	[Fact]
	public void AllThreeDoneSwapsInANewSetWithTheCardAnimations()
	{
		TestHost.Start("GameScene", Progress(1, 20, 100,
			2, 60, "Reach 60 meters in a single run",
			0, 0, "Destroy 3 of any kind of breakable obstacle in a single run",
			0, 0, "Find a treasure!"));
		// Slots 2 and 3 start done, so finishing the 60 m quest leaves all three done.
		TestHost.Run("wait 7");
		CrashAndShowResults();
		Assert.Equal("Reach 60 meters in a single run", TestHost.Label("Quest1Title"));
		Assert.True(Stamped("Quest2Stamp"));
		// The new set is saved at the crash, while the cards still show the old titles.
		Assert.NotEqual("Reach 60 meters in a single run", TestHost.Saved("Q1T"));

		// About 1.7 s after the results open, the cards play their exit animation with the old
		// titles.
		TestHost.Run("wait 1.7");
		Assert.True(TestHost.Find("QuestCard1").animation.IsPlaying("QuestExit"));
		Assert.Equal("Reach 60 meters in a single run", TestHost.Label("Quest1Title"));
		// Two seconds later they enter again, now with the saved new titles and with all stamps
		// cleared.
		TestHost.Run("wait 2");
		Assert.True(TestHost.Find("QuestCard1").animation.IsPlaying("QuestEnter"));
		for (int n = 1; n <= 3; n++)
		{
			Assert.Equal(TestHost.Saved("Q" + n + "T"), TestHost.Label("Quest" + n + "Title"));
			Assert.False(Stamped("Quest" + n + "Stamp"));
		}
	}

	[Fact]
	public void FinishedTradeQuestIsClearedOnTheNextStart()
	{
		TestHost.Start("GameScene", Progress(1, 10, 100,
			1, 700, "Run a total of 700 meters",
			3, 6, "Destroy a total of 6 lockers",
			7, 1, "Trade your cards for something in the store",
			"Q3TC\tint\t1"));
		// A trade quest whose Q3TC flag is set is paid and cleared when the game starts: 10 + 52
		// (slot 3's xp) = 62 cxp.
		Assert.Null(TestHost.Saved("Q3"));
		Assert.Null(TestHost.Saved("Q3TC"));
		Assert.Equal("62", TestHost.Saved("cxp"));
		Assert.Equal("Trade your cards for something in the store", TestHost.Label("Quest3Title"));
		// The cleared slot keeps its title and is shown as done, both in the pause menu and later
		// with a results stamp.
		TestHost.Run("wait 7", "key escape");
		Assert.True(TestHost.Active("PauseQuest3Stamp"));
		Assert.False(TestHost.Active("PauseQuest1Stamp"));
		TestHost.Run("send Player PauseToggle");
		CrashAndShowResults();
		TestHost.Run("wait 2");
		Assert.True(Stamped("Quest3Stamp"));
		Assert.False(Stamped("Quest1Stamp"));
	}

	[Fact]
	public void ObjectivesAndXpFollowTheLevelAndItsFiftyLevelCycle()
	{
		Dictionary<string, string> level49 = new Dictionary<string, string>
		{
			{ "Q1 1", "Run a total of 14708 meters" },
			{ "Q1 2", "Reach 3435 meters in a single run" },
			{ "Q2 1", "Destroy a total of 147 of any kind of breakable obstacle" },
			{ "Q2 2", "Destroy 44 of any kind of breakable obstacle in a single run" },
			{ "Q2 3", "Destroy a total of 98 lockers" },
			{ "Q2 4", "Destroy 29 lockers in a single run" },
			{ "Q2 5", "Destroy a total of 49 dartboards" },
			{ "Q2 6", "Destroy 12 dartboards in a single run" },
			{ "Q2 7", "Destroy a total of 49 logs" },
			{ "Q2 8", "Destroy 12 logs in a single run" },
			{ "Q3 1", "Stay in the same lane for 59 seconds" },
			{ "Q3 2", "Find a treasure!" },
			{ "Q3 3", "Collect a total of 980 trading cards" },
			{ "Q3 4", "Collect 294 trading cards in a single run" },
			{ "Q3 5", "Be a ninja for 88 seconds in a single run" },
			{ "Q3 6", "Be a cowboy for 88 seconds in a single run" },
			{ "Q3 7", "Trade your cards for something in the store" }
		};
		TestHost.Start("GameScene", NoTutorial, "firstTimeQuests\tint\t1", "cl\tint\t49", "cxp\tint\t0", "xptb\tint\t9701");
		HashSet<string> seen = new HashSet<string>();
		// Progress is seeded by the same seed on every start, so 60 draws reliably cover all 17
		// level-49 quests.
		for (int i = 0; i < 60; i++)
		{
			QuestManager.Instance.AssignQuestRun();
			QuestManager.Instance.AssignQuestDestroy();
			QuestManager.Instance.AssignQuestMisc();
			foreach (string n in new[] { "Q1", "Q2", "Q3" })
			{
				string key = n + " " + TestHost.Saved(n);
				Assert.Equal(level49[key], TestHost.Saved(n + "T"));
				// The objective saved is the first number in the title, or 1 when the title has
				// none (treasure, trade).
				string number = Regex.Match(TestHost.Saved(n + "T"), @"\d+").Value;
				Assert.Equal(number.Length > 0 ? number : "1", TestHost.Saved(n + "O"));
				// At level 49 each quest pays between 1543 and 1698 xp.
				Assert.InRange(int.Parse(TestHost.Saved(n + "X")), 1543, 1698);
				seen.Add(key);
			}
		}
		// Every type in every slot was drawn at least once.
		Assert.Equal(level49.Count, seen.Count);

		// Level 50 starts the difficulty over at level 1.
		TestHost.Start("GameScene", NoTutorial, "firstTimeQuests\tint\t1", "cl\tint\t50", "cxp\tint\t0", "xptb\tint\t100");
		// Level 50 draws with level 1's objectives and xp.
		Assert.Equal(TestHost.Saved("Q1") == "1" ? "700" : "300", TestHost.Saved("Q1O"));
		Assert.InRange(int.Parse(TestHost.Saved("Q1X")), 60, 66);
	}

	[Fact]
	public void QuestXpCountsUpOnTheResultsIntoTheNextLevelAndIsReadOnTheNextStart()
	{
		TestHost.Start("GameScene", Progress(1, 90, 100,
			2, 60, "Reach 60 meters in a single run",
			1, 8, "Destroy a total of 8 of any kind of breakable obstacle",
			3, 40, "Collect a total of 40 trading cards"));
		TestHost.Run("wait 7");
		// The 50 xp is credited when the quest completes: 90 + 50 = 140, which passes 100, so the
		// level becomes 2 with 40 left toward a new 110.
		Assert.Equal("2", TestHost.Saved("cl"));
		Assert.Equal("40", TestHost.Saved("cxp"));
		Assert.Equal("110", TestHost.Saved("xptb"));
		CrashAndShowResults();
		// The results screen starts from the xp held before the run: 100 − 90 = 10 to go.
		Assert.Equal("1", TestHost.Label("LevelLabel"));
		Assert.Equal("10", TestHost.Label("XpToNextLevel"));

		// The count-up goes on for over 1.9 s. Level 2 shows only after the bar fills, and the
		// tweet button appears only with the level stamp.
		TestHost.Run("wait 1.9");
		Assert.Equal("1", TestHost.Label("LevelLabel"));
		Assert.InRange(int.Parse(TestHost.Label("XpToNextLevel")), 1, 9);
		Assert.InRange(TestHost.Find("XpBar").GetComponent<UISlider>().value, 0.9f, 1f);
		Assert.False(TestHost.Active("ButtonTweet"));
		TestHost.Run("wait 1.5");
		Assert.Equal("2", TestHost.Label("LevelLabel"));
		Assert.True(Stamped("LevelStamp"));
		Assert.True(TestHost.Active("ButtonTweet"));
		TestHost.Run("wait 6");
		// Once the count-up finishes, the display matches the save: 110 − 40 = 70 to go, with the
		// bar at 40/110.
		Assert.Equal("70", TestHost.Label("XpToNextLevel"));
		Assert.Equal(40f / 110f, TestHost.Find("XpBar").GetComponent<UISlider>().value, 3);
		Assert.False(TestHost.Active("ButtonFullscreen"));

		// The next game gains no level, so its results show no level-up.
		TestHost.Run("send Player ResetGame", "wait 3");
		CrashAndShowResults();
		TestHost.Run("wait 4");
		Assert.False(Stamped("LevelStamp"));
		Assert.False(TestHost.Active("ButtonTweet"));

		// Restart keeps the progress file, so the next launch reads level 2 with 70 to go.
		TestHost.Restart("GameScene");
		Assert.Equal("2", TestHost.Label("LevelLabel"));
		Assert.Equal("70", TestHost.Label("XpToNextLevel"));
	}

	[Fact]
	public void ProcessXpGUIInstantlyShowsSeveralLevelsGainedAtOnce()
	{
		// The Q1X line overrides slot 1's 50 xp with 250: 90 + 250 = 340 crosses several levels,
		// leaving 9 of 133 at level 4.
		TestHost.Start("GameScene", Progress(1, 90, 100,
			2, 60, "Reach 60 meters in a single run",
			1, 8, "Destroy a total of 8 of any kind of breakable obstacle",
			3, 40, "Collect a total of 40 trading cards",
			"Q1X\tint\t250"));
		TestHost.Run("wait 7");
		CrashAndShowResults();
		// This call skips the count-up and shows the end state at once: 133 − 9 = 124. The wait of
		// 10 s afterward shows that nothing changes it.
		TestHost.Run("wait 1.2", "send XpManager ProcessXpGUIInstantly");
		Assert.Equal("4", TestHost.Label("LevelLabel"));
		Assert.Equal("124", TestHost.Label("XpToNextLevel"));
		Assert.True(TestHost.Active("ButtonTweet"));
		Assert.False(TestHost.Active("ButtonFullscreen"));
		Assert.Equal("9", TestHost.Saved("cxp"));
		Assert.Equal("133", TestHost.Saved("xptb"));
		TestHost.Run("wait 10");
		Assert.Equal("4", TestHost.Label("LevelLabel"));
		Assert.Equal("124", TestHost.Label("XpToNextLevel"));
	}

	[Fact]
	public void ReachingLevelFiftyShowsTheResetPromptAndQuestsStartOverInDifficulty()
	{
		// The save holds 9691 xp of the 9701 level 49 needs, and the 50 xp quest reaches level 50.
		TestHost.Start("GameScene", Progress(49, 9691, 9701,
			2, 60, "Reach 60 meters in a single run",
			0, 0, "Destroy 44 of any kind of breakable obstacle in a single run",
			0, 0, "Find a treasure!"));
		TestHost.Run("wait 7");
		CrashAndShowResults();
		// The quests redrawn at the crash already use level 1's objectives.
		Assert.Equal(TestHost.Saved("Q1") == "1" ? "700" : "300", TestHost.Saved("Q1O"));
		TestHost.Run("wait 3");
		// After about 3 s the max-level prompt shows, and play again stays disabled while it is
		// open.
		Assert.True(TestHost.Active("PromptLevelMax"));
		Assert.StartsWith("You reached level 50,", TestHost.Label("LevelMaxText"));
		Assert.Equal("50", TestHost.Label("LevelLabel"));
		Assert.Equal("100", TestHost.Label("XpToNextLevel"));
		Assert.False(TestHost.Find("ButtonPlayAgain").GetComponent<Collider>().enabled);
		// The save resets to 0 of 100 xp at level 50 and sets lvRstdT.
		Assert.Equal("50", TestHost.Saved("cl"));
		Assert.Equal("0", TestHost.Saved("cxp"));
		Assert.Equal("100", TestHost.Saved("xptb"));
		Assert.Equal("1", TestHost.Saved("lvRstdT"));
	}
}
