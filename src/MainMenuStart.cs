using UnityEngine;

/// <summary>
/// Main menu: starts the menu music, plays the store's sheet back when the menu opens after the
/// store, and closes the credits panel.
/// </summary>
public class MainMenuStart : MonoBehaviour
{
	/// <summary>
	/// Set by MenuSceneLauncher when the store loads the menu.
	/// </summary>
	public static bool fromStore = false;
	
	public GameObject creditsGO;
	public StoreSceneLauncher storeSceneLauncher;
	
	#region Unity Methods
	void Start()
	{
		if (AudioEnabledManager.Instance.IsAudioMusicEnabled())
		{
			AudioController.PlayMusic("MenuTheme");
		}
		if (fromStore)
		{
			fromStore = false;
			storeSceneLauncher.StartFromStore();
		}
	}
	#endregion
	
	#region Public Methods
	public void CloseCredits()
	{
		creditsGO.SetActive(false);
	}
	#endregion
}
