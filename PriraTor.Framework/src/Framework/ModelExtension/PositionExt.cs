/*
 * Holds the figures of one trading position and derives values from them. Net profit adds
 * commission and offset to profit, the profit percentages divide by the cost of the closed volume,
 * the R-multiple divides base-currency net profit by initial risk, and duration runs from start to
 * end, or to now while the position is open. Related records are never cached: Orders,
 * CashTransactions, Trades, Doc and SpreadField query the injected services on every access. Those
 * lookups read ID, OpenTradeID or SplitPositionID at call time, so changing these values changes
 * what later reads return. Tags come from a collection built once in the constructor around this
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtensionCollections;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.Utils;
using PriraTor.ObjectModel;
using PriraTor.Common;
using System.ComponentModel;
using System.Diagnostics;

namespace PriraTor.Framework.ModelExtension
{
    /// <summary>
    /// The debugger text reads Instrument.Ticker, so it shows an evaluation error instead of a
    /// ticker while Instrument is null.
    /// </summary>
    [DebuggerDisplay("ID: {ID}, Instrument: {Instrument.Ticker}")]
    public class PositionExt
    {
        #region Fields

        /// <summary>
        /// The services are only stored and are never checked for null, so a null service fails
        /// only when a member that uses it is read.
        /// </summary>
        private readonly IDocumentDatabaseService _documentDatabaseService;
        private readonly ICashTransactionDatabaseService _cashTransactionDatabaseService;
        /// <summary>
        /// Created once per position; Tags and TagsAsArray both enumerate this same collection.
        /// </summary>
        private readonly PositionTagCollectionExt _positionTagCollectionExt;
        private readonly IOrderDatabaseService _orderDatabaseService;
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly IPositionXStringDatabaseService _positionXStringDatabaseService;

        private long _id;
        private long _accountId;
        private PositionFlag _flags;
        private InstrumentExt _instrument;
        private DateTime _startDate;

        /// <summary>
        /// A null value marks the position as open; IsClosed, RMultiple and Duration all branch on
        /// it.
        /// </summary>
        private DateTime? _endDate;

        private DateTime _lastTradeDate;

        private decimal _averageOpenPrice;

        private decimal _averageClosePrice;

        private decimal _shares;

        private decimal _actualShares;

        private decimal _profit;

        private decimal _profitInBase;

        private PositionDirection _longOrShort;

        private decimal _commission;

        private decimal _commissionInBase;

        private string _accountName;

        private decimal? _initialRisk;

        private decimal? _initialRiskPercent;

        private decimal? _currentRisk;

        private decimal? _currentRiskPercent;

        private decimal? _mae;
        
        private decimal? _mfe;
        
        private decimal? _maeTradeCcy;
        
        private decimal? _mfeTradeCcy;

        private decimal _offset;

        private decimal _offsetInBase;

        private decimal? _stop;

        private decimal? _target;

        private long _openTradeId;

        private decimal? _points;

        private decimal? _rr;

        private Special _specialType;

        private decimal? _NetPLToEquity;

        private long? _splitPositionId;
        private bool _isSplitPosition;

        #endregion Fields

        #region Constructors
        
        public PositionExt(long id, IDocumentDatabaseService documentDatabaseService, 
                                      ITagDatabaseService tagDatabaseService, 
                                      ICashTransactionDatabaseService cashTransactionDatabaseService,
                                      IOrderDatabaseService orderDatabaseService,
                                      ITradeDatabaseService tradeDatabaseService,
                                      IPositionXStringDatabaseService positionXStringDatabaseService)
        {
            _id = id;
            _documentDatabaseService = documentDatabaseService;
            _cashTransactionDatabaseService = cashTransactionDatabaseService;
            _orderDatabaseService = orderDatabaseService;
            _tradeDatabaseService = tradeDatabaseService;
            // The collection receives this instance while the constructor is still running.
            _positionTagCollectionExt = new PositionTagCollectionExt(this, tagDatabaseService);
            _positionXStringDatabaseService = positionXStringDatabaseService;
        }

        #endregion Constructors


        #region Properties

        public long ID
        {
            get { return _id; }
            private set { _id = value; }
        }

        public long AccountID
        {
            get { return _accountId; }
            set { _accountId = value; }
        }

        public PositionFlag Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        public InstrumentExt Instrument
        {
            get { return _instrument; }
            private set { _instrument = value; }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        public DateTime? EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        public IEnumerable<IOrder> Orders
        {
            // Each read runs a fresh query by ID, so enumerating twice queries twice.
            get { return _orderDatabaseService.GetByPositionID(ID); }
        }


        public IEnumerable<CashTransactionExt> CashTransactions
        {
            get 
            {
                // When SplitPositionID has a value, cash transactions are fetched by that split id
                // instead of by this position's ID.
                return SplitPositionID.HasValue ? 
                    _cashTransactionDatabaseService.GetByBindSplitPositionID(SplitPositionID.Value) :
                    _cashTransactionDatabaseService.GetByPositionID(ID);
            }
        }


        public bool IsClosed
        {
            // Closure depends only on EndDate; LastTradeDate and ActualShares do not affect it.
            get { return this.EndDate != null; }
        }
        
        public DateTime LastTradeDate
        {
            get { return _lastTradeDate; }
            set { _lastTradeDate = value; }
        }

        public decimal AverageOpenPrice
        {
            get { return _averageOpenPrice; }
            set { _averageOpenPrice = value; }
        }

        public decimal AverageClosePrice
        {
            get { return _averageClosePrice; }
            set { _averageClosePrice = value; }
        }

        public decimal UnrealizedProfit
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        ///     Наращиваемый объем позиции, нужен для расчета средних цен.
        /// </summary>
        public decimal Shares
        {
            get { return _shares; }
            set { _shares = value; }
        }

        /// <summary>
        ///     "Реальнай" открытая позиция. Чтобы получать и ее в случае реверса из позиции LONG к SHORT.
        /// </summary>
        public decimal ActualShares
        {
            get { return _actualShares; }
            set { _actualShares = value; }
        }

        /// <summary>
        ///     Profit (in instrument currency).
        /// </summary>
        public decimal Profit
        {
            get { return _profit; }
            set { _profit = value; }
        }

        public decimal ProfitInBase
        {
            get { return _profitInBase; }
            set { _profitInBase = value; }
        }

        public decimal ProfitPercentage
        {
            get
            {
                // Either zero would make the divisor below zero, and decimal division by zero
                // throws, so 0 is returned instead of a percentage.
                if (AverageOpenPrice == 0 || this.Shares - this.ActualShares == 0) // не считаем для портфельных позиций, там крэш
                    return 0;

                // Returns a fraction, not a value times 100. Math.Abs lets the sign come from
                // Profit alone, whatever the sign of the volume. Example: Shares 100, ActualShares
                // 0, AverageOpenPrice 50, Multiplier 1 give a divisor of 5000, so a Profit of 250
                // yields 0.05.
                return Profit / Math.Abs((this.Shares - this.ActualShares) * AverageOpenPrice * this.Instrument.Multiplier);
            }
        }

        public decimal NetProfitPercentage
        {
            get
            {
                if (AverageOpenPrice == 0 || this.Shares - this.ActualShares == 0) // не считаем для портфельных позиций, там крэш
                    return 0;

                // Uses the same divisor as ProfitPercentage with NetProfit on top. With the
                // example above, a NetProfit of 230 gives 0.046.
                return NetProfit / Math.Abs((this.Shares - this.ActualShares) * AverageOpenPrice * this.Instrument.Multiplier);
            }
        }

        /// <summary>
        ///     Чистая прибыль с учетом комиссий.
        /// </summary>
        public decimal NetProfit
        {
            // Commission and Offset are added, not subtracted, so costs must be stored as negative
            // numbers to lower the result. Example: Profit 250, Commission -20 and Offset 0 give
            // 230.
            get { return Profit + Commission + Offset; }
        }

        public decimal NetProfitInBase
        {
            // Base-currency counterpart of NetProfit, built from the three InBase fields;
            // RMultiple divides this value.
            get { return ProfitInBase + CommissionInBase + OffsetInBase; }
        }

        public PositionDirection LongOrShort
        {
            get { return _longOrShort; }
            set { _longOrShort = value; }
        }

        /// <summary>
        ///     "Торговая" комиссия - комиссия на сделки по позиции без комиссии на перенос позиции.
        /// </summary>
        public decimal Commission
        {
            get { return _commission; }
            set { _commission = value; }
        }

        public decimal CommissionInBase
        {
            get { return _commissionInBase; }
            set { _commissionInBase = value; }
        }

        public string AccountName
        {
            get { return _accountName; } 
            set { _accountName = value; }
        }
        
        public decimal? InitialRisk
        {
            get { return _initialRisk; }
            set { _initialRisk = value; }
        }

        /// <summary>
        ///     InitialRisk in percentage
        /// </summary>
        public decimal? InitialRiskPercent
        {
            get { return _initialRiskPercent; }
            set { _initialRiskPercent = value; }
        }

        public decimal? CurrentRisk
        {
            get { return _currentRisk; }
            set { _currentRisk = value; }
        }

        /// <summary>
        ///     CurrentRisk in percentage
        /// </summary>
        public decimal? CurrentRiskPercent
        {
            get { return _currentRiskPercent; }
            set { _currentRiskPercent = value; }
        }

        /// <summary>
        ///     The Maximum Adverse Excursion in points per trade.
        /// </summary>
        public decimal? MAE
        {
            get { return _mae; }
            set { _mae = value; }
        }

        /// <summary>
        ///     The Maximum Favorable Excursion in points per trade.
        /// </summary>
        public decimal? MFE
        {
            get { return _mfe; }
            set { _mfe = value; }
        }

        public decimal? MAETradeCcy
        {
            get { return _maeTradeCcy; }
            set { _maeTradeCcy = value; }
        }

        public decimal? MFETradeCcy
        {
            get { return _mfeTradeCcy; }
            set { _mfeTradeCcy = value; }
        }

        public bool MAE_MFE_Finished
        {
            // The getter tests the lowest bit of the raw Flags value. The setter replaces Flags
            // with the result of the Add or Remove extension for PositionFlag.MAE_MFE_Finished.
            get { return (((int) this.Flags) & 0x01) == 0x01; }
            set
            {
                this.Flags = value ? this.Flags.Add(PositionFlag.MAE_MFE_Finished) : this.Flags.Remove(PositionFlag.MAE_MFE_Finished);
            }
        }

        public decimal Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        public decimal OffsetInBase
        {
            get { return _offsetInBase; }
            set { _offsetInBase = value; }
        }

        public decimal? Stop
        {
            get { return _stop; }
            set { _stop = value; }
        }

        public decimal? Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public long OpenTradeID
        {
            get { return _openTradeId; }
            set { _openTradeId = value; }
        }

        public decimal? Points
        {
            get { return _points; }
            set { _points = value; }
        }

        public decimal? RiskReward
        {
            get { return _rr; }
            set { _rr = value; }
        }

        public Special SpecialType
        {
            get { return _specialType; }
            set { _specialType = value; }
        }
                
        /// <summary>
        /// Hidden from property grids and similar designers, since each read of Doc loads the
        /// document through the service.
        /// </summary>
        [Browsable(false)]
        public IDocument Doc
        {
            get 
            {
                // Keyed by OpenTradeID rather than ID, and loaded anew on every read.
                return _documentDatabaseService.Load(OpenTradeID);
            }
        }

        public decimal? RMultiple
        {
            get
            {
                // Open positions, a missing initial risk and a zero initial risk all yield null
                // instead of dividing. Example: NetProfitInBase 300 with InitialRisk 100 gives an
                // R-multiple of 3, and -50 with the same risk gives -0.5.
                if (IsClosed && InitialRisk.HasValue && InitialRisk.Value != 0)
                    return NetProfitInBase / InitialRisk.Value;

                return null;
            }
        }

        public IEnumerable<IPTrade> Trades
        {
            // A fresh query by ID runs on each read, like Orders.
            get { return _tradeDatabaseService.GetPTradesByPositionID(this.ID); }
        }

        /// <summary>
        ///     Продолжительность открытия позиции (или удержания).
        /// </summary>
        /// <returns></returns>
        public TimeSpan Duration()
        {
            // A closed position measures EndDate minus StartDate, so the result stays fixed.
            // Example: a start of 10:00 and an end of 12:30 give 2:30.
            if (EndDate.HasValue)
                return EndDate.Value - StartDate;
            else
                return DateTime.Now - StartDate;
        }

        public string SpreadField
        {
            // The spread note is stored per OpenTradeID under the SPREAD key. The setter writes
            // straight through to the service and keeps no local copy, so a later get re-reads the
            // stored value.
            get { return _positionXStringDatabaseService.Get(OpenTradeID, PositionCustomField.SPREAD); }
            set { _positionXStringDatabaseService.Set(OpenTradeID, PositionCustomField.SPREAD, value); }
        }

        public decimal? NetPLToEquity
        {
            get { return _NetPLToEquity; }
            set { _NetPLToEquity = value; }
        }

        public long? SplitPositionID
        {
            get { return _splitPositionId; }
            set { _splitPositionId = value; }
        }

        public bool IsSplitPosition
        {
            get { return _isSplitPosition; }
            set { _isSplitPosition = value; }
        }

        public IEnumerable<TagExt> Tags
        {
            get { return _positionTagCollectionExt; }
        }

        public string[] TagsAsArray
        {
            // Builds a new array of tag names on every read, in the order the collection
            // enumerates them.
            get { return _positionTagCollectionExt.Select(e => e.Name).ToArray(); }
        }
        #endregion
    }
}
