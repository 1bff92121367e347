/*
 * Represents one tradable instrument as a property bag whose related records are fetched on
 * demand. The constructor fixes the ID and takes three database services. The Orders, Trades and
 * Positions getters pass that ID to those services on every read, while PriceHistory calls a
 * static lookup instead. Benchmark, WatchList and UpdateHistory are boolean views over bits in
 * Flags, and Currency, Exchange and OptionType are read-only aliases of other properties. Equality
 * and hashing rest on ID alone, both in the class and in InstrumentExtComparer.
 */
using System;
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.Utils;

namespace PriraTor.Framework.ModelExtension
{
    [System.Diagnostics.DebuggerDisplay("{Ticker} {Type}")]
    public class InstrumentExt : IHistoricalInstrument
    {
        public static readonly string DummyTicker = PriraTor.ObjectModel.Instrument.DummyTicker;

        /// <summary>Value of one pip (the tick size, else 0.0001) for the given quantity.</summary>
        public decimal PipCost(decimal shares) => Math.Abs(shares) * Multiplier * (TickSize != 0 ? TickSize : 0.0001m);

        // Services o instrument
        private readonly IOrderDatabaseService orderDatabaseService = null;
        private readonly IPositionDatabaseService positionDatabaseService = null;
        private readonly ITradeDatabaseService tradeDatabaseService = null;

        /// <summary>
        /// No argument is checked here, so a null service only shows up as a NullReferenceException
        /// when the matching collection property is read. The service fields are readonly, so only
        /// this constructor can set them.
        /// </summary>
        public InstrumentExt(long id, IOrderDatabaseService orderDatabaseService, IPositionDatabaseService positionDatabaseService, ITradeDatabaseService tradeDatabaseService)
        {
            this.ID = id;
            this.orderDatabaseService = orderDatabaseService;
            this.positionDatabaseService = positionDatabaseService;
            this.tradeDatabaseService = tradeDatabaseService;
        }

        public long ID
        {
            get;
            // Only the constructor sets this value. Equals, GetHashCode, the comparer and every
            // database lookup depend on it staying fixed.
            private set;
        }

        private string _Ticker;
        private string _Description;
        private string _UnderlyingSymbol;
        private string _ISOCurrencySymbol;
        private decimal _Multiplier;
        private DateTime? _ExpirationDate;
        private OptionType _OptType;
        private decimal _Strike;
        private decimal _TickSize;
        private SpreadType _SpreadType;
        private long? _UnderlyingInstrumentID;
        private DateTime? _PriceHistoryLastUpdated;
        private DateTime? _PriceHistoryLastUpdatedIntraday;
        private string _PrimaryExchange;
        private string _DownloadSymbol;
        private long? _ConId;
        private InstrumentType _Type;
        private InstrumentFlag _Flags;

        public string Ticker
        {
            get
            {
                return this._Ticker;
            }
            set
            {
                this._Ticker = value;
            }
        }

        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this._Description = value;
            }
        }

        public string UnderlyingSymbol
        {
            get
            {
                return this._UnderlyingSymbol;
            }
            set
            {
                this._UnderlyingSymbol = value;
            }
        }

        public string ISOCurrencySymbol
        {
            get
            {
                return this._ISOCurrencySymbol;
            }
            set
            {
                this._ISOCurrencySymbol = value;
            }
        }

        /// <summary>
        /// Read-only alias that always returns ISOCurrencySymbol; assign that property to change
        /// it.
        /// </summary>
        public string Currency
        {
            get
            {
                return this.ISOCurrencySymbol;
            }
        }

        public decimal Multiplier
        {
            get
            {
                return this._Multiplier;
            }
            set
            {
                this._Multiplier = value;
            }
        }

        public DateTime? ExpirationDate
        {
            get
            {
                return this._ExpirationDate;
            }
            set
            {
                this._ExpirationDate = value;
            }
        }

        public OptionType OptType
        {
            get
            {
                return this._OptType;
            }
            set
            {
                this._OptType = value;
            }
        }

        public decimal Strike
        {
            get
            {
                return this._Strike;
            }
            set
            {
                this._Strike = value;
            }
        }

        public decimal TickSize
        {
            get
            {
                return this._TickSize;
            }
            set
            {
                this._TickSize = value;
            }
        }

        public SpreadType SpreadType_
        {
            get
            {
                return this._SpreadType;
            }
            set
            {
                this._SpreadType = value;
            }
        }

        public long? UnderlyingInstrumentID
        {
            get
            {
                return this._UnderlyingInstrumentID;
            }
            set
            {
                this._UnderlyingInstrumentID = value;
            }
        }

        public DateTime? PriceHistoryLastUpdated
        {
            get
            {
                return this._PriceHistoryLastUpdated;
            }
            set
            {
                this._PriceHistoryLastUpdated = value;
            }
        }

        public DateTime? PriceHistoryLastUpdatedIntraday
        {
            get
            {
                return this._PriceHistoryLastUpdatedIntraday;
            }
            set
            {
                this._PriceHistoryLastUpdatedIntraday = value;
            }
        }

        public string PrimaryExchange
        {
            get
            {
                return this._PrimaryExchange;
            }
            set
            {
                this._PrimaryExchange = value;
            }
        }

        /// <summary>
        /// Read-only alias of PrimaryExchange.
        /// </summary>
        public string Exchange
        {
            get
            {
                return this.PrimaryExchange;
            }
        }

        public string DownloadSymbol
        {
            get
            {
                return this._DownloadSymbol;
            }
            set
            {
                this._DownloadSymbol = value;
            }
        }

        public long? ConId
        {
            get
            {
                return this._ConId;
            }
            set
            {
                this._ConId = value;
            }
        }

        public InstrumentType Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                this._Type = value;
            }
        }

        public InstrumentFlag Flags
        {
            get
            {
                return this._Flags;
            }
            set
            {
                this._Flags = value;
            }
        }

        public bool Benchmark
        {
            get
            {
                return this.Flags.Has(InstrumentFlag.Benchmark);
            }
            set
            {
                // The setter doesn't change Flags in place: it assigns back the value returned by
                // Add or Remove, and the getter reads the same bit through Has.
                this.Flags = value ? this.Flags.Add(InstrumentFlag.Benchmark) : this.Flags.Remove(InstrumentFlag.Benchmark);
            }
        }

        public bool WatchList
        {
            get
            {
                return this.Flags.Has(InstrumentFlag.WatchList);
            }
            set
            {
                this.Flags = value ? this.Flags.Add(InstrumentFlag.WatchList) : this.Flags.Remove(InstrumentFlag.WatchList);
            }
        }

        public bool UpdateHistory
        {
            get
            {
                // Inverted sense: this reports true when IgnorePrices is not set. Assigning false
                // adds IgnorePrices, and assigning true removes it.
                return !this.Flags.Has(InstrumentFlag.IgnorePrices);
            }
            set
            {
                this.Flags = value ? this.Flags.Remove(InstrumentFlag.IgnorePrices) : this.Flags.Add(InstrumentFlag.IgnorePrices);
            }
        }

        public IEnumerable<IOrder> Orders
        {
            get
            {
                // Not cached: each read of the property calls GetByInstrumentID on the service
                // again with this instrument's ID, so two reads can return different rows.
                return this.orderDatabaseService.GetByInstrumentID(this.ID);
            }
        }

        public IEnumerable<TradeExt> Trades
        {
            get
            {
                // Same pattern as Orders, but this service returns TradeExt objects rather than an
                // interface type.
                return this.tradeDatabaseService.GetByInstrumentID(this.ID);
            }
        }

        public IEnumerable<PositionExt> Positions
        {
            get
            {
                return this.positionDatabaseService.GetByInstrumentID(this.ID);
            }
        }

        public IEnumerable<IDbPriceHistory> PriceHistory
        {
            get
            {
                // Unlike the other collections, this does not go through an injected service. It
                // calls the static GetByInstrumentID on PriraTor.ObjectModel.PriceHistory, so it
                // does not depend on the services passed to the constructor.
                return PriraTor.ObjectModel.PriceHistory.GetByInstrumentID(this.ID);
            }
        }

        /// <summary>
        /// Read-only alias of OptType; set OptType to change it.
        /// </summary>
        public OptionType OptionType
        {
            get
            {
                return this.OptType;
            }
        }

        public override int GetHashCode()
        {
            // Derived from ID alone, so two instances with the same ID, which Equals treats as
            // equal, get the same hash; for example, an ID of 42 gives 42.
            return this.ID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // The as-cast yields null for null input or for any object that is not an
            // InstrumentExt, and those cases are unequal. A subclass instance with the same ID
            // compares equal.
            var that = obj as InstrumentExt;
            if (that == null)
                return false;
            return that.ID == this.ID;
        }
    }

    /// <summary>
    /// Gives collections such as HashSet or Dictionary the same ID-based identity without relying
    /// on the overridden Equals and GetHashCode.
    /// </summary>
    public class InstrumentExtComparer : IEqualityComparer<InstrumentExt>
    {
        public bool Equals(InstrumentExt x, InstrumentExt y)
        {
            // InstrumentExt doesn't overload ==, so this is a reference check: the same instance,
            // or two nulls, counts as equal.
            if (x == y)
                return true;
            // Exactly one side is null here, and that is never equal.
            if (x == null || y == null)
                return false;
            return x.ID == y.ID;
        }

        public int GetHashCode(InstrumentExt instrument)
        {
            // Null maps to 0 so a null key can still be hashed. Otherwise the hash comes from the
            // ID's own long hash, which matches Equals comparing IDs.
            if (instrument == null)
                return 0;
            return instrument.ID.GetHashCode();
        }
    }
}
