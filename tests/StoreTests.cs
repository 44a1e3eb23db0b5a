/*
 * These tests open the store scene and set balances through ValuableItemsManager. They then send
 * the scene's own commands and check prompts, prices, saved counts and the log lines that were
 * printed. A trade runs in order: a Check command picks a prompt from the balances and holds the
 * item as pending, an optional currency choice follows, and FinalizePurchase pays or shows the
 * error. Foil packs go through the Billing object, and the back key closes an open prompt or else
 * leaves for the main menu.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The store scene: trading coins or foil cards for items and skins (TradeChecker with
/// TradingBasicStuff), buying foil cards (BillingBasicStuff on the billing stand-in), the back keys
/// (InputSoftkeysStore, InputSoftkeysStorePrompt, MenuSceneLauncher).
/// </summary>
public class StoreTests
{
	/// <summary>
	/// The names of the item buttons: each button object is "Button" plus one of these.
	/// </summary>
	static readonly string[] Items = { "Shield1", "Shield2", "Shield3", "SpeedReduction", "GhostPotion", "CowboySkin2", "CowboySkin3", "NinjaSkin2", "NinjaSkin3" };
	/// <summary>
	/// Foil pack sizes, which appear in the button names ButtonBuy{n}Foils and the billing commands
	/// Purchase{n}FoilCards.
	/// </summary>
	static readonly int[] Packs = { 20, 50, 100, 250, 500 };

	static ValuableItemsManager Vim
	{
		get { return ValuableItemsManager.Instance; }
	}

	/// <summary>
	/// The item buttons and the dragger: all locked or all usable.
	/// </summary>
	static void AssertItemsLocked(bool locked)
	{
		foreach (string item in Items)
		{
			// A prompt locks the items by turning off their colliders.
			Assert.Equal(!locked, TestHost.ColliderOn("Button" + item));
		}
		// The dragger is locked and unlocked with the buttons.
		Assert.Equal(!locked, TestHost.ColliderOn("StoreDragger"));
	}

	static void AssertPacksUsable(bool usable)
	{
		foreach (int pack in Packs)
		{
			// Failing billing prompts turn these colliders off until the prompt closes.
			Assert.Equal(usable, TestHost.ColliderOn("ButtonBuy" + pack + "Foils"));
		}
	}

	[Fact]
	public void TradingCoinsForAShieldThroughTheTradeTypePrompt()
	{
		TestHost.Start("StoreScene");
		Vim.SaveCoins(5000);
		Vim.SaveFoilCards(100);

		// With 5000 coins and 100 foils, both prices for the bronze shield (800 coins or 7 foils)
		// are affordable, so the store asks which to pay with.
		TestHost.Run("send TradeChecker CheckShield1", "wait 0.5");
		Assert.True(TestHost.Active("PromptTradeType"));
		// Price labels keep the exact spacing shown, with a trailing space and, for foils, a
		// leading one.
		Assert.Equal("800 ", TestHost.Label("TradeTypeCoinsPriceLabel"));
		Assert.Equal(" 7 ", TestHost.Label("TradeTypeFoilsPriceLabel"));
		AssertItemsLocked(true);

		// Choosing coins swaps the trade-type prompt for the coins confirmation, which names the
		// item in lower case.
		TestHost.Run("send TradeChecker ConfirmTradeTypeCoins", "wait 1");
		Assert.False(TestHost.Active("PromptTradeType"));
		Assert.True(TestHost.Active("PromptPurchaseCoins"));
		Assert.Equal("bronze shield", TestHost.Label("PurchaseCoinsItemLabel"));
		Assert.Equal("800 ", TestHost.Label("PurchaseCoinsPriceLabel"));

		// Finishing the trade opens the confirmation with a capitalised name and its sprite, and
		// adds one shield.
		TestHost.Run("send TradeChecker FinalizePurchase");
		Assert.True(TestHost.Active("PromptConfirmation"));
		Assert.Equal("Bronze shield", TestHost.Label("JustBoughtItemLabel"));
		Assert.Equal("shieldbronze", TestHost.Find("JustBoughtSprite").GetComponent<UISprite>().spriteName);
		int shields = -1;
		Assert.True(Vim.ReadShields1(ref shields));
		Assert.Equal(1, shields);
		// The balance paid shows at once; the other label is left as the store opened with it.
		Assert.Equal("4200 ", TestHost.Label("CoinsLabel"));
		// The foils label still shows the fresh file's 0, since SaveFoilCards does not redraw it.
		Assert.Equal("0 ", TestHost.Label("FoilsLabel"));
	}

	[Fact]
	public void TheBalancesChooseThePrompt()
	{
		TestHost.Start("StoreScene");

		// Coins only: straight to the coins confirmation.
		Vim.SaveCoins(1000);
		// 1000 coins exactly meet the potion's price, and with no foils the trade-type choice is
		// skipped.
		TestHost.Run("send TradeChecker CheckGhostPotion");
		Assert.False(TestHost.Active("PromptTradeType"));
		Assert.True(TestHost.Active("PromptPurchaseCoins"));
		Assert.Equal("ghostifying potion", TestHost.Label("PurchaseCoinsItemLabel"));
		Assert.Equal("1000 ", TestHost.Label("PurchaseCoinsPriceLabel"));
		AssertItemsLocked(true);
		// Closing the prompt with the back key unlocks the items and drops the pending trade, so
		// the FinalizePurchase below only errors and takes no coins.
		TestHost.Run("key escape", "wait 1");
		Assert.False(TestHost.Active("PromptPurchaseCoins"));
		AssertItemsLocked(false);
		TestHost.Run("send TradeChecker FinalizePurchase");
		Assert.True(TestHost.Active("PromptError"));
		Assert.Equal(1000, TestHost.Coins());
		TestHost.Run("key escape", "wait 1");

		// Foils only: the foils confirmation, and the skin becomes available.
		Vim.SaveCoins(0);
		// With 0 coins and 40 foils, the skin's 35-foil price leads to the foils confirmation,
		// leaving 5 foils after the purchase.
		Vim.SaveFoilCards(40);
		TestHost.Run("send TradeChecker CheckNinjaSkin3");
		Assert.True(TestHost.Active("PromptPurchaseFoils"));
		Assert.Equal("Sassy", TestHost.Label("PurchaseFoilsItemLabel"));
		Assert.Equal("35 ", TestHost.Label("PurchaseFoilsPriceLabel"));
		TestHost.Run("send TradeChecker FinalizePurchase");
		Assert.Equal("Sassy", TestHost.Label("JustBoughtItemLabel"));
		Assert.Equal("skinninja3", TestHost.Find("JustBoughtSprite").GetComponent<UISprite>().spriteName);
		bool owned = false;
		Assert.True(Vim.ReadAvailableSkinSN3(ref owned));
		Assert.True(owned);
		Assert.Equal(5, TestHost.Foils());

		// The same skin again: already had, and the skin just bought is no longer pending.
		Vim.SaveFoilCards(40);
		// Checking an owned skin shows its own prompt with nothing pending, so finalizing errors
		// and the 40 foils stay.
		TestHost.Run("send TradeChecker CheckNinjaSkin3");
		Assert.True(TestHost.Active("PromptAlreadyHaveSkin"));
		AssertItemsLocked(true);
		TestHost.Run("send TradeChecker FinalizePurchase");
		Assert.True(TestHost.Active("PromptError"));
		Assert.Equal(40, TestHost.Foils());
		TestHost.Run("key escape", "wait 1");
		Assert.False(TestHost.Active("PromptAlreadyHaveSkin"));

		// Neither enough.
		Vim.SaveFoilCards(6);
		// With 0 coins and 6 foils, neither 800 coins nor 7 foils is affordable, so only the
		// failed prompt shows and the items stay locked.
		TestHost.Run("send TradeChecker CheckShield1");
		Assert.True(TestHost.Active("PromptFailed"));
		Assert.False(TestHost.Active("PromptPurchaseCoins") || TestHost.Active("PromptPurchaseFoils") || TestHost.Active("PromptTradeType"));
		AssertItemsLocked(true);
	}

	[Fact]
	public void FinalizePurchasePaysTheChosenCurrencyOrShowsTheError()
	{
		TestHost.Start("StoreScene");
		Vim.SaveCoins(2000);
		Vim.SaveFoilCards(20);

		// Both enough, foils chosen: only the foils pay, and no coins count as spent.
		TestHost.Run("send TradeChecker CheckShield2", "send TradeChecker ConfirmTradeTypeFoils", "wait 1");
		// Both balances cover the silver shield here. The foils choice sends this trade to the
		// foils confirmation, where the price is 15 foils.
		Assert.True(TestHost.Active("PromptPurchaseFoils"));
		Assert.Equal("silver shield", TestHost.Label("PurchaseFoilsItemLabel"));
		Assert.Equal("15 ", TestHost.Label("PurchaseFoilsPriceLabel"));
		TestHost.Run("send TradeChecker FinalizePurchase");
		Assert.Equal("Silver shield", TestHost.Label("JustBoughtItemLabel"));
		Assert.Equal("shieldsilver", TestHost.Find("JustBoughtSprite").GetComponent<UISprite>().spriteName);
		int shields = -1;
		Assert.True(Vim.ReadShields2(ref shields));
		Assert.Equal(1, shields);
		// 20 − 15 = 5 foils, and that label updates after the trade.
		Assert.Equal(5, TestHost.Foils());
		Assert.Equal("5 ", TestHost.Label("FoilsLabel"));
		Assert.Equal(2000, TestHost.Coins());
		// Coins untouched: cspnt, the saved coins-spent total, stays at 0.
		Assert.Equal(0, PlayerPrefs.GetInt("cspnt", 0));
		TestHost.Run("key escape", "wait 1");

		// The coins went elsewhere between the check and the purchase: the error, nothing changes.
		TestHost.Run("send TradeChecker CheckGhostPotion");
		// The balance drops below the 1000-coin price after the check has chosen the coins prompt.
		Vim.SaveCoins(500);
		TestHost.Run("send TradeChecker FinalizePurchase");
		Assert.True(TestHost.Active("PromptError"));
		Assert.False(TestHost.Active("PromptConfirmation"));
		Assert.Equal(500, TestHost.Coins());
		// The coins label keeps its opening 0, because no coin trade went through.
		Assert.Equal("0 ", TestHost.Label("CoinsLabel"));
		int potions = -1;
		Assert.True(Vim.ReadPotions(ref potions));
		Assert.Equal(0, potions);
	}

	[Fact]
	public void TradesCompleteTheTradeQuestAndCountCoinsTowardTheAchievement()
	{
		// Slot 3 holds a trade quest (type 7) worth 50 xp, so a trade made in the store completes
		// it.
		TestHost.Start("StoreScene", "Q3\tint\t7", "Q3X\tint\t50");
		Vim.SaveCoins(10000);
		const string achievement = "play games: unlockAchievement YOUR_ACHIEVEMENT_ID";

		// The speed reduction costs 2500 coins, and that amount is added to cspnt.
		string output = TestHost.Capture("send TradeChecker CheckSpeedReduction", "send TradeChecker FinalizePurchase");
		Assert.True(TestHost.Active("QuestCompleteBanner"));
		Assert.Equal("50 xp", TestHost.Label("QuestXpLabel"));
		Assert.Equal(1, PlayerPrefs.GetInt("Q3TC", 0));
		Assert.Equal(2500, PlayerPrefs.GetInt("cspnt", 0));
		// Count matches whole printed lines, so it reports 0 here: the achievement line is not
		// printed at 2500 spent.
		Assert.Equal(0, TestHost.Count(output, achievement));
		TestHost.Run("key escape", "wait 3");
		Assert.False(TestHost.Active("QuestCompleteBanner"));

		// Two potion trades of 1000 coins each, with the confirmation closed between them.
		output = TestHost.Capture("send TradeChecker CheckGhostPotion", "send TradeChecker FinalizePurchase", "key escape", "wait 1",
			"send TradeChecker CheckGhostPotion", "send TradeChecker FinalizePurchase");
		Assert.Equal(4500, PlayerPrefs.GetInt("cspnt", 0));
		// Across both trades, the achievement unlock is printed exactly once.
		Assert.Equal(1, TestHost.Count(output, achievement));
		Assert.False(TestHost.Active("QuestCompleteBanner"));
		// 10000 − 2500 − 1000 − 1000 = 5500, and the quest already done shows no banner again.
		Assert.Equal(5500, TestHost.Coins());
	}

	[Fact]
	public void BuyingFoilCardsUnpaidShowsTheErrorAndAddsNoFoils()
	{
		TestHost.Start("StoreScene");
		Vim.SaveCoins(1234);
		Vim.SaveFoilCards(56);
		// Reloading the store makes its labels read the balances that were just saved.
		TestHost.Load("StoreScene");
		Assert.Equal("1234 ", TestHost.Label("CoinsLabel"));
		Assert.Equal("56 ", TestHost.Label("FoilsLabel"));
		AssertPacksUsable(true);
		Assert.Equal(Color.white, TestHost.Find("ButtonBuy20Foils").GetComponent<UISprite>().color);

		TestHost.Run("send Billing Purchase50FoilCards");
		Assert.True(TestHost.Active("BillingPromptFailed"));
		Assert.Equal("There has been an error with your purchase... D:", TestHost.Label("BillingErrorTitleLabel"));
		Assert.Equal("Error purchasing: Purchase not paid: billing is not available here", TestHost.Label("BillingErrorLabel"));
		Assert.Equal(56, TestHost.Foils());
		Assert.Equal("56 ", TestHost.Label("FoilsLabel"));
		AssertPacksUsable(false);

		// The back key closes the billing prompt and stays in the store, which unlocks the packs
		// again.
		TestHost.Run("key escape", "wait 1");
		Assert.Equal("StoreScene", EngineHost.CurrentScene);
		Assert.False(TestHost.Active("BillingPromptFailed"));
		AssertPacksUsable(true);
	}

	[Fact]
	public void APaidPackAddsItsFoilsOnceConsumed()
	{
		TestHost.Start("StoreScene");
		Vim.SaveFoilCards(56);
		// This flag makes purchases succeed. It is reset in finally because tests share this
		// static and run one at a time.
		GoogleIAB.PurchasesSucceedForTests = true;
		try
		{
			TestHost.Run("send Billing Purchase20FoilCards");
		}
		finally
		{
			GoogleIAB.PurchasesSucceedForTests = false;
		}
		Assert.True(TestHost.Active("BillingPromptConfirmation"));
		Assert.Equal("20", TestHost.Label("BillingConfirmationLabel"));
		// 56 + 20 = 76 foils, and the label is redrawn.
		Assert.Equal(76, TestHost.Foils());
		Assert.Equal("76 ", TestHost.Label("FoilsLabel"));
		Assert.False(TestHost.Active("BillingPromptFailed"));
	}

	[Fact]
	public void BillingNotSupportedShowsItsPromptAndSellsNothing()
	{
		TestHost.Start("StoreScene");
		// This reports that billing is unsupported, as the billing plugin would, and locks the
		// packs.
		TestHost.Find("Billing").GetComponent<BillingBasicStuff>().AndroidBillingUnsupported("no billing service");
		Assert.True(TestHost.Active("BillingPromptFailed"));
		Assert.Equal("It seems like your device does not support in-app purchases...", TestHost.Label("BillingErrorTitleLabel"));
		AssertPacksUsable(false);

		TestHost.Run("key escape", "wait 1");
		// After that report, a pack purchase only logs a line: no prompt opens and the foils stay
		// at 0.
		string output = TestHost.Capture("send Billing Purchase20FoilCards", "wait 0.5");
		Assert.Contains("Billing unsupported, cannot complete purchase.", output);
		Assert.False(TestHost.Active("BillingPromptFailed"));
		Assert.Equal("0 ", TestHost.Label("FoilsLabel"));
	}

	[Fact]
	public void BackKeyLeadsToTheMainMenuAndTheStoreWorksOnTheNextVisit()
	{
		TestHost.Start("StoreScene");
		// The back key starts the exit, but the launcher object turns on only in the next frame.
		string output = TestHost.Capture("key escape");
		Assert.False(TestHost.Active("MenuSceneLauncher"));
		output += TestHost.Capture("wait 0.1");
		Assert.True(TestHost.Active("MenuSceneLauncher"));
		Assert.Equal(1, TestHost.Count(output, "audio: Play PaperRipSound"));
		Assert.Equal(1, TestHost.Count(output, "audio: Play Button"));
		// The scene changes between 0.4 s and 0.7 s after that frame.
		TestHost.Run("wait 0.4");
		Assert.Equal("StoreScene", EngineHost.CurrentScene);
		TestHost.Run("wait 0.3");
		Assert.Equal("MainMenuScene", EngineHost.CurrentScene);

		// The store opened again must take billing commands afresh, which is why the packs are
		// usable and an unpaid purchase shows its error.
		TestHost.Run("send StoreSceneLauncher StoreScenePending", "wait 0.8");
		Assert.Equal("StoreScene", EngineHost.CurrentScene);
		AssertPacksUsable(true);
		output = TestHost.Capture("send Billing Purchase20FoilCards");
		Assert.Equal(1, TestHost.Count(output, "Error purchasing. Error code: Purchase not paid: billing is not available here"));
		Assert.True(TestHost.Active("BillingPromptFailed"));
	}

	[Fact]
	public void BackKeyWithAPromptOpenOnlyClosesThePrompt()
	{
		TestHost.Start("StoreScene");
		TestHost.Run("send TradeChecker CheckShield1", "wait 0.5");
		Assert.True(TestHost.Active("PromptFailed"));
		// With a fresh file there are no coins or foils, so the earlier check shows the failed
		// prompt. Escape closes only that prompt, with the button sound and no paper rip.
		string output = TestHost.Capture("key escape", "wait 1");
		Assert.Equal("StoreScene", EngineHost.CurrentScene);
		Assert.False(TestHost.Active("MenuSceneLauncher"));
		Assert.False(TestHost.Active("PromptFailed"));
		AssertItemsLocked(false);
		Assert.Equal(1, TestHost.Count(output, "audio: Play Button"));
		Assert.Equal(0, TestHost.Count(output, "audio: Play PaperRipSound"));

		// The trade-type prompt's back key also drops the pending trade.
		Vim.SaveCoins(5000);
		Vim.SaveFoilCards(100);
		// The trade-type prompt is open when escape is pressed. It closes, and the pending trade
		// goes with it.
		TestHost.Run("send TradeChecker CheckShield1", "key escape", "wait 1");
		Assert.False(TestHost.Active("PromptTradeType"));
		AssertItemsLocked(false);
		TestHost.Run("send TradeChecker FinalizePurchase");
		Assert.True(TestHost.Active("PromptError"));
		Assert.Equal(5000, TestHost.Coins());
		Assert.Equal(100, TestHost.Foils());

		// The same when the store's handler runs after the prompt's in the frame.
		InputSoftkeysStore first = InputSoftkeysStore.Instance;
		// A second store handler, added later in the frame with the first disabled, shares the
		// same launcher.
		InputSoftkeysStore late = SceneKit.Add<InputSoftkeysStore>("LateInputSoftkeysStore");
		late.launcher = first.launcher;
		first.enabled = false;
		// The first escape closes the open error prompt. The second closes a new trade-type
		// prompt, so the store stays open.
		TestHost.Run("key escape", "wait 1", "send TradeChecker CheckShield1", "key escape", "wait 1");
		Assert.Equal("StoreScene", EngineHost.CurrentScene);
		// With no prompt open, escape now leaves for the main menu.
		TestHost.Run("key escape", "wait 1");
		Assert.Equal("MainMenuScene", EngineHost.CurrentScene);
	}

	[Fact]
	public void WithSoundsOffTheBackKeysClickSilently()
	{
		// With effects off, the button click is silent, but the paper rip still plays once on
		// leaving.
		TestHost.Start("StoreScene", "audioFxEnabled\tint\t0");
		TestHost.Run("send TradeChecker CheckShield1");
		string output = TestHost.Capture("key escape", "wait 1", "key escape", "wait 1");
		Assert.Equal("MainMenuScene", EngineHost.CurrentScene);
		Assert.Equal(0, TestHost.Count(output, "audio: Play Button"));
		Assert.Equal(1, TestHost.Count(output, "audio: Play PaperRipSound"));
	}
}
