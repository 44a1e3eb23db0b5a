using UnityEngine;

public class InputSoftkeysOptions : MonoBehaviour {
	public OptionsControl optionsControl;
	public ButtonAutoDisabler bAutoDisabler;
	/// <summary>
	/// Latches after the first back press so the return transition starts only once. SetFlag lets
	/// other code block it.
	/// </summary>
	private bool flag;
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape) && !flag){
			flag=true;
			optionsControl.PlayAnimsReverse();
			optionsControl.DelayedLoadMainMenuScene();
			bAutoDisabler.AutoDisableCollider();
		}
	}
	
	public void SetFlag(){
		flag=true;
	}
}
