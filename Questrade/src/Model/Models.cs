// The broker's REST records the importer reads (accounts, executions, candles, symbols); member names are the JSON keys.
using System;
using System.Collections.Generic;

namespace Questrade.Model
{
    /// <summary>
    /// Account record from the accounts reply; number is the int that GetExecutions puts into its
    /// request path.
    /// </summary>
    public class Account
    {
        /// <summary>
        /// Enum members are matched by their JSON names, because RestService deserializes with a
        /// StringEnumConverter.
        /// </summary>
        public UserAccountType type { get; set; }
        public int number { get; set; }
        public AccountStatus status { get; set; }
        public bool isPrimary { get; set; }
        public bool isBilling { get; set; }
        public ClientAccountType clientAccountType { get; set; }
    }

    public class Execution
    {
        public long symbolId { get; set; }
        /// <summary>
        /// Quantities, prices and fees are decimal, so amounts keep their decimal digits exactly
        /// instead of being rounded in binary.
        /// </summary>
        public decimal quantity { get; set; }
        public OrderSide side { get; set; }
        public decimal price { get; set; }
        public long orderId { get; set; }
        public DateTime timestamp { get; set; }
        public decimal commission { get; set; }
        public decimal executionFee { get; set; }
        public decimal secFee { get; set; }
        public decimal canadianExecutionFee { get; set; }
    }

    public class Candle
    {
        public DateTime start { get; set; }
        public decimal open { get; set; }
        public decimal close { get; set; }
        public decimal high { get; set; }
        public decimal low { get; set; }
        public decimal volume { get; set; }
    }

    public class Symbol
    {
        public string symbol { get; set; }
        public long symbolId { get; set; }
        public string description { get; set; }
        public string currency { get; set; }
        public string listingExchange { get; set; }
        /// <summary>
        /// The option fields are nullable so a JSON null deserializes to null; a non-nullable
        /// member makes Json.NET throw on a null value.
        /// </summary>
        public SecurityType? securityType { get; set; }
        public DateTime? optionExpiryDate { get; set; }
        public OptionType? optionType { get; set; }
        public decimal? optionStrikePrice { get; set; }
        public decimal tradeUnit { get; set; }
        public OptionDeliverables optionContractDeliverables { get; set; }
    }

    public class OptionDeliverables
    {
        /// <summary>
        /// The initializer leaves an empty list when the key is absent, so underlyings can be
        /// enumerated without a null check unless the reply carries an explicit null.
        /// </summary>
        public List<UnderlyingMultiplierPair> underlyings { get; set; } = new List<UnderlyingMultiplierPair>();
    }

    public class UnderlyingMultiplierPair
    {
        public string underlyingSymbol { get; set; }
    }
}
