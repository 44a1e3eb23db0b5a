// Stand-in for UnityEngine (Unity 4 API): colliders, ray casts and trigger events. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Every collider is an axis-aligned box in world space: its local box moved by the transform's
	// world position and lossy scale, and turned by the world rotation rounded to 90-degree steps.
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		internal abstract void LocalBox(out Vector3 center, out Vector3 halfSize);

		internal void WorldBox(out Vector3 min, out Vector3 max)
		{
			LocalBox(out Vector3 center, out Vector3 half);
			Transform t = transform;
			Vector3 c = t.TransformPoint(center);
			Vector3 s = t.lossyScale;
			half = new Vector3(Math.Abs(half.x * s.x), Math.Abs(half.y * s.y), Math.Abs(half.z * s.z));
			// Each local axis goes to the free world axis nearest to where the rotation turns it.
			double[,] m = t.rotation.Matrix();
			var e = new float[3];
			var used = new bool[3];
			for (int j = 0; j < 3; j++)
			{
				int best = -1;
				for (int i = 0; i < 3; i++)
				{
					if (!used[i] && (best < 0 || Math.Abs(m[i, j]) > Math.Abs(m[best, j])))
					{
						best = i;
					}
				}
				used[best] = true;
				e[best] = half[j];
			}
			Vector3 extent = new Vector3(e[0], e[1], e[2]);
			min = c - extent;
			max = c + extent;
		}

		// Enabled and on an object in the running scene.
		internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			half = size * 0.5f;
		}
	}

	public sealed class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// The axis of the height: 0 x, 1 y, 2 z.
		public int direction { get; set; } = 1;

		internal override void LocalBox(out Vector3 c, out Vector3 half)
		{
			c = center;
			float along = Math.Max(height * 0.5f, radius);
			half = new Vector3(direction == 0 ? along : radius, direction == 1 ? along : radius, direction == 2 ? along : radius);
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public struct LayerMask
	{
		int mask;

		public static implicit operator int(LayerMask m) => m.mask;

		public static implicit operator LayerMask(int m) => new LayerMask { mask = m };
	}

	public sealed class Physics
	{
		// Every layer but 2 (Ignore Raycast).
		public const int DefaultRaycastLayers = ~4;

		static HashSet<(GameObject, Collider)> overlapping = new HashSet<(GameObject, Collider)>();
		static readonly Dictionary<Type, MethodInfo> triggerMethods = new Dictionary<Type, MethodInfo>();

		// The nearest enabled collider of an active object, in the mask, that the ray enters
		// within maxDistance. Triggers count; a collider the ray starts inside does not.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
			{
				return false;
			}
			float best = float.PositiveInfinity;
			foreach (Collider c in Engine.Live<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				c.WorldBox(out Vector3 min, out Vector3 max);
				if (Enter(origin, dir, min, max, out float t) && t <= maxDistance && t < best)
				{
					best = t;
					hitInfo = new RaycastHit { collider = c, point = origin + dir * t, distance = t };
				}
			}
			return hitInfo.collider != null;
		}

		// Whether such a collider lies between start and end.
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) => Raycast(start, end - start, out RaycastHit hit, (end - start).magnitude, layerMask);

		// Where the ray from outside enters the box (slab method).
		static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float enter)
		{
			float tNear = float.NegativeInfinity;
			float tFar = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < min[i] || o[i] > max[i])
					{
						enter = 0f;
						return false;
					}
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i];
				float t2 = (max[i] - o[i]) / d[i];
				tNear = Math.Max(tNear, Math.Min(t1, t2));
				tFar = Math.Min(tFar, Math.Max(t1, t2));
			}
			enter = tNear;
			return tNear <= tFar && tNear >= 0f;
		}

		static bool Overlap(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax)
		{
			return aMin.x < bMax.x && aMax.x > bMin.x && aMin.y < bMax.y && aMax.y > bMin.y
				&& aMin.z < bMax.z && aMax.z > bMin.z;
		}

		// After LateUpdate: each active object whose scripts have OnTriggerEnter(Collider) gets it
		// once for each collider of another object (not one of its descendants) that has started
		// to overlap one of its own colliders since the last frame. No Rigidbody or isTrigger is
		// needed. Disabled scripts get it too, as in Unity.
		internal static void FireTriggers()
		{
			List<Collider> colliders = Engine.Live<Collider>();
			colliders.RemoveAll(c => !c.enabled);
			var boxes = new Dictionary<Collider, (Vector3, Vector3)>();
			foreach (Collider c in colliders)
			{
				c.WorldBox(out Vector3 min, out Vector3 max);
				boxes[c] = (min, max);
			}
			var now = new HashSet<(GameObject, Collider)>();
			var events = new List<(GameObject, Collider)>();
			var receivers = new List<GameObject>();
			foreach (Collider c in colliders)
			{
				if (!receivers.Contains(c.gameObject) && HasReceiver(c.gameObject))
				{
					receivers.Add(c.gameObject);
				}
			}
			foreach (GameObject go in receivers)
			{
				List<Collider> own = colliders.FindAll(c => c.gameObject == go);
				foreach (Collider other in colliders)
				{
					if (IsInside(other.transform, go.transform))
					{
						continue;
					}
					(Vector3 oMin, Vector3 oMax) = boxes[other];
					foreach (Collider mine in own)
					{
						if (Overlap(boxes[mine].Item1, boxes[mine].Item2, oMin, oMax))
						{
							now.Add((go, other));
							if (!overlapping.Contains((go, other)))
							{
								events.Add((go, other));
							}
							break;
						}
					}
				}
			}
			overlapping = now;
			foreach ((GameObject go, Collider other) in events)
			{
				if (!go.activeInHierarchy || !other.Live)
				{
					continue;
				}
				foreach ((MonoBehaviour mb, MethodInfo m) in Receivers(go))
				{
					Engine.Invoke(m, mb, new object[] { other });
				}
			}
		}

		static bool IsInside(Transform t, Transform root)
		{
			for (; t != null; t = t.parent)
			{
				if (t == root)
				{
					return true;
				}
			}
			return false;
		}

		static bool HasReceiver(GameObject go)
		{
			foreach (Component c in go.components)
			{
				if (c is MonoBehaviour mb && TriggerMethod(mb) != null)
				{
					return true;
				}
			}
			return false;
		}

		static List<(MonoBehaviour, MethodInfo)> Receivers(GameObject go)
		{
			var list = new List<(MonoBehaviour, MethodInfo)>();
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb && TriggerMethod(mb) != null)
				{
					list.Add((mb, TriggerMethod(mb)));
				}
			}
			return list;
		}

		// OnTriggerEnter(Collider) of the script's class, or null.
		static MethodInfo TriggerMethod(MonoBehaviour mb)
		{
			if (mb.destroyed)
			{
				return null;
			}
			if (!triggerMethods.TryGetValue(mb.GetType(), out MethodInfo m))
			{
				m = Engine.FindMethod(mb.GetType(), "OnTriggerEnter", 1);
				if (m != null && m.GetParameters()[0].ParameterType != typeof(Collider))
				{
					m = null;
				}
				triggerMethods[mb.GetType()] = m;
			}
			return m;
		}

		internal static void ClearPairs()
		{
			overlapping.Clear();
		}
	}
}
