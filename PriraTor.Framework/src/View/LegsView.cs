/*
 * Holds one trade leg as plain settable properties with no logic of its own, so whatever code
 * fills it decides how each amount relates to its in-base counterpart.
 */
namespace PriraTor.View
{
    using System;
    using PriraTor.Common;
    using PriraTor.Framework.ModelExtension;

    public class LegsView : ISupportsCurrency, ISupportsAccountID
    {
        public string Ticker { get; set; }
        public string Currency { get; set; }
        public decimal Quantity { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountInBase { get; set; }
        public decimal Profit { get; set; }
        public decimal ProfitInBase { get; set; }
        public decimal NetProfit { get; set; }
        public decimal NetProfitInBase { get; set; }
        public decimal Commission { get; set; }
        public decimal CommissionInBase { get; set; }
        public PositionDirection PositionDirection { get; set; }
        public OptionType OptionType { get; set; }
        public decimal Strike { get; set; }
        public InstrumentType AssetCategory { get; set; }
        public decimal AverageOpenPrice { get; set; }
        public decimal AverageClosePrice { get; set; }
        /// <summary>
        /// Not nullable, so an unset entry date reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime EntryDate { get; set; }
        /// <summary>
        /// Nullable, so a leg may carry no exit date at all.
        /// </summary>
        public DateTime? ExitDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public decimal Multiplier { get; set; }
        /// <summary>
        /// A reference type, so it stays null until a caller assigns it.
        /// </summary>
        public InstrumentExt Instrument { get; set; }
        public long AccountID { get; set; }
    }
}
