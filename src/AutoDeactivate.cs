/*
 * Each time this object is enabled, every object in autoDeactivateWhat is switched off.
 */
using UnityEngine;

public class AutoDeactivate : MonoBehaviour
{
	public GameObject[] autoDeactivateWhat;
	
	#region Unity Methods
	void OnEnable()
	{
		for (int i = 0; i < autoDeactivateWhat.Length; i++)
		{
			autoDeactivateWhat[i].SetActive(false);
		}
	}
	#endregion
}
