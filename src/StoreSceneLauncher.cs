/*
 * Runs the sheet prompt transition into the store. StoreScenePending activates this object, plays
 * the prompt forward with a sound, and after 0.65 seconds Update stops the menu's coroutines and
 * launches the store scene. StartFromStore plays the prompt reversed and deactivates it.
 */
using UnityEngine;
using System.Collections;

public class StoreSceneLauncher : MonoBehaviour 
{
	public ButtonFunctions bf; 
	public MainMenuStart menuStart;
	public PromptAnim sheetPromptAnim;
	bool storeScenePending = false;
	bool ready = false;

	void Update ()
	{
		if (storeScenePending && ready)
		{
			menuStart.StopAllCoroutines();
			bf.LaunchStoreSceneNoLoading();
		}
	}

	public void StoreScenePending()
	{
		storeScenePending = true;
		// Activated before StartCoroutine because Unity cannot start a coroutine on an inactive
		// object.
		gameObject.SetActive(true);
		sheetPromptAnim.SetAnimSpeed(1.0f);
		sheetPromptAnim.PlayForward();
		AudioController.Play("PaperRipSound");
		StartCoroutine(CoCutscene());
	}

	IEnumerator CoCutscene()
	{
		yield return new WaitForSeconds(0.65f);
		ready = true;
	}

	public void StartFromStore()
	{
		gameObject.SetActive(true);
		sheetPromptAnim.SetAnimSpeed(1.4f);
		sheetPromptAnim.PlayReverseAndDeactivate();
	}
}
