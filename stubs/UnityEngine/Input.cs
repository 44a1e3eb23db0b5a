// Stand-in for UnityEngine (Unity 4 API): keys and touches, as the host sets them for a frame.
// Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.deltaPosition = deltaPosition;
			this.phase = phase;
		}

		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	// What the host pressed or touched before a Step holds during that Step only.
	public sealed class Input
	{
		static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static Touch[] pendingTouches = new Touch[0];
		static Touch[] touches = new Touch[0];

		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

		public static int touchCount => touches.Length;

		public static Touch GetTouch(int index) => touches[index];

		internal static void Press(KeyCode key)
		{
			pendingKeys.Add(key);
		}

		internal static void SetTouches(Touch[] value)
		{
			pendingTouches = value == null ? new Touch[0] : (Touch[])value.Clone();
		}

		internal static void BeginFrame()
		{
			keys.Clear();
			keys.UnionWith(pendingKeys);
			pendingKeys.Clear();
			touches = pendingTouches;
			pendingTouches = new Touch[0];
		}

		internal static void EndFrame()
		{
			keys.Clear();
			touches = new Touch[0];
		}

		internal static void Reset()
		{
			pendingKeys.Clear();
			pendingTouches = new Touch[0];
			EndFrame();
		}
	}
}
