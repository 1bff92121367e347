/*
 * Holds one account's summary as deserialized from JSON. Money values, margin figures and ids stay
 * strings, and any caller that needs numbers must parse them. AccountView copies alias, id and
 * currency from it. That currency is what ParseAnAccount compares with the database base currency
 * before importing anything.
 */
namespace Oanda.V20.Model
{
    using System.Reflection;

    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class AccountExtended
    {
        public string NAV { get; set; }

        public string alias { get; set; }

        public string balance { get; set; }

        public string createdByUserID { get; set; }

        public string createdTime { get; set; }

        public string currency { get; set; }

        public bool hedgingEnabled { get; set; }

        public string id { get; set; }

        /// <summary>
        /// Kept as a string; AccountView stores its own numeric last id and parses strings through
        /// SetLastTransactionID.
        /// </summary>
        public string lastTransactionID { get; set; }

        public string marginAvailable { get; set; }

        public string marginCloseoutMarginUsed { get; set; }

        public string marginCloseoutNAV { get; set; }

        public string marginCloseoutPercent { get; set; }

        public string marginCloseoutPositionValue { get; set; }

        public string marginCloseoutUnrealizedPL { get; set; }

        public string marginRate { get; set; }

        public string marginUsed { get; set; }

        public int openPositionCount { get; set; }

        public int openTradeCount { get; set; }

        public int pendingOrderCount { get; set; }

        public string pl { get; set; }

        public string positionValue { get; set; }

        public string resettablePL { get; set; }

        public string unrealizedPL { get; set; }

        public string withdrawalLimit { get; set; }
    }
}
