using UnityEngine;

/// <summary>
/// Main menu: closes the credits panel.
/// </summary>
public class MainMenuStart : MonoBehaviour
{
	public GameObject creditsGO;
	
	#region Public Methods
	public void CloseCredits()
	{
		creditsGO.SetActive(false);
	}
	#endregion
}
