// Stand-in for UnityEngine (Unity 4 API): game objects. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly long serial;
		internal bool prefabRoot;
		// A template made by Resources.Load: survives scene loads.
		internal bool resourceAsset;
		bool active = true;
		// How many times SetActive turned it on.
		internal int timesTurnedOn;
		Transform ownTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			serial = Engine.NextSerial();
			Engine.Register(this);
			ownTransform = new Transform();
			ownTransform.Attach(this);
		}

		public Transform transform => ownTransform;

		public bool activeSelf => active;

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed)
				{
					return false;
				}
				for (Transform t = ownTransform; t != null; t = t.parent)
				{
					if (!t.gameObject.active || t.gameObject.prefabRoot)
					{
						return false;
					}
				}
				return true;
			}
		}

		// Part of a prefab template made by the host: kept out of the running scene.
		internal bool IsPrefab
		{
			get
			{
				for (Transform t = ownTransform; t != null; t = t.parent)
				{
					if (t.gameObject.prefabRoot)
					{
						return true;
					}
				}
				return false;
			}
		}

		public Animation animation => GetComponent<Animation>();

		public void SetActive(bool value)
		{
			if (destroyed || active == value)
			{
				return;
			}
			active = value;
			if (value)
			{
				timesTurnedOn++;
			}
			Engine.Refresh(this);
		}

		internal void SetActiveQuiet(bool value)
		{
			active = value;
		}

		public bool CompareTag(string tag) => this.tag == tag;

		// The first component that is a T (subclasses and interfaces count).
		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T found && !c.destroyed)
				{
					return found;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

		// Adding to a live object sends Awake and OnEnable at once (deferred while a scene is being
		// built); Start comes before its first Update.
		internal Component AddComponent(Type type)
		{
			if (type == typeof(Transform))
			{
				return ownTransform;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.type) == null)
				{
					AddComponent(req.type);
				}
			}
			var c = (Component)Activator.CreateInstance(type);
			c.Attach(this);
			Engine.RefreshComponent(c);
			return c;
		}
	}
}
