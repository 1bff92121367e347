/*
 * Represents one trade as a mutable object with stored fields for price, shares, commission,
 * exchange rate, dates and notes. Amounts are derived and recomputed on every read. Boolean
 * properties such as Hidden and Temporary are views over the single Flags value, and each one sets
 * or clears one flag through the Has, Add and Remove helpers. Tags are not stored on the trade;
 * they are loaded from the tag service whenever they are enumerated.
 */
using Autofac;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtensionCollections;
using PriraTor.Framework.Utils;
using System;

namespace PriraTor.Framework.ModelExtension
{
	public class TradeExt
	{
		public static readonly int MaxNoteSize = 3900;

		#region Private Fields

		/// <summary>
		/// Created once in the constructor and bound to this trade, so every enumeration of Tags
		/// queries by this trade's ID.
		/// </summary>
		private readonly TradeTagCollectionExt tags;

		private long tradeID;
		private long accountID;
		private decimal commission;
		private DateTime date;
		private string exchange;
		private decimal exchangeRateToBase;
		private TradeFlag flags;
		private InstrumentExt instrument;
		private string notes;
		private OpenCloseFlag openClose;
		private long? openTradeID;
		private decimal price;
		private DateTime? settlementDate;
		private decimal shares;
		private string transactionID;
		#endregion

		#region Public Constructors

		public TradeExt(long id,  ITagDatabaseService tagDatabaseService)
        {
			ID = id;
			tags = new TradeTagCollectionExt(this, tagDatabaseService);
		}

		#endregion

		#region Public Properties
		public long ID
		{
			get { return tradeID; }
			private set { tradeID = value; }
		}
		public long AccountID
		{
			get { return accountID; }
			set { accountID = value; }
		}

		public decimal Amount
		{
			// Recomputed from Price, Shares and the instrument's Multiplier on each read, so
			// Instrument must be assigned first. For example, price 2.5, shares -100 and
			// multiplier 100 give -25000, which makes sells negative.
			get { return Price* Shares * Instrument.Multiplier; }
		}

		public decimal AmountInBase
		{
			// Converts by multiplying, so an Amount of 25000 at a rate of 0.9 gives 22500.
			get { return Amount * ExchangeRateToBase; }
		}

		public decimal Commission
		{
			get { return commission; }
			set { commission = value; }
		}

		public decimal CommissionInBase
		{
			// Uses the same rate as AmountInBase, so both base values change together when
			// ExchangeRateToBase is set.
			get { return Commission*ExchangeRateToBase; }
		}

		public DateTime Date
		{
			get { return date; }
			set { date = value; }
		}

		public string Exchange
		{
			get { return exchange; }
			set { exchange = value; }
		}

		public decimal ExchangeRateToBase
		{
			get { return exchangeRateToBase; }
			set { exchangeRateToBase = value; }
		}

		public TradeFlag Flags
		{
			get { return flags; }
			set { flags = value; }
		}

		public bool Hidden
		{
			get { return Flags.Has(TradeFlag.Hidden); }
			// Writes back the whole Flags value with only this flag added or removed; the boolean
			// flag properties below all follow the same pattern.
			set { Flags = value ? Flags.Add(TradeFlag.Hidden) : this.Flags.Remove(TradeFlag.Hidden); }
		}

		public bool Temporary
		{
			get { return Flags.Has(TradeFlag.Temporary); }
			set { Flags = value ? Flags.Add(TradeFlag.Temporary) : this.Flags.Remove(TradeFlag.Temporary); }
		}

		public bool IsOptionsExecised
		{
			get { return Flags.Has(TradeFlag.OptionsExecised); }
			set { Flags = value ? Flags.Add(TradeFlag.OptionsExecised) : this.Flags.Remove(TradeFlag.OptionsExecised); }
		}

		public bool ReinvestedDividend
		{
			get { return Flags.Has(TradeFlag.ReinvestedDividend); }
			set { Flags = value ? Flags.Add(TradeFlag.ReinvestedDividend) : this.Flags.Remove(TradeFlag.ReinvestedDividend); }
		}

		public InstrumentExt Instrument
		{
			get { return instrument; }
			set { instrument = value; }
		}

		public bool IsAutoHidden
		{
			get { return Flags.Has(TradeFlag.AutoHidden); }
			set { Flags = value ? Flags.Add(TradeFlag.AutoHidden) : this.Flags.Remove(TradeFlag.AutoHidden); }
		}

		public bool IsFakeTrade
		{
			get { return Flags.Has(TradeFlag.FakeTrade); }
			set { Flags = value ? Flags.Add(TradeFlag.FakeTrade) : this.Flags.Remove(TradeFlag.FakeTrade); }
		}

		public string Notes
		{
			get { return notes; }
			set { notes = value; }
		}

		public OpenCloseFlag OpenClose
		{
			get { return openClose; }
			set { openClose = value; }
		}

		public long? OpenTradeID
		{
			get { return openTradeID; }
			set { openTradeID = value; }
		}

		public decimal Price
		{
			get { return price; }
			set { price = value; }
		}

		public DateTime? SettlementDate
		{
			get { return settlementDate; }
			set { settlementDate = value; }
		}

		public decimal Shares
		{
			get { return shares; }
			set { shares = value; }
		}

		public System.Collections.Generic.IEnumerable<TagExt> Tags
		{
			// Returns the live collection rather than a copy, so each enumeration queries the tag
			// service again.
			get { return tags; }
		}

		public TradeDirection TradeDirection
		{
			// Zero shares counts as Sell, because only a strictly positive quantity is treated as
			// a Buy.
			get { return this.Shares > 0 ? TradeDirection.Buy : TradeDirection.Sell; }
		}

		public string TransactionID
		{
			get { return transactionID; }
			set { transactionID = value; }
		}
		#endregion
	}
}
