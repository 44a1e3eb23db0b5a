// Stand-in for NGUI's UISlider: value only, kept in the 0 to 1 range. Not NGUI's code.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	private float sliderFill;

	/// <summary>
	/// How full the slider is, from 0 to 1; values outside are clamped.
	/// </summary>
	public float value
	{
		get
		{
			return sliderFill;
		}
		set
		{
			sliderFill = NGUITools.ClampUnit(value);
		}
	}
}
