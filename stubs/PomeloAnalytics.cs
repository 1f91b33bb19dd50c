// Stand-in for the analytics plug-in (Pomelo.Analytics): records what is logged.
using System.Collections.Generic;

namespace Pomelo
{
    public static class Analytics
    {
        public static readonly List<string> MarketPrices = new List<string>();

        public static void LogMarketPriceString(string marketPrice)
        {
            MarketPrices.Add(marketPrice);
        }
    }
}
