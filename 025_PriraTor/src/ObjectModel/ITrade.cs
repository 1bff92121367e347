/*
 * Describes a trade entity: its settable core fields such as shares, price, dates, flags and
 * account, its read-only amounts and direction, its tag collection, and a Reload call. Amount,
 * AmountInBase, CommissionInBase, TradeDirection and Tags have getters only, so callers cannot set
 * them through this interface.
 */
using System;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Trade
    /// </summary>
    public interface ITrade : IEntityBase
    {
        long AccountID { get; set; }
        decimal Amount { get; }
        decimal AmountInBase { get; }
        decimal Commission { get; set; }
        decimal CommissionInBase { get; }
        DateTime Date { get; set; }
        string Exchange { get; set; }
        decimal ExchangeRateToBase { get; set; }
        TradeFlag Flags { get; set; }
        bool Hidden { get; set; }
        Instrument Instrument { get; set; }
        bool IsAutoHidden { get; set; }
        bool IsOptionsExecised { get; set; }
        string Notes { get; set; }
        OpenCloseFlag OpenClose { get; set; }
        long? OpenTradeID { get; set; }
        decimal Price { get; set; }
        bool ReinvestedDividend { get; set; }
        DateTime? SettlementDate { get; set; }
        decimal Shares { get; set; }
        ITradeTagCollection Tags { get; }
        bool Temporary { get; set; }
        TradeDirection TradeDirection { get; }
        string TransactionID { get; set; }

        void Reload();
    }
}
