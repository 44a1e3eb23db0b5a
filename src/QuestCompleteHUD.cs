using UnityEngine;
using System.Collections;

/// <summary>
/// Shows the "quest complete" banner for showTime seconds; given a quest number, its xp label
/// first shows that quest's xp.
/// </summary>
public class QuestCompleteHUD : MonoBehaviour
{
	/// <summary>
	/// A separate object from this one: this object stays active to run the timer.
	/// </summary>
	public GameObject banner;
	public ChangeLabelText xpLabel;
	public float showTime = 2.5f;
	
	#region Public Methods
	/// <summary>
	/// Quest 1 to 3. Its xp is read from PlayerPrefs Q1X..Q3X, which clearing a quest leaves in
	/// place.
	/// </summary>
	public void QuestComplete(int quest)
	{
		if (xpLabel != null)
		{
			xpLabel.SetLabelText(PlayerPrefs.GetInt("Q" + quest + "X") + " xp");
		}
		JustShow();
	}
	
	/// <summary>
	/// Shows the banner with whatever its labels already hold.
	/// </summary>
	public void JustShow()
	{
		StopAllCoroutines();
		StartCoroutine(CoShow());
	}
	#endregion
	
	IEnumerator CoShow()
	{
		banner.SetActive(true);
		yield return new WaitForSeconds(showTime);
		banner.SetActive(false);
	}
}
