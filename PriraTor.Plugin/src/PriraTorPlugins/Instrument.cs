/*
 * A mutable record for one tradable instrument; expiry, put or call, strike and underlying only
 * mean something for the matching TradeType, and nothing checks that they agree.
 */
using System;

namespace PriraTorPlugins
{
    public class Instrument
    {
        public enum TradeType { Stock, Futures, FuturesOption, Option, Forex, Bond, Warrant, CFD, Index }
        public enum OptType { Put, Call, NA }

        public string Ticker { get; set; }
        public string Currency { get; set; }

        public decimal Multiplier { get; set; }

        public TradeType Type { get; set; }

        public DateTime ExpirationDate { get; set; }
        public OptType OptionType { get; set; }
        public decimal Strike { get; set; }
        public string UnderlyingSymbol { get; set; }

        public object Tag { get; set; }

        public string Exchange { get; set; }

        /// <summary>
        /// Returns the ticker alone, so lists and string formatting show just the symbol, or null
        /// while Ticker is unset.
        /// </summary>
        public override string ToString()
        {
            return Ticker;
        }
    }
}
