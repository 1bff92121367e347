/*
 * Turns journal model objects into view objects for the screens, singly, as sequences or as
 * binding lists for grids. The constructor takes the whole set of services once, and each view
 * gets only the services it needs; many views also get the factory itself so they can build nested
 * views. Most list methods run the plain sequence method, make it a list and wrap it in a
 * view-specific binding list that also gets services. Two paths do real work: equity history is
 * paired per account with the previous entry and that day's net cash movement, and position lists
 * choose open or closed views from snapshots and equity lookups.
 */
namespace PriraTor.View
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using PriraTor.Common;
    using PriraTor.Common.Interfaces;
    using PriraTor.Database.Extensibility.Extensions;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Framework;
    using PriraTor.Framework.Calculation;
    using PriraTor.Framework.DbServices;
    using PriraTor.Framework.ModelExtension;
    using PriraTor.Framework.PositionAssignment;
    using PriraTor.Framework.ServiceModel;
    using PriraTor.Framework.StrategyRecognition;
    using PriraTor.ObjectModel;
    using PriraTor.ServiceModel;
    using PriraTor.StrategyRecognition;

    /// <summary>
    /// View factory implementation.
    /// </summary>
    public class ViewFactory : IViewFactory  
    {
        /// <summary>
        /// Services shared by every view this factory builds. Most are only passed on to view
        /// constructors; the account, equity and snapshot services are also called directly when
        /// position and leg views are built.
        /// </summary>
        private readonly IAccountDatabaseService accountDatabaseService;
        private readonly ICashTransactionDatabaseService cashTransactionDatabaseService;
        private readonly IPositionAssignmentService positionAssignmentService;
        private readonly IPositionCalculationService positionCalculationService;
        private readonly IPositionDatabaseService positionDatabaseService;
        private readonly ITradeDatabaseService tradeDatabaseService;
        private readonly IInstrumentDatabaseService instrumentDatabaseService;
        private readonly IEquityDatabaseService equityDatabaseService;
        private readonly IOrderDatabaseService orderDatabaseService;
        private readonly ITagDatabaseService tagDatabaseService;
        private readonly ITradingPlanDatabaseService tradingPlanDatabaseService;
        private readonly IOptionsRiskCalculatorService optionsRiskCalculatorService;
        private readonly IPriceHistoryWorkingContext priceHistoryWorkingContext;
        private readonly IPositionSnapshotService positionSnapshotService;
        private readonly ICurrencyRateDatabaseService currencyRateDatabaseService;
        private readonly IStrategyAssigner strategyAssigner;
        private readonly ISettingsService settingsService;
        private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PriraTor.View.ViewFactory" /> class.
        /// </summary>
        /// <param name="accountDatabaseService"></param>
        /// <param name="cashTransactionDatabaseService"></param>
        /// <param name="positionAssignmentService"></param>
        /// <param name="positionCalculationService"></param>
        /// <param name="positionDatabaseService"></param>
        /// <param name="instrumentDatabaseService"></param>
        /// <param name="equityDatabaseService"></param>
        /// <param name="orderDatabaseService"></param>
        /// <param name="tagDatabaseService"></param>
        /// <param name="tradingPlanDatabaseService"></param>
        /// <param name="optionsRiskCalculatorService"></param>
        /// <param name="priceHistoryWorkingContext"></param>
        /// <param name="positionSnapshotService"></param>
        /// <param name="currencyRateDatabaseService"></param>
        /// <param name="strategyAssigner"></param>
        /// <param name="settingsService"></param>
        /// <param name="tradeDatabaseService"></param>
        /// <param name="priceHistoryDatabaseService"></param>
        public ViewFactory(
            IAccountDatabaseService accountDatabaseService, 
            ICashTransactionDatabaseService cashTransactionDatabaseService, 
            IPositionAssignmentService positionAssignmentService, 
            IPositionCalculationService positionCalculationService, 
            IPositionDatabaseService positionDatabaseService, 
            IInstrumentDatabaseService instrumentDatabaseService, 
            IEquityDatabaseService equityDatabaseService, 
            IOrderDatabaseService orderDatabaseService, 
            ITagDatabaseService tagDatabaseService, 
            ITradingPlanDatabaseService tradingPlanDatabaseService, 
            IOptionsRiskCalculatorService optionsRiskCalculatorService, 
            IPriceHistoryWorkingContext priceHistoryWorkingContext, 
            IPositionSnapshotService positionSnapshotService, 
            ICurrencyRateDatabaseService currencyRateDatabaseService, 
            IStrategyAssigner strategyAssigner, 
            ISettingsService settingsService,
            ITradeDatabaseService tradeDatabaseService, 
            IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            // Only stores references, with no null checks, so a missing service shows up only when
            // a view or method that uses it runs.
            this.accountDatabaseService = accountDatabaseService;
            this.cashTransactionDatabaseService = cashTransactionDatabaseService;
            this.positionAssignmentService = positionAssignmentService;
            this.positionCalculationService = positionCalculationService;
            this.positionDatabaseService = positionDatabaseService;
            this.tradeDatabaseService = tradeDatabaseService;
            this.instrumentDatabaseService = instrumentDatabaseService;
            this.equityDatabaseService = equityDatabaseService;
            this.orderDatabaseService = orderDatabaseService;
            this.tagDatabaseService = tagDatabaseService;
            this.tradingPlanDatabaseService = tradingPlanDatabaseService;
            this.optionsRiskCalculatorService = optionsRiskCalculatorService;
            this.priceHistoryWorkingContext = priceHistoryWorkingContext;
            this.positionSnapshotService = positionSnapshotService;
            this.currencyRateDatabaseService = currencyRateDatabaseService;
            this.strategyAssigner = strategyAssigner;
            this.settingsService = settingsService;
            this.priceHistoryDatabaseService = priceHistoryDatabaseService;
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.AccountView" />.
        /// </summary>
        /// <param name="accounts"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.AccountView" />.
        /// </returns>
        public IEnumerable<AccountView> CreateAccountView(IEnumerable<AccountExt> accounts)
        {
            // Lazy iterator: no view exists until the caller enumerates, and each new enumeration
            // builds new AccountView objects rather than reusing earlier ones.
            foreach (AccountExt account in accounts)
            {
                yield return AccountView.Create(account);
            }
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.AccountView" />.
        /// </summary>
        /// <param name="accounts"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.AccountView" />.
        /// </returns>
        public BindingList<AccountView> CreateAccountViewBindingList(IEnumerable<AccountExt> accounts)
        {
            // ToList runs the iterator exactly once, so the binding list holds a fixed set of
            // views; the account database service is handed to the list along with them.
            return new AccountView.AccountBindingList(this.CreateAccountView(accounts).ToList(), this.accountDatabaseService);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.CashTransactionsView" />.
        /// </summary>
        /// <param name="cashTransactions"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.CashTransactionsView" />.
        /// </returns>
        public IEnumerable<CashTransactionsView> CreateCashTransactionsView(IEnumerable<CashTransactionExt> cashTransactions)
        {
            // Lazy like the account version: one view per transaction, each built with the
            // settings service, created only as the sequence is enumerated.
            foreach (CashTransactionExt cashTransaction in cashTransactions)
            {
                yield return CashTransactionsView.Create(cashTransaction, settingsService);
            }
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.CashTransactionsView" />.
        /// </summary>
        /// <param name="cashTransactions"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.CashTransactionsView" />.
        /// </returns>
        public BindingList<CashTransactionsView> CreateCashTransactionsViewBindingList(IEnumerable<CashTransactionExt> cashTransactions)
        {
            // The list gets the cash transaction, account and settings services besides the
            // materialized views.
            return new CashTransactionsView.CashTransactionsBindingList(this.CreateCashTransactionsView(cashTransactions).ToList(), this.cashTransactionDatabaseService, accountDatabaseService, settingsService);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.InstrumentView" />.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.InstrumentView" />.
        /// </returns>
        public InstrumentView CreateInstrumentView(InstrumentExt instrument)
        {
            // The factory passes itself as the last argument so the instrument view can ask it for
            // nested views. The initializer runs after the constructor, so Updated always starts
            // out false whatever the constructor set.
            return new InstrumentView(instrument, this.positionCalculationService, this.positionAssignmentService, this.tradeDatabaseService, this.cashTransactionDatabaseService, instrumentDatabaseService, this.positionDatabaseService, settingsService, priceHistoryDatabaseService, this)
            {
                Updated = false
            };
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.InstrumentView" />.
        /// </summary>
        /// <param name="instruments"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.InstrumentView" />.
        /// </returns>
        public IEnumerable<InstrumentView> CreateInstrumentView(IEnumerable<InstrumentExt> instruments)
        {
            // Skips instruments whose ticker contains the dummy ticker anywhere, a substring test
            // rather than equality. The result is lazy, so every enumeration filters again and
            // builds new views; a null Ticker would throw when its element is reached.
            return instruments.Where(e => !e.Ticker.Contains(InstrumentExt.DummyTicker)).Select(e => this.CreateInstrumentView(e));
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.InstrumentView" />.
        /// </summary>
        /// <param name="instruments"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.InstrumentView" />.
        /// </returns>
        public BindingList<InstrumentView> CreateInstrumentViewBindingList(IEnumerable<InstrumentExt> instruments)
        {
            // ToList fixes the filtered views before the binding list receives them with the
            // services it is given.
            return new InstrumentView.InstrumentViewBindingList(this.CreateInstrumentView(instruments).ToList(), this.positionCalculationService, this.positionAssignmentService, this.tradeDatabaseService, this.instrumentDatabaseService, this.cashTransactionDatabaseService, this.positionDatabaseService, settingsService, priceHistoryDatabaseService, this);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.ComplexPositionHelperView" />.
        /// </summary>
        /// <param name="position"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.ComplexPositionHelperView" />.
        /// </returns>
        public ComplexPositionHelperView CreateComplexPositionHelperView(ComplexPositionHelper position)
        {
            // Only the helper and the factory are passed, so any further data the view needs comes
            // through the factory.
            return new ComplexPositionHelperView(position, this);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.ComplexPositionHelperView" />.
        /// </summary>
        /// <param name="positions"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.ComplexPositionHelperView" />.
        /// </returns>
        public IEnumerable<ComplexPositionHelperView> CreateComplexPositionHelperView(IEnumerable<ComplexPositionHelper> positions)
        {
            // ToArray builds every view at once, unlike the yield-based account and portfolio
            // methods, so repeated enumeration returns the same objects.
            return positions.Select(e => this.CreateComplexPositionHelperView(e)).ToArray();
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.ComplexPositionHelperView" />.
        /// </summary>
        /// <param name="positions"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.ComplexPositionHelperView" />.
        /// </returns>
        public BindingList<ComplexPositionHelperView> CreateComplexPositionHelperViewBindingList(IEnumerable<ComplexPositionHelper> positions)
        {
            // A plain BindingList with default editing rules and no services attached.
            return new BindingList<ComplexPositionHelperView>(this.CreateComplexPositionHelperView(positions).ToList());
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.EquityView" />.
        /// </summary>
        /// <param name="equity">The equity.</param>
        /// <param name="previousElement">The previous element.</param>
        /// <param name="ctOffset"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.EquityView" />.
        /// </returns>
        public EquityView CreateEquityView(IEquity equity, IEquity previousElement = null, decimal ctOffset = 0)
        {
            // Defaults give no predecessor and no cash offset, as for the first equity entry of an
            // account on a day without deposits or withdrawals.
            return new EquityView(equity, previousElement, settingsService, ctOffset);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.EquityView" />.
        /// </summary>
        /// <param name="equityList"></param>
        /// <param name="cashTransactions"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.EquityView" />.
        /// </returns>
        public IEnumerable<EquityView> CreateEquityView(IEnumerable<IEquity> equityList, IEnumerable<CashTransactionExt> cashTransactions)
        {
            // Equity entries grouped per account; like the rest of this iterator, it runs on the
            // first MoveNext, not when the method is called.
            var equityGroups = equityList.GroupBy(e => e.AccountID).ToDictionary(e => e.Key, e => e.ToList());
            // Builds account ID, then calendar day (time part dropped by Date.Date), to one net
            // cash figure, so several transactions on one day merge into a single offset.
            var cashTransactionGroups = cashTransactions.GroupBy(e => e.AccountID).ToDictionary(e => e.Key, e => e.GroupBy(x => x.Date.Date).ToDictionary(n => n.Key, n =>
            {
                // Deposits subtract and withdrawals add, whatever sign ValueInBase has; other
                // transaction types add nothing. Example: a deposit of 1000 and a withdrawal of
                // 300 on one day give -1000 + 300 = -700.
                decimal result = 0;

                foreach (var cashTransaction in n.ToArray())
                {
                    if (cashTransaction.Type == CashTransactionType.Deposit)
                    {
                        result += -1 * Math.Abs(cashTransaction.ValueInBase);
                    }
                    else if (cashTransaction.Type == CashTransactionType.Withdrawal)
                    {
                        result += Math.Abs(cashTransaction.ValueInBase);
                    }
                }

                return result;
            }));

            // Each account is processed on its own; entries of one account never serve as the
            // previous element for another.
            foreach (var equitiesForAccount in equityGroups)
            {
                // Reset for each account, so the first, earliest entry of every account gets a
                // null predecessor.
                IEquity previousElement = null;

                // Date order matters, since each view is paired with the entry just before it.
                foreach (var element in equitiesForAccount.Value.OrderBy(e => e.Date))
                {
                    // Stays 0 when the account has no cash transactions or none on this entry's
                    // calendar day; several entries on the same day all get that day's full
                    // offset.
                    decimal cashInflow = 0;
                    if (cashTransactionGroups.ContainsKey(equitiesForAccount.Key))
                    {
                        if (cashTransactionGroups[equitiesForAccount.Key].ContainsKey(element.Date.Date))
                        {
                            cashInflow = cashTransactionGroups[equitiesForAccount.Key][element.Date.Date];
                        }
                    }

                    // Yields before moving the predecessor forward, so each view sees the previous
                    // entry, not itself.
                    yield return this.CreateEquityView(element, previousElement, cashInflow);

                    previousElement = element;
                }
            }
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.EquityView" />.
        /// </summary>
        /// <param name="equityList"></param>
        /// <param name="cashTransactions"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.EquityView" />.
        /// </returns>
        public BindingList<EquityView> CreateEquityViewBindingList(IEnumerable<IEquity> equityList, IEnumerable<CashTransactionExt> cashTransactions)
        {
            // ToList forces the grouping and the building of all views before the list gets the
            // equity, account and settings services.
            return new EquityView.EquityBindingList(this.CreateEquityView(equityList, cashTransactions).ToList(), this.equityDatabaseService, this.accountDatabaseService, settingsService);
        }

        /// <summary>
        /// Генерация легов.
        /// </summary>
        /// <param name="account"></param>
        /// <param name="position"></param>
        /// <param name="qm"></param>
        /// <param name="openPosition"></param>
        /// <returns>
        /// Ноги позиций.
        /// </returns>
        public BindingList<LegsView> GenerateLegs(AccountExt account, IPositionView position, IQuantityModifier qm, bool openPosition)
        {
            // Builds one leg per distinct instrument among the position's trades. Each leg's
            // figures come from that instrument's position snapshots.
            var result = new BindingList<LegsView>();

            var trades = position.Trades;

            // One instrument object per instrument ID, taken from the first trade that refers to
            // it; grouping by ID keeps legs apart even when trades hold different instrument
            // instances.
            var instruments = trades.GroupBy(e => e.Instrument.ID).ToDictionary(e => e.Key, e => e.First().Instrument);
            // Each instrument's trades in date order, so the snapshot service receives them
            // chronologically.
            var legGroups = trades.GroupBy(e => e.Instrument.ID).ToDictionary(e => e.Key, e => e.OrderBy(n => n.Date).ToArray());

            foreach (var legGroup in legGroups)
            {
                var instrument = instruments[legGroup.Key];

                var leg = new LegsView();

                var originalTrades = legGroup.Value.Select(e => e.PTrade).ToArray();

                // Snapshots for this leg alone; Last and First below throw if the service returns
                // none, so there must be at least one.
                var snapshots = this.positionSnapshotService.GetSnapshots(account, instrument, originalTrades, qm, openPosition).ToArray();

                var lastSnapshot = snapshots.Last();

                var firstSnapshot = snapshots.First();

                bool localOpenPosition;
            
                // A leg whose final snapshot is flat counts as closed even when the caller asked
                // for an open position. Its figures then come from the first snapshot where open
                // shares reached zero. Example: open shares 100, 0, 50, 0 take their values from
                // the second snapshot.
                if (lastSnapshot.OpenShares == 0)
                {
                    localOpenPosition = false;
                    lastSnapshot = snapshots.First(e => e.OpenShares == 0);
                }
                else
                {
                    // Otherwise the caller's flag decides between unrealized (open) and realized
                    // (closed) figures.
                    localOpenPosition = openPosition;
                }

                leg.Instrument = instrument;
                leg.AccountID = account.ID;

                leg.Ticker = instrument.Ticker;
                leg.Currency = instrument.ISOCurrencySymbol;
                leg.Strike = instrument.Strike;
                leg.OptionType = instrument.OptType;
                leg.AssetCategory = instrument.Type;
                leg.ExpirationDate = instrument.ExpirationDate;
                leg.Multiplier = instrument.Multiplier;

                // Direction follows the sign of total shares; a total of exactly zero is reported
                // as Short.
                leg.PositionDirection = lastSnapshot.TotalShares > 0 ? PositionDirection.Long : PositionDirection.Short;

                // Open legs show the shares still held, closed legs the total shares of the chosen
                // snapshot.
                leg.Quantity = localOpenPosition ? lastSnapshot.OpenShares : lastSnapshot.TotalShares;

                // Net profit is the FIFO profit plus commission, unrealized for open legs and
                // realized for closed ones; the same pattern is repeated in base currency below.
                leg.NetProfit = localOpenPosition ? lastSnapshot.FifoUnrealizedProfit + lastSnapshot.CommissionOriginal : lastSnapshot.FifoProfitOriginal + lastSnapshot.CommissionOriginal;
                leg.Profit = localOpenPosition ? lastSnapshot.FifoUnrealizedProfit : lastSnapshot.FifoProfitOriginal;
                leg.Commission = lastSnapshot.CommissionOriginal;

                leg.NetProfitInBase = localOpenPosition ? lastSnapshot.FifoUnrealizedProfitInBase + lastSnapshot.CommissionInBase : lastSnapshot.FifoProfitInBase + lastSnapshot.CommissionInBase;
                leg.CommissionInBase = lastSnapshot.CommissionInBase;
                leg.ProfitInBase = localOpenPosition ? lastSnapshot.FifoUnrealizedProfitInBase : lastSnapshot.FifoProfitInBase;

                // For closed legs, adds OpenAmount over all snapshots, including any after the
                // chosen closing one, whose open shares have the same sign as the first
                // snapshot's. Flat snapshots have sign 0 and drop out. Example: amounts 500, 1000,
                // 0 with shares 10, 20, 0 give 1500.
                leg.Amount = localOpenPosition ? lastSnapshot.OpenAmount : snapshots.Sum(e => Math.Sign(firstSnapshot.OpenShares) == Math.Sign(e.OpenShares) ? e.OpenAmount : 0);

                leg.AverageOpenPrice = lastSnapshot.FifoAveragePrice;
                leg.AverageClosePrice = lastSnapshot.FifoAverageClosePrice;
                
                leg.AmountInBase = localOpenPosition ? lastSnapshot.OpenAmountInBase : snapshots.Sum(e => Math.Sign(firstSnapshot.OpenShares) == Math.Sign(e.OpenShares) ? e.OpenAmountInBase : 0);

                // The entry date always comes from the earliest snapshot.
                leg.EntryDate = firstSnapshot.Date;

                // The exit date is set only for flat legs and comes from the chosen closing
                // snapshot; open legs keep the default.
                if (lastSnapshot.OpenShares == 0)
                {
                    leg.ExitDate = lastSnapshot.Date;
                }

                // Legs are added in the order the dictionary enumerates instrument groups.
                result.Add(leg);
            }

            return result;
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.OpenPositionView" />.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="snapshot"></param>
        /// <param name="quantityModifier"></param>
        /// <param name="account"></param>
        /// <param name="priceDataProvider"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.OpenPositionView" />.
        /// </returns>
        public OpenPositionView CreateOpenPositionView(PositionExt position, PositionSnapshot snapshot, IQuantityModifier quantityModifier, AccountExt account, IStockChartDataProvider priceDataProvider = null)
        {
            // The price data provider is optional and defaults to null; the factory passes itself
            // so the view can build child views such as legs.
            return new OpenPositionView(
                position, 
                snapshot, 
                quantityModifier, 
                account, 
                priceHistoryWorkingContext, 
                priceDataProvider,
                this.positionCalculationService, 
                this.positionDatabaseService, 
                equityDatabaseService, 
                accountDatabaseService, 
                this.optionsRiskCalculatorService, 
                this.tradingPlanDatabaseService, 
                this.positionSnapshotService, 
                this.tradeDatabaseService, 
                this.currencyRateDatabaseService, 
                instrumentDatabaseService, 
                strategyAssigner, 
                settingsService,
                priceHistoryDatabaseService,
                this);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.OpenPositionView" />.
        /// </summary>
        /// <param name="positions"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.OpenPositionView" />.
        /// </returns>
        public BindingList<OpenPositionView> CreateOpenPositionViewBindingList(IEnumerable<OpenPositionView> positions)
        {
            // Wraps views already built by the caller, and passes no services to the list.
            return new OpenPositionView.OpenPositionBindingList(positions.ToList());
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.OrderView" />.
        /// </summary>
        /// <param name="orders"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.OrderView" />.
        /// </returns>
        public IEnumerable<OrderView> CreateOrderView(IEnumerable<IOrder> orders)
        {
            // Built at once with the settings service, so every enumeration returns the same
            // views.
            return orders.Select(e => new OrderView(e, settingsService)).ToArray();
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.OrderView" />.
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="instrument"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.OrderView" />.
        /// </returns>
        public BindingList<OrderView> CreateOrderViewBindingList(IEnumerable<IOrder> orders, InstrumentExt instrument)
        {
            // The instrument is passed to the list as well as the order, account and settings
            // services.
            return new OrderView.OrderBindingList(this.CreateOrderView(orders).ToList(), instrument, this.orderDatabaseService, accountDatabaseService, settingsService);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.PortfolioView" />.
        /// </summary>
        /// <param name="virtualPos"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.PortfolioView" />.
        /// </returns>
        public PortfolioView CreatePortfolioView(IVirtualAccount_X_Positions virtualPos)
        {
            // Portfolio views need only the account database service.
            return new PortfolioView(virtualPos, this.accountDatabaseService);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.PortfolioView" />.
        /// </summary>
        /// <param name="virtualPositions"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.PortfolioView" />.
        /// </returns>
        public IEnumerable<PortfolioView> CreatePortfolioView(IEnumerable<IVirtualAccount_X_Positions> virtualPositions)
        {
            // Lazy iterator; each enumeration builds new portfolio views.
            foreach (IVirtualAccount_X_Positions virtualPos in virtualPositions)
            {
                yield return this.CreatePortfolioView(virtualPos);
            }
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.PortfolioView" />.
        /// </summary>
        /// <param name="virtualPositions"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.PortfolioView" />.
        /// </returns>
        public BindingList<PortfolioView> CreatePortfolioViewBindingList(IEnumerable<IVirtualAccount_X_Positions> virtualPositions)
        {
            // The input is copied to an array before the iterator runs, and the three Allow flags
            // make the grid read-only: no edits, additions or removals.
            BindingList<PortfolioView> bindingList = new BindingList<PortfolioView>(this.CreatePortfolioView(virtualPositions.ToArray()).ToList())
            {
                AllowEdit = false,
                AllowNew = false,
                AllowRemove = false
            };

            return bindingList;
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.PositionView" />.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="quantityModifier"></param>
        /// <param name="equity"></param>
        /// <param name="account"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.PositionView" />.
        /// </returns>
        public PositionView CreatePositionView(PositionExt position, IQuantityModifier quantityModifier, IEquity equity, AccountExt account)
        {
            // The equity argument may be null; the factory passes itself as the final argument.
            return new PositionView(position, quantityModifier, equity, account, priceHistoryWorkingContext, this.positionCalculationService, this.positionDatabaseService, this.accountDatabaseService, this.optionsRiskCalculatorService, this.positionSnapshotService, this.tradeDatabaseService, this.instrumentDatabaseService, this.strategyAssigner, this.tradingPlanDatabaseService, this.settingsService, this);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.PositionView" />.
        /// </summary>
        /// <param name="positions"></param>
        /// <param name="dateEnd"></param>
        /// <param name="openPositionsMode"></param>
        /// <param name="accountId"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.PositionView" />.
        /// </returns>
        public IEnumerable<IPositionView> CreatePositionView(IEnumerable<PositionExt> positions, DateTime dateEnd, bool openPositionsMode, long accountId = -1)
        {
            // Copied once so the loop indexes a fixed array.
            var localPositions = positions.ToArray();
            // Snapshots are never asked for a time later than now: with dateEnd next week the
            // current time is used, with dateEnd last month dateEnd is used.
            var date = DateTime.Now < dateEnd ? DateTime.Now : dateEnd;

            // Equity is fetched only when a position's quantity modifier has a Percentage other
            // than 1.
            IEquity equity = null;

            for (int i = 0; i < localPositions.Length; ++i)
            {
                PositionExt position = localPositions[i];

                // The modifier comes from the virtual position stored for accountId and the
                // position's opening trade; accountId defaults to -1 when the caller gives none.
                var quantityModifier = QuantityModifier.Create(this.accountDatabaseService.LoadVirtualPositionByOpenTradeID(accountId, position.OpenTradeID));

                // In open-positions mode each position becomes either an open view built from a
                // snapshot or a plain position view.
                if (openPositionsMode)
                {
                    // Positions closed before dateEnd always get a plain view, with equity looked
                    // up on their own end date; EndDate.Value assumes closed positions have an end
                    // date.
                    if (position.IsClosed && position.EndDate < dateEnd)
                    {
                        if (quantityModifier.Percentage != 1)
                        {
                            equity = this.equityDatabaseService.GetByDate(position.EndDate.Value, accountId);
                        }

                        yield return this.CreatePositionView(position, quantityModifier, equity, this.accountDatabaseService.Load(position.AccountID));
                        continue;
                    }

                    // Here the account is loaded by the position's own AccountID, while equity
                    // lookups use the accountId argument.
                    var account = this.accountDatabaseService.Load(position.AccountID);
                    var snapshot = this.positionSnapshotService.GetSnapshot(account, position, date);
                    // A snapshot at the capped date gives an open view; with no snapshot the
                    // position falls back to a plain view with equity taken at dateEnd.
                    if (snapshot != null)
                    {
                        yield return this.CreateOpenPositionView(position, snapshot, quantityModifier, account);
                    }
                    else
                    {
                        if (quantityModifier.Percentage != 1)
                        {
                            equity = this.equityDatabaseService.GetByDate(dateEnd, accountId);
                        }

                        yield return this.CreatePositionView(position, quantityModifier, equity, account);
                    }

                    continue;
                }

                // Outside open-positions mode every position gets a plain view, with equity taken
                // at dateEnd when it is looked up.
                if (quantityModifier.Percentage != 1)
                {
                    equity = this.equityDatabaseService.GetByDate(dateEnd, accountId);
                }

                // Database calls run per element during enumeration, so a caller that stops early
                // never loads the remaining accounts.
                yield return this.CreatePositionView(position, quantityModifier, equity, this.accountDatabaseService.Load(position.AccountID));
            }
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.PositionView" />.
        /// </summary>
        /// <param name="positions"></param>
        /// <param name="accountId"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.PositionView" />.
        /// </returns>
        public BindingList<IPositionView> CreatePositionViewBindingList(IEnumerable<PositionExt> positions, long accountId)
        {
            // Passing DateTime.Now as dateEnd makes the capped date the current time, and the mode
            // is fixed to closed.
            return this.CreatePositionViewBindingList(positions.ToArray(), DateTime.Now, false, accountId);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.PositionView" />.
        /// </summary>
        /// <param name="positions"></param>
        /// <param name="dateEnd"></param>
        /// <param name="openPositionsMode"></param>
        /// <param name="accountId"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.PositionView" />.
        /// </returns>
        public BindingList<IPositionView> CreatePositionViewBindingList(IEnumerable<PositionExt> positions, DateTime dateEnd, bool openPositionsMode = false, long accountId = -1)
        {
            // ToList runs the whole lazy sequence, with all its database and snapshot calls,
            // before the list is created.
            return new PositionView.IPositionBindingList(this.CreatePositionView(positions.ToArray(), dateEnd, openPositionsMode, accountId).ToList());
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.PTradeView" />.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="quantityModifier"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.PTradeView" />.
        /// </returns>
        private PTradeView CreatePTradeView(IPTrade e, IQuantityModifier quantityModifier)
        {
            // Every trade view gets the same quantity modifier, along with the trade, tag and
            // settings services.
            return new PTradeView(e, quantityModifier, this.tradeDatabaseService, tagDatabaseService, settingsService);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.PTradeView" />.
        /// </summary>
        /// <param name="trades"></param>
        /// <param name="quantityModifier"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.PTradeView" />.
        /// </returns>
        public IEnumerable<PTradeView> CreatePTradeView(IEnumerable<IPTrade> trades, IQuantityModifier quantityModifier)
        {
            // The input is copied and the views are built at once, so the result can be enumerated
            // repeatedly without rebuilding.
            return trades.ToArray().Select(e => this.CreatePTradeView(e, quantityModifier)).ToArray();
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.PTradeView" />.
        /// </summary>
        /// <param name="trades"></param>
        /// <param name="quantityModifier"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.PTradeView" />.
        /// </returns>
        public BindingList<PTradeView> CreatePTradeViewBindingList(IEnumerable<IPTrade> trades, IQuantityModifier quantityModifier)
        {
            var trad = trades.ToArray();
            var result = new PTradeView.PTrBindingList(this.CreatePTradeView(trad, quantityModifier).ToList());
            return result;
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.PTradeView" />.
        /// </summary>
        /// <param name="trades"></param>
        /// <param name="date"></param>
        /// <param name="quantityModifier"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.PTradeView" />.
        /// </returns>
        public BindingList<PTradeView> CreatePTradeViewBindingList(IEnumerable<IPTrade> trades, DateTime date, IQuantityModifier quantityModifier)
        {
            var trad = trades.ToArray();
            // Builds views for all trades, then keeps those dated on or before date; the bound is
            // inclusive.
            var result = new PTradeView.PTrBindingList(this.CreatePTradeView(trad, quantityModifier).Where(e => e.Date <= date).ToList());
            return result;
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.TradeView" />.
        /// </summary>
        /// <param name="trade">The trade.</param>
        /// <returns>Созданый <see cref="T:PriraTor.View.TradeView" />.</returns>
        public TradeView CreateTradeView(TradeExt trade)
        {
            // Trade views get instrument, trade, tag, settings and price history services but not
            // the factory.
            return new TradeView(trade, this.instrumentDatabaseService, this.tradeDatabaseService, tagDatabaseService, settingsService, priceHistoryDatabaseService);
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.TradeView" />.
        /// </summary>
        /// <param name="trades">The trades.</param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.TradeView" />.
        /// </returns>
        public IEnumerable<TradeView> CreateTradeView(IEnumerable<TradeExt> trades)
        {
            // Built at once, like the trade-leg views above.
            return trades.ToArray().Select(e => this.CreateTradeView(e)).ToArray();
        }

        /// <summary>
        /// Создать <see cref="T:PriraTor.View.TradeView" />.
        /// </summary>
        /// <param name="trades"></param>
        /// <returns>
        /// Созданый <see cref="T:PriraTor.View.TradeView" />.
        /// </returns>
        public BindingList<TradeView> CreateTradeViewBindingList(IEnumerable<TradeExt> trades)
        {
            // The list gets the same services the views use, plus the account service.
            return new TradeView.TrBindingList(this.CreateTradeView(trades.ToArray()).ToList(), this.tradeDatabaseService, instrumentDatabaseService, this.tagDatabaseService, this.accountDatabaseService, settingsService, priceHistoryDatabaseService);
        }

        /// <summary>
        /// Создать <see cref="T:TradingPlanView" />.
        /// </summary>
        /// <param name="line"></param>
        /// <returns>
        /// Созданый <see cref="T:TradingPlanView" />.
        /// </returns>
        public TradingPlanView CreateTradingPlanView(ITradingPlan line)
        {
            // Only the plan and the factory are passed; database access for plans stays with the
            // binding list.
            return new TradingPlanView(line, this);
        }

        /// <summary>
        /// Создать <see cref="T:TradingPlanView" />.
        /// </summary>
        /// <param name="elements"></param>
        /// <returns>
        /// Созданый <see cref="T:TradingPlanView" />.
        /// </returns>
        public BindingList<TradingPlanView> CreateTradingPlanViewBindingList(IEnumerable<ITradingPlan> elements)
        {
            // Builds its views with the same constructor as CreateTradingPlanView and hands the
            // list the factory and the trading plan service.
            return new TradingPlanViewBindingList(elements.ToArray().Select(e => new TradingPlanView(e, this)).ToList(), this, this.tradingPlanDatabaseService);
        }

        /// <summary>
        /// Создать <see cref="T:TradingPlanLineDefinitionView" />.
        /// </summary>
        /// <param name="line"></param>
        /// <returns>
        /// Созданый <see cref="T:TradingPlanLineDefinitionView" />.
        /// </returns>
        public TradingPlanLineDefinitionView CreateTradingPlanLineDefinitionView(ITradingPlanLineDefinition line)
        {
            // Each line definition view gets the trading plan service directly.
            return new TradingPlanLineDefinitionView(line, this.tradingPlanDatabaseService);
        }

        /// <summary>
        /// Создать <see cref="T:TradingPlanLineDefinitionViewBindingList" />.
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="tradingPlanID"></param>
        /// <returns>
        /// Созданый <see cref="T:TradingPlanLineDefinitionViewBindingList" />.
        /// </returns>
        public TradingPlanLineDefinitionViewBindingList CreateTradingPlanLineDefinitionViewBindingList(IEnumerable<ITradingPlanLineDefinition> elements, long tradingPlanID)
        {
            // Definitions are sorted by ascending OrderID; OrderBy is stable, so equal OrderIDs
            // keep their input order. The plan ID tells the list which plan its lines belong to.
            return new TradingPlanLineDefinitionViewBindingList(elements.ToArray().OrderBy(e => e.OrderID)
                .Select(e => new TradingPlanLineDefinitionView(e, this.tradingPlanDatabaseService))
                .ToList(),
                tradingPlanID,
                this,
                tradingPlanDatabaseService);
        }
    }
}
