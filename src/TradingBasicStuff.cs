using UnityEngine;

/// <summary>
/// Store trades: pays for an item with coins or foil cards, shows the new balance and grants it.
/// </summary>
public class TradingBasicStuff : MonoBehaviour
{
	public enum ItemId
	{
		Nothing,
		Shield1,
		Shield2,
		Shield3,
		SpeedReduction,
		GhostPotion,
		CowboySkin2,
		CowboySkin3,
		NinjaSkin2,
		NinjaSkin3
	}
	
	public enum TradeType
	{
		Nothing,
		Coins,
		Foils
	}
	
	public static TradingBasicStuff Instance;
	
	/// <summary>
	/// The store's balance labels, the same as BillingBasicStuff's.
	/// </summary>
	public ChangeLabelText coinsLabel;
	public ChangeLabelText foilsLabel;
	
	#region Unity Methods
	void Awake()
	{
		Instance = this;
	}
	#endregion
	
	#region Public Methods
	/// <summary>
	/// Returns false and changes nothing when the item has no price in that currency, the balance
	/// cannot be read or is too low. Otherwise saves and shows the balance less the price, grants
	/// the item and returns true.
	/// </summary>
	public bool TryTradeItem(ItemId item, TradeType type)
	{
		int price = GetPrice(item, type);
		if (price < 0)
		{
			return false;
		}
		
		int balance = 0;
		if (type == TradeType.Coins)
		{
			if (!ValuableItemsManager.Instance.ReadCoins(ref balance) || balance < price)
			{
				return false;
			}
			ValuableItemsManager.Instance.SaveCoins(balance - price);
			coinsLabel.SetLabelText((balance - price).ToString()+" ");
		}
		else
		{
			if (!ValuableItemsManager.Instance.ReadFoilCards(ref balance) || balance < price)
			{
				return false;
			}
			ValuableItemsManager.Instance.SaveFoilCards(balance - price);
			foilsLabel.SetLabelText((balance - price).ToString()+" ");
		}
		
		GrantItem(item);
		return true;
	}
	#endregion
	
	/// <summary>
	/// -1 where the item cannot be had for that currency (Shield3 and the skins only for foils).
	/// </summary>
	private int GetPrice(ItemId item, TradeType type)
	{
		bool coins = (type == TradeType.Coins);
		if (type == TradeType.Nothing)
		{
			return -1;
		}
		
		switch (item)
		{
			case ItemId.Shield1:
				return coins ? PricesTradeAndBuy.shield1CoinsPrice : PricesTradeAndBuy.shield1FoilsPrice;
			case ItemId.Shield2:
				return coins ? PricesTradeAndBuy.shield2CoinsPrice : PricesTradeAndBuy.shield2FoilsPrice;
			case ItemId.Shield3:
				return coins ? -1 : PricesTradeAndBuy.shield3FoilsPrice;
			case ItemId.SpeedReduction:
				return coins ? PricesTradeAndBuy.speedReductionCoinsPrice : PricesTradeAndBuy.speedReductionFoilsPrice;
			case ItemId.GhostPotion:
				return coins ? PricesTradeAndBuy.ghostPotionCoinsPrice : PricesTradeAndBuy.ghostPotionFoilsPrice;
			case ItemId.CowboySkin2:
			case ItemId.CowboySkin3:
			case ItemId.NinjaSkin2:
			case ItemId.NinjaSkin3:
				return coins ? -1 : PricesTradeAndBuy.skinFoilsPrice;
		}
		return -1;
	}
	
	/// <summary>
	/// Counts go up by one; a count that fails its read check restarts from 0, as
	/// BillingBasicStuff does for foil cards.
	/// </summary>
	private void GrantItem(ItemId item)
	{
		ValuableItemsManager vim = ValuableItemsManager.Instance;
		int count = 0;
		switch (item)
		{
			case ItemId.Shield1:
				if (!vim.ReadShields1(ref count)) count = 0;
				vim.SaveShields1(count + 1);
				break;
			case ItemId.Shield2:
				if (!vim.ReadShields2(ref count)) count = 0;
				vim.SaveShields2(count + 1);
				break;
			case ItemId.Shield3:
				if (!vim.ReadShields3(ref count)) count = 0;
				vim.SaveShields3(count + 1);
				break;
			case ItemId.SpeedReduction:
				if (!vim.ReadSpeedReds(ref count)) count = 0;
				vim.SaveSpeedReds(count + 1);
				break;
			case ItemId.GhostPotion:
				if (!vim.ReadPotions(ref count)) count = 0;
				vim.SavePotions(count + 1);
				break;
			case ItemId.CowboySkin2:
				vim.SaveAvailableSkinSC2(true);
				break;
			case ItemId.CowboySkin3:
				vim.SaveAvailableSkinSC3(true);
				break;
			case ItemId.NinjaSkin2:
				vim.SaveAvailableSkinSN2(true);
				break;
			case ItemId.NinjaSkin3:
				vim.SaveAvailableSkinSN3(true);
				break;
		}
	}
}
