/*
 * Runs the foil-card store screen on Google Play billing: it shows the coin and foil balances,
 * fetches localized prices, sells five consumable foil-card packs and credits them. Control moves
 * through event callbacks: a buy button records the pending product and queries inventory, the
 * inventory handler consumes any owned pack and then launches the pending purchase, and a
 * successful purchase is consumed in turn. Within this class cards are added only in the consume
 * handler, so a pack counts once consumed, not once bought. billingOK and the pending fields are
 * the state these callbacks share.
 */
using UnityEngine;
using System.Collections.Generic;

public class BillingBasicStuff : MonoBehaviour 
{

	public ChangeLabelText coinsLabel;
	public ChangeLabelText foilsLabel;

	public ChangeLabelText label1Num;
	public ChangeLabelText label1Curr;

	public ChangeLabelText label2Num;
	public ChangeLabelText label2Curr;

	public ChangeLabelText label3Num;
	public ChangeLabelText label3Curr;

	public ChangeLabelText label4Num;
	public ChangeLabelText label4Curr;

	public ChangeLabelText label5Num;
	public ChangeLabelText label5Curr;

	public ChangeLabelText confirmationLabel;

	public ChangeLabelText errorLabel;
	public ChangeLabelText errorTitleLabel;
	
	public ButtonFunctions[] bfButtons;
	
	public GameObject promptConfirmation;
	public GameObject promptFailed;
	
	public PromptAnim promptConfirmationAnim;
	public PromptAnim promptFailedAnim;
	
	/// <summary>
	/// Becomes true on the first billingSupportedEvent; every Purchase method refuses to start
	/// while it is false, and AndroidBillingLive uses it to query inventory only once.
	/// </summary>
	private bool billingOK = false;
	private string purchaseIDpending = string.Empty;
	private bool purchasePending = false;


	// Use this for initialization
	void Start () {

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		int aux=0;
		
		if(ValuableItemsManager.Instance.ReadCoins(ref aux))
		{
			coinsLabel.SetLabelText(aux.ToString()+" ");
		}

		if(ValuableItemsManager.Instance.ReadFoilCards(ref aux))
		{
			foilsLabel.SetLabelText(aux.ToString()+" ");
		}
	
		
		// Buttons stay disabled until AndroidBillingLive enables them, so nothing can be bought
		// before billing reports support; the handlers are subscribed before GoogleIAB.init so any
		// result init reports reaches them.
		DisableButtons();
		GoogleIABManager.billingSupportedEvent += AndroidBillingLive;
		GoogleIABManager.billingNotSupportedEvent += AndroidBillingUnsupported;
		GoogleIABManager.queryInventorySucceededEvent += AndroidQueryInventorySucceded;
		GoogleIABManager.queryInventoryFailedEvent += AndroidQueryInventoryFailed;
		GoogleIABManager.purchaseSucceededEvent += AndroidPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += AndroidPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += AndroidCosumeSucceded;
		GoogleIABManager.consumePurchaseFailedEvent += AndroidCosumeFailed;
		
		// Set the public key
		GoogleIAB.init( @"YOUR_GOOGLE_PLAY_PUBLIC_KEY" );
	}
	
	// The events outlive the scene: a later visit to the store must not reach this one's handlers.
	void OnDestroy () {
		GoogleIABManager.billingSupportedEvent -= AndroidBillingLive;
		GoogleIABManager.billingNotSupportedEvent -= AndroidBillingUnsupported;
		GoogleIABManager.queryInventorySucceededEvent -= AndroidQueryInventorySucceded;
		GoogleIABManager.queryInventoryFailedEvent -= AndroidQueryInventoryFailed;
		GoogleIABManager.purchaseSucceededEvent -= AndroidPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= AndroidPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= AndroidCosumeSucceded;
		GoogleIABManager.consumePurchaseFailedEvent -= AndroidCosumeFailed;
	}

	
	/// <summary>
	/// On its first run this fetches inventory, which fills the price labels and consumes any packs
	/// left unconsumed from earlier sessions; later calls only re-enable the buttons.
	/// </summary>
	public void AndroidBillingLive()
	{
		if(!billingOK)
		{
			QueryInventory();
		}
		
		billingOK = true;
		EnableButtons();
	}
	
	/// <summary>
	/// Clearing billingOK makes every Purchase method only log; the failure prompt opens with
	/// colliders locked, and only the title label changes, not the error detail.
	/// </summary>
	public void AndroidBillingUnsupported( string err )
	{
		billingOK = false;
		Debug.Log ("Error initializing billing: "+err);
		
		promptFailed.SetActive(true);
		promptFailedAnim.PlayForward();
		
		LockButtons();
		
		errorTitleLabel.SetLabelText("It seems like your device does not support in-app purchases...");
	}
	
	/// <summary>
	/// The answer arrives in AndroidQueryInventorySucceded or AndroidQueryInventoryFailed; these
	/// ids must match the switch cases in the purchase and consume handlers.
	/// </summary>
	private void QueryInventory()
	{
		string[] productIds = new string[] 
		{
			"pts20foilcards", "pts50foilcards", "pts100foilcards", "pts250foilcards", "pts500foilcards"
		};
		GoogleIAB.queryInventory( productIds );
	}
	
	
	/// <summary>
	/// Runs after every inventory query, both the first one from AndroidBillingLive and the one
	/// each buy button starts, and works in this order: price labels, consumption of owned packs,
	/// then any pending purchase.
	/// </summary>
	public void AndroidQueryInventorySucceded( List<GooglePurchase> gPurchases, List<GoogleSkuInfo> gSkus )
	{
		foreach(GoogleSkuInfo tSku in gSkus)
		{
			if(tSku.productId == "pts20foilcards")
			{
				// The price is split on ordinary and no-break spaces (code point 160); the first
				// part goes to the number label and the rest is rejoined, each part after a space.
				// Example: "1,99" no-break "€" gives "1,99" and " €"; "$0.99" gives "$0.99" and an
				// empty currency label. The other four branches repeat this for their own labels.
				string[] splitParts = tSku.price.Split(new char[]{' ', char.ConvertFromUtf32(160)[0]});
				
				label1Num.SetLabelText(splitParts[0]);
				
				string finalCurr = string.Empty;
				
				if(splitParts.Length > 1)
				{
					for(int i=1; i<splitParts.Length; i++)
					{
						finalCurr += " "+splitParts[i];
					}
				}
				
				label1Curr.SetLabelText(finalCurr);

			}
			else if(tSku.productId == "pts50foilcards")
			{
				string[] splitParts = tSku.price.Split(new char[]{' ', char.ConvertFromUtf32(160)[0]});
				
				label2Num.SetLabelText(splitParts[0]);

				string finalCurr = string.Empty;

				if(splitParts.Length > 1)
				{
					for(int i=1; i<splitParts.Length; i++)
					{
						finalCurr += " "+splitParts[i];
					}
				}
				
				label2Curr.SetLabelText(finalCurr);
			}
			else if(tSku.productId == "pts100foilcards")
			{
				string[] splitParts = tSku.price.Split(new char[]{' ', char.ConvertFromUtf32(160)[0]});
				
				label3Num.SetLabelText(splitParts[0]);
				
				string finalCurr = string.Empty;
				
				if(splitParts.Length > 1)
				{
					for(int i=1; i<splitParts.Length; i++)
					{
						finalCurr += " "+splitParts[i];
					}
				}
				
				label3Curr.SetLabelText(finalCurr);
			}
			else if(tSku.productId == "pts250foilcards")
			{
				string[] splitParts = tSku.price.Split(new char[]{' ', char.ConvertFromUtf32(160)[0]});
				
				label4Num.SetLabelText(splitParts[0]);
				
				string finalCurr = string.Empty;
				
				if(splitParts.Length > 1)
				{
					for(int i=1; i<splitParts.Length; i++)
					{
						finalCurr += " "+splitParts[i];
					}
				}
				
				label4Curr.SetLabelText(finalCurr);
			}
			else if(tSku.productId == "pts500foilcards")
			{
				string[] splitParts = tSku.price.Split(new char[]{' ', char.ConvertFromUtf32(160)[0]});
				
				label5Num.SetLabelText(splitParts[0]);
				
				string finalCurr = string.Empty;
				
				if(splitParts.Length > 1)
				{
					for(int i=1; i<splitParts.Length; i++)
					{
						finalCurr += " "+splitParts[i];
					}
				}
				
				label5Curr.SetLabelText(finalCurr);
			}
		}



		// Any owned pack still in Purchased state is consumed here, so a purchase whose earlier
		// consume failed is credited now through AndroidCosumeSucceded; this is the retry the
		// consume-failure message promises.
		for(int i=0; i<gPurchases.Count; i++)
		{
			if((gPurchases[i].productId.Contains("foilcards")))
			{
				if(gPurchases[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					GoogleIAB.consumeProduct( gPurchases[i].productId );
				}
			}
		}
		
		
	
		// The purchase starts only after the consumption above, so any owned pack of the same id
		// has already had its consume requested. The spinner started by the Purchase method stops
		// here, and the buttons stay disabled until a purchase or consume handler enables them.
		if(purchasePending)
		{
			Handheld.StopActivityIndicator();	
			purchasePending = false;
			
			GoogleIAB.purchaseProduct(purchaseIDpending);
		}
	}
	
	/// <summary>
	/// Without a pending purchase the failure is only logged. With one, the spinner stops, the flag
	/// clears and the failure prompt opens; EnableButtons runs before LockButtons, so the buttons
	/// end enabled but with colliders off.
	/// </summary>
	public void AndroidQueryInventoryFailed( string err )
	{
		Debug.Log ("Error retrieving inventory: "+err);
		
		if(purchasePending)
		{
			Handheld.StopActivityIndicator();
			EnableButtons();
			purchasePending = false;
			
			promptFailed.SetActive(true);
			promptFailedAnim.PlayForward();
			
			LockButtons();
			
			errorTitleLabel.SetLabelText("There has been an error with your purchase... D:");
			errorLabel.SetLabelText("Error retrieving inventory: "+err);
		}
	}
	
	/// <summary>
	/// The confirmation shows the pack size taken from the product id, and an unknown id leaves the
	/// label unchanged. The balance is not touched here; consuming the product leads to
	/// AndroidCosumeSucceded, which adds the cards.
	/// </summary>
	public void AndroidPurchaseSucceeded( GooglePurchase purchasedItem )
	{
		Debug.Log ("You just bought: "+purchasedItem.productId+"! ... ");
		
		promptConfirmation.SetActive(true);
		promptConfirmationAnim.PlayForward();
		
		LockButtons();
		
		switch(purchasedItem.productId)
		{
			case "pts20foilcards":
			{
				confirmationLabel.SetLabelText("20");
				break;
			}
				
			case "pts50foilcards":
			{
				confirmationLabel.SetLabelText("50");
				break;
			}
				
			case "pts100foilcards":
			{
				confirmationLabel.SetLabelText("100");
				break;
			}
				
			case "pts250foilcards":
			{
				confirmationLabel.SetLabelText("250");
				break;
			}
				
			case "pts500foilcards":
			{
				confirmationLabel.SetLabelText("500");
				break;
			}
		}
		 
		GoogleIAB.consumeProduct( purchasedItem.productId );
	}
	
	/// <summary>
	/// An error containing "User canceled" only re-enables the buttons, with no prompt; any other
	/// text opens the failure prompt. The pending flag was already cleared before the purchase was
	/// launched.
	/// </summary>
	public void AndroidPurchaseFailed( string err )
	{
		Debug.Log ("Error purchasing. Error code: " + err);
		EnableButtons();
		
		if(!err.Contains("User canceled"))
		{
			promptFailed.SetActive(true);
			promptFailedAnim.PlayForward();
			
			LockButtons();
			
			errorTitleLabel.SetLabelText("There has been an error with your purchase... D:");
			errorLabel.SetLabelText("Error purchasing: "+err);
		}
	}
	
	/// <summary>
	/// Adds the pack size to the stored foil count; if the count cannot be read, the size is saved
	/// alone, as if the balance were zero. Example: 30 stored plus a consumed pts50foilcards saves
	/// 80. An unknown id changes nothing, but the label is still refreshed and the buttons enabled.
	/// </summary>
	public void AndroidCosumeSucceded( GooglePurchase consumedItem )
	{
		Debug.Log ("Item consumed: "+consumedItem.productId+" ... ");
		
		int aux=0;
		
		switch(consumedItem.productId)
		{
			case "pts20foilcards":
			{
				
				if(ValuableItemsManager.Instance.ReadFoilCards(ref aux))
				{
					
					ValuableItemsManager.Instance.SaveFoilCards(aux + 20);
				}
				else
				{
					ValuableItemsManager.Instance.SaveFoilCards(20);
				}
				
				break;
			}
			case "pts50foilcards":
			{
				
				if(ValuableItemsManager.Instance.ReadFoilCards(ref aux))
				{
					
					ValuableItemsManager.Instance.SaveFoilCards(aux + 50);
				}
				else
				{
					ValuableItemsManager.Instance.SaveFoilCards(50);
				}
				
				break;
			}
			case "pts100foilcards":
			{
				
				if(ValuableItemsManager.Instance.ReadFoilCards(ref aux))
				{
					
					ValuableItemsManager.Instance.SaveFoilCards(aux + 100);
				}
				else
				{
					ValuableItemsManager.Instance.SaveFoilCards(100);
				}
				
				break;
			}
			case "pts250foilcards":
			{
				
				if(ValuableItemsManager.Instance.ReadFoilCards(ref aux))
				{
					
					ValuableItemsManager.Instance.SaveFoilCards(aux + 250);
				}
				else
				{
					ValuableItemsManager.Instance.SaveFoilCards(250);
				}
				
				break;
			}
			case "pts500foilcards":
			{
				
				if(ValuableItemsManager.Instance.ReadFoilCards(ref aux))
				{
					
					ValuableItemsManager.Instance.SaveFoilCards(aux + 500);
				}
				else
				{
					ValuableItemsManager.Instance.SaveFoilCards(500);
				}
				
				break;
			}
			default:
				Debug.Log("Error! Item ID unknown.");
				break;
		}
		
		int tx=0;
		if(ValuableItemsManager.Instance.ReadFoilCards(ref tx))
		{
			foilsLabel.SetLabelText(tx.ToString()+" ");
		}
		
		EnableButtons();
	}
	
	/// <summary>
	/// No cards are added; the next inventory query tries the consume again. The buttons are
	/// enabled, then their colliders locked behind the failure prompt.
	/// </summary>
	public void AndroidCosumeFailed( string err )
	{
		Debug.Log ("Error trading purchase for in-game item. It will be traded when no errors are encountered. " + err);
		EnableButtons();
		
		promptFailed.SetActive(true);
		promptFailedAnim.PlayForward();
		
		LockButtons();
		
		errorTitleLabel.SetLabelText("There has been an error with your purchase... D:");
		errorLabel.SetLabelText("Error trading purchase for in-game item. It will be traded when no errors are encountered. "+err);
	}
	

	/// <summary>
	/// A purchase starts in two steps: this records the pack id, sets purchasePending, disables the
	/// buttons, shows the large activity indicator and queries inventory; purchaseProduct is called
	/// later in AndroidQueryInventorySucceded. The other four Purchase methods differ only in the
	/// id.
	/// </summary>
	public void Purchase20FoilCards()
	{
		if(billingOK)
		{
			Debug.Log("Billing ok, starting purchase.");
			purchasePending = true;
			purchaseIDpending = "pts20foilcards";
	
			DisableButtons();
		
			Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
			Handheld.StartActivityIndicator();
			QueryInventory();
		}
		else
		{
			Debug.Log("Billing unsupported, cannot complete purchase.");			
		}
	}
	
	public void Purchase50FoilCards()
	{
		if(billingOK)
		{
			Debug.Log("Billing ok, starting purchase.");
			purchasePending = true;
			purchaseIDpending = "pts50foilcards";
			
			DisableButtons();
			
			Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
			Handheld.StartActivityIndicator();
			QueryInventory();
		}
		else
		{
			Debug.Log("Billing unsupported, cannot complete purchase.");			
		}
	}
	
	public void Purchase100FoilCards()
	{
		if(billingOK)
		{
			Debug.Log("Billing ok, starting purchase.");
			purchasePending = true;
			purchaseIDpending = "pts100foilcards";
			
			DisableButtons();
			
			Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
			Handheld.StartActivityIndicator();
			QueryInventory();
		}
		else
		{
			Debug.Log("Billing unsupported, cannot complete purchase.");			
		}
	}
	
	public void Purchase250FoilCards()
	{
		if(billingOK)
		{
			Debug.Log("Billing ok, starting purchase.");
			purchasePending = true;
			purchaseIDpending = "pts250foilcards";
			
			DisableButtons();
			
			Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
			Handheld.StartActivityIndicator();
			QueryInventory();
		}
		else
		{
			Debug.Log("Billing unsupported, cannot complete purchase.");			
		}
	}
	
	public void Purchase500FoilCards()
	{
		if(billingOK)
		{
			Debug.Log("Billing ok, starting purchase.");
			purchasePending = true;
			purchaseIDpending = "pts500foilcards";
			
			DisableButtons();
			
			Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
			Handheld.StartActivityIndicator();
			QueryInventory();
		}
		else
		{
			Debug.Log("Billing unsupported, cannot complete purchase.");			
		}
	}
	
	
	public void DisableButtons()
	{
		for(int i=0; i<bfButtons.Length;i++)
		{
			bfButtons[i].DisableButton();
		}
	}
	
	public void EnableButtons()
	{
		for(int i=0; i<bfButtons.Length;i++)
		{
			bfButtons[i].EnableButton();
		}
	}

	/// <summary>
	/// Only colliders are switched here, leaving the state set by DisableButtons/EnableButtons in
	/// place; prompts lock them while open.
	/// </summary>
	public void LockButtons()
	{
		for(int i=0; i<bfButtons.Length;i++)
		{
			bfButtons[i].DisableCollider();
		}
	}
	
	public void UnlockButtons()
	{
		for(int i=0; i<bfButtons.Length;i++)
		{
			bfButtons[i].EnableCollider();
		}
	}
}
