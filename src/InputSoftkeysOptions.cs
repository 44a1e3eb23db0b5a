/*
 * On Escape, plays the options clips backwards and returns to the main menu once. backDisabled,
 * also set by SetFlag, blocks every later press.
 */
using UnityEngine;

public class InputSoftkeysOptions : MonoBehaviour {
	public OptionsControl optionsControl;
	public ButtonAutoDisabler bAutoDisabler;
	private bool backDisabled;
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape) && !backDisabled){
			backDisabled=true;
			optionsControl.PlayAnimsReverse();
			optionsControl.DelayedLoadMainMenuScene();
			bAutoDisabler.AutoDisableCollider();
		}
	}
	
	public void SetFlag(){
		backDisabled=true;
	}
}
