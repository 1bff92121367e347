/*
 * Maps a trade's values (share count, price, date, commission, flags and links to an instrument
 * and account) onto rows of the Trades table and back. Static Create overloads narrow down to one
 * internal Create that inserts a row through CreateNoLoad and then reads it back with Load, so
 * callers always receive a fully filled object. Single-trade reads use a query joined to
 * Instruments, and Fill builds the Instrument from the same row before FillTrade copies the trade
 * columns. GetAll and GetAllNonOrdered instead read bare trade rows and attach Instrument objects
 * from one lookup of every instrument. The nested Metadata class supplies the column names and SQL
 * text that every method here builds its commands from.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Linq;
using PriraTor.Database.Extensibility.Skeletons;
using Microsoft.SqlServer.Server;
using System.Data.SqlServerCe;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Utils;

namespace PriraTor.ObjectModel
{
	/// <summary>
	/// This object represents the properties and methods of a Trade.
	/// </summary>
	[DebuggerDisplay("Trade Shares={_Shares}, Price={_Price}, ID={_ID}, Date={_Date}")]
	[Obfuscation(Feature = "properties renaming")]
	public class Trade : EntityBase, ITrade
	{
		#region Fields

		/// <summary>
		/// Set by Fill from the joined row, or by GetAll from its instrument lookup; Amount and
		/// Delete read it without a null check, so both need it set.
		/// </summary>
		private Instrument _Instrument;
		private decimal _Shares;
		private decimal _Price;
		private DateTime _Date;
		private string _TransactionID;
		private string _Exchange;
		/// <summary>
		/// Rows added through the internal Create always hold a negated absolute value, so a
		/// commission of 5 or -5 is stored as -5; Update and BulkInsert write the value unchanged.
		/// </summary>
		private decimal _Commission;
		private long _AccountID;
		/// <summary>
		/// Only FillTrade writes this and only GetAll and GetAllNonOrdered read it, to find the
		/// shared Instrument; Update and ReplaceInstrument go by _Instrument or an explicit ID
		/// instead.
		/// </summary>
		private long _InstrumentID;
		/// <summary>
		/// A bit set; Hidden, Temporary, IsOptionsExecised, ReinvestedDividend, IsAutoHidden and
		/// IsFakeTrade each read or toggle one bit of it.
		/// </summary>
		private TradeFlag _Flags;
		/// <summary>
		/// Multiplier from the trade's currency to the base currency; AmountInBase and
		/// CommissionInBase scale by it.
		/// </summary>
		private decimal _ExchangeRateToBase;
		/// <summary>
		/// Stays null for rows created through the overloads that take no openTradeID.
		/// </summary>
		private long? _OpenTradeID;
		private OpenCloseFlag _OpenClose;
		private string _Notes;
		private DateTime? _SettlementDate;

		#endregion // Fields

		#region Public properties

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

		public TradeFlag Flags
		{
			get { return _Flags; }
			set { _Flags = value; }
		}

		[Browsable(false)]
		public ITradeTagCollection Tags
		{
			// Each read constructs a new TradeTagCollection bound to this trade.
			get { return new TradeTagCollection(this); }
		}

		public decimal ExchangeRateToBase
		{
			get { return _ExchangeRateToBase; }
			set { _ExchangeRateToBase = value; }
		}

		/// <summary>
		/// Price times signed shares times the instrument multiplier, so sells come out negative:
		/// price 10, shares -100, multiplier 1 gives -1000. Needs _Instrument to be set.
		/// </summary>
		public decimal Amount
		{
			get { return _Price*Shares*_Instrument.Multiplier; }
		}

		/// <summary>
		/// With Amount 1000 and a rate of 1.2 this gives 1200.
		/// </summary>
		public decimal AmountInBase
		{
			get { return Amount*_ExchangeRateToBase; }
		}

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
		/// Keeps the sign of the stored commission, which is negative for rows added through
		/// Create.
		/// </summary>
		public decimal CommissionInBase
		{
			get { return Commission*_ExchangeRateToBase; }
		}

		public DateTime? SettlementDate
		{
			get { return _SettlementDate; }
			set { _SettlementDate = value; }
		}

		/// <summary>
		/// Any share count that is not above zero, zero included, reports Sell.
		/// </summary>
		public TradeDirection TradeDirection
		{
			get { return _Shares > 0 ? TradeDirection.Buy : TradeDirection.Sell; }
		}

		/// <summary>
		/// Each flag property sets or clears only its own bit: with Flags = Hidden | Temporary,
		/// setting Hidden to false leaves Temporary.
		/// </summary>
		public bool Hidden
		{
			get { return Flags.Has(TradeFlag.Hidden); }
			set { Flags = value ? Flags.Add(TradeFlag.Hidden) : Flags.Remove(TradeFlag.Hidden); }
		}

		public bool Temporary
		{
			get { return Flags.Has(TradeFlag.Temporary); }
			set { Flags = value ? Flags.Add(TradeFlag.Temporary) : Flags.Remove(TradeFlag.Temporary); }
		}

		public bool IsOptionsExecised
		{
			get { return Flags.Has(TradeFlag.OptionsExercised); }
			set { Flags = value ? Flags.Add(TradeFlag.OptionsExercised) : Flags.Remove(TradeFlag.OptionsExercised); }
		}

		public bool ReinvestedDividend
		{
			get { return Flags.Has(TradeFlag.ReinvestedDividend); }
			set { Flags = value ? Flags.Add(TradeFlag.ReinvestedDividend) : Flags.Remove(TradeFlag.ReinvestedDividend); }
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
			get { return Flags.Has(TradeFlag.AutoHidden); }
			set { Flags = value ? Flags.Add(TradeFlag.AutoHidden) : Flags.Remove(TradeFlag.AutoHidden); }
		}

		public bool IsFakeTrade
		{
			get { return Flags.Has(TradeFlag.FakeTrade); }
			set { Flags = value ? Flags.Add(TradeFlag.FakeTrade) : Flags.Remove(TradeFlag.FakeTrade); }
		}

		#endregion // Public properties

		#region Constructors

		/// <summary>
		/// Instances come only from Load, the Get methods and Create; the id is the row's primary
		/// key.
		/// </summary>
		protected Trade(long id)
			: base(id) //publicly inaccessible
		{
		}

		#endregion // Constructors

		#region Public static functions

		/// <summary>
		/// Unpacks the account to its ID and continues down the overload chain, which ends with no
		/// open trade, OpenCloseFlag.None, no notes and no settlement date.
		/// </summary>
		public static Trade Create(decimal shares,
			decimal price,
			DateTime date,
			string transactionID,
			decimal commission, string exchange, 
			InstrumentExt instrument, int flags,
			Framework.ModelExtension.AccountExt account, decimal exchangeRate)
		{
			return Create(shares, price, date, transactionID, commission, exchange, instrument, account.ID, flags, exchangeRate);
		}

		/// <summary>
		/// Reorders its arguments so instrument comes before commission, which selects the private
		/// eleven-argument overload.
		/// </summary>
		public static Trade Create(decimal shares,
			decimal price,
			DateTime date,
			string transactionID,
			decimal commission, string exchange, 
			InstrumentExt instrument, long accountID, int flags, decimal exchangeRate, long? openTradeID)
		{
			return Create(shares, price, date, transactionID, instrument, commission, exchange, accountID, flags, exchangeRate, openTradeID);
		}

		/// <summary>
		/// Differs from the next overload only in argument order; it swaps instrument and
		/// commission and forwards.
		/// </summary>
		private static Trade Create(decimal shares, decimal price, DateTime date, string transactionID, decimal commission, string exchange,
		                            InstrumentExt instrument, long accountID, int flags, decimal exchangeRate)
		{
			return Create(shares, price, date, transactionID, instrument, commission, exchange, accountID, flags, exchangeRate);
		}

		private static Trade Create(decimal shares, decimal price, DateTime date, string transactionID, InstrumentExt instrument, decimal commission, string exchange, long accountID, int flags, decimal exchangeRate)
		{
			return Create(shares, price, date, transactionID, instrument, commission, exchange, accountID, flags, exchangeRate, null);
		}

		/// <summary>
		/// Fills in OpenCloseFlag.None and null notes and settlement date before the internal
		/// Create.
		/// </summary>
		private static Trade Create(decimal shares, decimal price, DateTime date, string transactionID,
									InstrumentExt instrument, decimal commission, string exchange, long accountID, int flags, decimal exchangeRate,
									long? openTradeID)
		{
			return Create(shares, price, date, transactionID, instrument, commission, exchange, accountID, flags, exchangeRate, openTradeID,
						  OpenCloseFlag.None, null, null);
		}

		internal static Trade Create(decimal shares, decimal price, DateTime date, string transactionID, InstrumentExt instrument, decimal commission, string exchange,
									long accountID, int flags, decimal exchangeRate, long? openTradeID, OpenCloseFlag openclose, string notes, DateTime? settlementDate)
		{
			// The insert yields the new row ID, and Load reads that row back through the joined
			// query so the result carries its Instrument; Load returns null if the row is not
			// found.
			return Load(CreateNoLoad(shares, price, date, transactionID, instrument, Math.Abs(commission)*-1, exchange, accountID, flags, exchangeRate, openTradeID, openclose, notes, settlementDate));
		}

		/// <summary>
		/// Returns the ID that CreateEntity reports for the inserted row; every parameter name
		/// matches a placeholder in Metadata.CommandTexts.Insert.
		/// </summary>
		private static long CreateNoLoad(decimal shares, decimal price, DateTime date, string transactionID,
									InstrumentExt instrument, decimal commission, string exchange, long accountID, int flags, decimal exchangeRate,
									long? openTradeID, OpenCloseFlag openClose, string notes, DateTime? settlementDate = null)
		{
			return CreateEntity(Metadata.CommandTexts.Insert, cmd =>
				{
					DALHelper.AddParam(cmd, Metadata.Columns.Shares, shares);
					DALHelper.AddParam(cmd, Metadata.Columns.Price, price);
					DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
					DALHelper.AddNullableParam(cmd, Metadata.Columns.InstrumentID, instrument.ID);
					// The stored transaction ID is whatever ImportHelper.GetRealTransactionID
					// returns for the input, the same step Update applies.
					DALHelper.AddParam(cmd, Metadata.Columns.TransactionID, ImportHelper.GetRealTransactionID(transactionID));
					DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
					DALHelper.AddParam(cmd, Metadata.Columns.Commission, commission);
					DALHelper.AddParam(cmd, Metadata.Columns.Flags, flags);
					DALHelper.AddNullableParam(cmd, Metadata.Columns.Exchange, exchange);
					DALHelper.AddParam(cmd, Metadata.Columns.ExchangeRate, exchangeRate);
					DALHelper.AddNullableParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
					DALHelper.AddParam(cmd, Metadata.Columns.OpenClose, (int) openClose);
					DALHelper.AddNullableParam(cmd, Metadata.Columns.Notes, notes);
					DALHelper.AddNullableParam(cmd, Metadata.Columns.SettlementDate, settlementDate);
				});
		}

		/// <summary>
		/// Overwrites every column of row id; nullable arguments go through AddNullableParam so a
		/// null instrumentID, exchange, openTradeID, notes or settlementDate is written as such.
		/// </summary>
		public static void Update(long id, decimal shares, decimal price, DateTime date, string transactionID, long? instrumentID,
			decimal commission, string exchange, long accountID, int flags, decimal exchangeRate, long? openTradeID, OpenCloseFlag openClose,
			string notes, DateTime? settlementDate)
		{
			UpdateEntity(Metadata.CommandTexts.Update, cmd =>
			   {
				   DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
				   DALHelper.AddParam(cmd, Metadata.Columns.Shares, shares);
				   DALHelper.AddParam(cmd, Metadata.Columns.Price, price);
				   DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
				   DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
				   DALHelper.AddNullableParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
				   DALHelper.AddParam(cmd, Metadata.Columns.TransactionID, ImportHelper.GetRealTransactionID(transactionID));
				   DALHelper.AddParam(cmd, Metadata.Columns.Commission, commission);
				   DALHelper.AddParam(cmd, Metadata.Columns.Flags, flags);
				   DALHelper.AddNullableParam(cmd, Metadata.Columns.Exchange, exchange);
				   DALHelper.AddParam(cmd, Metadata.Columns.ExchangeRate, exchangeRate);
				   DALHelper.AddNullableParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
				   DALHelper.AddParam(cmd, Metadata.Columns.OpenClose, (int) openClose);
				   DALHelper.AddNullableParam(cmd, Metadata.Columns.Notes, notes);
				   DALHelper.AddNullableParam(cmd, Metadata.Columns.SettlementDate, settlementDate);
			   });
		}

		#endregion // Public static functions

		#region Public methods

		public override void Update()
		{
			// The instrument ID comes from the Instrument object, so a trade whose _Instrument is
			// null writes a null InstrumentID.
			Update(ID, _Shares, _Price, _Date, _TransactionID, _Instrument?.ID, _Commission, _Exchange, _AccountID, (int) _Flags,
				   ExchangeRateToBase, _OpenTradeID, _OpenClose, _Notes, _SettlementDate);
		}

		/// <summary>
		/// LoadEntity runs the joined single-row query and reports whether a row was read; the new
		/// object is returned only then.
		/// </summary>
		public static Trade Load(long id)
		{
			var e = new Trade(id);
			var loaded = LoadEntity(Metadata.CommandTexts.FullEntityLoad, e, Fill);
			return loaded ? e : null;
		}

		private static void Fill(Trade entity, DbDataReader reader)
		{
			var instrumentId = DALHelper.GetNullableInt64(reader, Metadata.Columns.InstrumentID);
			// When the row has an instrument ID the instrument columns of the same joined row fill
			// a new Instrument; otherwise the reference is cleared.
			if (instrumentId != null)
			{
				entity._Instrument = new Instrument(instrumentId.Value);
				Instrument.Fill(entity._Instrument, reader);
			}
			else
				entity._Instrument = null;
			FillTrade(entity, reader);
		}

		/// <summary>
		/// Reads only Trades columns, so it also serves the plain SELECT * queries in GetAll and
		/// GetAllNonOrdered that carry no instrument columns.
		/// </summary>
		private static void FillTrade(Trade entity, DbDataReader reader)
		{
			entity._InstrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
			entity._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
			entity._Shares = DALHelper.GetDecimal(reader, Metadata.Columns.Shares);
			entity._Price = DALHelper.GetDecimal(reader, Metadata.Columns.Price);
			entity._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
			entity._Commission = DALHelper.GetDecimal(reader, Metadata.Columns.Commission);
			entity._Exchange = DALHelper.GetNullableString(reader, Metadata.Columns.Exchange);
			entity._Flags = (TradeFlag) DALHelper.GetInt32(reader, Metadata.Columns.Flags);
			entity._TransactionID = DALHelper.GetNullableString(reader, Metadata.Columns.TransactionID);
			entity._ExchangeRateToBase = DALHelper.GetDecimal(reader, Metadata.Columns.ExchangeRate);
			entity._OpenTradeID = DALHelper.GetNullableInt64(reader, Metadata.Columns.OpenTradeID);
			entity._OpenClose = (OpenCloseFlag) DALHelper.GetInt32(reader, Metadata.Columns.OpenClose);
			entity._Notes = DALHelper.GetNullableString(reader, Metadata.Columns.Notes);
			entity._SettlementDate = DALHelper.GetNullableDateTime(reader, Metadata.Columns.SettlementDate);
		}

		/// <summary>
		/// Dependent records go first and the Trades row last: orders, cash transactions, then the
		/// account-and-instrument LastAssignedCloseTrade record, then documents.
		/// </summary>
		public override void Delete()
		{
			Order.DeleteByTradeID(ID);
			CashTransaction.DeleteByTrade(ID);
			// The record found is kept; only its TradeID is set to null before it is saved.
			var lat = LastAssignedCloseTrade.LoadByAccountAndInstrumentID(AccountID, Instrument.ID);
			if (lat != null)
			{
				lat.TradeID = null;
				lat.Update();
			}
			Document.DeleteByTradeID(ID);
			DeleteEntity(Metadata.CommandTexts.Delete);
		}

		/// <summary>
		/// Works from an ID alone, so it loads the trade to learn its account and instrument for
		/// the LastAssignedCloseTrade step.
		/// </summary>
		public static void Delete(long id)
		{
			Order.DeleteByTradeID(id);
			var trade = Load(id);
			CashTransaction.DeleteByTrade(id);
			var lat = LastAssignedCloseTrade.LoadByAccountAndInstrumentID(trade.AccountID, trade.Instrument.ID);
			if (lat != null)
			{
				lat.TradeID = null;
				lat.Update();
			}
			Document.DeleteByTradeID(id);
			DeleteEntity(Metadata.CommandTexts.Delete, id);
		}

		/// <summary>
		/// Results come back ordered by date and then ID, as in the other list queries built on
		/// QueryBase.
		/// </summary>
		public static Trade[] GetByInstrumentID(long instrumentID)
		{
			return GetByID(instrumentID, Metadata.CommandTexts.FullEntityLoadByInstrumentID, Metadata.Columns.InstrumentID,
						   p => new Trade(p), Fill);
		}

		public static Trade[] GetByTagID(long tagID)
		{
			return GetByID(tagID, Metadata.CommandTexts.GetByTagID, Metadata.Params.TagID, p => new Trade(p), Fill);
		}

		public static Trade[] GetByAccountID(long accountID)
		{
			return GetByID(accountID, Metadata.CommandTexts.GetByAccountID, Metadata.Columns.AccountID, p => new Trade(p), Fill);
		}

		/// <summary>
		/// Returns every trade whose ID is greater than tradeID, ordered by date and then ID.
		/// </summary>
		internal static Trade[] GetByLastAssignedID(long tradeID)
		{
			return GetByID(tradeID, Metadata.CommandTexts.GetAllBiggerThanID, Metadata.Columns.ID, p => new Trade(p), Fill);
		}

		/// <summary>
		/// The query is ordered ascending and limited to one row, so the loop returns on its first
		/// row; an empty table falls through to null.
		/// </summary>
		public static DateTime? GetFirstTradeDate()
		{
			using (var reader = DALHelper.CreateReader(Metadata.CommandTexts.GetFirstTradeDate))
			{
				while (reader.Read())
				{
					return DALHelper.GetNullableDateTime(reader, 0);
				}
			}
			return null;
		}

		public static DateTime? GetLastTradeDate()
		{
			using (var reader = DALHelper.CreateReader(Metadata.CommandTexts.GetLastTradeDate))
			{
				while (reader.Read())
				{
					return DALHelper.GetNullableDateTime(reader, 0);
				}
			}
			return null;
		}

		/// <summary>
		/// The argument is bound as given, and only the first matching row is filled and returned;
		/// no match gives null.
		/// </summary>
		public static Trade GetByTransactionID(string transactionID)
		{
			var cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.GetByTansactionID);
			
			DALHelper.AddParam(cmd, Metadata.Columns.TransactionID, transactionID);
			
			using (var reader = DALHelper.ExecuteReader(cmd))
			{
				while (reader.Read())
				{
					var trade = new Trade(DALHelper.GetInt64(reader, EntityBase.Metadata.Columns.ID));
					Fill(trade, reader);
					return trade;
				}
			}
			return null;
		}

		/// <summary>
		/// Two queries replace the join: all instruments into a dictionary keyed by ID, then all
		/// trades in date and ID order. Trades of the same instrument then share one Instrument
		/// object.
		/// </summary>
		public static Trade[] GetAll()
		{
			var instrumentDictionary = Instrument.GetAll().ToDictionary(p => p.ID);
			var trades = GetAll(Metadata.CommandTexts.GetAll2, p => new Trade(p), FillTrade);

			foreach (var t in trades)
			{
				// Each trade's InstrumentID must be among the loaded instruments, or the
				// dictionary lookup throws KeyNotFoundException.
				t._Instrument = instrumentDictionary[t._InstrumentID];
			}

			return trades;
		}

		/// <summary>
		/// Same as GetAll, but the trade query has no ORDER BY, so row order is whatever the
		/// database returns.
		/// </summary>
		public static Trade[] GetAllNonOrdered()
		{
			var instrumentDictionary = Instrument.GetAll().ToDictionary(p => p.ID);
			var trades = GetAll(Metadata.CommandTexts.GetAllNonOrdered, p => new Trade(p), FillTrade);

			foreach (var t in trades)
			{
				t._Instrument = instrumentDictionary[t._InstrumentID];
			}

			return trades;
		}

		/// <summary>
		/// Refills this object's fields in place from its current row, using the same joined query
		/// as Load.
		/// </summary>
		public void Reload()
		{
			LoadEntity(Metadata.CommandTexts.FullEntityLoad, this, Fill);
		}

		/// <summary>
		/// Writes the row with targetID as its instrument and every other column from the current
		/// fields; the in-memory Instrument is left as it was until Reload.
		/// </summary>
		internal void ReplaceInstrument(long targetID)
		{
			Update(ID, _Shares, _Price, _Date, _TransactionID, targetID, _Commission, _Exchange, _AccountID, (int) _Flags,
				ExchangeRateToBase, _OpenTradeID, _OpenClose, _Notes, _SettlementDate);
		}

		#endregion // Public methods

		/// <summary>
		/// COUNT(*) yields one row even for an empty table, so the value comes from the first row
		/// and the throw is reached only if the reader returns none.
		/// </summary>
		internal static int GetCount()
		{
			using (var reader = DALHelper.CreateReader(Metadata.CommandTexts.GetCount))
			{
				while (reader.Read())
					return DALHelper.GetInt32(reader, 0);
			}
			throw new Exception("DB consystency error");
		}

		#region Inner classes

		/// <summary>
		/// Names and SQL texts shared by every data-access method here; parameter names in the
		/// commands are the column names prefixed with @.
		/// </summary>
		protected static class Metadata
		{
			public static class Columns
			{
				/// <summary>
				/// Prefix that qualifies column names in AllColumns, needed because QueryBase joins
				/// Instruments, whose columns can share names with these.
				/// </summary>
				private static readonly string TableName = "Trades.";
				public static readonly string ID = "ID";
				public static readonly string Shares = "Shares";
				public static readonly string Price = "Price";
				public static readonly string Date = "Date";
				public static readonly string InstrumentID = "InstrumentID";
				public static readonly string AccountID = "AccountID";
				public static readonly string TransactionID = "TransactionID";
				public static readonly string Commission = "Commission";
				public static readonly string Exchange = "Exchange";
				public static readonly string Flags = "Flags";
				public static readonly string ExchangeRate = "ExchangeRate";
				public static readonly string Rate = "Rate";
				public static readonly string OpenTradeID = "OpenTradeID";
				public static readonly string OpenClose = "OpenClose";
				public static readonly string Notes = "Notes";
				public static readonly string SettlementDate = "SettlementDate";

				/// <summary>
				/// Built on first use and cached; later reads return the same array.
				/// </summary>
				private static string[] _AllColumns;

				public static string[] AllColumns
				{
					// Holds fourteen qualified names and leaves out ID, which QueryBase selects
					// separately, and Rate; the first entries are Trades.Shares, Trades.Price,
					// Trades.Date.
					get { return _AllColumns ?? (_AllColumns = new[] { TableName + Shares, TableName + Price, TableName + Date, TableName + InstrumentID, TableName + AccountID, TableName + TransactionID, TableName + Commission, TableName + Exchange, TableName + Flags, TableName + ExchangeRate, TableName + OpenTradeID, TableName + OpenClose, TableName + Notes, TableName + SettlementDate }); }
				}

				public static string AllTradeColumns
				{
					get { return string.Join(", ", AllColumns); }
				}
			}

			public static class Params
			{
				public static readonly string TagID = "TagID";
			}

			public static class CommandTexts
			{
				/// <summary>
				/// Static initializers run in textual order, so QueryBase must stay above the
				/// fields that append to it; below them it would still be null and they would get
				/// only their own suffix. It ends with a space so appended WHERE clauses stay
				/// separate.
				/// </summary>
				private static readonly string QueryBase = "SELECT Trades.ID, " + Metadata.Columns.AllTradeColumns + ", " + Instrument.Metadata.Columns.AllInstrumentColumns +
					"   FROM Trades" +
					" INNER JOIN Instruments ON Trades.InstrumentID = Instruments.ID " +
					"";
				public static readonly string FullEntityLoad = QueryBase +
					" WHERE Trades.ID=@ID";
				public static readonly string FullEntityLoadByInstrumentID = QueryBase +
					"    WHERE InstrumentID=@InstrumentID" +
					" ORDER BY Trades.Date, Trades.ID";
				public static readonly string FullEntityLoadByUnderlyingSymbol = QueryBase +
					" WHERE Instruments.UnderlyingSymbol=@UnderlyingSymbol" +
					" ORDER BY Trades.Date, Trades.ID";
				public static readonly string Delete = "DELETE FROM Trades WHERE ID=@ID";
				public static readonly string Update = "UPDATE Trades" +
					" SET Shares=@Shares, Price=@Price, Date=@Date, InstrumentID=@InstrumentID," +
					" AccountID=@AccountID, TransactionID=@TransactionID," +
					" Commission=@Commission, Exchange=@Exchange, Flags=@Flags, ExchangeRate=@ExchangeRate, OpenTradeID=@OpenTradeID, OpenClose=@OpenClose, Notes=@Notes, SettlementDate=@SettlementDate" +
					" WHERE ID=@ID";
				public static readonly string Insert = "INSERT INTO Trades (Shares, Price, Date, InstrumentID, AccountID, TransactionID, Commission, Exchange, Flags, ExchangeRate, OpenTradeID, OpenClose, Notes, SettlementDate) VALUES (@Shares, @Price, @Date, @InstrumentID, @AccountID, @TransactionID, @Commission, @Exchange, @Flags, @ExchangeRate, @OpenTradeID, @OpenClose, @Notes, @SettlementDate)";
				public static readonly string GetByTagID = QueryBase +
					" INNER JOIN Tags_X_Trades ON Trades.ID = Tags_X_Trades.TradeID" +
					" WHERE TagID=@TagID" +
					" ORDER BY Trades.Date, Trades.ID";
				public static readonly string GetByAccountID = QueryBase +
					"  WHERE Trades.AccountID=@AccountID" +
					" ORDER BY Trades.Date, Trades.ID";
				public static readonly string GetAll = QueryBase +
					" ORDER BY Trades.Date, Trades.ID";
				public static readonly string GetAllBiggerThanID = QueryBase +
					" WHERE Trades.ID>@ID ORDER BY Trades.Date, Trades.ID";
				/// <summary>
				/// Selects only Trades columns without the join, which is why GetAll fills through
				/// FillTrade and attaches instruments itself.
				/// </summary>
				public static readonly string GetAll2 = @" SELECT * FROM Trades" +
					" ORDER BY Trades.Date, Trades.ID";
				public static readonly string GetAllNonOrdered = @" SELECT * FROM Trades";
				public static readonly string GetCount = @"SELECT Count(*) FROM Trades ";
				/// <summary>
				/// No leading space is needed here because QueryBase already ends with one.
				/// </summary>
				public static readonly string GetByTansactionID = QueryBase +
					"WHERE TransactionID=@TransactionID";

				/// <summary>
				/// Used by GetFirstTradeDate; GetLastTradeDate uses the same query with descending
				/// order to get the latest date.
				/// </summary>
				public static readonly string GetFirstTradeDate = @"SELECT TOP(1) Date FROM Trades ORDER BY Date";

				public static readonly string GetLastTradeDate = @"SELECT TOP(1) Date FROM Trades ORDER BY Date DESC";
			}
		}

		public static void BulkInsert(IEnumerable<TradeSkeleton> trades)
		{
			// The values are set by ordinal, so they depend on the physical column order of the
			// Trades table, with ordinal 0 presumably being the identity ID. Ordinal 8 is always 0.
			DALHelper.CreateTableDirect("Trades", set =>
			{
				// One record object is reused for every trade; each iteration sets all fifteen
				// ordinals before Insert, so no value carries over from the previous trade.
				var record = set.CreateRecord();

				foreach (var t in trades)
				{
					record.SetValue(1, t.Date);
					// Needs each skeleton's Instrument to be set.
					record.SetValue(2, t.Instrument.ID);
					record.SetValue(3, t.TransactionID);
					record.SetValue(4, t.Shares);
					record.SetValue(5, t.Price);
					record.SetValue(6, t.Exchange);
					record.SetValue(7, t.AccountID);
					record.SetValue(8, 0);
					// Written exactly as given, with no sign change, unlike commissions stored
					// through Create.
					record.SetValue(9, t.Commission);
					record.SetValue(10, (int) t.Flags);
					record.SetValue(11, t.ExchangeRateToBase);
					record.SetValue(12, t.OpenTradeID);
					record.SetValue(13, (int) t.OpenClose);
					record.SetValue(14, t.Notes);
					record.SetValue(15, t.SettlementDate);

					set.Insert(record);
				}
			});
		}
		#endregion // Inner classes
	}
}
