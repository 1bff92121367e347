/*
 * Instrument maps one row of the Instruments table to an object and back. Its properties only hold
 * values in memory. The instance Update() writes every field back with one parameterized UPDATE,
 * while Create inserts a row and returns an object already filled from its own arguments. Load,
 * LoadByKey and the array queries read rows through Fill. Ensure finds a row by its key values or
 * creates one, and Delete removes dependent records and derived instruments before the
 * instrument's own row. The nested Metadata class holds the column names and SQL texts that all of
 * these methods share.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.Utils;
using IInstrument = PriraTor.Common.IHistoricalInstrument;

namespace PriraTor.ObjectModel
{
    [DebuggerDisplay ("Instrument Ticker={_Ticker}, Description={_Description}, ID={_ID}, Type={_Type.ToString()}")]
    [System.Reflection.Obfuscation (Feature = "properties renaming")]
    public partial class Instrument : EntityBase, IInstrument
    {
        /// <summary>
        /// Spliced as a quoted literal into the GetAllTickers and GetAllUnderlyingSymbols SQL, so
        /// rows with this ticker are left out of those lists.
        /// </summary>
        public static readonly string DummyTicker = "????";
        private string _Ticker;
        private string _Description;
        private string _UnderlyingSymbol;
        private string _ISOCurrencySymbol;
        private InstrumentType _Type;
        /// <summary>
        /// The default of 1 lasts only for an object built by the bare constructor; Fill and the
        /// Create initializer both overwrite it.
        /// </summary>
        private decimal _Multiplier = 1;
        private DateTime? _ExpirationDate;
        private OptionType _OptionType;
        private decimal _Strike;
        private long? _UnderlyingInstrumentID;
        private DateTime? _PriceHistoryLastUpdated;
        private InstrumentFlag _Flags;
        private string _PrimaryExchange;
        private decimal _TickSize;
        private string _DownloadSymbol;
        private SpreadType _SpreadType;
        private long? _ConId;

        /// <summary>
        /// Only the ID is set here; every other field keeps its default until Fill or the Create
        /// initializer assigns it.
        /// </summary>
        internal Instrument (long id) : base(id) {}

        #region Properties
        /// <summary>
        /// This setter and the other plain setters below change the in-memory field only; nothing
        /// reaches the database until Update() is called.
        /// </summary>
        public string Ticker
        {
            get { return _Ticker; }
            set
            {
                _Ticker = value;
            }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public string UnderlyingSymbol
        {
            get { return _UnderlyingSymbol; }
            set { _UnderlyingSymbol = value; }
        }

        public string ISOCurrencySymbol
        {
            get { return _ISOCurrencySymbol; }
            set { _ISOCurrencySymbol = value; }
        }

        public InstrumentType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

		public decimal Multiplier
		{
			get { return _Multiplier; }
			set { _Multiplier = value; }
		}

		public DateTime? ExpirationDate
		{
			get { return _ExpirationDate; }
			set { _ExpirationDate = value; }
		}

		public OptionType OptType
		{
			get { return _OptionType; }
			set { _OptionType = value; }
		}

		public decimal Strike
		{
			get { return _Strike; }
			set { _Strike = value; }
		}

		public decimal TickSize
		{
			get { return _TickSize; }
			set
			{
				if (_TickSize != value)
				{
					_TickSize = value;
				}
			}
		}

		public SpreadType SpreadType_
		{
			get { return _SpreadType; }
			set { _SpreadType = value; }
		}

		/// <summary>
		/// Each read builds a new InstrumentTradeCollection over this instance. Browsable(false)
		/// keeps the property out of property grids.
		/// </summary>
		[Browsable (false)]
		internal IEnumerable<Trade> Trades
		{
			get { return new InstrumentTradeCollection (this); }
		}

		/// <summary>
		/// Like Trades, each access wraps this instance in a new collection object rather than
		/// returning a cached one.
		/// </summary>
		public IEnumerable<IDbPriceHistory> PriceHistory
		{
			get { return new PriceHistoryCollection (this); }
		}

		public IEnumerable<IOrder> Orders
		{
			get { return new InstrumentOrderCollection (this); }
		}

		public long? UnderlyingInstrumentID
		{
			get { return _UnderlyingInstrumentID; }
			set { _UnderlyingInstrumentID = value; }
		}

		public DateTime? PriceHistoryLastUpdated
		{
			get { return _PriceHistoryLastUpdated; }
			set { _PriceHistoryLastUpdated = value; }
		}

		/// <summary>
		/// Unlike its neighbours this is an auto-property, but Create, Update and Fill still carry
		/// it to and from the PriceHistoryLastUpdatedIntraday column.
		/// </summary>
		public DateTime? PriceHistoryLastUpdatedIntraday
		{
			get; set;
		}

		public InstrumentFlag Flags
		{
			get { return _Flags; }
			set { _Flags = value; }
		}

		public string PrimaryExchange
		{
			get { return _PrimaryExchange; }
			set { _PrimaryExchange = value; }
		}

		public string DownloadSymbol
		{
			get { return _DownloadSymbol; }
			set { _DownloadSymbol = value; }
		}

		public long? ConId
		{
			get { return _ConId; }
			set { _ConId = value; }
		}

		/// <summary>
		/// Reads and writes a single bit through Flags' Has/Add/Remove helpers and assigns the
		/// result back to Flags, so the change is saved only by a later Update().
		/// </summary>
		public bool Benchmark
		{
			get { return Flags.Has (InstrumentFlag.Benchmark); }
			set { Flags = value ? Flags.Add (InstrumentFlag.Benchmark) : Flags.Remove (InstrumentFlag.Benchmark); }
		}

		public bool WatchList
		{
			get { return Flags.Has (InstrumentFlag.WatchList); }
			set { Flags = value ? Flags.Add (InstrumentFlag.WatchList) : Flags.Remove (InstrumentFlag.WatchList); }
		}

		/// <summary>
		/// The meaning is inverted against the stored bit: if Flags contains NoUpdate, this returns
		/// false. Setting it to true removes NoUpdate, and setting it to false adds NoUpdate.
		/// </summary>
		public bool UpdateHistory
		{
			get { return !Flags.Has (InstrumentFlag.NoUpdate); }
			set { Flags = value ? Flags.Remove (InstrumentFlag.NoUpdate) : Flags.Add (InstrumentFlag.NoUpdate); }
		}
		#endregion Properties

		#region Methods

		/// <summary>
		/// Convenience overload that passes SpreadType.None and leaves the intraday timestamp null.
		/// </summary>
		public static Instrument Create (string ticker, string description, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike, long? underlyingInstrumentID,
			int flags, string primaryExchange, decimal tickSize, long? conId = null)
		{
			return Create (ticker, description, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingInstrumentID, flags, primaryExchange, tickSize, SpreadType.None, conId);
		}

		/// <summary>
		/// Inserts the row first. The value CreateEntity returns becomes the new object's ID, and
		/// the initializer then copies the arguments into the fields, so no reload is needed.
		/// DownloadSymbol and PriceHistoryLastUpdated are not part of the insert and stay null on
		/// the returned object.
		/// </summary>
		public static Instrument Create (string ticker, string description, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike, long? underlyingInstrumentID,
			int flags, string primaryExchange, decimal tickSize, SpreadType spreadType, long? conId, DateTime? priceHistoryLastUpdatedIntraday = null)
		{
			return new Instrument (CreateEntity (Metadata.CommandTexts.Insert, delegate (DbCommand cmd)
				{
					// Each parameter is named by a Columns constant that must match a placeholder
					// in the Insert text; for example, Columns.Flags is "IFlags", which pairs with
					// @IFlags.
					DALHelper.AddParam (cmd, Metadata.Columns.Ticker, ticker);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.Description, description);
					DALHelper.AddParam (cmd, Metadata.Columns.UnderlyingSymbol, underlyingSymbol);
					DALHelper.AddParam (cmd, Metadata.Columns.ISOCurrencySymbol, isoCurrencySymbol);
					DALHelper.AddParam (cmd, Metadata.Columns.Type, (int)type);
					DALHelper.AddParam (cmd, Metadata.Columns.Multiplier, multiplier);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.ExpirationDate, expirationDate);
					DALHelper.AddParam (cmd, Metadata.Columns.OptionType, (int)optType);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.Strike, strike);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.UnderlyingInstrumentID, underlyingInstrumentID);
					// The int flags are sent unchanged and cast to InstrumentFlag for the field
					// below, so any bit combination passes through.
					DALHelper.AddParam (cmd, Metadata.Columns.Flags, flags);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.PrimaryExchange, primaryExchange);
					DALHelper.AddParam (cmd, Metadata.Columns.TickSize, tickSize);
					DALHelper.AddParam (cmd, Metadata.Columns.SpreadType, (int)spreadType);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.ConId, conId);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.PriceHistoryLastUpdatedIntraday, priceHistoryLastUpdatedIntraday);
				}))
			{
				_Ticker = ticker,
				_Description = description,
				_UnderlyingSymbol = underlyingSymbol,
				_ISOCurrencySymbol = isoCurrencySymbol,
				_Type = type,
				_Multiplier = multiplier,
				_ExpirationDate = expirationDate,
				_OptionType = optType,
				_Strike = strike,
				_UnderlyingInstrumentID = underlyingInstrumentID,
				_Flags = (InstrumentFlag)flags,
				_PrimaryExchange = primaryExchange,
				_TickSize = tickSize,
				_SpreadType = spreadType,
				_ConId = conId,
				PriceHistoryLastUpdatedIntraday = priceHistoryLastUpdatedIntraday
			};
		}

        /// <summary>
        /// Overwrites every column of the row with the given id. A caller that means to change one
        /// value must still pass the current values of all the others, or they are replaced.
        /// </summary>
        public static void Update (
            long id
		, string ticker
		, string description
		, string underlyingSymbol
		, string isoCurrencySymbol
		, InstrumentType type
		, decimal multiplier
		, DateTime? expirationDate
		, OptionType optType
		, decimal strike
		, long? underlyingInstrumentID
		, DateTime? priceHistoryLastUpdated
		, int flags
		, string exchange
		, decimal tickSize
		, string downloadSymbol
		, SpreadType spreadType
		, long? conId
		, DateTime? priceHistoryLastUpdatedIntraday
        )
		{
			// The ID parameter comes from EntityBase's column constant and feeds the WHERE ID=@ID
			// clause of the Update text.
			UpdateEntity (Metadata.CommandTexts.Update, delegate (DbCommand cmd)
				{
					DALHelper.AddParam (cmd, EntityBase.Metadata.Columns.ID, id);
					DALHelper.AddParam (cmd, Metadata.Columns.Ticker, ticker);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.Description, description);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.UnderlyingSymbol, underlyingSymbol);
					DALHelper.AddParam (cmd, Metadata.Columns.ISOCurrencySymbol, isoCurrencySymbol);
					DALHelper.AddParam (cmd, Metadata.Columns.Type, (int)type);
					DALHelper.AddParam (cmd, Metadata.Columns.Multiplier, multiplier);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.ExpirationDate, expirationDate);
					DALHelper.AddParam (cmd, Metadata.Columns.OptionType, (int)optType);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.Strike, strike);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.UnderlyingInstrumentID, underlyingInstrumentID);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.PriceHistoryLastUpdated, priceHistoryLastUpdated);
					DALHelper.AddParam (cmd, Metadata.Columns.Flags, flags);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.PrimaryExchange, exchange);
					DALHelper.AddParam (cmd, Metadata.Columns.TickSize, tickSize);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.DownloadSymbol, downloadSymbol);
					DALHelper.AddParam (cmd, Metadata.Columns.SpreadType, (int)spreadType);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.ConId, conId);
					DALHelper.AddNullableParam (cmd, Metadata.Columns.PriceHistoryLastUpdatedIntraday, priceHistoryLastUpdatedIntraday);
				});
        }

        /// <summary>
        /// Saves everything set through the properties by passing all in-memory fields, including
        /// DownloadSymbol and PriceHistoryLastUpdated, to the static Update.
        /// </summary>
        public override void Update()
        {
           Update(ID, _Ticker, _Description, _UnderlyingSymbol, _ISOCurrencySymbol, _Type, _Multiplier, _ExpirationDate, _OptionType, _Strike, _UnderlyingInstrumentID, _PriceHistoryLastUpdated, (int)_Flags, _PrimaryExchange, _TickSize, _DownloadSymbol, _SpreadType, _ConId, PriceHistoryLastUpdatedIntraday);
        }

        /// <summary>
        /// The object is created with the requested id before any read. LoadEntity fills it through
        /// Fill, and its boolean result decides whether that object or null comes back, for example
        /// when no row has the id.
        /// </summary>
        public static Instrument Load (long id)
		{
			var entity = new Instrument (id);
            return LoadEntity<Instrument>(Metadata.CommandTexts.Load, entity, new Action<Instrument, DbDataReader>(Fill)) ? entity : null;
		}

		/// <summary>
		/// Matches a row on eight key values. A null expirationDate or strike matches only rows
		/// whose column IS NULL, because the SQL adds an explicit IS NULL branch that plain '='
		/// would not satisfy.
		/// </summary>
		public static Instrument LoadByKey (string ticker, string isoCurrencySymbol, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal? strike, SpreadType spreadType)
		{
			DbCommand cmd = DALHelper.CreateSqlCommand (Metadata.CommandTexts.LoadByKey);
			DALHelper.AddParam (cmd, Metadata.Columns.Ticker, ticker);
			DALHelper.AddParam (cmd, Metadata.Columns.ISOCurrencySymbol, isoCurrencySymbol);
			DALHelper.AddParam (cmd, Metadata.Columns.Type, (int)type);
			DALHelper.AddParam (cmd, Metadata.Columns.Multiplier, multiplier);
			DALHelper.AddNullableParam (cmd, Metadata.Columns.ExpirationDate, expirationDate);
			DALHelper.AddParam (cmd, Metadata.Columns.OptionType, (int)optType);
			DALHelper.AddNullableParam (cmd, Metadata.Columns.Strike, strike);
			DALHelper.AddParam (cmd, Metadata.Columns.SpreadType, (int)spreadType);
			// The using block disposes the reader even when the loop returns early.
			using (DbDataReader reader = DALHelper.ExecuteReader (cmd))
			{
				// The loop works like an if: the first row is filled and returned at once. The SQL
				// has no ORDER BY, so which row comes first among several matches is not fixed.
				while (reader.Read())
				{
					// The ID is read from the row itself, since LoadByKey has no id in hand.
					var result = new Instrument (DALHelper.GetInt64 (reader, EntityBase.Metadata.Columns.ID));
					Fill (result, reader);
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Copies one reader row into the fields by column name. The integer columns are cast
		/// straight to enums, so a stored number outside the defined members still becomes an enum
		/// value without error.
		/// </summary>
		internal static void Fill (Instrument result, DbDataReader reader)
		{
			// Ticker, underlying symbol, currency and exchange pass through SafeIntern, while
			// Description and DownloadSymbol are stored as read.
			result._Ticker = DALHelper.GetString(reader, Metadata.Columns.Ticker).SafeIntern();
			result._Description = DALHelper.GetNullableString (reader, Metadata.Columns.Description);
			result._UnderlyingSymbol = DALHelper.GetNullableString (reader, Metadata.Columns.UnderlyingSymbol).SafeIntern();
			result._UnderlyingInstrumentID = DALHelper.GetNullableInt64 (reader, Metadata.Columns.UnderlyingInstrumentID);
			result._ISOCurrencySymbol = DALHelper.GetString (reader, Metadata.Columns.ISOCurrencySymbol).SafeIntern();
			result._Type = (InstrumentType)DALHelper.GetInt32 (reader, Metadata.Columns.Type);
			result._Multiplier = DALHelper.GetDecimal (reader, Metadata.Columns.Multiplier);
			result._ExpirationDate = DALHelper.GetNullableDateTime (reader, Metadata.Columns.ExpirationDate);
			result._OptionType = (OptionType)DALHelper.GetInt32 (reader, Metadata.Columns.OptionType);
			result._Strike = DALHelper.GetDecimal (reader, Metadata.Columns.Strike);
			result._PriceHistoryLastUpdated = DALHelper.GetNullableDateTime (reader, Metadata.Columns.PriceHistoryLastUpdated);
			result._Flags = (InstrumentFlag)DALHelper.GetInt32 (reader, Metadata.Columns.Flags);
			result._PrimaryExchange = DALHelper.GetNullableString (reader, Metadata.Columns.PrimaryExchange).SafeIntern();
			result._TickSize = DALHelper.GetDecimal (reader, Metadata.Columns.TickSize);
			result._DownloadSymbol = DALHelper.GetNullableString (reader, Metadata.Columns.DownloadSymbol);
			result._SpreadType = (SpreadType)DALHelper.GetInt32 (reader, Metadata.Columns.SpreadType);
			result._ConId = DALHelper.GetNullableInt64 (reader, Metadata.Columns.ConId);
			result.PriceHistoryLastUpdatedIntraday = DALHelper.GetNullableDateTime (reader, Metadata.Columns.PriceHistoryLastUpdatedIntraday);
		}

        /// <summary>
        /// Deletes also entity objects that reference the ID of the current instrument.
        /// </summary>
		public override void Delete ()
		{
			// Recursively delete the derived instruments as well
			foreach (Instrument derivedInstrument in GetDerivedInstruments (ID))
			{
				// Each derived instrument's Delete runs this same method, so whole chains below
				// this instrument are removed first.
				derivedInstrument.Delete();
			}
			// Dependent records keyed by this instrument are cleared before its own row, which is
			// deleted last.
			PriraTor.ObjectModel.PriceHistory.Delete (ID);
			Position.DeleteByInstrument (ID);
			ChartObject.Delete(this);
			Order.Delete (this);
			LastAssignedCloseTrade.Delete (this);

			// Cause trades to delete themselves
			foreach (Trade trade in Trades)
			{
				// Trades are deleted one by one through their own Delete rather than by a single
				// statement.
				trade.Delete ();
			}

			// Runs only after every dependent delete above has finished.
			DeleteEntity (Metadata.CommandTexts.Delete);
		}

		/// <summary>
		/// Works from an InstrumentExt by loading the matching Instrument, because Trades and
		/// several delete helpers need an Instrument object. If no row has that ID, it returns
		/// silently.
		/// </summary>
		public static void Delete (PriraTor.Framework.ModelExtension.InstrumentExt instrument)
		{
			Instrument instrumentObj = Instrument.Load(instrument.ID);
			if (instrumentObj == null)
			{
				return;
			}

			// Recursively delete the derived instruments as well
			foreach (Instrument derivedInstrument in GetDerivedInstruments (instrumentObj.ID))
			{
				// The cascade below follows the same order as the instance Delete.
				derivedInstrument.Delete();
			}
			PriraTor.ObjectModel.PriceHistory.Delete (instrumentObj.ID);
			Position.DeleteByInstrument (instrumentObj.ID);
      ChartObject.Delete(instrumentObj);
			Order.Delete (instrumentObj);
			LastAssignedCloseTrade.Delete (instrumentObj);


			// Cause trades to delete themselves
			foreach (Trade trade in instrumentObj.Trades)
			{
				trade.Delete ();
			}

			// Being static, this passes the ID explicitly instead of relying on the current
			// instance.
			DeleteEntity (Metadata.CommandTexts.Delete, instrument.ID);
		}

		/// <summary>
		/// Adds SpreadType.None to the call.
		/// </summary>
		internal static Instrument Ensure (string ticker, string name, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike, long? underlyingIntrumentID, string exchange)
		{
			return Ensure(ticker, name, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingIntrumentID, exchange, SpreadType.None);
		}

		/// <summary>
		/// Adds a tick size of 0.01M to the call.
		/// </summary>
		internal static Instrument Ensure(string ticker, string name, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike, long? underlyingIntrumentID, string exchange, SpreadType spreadType)
		{
			return Ensure (ticker, name, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingIntrumentID, exchange, 0.01M, spreadType);
		}

		/// <summary>
		/// Only the LoadByKey values take part in the lookup. If a row already matches, the name,
		/// underlying symbol, underlying ID and exchange passed here are ignored and the stored
		/// values come back.
		/// </summary>
		private static Instrument Ensure (string ticker, string name, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike, long? underlyingIntrumentID, string exchange, decimal tickSize, SpreadType spreadType)
		{
			Instrument result = LoadByKey (ticker, isoCurrencySymbol, type, optType, expirationDate, multiplier, strike, spreadType);
			// New Trend instruments are created with NoUpdate, so their UpdateHistory reads false;
			// all other types start with no flags and a null ConId.
			return result ?? Create (ticker, name, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingIntrumentID, type == InstrumentType.Trend ? (int)InstrumentFlag.NoUpdate : 0, exchange, tickSize, spreadType, null);
		}

		/// <summary>
		/// Loads every row, building each object by ID through the factory lambda and then filling
		/// it.
		/// </summary>
		internal static Instrument[] GetAll ()
		{
			return GetAll (Metadata.CommandTexts.GetAll, (p) => new Instrument (p), Fill);
		}

		/// <summary>
		/// Returns every instrument whose UnderlyingSymbol column equals the argument; an empty
		/// array means no row matched.
		/// </summary>
		public static Instrument[] GetUnderlyingsForAnInstrument(string underlyingSymbol)
		{
			return EntityBase.LoadMultipleByParams<Instrument>(Instrument.Metadata.CommandTexts.GetUnderlyingsForAnInstrument,
				p => new Instrument(p),
				Instrument.Fill,
				cmd =>
				{
					DALHelper.AddParam (cmd, Instrument.Metadata.Columns.UnderlyingSymbol, underlyingSymbol);
				});
		}

		/// <summary>
		/// Filters only on ticker, currency and type, so unlike LoadByKey it returns all
		/// expirations, strikes and multipliers that share those three values.
		/// </summary>
		public static Instrument[] GetInstrumentByTickerCurrencyAssetCategory(string ticker, string currency, InstrumentType assetCategory)
		{
			return EntityBase.LoadMultipleByParams<Instrument>(Instrument.Metadata.CommandTexts.GetInstrumentsByTickerCurrencyAssetCategory,
				p => new Instrument(p),
				Instrument.Fill,
				cmd =>
				{
					DALHelper.AddParam (cmd, Instrument.Metadata.Columns.Ticker, ticker);
					DALHelper.AddParam (cmd, Instrument.Metadata.Columns.ISOCurrencySymbol, currency);
					DALHelper.AddParam (cmd, Instrument.Metadata.Columns.Type, (int)assetCategory);
				});
		}

		/// <summary>
		/// Returns the instruments whose UnderlyingInstrumentID points at the given ID; Delete
		/// walks these to cascade.
		/// </summary>
		internal static Instrument[] GetDerivedInstruments (long instrumentID)
		{
			return GetByID (instrumentID, Metadata.CommandTexts.GetDerivedInstruments, Metadata.Columns.UnderlyingInstrumentID, (p) => new Instrument (p), Fill);
		}

		/// <summary>
		/// Reads column 0 by position, which suits a query that selects a single DISTINCT column.
		/// </summary>
		internal static string[] GetCurrencies ()
		{
			var result = new List<string>();
			using (DbDataReader reader = DALHelper.CreateReader (Metadata.CommandTexts.GetAllCurrencies))
			{
				while (reader.Read())
				{
					result.Add (DALHelper.GetString (reader, 0));
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Distinct tickers, leaving out DummyTicker rows.
		/// </summary>
		internal static string[] GetAllTickers ()
		{
			var result = new List<string>();
			using (DbDataReader reader = DALHelper.CreateReader (Metadata.CommandTexts.GetAllTickers))
			{
				while (reader.Read())
				{
					result.Add (DALHelper.GetString (reader, 0));
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Distinct non-null underlying symbols, leaving out rows whose ticker is DummyTicker.
		/// </summary>
		internal static string[] GetAllUnderlyingSymbols ()
		{
			var result = new List<string>();
			using (DbDataReader reader = DALHelper.CreateReader (Metadata.CommandTexts.GetAllUnderlyingSymbols))
			{
				while (reader.Read())
				{
					result.Add (DALHelper.GetString (reader, 0));
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// COUNT(*) returns one row, so the first row's value is returned. The exception is reached
		/// only if the reader yields no row at all.
		/// </summary>
		internal static int GetCount ()
		{
			using (DbDataReader reader = DALHelper.CreateReader (Metadata.CommandTexts.GetCount))
			{
				while (reader.Read())
				{
					return DALHelper.GetInt32 (reader, 0);
				}
			}
			throw new Exception ("DB consystency error");
		}
		#endregion Methods

        #region IInstrument Members

        /// <summary>
        /// Explicit interface members are reachable only through an IInstrument reference and
        /// mostly forward to the public properties.
        /// </summary>
        long IInstrument.ID
        {
            get { return ID; }
        }

        /// <summary>
        /// Callers using the interface get DownloadSymbol when it holds any non-whitespace text,
        /// and Ticker otherwise. For example, a DownloadSymbol of "  " falls back to Ticker, while
        /// code using the class directly always sees Ticker.
        /// </summary>
        string IInstrument.Ticker
        {
            get
            {
                if (!string.IsNullOrWhiteSpace (DownloadSymbol))
                {
                    return DownloadSymbol;
                }
                return Ticker;
            }
        }

        string IInstrument.Currency
        {
            get { return ISOCurrencySymbol; }
        }

        decimal IInstrument.Multiplier
        {
            get { return Multiplier; }
        }

        InstrumentType IInstrument.Type
        {
            get { return Type; }
        }

        DateTime? IInstrument.ExpirationDate
        {
            get { return ExpirationDate; }
        }

        OptionType IInstrument.OptionType
        {
            get { return OptType; }
        }

        decimal IInstrument.Strike
        {
            get { return Strike; }
        }

        string IInstrument.UnderlyingSymbol
        {
            get { return UnderlyingSymbol; }
        }

        /// <summary>
        /// Exposes PrimaryExchange under the interface's Exchange name.
        /// </summary>
        string IInstrument.Exchange
        {
            get { return PrimaryExchange; }
        }

        #endregion

        #region Metadata

        /// <summary>
        /// Shared column names and SQL texts. The Columns constants double as reader column names
        /// and as command parameter names.
        /// </summary>
        protected internal static class Metadata
		{
            public static class Columns
            {
                static string[] _AllColumns;

                /// <summary>
                /// Built on first access and then reused; each entry is table-qualified because
                /// TableName ends with a dot, giving "Instruments.Ticker" and so on.
                /// </summary>
                public static string[] AllColumns  
                { 
                    get  
                    { 
                        if (_AllColumns == null)
                        {
                            _AllColumns = new string[]
                            {
                                TableName + Ticker,
                                TableName + Description,
                                TableName + ISOCurrencySymbol,
                                TableName + Type,
                                TableName + Multiplier,
                                TableName + ExpirationDate,
                                TableName + OptionType,
                                TableName + Strike,
                                TableName + UnderlyingSymbol,
                                TableName + UnderlyingInstrumentID,
                                TableName + PriceHistoryLastUpdated,
                                TableName + Flags,
                                TableName + PrimaryExchange,
                                TableName + TickSize,
                                TableName + DownloadSymbol,
                                TableName + SpreadType,
                                TableName + ConId,
                                TableName + PriceHistoryLastUpdatedIntraday
                            };
                        }
                        return _AllColumns;
                    } 
                }

                public static string AllInstrumentColumns
                {
                    get
                    {
                        // Joins a fresh string on each read, for example "Instruments.Ticker,
                        // Instruments.Description, ...".
                        return string.Join (", ", AllColumns);
                    }
                }

                public static readonly string Ticker = "Ticker";
                public static readonly string Description = "Description";
                public static readonly string ISOCurrencySymbol = "ISOCurrencySymbol";
                public static readonly string Type = "Type";
                /// <summary>
                /// The database column is IFlags, not Flags, and every SQL text and reader lookup
                /// goes through this constant.
                /// </summary>
                public static readonly string Flags = "IFlags";
                public static readonly string Multiplier = "Multiplier";
                public static readonly string ExpirationDate = "ExpirationDate";
                public static readonly string OptionType = "OptionType";
                public static readonly string Strike = "Strike";
                public static readonly string UnderlyingSymbol = "UnderlyingSymbol";
                public static readonly string UnderlyingInstrumentID = "UnderlyingInstrumentID";
                public static readonly string PriceHistoryLastUpdated = "PriceHistoryLastUpdated";
				public static readonly string PrimaryExchange  = "PrimaryExchange";
				public static readonly string TickSize  = "TickSize";
				public static readonly string DownloadSymbol  = "DownloadSymbol";
				public static readonly string SpreadType  = "SpreadType";
				public static readonly string ConId  = "ConId";
				public static readonly string PriceHistoryLastUpdatedIntraday  = "PriceHistoryLastUpdatedIntraday";
                /// <summary>
                /// The trailing dot is what makes the concatenations in AllColumns produce
                /// qualified names.
                /// </summary>
                public static readonly string TableName = "Instruments.";
            }
            public static class Params
            {
                public static readonly string AccountID = "AccountID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM Instruments WHERE ID=@ID";
                public static readonly string LoadByTicker = "SELECT * FROM Instruments WHERE Ticker=@Ticker ";
                
                /// <summary>
                /// The OR ... IS NULL clauses give null-safe equality for ExpirationDate and
                /// Strike, so a null argument matches only null columns.
                /// </summary>
                public static readonly string LoadByKey = "SELECT * FROM Instruments " +
                    "WHERE Ticker=@Ticker AND ISOCurrencySymbol=@ISOCurrencySymbol AND Type=@Type " +
                    "AND (ExpirationDate=@ExpirationDate OR (ExpirationDate IS NULL AND @ExpirationDate IS NULL)) AND " +
                    " OptionType=@OptionType AND Multiplier=@Multiplier AND (Strike=@Strike OR (Strike IS NULL AND @Strike IS NULL)) AND SpreadType=@SpreadType";
                public static readonly string Delete = "DELETE FROM Instruments WHERE ID=@ID";

                /// <summary>
                /// Every column except ID is set, which is why both Update methods must supply
                /// values for all parameters.
                /// </summary>
                public static readonly string Update = @"UPDATE Instruments SET Ticker=@Ticker, 
                                                                                Description=@Description, 
                                                                                ISOCurrencySymbol=@ISOCurrencySymbol, 
                                                                                Type=@Type, 
                                                                                Multiplier=@Multiplier,
                                                                                ExpirationDate=@ExpirationDate, 
                                                                                OptionType=@OptionType, 
																													 SpreadType=@SpreadType,
                                                                                Strike=@Strike,
                                                                                UnderlyingSymbol=@UnderlyingSymbol,  
                                                                                UnderlyingInstrumentID=@UnderlyingInstrumentID,
                                                                                PriceHistoryLastUpdated=@PriceHistoryLastUpdated,
                                                                                IFlags=@IFlags,
																																PrimaryExchange=@PrimaryExchange,
																																TickSize=@TickSize,
																																DownloadSymbol=@DownloadSymbol,
                                                                                ConId=@ConId,
                                                                                PriceHistoryLastUpdatedIntraday=@PriceHistoryLastUpdatedIntraday
                                                                            WHERE ID=@ID";

				/// <summary>
				/// PriceHistoryLastUpdated and DownloadSymbol are absent here, so a new row gets
				/// them only through a later Update.
				/// </summary>
				public static readonly string Insert = @"INSERT INTO Instruments (Ticker, 
																							Description, 
																							ISOCurrencySymbol, 
																							Type, 
																							Multiplier, 
																							ExpirationDate, 
																							OptionType, 
																							Strike, 
																							UnderlyingSymbol, 
																							UnderlyingInstrumentID, 
																							IFlags, 
																							PrimaryExchange,
																							TickSize,
																							SpreadType,
																							ConId,
                                                                                            PriceHistoryLastUpdatedIntraday) 
																	 VALUES (@Ticker, 
																			 @Description, 
																			 @ISOCurrencySymbol, 
																			 @Type, 
                                                                             @Multiplier,
																			 @ExpirationDate, 
																			 @OptionType, 
																			 @Strike, 
																			 @UnderlyingSymbol, 
																			 @UnderlyingInstrumentID,
																			 @IFlags,
																			 @PrimaryExchange,
                                                                             @TickSize,
																			 @SpreadType,
																				@ConId,
                                                                            @PriceHistoryLastUpdatedIntraday)";
                public static readonly string GetAll = "SELECT * FROM Instruments";
                public static readonly string GetAllCurrencies = "SELECT DISTINCT ISOCurrencySymbol FROM Instruments";
                /// <summary>
                /// The DummyTicker value is concatenated into the text when the static field is
                /// initialized, not bound as a parameter.
                /// </summary>
                public static readonly string GetAllTickers = "SELECT DISTINCT Ticker FROM Instruments WHERE Ticker != '" + Instrument.DummyTicker + "'";
                public static readonly string GetAllUnderlyingSymbols = "SELECT DISTINCT UnderlyingSymbol FROM Instruments WHERE UnderlyingSymbol IS NOT NULL AND Ticker != '" + Instrument.DummyTicker + "'";
				/// <summary>
				/// Its parameter name matches the column constant that GetDerivedInstruments hands
				/// to GetByID.
				/// </summary>
				public static readonly string GetDerivedInstruments = "SELECT * FROM Instruments WHERE UnderlyingInstrumentID = @UnderlyingInstrumentID";
				public static readonly string GetCount = "SELECT Count(*) FROM Instruments";
                public static readonly string GetUnderlyingsForAnInstrument = "SELECT * FROM Instruments WHERE UnderlyingSymbol = @UnderlyingSymbol";
                /// <summary>
                /// Uses the same column-named parameters as LoadByKey but only the first three of
                /// its conditions.
                /// </summary>
                public static readonly string GetInstrumentsByTickerCurrencyAssetCategory = "SELECT * FROM Instruments WHERE Ticker=@Ticker AND ISOCurrencySymbol=@ISOCurrencySymbol AND Type=@Type";
			}
		}
		#endregion Metadata
	}
}
