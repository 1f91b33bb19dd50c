/*
 * Runs purchases through StoreManager and the store views. The outcome is steered through
 * GoogleIAB, which pays the next purchase, and the Kongregate Mtx receipt check, which accepts the
 * next receipt. Purchases counts StartPurchase analytics events, so a test can tell how many
 * purchases actually began.
 */
using System.Linq;
using Xunit;

public class StoreTests
{
    private static int Purchases
    {
        // Events are counted by name prefix, and the tests compare the count before and after
        // clicks rather than expecting an absolute number.
        get { return KongregateAPI.GetAPI().Analytics.Events.Count(e => e.StartsWith("StartPurchase")); }
    }

    [Fact]
    public void StoreOpensWithThePacksAtTheirMarketPrices()
    {
        Play.Start("Menu");
        Assert.All(StoreManager.Instance.Items, item => Assert.Equal("$0.99", item.MarketPrice));
        Assert.Contains("$0.99", Pomelo.Analytics.MarketPrices);
        Play.Do("click CurrencyCounterView.RevivesButton");
        Assert.Contains("view ReviveStoreView Total=\"3\" " + StoreManager.Revives20Pack + "=\"20 for $0.99\"", Host.Show());
        // Seven buttons are expected in the revive store.
        Assert.Equal(7, Gui2.Instance.ReviveStoreView.Buttons.Count);
    }

    [Fact]
    public void UnpaidPurchaseEndsInTheStoreErrorWithNothingCredited()
    {
        Play.Start("Menu");
        Play.Do("click CurrencyCounterView.CoinsButton", "click CoinStoreView." + StoreManager.Coins5000Pack);
        Assert.Contains("view StoreProcessView Message=\"Processing\"", Host.Show());
        // The purchase was never paid, so three frames later the process view shows the store
        // error and no coins are credited.
        Play.Do("frames 3");
        Assert.Contains("view StoreProcessView Message=\"Store error\"", Host.Show());
        Assert.Equal(0, RunnerSaveGame.TotalCoins);
    }

    [Theory]
    [InlineData(true, 5000)]
    [InlineData(false, 0)]
    public void PaidPurchaseIsCreditedOnlyWithAValidReceipt(bool valid, int coins)
    {
        Play.Start("Menu");
        GoogleIAB.PayNextPurchase();
        // A paid purchase whose receipt is not accepted credits nothing and leaves the process
        // view open. With both steps done, it credits 5000 coins and closes the view.
        if (valid)
        {
            KongregateAPI.GetAPI().Mtx.AcceptNextReceipt();
        }
        Play.Do("click CurrencyCounterView.CoinsButton", "click CoinStoreView." + StoreManager.Coins5000Pack, "frames 5");
        Assert.Equal(coins, RunnerSaveGame.TotalCoins);
        Assert.Equal(!valid, Gui2.Instance.StoreProcessView.Visible);
    }

    [Fact]
    public void RestoreAppliesOwnedPurchasesAgain()
    {
        Play.Start("Menu");
        StoreManager store = StoreManager.Instance;
        GoogleIAB.PayNextPurchase();
        KongregateAPI.GetAPI().Mtx.AcceptNextReceipt();
        store.RunCoroutine(store.BuyMarketItem(StoreManager.CoinDoubler));
        Play.Do("frames 3");
        Assert.True(RunnerSaveGame.HasCoinDoubler);
        // Ownership is cleared so that only the restore can set it again. The restore needs a
        // fresh receipt acceptance.
        RunnerSaveGame.SetPowerUpOwned(StoreManager.CoinDoubler, false);
        KongregateAPI.GetAPI().Mtx.AcceptNextReceipt();
        store.RunCoroutine(store.RestoreTransactions());
        Play.Do("frames 3");
        Assert.True(RunnerSaveGame.HasCoinDoubler);
        Assert.False(Gui2.Instance.StoreProcessView.Visible);
    }

    [Fact]
    public void OnePurchaseRunsAtATime()
    {
        Play.Start("Menu");
        int before = Purchases;
        // The second click arrives while the first purchase is still running, so only one start is
        // recorded.
        Play.Do("click CurrencyCounterView.CoinsButton", "click CoinStoreView." + StoreManager.Coins5000Pack, "click CoinStoreView." + StoreManager.Coins1000Pack);
        Assert.Equal(before + 1, Purchases);
        // After three frames the first purchase has ended, and a new click starts another one.
        Play.Do("frames 3", "click CoinStoreView." + StoreManager.Coins1000Pack);
        Assert.Equal(before + 2, Purchases);
    }
}
