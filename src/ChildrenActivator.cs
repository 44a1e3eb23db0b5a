/*
 * Activates every object in children whenever this component is enabled.
 */
using UnityEngine;

public class ChildrenActivator : MonoBehaviour 
{
	public GameObject[] children;

	void OnEnable()
	{
		for (int i = 0; i < children.Length; i++)
		{
			children[i].SetActive(true);
		}
	}
}
