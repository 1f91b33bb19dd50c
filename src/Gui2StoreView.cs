/// <summary>
/// The store of one currency: the player's total, and a button for each of the store's packs of that
/// currency, named by the pack's id and priced at the market price; pressing one buys the pack.
/// </summary>
public class Gui2StoreView : Gui2View
{
    private readonly string currencyId;
    private readonly Gui2Label total;

    public Gui2StoreView(string currencyId)
    {
        this.currencyId = currencyId;
        total = AddLabel("Total");
        AddButton("CloseButton", Hide);
    }

    public override void Show()
    {
        Buttons.RemoveRange(1, Buttons.Count - 1);
        Labels.RemoveRange(1, Labels.Count - 1);
        StoreManager store = StoreManager.Instance;
        foreach (StoreItem pack in store.CurrencyPacks)
        {
            if (pack.CurrencyId == currencyId)
            {
                string id = pack.Id;
                AddButton(id, delegate { store.RunCoroutine(store.BuyMarketItem(id)); });
                AddLabel(id).text = pack.CurrencyAmount + " for " + pack.MarketPrice;
            }
        }
        base.Show();
    }

    public override void Refresh()
    {
        total.text = (currencyId == StoreManager.CoinId ? RunnerSaveGame.TotalCoins : RunnerSaveGame.Revives).ToString();
    }

    public void UpdateTotalAnimated()
    {
        Refresh();
    }
}
