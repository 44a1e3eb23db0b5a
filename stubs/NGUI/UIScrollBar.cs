// Stand-in for NGUI's UIScrollBar: value only, kept in the 0 to 1 range. Not NGUI's code.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	private float scrollPosition;

	/// <summary>
	/// The scroll position, from 0 to 1; values outside are clamped.
	/// </summary>
	public float value
	{
		get
		{
			return scrollPosition;
		}
		set
		{
			scrollPosition = NGUITools.ClampUnit(value);
		}
	}
}
