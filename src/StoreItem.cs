/// <summary>
/// A product of the store. A currency pack gives CurrencyAmount of the currency CurrencyId.
/// </summary>
public class StoreItem
{
    public string Id;
    public bool Consumable = true;
    public int CurrencyAmount;
    public string CurrencyId;
    public string MarketPrice;

    public bool IsCurrencyPack
    {
        get { return !string.IsNullOrEmpty(CurrencyId) && CurrencyAmount > 0; }
    }

    public string Description
    {
        get { return IsCurrencyPack ? CurrencyAmount + " " + CurrencyId : Id; }
    }
}
