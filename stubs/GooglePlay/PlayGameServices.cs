// Stand-in for the Google Play game services plugin's PlayGameServices: achievements and leaderboard calls print what they are asked. Not the plugin's code.
using System;

/// <summary>
/// There is no sign-in service here: each call prints one line, e.g.
/// "play games: unlockAchievement ID".
/// </summary>
public static class PlayGameServices
{
	public static void unlockAchievement(string achievementId, bool showNotification)
	{
		Console.WriteLine("play games: unlockAchievement " + achievementId);
	}

	public static void incrementAchievement(string achievementId, int steps)
	{
		Console.WriteLine("play games: incrementAchievement " + achievementId + " " + steps);
	}

	public static void revealAchievement(string achievementId)
	{
		Console.WriteLine("play games: revealAchievement " + achievementId);
	}

	public static void submitScore(string leaderboardId, long score)
	{
		Console.WriteLine("play games: submitScore " + leaderboardId + " " + score);
	}
}
