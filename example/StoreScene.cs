// Builds the store scene: the saved-items and audio managers, the back-key handler
// (InputSoftkeysStore, made before the prompts' handlers so that a prompt's cancel comes after it
// in the same frame), the trading side (TradingBasicStuff and TradeChecker) with the item buttons,
// the dragger and its seven prompts, the foil-card side (BillingBasicStuff) with the coin and foil
// labels, the five packs and its two prompts, the quest-complete banner, the scroll bar and the
// paper sheet that leads back to the main menu (MenuSceneLauncher, off).
using UnityEngine;

public static class StoreScene
{
	public static void Build()
	{
		// First, so that their Awake and Start come before the others' Start.
		SceneKit.Add<ValuableItemsManager>("ValuableItemsManager");
		AudioEnabledManager audio = SceneKit.Add<AudioEnabledManager>("AudioEnabledManager");
		InputSoftkeysStore input = SceneKit.Add<InputSoftkeysStore>("InputSoftkeysStore");

		GameObject ui = SceneKit.Make("StoreUI");
		ButtonFunctions back = SceneKit.Button("ButtonBack", ui);

		// The items, on the panel the dragger scrolls.
		GameObject dragger = SceneKit.Make("StoreDragger", ui);
		Collider draggerCollider = SceneKit.Box(dragger, Vector3.zero, new Vector3(10f, 4f, 1f));
		string[] items = { "Shield1", "Shield2", "Shield3", "SpeedReduction", "GhostPotion", "CowboySkin2", "CowboySkin3", "NinjaSkin2", "NinjaSkin3" };
		ButtonFunctions[] itemButtons = new ButtonFunctions[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			itemButtons[i] = SceneKit.Button("Button" + items[i], dragger);
		}

		// The foil card packs with their prices (none known until the billing service gives them).
		int[] packs = { 20, 50, 100, 250, 500 };
		ButtonFunctions[] packButtons = new ButtonFunctions[packs.Length];
		ChangeLabelText[] priceNums = new ChangeLabelText[packs.Length];
		ChangeLabelText[] priceCurrs = new ChangeLabelText[packs.Length];
		for (int i = 0; i < packs.Length; i++)
		{
			packButtons[i] = SceneKit.Button("ButtonBuy" + packs[i] + "Foils", dragger);
			priceNums[i] = SceneKit.Label("Price" + packs[i] + "Label", packButtons[i].gameObject);
			priceCurrs[i] = SceneKit.Label("Currency" + packs[i] + "Label", packButtons[i].gameObject);
		}

		GameObject scroll = SceneKit.Make("StoreScrollBar", ui);
		scroll.AddComponent<StoreScrollBar>().scrollBar = scroll.AddComponent<UIScrollBar>();

		// Trading: the controller and its prompts.
		GameObject tradeObject = SceneKit.Make("TradeChecker");
		TradingBasicStuff trading = tradeObject.AddComponent<TradingBasicStuff>();
		TradeChecker trade = tradeObject.AddComponent<TradeChecker>();
		trade.bfButtons = itemButtons;
		trade.draggerCollider = draggerCollider;

		InputSoftkeysStorePrompt tradeType = Prompt("PromptTradeType", ui, "ButtonTradeCoins", "ButtonTradeFoils", "ButtonCancelTradeType");
		tradeType.cancelTradeType = true;
		// CancelTradeType plays the prompt back itself.
		tradeType.anim = null;
		trade.labelTradeTypeCoinsPrice = SceneKit.Label("TradeTypeCoinsPriceLabel", tradeType.gameObject);
		trade.labelTradeTypeFoilsPrice = SceneKit.Label("TradeTypeFoilsPriceLabel", tradeType.gameObject);

		InputSoftkeysStorePrompt purchaseCoins = Prompt("PromptPurchaseCoins", ui, "ButtonConfirmCoinsPurchase", "ButtonCancelCoinsPurchase");
		purchaseCoins.cancelPurchase = true;
		trade.labelPurchaseCoinsPrice = SceneKit.Label("PurchaseCoinsPriceLabel", purchaseCoins.gameObject);
		trade.labelPurchaseCoinsItemId = SceneKit.Label("PurchaseCoinsItemLabel", purchaseCoins.gameObject);

		InputSoftkeysStorePrompt purchaseFoils = Prompt("PromptPurchaseFoils", ui, "ButtonConfirmFoilsPurchase", "ButtonCancelFoilsPurchase");
		purchaseFoils.cancelPurchase = true;
		trade.labelPurchaseFoilsPrice = SceneKit.Label("PurchaseFoilsPriceLabel", purchaseFoils.gameObject);
		trade.labelPurchaseFoilsItemId = SceneKit.Label("PurchaseFoilsItemLabel", purchaseFoils.gameObject);

		InputSoftkeysStorePrompt confirmation = Prompt("PromptConfirmation", ui, "ButtonCloseConfirmation");
		trade.labelJustBoughtItemId = SceneKit.Label("JustBoughtItemLabel", confirmation.gameObject);
		trade.spriteJustBought = SceneKit.Make("JustBoughtSprite", confirmation.gameObject).AddComponent<UISprite>();

		InputSoftkeysStorePrompt failed = Prompt("PromptFailed", ui, "ButtonCloseFailed");
		InputSoftkeysStorePrompt error = Prompt("PromptError", ui, "ButtonCloseError");
		error.cancelPurchase = true;
		InputSoftkeysStorePrompt alreadyHave = Prompt("PromptAlreadyHaveSkin", ui, "ButtonCloseAlreadyHaveSkin");

		trade.promptTradeType = tradeType.gameObject;
		trade.promptTradeTypeAnim = tradeType.GetComponent<PromptAnim>();
		trade.promptPurchaseCoins = purchaseCoins.gameObject;
		trade.promptPurchaseCoinsAnim = purchaseCoins.anim;
		trade.promptPurchaseFoils = purchaseFoils.gameObject;
		trade.promptPurchaseFoilsAnim = purchaseFoils.anim;
		trade.promptConfirmation = confirmation.gameObject;
		trade.promptConfirmationAnim = confirmation.anim;
		trade.promptFailed = failed.gameObject;
		trade.promptFailedAnim = failed.anim;
		trade.promptError = error.gameObject;
		trade.promptErrorAnim = error.anim;
		trade.promptAlreadyHaveSkin = alreadyHave.gameObject;
		trade.promptAlreadyHaveSkinAnim = alreadyHave.anim;

		// The banner of a completed "trade your cards" quest: the HUD stays on to time it.
		QuestCompleteHUD questHud = SceneKit.Add<QuestCompleteHUD>("QuestCompleteHUD", ui);
		questHud.banner = SceneKit.Make("QuestCompleteBanner", questHud.gameObject, false);
		questHud.xpLabel = SceneKit.Label("QuestXpLabel", questHud.banner);
		trade.questXpLabel = questHud.xpLabel;
		trade.questCompleteHUD = questHud;

		// Buying foil cards: the controller, its labels and its prompts.
		BillingBasicStuff billing = SceneKit.Add<BillingBasicStuff>("Billing");
		billing.coinsLabel = SceneKit.Label("CoinsLabel", ui);
		billing.foilsLabel = SceneKit.Label("FoilsLabel", ui);
		trading.coinsLabel = billing.coinsLabel;
		trading.foilsLabel = billing.foilsLabel;
		billing.label1Num = priceNums[0];
		billing.label1Curr = priceCurrs[0];
		billing.label2Num = priceNums[1];
		billing.label2Curr = priceCurrs[1];
		billing.label3Num = priceNums[2];
		billing.label3Curr = priceCurrs[2];
		billing.label4Num = priceNums[3];
		billing.label4Curr = priceCurrs[3];
		billing.label5Num = priceNums[4];
		billing.label5Curr = priceCurrs[4];
		billing.bfButtons = packButtons;

		InputSoftkeysStorePrompt billingConfirmation = Prompt("BillingPromptConfirmation", ui, "ButtonCloseBillingConfirmation");
		billingConfirmation.billing = billing;
		billing.confirmationLabel = SceneKit.Label("BillingConfirmationLabel", billingConfirmation.gameObject);
		billing.promptConfirmation = billingConfirmation.gameObject;
		billing.promptConfirmationAnim = billingConfirmation.anim;

		InputSoftkeysStorePrompt billingFailed = Prompt("BillingPromptFailed", ui, "ButtonCloseBillingFailed");
		billingFailed.billing = billing;
		billing.errorTitleLabel = SceneKit.Label("BillingErrorTitleLabel", billingFailed.gameObject);
		billing.errorLabel = SceneKit.Label("BillingErrorLabel", billingFailed.gameObject);
		billing.promptFailed = billingFailed.gameObject;
		billing.promptFailedAnim = billingFailed.anim;

		// The paper sheet back to the main menu: off until MenuScenePending, and its own prompt
		// animation.
		PromptAnim sheet = SceneKit.Prompt("MenuSceneLauncher", ui);
		MenuSceneLauncher launcher = sheet.gameObject.AddComponent<MenuSceneLauncher>();
		launcher.bf = back;
		launcher.sheetPromptAnim = sheet;

		input.launcher = launcher;
		input.bf = back;
		audio.buttonSounds = SceneKit.ButtonSounds.ToArray();
	}

	/// <summary>
	/// A store prompt (off) with its buttons, and its back-key handler playing it back.
	/// </summary>
	static InputSoftkeysStorePrompt Prompt(string name, GameObject parent, params string[] buttons)
	{
		PromptAnim anim = SceneKit.Prompt(name, parent);
		foreach (string button in buttons)
		{
			SceneKit.Button(button, anim.gameObject);
		}
		InputSoftkeysStorePrompt handler = anim.gameObject.AddComponent<InputSoftkeysStorePrompt>();
		handler.anim = anim;
		return handler;
	}
}
