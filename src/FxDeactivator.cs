using UnityEngine;

/// <summary>
/// Turns an item's effect objects off, e.g. the glow of a lane-lock item placed by bad luck.
/// </summary>
public class FxDeactivator : MonoBehaviour
{
	public GameObject[] fxObjects;
	
	#region Public Methods
	public void DeactivateFX()
	{
		for (int i = 0; i < fxObjects.Length; i++)
		{
			fxObjects[i].SetActive(false);
		}
	}
	#endregion
}
