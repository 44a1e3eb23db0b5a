using UnityEngine;

/// <summary>
/// Shows and hides the pause menu of the game scene.
/// </summary>
public class HudManager : MonoBehaviour
{
	public static HudManager Instance;
	
	public GameObject pauseMenu;
	
	#region Unity Methods
	void Awake()
	{
		Instance = this;
	}
	#endregion
	
	#region Public Methods
	public void ShowPauseMenu()
	{
		pauseMenu.SetActive(true);
	}
	
	public void HidePauseMenu()
	{
		pauseMenu.SetActive(false);
	}
	#endregion
}
