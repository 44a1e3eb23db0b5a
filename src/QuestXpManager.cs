using UnityEngine;

/// <summary>
/// The XP panel of the results screen, hidden while the first-run tutorial has no quests.
/// </summary>
public class QuestXpManager : MonoBehaviour
{
	#region Public Methods
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
	}
	#endregion
}
