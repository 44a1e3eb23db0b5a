/*
 * Handles the Escape key on the menu in a fixed order of checks. If the credits panel is open and
 * the one-second cooldown has run out, it closes credits and re-arms the buttons. Otherwise, the
 * first press opens the quit prompt and locks the four menu buttons, and a press while the prompt
 * shows plays the yes animation and quits.
 */
using UnityEngine;
using System.Collections;

public class InputMenu : MonoBehaviour {
	public GameObject promptQuit;
	public PromptAnim promptAnim;
	public ButtonFunctions bfButtonMenu1;
	public ButtonFunctions bfButtonMenu2;
	public ButtonFunctions bfButtonMenu3;
	public ButtonFunctions bfButtonMenu4;
	public GameObject rootSprite;
	public ButtonFunctions bfRoot;
	public Animation yesAnim;
	public GameObject creditsGO;
	public MainMenuStart mainMenuSart;
	public ButtonAutoDisabler[] bAutoDisablers;
	/// <summary>
	/// Seconds left before Escape may close credits again. While it is above zero, Escape with
	/// credits open takes the quit-prompt branch instead.
	/// </summary>
	private float timer;
	
	// Update is called once per frame
	void Update () {
		if(timer>0){
			timer-=Time.deltaTime;
		}
		if(Input.GetKeyDown(KeyCode.Escape)){
			if (creditsGO.activeInHierarchy && timer <= 0){
				timer=1;
				mainMenuSart.CloseCredits();
				// Only element 0 gets AutoDisableCollider and the rest get DisableTime, so the
				// array needs at least one entry.
				bAutoDisablers[0].AutoDisableCollider();
				for(int i=1;i<bAutoDisablers.Length;i++){
					bAutoDisablers[i].DisableTime();
				}
				if (AudioEnabledManager.Instance.IsAudioFxEnabled()){
				AudioController.Play("Button");
				AudioController.Play("PageFlip");
				}
			}
			else
			{
				if(!promptQuit.activeInHierarchy){
					promptQuit.SetActive(true);
					promptAnim.PlayForward();
					bfButtonMenu1.DisableCollider();
					bfButtonMenu2.DisableCollider();
					bfButtonMenu3.DisableCollider();
					bfButtonMenu4.DisableCollider();
					rootSprite.SetActive(true);
					bfRoot.DarkenButton();
				}
				else{
					if (AudioEnabledManager.Instance.IsAudioFxEnabled()){
					AudioController.Play("Button");
					}
					StartCoroutine(CoQuit());
				}
			}
		}
	}
	
	/// <summary>
	/// Gives the yes animation 0.3 seconds before QuitApp is called.
	/// </summary>
	IEnumerator CoQuit(){
		yesAnim.enabled = true;
		yesAnim.Play();
		yield return new WaitForSeconds(0.3f);
		bfButtonMenu1.QuitApp();
	}
}
