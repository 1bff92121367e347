/*
 * Presents one open position as a bindable row for the journal views. Most values come straight
 * from a position snapshot and the extended position model, and share counts and some risk figures
 * are scaled by the quantity modifier's percentage. The constructor sums cash transaction offsets
 * and derives current risk, stop and target from orders dated on or before the snapshot date. If a
 * chart data provider is given, it then subscribes to that provider's real-time stream, filtered
 * to this instrument. Each quote is cached as the last price and raises change notices through the
 * shared handler field, while collection properties build fresh view lists on every read.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using PriraTor.Common;
using PriraTor.Common.Interfaces;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;
using System.Collections.Generic;
using System.Text;

using StockChartXCommon;
using PriraTor.Properties;
namespace PriraTor.View
{
    /// <summary>
    /// Implements the position view contract for a position that is still open, so exit,
    /// close-price and similar members return null, zero or fixed values.
    /// </summary>
    public class OpenPositionView : IPositionView, ISupportsAccountID, ISupportsCurrency,
        INotifyPropertyChanged, IDisposable
    {
        #region Fields

        /// <summary>
        /// Most core getters read this directly, and the Ticker and SpreadType setters write
        /// through to it or its instrument.
        /// </summary>
        private PositionExt _position;

        /// <summary>
        /// Holds figures as of its Date; trades, cash transactions and orders are filtered to that
        /// date so the amounts shown stay consistent with the snapshot.
        /// </summary>
        private readonly ObjectModel.PositionSnapshot _snapshot;

        /// <summary>
        /// Set only in DetermineInitialRiskByOrders, when a stop order and a usable last price both
        /// exist; otherwise it stays null.
        /// </summary>
        private decimal? _currentRisk;

        /// <summary>
        /// Current risk divided by account equity on the snapshot date; it stays null when equity
        /// is missing or zero.
        /// </summary>
        private decimal? _currentRiskPercent;

        /// <summary>
        /// Its Percentage scales OpenShares, InitialRisk, NetPLToEquity and the trade views; for
        /// example, 0.5 turns 200 snapshot shares into 100.
        /// </summary>
        private readonly IQuantityModifier _quantityModifier;

        private readonly AccountExt _account;

        private readonly IPriceHistoryWorkingContext _priceHistoryWorkingContext;

        private readonly IPositionCalculationService _positionCalculationService; 

        private readonly IPositionDatabaseService _positionDatabaseService;

        private readonly IEquityDatabaseService _equityDatabaseService;

        private readonly IAccountDatabaseService _accountDatabaseService;

        private readonly IOptionsRiskCalculatorService _optionsRiskCalculatorService;

        private readonly ITradingPlanDatabaseService _tradingPlanDatabaseService;

        private readonly IPositionSnapshotService _positionSnapshotService;

        private readonly ITradeDatabaseService _tradeDatabaseService;

        private readonly ICurrencyRateDatabaseService _currencyRateDatabaseService;

        private readonly IViewFactory _viewFactory;

        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors, read directly by
        /// OnPropertyChanged, the Update methods and PropertyChangedHelper.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Handle of the real-time quote subscription; it is null when no price data provider was
        /// passed in.
        /// </summary>
        private readonly IDisposable _priceSubscription;

        private readonly IInstrumentDatabaseService _instrumentDatabaseService;

        private readonly IStrategyAssigner _strategyAssigner;

        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Latest quote, filled on first read of LastPrice or replaced by each stream update; once
        /// set, UnrealizedProfit is computed from it instead of the snapshot value.
        /// </summary>
        private ILastPrice _lastPrice;

        private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;

        /// <summary>
        /// Sums of cash transaction values up to the snapshot date, in instrument and base
        /// currency, accumulated by CalculateOffsets.
        /// </summary>
        private decimal _offset, _offsetInBase;

        /// <summary>
        /// Prices of the newest stop and target orders found by CalculateStopTarget; each stays
        /// null while no order of that type exists.
        /// </summary>
        private decimal? _initialStop, _initialTarget;

        #endregion

        #region ctor

        public OpenPositionView(PositionExt position, ObjectModel.PositionSnapshot snapshot,
            IQuantityModifier quantityModifier, AccountExt account, IPriceHistoryWorkingContext phwc, IStockChartDataProvider priceDataProvider,
            IPositionCalculationService posCalcService, IPositionDatabaseService positionDatabaseService,
            IEquityDatabaseService equityDatabaseService, IAccountDatabaseService accountDatabaseService,
            IOptionsRiskCalculatorService optionsRiskCalculatorService,
            ITradingPlanDatabaseService tradingPlanDatabaseService, IPositionSnapshotService positionSnapshotService,
            ITradeDatabaseService tradeDatabaseService, ICurrencyRateDatabaseService currencyRateDatabaseService,
            IInstrumentDatabaseService instrumentDatabaseService,
            IStrategyAssigner strategyAssigner, ISettingsService settingsService,
            IPriceHistoryDatabaseService priceHistoryDatabaseService, IViewFactory viewFactory)
        {
            _position = position;
            _snapshot = snapshot;
            _quantityModifier = quantityModifier;
            _account = account;
            _priceHistoryWorkingContext = phwc;
            _positionCalculationService = posCalcService;
            _positionDatabaseService = positionDatabaseService;
            _equityDatabaseService = equityDatabaseService;
            _accountDatabaseService = accountDatabaseService;
            _optionsRiskCalculatorService = optionsRiskCalculatorService;
            _tradingPlanDatabaseService = tradingPlanDatabaseService;
            _positionSnapshotService = positionSnapshotService;
            _tradeDatabaseService = tradeDatabaseService;
            _currencyRateDatabaseService = currencyRateDatabaseService;
            _instrumentDatabaseService = instrumentDatabaseService;
            _strategyAssigner = strategyAssigner;
            _settingsService = settingsService;
            _viewFactory = viewFactory;
            _priceHistoryDatabaseService = priceHistoryDatabaseService;

            // Offsets and risk are computed before subscribing, so the first quote already finds
            // them set; notices raised here reach nobody, because no handler can be attached yet.
            CalculateOffsets();
            CalculateInitialRisk();

            if (priceDataProvider != null)
            {
                // Only quotes whose InstrumentID matches this position's instrument reach
                // UpdatePrice.
                _priceSubscription =
                    priceDataProvider.RealTimeDataStream.Where(e => IsEventForThisPosition(e))
                        .Subscribe(UpdatePrice);
            }
        }

        #endregion

        #region Properties

        #region Position core properties

        public long ID
        {
            get { return _position.ID; }
        }

        public string Ticker
        {
            get
            {
                // For future options the description is shown whenever it differs from the ticker,
                // so an edited description replaces the raw ticker; other instrument types show
                // the ticker.
                if (_position.Instrument.Type == InstrumentType.FutureOption)
                {
                    return _position.Instrument.Ticker != _position.Instrument.Description
                        ? _position.Instrument.Description
                        : _position.Instrument.Ticker;
                }
                else
                {
                    return _position.Instrument.Ticker;
                }
            }

            set
            {
                // Only future options accept an edit, which is stored as the instrument
                // description and saved through the instrument service; other types ignore the
                // value.
                if (_position.Instrument.Type == InstrumentType.FutureOption)
                {
                    _position.Instrument.Description = value;
                    _instrumentDatabaseService.Update(_position.Instrument);
                }
            }
        }

        public string Description
        {
            get { return _position.Instrument.Description; }
        }

        /// <summary>
        /// Position size in base currency
        /// </summary>
        public decimal OpenAmountInBase
        {
            get { return _snapshot.OpenAmountInBase; }
        }

        /// <summary>
        /// Position size in instrument currency excluding multiplier
        /// </summary>
        public decimal OpenAmount
        {
            get { return _snapshot.OpenAmount; }
        }

        public decimal AveragePrice
        {
            get { return _position.AverageOpenPrice; }
        }

        public decimal Commission
        {
            get { return _snapshot.CommissionOriginal; }
        }

        public decimal CommissionInBase
        {
            get { return _snapshot.CommissionInBase; }
        }

        public DateTime? EntryDate
        {
            // The position start date shifted by DateUtil.OffsetDateTime using the general
            // settings; StartDate returns the same value as a non-nullable date.
            get { return DateUtil.OffsetDateTime(_position.StartDate, _settingsService.GeneralSettings); }
        }

        public string TimeOpen
        {
            // Formats the time since EntryDate as days, hours and minutes, skipping zero parts and
            // using the resource word for singular or plural; for example, a 1 day, 3 hour, 5
            // minute span yields "1 <Day>, 3 <Hours>, 5 <Minutes>", and a span under one minute
            // yields an empty string.
            get
            {
                if (EntryDate != null)
                {
                    // Local now is compared with the already offset EntryDate.
                    DateTime todayDate = DateTime.Now;
                    TimeSpan diffDate = todayDate - EntryDate.Value;

                    var builder = new StringBuilder();
                    if (diffDate.Days > 0)
                    {
                        if (diffDate.Days == 1)
                            builder.Append(String.Format("{0} {1}, ", diffDate.Days.ToString(), Resources.Day));
                        else
                            builder.Append(String.Format("{0} {1}, ", diffDate.Days.ToString(), Resources.Days));
                    }

                    if (diffDate.Hours > 0)
                    {
                        if (diffDate.Hours == 1)
                            builder.Append(String.Format("{0} {1}, ", diffDate.Hours.ToString(), Resources.Hour));
                        else
                            builder.Append(String.Format("{0} {1}, ", diffDate.Hours.ToString(), Resources.Hours));
                    }

                    if (diffDate.Minutes > 0)
                    {
                        if (diffDate.Minutes == 1)
                            builder.Append(String.Format("{0} {1}", diffDate.Minutes.ToString(), Resources.Minute));
                        else
                            builder.Append(String.Format("{0} {1}", diffDate.Minutes.ToString(), Resources.Minutes));
                    }
                    return builder.ToString();
                }

                return null;
            }
        }

        public DateTime? ExitDate
        {
            // An open position has no exit, so this is null.
            get { return null; }
        }

        public DateTime? LastTradeDate
        {
            get { return DateUtil.OffsetDateTime(_position.LastTradeDate, _settingsService.GeneralSettings); }
        }

        public PositionDirection LongOrShort
        {
            get { return _position.LongOrShort; }
        }

        /// <summary>
        /// Unrealized profit
        /// </summary>

        public decimal UnrealizedProfit
        {
            get
            {
                // With a known last price, profit is recalculated from the scaled OpenShares,
                // AveragePrice, the quote close and the multiplier; without one, it falls back to
                // the snapshot FIFO value.
                return _lastPrice != null
                    ? _positionSnapshotService.CalculateUnrealizedProfit(this.OpenShares, AveragePrice,
                        _lastPrice.Close.Value, Instrument.Multiplier)
                    : _snapshot.FifoUnrealizedProfit;
            }
        }

        public decimal UnrealizedProfitInBase
        {
            // Read from the snapshot only, so live quotes do not change this value even though
            // UpdatePrice raises its notice.
            get { return _snapshot.FifoUnrealizedProfitInBase; }
        }

        public decimal UnrealizedProfitPercentage
        {
            get
            {
                // Returns zero when any factor of the cost basis is zero, which avoids dividing by
                // zero.
                if (_snapshot.FifoAveragePrice == decimal.Zero || _snapshot.OpenShares == decimal.Zero ||
                    _position.Instrument.Multiplier == decimal.Zero)
                    return decimal.Zero;

                // Profit over absolute cost, using unscaled snapshot shares; for example, profit
                // 150 on 10 shares at 30 with multiplier 1 gives 150 / 300 = 0.5.
                return _snapshot.FifoUnrealizedProfit / Math.Abs(_snapshot.FifoAveragePrice * _snapshot.OpenShares * _position.Instrument.Multiplier);
            }
        }

        /// <summary>
        /// Realized profit in instrument currency
        /// </summary>

        public decimal RealizedProfit
        {
            get { return _snapshot.FifoProfitOriginal; }
        }

        public decimal RealizedProfitInBase
        {
            get { return _snapshot.FifoProfitInBase; }
        }

        public decimal ProfitPercentage
        {
            get
            {
                if (_snapshot.OpenAmountInBase == decimal.Zero)
                    return decimal.Zero;

                // Realized base profit over the absolute base open amount; for example, 50 /
                // |−1000| = 0.05, so the sign of the amount does not flip the result.
                return _snapshot.FifoProfitInBase / Math.Abs(_snapshot.OpenAmountInBase);
            }
        }

        /// <summary>
        /// Realized + Unrealized Profit in instrument currency
        /// </summary>

        public decimal Profit
        {
            // Combines the live or snapshot UnrealizedProfit with the snapshot realized profit.
            get { return UnrealizedProfit + RealizedProfit; }
        }

        public decimal ProfitInBase
        {
            get { return UnrealizedProfitInBase + RealizedProfitInBase; }
        }

        public decimal NetProfit
        {
            // For an open position, net profit is the unrealized net value, which includes
            // commission and offsets.
            get { return UnrealizedNetProfit; }
        }

        public decimal NetProfitInBase
        {
            get { return UnrealizedNetProfitInBase; }
        }

        /// <summary>
        /// Net unrealized profit
        /// </summary>

        public decimal UnrealizedNetProfit
        {
            get
            {
                //Offset = positive (Dividend) or negative (Margin Payment)

                return UnrealizedProfit + Commission + Offset;
            }
        }

        public decimal UnrealizedNetProfitInBase
        {
            get
            {
                //Offset = positive (Dividend) or negative (Margin Payment)

                return UnrealizedProfitInBase + CommissionInBase + OffsetInBase;
            }
        }

        /// <summary>
        /// Sum of all interest/dividend cash transactions
        /// </summary>

        public decimal Offset
        {
            get { return _offset; }
            private set { _offset = value; }
        }

        public decimal OffsetInBase
        {
            get { return _offsetInBase; }
            private set { _offsetInBase = value; }
        }

        public decimal? Stop
        {
            // Price of the newest stop order up to the snapshot date, set by CalculateStopTarget.
            get { return _initialStop; }
            private set { _initialStop = value; }
        }

        public decimal? Target
        {
            get { return _initialTarget; }
            private set { _initialTarget = value; }
        }

        #endregion

        public DateTime? ExpirationDate
        {
            get { return _position.Instrument.ExpirationDate; }
        }

        public OptionType OptionType
        {
            get { return _position.Instrument.OptType; }
        }

        public Common.InstrumentType Type
        {
            get { return _position.Instrument.Type; }
        }

        public string UnderlyingSymbol
        {
            get { return _position.Instrument.UnderlyingSymbol; }
        }

        public decimal Strike
        {
            get { return _position.Instrument.Strike; }
        }

        public decimal? InitialRisk
        {
            get
            {
                // The stored initial risk is scaled by the modifier percentage; for example, 400
                // with 0.25 gives 100, and null stays null.
                var value = _position.InitialRisk;
                var factor = _quantityModifier.Percentage;

                return value != null ? value.GetValueOrDefault() * factor : (decimal?)null;
            }
        }

        public decimal? InitialRiskPercent
        {
            // Passed through unscaled, unlike InitialRisk.
            get { return _position.InitialRiskPercent; }
        }

        public decimal? CurrentRisk
        {
            // Computed only in DetermineInitialRiskByOrders; a quote update raises its notice but
            // does not rerun that calculation.
            get { return _currentRisk; }
        }

        public decimal? CurrentRiskPercent
        {
            get { return _currentRiskPercent; }
        }

        public string AccountName
        {
            get { return _account.Name; }
        }

        public long AccountID
        {
            get { return _position.AccountID; }
        }

        public string Currency
        {
            get { return _position.Instrument.ISOCurrencySymbol; }
        }

        public decimal OpenShares
        {
            // Snapshot shares scaled by the modifier; Shares and the live UnrealizedProfit read
            // this value.
            get { return _snapshot.OpenShares * _quantityModifier.Percentage; }
        }

        public decimal? AverageClosePrice
        {
            get { return null; }
        }

        /// <summary>
        /// Always true
        /// </summary>

        public bool IsOpen
        {
            get { return true; }
        }

        /// <summary>
        /// Position created by a split
        /// </summary>

        public bool IsSpecialPosition
        {
            get { return _position.IsSplitPosition; }
        }

        public decimal Shares
        {
            get { return OpenShares; }
        }

        public decimal? NetPLToEquity
        {
            get
            {
                // Scaled the same way as InitialRisk: null stays null, and otherwise the value is
                // multiplied by the percentage.
                var value = _position.NetPLToEquity;
                var factor = _quantityModifier.Percentage;

                return value != null ? value.GetValueOrDefault() * factor : (decimal?)null;
            }
        }

        public string TagsAsString
        {
            get
            {
                // Gathers tags from trade views dated on or before the snapshot, then removes
                // duplicates before joining with commas; for example, trades tagged {a,b} and
                // {b,c} give "a, b, c". The setter ignores its input.
                var relevantTradeViews = _viewFactory.CreatePTradeView(_position.Trades, _quantityModifier)
                                                .Where(e => e.Date <= _snapshot.Date)
                                                .ToArray();
                List<string> tags = new List<string>();
                foreach (PTradeView relevantTradeView in relevantTradeViews)
                {
                    tags.AddRange(relevantTradeView.TagsAsArray);
                }
                return String.Join(", ", tags.Distinct().ToArray());
            }

            set
            {
            }
        }

        public string[] TagsAsArray
        {
            // The getter reads the position's own tags, while the setter changes only the trade
            // views returned by Trades.
            get { return _position.TagsAsArray; }
            set
            {
                // Tags in the new value that the position lacks are added to the first trade view;
                // for example, old {a,b} and new {b,c} add c to the first trade.
                var normTags = value.Except(_position.TagsAsArray).ToArray();
                //First trade should always have maximum of all tags
                var firstTrade = Trades.First();
                // First throws when no trade is dated on or before the snapshot date.
                firstTrade.TagsAsArray = firstTrade.TagsAsArray.Union(normTags).ToArray();

                // Tags the position has but the new value lacks are removed from every trade that
                // carries them; in the example above, a is removed.
                var removingTags = _position.TagsAsArray.Except(value).ToArray();

                foreach (var trade in Trades)
                {
                    var toRemove = new List<string>();
                    foreach (var removingTag in removingTags)
                    {
                        if (trade.TagsAsArray.Contains(removingTag))
                            toRemove.Add(removingTag);
                    }

                    // Only trades holding at least one removed tag get a new tag array.
                    if (toRemove.Any())
                    {
                        trade.TagsAsArray = trade.TagsAsArray.Except(toRemove).ToArray();
                    }
                }
            }
        }

        public decimal? Points
        {
            get { return _position.Points; }
        }

        public decimal? RMultiple
        {
            get { return _position.RMultiple; }
        }

        public decimal? RiskReward
        {
            get { return _position.RiskReward; }
        }

        public DateTime StartDate
        {
            get { return DateUtil.OffsetDateTime(_position.StartDate, _settingsService.GeneralSettings); }
        }

        public bool IsClosed
        {
            get { return _position.IsClosed; }
        }

        public decimal? MAE
        {
            // MAE and MFE come from the position, and their setters ignore input.
            get { return _position.MAE; }
            set
            {
            }
        }

        public decimal? MFE
        {
            get { return _position.MFE; }
            set
            {
            }
        }

        public int Positions
        {
            // A single open position always counts as one.
            get { return 1; }
        }

        public decimal WinRate
        {
            get
            {
                // One when net base profit is above zero, otherwise zero, so a break-even position
                // does not count as a win.
                return NetProfitInBase > decimal.Zero ? decimal.One : decimal.Zero;
            }
        }

        public DateTime? EndDate
        {
            get
            {
                // The offset is applied only when the position has an end date; otherwise the
                // result is null.
                return _position.EndDate != null
                    ? (DateTime?)DateUtil.OffsetDateTime(_position.EndDate.Value, _settingsService.GeneralSettings)
                    : null;
            }
        }

        public decimal CommissionPerProfit
        {
            get { return decimal.Zero; }
        }

        public BindingList<PTradeView> Trades
        {
            get
            {
                // Builds a new binding list on every read from trades up to the snapshot date,
                // scaled by the modifier, so each read returns a different list object.
                return _viewFactory.CreatePTradeViewBindingList(_position.Trades, _snapshot.Date, _quantityModifier);
            }
        }

        public BindingList<CashTransactionsView> CashTransactions
        {
            get
            {
                // Uses the same date filter as CalculateOffsets, so the listed transactions match
                // the offset totals.
                return _viewFactory.CreateCashTransactionsViewBindingList(_position.CashTransactions.Where(
                    t => t.Date <= _snapshot.Date));
            }
        }

        public BindingList<OrderView> Orders
        {
            get
            {
                // Uses the same date filter as CalculateInitialRisk, so the listed orders are the
                // ones risk, stop and target were derived from.
                return
                    _viewFactory.CreateOrderViewBindingList(_position.Orders.Where(t => t.Date <= _snapshot.Date),
                        _position.Instrument);
            }
        }

        public BindingList<PortfolioView> Portfolios
        {
            // Loads the virtual positions that share this position's opening trade ID from the
            // account service on every read.
            get { return _viewFactory.CreatePortfolioViewBindingList(_accountDatabaseService.LoadVirtualPositionByOpenTradeID(_position.OpenTradeID)); }
        }

        public BindingList<LegsView> Legs
        {
            get { return _viewFactory.GenerateLegs(_account, this, _quantityModifier, true); }
        }

        public BindingList<PositionChartBadge> PnLChart
        {
            get
            {
                // A new RunningPnL is created on each read, so the whole running P&L is
                // recalculated whenever the property is bound; the result is wrapped in one badge
                // tagged with the instrument currency.
                RunningPnL runPnl = new RunningPnL(_priceHistoryWorkingContext, _positionSnapshotService, _tradeDatabaseService, _settingsService);
                return new BindingList<PositionChartBadge>()
                {
                    new PositionChartBadge
                    {
                        Data = runPnl.Calculate(_position, _account, _quantityModifier),
                        Currency = _position.Instrument.ISOCurrencySymbol
                    }
                };
            }
        }

        public BindingList<PayoffDiagramBadge> PayoffDiagram
        {
            get
            {
                return new BindingList<PayoffDiagramBadge>()
                {
                    new PayoffDiagramBadge
                    {
                        // Materializes the options P&L curve for this position into a single badge
                        // on each read.
                        Data = _optionsRiskCalculatorService.GetPnLCurve(Position).ToArray()
                    }
                };
            }
        }

        #endregion

        #region Methods

        public InstrumentExt GetInstrument()
        {
            return _position.Instrument;
        }

        public long OpenTradeID
        {
            get { return _position.OpenTradeID; }
        }

        public decimal? LastPrice
        {
            get
            {
                // The database is consulted only while no quote is cached; if it returns none, the
                // result is null and the next read tries again.
                if (_lastPrice == null)
                    _lastPrice = _priceHistoryDatabaseService.GetLastPrice(_position.Instrument.ID);
                return _lastPrice != null ? _lastPrice.Close : (decimal?)null;
            }
        }

        public string TradingPlan
        {
            get
            {
                // Looks the plan up by opening trade ID on every read and shows an empty string
                // when none exists; the setter ignores input.
                ITradingPlan tradingPlan = _tradingPlanDatabaseService.GeTradingPlanByOpenTradeId(this.OpenTradeID);
                return tradingPlan != null ? tradingPlan.Name : "";
            }
            set
            {
            }
        }

        public string SpreadType
        {
            get { return PositionView.GetSpreadType(_position, _strategyAssigner); }
            set
            {
                // Combo instruments store any entered name as-is.
                if (_position.Instrument.SpreadType_ == Common.SpreadType.Combo)
                {
                    _position.SpreadField = value;
                    return;
                }

                // For other spread types, the entered name is stored only when it differs from the
                // assigner's name for the instrument's spread type, and choosing the default name
                // clears SpreadField.
                var spreadType = _strategyAssigner.GetStrategyName(_position.Instrument.SpreadType_);
                if (spreadType != value)
                {
                    _position.SpreadField = value;
                }
                else
                {
                    _position.SpreadField = string.Empty;
                }
            }
        }

        public InstrumentExt Instrument
        {
            get { return _position.Instrument; }
        }

        public PositionExt Position
        {
            get { return _position; }
        }

        public PositionExt GetPosition()
        {
            return _position;
        }

        public void CalculateOffsets()
        {
            // Adds each transaction up to the snapshot date onto the running totals; for example,
            // a dividend of 12 and interest of −3 give Offset 9. The constructor calls this once.
            foreach (var trans in _position.CashTransactions.Where(trans => trans.Date <= _snapshot.Date))
            {
                Offset += trans.Value;
                OffsetInBase += trans.ValueInBase;
            }
        }

        private void CalculateInitialRisk()
        {
            // Orders are filtered to the snapshot date before risk, stop and target are derived
            // from them.
            var orders = _position.Orders.Where(e => e.Date <= _snapshot.Date).ToArray();
            DetermineInitialRiskByOrders(orders);
        }

        public void OrdersChanged()
        {
            // Recomputes current risk, stop and target from the orders, lets the calculation
            // service update the position, then saves the position.
            CalculateInitialRisk();
            _positionCalculationService.OrdersChanged(_position);
            _positionDatabaseService.Update(_position);
            //Notify view
            OnPropertyChanged("InitialRisk");
            // Initial risk values are read from the position the service just updated, so their
            // notices follow the save.
            OnPropertyChanged("InitialRiskPercent");
        }

        #endregion

        #region Unsupported methods

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are kept in _propertyChanged so the private helpers and
            // PropertyChangedHelper can read the delegate directly.
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        #endregion

        #region Commands

        #region IDisposable

        private bool _isDisposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The _isDisposed flag makes repeated calls run this body only once.
            if (!_isDisposed)
            {
                if (disposing && _priceSubscription != null)
                    _priceSubscription.Dispose();
                _isDisposed = true;
            }
        }
        #endregion

        #region Private Commands

        private void DetermineInitialRiskByOrders(IOrder[] orders)
        {
            if (orders == null)
                return;

            _currentRisk = null;
            _currentRiskPercent = null;
            var accountID = _position.AccountID;
            ILastPrice lastPrice;
            // Takes the latest stop order by Date, as CalculateStopTarget does for Stop.
            var stopOrder = orders.OrderBy(e => e.Date).LastOrDefault(e => e.OrderType == OrdrType.Stop);
            if (stopOrder != null)
            {
                // A streamed or cached quote is preferred; otherwise the working context supplies
                // the last price as of the snapshot date.
                if (_lastPrice != null)
                {
                    lastPrice = _lastPrice;
                }
                else
                {
                    lastPrice = (ILastPrice)_priceHistoryWorkingContext.LastPrice(_position.Instrument.ID,
                        _snapshot.Date);
                }
                if (lastPrice != null)
                {
                    // The rate stays 1 when the account base currency matches the instrument
                    // currency or no rate is found, which leaves risk in instrument currency.
                    decimal accountRate = 1m;
                    if (_accountDatabaseService.Load(accountID).BaseCurrency != _position.Instrument.ISOCurrencySymbol)
                    {
                        var acctExchangeRate = _currencyRateDatabaseService.GetLastRate(_position.Instrument.ISOCurrencySymbol, accountID);
                        if (acctExchangeRate != null)
                            accountRate = acctExchangeRate.Value;
                    }
                    // Quotes with a zero or missing close, or dated before the position start, are
                    // skipped, which leaves both risk fields null.
                    if (lastPrice.Close.GetValueOrDefault() != 0m && lastPrice.Date >= _position.StartDate)
                    {
                        // Uses unscaled snapshot shares; for example, close 50, stop 45, 100
                        // shares, multiplier 1 and rate 1.2 give (50 − 45) × 100 × 1 × 1.2 = 600.
                        _currentRisk = (lastPrice.Close - stopOrder.Price) * _snapshot.OpenShares *
                                       _position.Instrument.Multiplier * accountRate;
                        // Percent is set only when equity on the snapshot date is nonzero; for
                        // example, 600 / 20000 = 0.03.
                        var equity = _equityDatabaseService.GetByDate(_snapshot.Date, accountID);
                        if (equity != null && equity.Value != decimal.Zero)
                            _currentRiskPercent = _currentRisk.Value / equity.Value;
                    }
                }
            }
            // These notices are raised even when no stop order was found, and stop and target are
            // refreshed afterwards.
            OnPropertyChanged("CurrentRisk");
            OnPropertyChanged("CurrentRiskPercent");
            OnPropertyChanged("LastPrice");
            CalculateStopTarget(orders);
        }

        private void CalculateStopTarget(IOrder[] orders)
        {
            // Sorts by date, groups by order type and keeps each group's last entry, which is the
            // newest order of each type; without a stop order, Stop stays null.
            Stop = null;
            Target = null;
            OnPropertyChanged("Stop");
            OnPropertyChanged("Target");
            foreach (var order in orders.OrderBy(e => e.Date).GroupBy(e => e.OrderType).Select(e => e.Last()))
            {
                if (order.OrderType == OrdrType.Stop)
                {
                    Stop = order.Price;
                    OnPropertyChanged("Stop");
                }
                if (order.OrderType == OrdrType.Target)
                {
                    Target = order.Price;
                    OnPropertyChanged("Target");
                }
            }
        }

        private void UpdatePrice(IQuoteUpdateElement e)
        {
            // Replacing the cached quote changes the results of LastPrice and UnrealizedProfit;
            // the notices below let bound views read them again. This runs on whatever thread the
            // stream delivers on.
            _lastPrice = e as ILastPrice;

            PropertyChangedHelper.Notify(_propertyChanged, () => LastPrice);
            //Also notify the items that could have been changed
            PropertyChangedHelper.Notify(_propertyChanged, () => OpenAmount);
            PropertyChangedHelper.Notify(_propertyChanged, () => OpenAmountInBase);

            PropertyChangedHelper.Notify(_propertyChanged, () => UnrealizedNetProfit);
            PropertyChangedHelper.Notify(_propertyChanged, () => UnrealizedNetProfitInBase);
            PropertyChangedHelper.Notify(_propertyChanged, () => UnrealizedProfit);
            PropertyChangedHelper.Notify(_propertyChanged, () => UnrealizedProfitInBase);
            PropertyChangedHelper.Notify(_propertyChanged, () => UnrealizedProfitPercentage);

            PropertyChangedHelper.Notify(_propertyChanged, () => CurrentRisk);
            PropertyChangedHelper.Notify(_propertyChanged, () => CurrentRiskPercent);
        }

        public void UpdateMaeMfe()
        {
            
        }

        public void UpdateRiskNumbers()
        {
            
        }

        public void UpdateSpreadType()
        {
            // The delegate is copied first, so a handler removed between the null check and the
            // call cannot cause a null invoke.
            var tmp = _propertyChanged;
            if (tmp == null)
                return;

            tmp(this, new PropertyChangedEventArgs("SpreadType"));
        }

        public void UpdateTradingPlan()
        {
            var tmp = _propertyChanged;
            if (tmp == null)
                return;
            tmp(this, new PropertyChangedEventArgs("TradingPlan"));
        }

        private void OnPropertyChanged(string propertyName)
        {
            var tmp = _propertyChanged;
            if (tmp == null)
                return;

            tmp(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool IsEventForThisPosition(IQuoteUpdateElement e)
        {
            // Matches on instrument ID only, so every quote for the instrument passes, regardless
            // of account.
            return e.InstrumentID == _position.Instrument.ID;
        }

        #endregion

        #endregion

        #region Viewmodel

        /// <summary>
        /// Wraps the given list and disables AllowNew, so bound grids cannot add rows.
        /// </summary>
        public class OpenPositionBindingList : BindingList<OpenPositionView>
        {
            #region ctor

            public OpenPositionBindingList(IList<OpenPositionView> t) : base(t)
            {
                AllowNew = false;
            }

            #endregion
        }

        #endregion
    }
}
