/*
 * Runs the options scene. Start plays the camera, character and panel clips forward and matches
 * the crossed-out icons to the saved audio settings. The ChangeTo methods swap between the cowboy
 * and ninja models with an effect and sound, and the toggles flip and persist FX and music.
 * Leaving plays the same clips backwards, restores the ninja and loads the main menu after 1.1
 * seconds. myAnimation follows the shown model so AttackAnim picks the right clip.
 */
using UnityEngine;
using System.Collections;

public class OptionsControl : MonoBehaviour {
	public GameObject cowboyPrefab;
	public GameObject ninjaPrefab;
	public Animation animNinja;
	public Animation animCowboy;
	public Animation camAnim;
	public Animation sallyAnim;
	public Animation panelAnim;
	public GameObject tachadoMusic;
	public GameObject tachadoFX;
	public ButtonFunctions bf;
	
	/// <summary>
	/// Set to animNinja in Start and swapped on each model change. AttackAnim compares it by
	/// reference to choose a clip.
	/// </summary>
	private Animation myAnimation;
	/// <summary>
	/// True while the cowboy model is shown; the ChangeTo methods swap models only when this
	/// differs from the target costume.
	/// </summary>
	private bool activeCostumeCowboy;
	/// <summary>
	/// After a numbered ChangeTo call, exactly one of these six flags is true, naming the last
	/// pick, so repeating that same call plays no effect or sound. ChangeCostume and
	/// ChangeToNinjaCostumeLoad leave them untouched.
	/// </summary>
	private bool lastActivateCowboy1;
	private bool lastActivateCowboy2;
	private bool lastActivateCowboy3;
	private bool lastActivateNinja1;
	private bool lastActivateNinja2;
	private bool lastActivateNinja3;

	/// <summary>
	/// Volume restored when music is switched back on; switching it off sets the category to 0.
	/// </summary>
	private float defaultMusicVolume = 0.65f;
	
	void Start () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		myAnimation=animNinja;
		
		// Rewinding to time 0 with speed 1 plays forward; PlayAnimsReverse mirrors this with the
		// clip length and speed -1.
		camAnim["OptionsCamera"].time=0f;
		camAnim["OptionsCamera"].speed = 1f;
		camAnim.Play();
		
		sallyAnim["OptionsSally"].time=0f;
		sallyAnim["OptionsSally"].speed = 1f;
		sallyAnim.Play();
		
		panelAnim["SlideLeftClamp"].time=0f;
		panelAnim["SlideLeftClamp"].speed = 1f;
		panelAnim.Play();
		
		// The crossed-out overlay is shown exactly when the setting is off, the same sense
		// ToggleFXEnabled keeps.
		if(AudioEnabledManager.Instance.IsAudioFxEnabled()){
			tachadoFX.SetActive(false);
		}
		else{
			tachadoFX.SetActive(true);
		}
		
		if(AudioEnabledManager.Instance.IsAudioMusicEnabled()){
			tachadoMusic.SetActive(false);
		}
		else{
			tachadoMusic.SetActive(true);
		}

		// With music off, MenuTheme is still started and the Music category then set to 0. Because
		// ToggleMusicEnabled only changes the category volume, this leaves a track playing for it
		// to raise. The saved musicOffsetTime is dropped.
		if(!AudioEnabledManager.Instance.IsAudioMusicEnabled()){
			AudioController.SetCategoryVolume("Music", 0.01f);
			AudioController.PlayMusic("MenuTheme");
			AudioController.SetCategoryVolume("Music", 0f);
			PlayerPrefs.DeleteKey("musicOffsetTime");
		}
	}
	
	/// <summary>
	/// Has two independent steps: the model swaps only if the ninja is showing, and the effect and
	/// sound play only if slot 1 was not the last pick. For example, cowboy 2 then cowboy 1 keeps
	/// the model but plays the effect again, while cowboy 1 twice does nothing the second time.
	/// </summary>
	public void ChangeToCowboyCostume1(){
		if(!activeCostumeCowboy){
			activeCostumeCowboy=true;
			myAnimation=animCowboy;
			
			//background
			cowboyPrefab.SetActive(true);
			ninjaPrefab.SetActive(false);
		}
		if(!lastActivateCowboy1){
			lastActivateCowboy1=true;
			lastActivateCowboy2=false;
			lastActivateCowboy3=false;
			lastActivateNinja1=false;
			lastActivateNinja2=false;
			lastActivateNinja3=false;
			Transform theTransform = cowboyPrefab.transform;

			// The cowboy effect is turned 180 degrees about Y from the model's rotation, whereas
			// the ninja effect uses the model's rotation unchanged.
			FXManager.Instance.PlayFX(FXManager.Instance.costumeCowboy,theTransform.position,
				Quaternion.Euler(theTransform.rotation.eulerAngles.x, theTransform.rotation.eulerAngles.y+180, theTransform.rotation.eulerAngles.z),
				theTransform);
			
			// The sound follows the FX setting; the visual effect plays either way.
			if (AudioEnabledManager.Instance.IsAudioFxEnabled())
				AudioController.Play("CostumeCowboy");
		}
	}
		
	/// <summary>
	/// Same as ChangeToCowboyCostume1, for slot 2.
	/// </summary>
	public void ChangeToCowboyCostume2(){
		if(!activeCostumeCowboy){
			activeCostumeCowboy=true;
			myAnimation=animCowboy;
			
			//background
			cowboyPrefab.SetActive(true);
			ninjaPrefab.SetActive(false);
		}
		if(!lastActivateCowboy2){
			lastActivateCowboy1=false;
			lastActivateCowboy2=true;
			lastActivateCowboy3=false;
			lastActivateNinja1=false;
			lastActivateNinja2=false;
			lastActivateNinja3=false;
			Transform theTransform = cowboyPrefab.transform;

			FXManager.Instance.PlayFX(FXManager.Instance.costumeCowboy,theTransform.position,
				Quaternion.Euler(theTransform.rotation.eulerAngles.x, theTransform.rotation.eulerAngles.y+180, theTransform.rotation.eulerAngles.z),
				theTransform);
			
			if (AudioEnabledManager.Instance.IsAudioFxEnabled())
				AudioController.Play("CostumeCowboy");
		}
	}
		
	/// <summary>
	/// Same as ChangeToCowboyCostume1, for slot 3.
	/// </summary>
	public void ChangeToCowboyCostume3(){
		if(!activeCostumeCowboy){
			activeCostumeCowboy=true;
			myAnimation=animCowboy;
			
			//background
			cowboyPrefab.SetActive(true);
			ninjaPrefab.SetActive(false);
		}
		if(!lastActivateCowboy3){
			lastActivateCowboy1=false;
			lastActivateCowboy2=false;
			lastActivateCowboy3=true;
			lastActivateNinja1=false;
			lastActivateNinja2=false;
			lastActivateNinja3=false;
			Transform theTransform = cowboyPrefab.transform;

			FXManager.Instance.PlayFX(FXManager.Instance.costumeCowboy,theTransform.position,
				Quaternion.Euler(theTransform.rotation.eulerAngles.x, theTransform.rotation.eulerAngles.y+180, theTransform.rotation.eulerAngles.z),
				theTransform);
			
			if (AudioEnabledManager.Instance.IsAudioFxEnabled())
				AudioController.Play("CostumeCowboy");
		}
	}
		
	/// <summary>
	/// Ninja counterpart of the cowboy methods: it swaps the model only when the cowboy is showing,
	/// then plays the ninja effect and sound unless ninja 1 was the last pick.
	/// </summary>
	public void ChangeToNinjaCostume1(){
		if(activeCostumeCowboy){
			activeCostumeCowboy=false;
			myAnimation=animNinja;
			
			//background
			cowboyPrefab.SetActive(false);
			ninjaPrefab.SetActive(true);
		}
		if(!lastActivateNinja1){
			lastActivateCowboy1=false;
			lastActivateCowboy2=false;
			lastActivateCowboy3=false;
			lastActivateNinja1=true;
			lastActivateNinja2=false;
			lastActivateNinja3=false;
			Transform theTransform = ninjaPrefab.transform;

			FXManager.Instance.PlayFX(FXManager.Instance.costumeNinja,theTransform.position,
				theTransform.rotation,
				theTransform);
			
			if (AudioEnabledManager.Instance.IsAudioFxEnabled())
				AudioController.Play("CostumeNinja");
		}
	}
		
	/// <summary>
	/// Same as ChangeToNinjaCostume1, for slot 2.
	/// </summary>
	public void ChangeToNinjaCostume2(){
		if(activeCostumeCowboy){
			activeCostumeCowboy=false;
			myAnimation=animNinja;
			
			//background
			cowboyPrefab.SetActive(false);
			ninjaPrefab.SetActive(true);
		}
		if(!lastActivateNinja2){
			lastActivateCowboy1=false;
			lastActivateCowboy2=false;
			lastActivateCowboy3=false;
			lastActivateNinja1=false;
			lastActivateNinja2=true;
			lastActivateNinja3=false;
			Transform theTransform = ninjaPrefab.transform;

			FXManager.Instance.PlayFX(FXManager.Instance.costumeNinja,theTransform.position,
				theTransform.rotation,
				theTransform);
			
			if (AudioEnabledManager.Instance.IsAudioFxEnabled())
				AudioController.Play("CostumeNinja");
		}
	}
		
	/// <summary>
	/// Same as ChangeToNinjaCostume1, for slot 3.
	/// </summary>
	public void ChangeToNinjaCostume3(){
		if(activeCostumeCowboy){
			activeCostumeCowboy=false;
			myAnimation=animNinja;
			
			//background
			cowboyPrefab.SetActive(false);
			ninjaPrefab.SetActive(true);
		}
		if(!lastActivateNinja3){
			lastActivateCowboy1=false;
			lastActivateCowboy2=false;
			lastActivateCowboy3=false;
			lastActivateNinja1=false;
			lastActivateNinja2=false;
			lastActivateNinja3=true;
			Transform theTransform = ninjaPrefab.transform;

			FXManager.Instance.PlayFX(FXManager.Instance.costumeNinja,theTransform.position,
				theTransform.rotation,
				theTransform);
			
			if (AudioEnabledManager.Instance.IsAudioFxEnabled())
				AudioController.Play("CostumeNinja");
		}
	}
		
	/// <summary>
	/// Called by DelayedLoadMainMenuScene. It switches back to the ninja, with effect and sound,
	/// only if the cowboy is showing, and leaves the lastActivate flags as they are.
	/// </summary>
	public void ChangeToNinjaCostumeLoad(){
		if(activeCostumeCowboy){
			activeCostumeCowboy=false;
			myAnimation=animNinja;
			
			//background
			cowboyPrefab.SetActive(false);
			ninjaPrefab.SetActive(true);
			
			Transform theTransform = ninjaPrefab.transform;

			FXManager.Instance.PlayFX(FXManager.Instance.costumeNinja,theTransform.position,
				theTransform.rotation,
				theTransform);
			
			if (AudioEnabledManager.Instance.IsAudioFxEnabled())
				AudioController.Play("CostumeNinja");
		}
	}
		
	/// <summary>
	/// Flips between the two models and plays the matching effect. It plays no sound and neither
	/// reads nor updates the lastActivate flags, so later numbered calls still compare against the
	/// last numbered pick.
	/// </summary>
	public void ChangeCostume(){
		if(activeCostumeCowboy){
			activeCostumeCowboy=false;
			myAnimation=animNinja;
			
			//background
			cowboyPrefab.SetActive(false);
			ninjaPrefab.SetActive(true);
			
			Transform theTransform = ninjaPrefab.transform;
			FXManager.Instance.PlayFX(FXManager.Instance.costumeNinja,theTransform.position,
				theTransform.rotation,
				theTransform);
		}
		else{
			activeCostumeCowboy=true;
			myAnimation=animCowboy;
			
			//background
			cowboyPrefab.SetActive(true);
			ninjaPrefab.SetActive(false);
			
			Transform theTransform = cowboyPrefab.transform;
			FXManager.Instance.PlayFX(FXManager.Instance.costumeCowboy,theTransform.position,
				Quaternion.Euler(theTransform.rotation.eulerAngles.x, theTransform.rotation.eulerAngles.y+180, theTransform.rotation.eulerAngles.z),
				theTransform);
		}
	}

	/// <summary>
	/// Branches on the manager's current value, so each call inverts it. Both branches write an
	/// explicit 0 or 1 under audioFxEnabled and set the SFX category to 0 or 1 at once; the Save at
	/// the end commits either branch.
	/// </summary>
	public void ToggleFXEnabled(){
		if(AudioEnabledManager.Instance.IsAudioFxEnabled()){
			AudioEnabledManager.Instance.SetAudioFxEnabled(false);
			PlayerPrefs.SetInt("audioFxEnabled",0);//do not let this key with no bit in them, always keep default state
			
			//UI
			tachadoFX.SetActive(true);
			
			//change the volume immediately, so we don't need to wait until a new sound is played
			AudioController.SetCategoryVolume("SFX",0);
			
			AudioEnabledManager.Instance.ForceDeactivateFXButtons();
		}
		else{
			AudioEnabledManager.Instance.SetAudioFxEnabled(true);
			PlayerPrefs.SetInt("audioFxEnabled",1);
			
			//UI
			tachadoFX.SetActive(false);
			
			//change the volume immediately, so we don't need to wait until a new sound is played
			AudioController.SetCategoryVolume("SFX",1);
			
			AudioEnabledManager.Instance.ForceActivateFXButtons();

		}
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Same pattern as ToggleFXEnabled, but switching on restores defaultMusicVolume (0.65) rather
	/// than 1, and no buttons are touched.
	/// </summary>
	public void ToggleMusicEnabled(){
		if(AudioEnabledManager.Instance.IsAudioMusicEnabled()){
			AudioEnabledManager.Instance.SetAudioMusicEnabled(false);
			PlayerPrefs.SetInt("audioMusicEnabled",0);//do not let this key with no bit in it, always keep default state
			
			//UI
			tachadoMusic.SetActive(true);
			
			//change the volume immediately, so we don't need to wait until a new sound is played
			AudioController.SetCategoryVolume("Music",0);
		}
		else{
			AudioEnabledManager.Instance.SetAudioMusicEnabled(true);
			PlayerPrefs.SetInt("audioMusicEnabled",1);
			
			//UI
			tachadoMusic.SetActive(false);
			
			//change the volume immediately, so we don't need to wait until a new sound is played
			AudioController.SetCategoryVolume("Music",defaultMusicVolume);
		}
		
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// The cowboy uses the AttackStill clip, and both return to Idle through a queued cross-fade.
	/// If myAnimation matches neither field, nothing plays.
	/// </summary>
	public void AttackAnim(){
		if(myAnimation==animNinja){
			myAnimation.Play("Attack");
			myAnimation.CrossFadeQueued("Idle");//return to queue
		}
		else if(myAnimation==animCowboy){
			myAnimation.Play("AttackStill");
			myAnimation.CrossFadeQueued("Idle");//return to queue
		}
	}
	
	/// <summary>
	/// Starting each clip at its end with speed -1 runs the Start intro backwards.
	/// </summary>
	public void PlayAnimsReverse(){
		camAnim["OptionsCamera"].time=camAnim["OptionsCamera"].length;
		camAnim["OptionsCamera"].speed = -1f;
		camAnim.Play();
		
		sallyAnim["OptionsSally"].time=sallyAnim["OptionsSally"].length;
		sallyAnim["OptionsSally"].speed = -1f;
		sallyAnim.Play();

		panelAnim["SlideLeftClamp"].time=panelAnim["SlideLeftClamp"].length;
		panelAnim["SlideLeftClamp"].speed = -1f;
		panelAnim.Play();
	}
	
	/// <summary>
	/// InputSoftkeysOptions calls this on Escape right after PlayAnimsReverse. The ninja is
	/// restored first, so its effect plays during the wait.
	/// </summary>
	public void DelayedLoadMainMenuScene(){
		ChangeToNinjaCostumeLoad();
		StartCoroutine(CoLoadMainMenuScene());
	}

	IEnumerator CoLoadMainMenuScene(){
		// The reversed clips run during this wait before the main menu scene is launched.
		yield return new WaitForSeconds(1.1f);
		bf.LaunchMainMenuSceneNoLoading();
	}
}
