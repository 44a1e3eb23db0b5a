// Stand-in for UnityEngine (Unity 4 API): the scene bookkeeping and frame loop behind EngineHost.
// Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Engine
	{
		static long serialCounter;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int callDepth;
		static string pendingLevel;

		internal static bool building;
		internal static bool inFrame;
		internal static long frame;

		internal static long NextSerial() => ++serialCounter;

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static void Register(Component c)
		{
			components.Add(c);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject go in objects)
			{
				if (!go.destroyed && !go.IsPrefab)
				{
					list.Add(go);
				}
			}
			return list;
		}

		// Components of type T on objects active in the running scene, in creation order.
		internal static List<T> Live<T>() where T : Component
		{
			var list = new List<T>();
			foreach (Component c in components)
			{
				if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy)
				{
					list.Add(t);
				}
			}
			return list;
		}

		#region Messages
		// A script method by name with the given number of parameters, private ones and base
		// classes included; null if the script has none.
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			if (methods.TryGetValue(key, out MethodInfo found))
			{
				return found;
			}
			for (Type t = type; t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == parameters)
					{
						found = m;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			methods[key] = found;
			return found;
		}

		internal static void Send(Component target, string message)
		{
			MethodInfo m = FindMethod(target.GetType(), message, 0);
			if (m != null)
			{
				Invoke(m, target, null);
			}
		}

		// Runs a script method; an exception is logged and the game goes on, as in Unity.
		internal static void Invoke(MethodInfo m, object target, object[] args)
		{
			Guarded(() =>
			{
				try
				{
					m.Invoke(target, args);
				}
				catch (TargetInvocationException e)
				{
					LogException(e.InnerException ?? e, target, m.Name);
				}
			});
		}

		static void LogException(Exception e, object target, string where)
		{
			Console.Error.WriteLine(e.GetType().Name + " in " + target.GetType().Name + "." + where + ": " + e.Message);
			Console.Error.WriteLine(e.StackTrace);
		}

		// A LoadLevel asked for by a script waits until the outermost call into the scripts ends
		// (or the frame ends).
		internal static void Enter()
		{
			callDepth++;
		}

		internal static void Exit()
		{
			callDepth--;
			if (callDepth == 0 && !inFrame && pendingLevel != null)
			{
				DoLoadLevel();
			}
		}

		static void Guarded(Action action)
		{
			Enter();
			try
			{
				action();
			}
			finally
			{
				Exit();
			}
		}
		#endregion

		#region Activation
		// Brings the components of root and its descendants up to date with their objects' state.
		internal static void Refresh(GameObject root)
		{
			if (building)
			{
				return;
			}
			var list = new List<Component>();
			Collect(root.transform, list);
			list.Sort((a, b) => a.serial.CompareTo(b.serial));
			Guarded(() =>
			{
				foreach (Component c in list)
				{
					RefreshComponent(c);
				}
			});
		}

		static void Collect(Transform t, List<Component> list)
		{
			list.AddRange(t.gameObject.components);
			for (int i = 0; i < t.childCount; i++)
			{
				Collect(t.GetChildAt(i), list);
			}
		}

		// Awake the first time the component is active in hierarchy; OnEnable / OnDisable as it
		// turns on / off; leaving the hierarchy ends its coroutines.
		internal static void RefreshComponent(Component c)
		{
			if (building || c.destroyed)
			{
				return;
			}
			bool wasLive = c.wasLive;
			bool live = c.gameObject.activeInHierarchy;
			if (live != c.wasLive)
			{
				c.wasLive = live;
				c.OnLiveChanged(live);
			}
			if (!(c is MonoBehaviour mb))
			{
				return;
			}
			if (live && !mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
				live = mb.gameObject.activeInHierarchy && !mb.destroyed;
			}
			bool on = live && mb.enabled;
			if (on && !mb.enabledSent)
			{
				mb.enabledSent = true;
				Send(mb, "OnEnable");
			}
			else if (!on && mb.enabledSent)
			{
				mb.enabledSent = false;
				Send(mb, "OnDisable");
			}
			if (wasLive && !mb.gameObject.activeInHierarchy)
			{
				StopCoroutines(mb);
			}
		}

		internal static void EndScene()
		{
			building = false;
			Guarded(() =>
			{
				foreach (Component c in components.ToArray())
				{
					RefreshComponent(c);
				}
			});
		}
		#endregion

		#region Destroy
		internal static void DestroyGameObject(GameObject go)
		{
			var list = new List<Component>();
			Collect(go.transform, list);
			list.Sort((a, b) => a.serial.CompareTo(b.serial));
			Guarded(() =>
			{
				foreach (Component c in list)
				{
					Shutdown(c);
				}
				foreach (Component c in list)
				{
					c.destroyed = true;
					c.gameObject.destroyed = true;
				}
				go.destroyed = true;
				go.transform.AttachTo(null);
			});
		}

		internal static void DestroyComponent(Component c)
		{
			if (c is Transform)
			{
				return;
			}
			Guarded(() =>
			{
				Shutdown(c);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			});
		}

		static void Shutdown(Component c)
		{
			if (c.destroyed)
			{
				return;
			}
			if (c.wasLive)
			{
				c.wasLive = false;
				c.OnLiveChanged(false);
			}
			if (c is MonoBehaviour mb)
			{
				if (mb.enabledSent)
				{
					mb.enabledSent = false;
					Send(mb, "OnDisable");
				}
				if (mb.awoken)
				{
					Send(mb, "OnDestroy");
				}
				StopCoroutines(mb);
			}
		}

		// Ends the scene: every live object goes; host prefabs too when asked; Resources' cached
		// templates only when everything goes.
		internal static void DestroyAll(bool prefabs, bool everything)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || go.transform.parent != null)
				{
					continue;
				}
				bool keep = go.IsPrefab && (!prefabs || (go.resourceAsset && !everything));
				if (!keep)
				{
					DestroyGameObject(go);
				}
			}
			foreach (Coroutine co in coroutines)
			{
				co.done = true;
			}
			coroutines.Clear();
			Physics.ClearPairs();
			Compact();
		}

		static void Compact()
		{
			objects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);
			coroutines.RemoveAll(co => co.done);
		}
		#endregion

		#region Coroutines
		internal static void StartCoroutine(Coroutine co)
		{
			coroutines.Add(co);
			Advance(co);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
			{
				if (co.owner == (object)owner)
				{
					co.done = true;
				}
			}
		}

		static void Advance(Coroutine co)
		{
			bool more;
			Enter();
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e, co.owner, "coroutine");
				more = false;
			}
			if (!more)
			{
				co.done = true;
			}
			else if (!co.done)
			{
				object y = co.routine.Current;
				co.yieldFrame = frame;
				co.resumeTime = y is WaitForSeconds w ? Time.now + w.seconds : 0.0;
				co.waitFor = y as Coroutine;
			}
			Exit();
		}

		// Every wait lasts at least one frame; a WaitForSeconds ends once Time.time reaches its
		// end (with 1e-5 s of slack for rounding in the summed frame times).
		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || frame <= co.yieldFrame || Time.now < co.resumeTime - 1e-5)
				{
					continue;
				}
				if (co.waitFor != null && !co.waitFor.done)
				{
					continue;
				}
				Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}
		#endregion

		#region Frame
		// One frame: Start for new scripts, Update, coroutines, animations, LateUpdate, triggers;
		// then a LoadLevel asked for during the frame.
		internal static void Step(float seconds)
		{
			if (building)
			{
				throw new InvalidOperationException("EngineHost.Step called between BeginScene and EndScene.");
			}
			frame++;
			Time.Advance(seconds);
			Input.BeginFrame();
			inFrame = true;
			try
			{
				Component[] snapshot = components.ToArray();
				foreach (Component c in snapshot)
				{
					if (c is MonoBehaviour mb && !mb.started && Runs(mb))
					{
						mb.started = true;
						Send(mb, "Start");
					}
				}
				SendToStarted(snapshot, "Update");
				RunCoroutines();
				foreach (Component c in snapshot)
				{
					if (c is Animation a && !a.destroyed && a.enabled && a.gameObject.activeInHierarchy)
					{
						a.Advance(Time.deltaTime);
					}
				}
				SendToStarted(snapshot, "LateUpdate");
				Physics.FireTriggers();
			}
			finally
			{
				inFrame = false;
				Input.EndFrame();
			}
			Compact();
			if (pendingLevel != null && callDepth == 0)
			{
				DoLoadLevel();
			}
		}

		static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

		static void SendToStarted(Component[] snapshot, string message)
		{
			foreach (Component c in snapshot)
			{
				if (c is MonoBehaviour mb && mb.started && Runs(mb))
				{
					Send(mb, message);
				}
			}
		}

		internal static void LoadLevel(string name)
		{
			pendingLevel = name;
			if (callDepth == 0 && !inFrame)
			{
				DoLoadLevel();
			}
		}

		static void DoLoadLevel()
		{
			string name = pendingLevel;
			pendingLevel = null;
			DestroyAll(true, false);
			EngineHost.CurrentScene = name;
			EngineHost.SceneLoader?.Invoke(name);
		}

		internal static void Reset()
		{
			DestroyAll(true, true);
			objects.Clear();
			components.Clear();
			building = false;
			inFrame = false;
			callDepth = 0;
			pendingLevel = null;
		}
		#endregion
	}
}
