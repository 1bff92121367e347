/*
 * Presents one open position for display by combining the live position entity with a snapshot of
 * its figures at a fixed date, scaling share-based values by a quantity modifier. The constructor
 * first adds up the cash-transaction adjustments dated on or before the snapshot date, then
 * derives stop, target and current risk from the orders in that range. If a price data provider is
 * given, it also subscribes to quotes for the position's instrument. Each quote is stored as the
 * current price and raises PropertyChanged for the price, profit and risk properties, so bound
 * views read them again; unrealized profit then uses that price, while most other figures still
 * come from the snapshot. Trade, order and cash-transaction lists are rebuilt through the view
 * factory on every read, and Dispose ends the quote subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Text;
using PriraTor.Common;
using PriraTor.Common.Interfaces;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;

namespace PriraTor.View
{
    /// <summary>
    /// Most members are getters that read the entity, the snapshot or a service each time they are
    /// called. Only the offsets, stop, target, current risk figures and current price are kept in
    /// fields, and the setters that have an effect write into the entity, its instrument or its
    /// trades.
    /// </summary>
    public class OpenPositionView : IPositionView, ISupportsAccountID, ISupportsCurrency, INotifyPropertyChanged, IDisposable
    {
        #region Private Members

        /// <summary>
        /// The position entity. Instrument, trades, orders and cash transactions are read from it,
        /// and the Ticker, SpreadType and TagsAsArray setters write back into it or its parts.
        /// </summary>
        private PositionExt position;
        /// <summary>
        /// Figures at a fixed date. Its Date also limits which trades, orders and cash transactions
        /// this view counts.
        /// </summary>
        private readonly PositionSnapshot positionSnapshot;
        /// <summary>
        /// Set only by CalcStopTarget. It stays null when there is no stop order or no usable
        /// price.
        /// </summary>
        private decimal? currentRisk;
        private decimal? currentRiskPercent;
        /// <summary>
        /// The latest quote from the stream, or a price loaded on demand by LastPrice. Once it is
        /// non-null, UnrealizedProfit switches from the snapshot figure to a calculation on this
        /// price.
        /// </summary>
        private ILastPrice currentPrice;
        /// <summary>
        /// Sum of cash-transaction values up to the snapshot date in the instrument's currency,
        /// filled by CalculateOffsets.
        /// </summary>
        private decimal offset;

        /// <summary>
        /// The same sum as offset, taken from each transaction's value in base currency.
        /// </summary>
        private decimal offsetInBase;

        /// <summary>
        /// Price of the latest stop order up to the snapshot date, or null when there is none. Set
        /// by CalcStopTarget.
        /// </summary>
        private decimal? stop;
        private decimal? target;

        //private extensions
        private readonly IQuantityModifier quantityModifier;
        /// <summary>
        /// Source of AccountName. It is also passed to leg generation and to the running P/L
        /// calculation.
        /// </summary>
        private readonly AccountExt account;

        //private services
        private readonly IPriceHistoryWorkingContext phwc;
        private readonly IPositionCalculationService posCalcService;
        private readonly IPositionDatabaseService positionDatabaseService;
        private readonly IEquityDatabaseService equityDatabaseService;
        private readonly IAccountDatabaseService accountDatabaseService;
        private readonly IOptionsRiskCalculatorService optionsRiskCalculatorService;
        private readonly ITradingPlanDatabaseService tradingPlanDatabaseService;
        private readonly IPositionSnapshotService positionSnapshotService;
        private readonly ITradeDatabaseService tradeDatabaseService;
        private readonly ICurrencyRateDatabaseService currencyRateDatabaseService;
        private readonly IViewFactory viewFactory;
        private readonly IInstrumentDatabaseService instrumentDatabaseService;
        private readonly IStrategyAssigner strategyAssigner;
        private readonly ISettingsService settingsService;

        private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;

        // misc
        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Null when no price data provider was given. Released in Dispose.
        /// </summary>
        private readonly IDisposable priceDataProviderSubscription;
        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        private bool disposed;

        #endregion Private Members

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="position"></param>
        /// <param name="snapshot"></param>
        /// <param name="quantityModifier"></param>
        /// <param name="account"></param>
        /// <param name="phwc"></param>
        /// <param name="priceDataProvider"></param>
        /// <param name="posCalcService"></param>
        /// <param name="positionDatabaseService"></param>
        /// <param name="equityDatabaseService"></param>
        /// <param name="accountDatabaseService"></param>
        /// <param name="optionsRiskCalculatorService"></param>
        /// <param name="tradingPlanDatabaseService"></param>
        /// <param name="positionSnapshotService"></param>
        /// <param name="tradeDatabaseService"></param>
        /// <param name="currencyRateDatabaseService"></param>
        /// <param name="instrumentDatabaseService"></param>
        /// <param name="strategyAssigner"></param>
        /// <param name="settingsService"></param>
        /// <param name="priceHistoryDatabaseService"></param>
        /// <param name="viewFactory"></param>
        public OpenPositionView(PositionExt position, PositionSnapshot snapshot, IQuantityModifier quantityModifier, AccountExt account, IPriceHistoryWorkingContext phwc, IStockChartDataProvider priceDataProvider, IPositionCalculationService posCalcService, IPositionDatabaseService positionDatabaseService, IEquityDatabaseService equityDatabaseService, IAccountDatabaseService accountDatabaseService, IOptionsRiskCalculatorService optionsRiskCalculatorService, ITradingPlanDatabaseService tradingPlanDatabaseService, IPositionSnapshotService positionSnapshotService, ITradeDatabaseService tradeDatabaseService, ICurrencyRateDatabaseService currencyRateDatabaseService, IInstrumentDatabaseService instrumentDatabaseService, IStrategyAssigner strategyAssigner, ISettingsService settingsService, IPriceHistoryDatabaseService priceHistoryDatabaseService, IViewFactory viewFactory)
        {
            this.position = position;
            this.positionSnapshot = snapshot;
            this.quantityModifier = quantityModifier;
            this.account = account;
            this.phwc = phwc;
            this.posCalcService = posCalcService;
            this.positionDatabaseService = positionDatabaseService;
            this.equityDatabaseService = equityDatabaseService;
            this.accountDatabaseService = accountDatabaseService;
            this.optionsRiskCalculatorService = optionsRiskCalculatorService;
            this.tradingPlanDatabaseService = tradingPlanDatabaseService;
            this.positionSnapshotService = positionSnapshotService;
            this.tradeDatabaseService = tradeDatabaseService;
            this.currencyRateDatabaseService = currencyRateDatabaseService;
            this.instrumentDatabaseService = instrumentDatabaseService;
            this.strategyAssigner = strategyAssigner;
            this.settingsService = settingsService;
            this.viewFactory = viewFactory;
            this.priceHistoryDatabaseService = priceHistoryDatabaseService;

            // Both calls need the fields assigned above. currentPrice is still null at this point,
            // so CalcStopTarget takes its risk price from the price-history context at the
            // snapshot date.
            CalculateOffsets();
            CalcStopTarget();

            // Without a provider there are no live updates, and currentPrice stays null until
            // LastPrice loads a stored price.
            if (priceDataProvider != null)
            {
                // Only quotes whose InstrumentID equals this position's instrument ID get through.
                // The IDisposable returned by Subscribe is kept so Dispose can end the
                // subscription.
                priceDataProviderSubscription = priceDataProvider.RealTimeDataStream.Where(delegate (IQuoteUpdateElement e) {
                    return e.InstrumentID == this.position.Instrument.ID;
                }).Subscribe(new Action<IQuoteUpdateElement>(this.HandleTickAsync));
            }
        }

        public long ID
        {
            get
            {
                return this.position.ID;
            }
        }

        public string Ticker
        {
            get
            {
                // For futures whose description differs from the ticker, the description is shown
                // instead of the ticker. This makes the setter below change what this getter
                // returns.
                if ((this.position.Instrument.Type == InstrumentType.Future) && (this.position.Instrument.Ticker != this.position.Instrument.Description))
                {
                    return this.position.Instrument.Description;
                }
                return this.position.Instrument.Ticker;
            }
            set
            {
                // Only futures accept a new value. It goes into the instrument's Description and
                // is saved at once. For any other instrument type the assignment is ignored.
                if (this.position.Instrument.Type == InstrumentType.Future)
                {
                    this.position.Instrument.Description = value;
                    this.instrumentDatabaseService.Update(this.position.Instrument);
                }
            }
        }

        public string Description
        {
            get
            {
                return this.position.Instrument.Description;
            }
        }

        public decimal OpenAmountInBase
        {
            get
            {
                // Taken unscaled from the snapshot, unlike OpenShares, which is multiplied by the
                // quantity modifier.
                return this.positionSnapshot.OpenAmountInBase;
            }
        }

        public decimal OpenAmount
        {
            get
            {
                return this.positionSnapshot.OpenAmount;
            }
        }

        public decimal AveragePrice
        {
            get
            {
                // Read from the live entity, not from the snapshot.
                return this.position.AverageOpenPrice;
            }
        }

        /// <summary>
        /// Total commission.
        /// </summary>
        public decimal Commission
        {
            get
            {
                // Stored in the instrument's currency. UnrealizedNetProfit adds it as stored, so
                // its sign decides whether it lowers the net figure.
                return this.positionSnapshot.CommissionOriginal;
            }
        }

        public decimal CommissionInBase
        {
            get
            {
                return this.positionSnapshot.CommissionInBase;
            }
        }

        public DateTime? EntryDate
        {
            get
            {
                var date = this.position.StartDate;
                // Shifted by DateUtil.OffsetDateTime using the general settings. StartDate and
                // LastTradeDate are converted the same way.
                return DateUtil.OffsetDateTime(date, settingsService.GeneralSettings);
            }
        }

        /// <summary>
        /// Time between Entry and current system time
        /// </summary>
        public string TimeOpen
        {
            get
            {
                var entryDate = EntryDate;
                if (entryDate != null)
                {
                    // The span runs from the offset-adjusted entry date to the local system time.
                    var span = DateTime.Now - entryDate.Value;

                    StringBuilder builder = new StringBuilder();

                    // Days, hours and minutes are added only when positive, each in the singular
                    // for exactly 1. For example, 1 day, 3 hours and 0 minutes gives "1 <Day>, 3
                    // <Hours>, " with a trailing separator. Under a minute, or an entry date in
                    // the future, gives an empty string.
                    if (span.Days > 0)
                    {
                        if (span.Days == 1)
                        {
                            builder.Append(string.Format("{0} {1}, ", span.Days.ToString(), Language.Get(Languages.Day)));
                        }
                        else
                        {
                            builder.Append(string.Format("{0} {1}, ", span.Days.ToString(), Language.Get(Languages.Days)));
                        }
                    }
                    if (span.Hours > 0)
                    {
                        if (span.Hours == 1)
                        {
                            builder.Append(string.Format("{0} {1}, ", span.Hours.ToString(), Language.Get(Languages.Hour)));
                        }
                        else
                        {
                            builder.Append(string.Format("{0} {1}, ", span.Hours.ToString(), Language.Get(Languages.Hours)));
                        }
                    }
                    if (span.Minutes > 0)
                    {
                        if (span.Minutes == 1)
                        {
                            builder.Append(string.Format("{0} {1}", span.Minutes.ToString(), Language.Get(Languages.Minute)));
                        }
                        else
                        {
                            builder.Append(string.Format("{0} {1}", span.Minutes.ToString(), Language.Get(Languages.Minutes)));
                        }
                    }

                    return builder.ToString();
                }
                // Null only when EntryDate is null.
                return null;
            }
        }

        public DateTime? ExitDate
        {
            get
            {
                // An open position has no exit.
                return null;
            }
        }

        public DateTime? LastTradeDate
        {
            get
            {
                var date = this.position.LastTradeDate;
                return DateUtil.OffsetDateTime(date, settingsService.GeneralSettings);
            }
        }

        public PositionDirection LongOrShort
        {
            get
            {
                return this.position.LongOrShort;
            }
        }

        /// <summary>
        /// Unrealized profit (calculated by fifo algorithm and data in the snaphsot)
        /// </summary>
        public decimal UnrealizedProfit
        {
            get
            {
                // if no current price data can be determined, we return the result that was calculated by the position snapshot service based on the closing price to due the position snapshot date
                // else we classic calculate unrealizedprofit based on the current data stream price
                if (currentPrice == null)
                    return this.positionSnapshot.FifoUnrealizedProfit;
                else
                    return positionSnapshotService.CalculateUnrealizedProfit(this.OpenShares, this.AveragePrice, currentPrice.Close.Value, this.Instrument.Multiplier);
            }
        }

        /// <summary>
        /// Unrealized profit in base(calculated by fifo algorithm report and data in the snaphsot)
        /// </summary>
        public decimal UnrealizedProfitInBase
        {
            get
            {
                // Stays on the snapshot even when a live price is present, so ProfitInBase and
                // UnrealizedNetProfitInBase do not follow ticks.
                return this.positionSnapshot.FifoUnrealizedProfitInBase;
            }
        }

        public decimal UnrealizedProfitPercentage
        {
            get
            {
                // Returns 0 when any factor of the denominator is zero, so the division cannot
                // fail.
                if (this.positionSnapshot.FifoAveragePrice == 0 ||
                    this.positionSnapshot.OpenShares == 0 ||
                    this.position.Instrument.Multiplier == 0)
                    return 0;
                // Uses only snapshot figures. Example: profit 200, average price 50, 100 shares,
                // multiplier 1 gives 200 / 5000 = 0.04. Math.Abs keeps the denominator positive
                // for short positions, so the sign follows the profit.
                return (this.positionSnapshot.FifoUnrealizedProfit) / (Math.Abs(this.positionSnapshot.FifoAveragePrice * this.positionSnapshot.OpenShares * this.position.Instrument.Multiplier));
            }
        }

        /// <summary>
        /// Realized profit(FIFO)
        /// </summary>
        public decimal RealizedProfit
        {
            get
            {
                return this.positionSnapshot.FifoProfitOriginal;
            }
        }

        public decimal RealizedProfitInBase
        {
            get
            {
                return this.positionSnapshot.FifoProfitInBase;
            }
        }

        /// <summary>
        /// (FIFO)
        /// </summary>
        public decimal ProfitPercentage
        {
            get
            {
                // Returns 0 for a zero open amount to avoid dividing by zero.
                if (this.positionSnapshot.OpenAmountInBase == 0)
                    return 0;
                // Realized FIFO profit in base divided by the absolute open amount in base.
                // Example: 150 / 3000 = 0.05.
                return (this.positionSnapshot.FifoProfitInBase) / (Math.Abs(this.positionSnapshot.OpenAmountInBase));
            }
        }

        public decimal Profit
        {
            get
            {
                // Combines unrealized profit, which can be live, with realized profit from the
                // snapshot.
                return this.UnrealizedProfit + this.RealizedProfit;
            }
        }

        public decimal ProfitInBase
        {
            get
            {
                return this.UnrealizedProfitInBase + this.RealizedProfitInBase;
            }
        }

        public decimal NetProfit
        {
            get
            {
                // Equals the unrealized net figure. Realized profit is not included.
                return this.UnrealizedNetProfit;
            }
        }

        public decimal NetProfitInBase
        {
            get
            {
                return this.UnrealizedNetProfitInBase;
            }
        }

        public decimal UnrealizedNetProfit
        {
            get
            {
                // Each part is added as stored. Example: unrealized profit 500, commission -10 and
                // offset -5 give 485.
                return this.UnrealizedProfit + this.Commission + this.Offset;
            }
        }

        public decimal UnrealizedNetProfitInBase
        {
            get
            {
                return this.UnrealizedProfitInBase + this.CommissionInBase + this.OffsetInBase;
            }
        }

        /// <summary>
        /// Position related Ajustments
        /// </summary>
        public decimal Offset
        {
            get
            {
                return this.offset;
            }
            private set
            {
                this.offset = value;
            }
        }

        /// <summary>
        /// Position related Ajustments
        /// </summary>
        public decimal OffsetInBase
        {
            get
            {
                return this.offsetInBase;
            }
            private set
            {
                this.offsetInBase = value;
            }
        }

        /// <summary>
        /// Price of the last stop order.
        /// </summary>
        public decimal? Stop
        {
            get
            {
                // Filled by CalcStopTarget. It is refreshed only when the constructor or
                // OrdersChanged runs.
                return this.stop;
            }
            private set
            {
                this.stop = value;
            }
        }

        /// <summary>
        /// Price of the last limit order.
        /// </summary>
        public decimal? Target
        {
            get
            {
                return this.target;
            }
            private set
            {
                this.target = value;
            }
        }

        public DateTime? ExpirationDate
        {
            get
            {
                return this.position.Instrument.ExpirationDate;
            }
        }

        public OptionType OptionType
        {
            get
            {
                return this.position.Instrument.OptType;
            }
        }

        public InstrumentType Type
        {
            get
            {
                return this.position.Instrument.Type;
            }
        }

        /// <summary>
        /// Option Underlying Ticker
        /// </summary>
        public string UnderlyingSymbol
        {
            get
            {
                return this.position.Instrument.UnderlyingSymbol;
            }
        }

        public decimal Strike
        {
            get
            {
                return this.position.Instrument.Strike;
            }
        }

        public decimal? InitialRisk
        {
            get
            {
                var risk = this.position.InitialRisk;
                var quantityPercentage = this.quantityModifier.Percentage;
                // Scaled by the quantity modifier. Example: a risk of 200 at percentage 0.5 gives
                // 100. A null risk stays null.
                return risk != null ? risk * quantityPercentage : null;
            }
        }

        public decimal? InitialRiskPercent
        {
            get
            {
                // A ratio, so it is passed through without scaling.
                return this.position.InitialRiskPercent;
            }
        }

        /// <summary>
        /// Current Risk
        /// </summary>
        public decimal? CurrentRisk
        {
            get
            {
                return this.currentRisk;
            }
        }

        /// <summary>
        /// Current Risk in Percent
        /// </summary>
        public decimal? CurrentRiskPercent
        {
            get
            {
                return this.currentRiskPercent;
            }
        }

        public string AccountName
        {
            get
            {
                return this.account.Name;
            }
        }

        public long AccountID
        {
            get
            {
                return this.position.AccountID;
            }
        }

        public string Currency
        {
            get
            {
                return this.position.Instrument.ISOCurrencySymbol;
            }
        }

        public decimal OpenShares
        {
            get
            {
                // Example: 200 snapshot shares at percentage 0.25 give 50.
                return this.positionSnapshot.OpenShares * this.quantityModifier.Percentage;
            }
        }

        /// <summary>
        /// Not applicalble for Open Position
        /// </summary>
        public decimal? AverageClosePrice
        {
            get
            {
                return null;
            }
        }

        public bool IsOpen
        {
            get
            {
                // A view of this type always stands for an open position.
                return true;
            }
        }

        public bool IsSpecialPosition
        {
            get
            {
                // Reports the entity's split-position flag.
                return this.position.IsSplitPosition;
            }
        }

        public decimal Shares
        {
            get
            {
                return this.OpenShares;
            }
        }

        public decimal? NetPLToEquity
        {
            get
            {
                var netpl = this.position.NetPLToEquity;
                var quantityPercentage = this.quantityModifier.Percentage;
                // Scaled the same way as InitialRisk.
                return netpl != null ? netpl * quantityPercentage : null;
            }
        }

        public string TagsAsString
        {
            get
            {
                var list = new List<string>();

                // Builds trade views for all of the entity's trades and keeps those dated on or
                // before the snapshot date. Their tags are merged without duplicates. Example:
                // trades tagged {a, b} and {b, c} give "a, b, c".
                foreach (var trade in viewFactory.CreatePTradeView(position.Trades, this.quantityModifier).Where(e => e.Date <= this.positionSnapshot.Date).ToArray())
                {
                    list.AddRange(trade.TagsAsArray);
                }

                return string.Join(", ", list.Distinct().ToArray());
            }
            // Assignments are ignored, because the text is derived from the trades.
            set
            { }
        }

        public string[] TagsAsArray
        {
            get
            {
                // Read from the entity, not from the merged trade tags used by TagsAsString.
                return this.position.TagsAsArray;
            }
            set
            {
                // Tags in the new value that are missing from the entity. Example: entity {a, b}
                // and value {b, c} give {c} to add and {a} to remove. The Trades list must hold at
                // least one trade, since First() throws on an empty sequence.
                var tagsToIntroduce = value.Except(this.position.TagsAsArray).ToArray();

                // Make sure all new Tags are present in the PTrades (we add them to the first PTrade in the list)
                var trade = this.Trades.First();
                // Union keeps the first trade's existing tags and adds no duplicates. Every read
                // of Trades builds a new list, so this trade and the loop below work on separately
                // built views.
                trade.TagsAsArray = trade.TagsAsArray.Union(tagsToIntroduce).ToArray();

                // Tags on the entity that the new value leaves out. They are removed from every
                // trade.
                var tagsToRemove = this.position.TagsAsArray.Except(value).ToArray();

                // Make sure all old Tags are removed from all PTrades
                foreach (var pTrade in this.Trades)
                {
                    // Collects only the tags this trade carries, so a trade without any of them is
                    // not reassigned.
                    var toRemove = new List<string>();

                    foreach (var element in tagsToRemove)
                        if (pTrade.TagsAsArray.Contains(element))
                            toRemove.Add(element);

                    if (toRemove.Any())
                        pTrade.TagsAsArray = pTrade.TagsAsArray.Except(toRemove).ToArray();
                }
            }
        }

        /// <summary>
        /// Ticks
        /// </summary>
        public decimal? Points
        {
            get
            {
                return this.position.Points;
            }
        }

        public decimal? RMultiple
        {
            get
            {
                return this.position.RMultiple;
            }
        }

        public decimal? RiskReward
        {
            get
            {
                return this.position.RiskReward;
            }
        }

        #region mapped to position

        public DateTime StartDate
        {
            get
            {
                // Not nullable, unlike EntryDate, but converted the same way.
                var date = this.position.StartDate;
                return DateUtil.OffsetDateTime(date, settingsService.GeneralSettings);
            }
        }

        public bool IsClosed
        {
            get
            {
                return this.position.IsClosed;
            }
        }

        #endregion mapped to position

        public decimal? MAE
        {
            get
            {
                return position.MAE;
            }
            // Assignments are ignored. MAE comes only from the entity.
            set
            {
            }
        }

        public decimal? MFE
        {
            get
            {
                return position.MFE;
            }
            set
            {
            }
        }

        public int Positions
        {
            get
            {
                // an open position view is always one position without anything else
                return 1;
            }
        }

        public decimal WinRate
        {
            get
            {
                //  if we have a profit then the open position counts as a win
                if (this.NetProfitInBase > 0)
                {
                    // Counts as a win only when NetProfitInBase, the unrealized net figure in
                    // base, is above zero. Zero counts as 0.
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// EMode.All shows OpenPositions so we need to return EndDate here
        /// as in case of an OpenPosition it should simply be null.
        /// </summary>
        public DateTime? EndDate
        {
            get
            {
                // A null end date is returned as is, without the offset conversion.
                DateTime? endDate = position.EndDate;
                if (endDate == null)
                    return null;

                return DateUtil.OffsetDateTime(endDate.Value, settingsService.GeneralSettings);
            }
        }

        /// <summary>
        /// Always 0 for this view.
        /// </summary>
        public decimal CommissionPerProfit { get { return 0; } }

        /// <summary>
        /// Trades
        /// </summary>
        public BindingList<PTradeView> Trades
        {
            get
            {
                // Builds a new binding list on every read. The factory receives the snapshot date
                // and the quantity modifier.
                return this.viewFactory.CreatePTradeViewBindingList(this.position.Trades, this.positionSnapshot.Date, this.quantityModifier);
            }
        }

        /// <summary>
        /// Transactions
        /// </summary>
        public BindingList<CashTransactionsView> CashTransactions
        {
            get
            {
                // Uses the same date filter as CalculateOffsets, so the listed rows add up to
                // Offset and OffsetInBase.
                return this.viewFactory.CreateCashTransactionsViewBindingList(this.position.CashTransactions.Where(e => e.Date <= this.positionSnapshot.Date));
            }
        }

        /// <summary>
        /// Orders
        /// </summary>
        public BindingList<OrderView> Orders
        {
            get
            {
                // Uses the same date filter as CalcStopTarget, so Stop and Target match the latest
                // listed orders.
                return this.viewFactory.CreateOrderViewBindingList(this.position.Orders.Where(e => e.Date <= this.positionSnapshot.Date), this.position.Instrument);
            }
        }

        /// <summary>
        /// CalculatedPortfolios
        /// </summary>
        public BindingList<PortfolioView> Portfolios
        {
            get
            {
                // Loaded from the account database by OpenTradeID on every read, with no
                // snapshot-date filter.
                return this.viewFactory.CreatePortfolioViewBindingList(this.accountDatabaseService.LoadVirtualPositionByOpenTradeID(this.position.OpenTradeID));
            }
        }

        /// <summary>
        /// Legs
        /// </summary>
        public BindingList<LegsView> Legs
        {
            get
            {
                // Passes this view itself and the quantity modifier to leg generation.
                return this.viewFactory.GenerateLegs(this.account, this, this.quantityModifier, true);
            }
        }

        public BindingList<PositionChartBadge> PnLChart
        {
            get
            {
                // Recalculated on every read and returned as a list with a single element.
                RunningPnL runningPnl = new RunningPnL(this.phwc, this.positionSnapshotService, this.tradeDatabaseService, this.settingsService);
                PositionChartBadge dataSource = new PositionChartBadge();
                // calculate the P/L, use the real quantity in unit and give the rest as parameters
                dataSource.Data = runningPnl.Calculate(this.position, this.account, this.quantityModifier);
                dataSource.Currency = this.position.Instrument.ISOCurrencySymbol;
                return new BindingList<PositionChartBadge>() { dataSource };
            }
        }

        public BindingList<PayoffDiagramBadge> PayoffDiagram
        {
            get
            {
                var dataSource = new PayoffDiagramBadge();
                // Computed from the entity through the options risk calculator service.
                dataSource.Data = this.optionsRiskCalculatorService.GetPnLCurve(this.Position).ToArray();
                return new BindingList<PayoffDiagramBadge>() { dataSource };
            }
        }

        public InstrumentExt GetInstrument()
        {
            return this.position.Instrument;
        }

        /// <summary>
        /// given from ModelExtension/PositionExt
        /// </summary>
        /// 
        public long OpenTradeID
        {
            get
            {
                return this.position.OpenTradeID;
            }
        }

        /// <summary>
        /// Gets last price object
        /// </summary>
        public decimal? LastPrice
        {
            get
            {
                // With no tick received yet, the last stored price is loaded and cached in
                // currentPrice. As a side effect, UnrealizedProfit then uses this price instead of
                // the snapshot figure.
                if (currentPrice == null)
                {
                    this.currentPrice = priceHistoryDatabaseService.GetLastPrice(position.Instrument.ID);
                }

                // Still null when no price is stored for the instrument.
                if (currentPrice == null)
                    return null;
                return currentPrice.Close;
            }
        }

        public string TradingPlan
        {
            get
            {
                var legacyTradingPlan = this.tradingPlanDatabaseService.GeTradingPlanByOpenTradeId(OpenTradeID);
                // An empty string when no plan is found. The setter ignores assignments.
                return legacyTradingPlan == null ? "" : legacyTradingPlan.Name;
            }
            set { }//no public setter
        }

        public string SpreadType
        {
            get
            {
                // Delegates to the static helper on PositionView, together with the strategy
                // assigner.
                return PositionView.GetSpreadType(this.position, this.strategyAssigner);
            }
            set
            {
                // for single assets the spread type is taken over as it is
                if (this.position.Instrument.SpreadType_ == PriraTor.Common.SpreadType.SingleAsset)
                {
                    // Written only to the entity. Nothing is saved or notified here;
                    // UpdateSpreadType raises the change.
                    this.position.SpreadField = value;
                    return;
                }

                // we only set it when it differs from the name the strategy assigner calculates anyway,
                // and clear it when that name is chosen again
                if (this.strategyAssigner.GetStrategyName(this.position.Instrument.SpreadType_) != value)
                    this.position.SpreadField = value;
                else
                    this.position.SpreadField = string.Empty;
            }
        }

        #region PositionInterface as we had before with PositionView

        /// <summary>
        /// only exists for compatibility
        /// </summary>
        public InstrumentExt Instrument
        {
            get
            {
                return this.position.Instrument;
            }
        }

        /// <summary>
        /// only exists for compatibility
        /// </summary>
        public PositionExt Position
        {
            get
            {
                return this.position;
            }
        }

        /// <summary>
        /// only exists for compatibility
        /// </summary>
        public PositionExt GetPosition()
        {
            return this.position;
        }

        #endregion


        /// <summary>
        /// Calculates Position Ajustments
        /// </summary>
        public void CalculateOffsets()
        {
            // Adds onto the current totals without resetting them; the constructor calls it once
            // while both fields start at zero. Example: transactions of -5 and -3 give Offset -8.
            foreach (var cTran in this.position.CashTransactions.Where(e => e.Date <= this.positionSnapshot.Date))
            {
                this.Offset += cTran.Value;
                this.OffsetInBase += cTran.ValueInBase;
            }
        }

        /// <summary>
        /// Calculate Last.Stop and Last.Target in matching OrderTypes
        /// </summary>
        private void CalcStopTarget()
        {
            // Only orders dated on or before the snapshot date count. ToArray ensures the overload
            // receives a non-null array.
            this.CalcStopTarget(this.position.Orders.Where(e => e.Date <= this.positionSnapshot.Date).ToArray());
        }

        /// <summary>
        /// Recalculates stop, target and risk from the entity's orders first. The position
        /// calculation service then processes the position, and the position is saved.
        /// </summary>
        public void OrdersChanged()
        {
            CalcStopTarget();
            this.posCalcService.OrdersChanged(this.position);
            this.positionDatabaseService.Update(this.position);

            // CalcStopTarget has already raised these notifications, so they are raised a second
            // time here.
            OnPropertyChanged("Stop");
            OnPropertyChanged("Target");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes all ressources we used
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated calls do nothing.
            if (disposed) return;

            if (disposing)
            {
                // The quote subscription is the only resource this class releases.
                if (priceDataProviderSubscription != null)
                    priceDataProviderSubscription.Dispose();
            }

            // Note disposing has been done.
            disposed = true;
        }

        private void CalcStopTarget(IOrder[] allOrders)
        {
            // With a null array, the current risk, stop and target values are left as they were
            // and no notification is raised.
            if (allOrders == null)
                return;

            ILastPrice realTimePrice;


            // The account ID keys the account, currency-rate and equity lookups below.
            var clientId = position.AccountID;
            // Reset first, so both stay null when there is no stop order or no usable price.
            this.currentRisk = null;
            this.currentRiskPercent = null;

            // This takes the latest stop order by Date, matching Stop and Target further down.
            var lastSL = allOrders.OrderBy(ee => ee.Date).LastOrDefault(e => e.OrderType == OrdrType.Stop);
            // we currently have a stop loss
            if (lastSL != null)
            {
                // Prefers the live quote; otherwise takes the price-history context's last price
                // at the snapshot date.
                if (this.currentPrice != null)
                    realTimePrice = this.currentPrice;
                else
                    realTimePrice = phwc.LastPrice(position.Instrument.ID, positionSnapshot.Date);

                if (realTimePrice != null)
                {
                    // Stays 1 when the account's base currency matches the instrument's currency
                    // or no rate is found.
                    var FXrate = decimal.One;
                    // The account is loaded on each call to compare its base currency.
                    if (accountDatabaseService.Load(clientId).BaseCurrency != position.Instrument.ISOCurrencySymbol)
                    {
                        var CurrencyRate = currencyRateDatabaseService.GetLastRate(position.Instrument.ISOCurrencySymbol, clientId);
                        if (CurrencyRate != null)
                        {
                            FXrate = CurrencyRate.Value;
                        }
                    }

                    // Risk is only recomputed for a nonzero price dated on or after the position
                    // start. Otherwise CurrentRisk and CurrentRiskPercent stay null.
                    if (realTimePrice.Close != 0 && realTimePrice.Date >= position.StartDate)
                    {
                        // Uses unscaled snapshot shares, unlike the OpenShares property. Example:
                        // close 52, stop 50, 100 shares, multiplier 1 and rate 1 give 200. A short
                        // with close 48, stop 50 and -100 shares also gives 200.
                        this.currentRisk = (realTimePrice.Close - lastSL.Price) * this.positionSnapshot.OpenShares * this.position.Instrument.Multiplier * FXrate;

                        // Equity is taken on the snapshot date, not on the price date.
                        var equityday = this.equityDatabaseService.GetByDate(this.positionSnapshot.Date, clientId);

                        if (equityday != null && equityday.Value != 0)
                        {
                            // Example: a risk of 50 against equity of 10000 on the snapshot date
                            // gives 0.005. With no equity record, or zero equity, the percentage
                            // stays null.
                            this.currentRiskPercent = this.currentRisk.Value / equityday.Value;
                        }
                    }
                }
            }
            // Raised whether or not the values changed, so bound views always read them again.
            OnPropertyChanged("CurrentRisk");
            OnPropertyChanged("CurrentRiskPercent");
            OnPropertyChanged("LastPrice");

            // The orders are sorted by date and grouped by type, and the latest order of each type
            // is kept. Stop takes the latest stop price and Target the latest limit price. A type
            // with no order leaves its property null.
            this.Stop = null;
            this.Target = null;
            OnPropertyChanged("Stop");
            OnPropertyChanged("Target");
            // GroupBy keeps the sorted order inside each group, so Last() is the latest order by
            // date. Among equal dates, the one later in the input wins because OrderBy keeps input
            // order for ties. Order types other than Stop and Limit are ignored.
            foreach (var order in allOrders.OrderBy(ee => ee.Date).GroupBy(e => e.OrderType).Select(eee => eee.Last()))
            {
                if (order.OrderType == OrdrType.Stop)
                {
                    this.Stop = order.Price;
                    OnPropertyChanged("Stop");
                }
                if (order.OrderType == OrdrType.Limit)
                {
                    this.Target = order.Price;
                    OnPropertyChanged("Target");
                }
            }
        }

        private void HandleTickAsync(IQuoteUpdateElement e)
        {
            // Only the quote is stored. currentRisk and currentRiskPercent are not recalculated
            // here, so readers get the values from the last CalcStopTarget run, while
            // UnrealizedProfit is worked out from the new price when it is read.
            currentPrice = e;

            OnPropertyChanged(nameof(LastPrice));
            #region live changing risk parameters
            OnPropertyChanged(nameof(OpenAmount));
            OnPropertyChanged(nameof(OpenAmountInBase));
            OnPropertyChanged(nameof(UnrealizedNetProfit));
            OnPropertyChanged(nameof(UnrealizedNetProfitInBase));
            OnPropertyChanged(nameof(UnrealizedProfit));
            OnPropertyChanged(nameof(UnrealizedProfitInBase));
            OnPropertyChanged(nameof(UnrealizedProfitPercentage));
            OnPropertyChanged(nameof(CurrentRisk));
            OnPropertyChanged(nameof(CurrentRiskPercent));
            #endregion
        }

        /// <summary>
        /// IPositionView
        /// </summary>
        public void UpdateMaeMfe()
        {
            // nothing to do
        }

        /// <summary>
        /// IPositionView
        /// </summary>
        public void UpdateRiskNumbers()
        {
            // nothing to do
        }

        /// <summary>
        /// IPositionView
        /// </summary>
        public void UpdateSpreadType()
        {
            // The handler is copied to a local first, so a removal on another thread between the
            // null check and the call cannot leave a null delegate.
            var handler = propertyChanged;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs("SpreadType"));
        }

        /// <summary>
        /// IPositionView
        /// </summary>
        public void UpdateTradingPlan()
        {
            // Lets callers announce that the trading plan changed; the getter loads the plan again
            // on the next read.
            var handler = propertyChanged;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs("TradingPlan"));
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="name">The name of the changed property.</param>
        private void OnPropertyChanged(string name)
        {
            // The same local copy as in UpdateSpreadType guards against a concurrent removal.
            var handler = propertyChanged;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs(name));
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler originalHandler;
                PropertyChangedEventHandler exchangedHandler;

                // Delegates cannot be changed in place, so each attempt builds a new combined
                // delegate. The loop ends only when propertyChanged still held the value this
                // attempt started from, so no subscriber added at the same time is lost.
                do
                {
                    originalHandler = propertyChanged;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(originalHandler, value);
                    // the first argument is the one that gets replaced if it is the same like the original
                    // if the original has differend handler with differend (thread)context the exchange will not happen and the loop repeats
                    exchangedHandler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, originalHandler);
                } while (exchangedHandler != originalHandler);
            }
            remove
            {
                PropertyChangedEventHandler originalHandler;
                PropertyChangedEventHandler exchangedHandler;

                // The same retry loop as in add. Delegate.Remove returns the original delegate
                // when the handler is not subscribed, so that case ends after one pass.
                do
                {
                    originalHandler = propertyChanged;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(originalHandler, value);
                    // the first argument is the one that gets replaced if it is the same like the original
                    // if the original has differend handler with differend (thread)context the exchange will not happen and the loop repeats
                    exchangedHandler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, originalHandler);
                } while (exchangedHandler != originalHandler);
            }
        }
        #endregion

        /// <summary>
        /// A binding list of open position views.
        /// </summary>
        public class OpenPositionBindingList : BindingList<OpenPositionView>
        {
            public OpenPositionBindingList(IList<OpenPositionView> t)
                : base(t)
            {
                // Turns off AllowNew, so the list does not offer adding new items through binding.
                this.AllowNew = false;
            }
        }
    }
}
