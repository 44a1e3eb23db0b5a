using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host's part: builds the named scene in code, then reads commands from standard input, one a
/// line, runs frames and delivers the back key, swipes and button clicks. After each command it
/// prints the labels whose text changed and the objects turned on or off.
/// </summary>
public static class Program
{
	const float FrameTime = 1f / 30f;

	public static int Main(string[] args)
	{
		if (args.Length != 1 || !Scenes.Exists(args[0]))
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- GameScene|MainMenuScene|OptionsScene|StoreScene");
			return 2;
		}

		Watcher watcher = new Watcher();
		EngineHost.SceneLoader = name =>
		{
			Console.WriteLine("scene " + name);
			Scenes.Build(name);
			watcher.Snapshot();
		};
		EngineHost.QuitHandler = () =>
		{
			watcher.PrintChanges();
			// Unity saves the progress when the application quits.
			PlayerPrefs.Save();
			Console.WriteLine("quit");
			Console.Out.Flush();
			Environment.Exit(0);
		};

		Scenes.Build(args[0]);
		watcher.Snapshot();

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#"))
			{
				continue;
			}
			if (parts[0] == "quit")
			{
				break;
			}
			try
			{
				Run(parts);
			}
			// A mistyped method (InvalidOperationException) or argument (FormatException) too.
			catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException)
			{
				Console.WriteLine("error: " + e.Message);
			}
			watcher.PrintChanges();
		}
		PlayerPrefs.Save();
		return 0;
	}

	/// <summary>
	/// Runs one command: wait S, key escape, swipe DIRECTION, send OBJECT METHOD [ARG].
	/// </summary>
	public static void Run(string[] parts)
	{
		switch (parts[0])
		{
			case "wait":
				float seconds;
				if (parts.Length != 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				{
					throw new ArgumentException("wait S");
				}
				Wait(seconds);
				break;
			case "key":
				if (parts.Length != 2 || parts[1] != "escape")
				{
					throw new ArgumentException("key escape");
				}
				EngineHost.PressKey(KeyCode.Escape);
				EngineHost.Step(FrameTime);
				break;
			case "swipe":
				if (parts.Length != 2)
				{
					throw new ArgumentException("swipe left|right|up|down");
				}
				Swipe(parts[1]);
				break;
			case "send":
				if (parts.Length < 3 || parts.Length > 4)
				{
					throw new ArgumentException("send OBJECT METHOD [ARG]");
				}
				Send(parts[1], parts[2], parts.Length == 4 ? parts[3] : null);
				break;
			default:
				throw new ArgumentException("unknown command " + parts[0]);
		}
	}

	public static void Wait(float seconds)
	{
		int frames = (int)Math.Round(seconds / FrameTime);
		for (int i = 0; i < frames; i++)
		{
			EngineHost.Step(FrameTime);
		}
	}

	/// <summary>
	/// A finger goes down, moves 20 px a frame twice in the direction, and lifts.
	/// </summary>
	public static void Swipe(string direction)
	{
		Vector2 delta;
		switch (direction)
		{
			case "left": delta = new Vector2(-20f, 0f); break;
			case "right": delta = new Vector2(20f, 0f); break;
			case "up": delta = new Vector2(0f, 20f); break;
			case "down": delta = new Vector2(0f, -20f); break;
			default: throw new ArgumentException("swipe left|right|up|down");
		}
		Vector2 position = new Vector2(240f, 400f);
		EngineHost.SetTouches(new Touch(0, position, Vector2.zero, TouchPhase.Began));
		EngineHost.Step(FrameTime);
		for (int i = 0; i < 2; i++)
		{
			position += delta;
			EngineHost.SetTouches(new Touch(0, position, delta, TouchPhase.Moved));
			EngineHost.Step(FrameTime);
		}
		EngineHost.SetTouches(new Touch(0, position, Vector2.zero, TouchPhase.Ended));
		EngineHost.Step(FrameTime);
	}

	/// <summary>
	/// What an NGUI button does on a click: the named object gets the method, with an int argument
	/// where it parses as one.
	/// </summary>
	public static void Send(string objectName, string method, string argument)
	{
		GameObject target = Find(objectName);
		if (target == null)
		{
			throw new ArgumentException("no active object named " + objectName);
		}
		int number;
		object value = argument;
		if (argument != null && int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
		{
			value = number;
		}
		EngineHost.SendMessage(target, method, value);
	}

	public static GameObject Find(string name)
	{
		GameObject found = null;
		foreach (GameObject go in EngineHost.AllObjects)
		{
			if (go.name == name && (found == null || (go.activeInHierarchy && !found.activeInHierarchy)))
			{
				found = go;
			}
		}
		return found;
	}
}

/// <summary>
/// Remembers each live object's active state and parent and each label's text, and prints what
/// changed: "+NAME" / "-NAME" for an object turned on or off (one turned off and on again counts as
/// turned on, a new object too, and a destroyed one as turned off, the top one of a new or
/// destroyed hierarchy only), and "label NAME: TEXT" for a label whose text changed.
/// </summary>
public class Watcher
{
	class Seen
	{
		public bool active;
		public int timesTurnedOn;
		// Compared by reference: a parent destroyed since still counts as one.
		public GameObject parent;
	}

	Dictionary<GameObject, Seen> objects = new Dictionary<GameObject, Seen>();
	readonly Dictionary<UILabel, string> texts = new Dictionary<UILabel, string>();

	/// <summary>
	/// Takes in a freshly built scene without printing it.
	/// </summary>
	public void Snapshot()
	{
		Compare(false);
	}

	public void PrintChanges()
	{
		Compare(true);
	}

	void Compare(bool print)
	{
		List<GameObject> all = new List<GameObject>(EngineHost.AllObjects);
		Dictionary<GameObject, Seen> now = new Dictionary<GameObject, Seen>();
		foreach (GameObject go in all)
		{
			Transform parent = go.transform.parent;
			now[go] = new Seen { active = go.activeSelf, timesTurnedOn = EngineHost.TimesTurnedOn(go), parent = parent != null ? parent.gameObject : null };
		}
		if (print)
		{
			foreach (KeyValuePair<GameObject, Seen> old in objects)
			{
				if (!now.ContainsKey(old.Key) && old.Value.active && ((object)old.Value.parent == null || now.ContainsKey(old.Value.parent)))
				{
					Console.WriteLine("-" + old.Key.name);
				}
			}
		}
		foreach (GameObject go in all)
		{
			Seen before;
			Seen seen = now[go];
			// Turned off and on again within the command counts as turned on.
			bool changed = objects.TryGetValue(go, out before)
				? before.active != seen.active || (seen.active && before.timesTurnedOn != seen.timesTurnedOn)
				: seen.active && ((object)seen.parent == null || objects.ContainsKey(seen.parent));
			if (print && changed)
			{
				Console.WriteLine((seen.active ? "+" : "-") + go.name);
			}

			UILabel label = go.GetComponent<UILabel>();
			if (label != null)
			{
				string old;
				string text = label.text ?? string.Empty;
				if (print && (texts.TryGetValue(label, out old) ? old != text : text.Length > 0))
				{
					Console.WriteLine("label " + go.name + ": " + text);
				}
				texts[label] = text;
			}
		}
		objects = now;
	}
}
