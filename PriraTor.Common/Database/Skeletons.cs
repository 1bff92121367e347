// Rows for the bulk inserts of the journal (PriraTor.Database.Extensibility.Skeletons), written from their callers.
using System;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;

namespace PriraTor.Database.Extensibility.Skeletons
{
    /// <summary>
    /// One trade row ready for bulk insert. The instrument is carried as IHistoricalInstrument
    /// rather than by ID, and the row carries no ID of its own.
    /// </summary>
    public class TradeSkeleton
    {
        public decimal Shares { get; set; }
        public decimal Price { get; set; }
        public DateTime Date { get; set; }
        public IHistoricalInstrument Instrument { get; set; }
        public string TransactionID { get; set; }
        public decimal Commission { get; set; }
        public string Exchange { get; set; }
        public long AccountID { get; set; }
        public TradeFlag Flags { get; set; }
        /// <summary>
        /// The rate that turns this trade's amounts into the account's base currency.
        /// </summary>
        public decimal ExchangeRateToBase { get; set; }
        /// <summary>
        /// Null when the trade opens nothing; together with OpenClose it ties a closing trade to
        /// the trade it closes.
        /// </summary>
        public long? OpenTradeID { get; set; }
        public OpenCloseFlag OpenClose { get; set; }
        public string Notes { get; set; }
        public DateTime? SettlementDate { get; set; }
    }

    /// <summary>
    /// One account value for one date.
    /// </summary>
    public class EquitySkeleton
    {
        public long AccountID { get; set; }
        public DateTime Date { get; set; }
        public decimal Value { get; set; }
    }

    /// <summary>
    /// Unlike TradeSkeleton, this row names its instrument by ID. BindOpenTradeID, when set,
    /// attaches the order to an open trade.
    /// </summary>
    public class OrderSkeleton
    {
        public long AccountID { get; set; }
        public long InstrumentID { get; set; }
        public long? BindOpenTradeID { get; set; }
        public DateTime Date { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public OrdrType OrderType { get; set; }
        public decimal Price { get; set; }
    }

    /// <summary>
    /// CashTransactionExt in this program derives the base-currency amount as Value times
    /// ExchangeRate. This row carries both factors, so both must be filled.
    /// </summary>
    public class CashTransactionSkeleton
    {
        public long AccountID { get; set; }
        public DateTime Date { get; set; }
        public DateTime? ReportDate { get; set; }
        public decimal Value { get; set; }
        public CashTransactionType Type { get; set; }
        public string Description { get; set; }
        public string ISOCurrencySymbol { get; set; }
        public long? BindOpenTradeID { get; set; }
        public bool Temporary { get; set; }
        public decimal ExchangeRate { get; set; }
        public string TransactionID { get; set; }
    }

    /// <summary>
    /// A rate per currency per date with no account, unlike ICurrencyRate, which also carries an
    /// AccountID.
    /// </summary>
    public class CurrencyRateSkeleton
    {
        public DateTime Date { get; set; }
        public string Currency { get; set; }
        public decimal Value { get; set; }
    }

    /// <summary>
    /// A directed pair: the rate converts CurrencyFrom into CurrencyTo.
    /// </summary>
    public class TaxCurrencySkeleton
    {
        public DateTime Date { get; set; }
        public string CurrencyFrom { get; set; }
        public string CurrencyTo { get; set; }
        public decimal Rate { get; set; }
    }
}
