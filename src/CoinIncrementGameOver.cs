using UnityEngine;
using System.Collections;

/// <summary>
/// Counts the game-over coins label up from the coins held before the run to the new total.
/// </summary>
public class CoinIncrementGameOver : MonoBehaviour
{
	public ChangeLabelText coinsLabel;
	/// <summary>
	/// Seconds before the count starts, and seconds it takes.
	/// </summary>
	public float startDelay = 0.5f;
	public float duration = 1.5f;
	
	#region Public Methods
	public void StartCounting(int total, int increment)
	{
		StopAllCoroutines();
		StartCoroutine(CoCount(total, increment));
	}
	#endregion
	
	IEnumerator CoCount(int total, int increment)
	{
		coinsLabel.SetLabelText(total.ToString());
		yield return new WaitForSeconds(startDelay);
		float elapsed = 0f;
		while (elapsed < duration)
		{
			coinsLabel.SetLabelText((total + (int)(increment * (elapsed / duration))).ToString());
			yield return null;
			elapsed += Time.deltaTime;
		}
		coinsLabel.SetLabelText((total + increment).ToString());
	}
}
