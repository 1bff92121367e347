/*
 * Describes a trade entity: account, instrument, date, shares, price, commission and exchange rate
 * to base, with flags, notes, tags and an optional opening trade link. The amounts in trade and
 * base currency, the commission in base currency and the trade direction are read-only.
 */
namespace PriraTor.ObjectModel
{
    using System;
    using PriraTor.Database.Extensibility.Enums;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Framework.DbServices;
    using PriraTor.Framework.ModelExtension;

    //-------------------------------------------------------------------

    public interface ITrade : IEntityBase
    {
        //---------------------------------------------------------------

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

		/// <summary>
		/// OpenTradeID is nullable. The Create overloads that take a long? openTradeID supply it.
		/// </summary>
		long? OpenTradeID { get; set; }

		decimal Price { get; set; }

		bool ReinvestedDividend { get; set; }

		DateTime? SettlementDate { get; set; }

		decimal Shares { get; set; }

		/// <summary>
		/// Tags is read-only, so tags change only through the collection's own methods.
		/// </summary>
		ITradeTagCollection Tags { get; }

		bool Temporary { get; set; }

		TradeDirection TradeDirection { get; }

		string TransactionID { get; set; }
        //---------------------------------------------------------------
        void Reload();
    }

    //-------------------------------------------------------------------
}
