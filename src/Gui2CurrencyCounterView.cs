/// <summary>
/// The player's coins and revives, with buttons that open their stores.
/// </summary>
public class Gui2CurrencyCounterView : Gui2View
{
    private readonly Gui2Label coins;
    private readonly Gui2Label revives;

    public Gui2CurrencyCounterView()
    {
        coins = AddLabel("Coins");
        revives = AddLabel("Revives");
        AddButton("CoinsButton", delegate { Gui2.Instance.CoinStoreView.ShowAnimated(); });
        AddButton("RevivesButton", delegate { Gui2.Instance.ReviveStoreView.ShowAnimated(); });
    }

    public override void Refresh()
    {
        coins.text = RunnerSaveGame.TotalCoins.ToString();
        revives.text = RunnerSaveGame.Revives.ToString();
    }

    /// <summary>
    /// Earns the coins in the game.
    /// </summary>
    public void IncrementCoins(int amount, bool animated)
    {
        RunnerSaveGame.AddCoinsGame(amount);
        Refresh();
    }

    public void PlayCoinAddStore()
    {
        Refresh();
    }

    public void PlayReviveAddStore()
    {
        Refresh();
    }
}
