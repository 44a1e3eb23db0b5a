/*
 * On every enable, turns autoActivateWhat off when autoDeactivateInTutorial is set and
 * PathGenerator reports an active tutorial; otherwise turns it on.
 */
using UnityEngine;

public class AutoActivate : MonoBehaviour
{
	public GameObject autoActivateWhat;
	public bool autoDeactivateInTutorial;
	
	#region Unity Methods
	void OnEnable()
	{
		if (autoDeactivateInTutorial && PathGenerator.Instance.IsTutorialActive())
		{
			autoActivateWhat.SetActive(false);
		}
		else
		{
			autoActivateWhat.SetActive(true);
		}
	}
	#endregion
}
