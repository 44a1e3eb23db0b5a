/*
 * Closes a store prompt on Escape. It first cancels InputSoftkeysStore's pending scene change,
 * which that class checks after a one-frame wait. It then cancels the purchase or trade type as
 * configured, and unlocks buttons through billing, or through TradeChecker when billing is unset.
 */
using UnityEngine;

public class InputSoftkeysStorePrompt : MonoBehaviour {
	public PromptAnim anim;
	public bool cancelPurchase;
	public bool cancelTradeType;
	public bool unlockButtons=true;
	public BillingBasicStuff billing;
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)){//StoreScene
			InputSoftkeysStore.Instance.CancelMenuScene();
			if(cancelPurchase){
				TradeChecker.Instance.CancelPurchase();
			}
			if(cancelTradeType){
				TradeChecker.Instance.CancelTradeType();
			}
			
			//unblock store buttons
			if(unlockButtons && billing==null){
				TradeChecker.Instance.UnlockButtons();
			}
			else if(unlockButtons){
				billing.UnlockButtons();
			}
			
			if(anim!=null)
				anim.PlayReverseAndDeactivate();
			
			if (AudioEnabledManager.Instance.IsAudioFxEnabled()){
				AudioController.Play("Button");
			}
		}
	}
}
