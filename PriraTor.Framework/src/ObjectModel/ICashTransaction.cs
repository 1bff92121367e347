/*
 * Describes a stored cash movement on an account: an amount with its currency code and exchange
 * rate, an execution time, a type, a temporary flag, and an optional link to an open trade or
 * split position. It inherits ID, Update and Delete from IEntityBase. The account and the bound
 * trade or position are referenced only by numeric IDs, not by objects, so nothing here checks
 * that those IDs exist.
 */
using System;

using PriraTor.Common;

using PriraTor.ObjectModel;
namespace PriraTor.Database.Extensibility.Model
{

    /// <summary>
    /// ValueInBase has only a getter, so callers cannot assign the account-currency amount
    /// directly; they set Value, ExchangeRate and ISOCurrencySymbol and then write the record with
    /// Update.
    /// </summary>
    public interface ICashTransaction : IEntityBase
    {
        /// <summary>
        /// Account Id (references to IEntity {Account}.ID)
        /// </summary>
        long AccountID { get; set; }

        /// <summary>
        /// The bound OpenTrade
        /// </summary>
        long? BindOpenTradeID { get; set; }

        /// <summary>
        /// The bound split position if there is one
        /// </summary>
        long? BindSplitPositionID { get; set; }

        /// <summary>
        /// The (execution) date + time of the transaction
        /// </summary>
        DateTime Date { get; set; }
        DateTime? ReportDate { get; set; }

        /// <summary>
        /// An additional description
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// If the value gets streamed out from a foreign account, the ExchangeRate will be stored so that ValueInBase can be calculated.
        /// </summary>
        decimal ExchangeRate { get; set; }
        /// <summary>
        /// The ISO currency code in which the transaction is denominated (e.g. EUR). 
        /// </summary>
        string ISOCurrencySymbol { get; set; }

        /// <summary>
        /// Whether the transaction is temporary
        /// </summary>
        bool Temporary { get; set; }

        /// <summary>
        /// The id of the transaction
        /// </summary>
        string TransactionID { get; set; }

        /// <summary>
        /// The transaction type
        /// </summary>
        CashTransactionType Type { get; set; }

        /// <summary>
        /// The cash value
        /// </summary>
        decimal Value { get; set; }
        /// <summary>
        /// The cash value in the currency that is used by the current account. 
        /// </summary>
        decimal ValueInBase { get; }
    }
}
