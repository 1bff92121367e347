/*
 * Maps rows of the Trades table to Trade objects and back, using the EntityBase and DALHelper
 * helpers with SQL texts kept in the nested Metadata class. Every public Create overload runs down
 * a chain to _Create, which forces the commission negative, inserts the row through CreateNoLoad
 * and reads it back with Load. Single-trade and filtered list loads use one query joined with
 * Instruments, so LoadWithInstrument fills both the instrument and the trade from the same reader
 * row. GetAll and GetAllNonOrdered instead read bare trade rows and attach instruments from a
 * dictionary. Skeleton carries imported values into BulkInsert, which writes rows by column
 * position rather than through SQL text.
 */
namespace PriraTor.ObjectModel
{
	using System;
	using System.Collections.Generic;
	using System.Security.Cryptography;
	using System.Text;
	using System.Diagnostics;
	using System.Data.Common;
	using PriraTor.Framework.Utils;
	using System.Data.SqlServerCe;
	using System.ComponentModel;
	using System.Linq;

	[DebuggerDisplay("Trade Shares={_Shares}, Price={_Price}, ID={_ID}, Date={_Date}")]
	public class Trade : EntityBase
	{
		/// <summary>
		/// Stored as an int in the Flags column and combined bitwise, so one trade can carry
		/// several flags, e.g. Hidden | Open gives 0x5; the boolean properties below each set or
		/// clear one bit.
		/// </summary>
		[Flags]
		public enum FlagType
		{
			Hidden = 0x1,
			Temporary = 0x2,
			Open = 0x4,
			AutoHidden = 0x8,
			OptionsExercised = 0x10,
			ReinvestedDividend = 0x20
		};

		/// <summary>
		/// Stored as an int in the OpenClose column; the shorter creation overloads default it to
		/// NA.
		/// </summary>
		public enum OpenCloseFlag
		{
			Open = 1,
			Close = 2,
			NA = 3
		};

		/// <summary>
		/// Never stored; TradeDirection derives it from the sign of the share count.
		/// </summary>
		public enum Direction
		{
			Sell,
			Buy
		};

		#region fields
		/// <summary>
		/// Signed quantity: TradeDirection treats a positive value as a buy and anything else as a
		/// sell.
		/// </summary>
		decimal _Shares;
		decimal _Price;
		DateTime _Date;
		/// <summary>
		/// Set by LoadWithInstrument or by the dictionary lookup in GetAll; the instance Update
		/// writes this object's ID, not _InstrumentID, so the two must agree before saving.
		/// </summary>
		Instrument _Instrument;
		string _TransactionID;
		FlagType _Flags;
		long _AccountID;
		decimal _Commission;
		string _Exchange;
		/// <summary>
		/// Multiplier into the base currency, applied by AmountInBase and CommissionInBase;
		/// persisted in the ExchangeRate column.
		/// </summary>
		decimal _ExchangeRate;
		/// <summary>
		/// Filled by Load from the row itself, even when no Instrument object is attached; GetAll
		/// uses it as the dictionary key.
		/// </summary>
		long _InstrumentID;
		long? _OpenTradeID;
		OpenCloseFlag _OpenClose;
		string _Notes;
        DateTime? _SettlementDate;
		#endregion

		public static readonly int MaxNoteSize = 3900;

		#region properies
		public decimal Shares
		{
			get { return _Shares; }
			set { _Shares = value; }
		}

		public decimal Price
		{
			get { return _Price; }
			set { _Price = value; }
		}

		public DateTime Date
		{
			get { return _Date; }
			set { _Date = value; }
		}

		[Browsable(false)]
		public Instrument Instrument
		{
			get { return _Instrument; }
			set { _Instrument = value; }
		}

		public string TransactionID
		{
			get { return _TransactionID; }
			set { _TransactionID = value; }
		}

		public long? OpenTradeID
		{
			get { return _OpenTradeID; }
			set { _OpenTradeID = value; }
		}

		[Browsable(false)]
		public long AccountID
		{
			get { return _AccountID; }
			set { _AccountID = value; }
		}

		public FlagType Flags
		{
			get { return _Flags; }
			set { _Flags = value; }
		}

		/// <summary>
		/// Builds a new TagCollection bound to this trade on every read, so holding the returned
		/// object does not share state with later reads.
		/// </summary>
		[Browsable(false)]
		public TagCollection Tags
		{
			get { return new TagCollection(this); }
		}

		public decimal ExchangeRateToBase
		{
			get { return _ExchangeRate; }
			set { _ExchangeRate = value; }
		}

		/// <summary>
		/// Signed value in instrument currency: for example 100 shares at 2.5 with a multiplier of
		/// 100 gives 25000, and a sell of -100 gives -25000. Requires _Instrument to be set.
		/// </summary>
		public decimal Amount
		{
			get { return _Price * Shares * _Instrument.Multiplier; }
		}

		/// <summary>
		/// Converts Amount with the stored rate, e.g. 25000 at a rate of 1.2 gives 30000.
		/// </summary>
		public decimal AmountInBase
		{
			get { return Amount * _ExchangeRate; }
		}

		/// <summary>
		/// An exchange where the trade has executed
		/// </summary>
		public string Exchange
		{
			get { return _Exchange; }
			set { _Exchange = value; }
		}

		public decimal Commission
		{
			get { return _Commission; }
			set { _Commission = value; }
		}

		/// <summary>
		/// Commission is negative when the trade came through _Create, so this stays negative, e.g.
		/// -5 at rate 1.1 gives -5.5.
		/// </summary>
		public decimal CommissionInBase
		{
			get { return _Commission * _ExchangeRate; }
		}

        //
        //  Settlement date
        //

        public DateTime? SettlementDate
        {
            get { return _SettlementDate; }
            set { _SettlementDate = value; }
        }

		/// <summary>
		/// Zero shares falls into the Sell branch.
		/// </summary>
		public Direction TradeDirection { get { return _Shares > 0 ? Direction.Buy : Direction.Sell; } }

		/// <summary>
		/// The setter rewrites the whole mask, adding or removing only the Hidden bit, so other
		/// flags survive the change.
		/// </summary>
		public bool Hidden
		{
			get { return Flags.Has(FlagType.Hidden); }
		    set
		    {
		        Flags = value ? (Flags.Add(FlagType.Hidden)) : (Flags.Remove(FlagType.Hidden));
		    }
		}

		public bool Temporary
		{
			get { return Flags.Has(FlagType.Temporary); }
            set
            {
                Flags = value ? (Flags.Add(FlagType.Temporary)) : (Flags.Remove(FlagType.Temporary));
            }
		}


		/// <summary>
		/// Tests the bit directly with a mask instead of Has; the result matches the other flag
		/// properties.
		/// </summary>
		public bool IsOptionsExecised
		{
			get { return 0 != (Flags & FlagType.OptionsExercised); }
			set
			{
			    Flags = value ? (Flags.Add(FlagType.OptionsExercised)) : (Flags.Remove(FlagType.OptionsExercised));
			}
		}

		public bool ReinvestedDividend
		{
			get { return Flags.Has(FlagType.ReinvestedDividend); }
			set
			{
			    Flags = value ? (Flags.Add(FlagType.ReinvestedDividend)) : (Flags.Remove(FlagType.ReinvestedDividend));
			}
		}

		public OpenCloseFlag OpenClose
		{
			get { return _OpenClose; }
			set { _OpenClose = value; }
		}

		public string Notes
		{
			get { return _Notes; }
			set { _Notes = value; }
		}

		public bool IsAutoHidden
		{
			get { return Flags.Has(FlagType.AutoHidden); }
		    set
		    {
		        Flags = value ? (Flags.Add(FlagType.AutoHidden)) : (Flags.Remove(FlagType.AutoHidden));
		    }
		}

		#endregion   // Properties

		#region Creation
		/// <summary>
		/// Takes only the ID from the account, so the account must be non-null; no open trade is
		/// linked.
		/// </summary>
		public static Trade Create(decimal shares, decimal price, DateTime date, string transactionID, decimal commission, string exchange,
			PriraTor.Common.IHistoricalInstrument instrument, int flags, Account account, decimal exchangeRate)
		{
			return Create(shares, price, date, transactionID, commission, exchange, instrument, account.ID, flags, exchangeRate);
		}

		public static Trade Create(decimal shares, decimal price, DateTime date, string transactionID, decimal commission,
			string exchange, PriraTor.Common.IHistoricalInstrument instrument, long accountID, int flags, decimal exchangeRate, long? openTradeID)
		{
			return _Create(shares, price, date, transactionID, instrument, commission, exchange, accountID, flags, exchangeRate, openTradeID);
		}

		public static Trade Create(decimal shares, decimal price, DateTime date, string transactionID, decimal commission, string exchange,
			PriraTor.Common.IHistoricalInstrument instrument, long accountID, int flags, decimal exchangeRate)
		{
			return _Create(shares, price, date, transactionID, instrument, commission, exchange, accountID, flags, exchangeRate);
		}

		/// <summary>
		/// The shorter overloads fill the missing values with defaults: no open trade, OpenClose of
		/// NA, no notes and no settlement date.
		/// </summary>
		internal static Trade _Create(decimal shares, decimal price, DateTime date, string transactionID, PriraTor.Common.IHistoricalInstrument instrument, decimal commission,
			string exchange, long accountID, int flags, decimal exchangeRate)
		{
			return _Create(shares, price, date, transactionID, instrument, commission, exchange, accountID, flags, exchangeRate, null);
		}

		internal static Trade _Create(decimal shares, decimal price, DateTime date, string transactionID, PriraTor.Common.IHistoricalInstrument instrument, decimal commission,
			string exchange, long accountID, int flags, decimal exchangeRate, long? openTradeID)
		{
			return _Create(shares, price, date, transactionID, instrument, commission, exchange, accountID, flags, exchangeRate, openTradeID,
				OpenCloseFlag.NA, null, null);
		}

		/// <summary>
		/// Normalises the commission to a non-positive value before inserting, e.g. 4.95 and -4.95
		/// both become -4.95, then reloads the new row so the caller gets a trade with its
		/// instrument attached. The result is null if the reload finds no row.
		/// </summary>
		internal static Trade _Create(decimal shares, decimal price, DateTime date, string transactionID, PriraTor.Common.IHistoricalInstrument instrument, decimal commission,
			string exchange, long accountID, int flags, decimal exchangeRate, long? openTradeID, OpenCloseFlag openClose, string notes, DateTime? settlementDate = null)
		{
			return Load(CreateNoLoad(shares, price, date, transactionID, instrument, Math.Abs(commission) * -1, exchange, accountID, flags, exchangeRate, openTradeID, openClose, notes, settlementDate));
		}

		/// <summary>
		/// Inserts one row and returns its new ID without reading it back. Unlike _Create, it
		/// stores the commission exactly as passed. The instrument must be non-null because its ID
		/// is read here.
		/// </summary>
		public static long CreateNoLoad(decimal shares, decimal price, DateTime date, string transactionID, PriraTor.Common.IHistoricalInstrument instrument,
			decimal commission, string exchange, long accountID, int flags, decimal exchangeRate, long? openTradeID, OpenCloseFlag openClose, string notes, DateTime? settlementDate = null)
		{
			return CreateEntity(Metadata.CommandTexts.Insert, command =>
			{
				DALHelper.AddParam(command, Metadata.Columns.Shares, shares);
				DALHelper.AddParam(command, Metadata.Columns.Price, price);
				DALHelper.AddParam(command, Metadata.Columns.Date, date);
				DALHelper.AddNullableParam(command, Metadata.Columns.InstrumentID, (long?)instrument.ID);
				// The same hashing is applied in Update, so a long transaction ID is stored in one
				// form whichever path writes it.
				DALHelper.AddParam(command, Metadata.Columns.TransactionID, GetRealTransactionID(transactionID));
				DALHelper.AddParam(command, Metadata.Columns.AccountID, accountID);
				DALHelper.AddParam(command, Metadata.Columns.Commission, commission);
				DALHelper.AddParam(command, Metadata.Columns.Flags, flags);
				DALHelper.AddNullableParam(command, Metadata.Columns.Exchange, exchange);
				DALHelper.AddParam(command, Metadata.Columns.ExchangeRate, exchangeRate);
				DALHelper.AddNullableParam(command, Metadata.Columns.OpenTradeID, openTradeID);
				DALHelper.AddParam(command, Metadata.Columns.OpenClose, (int)openClose);
				DALHelper.AddNullableParam(command, Metadata.Columns.Notes, notes);
				DALHelper.AddNullableParam(command, Metadata.Columns.SettlementDate, settlementDate);
			});
		}

        /// <summary>
        /// Overwrites every column of the row with the given values, so a caller changing one field
        /// must pass all the others unchanged. Null values for the nullable columns go through
        /// AddNullableParam.
        /// </summary>
        public static void Update(long id, decimal shares, decimal price, DateTime date, string transactionID,
			long? instrumentID, decimal commission, string exchange, long accountID, int flags, decimal exchangeRate, long? openTradeID, 
			OpenCloseFlag openClose, string notes, DateTime? settlementDate)
		{
            UpdateEntity(Trade.Metadata.CommandTexts.Update, command =>
            {
                DALHelper.AddParam(command, EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(command, Metadata.Columns.Shares, shares);
                DALHelper.AddParam(command, Metadata.Columns.Price, price);
                DALHelper.AddParam(command, Metadata.Columns.Date, date);
                DALHelper.AddParam(command, Metadata.Columns.AccountID, accountID);
                DALHelper.AddNullableParam(command, Metadata.Columns.InstrumentID, instrumentID);
                DALHelper.AddParam(command, Metadata.Columns.TransactionID, GetRealTransactionID(transactionID));
                DALHelper.AddParam(command, Metadata.Columns.Commission, commission);
                DALHelper.AddParam(command, Metadata.Columns.Flags, flags);
                DALHelper.AddNullableParam(command, Metadata.Columns.Exchange, exchange);
                DALHelper.AddParam(command, Metadata.Columns.ExchangeRate, exchangeRate);
                DALHelper.AddNullableParam(command, Metadata.Columns.OpenTradeID, openTradeID);
                DALHelper.AddParam(command, Metadata.Columns.OpenClose, (int)openClose);
                DALHelper.AddNullableParam(command, Metadata.Columns.Notes, notes);
                DALHelper.AddNullableParam(command, Metadata.Columns.SettlementDate, settlementDate);
            });
		}

		/// <summary>
		/// Saves the current field values; a trade with no attached instrument writes a null
		/// InstrumentID.
		/// </summary>
		public override void Update()
		{
			Update(ID, _Shares, _Price, _Date, _TransactionID, _Instrument != null ? (long?)_Instrument.ID : null, _Commission, _Exchange,
				_AccountID, (int)_Flags, ExchangeRateToBase, _OpenTradeID, _OpenClose, _Notes, _SettlementDate);
		}
		#endregion  // Creation

		#region Loading

		/// <summary>
		/// Returns null when LoadEntity reports no row. The query inner-joins Instruments, so a
		/// trade whose instrument row is absent is not found either.
		/// </summary>
		public static Trade Load(long id)
		{
		    var trade = new Trade(id);
		    return LoadEntity<Trade>(Trade.Metadata.CommandTexts.FullEntityLoad, trade, LoadWithInstrument) ? trade : null;
		}

		/// <summary>
		/// Expects a reader row carrying both the trade and instrument column sets. The instrument
		/// is built from the same row before the trade fields are read, and a null InstrumentID
		/// leaves the trade without an instrument.
		/// </summary>
		private static void LoadWithInstrument(Trade t, DbDataReader r)
		{
		    var instrumentID = DALHelper.GetNullableInt64(r, Metadata.Columns.InstrumentID);
		    if (instrumentID.HasValue)
		    {
		        t._Instrument = new Instrument(instrumentID.Value);
		        Instrument.Load(t._Instrument, r);
		    }
		    else
		    {
		        t._Instrument = null;
		    }

		    Load(t, r);
		}

		private static void Load(Trade t, DbDataReader r)
		{
			// Read as a non-nullable value, unlike the nullable read in LoadWithInstrument.
			t._InstrumentID = DALHelper.GetInt64(r, Metadata.Columns.InstrumentID);
			t._AccountID = DALHelper.GetInt64(r, Metadata.Columns.AccountID);
			t._Shares = DALHelper.GetDecimal(r, Metadata.Columns.Shares);
			t._Price = DALHelper.GetDecimal(r, Metadata.Columns.Price);
			t._Date = DALHelper.GetDateTime(r, Metadata.Columns.Date);
			t._Commission = DALHelper.GetDecimal(r, Metadata.Columns.Commission);
			t._Exchange = DALHelper.GetNullableString(r, Metadata.Columns.Exchange);
			t._Flags = (FlagType)DALHelper.GetInt32(r, Metadata.Columns.Flags);
			t._TransactionID = DALHelper.GetNullableString(r, Metadata.Columns.TransactionID);
			t._ExchangeRate = DALHelper.GetDecimal(r, Metadata.Columns.ExchangeRate);
			t._OpenTradeID = DALHelper.GetNullableInt64(r, Metadata.Columns.OpenTradeID);
			t._OpenClose = (OpenCloseFlag)DALHelper.GetInt32(r, Metadata.Columns.OpenClose);
			t._Notes = DALHelper.GetNullableString(r, Metadata.Columns.Notes);
			t._SettlementDate = DALHelper.GetNullableDateTime(r, Metadata.Columns.SettlementDate);
		}

		#endregion // Loading

		#region Destruction

		/// <summary>
		/// Dependent records are handled first and the trade row is removed last: orders and cash
		/// transactions tied to this trade are deleted, and a last-assigned close record for the
		/// same account and instrument has its trade reference cleared and saved.
		/// </summary>
		public override void Delete()
		{
			Order.Delete(this);
			CashTransaction.DeleteByTrade(this);
			var tr = LastAssignedCloseTrade.LoadByAccountAndInstrumentID(AccountID, Instrument.ID);
			if (tr != null)
			{
				tr.TradeID = null;
				tr.Update();

			}
		    // Called with this trade's ID before the row itself is deleted.
		    Document.bzr(ID);
		    DeleteEntity(Trade.Metadata.CommandTexts.Delete);
		}

		#endregion // Destruction

		#region Retrieval

		/// <summary>
		/// Ordered by date, then by ID, so trades with equal timestamps keep a stable order.
		/// </summary>
		public static Trade[] GetByInstrumentID(long instrumentID)
		{
			return GetByID(instrumentID, Trade.Metadata.CommandTexts.FullEntityLoadByInstrumentID, Trade.Metadata.Columns.InstrumentID,
				t => new Trade(t), LoadWithInstrument);
		}

		/// <summary>
		/// Keeps the object and the stored ID in step, writes the change, then reloads so every
		/// field reflects the joined row for the new instrument.
		/// </summary>
		internal void SetInstrument(Instrument instrument)
		{
			_Instrument = instrument;
			_InstrumentID = instrument.ID;
			Update();
			Reload();
		}


		/// <summary>
		/// Same as GetByInstrumentID, but only trades whose PositionID is null are returned.
		/// </summary>
		public static Trade[] GetByInstrumentWithoutPositionID(long instrumentID)
		{
			return GetByID(instrumentID, Trade.Metadata.CommandTexts.FullEntityLoadByInstrumentWithoutPositionID, Trade.Metadata.Columns.InstrumentID,
				t => new Trade(t), LoadWithInstrument);
		}

		public static Trade[] GetByTagID(long tagID)
		{
			return GetByID(tagID, Trade.Metadata.CommandTexts.GetByTagID, Trade.Metadata.Params.TagID, t => new Trade(t), LoadWithInstrument);
		}

		public static Trade[] GetByAccountID(long accountID)
		{
			return GetByID(accountID, Trade.Metadata.CommandTexts.GetByAccountID, Trade.Metadata.Columns.AccountID, t => new Trade(t), LoadWithInstrument);
		}

		/// <summary>
		/// Returns every trade with an ID greater than the given one, ordered by date and then by
		/// ID rather than by ID.
		/// </summary>
		public static Trade[] GetByLastAssignedID(long tradeID)
		{
			return GetByID(tradeID, Trade.Metadata.CommandTexts.GetAllBiggerThanID, Trade.Metadata.Columns.ID, t => new Trade(t), LoadWithInstrument);
		}

		/// <summary>
		/// The query returns at most one row ordered by Date, so the loop body runs at most once;
		/// an empty table gives null.
		/// </summary>
		public static DateTime? GetFirstTradeDate()
		{
			DateTime? res = null;
			using (DbDataReader r = DALHelper.CreateReader(Trade.Metadata.CommandTexts.GetFirstTradeDate))
				while (r.Read())
				{
					res = DALHelper.GetNullableDateTime(r, 0);
					return res;
				}
			return null;
		}

		/// <summary>
		/// Mirror of GetFirstTradeDate with a descending order; an empty table gives null.
		/// </summary>
		public static DateTime? GetLastTradeDate()
		{
			DateTime? res = null;
			using (DbDataReader r = DALHelper.CreateReader(Trade.Metadata.CommandTexts.GetLastTradeDate))
				while (r.Read())
				{
					res = DALHelper.GetNullableDateTime(r, 0);
					return res;
				}
			return null;
		}

		/// <summary>
		/// Returns the first matching row, or null when none exists. The value is compared as
		/// given; stored IDs of 95 or more characters are in hashed form, so a caller searching for
		/// one must pass the output of GetRealTransactionID.
		/// </summary>
		public static Trade GetByTransactionID(string transactionID)
		{
			Trade res = null;
			var command = DALHelper.CreateSqlCommand(Trade.Metadata.CommandTexts.GetByTansactionID);
			DALHelper.AddParam(command, Trade.Metadata.Columns.TransactionID, transactionID);
			using (DbDataReader r = DALHelper.ExecuteReader(command))
				while (r.Read())
				{
					Trade t = new Trade(DALHelper.GetInt64(r, EntityBase.Metadata.Columns.ID));
					LoadWithInstrument(t, r);
					res = t;
					return res;
				}
			return null;
		}

		/// <summary>
		/// Loads all instruments once and attaches them by ID instead of joining per row, so trades
		/// of the same instrument share one Instrument object. Every trade's InstrumentID must
		/// exist in that dictionary, otherwise the lookup throws KeyNotFoundException.
		/// </summary>
		public new static Trade[] GetAll()
		{
			var insts = Instrument.GetAll().ToDictionary(i => i.ID);
			Trade[] trades = GetAll<Trade>(Metadata.CommandTexts.GetAll2, i => new Trade(i), Load);
			foreach (Trade trade in trades)
				trade._Instrument = insts[trade._InstrumentID];
			return trades;
		}

		/// <summary>
		/// Same as GetAll, but the rows come back in whatever order the database returns them.
		/// </summary>
		public new static Trade[] GetAllNonOrdered()
		{
			var insts = Instrument.GetAll().ToDictionary(i => i.ID);
			Trade[] trades = GetAll<Trade>(Trade.Metadata.CommandTexts.GetAllNonOrdered, i => new Trade(i), Load);
			foreach (Trade trade in trades)
				trade._Instrument = insts[trade._InstrumentID];
			return trades;
		}

		/// <summary>
		/// Refreshes this same instance from the joined query, replacing both the trade fields and
		/// the attached instrument.
		/// </summary>
		public void Reload()
		{
			LoadEntity(Trade.Metadata.CommandTexts.FullEntityLoad, this, LoadWithInstrument);
		}

		#endregion // Retrieval

		/// <summary>
		/// COUNT(*) always yields one row, so the exception is reached only if the reader returns
		/// nothing.
		/// </summary>
		public static int GetCount()
		{
			int res;
			using (DbDataReader r = DALHelper.CreateReader(Trade.Metadata.CommandTexts.GetCount))
				while (r.Read())
				{
					res = DALHelper.GetInt32(r, 0);
					return res;
				}
			throw new Exception("DB consystency error");
		}

		/// <summary>
		/// Для транзакции длинее 95 символов хеширует ее в соответствии с рекомендациями MSDN.
		/// </summary>
		public static string GetRealTransactionID(string transactionID)
		{
			// IDs shorter than 95 characters are stored unchanged. Longer ones become the Base64
			// text of their 20-byte SHA-1 hash, always 28 characters: a 120-character ID becomes a
			// 28-character string. A length of exactly 95 is hashed. The argument must be non-null
			// because Length is read first.
			if (transactionID.Length < 95)
				return transactionID;
			// SHA1 hash to save space (less than 95)
			using (SHA1CryptoServiceProvider cryptoServiceProvider = new SHA1CryptoServiceProvider())
			{
				// ASCII encoding replaces non-ASCII characters with '?', so long IDs that differ
				// only in such characters hash to the same value.
				string realTransactionID = Convert.ToBase64String(cryptoServiceProvider.ComputeHash(Encoding.ASCII.GetBytes(transactionID)));
				return realTransactionID;
			}
		}

		/// <summary>
		/// Plain carrier for imported trade values consumed by BulkInsert; it has no database
		/// identity and no load or save logic of its own.
		/// </summary>
		public class Skeleton
		{
			/// <summary>
			/// Количество ценных бумаг. Может быть отрицательным.
			/// </summary>
			public decimal Shares { get; set; }
			/// <summary>
			/// Цена одной ценной бумаги.
			/// </summary>
			public decimal Price { get; set; }
			/// <summary>
			/// Точная дата и время сделки.
			/// </summary>
			public DateTime Date { get; set; }
			/// <summary>
			/// Ценная бумага, с которой проведена сделка.
			/// </summary>
			public Common.IHistoricalInstrument Instrument { get; set; }
			/// <summary>
			/// ID транзакции, присланный дилером. В отличии от TradeID, не обязательно уникален.
			/// </summary>
			public string TransactionID { get; set; }

			public long? OpenTradeID { get; set; }

			/// <summary>
			/// Счет, к которому принадлежит сделка.
			/// </summary>
			public long AccountID { get; set; }

			/// <summary>
			/// Булевские свойства сделки. Некоторые из них пользователь видет как Tags,
			/// другие, например, Temporary - нет.
			/// </summary>
			public FlagType Flags { get; set; }
			/// <summary>
			/// Набор тэгов для сделки. Задается как массив строк с именами тэгов.
			/// </summary>
			public List<string> Tags { get; set; }

			/// <summary>
			/// Курс валюты для перевода в базовую валюту.
			/// 
			/// Для Forex сделок это не просто курс - при импорте нескольких торговых данных сначала добавляются
			/// сделки в валюте инструмента и только потом они разделяются на сделки в базовой валюте и валюте инструмента.
			/// В этот момент используется курс, который был в базовой валюте. Т.о., сделки в валюте инструмента имеют
			/// в качестве курса обменную цену, слегка отличающуюся от ExchangeRateToBase.
			/// </summary>
			public decimal ExchangeRateToBase { get; set; }

			/// <summary>
			/// Название площадки, где исполнена сделка. Заполняется при импорте.
			/// </summary>
			public string Exchange { get; set; }

			/// <summary>
			/// Комиссия за сделку до перевода сделки в базовую валюту.
			/// </summary>
			public decimal Commission { get; set; }

			/// <summary>
			/// Same single-bit update of Flags as on Trade, so other bits are kept.
			/// </summary>
			public bool Hidden
			{
				get { return Flags.Has(FlagType.Hidden); }
			    set
			    {
                    Flags = value ? (Flags.Add(FlagType.Hidden)) : (Flags.Remove(FlagType.Hidden));
			    }
			}

			public bool Temporary
			{
				get { return Flags.Has(FlagType.Temporary); }
                set
                {
                    Flags = value ? (Flags.Add(FlagType.Temporary)) : (Flags.Remove(FlagType.Temporary));
                }
			}

			public OpenCloseFlag OpenClose { get; set; }

			public string Notes { get; set; }

			public bool IsAutoHidden
			{
				get { return Flags.Has(FlagType.AutoHidden); }
                set
                {
                    Flags = value ? (Flags.Add(FlagType.AutoHidden)) : (Flags.Remove(FlagType.AutoHidden));
                }
			}

        	public DateTime? SettlementDate { get; set; }
		}

		/// <summary>
		/// Streams every skeleton into the Trades table through one reused record, writing values
		/// by ordinal position instead of through an INSERT text. The ordinals must follow the
		/// table's physical column order. The transaction ID and commission are written exactly as
		/// supplied, without the hashing or sign normalisation that the other creation paths apply.
		/// </summary>
		public static void BulkInsert(IEnumerable<Skeleton> trades)
		{
			DALHelper.CreateTableDirect("Trades", r =>
			{
				Skeleton s = null;
				// One record is created and its values are overwritten for each skeleton before
				// each Insert, so no value carries over unless the column is left unset.
				var rec = r.CreateRecord();
				foreach (Skeleton t in trades)
				{
					s = t;
					// Ordinal 0 is never set here; writing starts at ordinal 1.
					rec.SetValue(1, s.Date);
					// Each skeleton must have a non-null Instrument, because its ID is read here.
					rec.SetValue(2, s.Instrument.ID);
					rec.SetValue(3, s.TransactionID);
					rec.SetValue(4, s.Shares);
					rec.SetValue(5, s.Price);
					rec.SetValue(6, s.Exchange);
					rec.SetValue(7, s.AccountID);
					rec.SetValue(8, 0);
					rec.SetValue(9, s.Commission);
					rec.SetValue(10, (int)s.Flags);
					rec.SetValue(11, s.ExchangeRateToBase);
					rec.SetValue(12, s.OpenTradeID);
					rec.SetValue(13, (int)s.OpenClose);
					rec.SetValue(14, s.Notes);
					rec.SetValue(rec.GetOrdinal(Metadata.Columns.SettlementDate), s.SettlementDate);
					r.Insert(rec);
				}
			});
		}

		#region protected types
		/// <summary>
		/// Holds the column names and SQL texts shared by the loading, saving and query methods, so
		/// a schema change has to be made here and in the ordinal list of BulkInsert.
		/// </summary>
		protected static class Metadata
		{
			public static class Columns
			{
				#region columns

				/// <summary>
				/// Full column name
				/// </summary>
				public static readonly string ID = "ID";

				/// <summary>
				/// Column name
				/// </summary>
				public static readonly string Shares = "Shares";

				/// <summary>
				/// Column name
				/// </summary>
				public static readonly string Price = "Price";

				/// <summary>
				/// Column name
				/// </summary>
				public static readonly string Date = "Date";

				/// <summary>
				/// Full column name
				/// </summary>
				public static readonly string InstrumentID = "InstrumentID";

				/// <summary>
				/// Full column name
				/// </summary>
				public static readonly string AccountID = "AccountID";

				/// <summary>
				/// Full column name
				/// </summary>
				public static readonly string TransactionID = "TransactionID";

				/// <summary>
				/// Full column name
				/// </summary>
				public static readonly string Commission = "Commission";

				public static readonly string Exchange = "Exchange";

				/// <summary>
				/// Column name
				/// </summary>
				public static readonly string Flags = "Flags";

				public static readonly string ExchangeRate = "ExchangeRate";

				public static readonly string Rate = "Rate";

				public static readonly string OpenTradeID = "OpenTradeID";

				public static readonly string OpenClose = "OpenClose";

				public static readonly string Notes = "Notes";

				public static readonly string SettlementDate = "SettlementDate";
				
				#endregion // columns
				/// <summary>
				/// Qualifies the trade columns so they stay unambiguous in queries joined with
				/// Instruments.
				/// </summary>
				private static readonly string prefix = "Trades.";
				private static string[] colNames;
				/// <summary>
				/// Built on first read and cached. ID is left out because the joined queries select
				/// Trades.ID separately.
				/// </summary>
				public static string[] AllColumns
				{
					get
					{
						if (colNames == null)
							colNames = new string[] {
								prefix + Shares,
								prefix + Price,
								prefix + Date,
								prefix + InstrumentID,
								prefix + AccountID,
								prefix + TransactionID,
								prefix + Commission,
								prefix + Exchange,
								prefix + Flags,
								prefix + ExchangeRate,
								prefix + OpenTradeID,
								prefix + OpenClose,
								prefix + Notes,
								prefix + SettlementDate
							};
						return colNames;
					}
				}

				/// <summary>
				/// Comma-separated list used inside _FullEntityLoad.
				/// </summary>
				public static string AllTradeColumns
				{
					get { return string.Join(", ", AllColumns); }
				}
			}

			public static class CommandTexts
			{
				/// <summary>
				/// Base SELECT of Trades.ID, all trade columns and all instrument columns over an
				/// inner join. Its trailing space lets the WHERE of GetByTansactionID be appended
				/// directly.
				/// </summary>
				static readonly string _FullEntityLoad =
					"SELECT Trades.ID, " + Trade.Metadata.Columns.AllTradeColumns + ", "
					+ PriraTor.ObjectModel.Instrument.Metadata.Columns.AllInstrumentColumns +
					string.Join("",
							   new[]{
									"   FROM Trades INNER JOIN Instruments ON Trades.InstrumentID = Instruments.ID "
						});
				/// <summary>
				/// The @ parameter names here and in the texts below match the column constants
				/// passed to DALHelper.AddParam by the methods that run them.
				/// </summary>
				public static readonly string FullEntityLoad = _FullEntityLoad + " WHERE Trades.ID=@ID";
				public static readonly string FullEntityLoadByInstrumentID =
					_FullEntityLoad + "    WHERE InstrumentID=@InstrumentID" + " ORDER BY Trades.Date, Trades.ID";

				public static readonly string FullEntityLoadByInstrumentWithoutPositionID =
					_FullEntityLoad + "    WHERE InstrumentID=@InstrumentID AND PositionID is null" +
					" ORDER BY Trades.Date, Trades.ID";

				public static readonly string FullEntityLoadByUnderlyingSymbol = _FullEntityLoad +
																				 " WHERE Instruments.UnderlyingSymbol=@UnderlyingSymbol" + " ORDER BY Trades.Date, Trades.ID";

				public static readonly string Delete = "DELETE FROM Trades WHERE ID=@ID";

				/// <summary>
				/// Sets every column at once, which is why the static Update method demands a value
				/// for each.
				/// </summary>
				public static readonly string Update = // by params
													   "UPDATE Trades " +
													   "SET Shares=@Shares, Price=@Price, Date=@Date, InstrumentID=@InstrumentID, " +
													   "AccountID=@AccountID, TransactionID=@TransactionID, Commission=@Commission, " +
													   "Exchange=@Exchange, Flags=@Flags, ExchangeRate=@ExchangeRate, OpenTradeID=@OpenTradeID, OpenClose=@OpenClose, Notes=@Notes, SettlementDate=@SettlementDate " +
													   "WHERE ID=@ID";

				public static readonly string Insert =
					"INSERT INTO Trades (Shares, Price, Date, InstrumentID, AccountID, TransactionID, Commission, Exchange, Flags, ExchangeRate, OpenTradeID, OpenClose, Notes, SettlementDate) " +
					"VALUES (@Shares, @Price, @Date, @InstrumentID, @AccountID, @TransactionID, @Commission, @Exchange, @Flags, @ExchangeRate, @OpenTradeID, @OpenClose, @Notes, @SettlementDate)";

				/// <summary>
				/// The tag join is placed after the Instruments join and before WHERE, so only
				/// trades linked to the tag through Tags_X_Trades are returned.
				/// </summary>
				public static readonly string GetByTagID = _FullEntityLoad +
														   " INNER JOIN Tags_X_Trades ON Trades.ID = Tags_X_Trades.TradeID" +
														   " WHERE TagID=@TagID ORDER BY Trades.Date, Trades.ID";
				public static readonly string GetByAccountID = _FullEntityLoad + "  WHERE Trades.AccountID=@AccountID" +
															   " ORDER BY Trades.Date, Trades.ID";
				public static readonly string GetAll = _FullEntityLoad + " ORDER BY Trades.Date, Trades.ID";
				public static readonly string GetAllBiggerThanID = _FullEntityLoad +
																   " WHERE Trades.ID>@ID ORDER BY Trades.Date, Trades.ID";

				/// <summary>
				/// Reads bare trade rows without instrument columns, so it is paired with Load
				/// rather than LoadWithInstrument.
				/// </summary>
				public static readonly string GetAll2 = @" SELECT * FROM Trades ORDER BY Trades.Date, Trades.ID";
				public static readonly string GetAllNonOrdered = @" SELECT * FROM Trades";
				public static readonly string GetCount = "SELECT Count(*) FROM Trades ";

				public static readonly string GetByTansactionID = _FullEntityLoad + "WHERE TransactionID=@TransactionID";
				/// <summary>
				/// TOP(1) with an ascending order returns the earliest date; the next text uses a
				/// descending order to return the latest.
				/// </summary>
				public static readonly string GetFirstTradeDate = "SELECT TOP(1) Date FROM Trades ORDER BY Date";
				public static readonly string GetLastTradeDate = "SELECT TOP(1) Date FROM Trades ORDER BY Date DESC";
			}

			/// <summary>
			/// Parameter names that are not Trades columns, such as the tag filter used by
			/// GetByTagID.
			/// </summary>
			public static class Params
			{
				public static readonly string TagID = "TagID";
			}
		}
		#endregion // protected types
	}
}
