// Stand-in for UnityEngine (Unity 4 API): Application, Time, Debug, Resources, Screen and Handheld.
// Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Application
	{
		// Ends the scene (every live object destroyed) and has EngineHost.SceneLoader build the
		// named one. Asked for by a script, it happens when the frame (or the host's call) ends.
		public static void LoadLevel(string name)
		{
			Engine.LoadLevel(name);
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
			EngineHost.QuitHandler?.Invoke();
		}
	}

	// time and deltaTime are scaled by timeScale; the host's Step gives the frame's length.
	public sealed class Time
	{
		internal static double now;
		static float scale = 1f;

		public static float time => (float)now;

		public static float deltaTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float timeScale
		{
			get => scale;
			set => scale = Math.Max(0f, value);
		}

		internal static void Advance(float seconds)
		{
			unscaledDeltaTime = seconds;
			deltaTime = seconds * scale;
			now += deltaTime;
		}

		internal static void Reset()
		{
			now = 0.0;
			scale = 1f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
		}
	}

	public sealed class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message == null ? "Null" : message.ToString());
		}
	}

	// Blank placeholders named after the last part of the path: a Texture, or an empty GameObject
	// template when typeof(GameObject) is asked for. The same path gives the same object.
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, typeof(Texture));

		public static Object Load(string path, Type systemTypeInstance)
		{
			bool wantsObject = systemTypeInstance == typeof(GameObject);
			string key = (wantsObject ? "GameObject:" : "Texture:") + path;
			if (cache.TryGetValue(key, out Object found) && found)
			{
				return found;
			}
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object made;
			if (wantsObject)
			{
				var go = new GameObject(name);
				go.prefabRoot = true;
				go.resourceAsset = true;
				made = go;
			}
			else
			{
				made = new Texture();
				made.name = name;
			}
			cache[key] = made;
			return made;
		}

		internal static void Clear()
		{
			cache.Clear();
		}
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class Screen
	{
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum AndroidActivityIndicatorStyle
	{
		DontShow = -1,
		Large = 0,
	}

	// State only: nothing is drawn.
	public sealed class Handheld
	{
		internal static bool activityIndicatorOn;
		internal static AndroidActivityIndicatorStyle activityIndicatorStyle = AndroidActivityIndicatorStyle.DontShow;

		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
		{
			activityIndicatorStyle = style;
		}

		public static void StartActivityIndicator()
		{
			activityIndicatorOn = true;
		}

		public static void StopActivityIndicator()
		{
			activityIndicatorOn = false;
		}
	}
}
