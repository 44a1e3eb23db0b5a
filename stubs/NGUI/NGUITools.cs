// Stand-in for NGUI's NGUITools: AddChild only. Not NGUI's code.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Makes a copy of prefab under parent: local position zero, local rotation identity, local
	/// scale one, on the parent's layer. Returns the copy.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject child = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if (child != null && parent != null)
		{
			Transform t = child.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			child.layer = parent.layer;
		}
		return child;
	}

	/// <summary>
	/// v kept in the 0 to 1 range (NaN gives 0); the widgets' values use it.
	/// </summary>
	internal static float ClampUnit(float v)
	{
		if (float.IsNaN(v) || v < 0f)
		{
			return 0f;
		}
		if (v > 1f)
		{
			return 1f;
		}
		return v;
	}
}
