// Stand-in for NGUI's TweenAlpha: from, to, duration, value, PlayForward, PlayReverse. Not NGUI's code.
using UnityEngine;

/// <summary>
/// Moves an alpha between from (factor 0) and to (factor 1) over duration seconds, and puts it on
/// the UISprite of its object (its colour's alpha) or, if there is none, on its UIPanel.
/// As in NGUI, the component plays while it is enabled and turns itself off when it reaches the
/// end it is heading for; PlayForward / PlayReverse set the direction and turn it on, going on
/// from where it is. It runs on unscaled time (Time.unscaledDeltaTime), as UI tweens do: the
/// scripts pause with Time.timeScale = 0.00001 (the quit prompt's dark tween plays over the pause
/// menu) and slow the tutorial to 0.05 while its buttons fade in.
/// </summary>
public class TweenAlpha : MonoBehaviour
{
	public float from = 0f;
	public float to = 1f;
	public float duration = 1f;

	private float factor;
	private int direction = 1;

	/// <summary>
	/// The alpha the tween is at: from + (to - from) * factor.
	/// </summary>
	public float value
	{
		get
		{
			return from + (to - from) * factor;
		}
	}

	/// <summary>
	/// Plays towards to from where the tween is.
	/// </summary>
	public void PlayForward()
	{
		direction = 1;
		enabled = true;
	}

	/// <summary>
	/// Plays back towards from from where the tween is.
	/// </summary>
	public void PlayReverse()
	{
		direction = -1;
		enabled = true;
	}

	void Update()
	{
		float step = duration > 0f ? Time.unscaledDeltaTime / duration : 1f;
		factor = NGUITools.ClampUnit(factor + direction * step);
		// Float steps of a frame may stop a hair short of the end: snap so that duration seconds
		// of frames finish the tween.
		if (factor > 0.9999f)
		{
			factor = 1f;
		}
		else if (factor < 0.0001f)
		{
			factor = 0f;
		}
		ApplyAlpha(value);
		if ((direction > 0 && factor >= 1f) || (direction < 0 && factor <= 0f))
		{
			enabled = false;
		}
	}

	private void ApplyAlpha(float alpha)
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null)
		{
			Color c = sprite.color;
			c.a = alpha;
			sprite.color = c;
			return;
		}
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.alpha = alpha;
		}
	}
}
