// Stand-in for UnityEngine (Unity 4 API): the base Object, Instantiate and Destroy. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Base object that treats a destroyed object as null, plus Instantiate, which copies a whole
	/// GameObject hierarchy and points the copies' fields at their counterparts, and Destroy, which
	/// shuts components down.
	/// </summary>
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get => objectName;
			set => objectName = value;
		}

		// A destroyed object compares equal to null, as in Unity.
		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a;
			bool bNull = !b;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Reference equality only, so a destroyed object's Equals(null) gives false here, unlike
		/// Unity, where Equals also treats destroyed objects as null.
		/// </summary>
		public override bool Equals(object other) => ReferenceEquals(this, other);

		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);

		// Takes effect at once: afterwards the object compares equal to null.
		public static void Destroy(Object obj)
		{
			// Unity delays the real destruction until after the current Update loop; this stub
			// destroys at once, so OnDisable and OnDestroy run inside this call.
			if (!obj)
			{
				return;
			}
			if (obj is GameObject go)
			{
				Engine.DestroyGameObject(go);
			}
			else if (obj is Component c)
			{
				Engine.DestroyComponent(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		internal Object ShallowCopy() => (Object)MemberwiseClone();

		// Called on a fresh shallow copy made by Instantiate, to unshare engine state.
		internal virtual void OnCloned()
		{
		}
	}

	// Copies a GameObject hierarchy for Instantiate.
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if (original is Component comp)
			{
				source = comp.gameObject;
			}
			if (source == null)
			{
				Object copy = original.ShallowCopy();
				copy.OnCloned();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<Object, Object>();
			var originals = new List<Component>();
			GameObject root = CopyObjects(source, null, map, originals);
			root.name = source.name + "(Clone)";
			Transform t = root.transform;
			t.localPosition = position ?? source.transform.position;
			t.localRotation = rotation ?? source.transform.rotation;
			t.localScale = source.transform.localScale;

			// Components are made in the order the originals were made.
			originals.Sort((a, b) => a.serial.CompareTo(b.serial));
			var copies = new List<Component>();
			foreach (Component c in originals)
			{
				// MemberwiseClone copies every field, private and non-serialized ones included,
				// unlike Unity, which copies only serialized fields.
				Component copy = (Component)c.ShallowCopy();
				copy.Attach((GameObject)map[c.gameObject]);
				copy.OnCloned();
				map[c] = copy;
				copies.Add(copy);
			}
			foreach (Component copy in copies)
			{
				Repoint(copy, map);
			}
			Engine.Refresh(root);
			return map[original];
		}

		static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> originals)
		{
			var go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.SetActiveQuiet(source.activeSelf);
			Transform t = go.transform;
			Transform st = source.transform;
			if (parent != null)
			{
				t.AttachTo(parent);
			}
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			map[source] = go;
			map[st] = t;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					originals.Add(c);
				}
			}
			for (int i = 0; i < st.childCount; i++)
			{
				CopyObjects(st.GetChildAt(i).gameObject, t, map, originals);
			}
			return go;
		}

		// Fields of the copy that point into the original hierarchy are moved to the copy's
		// counterparts. Arrays and List<> fields are copied, so the original's stay untouched.
		static void Repoint(Component copy, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(copy.GetType()))
			{
				object value = f.GetValue(copy);
				if (value is Object o)
				{
					if (map.TryGetValue(o, out Object mapped))
					{
						f.SetValue(copy, mapped);
					}
				}
				else if (value is Array array)
				{
					Array fresh = (Array)array.Clone();
					if (fresh.Rank == 1)
					{
						for (int i = 0; i < fresh.Length; i++)
						{
							if (fresh.GetValue(i) is Object e && map.TryGetValue(e, out Object mapped))
							{
								fresh.SetValue(mapped, i);
							}
						}
					}
					f.SetValue(copy, fresh);
				}
				else if (value is IList list && value.GetType().IsGenericType
					&& value.GetType().GetGenericTypeDefinition() == typeof(List<>))
				{
					IList fresh = (IList)Activator.CreateInstance(value.GetType());
					foreach (object e in list)
					{
						fresh.Add(e is Object eo && map.TryGetValue(eo, out Object mapped) ? mapped : e);
					}
					f.SetValue(copy, fresh);
				}
			}
		}

		// Instance fields of the scripts' own classes (UnityEngine's classes are skipped).
		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
			{
				return fields;
			}
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
			{
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	// AddComponent adds the required component first when the object lacks it.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;

		public RequireComponent(Type requiredComponent)
		{
			type = requiredComponent;
		}
	}
}
