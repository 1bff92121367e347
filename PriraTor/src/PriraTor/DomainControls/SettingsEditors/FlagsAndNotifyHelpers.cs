// Helpers TradedMarketModel names in PriraTor.Common.Utils: flag add/remove on TradedMarkets and a PropertyChanged raiser.
using System.ComponentModel;
using PriraTor.ServiceModel;

namespace PriraTor.Common.Utils
{
    public static class TradedMarketsExtensions
    {
        /// <summary>
        /// Bitwise OR: adding a flag that is already set leaves the value unchanged.
        /// </summary>
        public static TradedMarkets Add(this TradedMarkets markets, TradedMarkets flag)
        {
            return markets | flag;
        }

        public static TradedMarkets Remove(this TradedMarkets markets, TradedMarkets flag)
        {
            // AND with the complement clears only the bits of flag; removing a flag that is not
            // set changes nothing.
            return markets & ~flag;
        }
    }

    public static class PropertyChangedHelper
    {
        public static void Notify<T>(PropertyChangedEventHandler handler, object sender, string propertyName)
        {
            // With no subscribers the handler is null and nothing is raised.
            handler?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
        }
    }
}
