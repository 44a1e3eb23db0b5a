/*
 * Checks whether the player can afford a shop item in coins, foil cards or both, and leads them
 * through the prompts to buy it. CheckItem looks up prices and balances, then offers a choice of
 * currency, goes straight to confirmation for the one currency that suffices, or shows a failure;
 * the chosen item, prices and trade type wait in activePurchase. FinalizePurchase hands the trade
 * to TradingBasicStuff and, on success, shows the item, sets a quest flag and adds to a running
 * coin-spend total. The static Instance lets other scripts reach the checker.
 */
using UnityEngine;

public class TradeChecker : MonoBehaviour 
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened checker.
	/// </summary>
	public static TradeChecker Instance;

	public GameObject promptTradeType;
	public GameObject promptPurchaseCoins;
	public GameObject promptPurchaseFoils;
	
	public GameObject promptConfirmation;
	public GameObject promptFailed;
	public GameObject promptError;
	public GameObject promptAlreadyHaveSkin;
	
	public PromptAnim promptTradeTypeAnim;
	public PromptAnim promptPurchaseCoinsAnim;
	public PromptAnim promptPurchaseFoilsAnim;

	public PromptAnim promptConfirmationAnim;
	public PromptAnim promptFailedAnim;
	public PromptAnim promptErrorAnim;
	public PromptAnim promptAlreadyHaveSkinAnim;
	
	public ButtonFunctions[] bfButtons;
	
	public Collider draggerCollider;
	
	public ChangeLabelText labelTradeTypeCoinsPrice;
	public ChangeLabelText labelTradeTypeFoilsPrice;

	public ChangeLabelText labelPurchaseCoinsPrice;
	public ChangeLabelText labelPurchaseCoinsItemId;
	
	public ChangeLabelText labelPurchaseFoilsPrice;
	public ChangeLabelText labelPurchaseFoilsItemId;

	public ChangeLabelText labelJustBoughtItemId;
	public UISprite spriteJustBought;
	
	public ChangeLabelText questXpLabel;
	public QuestCompleteHUD questCompleteHUD;

	/// <summary>
	/// The item picked in CheckItem and what it would cost; Nothing for item and trade type plus
	/// 9999999 prices mean no purchase is active.
	/// </summary>
	public struct Purchase
	{
		public TradingBasicStuff.ItemId item;
		public int foilPrice;
		public int coinPrice;
		public TradingBasicStuff.TradeType tradeType;
	}
	private Purchase activePurchase;
	/// <summary>
	/// Instance-level flag, so the achievement is requested at most once while this object lives;
	/// the spent total itself persists in PlayerPrefs.
	/// </summary>
	private bool achieveSpend3000 = false;
	
	private void Awake()
	{
		Instance = this;
	}
	

	/// <summary>
	/// Starts idle, with the same values CancelPurchase restores.
	/// </summary>
	void Start () 
	{
		activePurchase.item = TradingBasicStuff.ItemId.Nothing;
		activePurchase.tradeType = TradingBasicStuff.TradeType.Nothing;
		activePurchase.foilPrice = 9999999;
		activePurchase.coinPrice = 9999999;
	}


	/// <summary>
	/// Prices default to 9999999, so a currency with no price set for the item fails its balance
	/// check. Example: Shield3 has only a foil price; with 5000 coins and 30 foils coinsOk is false
	/// and foilsOk true (30 &gt;= 25), so the foil confirmation opens directly. A failed balance
	/// read also counts as unaffordable.
	/// </summary>
	public void CheckItem(TradingBasicStuff.ItemId _itemId)
	{
		bool coinsOk = false;
		bool foilsOk = false;
		
		bool alreadyHave = false;		
		
		int cPrice = 9999999;
		int fPrice = 9999999;
		
		switch(_itemId)
		{
			case TradingBasicStuff.ItemId.Shield1:
			{
				cPrice = PricesTradeAndBuy.shield1CoinsPrice;
				fPrice = PricesTradeAndBuy.shield1FoilsPrice;
				break;
			}
			case TradingBasicStuff.ItemId.Shield2:
			{
				cPrice = PricesTradeAndBuy.shield2CoinsPrice;
				fPrice = PricesTradeAndBuy.shield2FoilsPrice;
				break;
			}
			case TradingBasicStuff.ItemId.Shield3:
			{
				fPrice = PricesTradeAndBuy.shield3FoilsPrice;
				break;
			}
			case TradingBasicStuff.ItemId.SpeedReduction:
			{
				cPrice = PricesTradeAndBuy.speedReductionCoinsPrice;
				fPrice = PricesTradeAndBuy.speedReductionFoilsPrice;
				break;
			}
			case TradingBasicStuff.ItemId.GhostPotion:
			{
				cPrice = PricesTradeAndBuy.ghostPotionCoinsPrice;
				fPrice = PricesTradeAndBuy.ghostPotionFoilsPrice;
				break;
			}
			case TradingBasicStuff.ItemId.CowboySkin2:
			{
				fPrice = PricesTradeAndBuy.skinFoilsPrice;
				
				// Only the skin cases read ownership into alreadyHave; for other items it stays
				// false, and it matters only when foils alone are affordable.
				ValuableItemsManager.Instance.ReadAvailableSkinSC2(ref alreadyHave);
				break;
			}
			case TradingBasicStuff.ItemId.CowboySkin3:
			{
				fPrice = PricesTradeAndBuy.skinFoilsPrice;
				
				ValuableItemsManager.Instance.ReadAvailableSkinSC3(ref alreadyHave);
				break;
			}
			case TradingBasicStuff.ItemId.NinjaSkin2:
			{
				fPrice = PricesTradeAndBuy.skinFoilsPrice;
				
				ValuableItemsManager.Instance.ReadAvailableSkinSN2(ref alreadyHave);
				break;
			}
			case TradingBasicStuff.ItemId.NinjaSkin3:
			{
				fPrice = PricesTradeAndBuy.skinFoilsPrice;
				
				ValuableItemsManager.Instance.ReadAvailableSkinSN3(ref alreadyHave);
				break;
			}
		}
		
		int auxCoins=0;
		if(ValuableItemsManager.Instance.ReadCoins(ref auxCoins))
		{
			if(auxCoins >= cPrice)
			{
				coinsOk = true;
			}
		}
		else
		{
			Debug.Log("Error retrieving coins.");
		}
		
		int auxFoils=0;
		if(ValuableItemsManager.Instance.ReadFoilCards(ref auxFoils))
		{
			if(auxFoils >= fPrice)
			{
				foilsOk = true;
			}
		}
		else
		{
			Debug.Log("Error retrieving foils.");
		}
		

		// When both currencies suffice, tradeType is left for ConfirmTradeTypeCoins or
		// ConfirmTradeTypeFoils to set, and both confirmation prompts get a 0.4 forward delay
		// because they open right after the trade-type prompt starts reversing; when shown
		// directly they get none.
		if(coinsOk && foilsOk)
		{
			activePurchase.item = _itemId;
			activePurchase.coinPrice = cPrice;
			activePurchase.foilPrice = fPrice;
			
			promptPurchaseCoinsAnim.delayForward = 0.4f;
			promptPurchaseFoilsAnim.delayForward = 0.4f;
			
			ShowPopUpTradeType();
		}
		else if(coinsOk)
		{
			activePurchase.item = _itemId;
			activePurchase.coinPrice = cPrice;
			activePurchase.tradeType = TradingBasicStuff.TradeType.Coins;
			
			promptPurchaseCoinsAnim.delayForward = 0f;
			
			ShowPopUpConfirmation();
		}
		else if(foilsOk)
		{
			// An owned skin resets the purchase and shows its own prompt instead of a
			// confirmation.
			if(!alreadyHave)
			{
				activePurchase.item = _itemId;
				activePurchase.foilPrice = fPrice;
				activePurchase.tradeType = TradingBasicStuff.TradeType.Foils;
				
				promptPurchaseFoilsAnim.delayForward = 0f;
				
				ShowPopUpConfirmation();
			}
			else
			{
				CancelPurchase();
				
				promptAlreadyHaveSkin.SetActive(true);
				promptAlreadyHaveSkinAnim.PlayForward();
			}
		}
		else
		{	
			promptFailed.SetActive(true);
			promptFailedAnim.PlayForward();
		}
		
		// Each branch above opens a prompt, so the shop buttons and the dragger collider are
		// locked here; UnlockButtons is what restores them.
		LockButtons();
	}
	
	public void CheckShield1()
	{
		CheckItem(TradingBasicStuff.ItemId.Shield1);
	}
	
	public void CheckShield2()
	{
		CheckItem(TradingBasicStuff.ItemId.Shield2);
	}
	
	public void CheckShield3()
	{
		CheckItem(TradingBasicStuff.ItemId.Shield3);
	}
	
	public void CheckSpeedReduction()
	{
		CheckItem(TradingBasicStuff.ItemId.SpeedReduction);
	}
	
	public void CheckGhostPotion()
	{
		CheckItem(TradingBasicStuff.ItemId.GhostPotion);
	}
	
	public void CheckCowboySkin2()
	{
		CheckItem(TradingBasicStuff.ItemId.CowboySkin2);
	}
	
	public void CheckCowboySkin3()
	{
		CheckItem(TradingBasicStuff.ItemId.CowboySkin3);
	}
	
	public void CheckNinjaSkin2()
	{
		CheckItem(TradingBasicStuff.ItemId.NinjaSkin2);
	}
	
	public void CheckNinjaSkin3()
	{
		CheckItem(TradingBasicStuff.ItemId.NinjaSkin3);
	}
	
	/// <summary>
	/// Also turns off draggerCollider, which UnlockButtons turns back on.
	/// </summary>
	public void LockButtons()
	{
		for(int i=0; i<bfButtons.Length;i++)
		{
			bfButtons[i].DisableCollider();
		}
		
		draggerCollider.enabled = false;
	}
	
	public void UnlockButtons()
	{
		for(int i=0; i<bfButtons.Length;i++)
		{
			bfButtons[i].EnableCollider();
		}
		
		draggerCollider.enabled = true;
	}
	
	/// <summary>
	/// Both prices come from activePurchase, so CheckItem fills it before calling this.
	/// </summary>
	private void ShowPopUpTradeType()
	{	
		promptTradeType.SetActive(true);
		promptTradeTypeAnim.PlayForward();
		
		labelTradeTypeCoinsPrice.SetLabelText(activePurchase.coinPrice.ToString()+" ");
		labelTradeTypeFoilsPrice.SetLabelText(" "+activePurchase.foilPrice.ToString()+" ");
	}
	
	/// <summary>
	/// Picks the coin or foil prompt from activePurchase.tradeType and names the item; with
	/// tradeType Nothing neither prompt opens. Skins are named only on the foil side.
	/// </summary>
	private void ShowPopUpConfirmation()
	{
		if(activePurchase.tradeType == TradingBasicStuff.TradeType.Coins)
		{
			promptPurchaseCoins.SetActive(true);
			promptPurchaseCoinsAnim.PlayForward();
			
			labelPurchaseCoinsPrice.SetLabelText(activePurchase.coinPrice.ToString()+" ");
			
			switch(activePurchase.item)
			{
				case TradingBasicStuff.ItemId.Shield1:
				{
					labelPurchaseCoinsItemId.SetLabelText("bronze shield");
					break;
				}
				case TradingBasicStuff.ItemId.Shield2:
				{
					labelPurchaseCoinsItemId.SetLabelText("silver shield");
					break;
				}
				case TradingBasicStuff.ItemId.Shield3:
				{
					labelPurchaseCoinsItemId.SetLabelText("gold shield");	
					break;
				}
				
				case TradingBasicStuff.ItemId.SpeedReduction:
				{
					labelPurchaseCoinsItemId.SetLabelText("blue stopwatch");
					break;
				}
			
				case TradingBasicStuff.ItemId.GhostPotion:
				{
					labelPurchaseCoinsItemId.SetLabelText("ghostifying potion");
					break;
				}
			}
		}
		else if(activePurchase.tradeType == TradingBasicStuff.TradeType.Foils)
		{
			promptPurchaseFoils.SetActive(true);
			promptPurchaseFoilsAnim.PlayForward();
			
			labelPurchaseFoilsPrice.SetLabelText(activePurchase.foilPrice.ToString()+" ");
			
			switch(activePurchase.item)
			{
				case TradingBasicStuff.ItemId.Shield1:
				{
					labelPurchaseFoilsItemId.SetLabelText("bronze shield");
					break;
				}
				case TradingBasicStuff.ItemId.Shield2:
				{
					labelPurchaseFoilsItemId.SetLabelText("silver shield");
					break;
				}
				case TradingBasicStuff.ItemId.Shield3:
				{
					labelPurchaseFoilsItemId.SetLabelText("gold shield");	
					break;
				}
				
				case TradingBasicStuff.ItemId.SpeedReduction:
				{
					labelPurchaseFoilsItemId.SetLabelText("blue stopwatch");
					break;
				}
			
				case TradingBasicStuff.ItemId.GhostPotion:
				{
					labelPurchaseFoilsItemId.SetLabelText("ghostifying potion");
					break;
				}
				
				case TradingBasicStuff.ItemId.CowboySkin2:
				{
					labelPurchaseFoilsItemId.SetLabelText("Bandit");
					break;
				}
				case TradingBasicStuff.ItemId.CowboySkin3:
				{
					labelPurchaseFoilsItemId.SetLabelText("Mosby's");
					break;
				}
				case TradingBasicStuff.ItemId.NinjaSkin2:
				{
					labelPurchaseFoilsItemId.SetLabelText("Demigoth");
					break;
				}
				case TradingBasicStuff.ItemId.NinjaSkin3:
				{
					labelPurchaseFoilsItemId.SetLabelText("Sassy");
					break;
				}

			}
		}
	}
	
	public void CancelPurchase()//This happens when the user cancels the purchase or an error has happened
	{
		activePurchase.item = TradingBasicStuff.ItemId.Nothing;
		activePurchase.tradeType = TradingBasicStuff.TradeType.Nothing;
		activePurchase.foilPrice = 9999999;
		activePurchase.coinPrice = 9999999;
	}
	
	/// <summary>
	/// Closes the choice prompt, fixes the currency and opens the matching confirmation, whose 0.4
	/// delay CheckItem already set.
	/// </summary>
	public void ConfirmTradeTypeCoins()
	{
		promptTradeTypeAnim.PlayReverseAndDeactivate();
		activePurchase.tradeType = TradingBasicStuff.TradeType.Coins;
		
		ShowPopUpConfirmation();
	}
	
	public void ConfirmTradeTypeFoils()
	{
		promptTradeTypeAnim.PlayReverseAndDeactivate();
		activePurchase.tradeType = TradingBasicStuff.TradeType.Foils;
		
		ShowPopUpConfirmation();
	}
	
	/// <summary>
	/// Closing the choice also clears the active purchase.
	/// </summary>
	public void CancelTradeType()
	{
		promptTradeTypeAnim.PlayReverseAndDeactivate();
		CancelPurchase();//Reset active purchase
	}
	
	
	/// <summary>
	/// TryTradeItem receives the active item and trade type and decides success; on false only the
	/// error prompt opens and activePurchase is left as it was.
	/// </summary>
	public void FinalizePurchase()//When user accepts the purchase
	{
	
		if(TradingBasicStuff.Instance.TryTradeItem(activePurchase.item, activePurchase.tradeType))
		{
			promptConfirmation.SetActive(true);
			promptConfirmationAnim.PlayForward();
			
			switch(activePurchase.item)
			{
				case TradingBasicStuff.ItemId.Shield1:
				{
					labelJustBoughtItemId.SetLabelText("Bronze shield");
					spriteJustBought.spriteName = "shieldbronze";
					break;
				}
				case TradingBasicStuff.ItemId.Shield2:
				{
					labelJustBoughtItemId.SetLabelText("Silver shield");
					spriteJustBought.spriteName = "shieldsilver";
					break;
				}
				case TradingBasicStuff.ItemId.Shield3:
				{
					labelJustBoughtItemId.SetLabelText("Gold shield");
					spriteJustBought.spriteName = "shieldgold";
					break;
				}
				case TradingBasicStuff.ItemId.SpeedReduction:
				{
					labelJustBoughtItemId.SetLabelText("Blue stopwatch");
					spriteJustBought.spriteName = "watchblue";
					break;
				}
				case TradingBasicStuff.ItemId.GhostPotion:
				{
					labelJustBoughtItemId.SetLabelText("Ghostifying potion");
					spriteJustBought.spriteName = "ghostpotion";
					break;
				}
				case TradingBasicStuff.ItemId.CowboySkin2:
				{
					labelJustBoughtItemId.SetLabelText("Bandit");
					spriteJustBought.spriteName = "skincowboy2";
					break;
				}
				case TradingBasicStuff.ItemId.CowboySkin3:
				{
					labelJustBoughtItemId.SetLabelText("Mosby's");
					spriteJustBought.spriteName = "skincowboy3";
					break;
				}
				case TradingBasicStuff.ItemId.NinjaSkin2:
				{
					labelJustBoughtItemId.SetLabelText("Demigoth");
					spriteJustBought.spriteName = "skinninja2";
					break;
				}
				case TradingBasicStuff.ItemId.NinjaSkin3:
				{
					labelJustBoughtItemId.SetLabelText("Sassy");
					spriteJustBought.spriteName = "skinninja3";
					break;
				}
			}
			
			//SEE if purchase is valid for trade completion
			int qId = PlayerPrefs.GetInt("Q3");
			if(qId == (int)QuestManager.QuestMiscType.TradeCoins && PlayerPrefs.GetInt("Q3TC", 0) != 1)
			{
				questXpLabel.SetLabelText(PlayerPrefs.GetInt("Q3X").ToString()+" xp");
				
				questCompleteHUD.JustShow();

				PlayerPrefs.SetInt("Q3TC", 1);
				PlayerPrefs.Save();
			}
			
			// Only coin trades add to the total under cspnt. Example: two 1700-coin trades give
			// 3400, so the second crosses 3000 and requests the achievement; achieveSpend3000
			// blocks repeats only until the object is recreated, after which the next coin trade
			// requests it again.
			if(activePurchase.tradeType == TradingBasicStuff.TradeType.Coins)
			{
				int spendCoins = PlayerPrefs.GetInt("cspnt", 0);
				
				spendCoins += activePurchase.coinPrice;
				PlayerPrefs.SetInt("cspnt", spendCoins);
				
				if(!achieveSpend3000)
				{
					if(spendCoins >= 3000)
					{
						achieveSpend3000 = true;
						PlayGameServices.unlockAchievement("YOUR_ACHIEVEMENT_ID",true);
					}
				}
			}
		}
		else
		{
			promptError.SetActive(true);
			promptErrorAnim.PlayForward();
		}
	}
}
