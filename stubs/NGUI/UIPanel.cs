// Stand-in for NGUI's UIPanel: alpha only, kept in the 0 to 1 range. Not NGUI's code.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	private float panelAlpha = 1f;

	/// <summary>
	/// The opacity of everything the panel draws, from 0 to 1; values outside are clamped.
	/// </summary>
	public float alpha
	{
		get
		{
			return panelAlpha;
		}
		set
		{
			panelAlpha = NGUITools.ClampUnit(value);
		}
	}
}
