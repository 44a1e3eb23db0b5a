// Stand-in for UnityEngine (Unity 4 API): the host's side of the engine, used only by the example
// and the tests (Unity has no such class). Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static Action<string> SceneLoader { get; set; }
		public static Action QuitHandler { get; set; }
		public static bool QuitRequested { get; internal set; }
		public static string CurrentScene { get; set; }

		// Every live GameObject (not a prefab template, not destroyed), in creation order.
		public static IEnumerable<GameObject> AllObjects => Engine.LiveObjects();

		// Destroys everything (live objects and prefabs) and resets Time, Input, the Resources
		// cache, PlayerPrefs' memory (reread from the file on next use) and the scene state.
		// SceneLoader, QuitHandler and the Random generator are kept.
		public static void Reset()
		{
			Engine.Reset();
			Time.Reset();
			Input.Reset();
			Resources.Clear();
			Shader.ClearCache();
			PlayerPrefs.Forget();
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			QuitRequested = false;
			CurrentScene = null;
		}

		// Between BeginScene and EndScene new objects and components get no messages; EndScene
		// then sends Awake and OnEnable, component by component in creation order.
		public static void BeginScene()
		{
			Engine.building = true;
		}

		public static void EndScene()
		{
			Engine.EndScene();
		}

		// Marks go and its descendants as a prefab template: no messages, physics or coroutines,
		// not in AllObjects. Instantiate gives live copies named "<name>(Clone)".
		public static void MakePrefab(GameObject go)
		{
			go.prefabRoot = true;
			Engine.Refresh(go);
		}

		public static void Step(float seconds)
		{
			Engine.Step(seconds);
		}

		public static void PressKey(KeyCode key)
		{
			Input.Press(key);
		}

		public static void SetTouches(params Touch[] touches)
		{
			Input.SetTouches(touches);
		}

		public static void Seed(int seed)
		{
			Random.Seed(seed);
		}

		// A vector property a script set on a material.
		public static Vector4 MaterialVector(Material material, string propertyName)
		{
			return material.GetVector(propertyName);
		}

		// How many bursts a legacy emitter has emitted since its particles were last cleared.
		public static int EmittedBursts(ParticleEmitter emitter)
		{
			return emitter.bursts;
		}

		// How many times SetActive turned go on: tells an object turned off and on again.
		public static int TimesTurnedOn(GameObject go)
		{
			return go.timesTurnedOn;
		}

		// What an NGUI button does on a click: calls method (public or private, with no parameter
		// or one) on every MonoBehaviour of go that has it. An int argument is converted for a
		// float parameter. Throws if no script on go has the method.
		public static void SendMessage(GameObject go, string method, object argument = null)
		{
			var calls = new List<(MonoBehaviour, MethodInfo, object[])>();
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed)
				{
					continue;
				}
				MethodInfo withArg = Engine.FindMethod(mb.GetType(), method, 1);
				MethodInfo noArg = Engine.FindMethod(mb.GetType(), method, 0);
				if (withArg != null && (argument != null || noArg == null))
				{
					calls.Add((mb, withArg, new[] { Convert(argument, withArg.GetParameters()[0].ParameterType) }));
				}
				else if (noArg != null)
				{
					calls.Add((mb, noArg, null));
				}
			}
			if (calls.Count == 0)
			{
				throw new InvalidOperationException("No script on '" + go.name + "' has a method " + method + ".");
			}
			Engine.Enter();
			try
			{
				foreach (var (mb, m, args) in calls)
				{
					Engine.Invoke(m, mb, args);
				}
			}
			finally
			{
				Engine.Exit();
			}
		}

		static object Convert(object argument, Type type)
		{
			if (argument == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type.IsInstanceOfType(argument))
			{
				return argument;
			}
			return System.Convert.ChangeType(argument, type, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
