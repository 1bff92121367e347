/*
 * Maps one row of the Instruments table to an in-memory object and provides static helpers that
 * insert, update, load, search, count and delete those rows through DALHelper and EntityBase.
 * Property setters only change fields. Nothing reaches the database until Update() writes every
 * field back, and Create() inserts first and then builds the object from its own arguments. Every
 * load path fills the object through LoadFromSqlReader, so a new column must be added there, in
 * Create, in Update and in the SQL texts of the Metadata part of the class. Deletion removes
 * derived instruments, price history and trades before the row itself.
 */
using System;
using System.Text;
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Enums;
using System.ComponentModel;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Utils;
using Utils = PriraTor.Framework.Utils;

namespace PriraTor.ObjectModel
{
    [System.Diagnostics.DebuggerDisplay("Instrument Ticker={_Ticker}, Description={_Description}, ID={_ID}, Type={_Type.ToString()}")]
    public partial class Instrument : EntityBase, IHistoricalInstrument, IInstrument
    {
        #region Column get/sets

        private string _Ticker;
        /// <summary>
        /// Ticker, currency, type, multiplier, expiry, option side and strike are the lookup
        /// columns used by LoadByKey and GetGenericInstrument. If any of them is changed and saved
        /// with Update, a later lookup with the old values will not find this row and will create a
        /// second one.
        /// </summary>
        public string Ticker
        {
            get { return _Ticker; }
            set
            {
                {
                    _Ticker = value;
                }
            }
        }

        private string _Description;
        public string Description
        {
            get { return _Description; }
            set
            {
                {
                    _Description = value;
                }
            }
        }

        private string _UnderlyingSymbol;
        public string UnderlyingSymbol
        {
            get { return _UnderlyingSymbol; }
            set
            {
                {
                    _UnderlyingSymbol = value;
                }
            }
        }

        private string _ISOCurrencySymbol;
        public string ISOCurrencySymbol
        {
            get { return _ISOCurrencySymbol; }
            set
            {
                {
                    _ISOCurrencySymbol = value;
                }
            }
        }

        private InstrumentType _Type;
        public InstrumentType Type
        {
            get { return _Type; }
            set
            {
                {
                    _Type = value;
                }
            }
        }

        /// <summary>
        /// Defaults to one, so an object built through the ID constructor alone has a neutral
        /// multiplier until a create or load path overwrites it.
        /// </summary>
        private decimal _Multiplier = decimal.One;
        public decimal Multiplier
        {
            get { return _Multiplier; }
            set
            {
                {
                    _Multiplier = value;
                }
            }
        }

        private DateTime? _ExpirationDate;
        public DateTime? ExpirationDate
        {
            get { return _ExpirationDate; }
            set
            {
                {
                    _ExpirationDate = value;
                }
            }
        }

        private PriraTor.Common.OptionType _OptType;
        public PriraTor.Common.OptionType OptType
        {
            get { return _OptType; }
            set
            {
                {
                    _OptType = value;
                }
            }
        }

        private decimal _Strike;
        public decimal Strike
        {
            get { return _Strike; }
            set
            {
                {
                    _Strike = value;

                }
            }
        }

        private decimal _TickSize;
        public decimal TickSize
        {
            get { return _TickSize; }
            set
            {
                // The comparison only skips a redundant assignment. There is no change
                // notification or dirty tracking, so the result is the same either way.
                if (_TickSize != value)
                {
                    _TickSize = value;

                }
            }
        }

        private SpreadType _SpreadType;
        /// <summary>
        /// Stored as its int value in the SpreadType column. Create and GetGenericInstrument
        /// overloads without a spreadType argument pass SpreadType.None.
        /// </summary>
        public SpreadType SpreadType_
        {
            get { return _SpreadType; }
            set
            {
                {
                    _SpreadType = value;

                }
            }
        }

        [Browsable(false)]
        internal IEnumerable<Trade> Trades
        {
            // Each read returns a new collection bound to this instance. Both Delete methods
            // iterate it to remove every trade on the instrument.
            get { return new AllTrades(this); }
        }
        public IEnumerable<PriraTor.Database.Extensibility.Model.IDbPriceHistory> PriceHistory
        {
            get { return new PriceHistoryCollection(this); }
        }

        public IEnumerable<IOrder> Orders
        {
            get { return new InstrumentOrderCollection(this); }
        }

        /// <summary>
        /// Row ID of the instrument this one derives from. GetUnderlyingInstruments(id) selects
        /// rows whose value equals id, which is how Delete finds the instruments it removes first.
        /// </summary>
        private long? _UnderlyingInstrumentID;
        public long? UnderlyingInstrumentID
        {
            get { return _UnderlyingInstrumentID; }
            set
            {
                {
                    _UnderlyingInstrumentID = value;
                }
            }
        }

        /// <summary>
        /// Create leaves this null because the insert has no column for it. Only the static Update
        /// writes it to the row.
        /// </summary>
        private DateTime? _PriceHistoryLastUpdated;
        public DateTime? PriceHistoryLastUpdated
        {
            get { return _PriceHistoryLastUpdated; }
            set
            {
                {
                    _PriceHistoryLastUpdated = value;
                }
            }
        }

        /// <summary>
        /// Unlike the daily stamp, this one is assigned through its property in Create and
        /// LoadFromSqlReader, and it can be supplied at insert time.
        /// </summary>
        private DateTime? _PriceHistoryLastUpdatedIntraday;
        public DateTime? PriceHistoryLastUpdatedIntraday
        {
            get { return _PriceHistoryLastUpdatedIntraday; }
            set
            {
                {
                    _PriceHistoryLastUpdatedIntraday = value;
                }
            }
        }

        /// <summary>
        /// Bit set stored as an int in the IFlags column. Benchmark, WatchList and UpdateHistory
        /// each read or toggle a single bit of it.
        /// </summary>
        private InstrumentFlag _Flags;
        public InstrumentFlag Flags
        {
            get { return _Flags; }
            set
            {
                {
                    _Flags = value;
                }
            }
        }

        private string _PrimaryExchange;
        public string PrimaryExchange
        {
            get { return _PrimaryExchange; }
            set
            {
                {
                    _PrimaryExchange = value;
                }
            }
        }

        /// <summary>
        /// When it holds non-blank text, it replaces Ticker as the symbol exposed through
        /// IHistoricalInstrument.Ticker.
        /// </summary>
        private string _DownloadSymbol;
        public string DownloadSymbol
        {
            get { return _DownloadSymbol; }
            set
            {
                {
                    _DownloadSymbol = value;

                }
            }
        }

        private long? _ConId;
        public long? ConId
        {
            get { return _ConId; }
            set
            {
                {
                    _ConId = value;
                }
            }
        }


        /// <summary>
        /// The setter only rewrites Flags in memory. Call Update() to persist the bit.
        /// </summary>
        public bool Benchmark
        {
            get
            {
                return this.Flags.Has(InstrumentFlag.Benchmark);
            }
            set
            {
                this.Flags = value ? this.Flags.Add(InstrumentFlag.Benchmark) : this.Flags.Remove(InstrumentFlag.Benchmark);
            }
        }

        public bool WatchList
        {
            get { return this.Flags.Has(InstrumentFlag.Watchlist); }
            set
            {
                this.Flags = value ? this.Flags.Add(InstrumentFlag.Watchlist) : this.Flags.Remove(InstrumentFlag.Watchlist);
            }
        }

        /// <summary>
        /// Inverted view of IgnoreUpdateHistory: it is true when that bit is clear. For example, a
        /// bond created by GetGenericInstrument starts with IgnoreUpdateHistory set, so this reads
        /// false. Setting it to true removes the bit.
        /// </summary>
        public bool UpdateHistory
        {
            get { return !this.Flags.Has(InstrumentFlag.IgnoreUpdateHistory); }
            set
            {
                this.Flags = value ? this.Flags.Remove(InstrumentFlag.IgnoreUpdateHistory) : this.Flags.Add(InstrumentFlag.IgnoreUpdateHistory);
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Sets only the ID. The caller must fill the column fields, as Create, Load and
        /// LoadFromSqlReader do.
        /// </summary>
        internal Instrument(long id)
            : base(id)
        {

        }

        #endregion


        #region Create() method

        /// <summary>
        /// Convenience overload that fixes SpreadType.None and leaves the intraday timestamp null.
        /// </summary>
        public static Instrument Create(string ticker, string description, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, PriraTor.Common.OptionType optType, decimal strike, long? underlyingInstrumentID, int flags, string primaryExchange, decimal tickSize, long? conId = null)
        {
            return Create(ticker, description, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingInstrumentID, flags, primaryExchange, tickSize, SpreadType.None, conId);
        }

        public static Instrument Create(string ticker, string description, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, PriraTor.Common.OptionType optType, decimal strike, long? underlyingInstrumentID, int flags, string primaryExchange, decimal tickSize, SpreadType spreadType, long? conId, DateTime? priceHistoryLastUpdatedIntraday = null)
        {

            // CreateEntity runs the insert with the parameters added by the delegate and returns
            // the ID the new object is built around. Strike is a non-nullable decimal here, so it
            // is always sent as a value, even through AddNullableParam.
            long id = EntityBase.CreateEntity(Metadata.CommandTexts.Insert,
                delegate (System.Data.Common.DbCommand cmd)
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.Ticker, ticker);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.Description, description);
                    DALHelper.AddParam(cmd, Metadata.Columns.UnderlyingSymbol, underlyingSymbol);
                    DALHelper.AddParam(cmd, Metadata.Columns.ISOCurrencySymbol, isoCurrencySymbol);
                    DALHelper.AddParam(cmd, Metadata.Columns.Type, (int)type);
                    DALHelper.AddParam(cmd, Metadata.Columns.Multiplier, multiplier);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.ExpirationDate, expirationDate);
                    DALHelper.AddParam(cmd, Metadata.Columns.OptionType, (int)optType);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.Strike, strike);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.UnderlyingInstrumentID, underlyingInstrumentID);
                    DALHelper.AddParam(cmd, Metadata.Columns.Flags, flags);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.PrimaryExchange, primaryExchange);
                    DALHelper.AddParam(cmd, Metadata.Columns.TickSize, tickSize);
                    DALHelper.AddParam(cmd, Metadata.Columns.SpreadType, (int)spreadType);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.ConId, conId);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.PriceHistoryLastUpdatedIntraday, priceHistoryLastUpdatedIntraday);
                });

            // Fields are copied from the arguments rather than reread from the row. DownloadSymbol
            // and PriceHistoryLastUpdated therefore stay null, and the int flags are cast straight
            // to InstrumentFlag.
            return new Instrument(id)
            {
                _Ticker = ticker,
                _Description = description,
                _UnderlyingSymbol = underlyingSymbol,
                _ISOCurrencySymbol = isoCurrencySymbol,
                _Type = type,
                _Multiplier = multiplier,
                _ExpirationDate = expirationDate,
                _OptType = optType,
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

        #endregion

        #region Update() methods

        /// <summary>
        /// Writes every column of the row with the given ID in one statement. There is no partial
        /// update, so any argument passed as null or a default overwrites the stored value.
        /// </summary>
        public static void Update(long id, string ticker, string description, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, PriraTor.Common.OptionType optType, decimal strike, long? underlyingInstrumentID, DateTime? priceHistoryLastUpdated, int flags, string exchange, decimal tickSize, string downloadSymbol, SpreadType spreadType, long? conId, DateTime? priceHistoryLastUpdatedIntraday)
        {
            EntityBase.UpdateEntity(Metadata.CommandTexts.Update,
                delegate (System.Data.Common.DbCommand cmd)
                {
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, Metadata.Columns.Ticker, ticker);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.Description, description);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.UnderlyingSymbol, underlyingSymbol);
                    DALHelper.AddParam(cmd, Metadata.Columns.ISOCurrencySymbol, isoCurrencySymbol);
                    DALHelper.AddParam(cmd, Metadata.Columns.Type, (int)type);
                    DALHelper.AddParam(cmd, Metadata.Columns.Multiplier, multiplier);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.ExpirationDate, expirationDate);
                    DALHelper.AddParam(cmd, Metadata.Columns.OptionType, (int)optType);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.Strike, strike);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.UnderlyingInstrumentID, underlyingInstrumentID);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.PriceHistoryLastUpdated, priceHistoryLastUpdated);
                    // Sent under the IFlags name held by Metadata.Columns.Flags, which matches the
                    // @IFlags placeholder in the update text.
                    DALHelper.AddParam(cmd, Metadata.Columns.Flags, flags);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.PrimaryExchange, exchange);
                    DALHelper.AddParam(cmd, Metadata.Columns.TickSize, tickSize);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.DownloadSymbol, downloadSymbol);
                    DALHelper.AddParam(cmd, Metadata.Columns.SpreadType, (int)spreadType);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.ConId, conId);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.PriceHistoryLastUpdatedIntraday, priceHistoryLastUpdatedIntraday);
                });
        }

        public override void Update()
        {
            // Pushes all current field values back to the row, including flag changes made through
            // Benchmark, WatchList or UpdateHistory.
            Update(this.ID, _Ticker, _Description, _UnderlyingSymbol, _ISOCurrencySymbol, _Type, _Multiplier, _ExpirationDate, _OptType, _Strike, _UnderlyingInstrumentID, _PriceHistoryLastUpdated, (int)_Flags, _PrimaryExchange, _TickSize, _DownloadSymbol, _SpreadType, _ConId, PriceHistoryLastUpdatedIntraday);
        }

        #endregion

        #region Load() methods

        /// <summary>
        /// Returns null when LoadEntity reports no row for this ID. Otherwise the fields are filled
        /// by LoadFromSqlReader.
        /// </summary>
        public static Instrument Load(long id)
        {
            Instrument value = new Instrument(id);

            if (!LoadEntity<Instrument>(Metadata.CommandTexts.Load, value, LoadFromSqlReader))
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// Finds an instrument by its identifying columns. A null expirationDate or strike matches
        /// rows where that column is NULL, through the OR branches of the LoadByKey text. Returns
        /// null when nothing matches.
        /// </summary>
        public static Instrument LoadByKey(string ticker, string isoCurrencySymbol, InstrumentType type, PriraTor.Common.OptionType optType, DateTime? expirationDate, decimal multiplier, decimal? strike, SpreadType spreadType)
        {
            Instrument instr = null;

            System.Data.Common.DbCommand cmdDbCommand = DALHelper.CreateSqlCommand(Instrument.Metadata.CommandTexts.LoadByKey);

            DALHelper.AddParam(cmdDbCommand, Instrument.Metadata.Columns.Ticker, ticker);
            DALHelper.AddParam(cmdDbCommand, Instrument.Metadata.Columns.ISOCurrencySymbol, isoCurrencySymbol);
            DALHelper.AddParam(cmdDbCommand, Instrument.Metadata.Columns.Type, (int)type);
            DALHelper.AddParam(cmdDbCommand, Instrument.Metadata.Columns.Multiplier, multiplier);
            DALHelper.AddNullableParam(cmdDbCommand, Instrument.Metadata.Columns.ExpirationDate, expirationDate);
            DALHelper.AddParam(cmdDbCommand, Instrument.Metadata.Columns.OptionType, (int)optType);
            DALHelper.AddNullableParam(cmdDbCommand, Instrument.Metadata.Columns.Strike, strike);
            DALHelper.AddParam(cmdDbCommand, Instrument.Metadata.Columns.SpreadType, (int)spreadType);

            using (System.Data.Common.DbDataReader sdr = DALHelper.ExecuteReader(cmdDbCommand))
            {
                // The body returns on the first row, so the loop acts as an if and any later
                // matching rows are ignored.
                while (sdr.Read())
                {
                    instr = new Instrument(DALHelper.GetInt64(sdr, EntityBase.Metadata.Columns.ID));
                    LoadFromSqlReader(instr, sdr);
                    return instr;
                }
            }

            return null;
        }

        /// <summary>
        /// Shared row mapper for Load, LoadByKey, GetAll and the multi-row queries. It reads
        /// columns by name, so the reader must carry every column listed here, as the SELECT *
        /// texts do.
        /// </summary>
        internal static void LoadFromSqlReader(Instrument instr, System.Data.Common.DbDataReader sdr)
        {
            instr._Ticker = Utils.StringUtil.SafeIntern(DALHelper.GetString(sdr, Metadata.Columns.Ticker));
            instr._Description = DALHelper.GetNullableString(sdr, Metadata.Columns.Description);
            instr._UnderlyingSymbol = Utils.StringUtil.SafeIntern(DALHelper.GetNullableString(sdr, Metadata.Columns.UnderlyingSymbol));
            instr._UnderlyingInstrumentID = DALHelper.GetNullableInt64(sdr, Metadata.Columns.UnderlyingInstrumentID);
            instr._ISOCurrencySymbol = Utils.StringUtil.SafeIntern(DALHelper.GetString(sdr, Metadata.Columns.ISOCurrencySymbol));
            instr._Type = (InstrumentType)DALHelper.GetInt32(sdr, Metadata.Columns.Type);
            instr._Multiplier = DALHelper.GetDecimal(sdr, Metadata.Columns.Multiplier);
            instr._ExpirationDate = DALHelper.GetNullableDateTime(sdr, Metadata.Columns.ExpirationDate);
            instr._OptType = (PriraTor.Common.OptionType)DALHelper.GetInt32(sdr, Metadata.Columns.OptionType);
            instr._Strike = DALHelper.GetDecimal(sdr, Metadata.Columns.Strike);
            instr._PriceHistoryLastUpdated = DALHelper.GetNullableDateTime(sdr, Metadata.Columns.PriceHistoryLastUpdated);
            // Read as an int and cast, so bits without a named flag survive a load-and-Update
            // round trip unchanged.
            instr._Flags = (InstrumentFlag)DALHelper.GetInt32(sdr, Metadata.Columns.Flags);
            instr._PrimaryExchange = Utils.StringUtil.SafeIntern(DALHelper.GetNullableString(sdr, Metadata.Columns.PrimaryExchange));
            instr._TickSize = DALHelper.GetDecimal(sdr, Metadata.Columns.TickSize);
            instr._DownloadSymbol = DALHelper.GetNullableString(sdr, Metadata.Columns.DownloadSymbol);
            instr._SpreadType = (SpreadType)DALHelper.GetInt32(sdr, Metadata.Columns.SpreadType);
            instr._ConId = DALHelper.GetNullableInt64(sdr, Metadata.Columns.ConId);
            instr.PriceHistoryLastUpdatedIntraday = DALHelper.GetNullableDateTime(sdr, Metadata.Columns.PriceHistoryLastUpdatedIntraday);
        }

        #endregion

        #region Delete() methods

        /// <summary>
        /// Removes dependents before the row itself. It first deletes every instrument whose
        /// UnderlyingInstrumentID is this ID, recursively, because each of those runs this same
        /// method. It then deletes price history, makes the four helper calls, deletes each trade
        /// and finally deletes the Instruments row.
        /// </summary>
        public override void Delete()
        {
            // Despite its name, GetUnderlyingInstruments returns instruments derived from this
            // one, selected by their UnderlyingInstrumentID.
            foreach (Instrument instr in Instrument.GetUnderlyingInstruments(this.ID))
            {
                instr.Delete();
            }

            ObjectModel.PriceHistory.Delete(this.ID);
            ed.awd(this);
            bl.agl(this);
            bt.ahw(this);
            hr.bun(this);

            foreach (var x in this.Trades)
            {
                x.Delete();
            }
            this.DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Reloads the instrument by the InstrumentExt's ID and returns without doing anything if
        /// no such row exists. Its steps mirror the instance Delete, so a change to one needs the
        /// same change in the other.
        /// </summary>
        public static void Delete(PriraTor.Framework.ModelExtension.InstrumentExt instrument)
        {
            var i = Load(instrument.ID);

            if (i == null)
            {
                return;
            }

            foreach (Instrument instr in Instrument.GetUnderlyingInstruments(i.ID))
            {
                instr.Delete();
            }

            ObjectModel.PriceHistory.Delete(i.ID);
            ed.awd(i);
            bl.agl(i);
            bt.ahw(i);
            hr.bun(i);

            foreach (var x in i.Trades)
            {
                x.Delete();
            }
            EntityBase.DeleteEntity(Metadata.CommandTexts.Delete, instrument.ID);
        }

        #endregion

        /// <summary>
        /// Find-or-create entry point that fixes SpreadType.None.
        /// </summary>
        internal static Instrument GetGenericInstrument(string ticker, string description, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, PriraTor.Common.OptionType optType, decimal strike, long? underlyingInstrumentID, string primaryExchange)
        {
            return GetGenericInstrument(ticker, description, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingInstrumentID, primaryExchange, SpreadType.None);
        }

        internal static Instrument GetGenericInstrument(string ticker, string description, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, PriraTor.Common.OptionType optType, decimal strike, long? underlyingInstrumentID, string primaryExchange, SpreadType spreadType)
        {
            // Applies a default tick size of 0.01 to every instrument these overloads create.
            return GetGenericInstrument(ticker, description, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingInstrumentID, primaryExchange, 0.01M, spreadType);
        }

        /// <summary>
        /// Looks the instrument up by key and inserts one only when none is found. For example, a
        /// first call for a bond creates it with IgnoreUpdateHistory set and tick size 0.01. A
        /// second call with the same key finds that row through LoadByKey and returns it unchanged,
        /// ignoring the new description, underlying and exchange.
        /// </summary>
        private static Instrument GetGenericInstrument(string ticker, string description, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, PriraTor.Common.OptionType optType, decimal strike, long? underlyingInstrumentID, string primaryExchange, decimal tickSize, SpreadType spreadType)
        {
            Instrument instrument = Instrument.LoadByKey(ticker, isoCurrencySymbol, type, optType, expirationDate, multiplier, strike, spreadType);
            if (instrument == null)
            {
                // Bonds start with IgnoreUpdateHistory set and every other type starts with no
                // flags. No ConId or intraday timestamp is stored.
                instrument = Create(ticker, description, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingInstrumentID, (type == InstrumentType.Bond ? (int)InstrumentFlag.IgnoreUpdateHistory : 0), primaryExchange, tickSize, spreadType, null, null);
            }
            return instrument;
        }

        #region GetAll() method

        internal static Instrument[] GetAll()
        {
            // Loads every row as one Instrument, using the same mapper as the single-row loads.
            return EntityBase.GetAll<Instrument>(Metadata.CommandTexts.GetAll, delegate (long id) { return new Instrument(id); }, LoadFromSqlReader);
        }

        #endregion

        /// <summary>
        /// Returns the instruments whose UnderlyingSymbol column equals the argument, that is,
        /// every instrument sharing that underlying symbol.
        /// </summary>
        public static Instrument[] GetUnderlyingsForAnInstrument(string underlyingSymbol)
        {
            return EntityBase.LoadMultipleByParams<Instrument>(Metadata.CommandTexts.GetUnderlyingsForAnInstrument, delegate (long id) { return new Instrument(id); }, LoadFromSqlReader,
                delegate (System.Data.Common.DbCommand cmd)
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.UnderlyingSymbol, underlyingSymbol);
                });
        }

        /// <summary>
        /// Matches on ticker, currency and type only, so it can return several instruments that
        /// differ in expiry, strike, option side or multiplier.
        /// </summary>
        public static Instrument[] GetInstrumentByTickerCurrencyAssetCategory(string ticker, string currency, InstrumentType assetCategory)
        {
            return EntityBase.LoadMultipleByParams<Instrument>(Metadata.CommandTexts.GetInstrumentsByTickerCurrencyAssetCategory, delegate (long id) { return new Instrument(id); }, LoadFromSqlReader,
                delegate (System.Data.Common.DbCommand cmd)
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.Ticker, ticker);
                    DALHelper.AddParam(cmd, Metadata.Columns.ISOCurrencySymbol, currency);
                    DALHelper.AddParam(cmd, Metadata.Columns.Type, (int)assetCategory);
                });
        }

        /// <summary>
        /// Selects rows where UnderlyingInstrumentID equals id, so it yields the instruments that
        /// point to id as their underlying, not the underlying of id.
        /// </summary>
        internal static Instrument[] GetUnderlyingInstruments(long id)
        {
            return EntityBase.GetByID<Instrument>(id, Metadata.CommandTexts.GetDerivedInstruments, Metadata.Columns.UnderlyingInstrumentID, delegate (long i) { return new Instrument(i); }, LoadFromSqlReader);
        }

        #region GetAllCurrencies() methods

        /// <summary>
        /// Takes the first column of each row of a DISTINCT query, so each currency appears once.
        /// The query has no ORDER BY, so the order is not defined.
        /// </summary>
        internal static string[] GetAllCurrencies()
        {
            List<string> param = new List<string>();

            using (var r = DALHelper.CreateReader(Instrument.Metadata.CommandTexts.GetAllCurrencies))
            {
                while (r.Read())
                {
                    param.Add(DALHelper.GetString(r, 0));
                }
            }
            return param.ToArray();
        }
        #endregion
        #region GetAllTickers() methods

        /// <summary>
        /// Same pattern as GetAllCurrencies. The query excludes rows whose ticker is DummyTicker.
        /// </summary>
        internal static string[] GetAllTickers()
        {
            List<string> param = new List<string>();

            using (var r = DALHelper.CreateReader(Instrument.Metadata.CommandTexts.GetAllTickers))
            {
                while (r.Read())
                {
                    param.Add(DALHelper.GetString(r, 0));
                }
            }

            return param.ToArray();
        }

        #endregion

        #region GetUnderlyingSymbols() methods

        /// <summary>
        /// The query skips NULL underlying symbols and rows whose ticker is DummyTicker.
        /// </summary>
        internal static string[] GetAllUnderlyingSymbols()
        {
            List<string> param = new List<string>();

            using (var r = DALHelper.CreateReader(Instrument.Metadata.CommandTexts.GetAllUnderlyingSymbols))
            {
                while (r.Read())
                {
                    param.Add(DALHelper.GetString(r, 0));
                }
            }

            return param.ToArray();
        }

        #endregion

        #region GetCount() method

        /// <summary>
        /// Gets number of instruments in the database
        /// </summary>
        /// <returns></returns>
        internal static int GetCount()
        {
            int result = 0;

            // Count(*) yields one row, so the loop returns on its first pass. The throw below is
            // reached only if the reader yields no row at all.
            using (var r = DALHelper.CreateReader(Metadata.CommandTexts.GetCount))
            {
                while (r.Read())
                {
                    result = DALHelper.GetInt32(r, 0);
                    return result;
                }
            }

            throw new Exception("DB consystency error");
        }

        #endregion

        #region IHistoricalInstrument

        /// <summary>
        /// These explicit implementations expose the instrument under IHistoricalInstrument's
        /// member names, such as OptType as OptionType and PrimaryExchange as Exchange.
        /// </summary>
        long IHistoricalInstrument.ID
        {
            get { return this.ID; }
        }

        string IHistoricalInstrument.Ticker
        {
            // Prefers DownloadSymbol when it has non-whitespace text and falls back to Ticker
            // otherwise. For example, Ticker "ABC" with DownloadSymbol " " gives "ABC", while
            // DownloadSymbol "ABC.X" gives "ABC.X".
            get { return string.IsNullOrWhiteSpace(this.DownloadSymbol) ? this.Ticker : this.DownloadSymbol; }
        }

        string IHistoricalInstrument.Currency
        {
            get { return this.ISOCurrencySymbol; }
        }

        decimal IHistoricalInstrument.Multiplier
        {
            get { return this.Multiplier; }
        }

        PriraTor.Common.InstrumentType IHistoricalInstrument.Type
        {
            get { return this.Type; }
        }

        DateTime? IHistoricalInstrument.ExpirationDate
        {
            get { return this.ExpirationDate; }
        }

        PriraTor.Common.OptionType IHistoricalInstrument.OptionType
        {
            get { return this.OptType; }
        }

        decimal IHistoricalInstrument.Strike
        {
            get { return this.Strike; }
        }

        string IHistoricalInstrument.UnderlyingSymbol
        {
            get { return this.UnderlyingSymbol; }
        }

        string IHistoricalInstrument.Exchange
        {
            get { return this.PrimaryExchange; }
        }


        #endregion

        /// <summary>
        /// Ticker value that is spliced into the GetAllTickers and GetAllUnderlyingSymbols SQL
        /// texts so that rows carrying it are excluded.
        /// </summary>
        public static readonly string DummyTicker = "????";
    }
}
