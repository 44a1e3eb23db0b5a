using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The first-run tutorial as the example plays it: seven fixed sections, each message added under
/// the tutorial widget when a trigger is reached, time slowed until the asked-for action, and the
/// advice shown when a crash ends it.
/// </summary>
public class TutorialTests
{
	const string WallAdvice = "You need to swipe in the correct direction before a corner to turn!";

	/// <summary>
	/// What a player does in each section, acting as soon as each message shows ("until NAME"
	/// waits for the message NAME, "turn DIRECTION" swipes and waits for the turn to be taken). The
	/// last prompt of section 4 asks for an attack inside the
	/// corner's turn area, where only a turn is taken: the attack follows the slowed turn.
	/// </summary>
	static readonly string[][] Sections =
	{
		new[] { "until Tuto1_1", "swipe right" },
		new[] { "until Tuto2_1", "swipe right", "wait 1.5", "swipe left", "until Tuto2_2", "wait 0.5", "swipe right" },
		new[] { "until Tuto3_1", "swipe up", "wait 0.8", "swipe right", "until Tuto3_2", "swipe down", "until Tuto3_3", "wait 0.5", "swipe left" },
		new[] { "until Tuto4_1", "send Player PressAttackButton", "until Tuto4_2", "send Player PressAttackButton", "until Tuto4_2",
			"send Player PressAttackButton", "until Tuto4_2", "turn left", "send Player PressAttackButton" },
		new[] { "until Tuto5_1", "send Player PressCostumeButton", "until Tuto5_2a", "send Player PressAttackButton", "until Tuto5_3a",
			"send Player PressCostumeButton", "wait 1.8", "swipe left" },
		new[] { "until Tuto6_1b", "send Player PressAttackButton", "until Tuto6_2b", "send Player PressCostumeButton", "wait 2", "swipe left" },
		new[] { "until Tuto7_1", "swipe left", "until Tuto7_2", "wait 5.5", "until Tuto7_2", "wait 5.5", "until TutoEnd" }
	};

	static Vector3 PlayerPosition
	{
		get { return PlayerControl.Instance.transform.position; }
	}

	static bool Shown(string message)
	{
		GameObject go = Program.Find(message + "(Clone)");
		return go != null && go.activeInHierarchy;
	}

	/// <summary>
	/// Runs frames a tenth of a second at a time until the message shows.
	/// </summary>
	static void Until(string message)
	{
		for (int i = 0; i < 400 && !Shown(message); i++)
		{
			TestHost.Run("wait 0.1");
		}
		Assert.True(Shown(message), message + " never showed");
	}

	static void Play(params string[][] sections)
	{
		foreach (string[] section in sections)
		{
			foreach (string line in section)
			{
				if (line.StartsWith("until "))
				{
					Until(line.Substring(6));
				}
				else if (line.StartsWith("turn "))
				{
					Vector3 heading = PlayerControl.Instance.transform.forward;
					TestHost.Run("swipe " + line.Substring(5));
					for (int i = 0; i < 400 && PlayerControl.Instance.transform.forward == heading; i++)
					{
						TestHost.Run("wait 0.1");
					}
				}
				else
				{
					TestHost.Run(line);
				}
			}
		}
	}

	[Fact]
	public void FirstRunIsTheTutorialThenItIsSavedAndNormalRunsTakeOver()
	{
		TestHost.Start("GameScene");
		Until("Tuto1_1");
		Assert.Same(TestHost.Find("TutorialWidget").transform, TestHost.Find("Tuto1_1(Clone)").transform.parent);
		Vector3 before = PlayerPosition;
		TestHost.Run("wait 1");
		Assert.InRange(PlayerPosition.z - before.z, 0f, 1f);
		Play(Sections[0]);
		Assert.False(Shown("Tuto1_1"));
		TestHost.Run("wait 2");
		Assert.True(PlayerPosition.x - before.x > 10f, "the run goes on at full speed after the turn");

		Play(Sections[1], Sections[2]);
		Until("Tuto4_1");
		Assert.True(TestHost.Active("ButtonAttack"));
		Assert.True(TestHost.Active("ButtonGlow(Clone)"));
		Play(Sections[3], Sections[4], Sections[5], Sections[6]);
		Assert.Equal("7", TestHost.Label("CoinsLabel"));
		Assert.True(TestHost.Active("ShieldAura"));
		Assert.Equal("1", TestHost.Saved("TutorialFinished"));
		Assert.False(TestHost.Active("GameOverHUD"));

		// No turn at the next corner: a normal crash, with the resurrect offer, then the quests.
		TestHost.Run("wait 3");
		Assert.False(Shown("TutoEnd"));
		Assert.True(TestHost.Active("ResurrectHUD"));
		TestHost.Run("send Player SkipResurrect", "wait 1");
		Assert.False(TestHost.Active("TutorialAdvice"));
		Assert.True(TestHost.Active("QuestCard1"));
		Assert.Equal(TestHost.Saved("Q1T"), TestHost.Label("Quest1Title"));
	}

	[Fact]
	public void PromptWaitsForItsActionIgnoringOthersOrEndsByItsTimer()
	{
		TestHost.Start("GameScene");
		Until("Tuto1_1");
		// A jump is no turn: the turn message stays until the turn.
		TestHost.Run("swipe up", "wait 1");
		Assert.True(Shown("Tuto1_1"));
		TestHost.Run("swipe right");
		Assert.False(Shown("Tuto1_1"));

		// Off the centre lane the lane message only waits for its timer.
		TestHost.Run("wait 1", "swipe right");
		Until("Tuto2_1");
		Vector3 before = PlayerPosition;
		TestHost.Run("wait 1");
		Assert.True(Shown("Tuto2_1"));
		Assert.InRange(PlayerPosition.x - before.x, 0f, 1f);
		TestHost.Run("wait 3");
		Assert.False(Shown("Tuto2_1"));
		Assert.True(PlayerPosition.x - before.x > 5f);

		TestHost.Run("wait 0.6", "swipe left");
		Until("Tuto2_2");
		TestHost.Run("wait 0.5", "swipe right");
		Until("Tuto3_1");
		before = PlayerPosition;
		TestHost.Run("swipe left", "send Player PressAttackButton", "send Player PressCostumeButton", "wait 1");
		Assert.True(Shown("Tuto3_1"));
		Assert.Equal(before.x, PlayerPosition.x, 2);
		Assert.True(TestHost.Active("Ninja"));
		Assert.InRange(before.z - PlayerPosition.z, 0f, 1f);
		TestHost.Run("swipe up");
		Assert.False(Shown("Tuto3_1"));
		TestHost.Run("wait 1");
		Assert.True(before.z - PlayerPosition.z > 5f, "the jump clears the wide obstacle and the run goes on");
		Assert.False(TestHost.Active("GameOverHUD"));
	}

	[Fact]
	public void CrashEndsTheTutorialWithTheAdviceForWhatWasHit()
	{
		TestHost.Start("GameScene");
		Until("Tuto1_1");
		TestHost.Run("wait 30");
		Assert.True(TestHost.Active("GameOverHUD"));
		Assert.False(TestHost.Active("ResurrectHUD"));
		Assert.False(TestHost.Active("XpPanel"));
		Assert.Equal(WallAdvice, TestHost.Label("TutorialAdvice"));

		// A restart plays the tutorial again; the plain door of section 4 wants an attack.
		TestHost.Run("send Player ResetGame");
		Play(Sections[0], Sections[1], Sections[2]);
		Until("Tuto4_1");
		TestHost.Run("wait 12");
		Assert.Equal("You have to attack doors to destroy them", TestHost.Label("TutorialAdvice"));

		// The cowboy door of section 5 wants the right costume.
		TestHost.Run("send Player ResetGame");
		Play(Sections[0], Sections[1], Sections[2], Sections[3]);
		Until("Tuto5_1");
		TestHost.Run("wait 50");
		Assert.StartsWith("You need to attack doors with the correct costume", TestHost.Label("TutorialAdvice"));
		Assert.Null(TestHost.Saved("TutorialFinished"));
	}
}
