/*
 * Holds one tradable instrument's details as returned for an account, with sizes, distances and
 * margin rate kept as strings. The parser's exchange-rate lookup reads only name.
 */
namespace Oanda.V20.Model
{
    using System.Reflection;

    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class Instrument
    {
        public string displayName { get; set; }

        public int displayPrecision { get; set; }

        public string marginRate { get; set; }

        public string maximumOrderUnits { get; set; }

        public string maximumPositionSize { get; set; }

        public string maximumTrailingStopDistance { get; set; }

        public string minimumTradeSize { get; set; }

        public string minimumTrailingStopDistance { get; set; }

        /// <summary>
        /// Compared with names built as "XXX_YYY" by UpdateExchangeRates, and split on '_' by
        /// GetCurrency.
        /// </summary>
        public string name { get; set; }

        public int pipLocation { get; set; }

        public int tradeUnitsPrecision { get; set; }

        public string type { get; set; }
    }
}
