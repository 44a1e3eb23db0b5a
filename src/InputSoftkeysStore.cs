using UnityEngine;
using System.Collections;

public class InputSoftkeysStore : MonoBehaviour {
	public static InputSoftkeysStore Instance;
	public MenuSceneLauncher launcher;
	public ButtonFunctions bf;
	/// <summary>
	/// A prompt can clear this during the one-frame wait to cancel leaving; it is set again once the
	/// wait is over.
	/// </summary>
	private bool menuFlag=true;
	
	void Awake () {
		Instance=this;
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)){
			StartCoroutine(CoMenuScene());
		}
	}
	
	IEnumerator CoMenuScene(){
		// The one-frame delay lets a prompt's back handler in the same frame call CancelMenuScene,
		// whether it runs before or after this handler.
		yield return null;//evitamos que el procesamiento del mismo evento se solape con otro hecho previamente, como si justo
		//antes de entrar aqui el usuario hubiera pulsado el boton de bAutoDisabler, lo cual provocaria cancelar el menuScene
		if(menuFlag){
			// A launcher takes priority. The bf field is used only when no launcher is set.
			if(launcher!=null) launcher.MenuScenePending();//for the moment, only used by shop in menu scene
			else if(bf!=null) bf.LaunchStoreSceneNoLoading();
			
			if (AudioEnabledManager.Instance.IsAudioFxEnabled()){
			AudioController.Play("Button");
			}
		}
		menuFlag=true;
	}
	
	public void CancelMenuScene(){//called by prompt
		menuFlag=false;
	}
}
