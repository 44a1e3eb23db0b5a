/*
 * Checks ValuableItemsManager through StoreScene. On a first start every read succeeds and gives
 * zero, or false for a skin. Saved counts come back after a restart. A stored count changed
 * outside the manager, or paired with another item's checksum, fails to read and leaves the
 * caller's value alone.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The checksummed saved items (ValuableItemsManager), through the store scene that holds them.
/// </summary>
public class ValuableItemsTests
{
	[Fact]
	public void FirstLaunchWritesEveryItemAtZeroAndSavedCountsReadBackNextLaunch()
	{
		TestHost.Start("StoreScene");
		ValuableItemsManager items = ValuableItemsManager.Instance;
		// count starts at -1 and skin at true, so each assert passes only if the read succeeds and
		// writes the stored value into the ref.
		int count = -1;
		bool skin = true;
		Assert.True(items.ReadCoins(ref count) && count == 0);
		Assert.True(items.ReadFoilCards(ref count) && count == 0);
		Assert.True(items.ReadShields3(ref count) && count == 0);
		Assert.True(items.ReadSkinSallyNinja(ref count) && count == 0);
		Assert.True(items.ReadAvailableSkinSN3(ref skin) && !skin);

		items.SaveCoins(1234);
		items.SaveShields2(3);
		TestHost.Restart("StoreScene");

		items = ValuableItemsManager.Instance;
		Assert.True(items.ReadCoins(ref count));
		Assert.Equal(1234, count);
		Assert.True(items.ReadShields2(ref count));
		Assert.Equal(3, count);
		// The coins label shows the saved count followed by a space.
		Assert.Equal("1234 ", TestHost.Label("CoinsLabel"));
	}

	[Fact]
	public void AValueChangedBehindItsBackFailsToReadAndLeavesTheCountAsItWas()
	{
		TestHost.Start("StoreScene");
		ValuableItemsManager items = ValuableItemsManager.Instance;
		items.SaveFoilCards(40);
		PlayerPrefs.SetInt("FoilCardCount", PlayerPrefs.GetInt("FoilCardCount") + 1);

		int count = 7;
		Assert.False(items.ReadFoilCards(ref count));
		Assert.Equal(7, count);

		// A checksum copied from another item does not pass either.
		items.SaveCoins(40);
		PlayerPrefs.SetString("FCH", PlayerPrefs.GetString("CCH"));
		PlayerPrefs.SetInt("FoilCardCount", PlayerPrefs.GetInt("NormalCardCount"));
		Assert.False(items.ReadFoilCards(ref count));
		Assert.Equal(7, count);
	}
}
