using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene as the example does, on a fresh progress file, and drives it with the
/// example's own commands.
/// </summary>
public static class TestHost
{
	/// <summary>
	/// What the scripts threw: the engine stand-in logs it to the error output and goes on, as
	/// Unity does; a test fails on it at its next command.
	/// </summary>
	static readonly StringWriter errors = new StringWriter();

	/// <summary>
	/// A new progress file holding the given lines (key, type, value separated by tabs), then the
	/// named scene built and its first frame run.
	/// </summary>
	public static void Start(string scene, params string[] prefsLines)
	{
		Start(1, scene, prefsLines);
	}

	/// <summary>
	/// As Start, with the random generator seeded to pick a generated path.
	/// </summary>
	public static void Start(int seed, string scene, params string[] prefsLines)
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		string file = Path.Combine(folder, "playerprefs.txt");
		File.WriteAllLines(file, prefsLines);
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
		Console.SetError(errors);
		errors.GetStringBuilder().Clear();
		EngineHost.Reset();
		EngineHost.Seed(seed);
		EngineHost.SceneLoader = Scenes.Build;
		Scenes.Build(scene);
		Run("wait 0.034");
	}

	/// <summary>
	/// Runs example commands, one a line.
	/// </summary>
	public static void Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			Program.Run(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			Assert.True(errors.ToString().Length == 0, errors.ToString());
		}
	}

	/// <summary>
	/// One frame of the given length, checked as Run checks a command.
	/// </summary>
	public static void Step(float seconds)
	{
		EngineHost.Step(seconds);
		Assert.True(errors.ToString().Length == 0, errors.ToString());
	}

	/// <summary>
	/// Runs example commands and returns what they printed.
	/// </summary>
	public static string Capture(params string[] commands)
	{
		return Capture(() => Run(commands));
	}

	public static string Capture(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	/// <summary>
	/// How many of the printed lines are exactly this one.
	/// </summary>
	public static int Count(string printed, string line)
	{
		return Regex.Matches(printed, "^" + Regex.Escape(line) + "\r?$", RegexOptions.Multiline).Count;
	}

	/// <summary>
	/// The scene loaded as the game loads it, and its first frame run.
	/// </summary>
	public static void Load(string scene)
	{
		Application.LoadLevel(scene);
		Run("wait 0.034");
	}

	/// <summary>
	/// A value as the progress file holds it, null when it holds none.
	/// </summary>
	public static string Saved(string key)
	{
		foreach (string line in File.ReadAllLines(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")))
		{
			string[] parts = line.Split('\t');
			if (parts[0] == key)
			{
				return parts[2];
			}
		}
		return null;
	}

	public static int Coins()
	{
		int coins = -1;
		Assert.True(ValuableItemsManager.Instance.ReadCoins(ref coins));
		return coins;
	}

	public static int Foils()
	{
		int foils = -1;
		Assert.True(ValuableItemsManager.Instance.ReadFoilCards(ref foils));
		return foils;
	}

	public static bool ColliderOn(string name)
	{
		return Find(name).GetComponent<Collider>().enabled;
	}

	/// <summary>
	/// The same progress file, the scene built anew: the next launch of the game.
	/// </summary>
	public static void Restart(string scene)
	{
		EngineHost.Reset();
		Scenes.Build(scene);
		Step(1f / 30f);
	}

	public static GameObject Find(string name)
	{
		GameObject go = Program.Find(name);
		Assert.True(go != null, "no object named " + name);
		return go;
	}

	public static string Label(string name)
	{
		return Find(name).GetComponent<UILabel>().text;
	}

	public static bool Active(string name)
	{
		return Find(name).activeInHierarchy;
	}
}
