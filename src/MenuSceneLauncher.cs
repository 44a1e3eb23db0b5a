using UnityEngine;
using System.Collections;

/// <summary>
/// Store side of StoreSceneLauncher: plays the sheet animation, then loads the main menu.
/// </summary>
public class MenuSceneLauncher : MonoBehaviour
{
	public ButtonFunctions bf;
	public PromptAnim sheetPromptAnim;
	bool menuScenePending = false;
	bool ready = false;
	
	#region Unity Methods
	void Update()
	{
		if (menuScenePending && ready)
		{
			MainMenuStart.fromStore = true;
			bf.LaunchMainMenuSceneNoLoading();
		}
	}
	#endregion
	
	#region Public Methods
	public void MenuScenePending()
	{
		menuScenePending = true;
		gameObject.SetActive(true);
		sheetPromptAnim.SetAnimSpeed(1.0f);
		sheetPromptAnim.PlayForward();
		AudioController.Play("PaperRipSound");
		// The main menu loads 0.65 s later, once the rip animation has begun.
		StartCoroutine(CoCutscene());
	}
	#endregion
	
	IEnumerator CoCutscene()
	{
		yield return new WaitForSeconds(0.65f);
		ready = true;
	}
}
