using UnityEngine;
using System.Collections;

/// <summary>
/// Fades a material's alpha from 1 to 0 over duration seconds (the katana slash).
/// </summary>
public class FadeMaterial : MonoBehaviour
{
	public Material material;
	public float duration = 0.3f;
	
	#region Public Methods
	/// <summary>
	/// Restarts from full alpha if a fade is already running.
	/// </summary>
	public void Fade()
	{
		StopAllCoroutines();
		StartCoroutine(CoFade());
	}
	#endregion
	
	IEnumerator CoFade()
	{
		float elapsed = 0f;
		SetAlpha(1f);
		while (elapsed < duration)
		{
			yield return null;
			elapsed += Time.deltaTime;
			SetAlpha(1f - Mathf.Clamp01(elapsed / duration));
		}
		SetAlpha(0f);
	}
	
	private void SetAlpha(float alpha)
	{
		Color c = material.color;
		c.a = alpha;
		material.color = c;
	}
}
