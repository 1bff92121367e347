/*
 * Turns domain objects such as accounts, cash transactions, instruments, equity points, positions,
 * orders, trades and trading plans into view objects and data-binding lists for the user
 * interface. The constructor stores the services once, and each factory method passes the subset a
 * given view or list needs. Some views also receive the factory itself, so they can build their
 * own child views. Single-item methods build one view, sequence methods map over their input, and
 * the BindingList methods materialize that sequence and wrap it, often in a view-specific list
 * type. Equity views get a per-day cash-transaction offset, legs are built from position snapshots
 * per instrument, and position views are split into open and closed views by date and snapshot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PriraTor.Common;
using PriraTor.Common.Interfaces;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DAL.Extensions;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.StrategyRecognition;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;

namespace PriraTor.View
{
  /// <summary>
  /// Its only state is the readonly service references set in the constructor, so repeated calls on
  /// one instance do not affect each other.
  /// </summary>
  public class ViewFactory : IViewFactory
  {
    /// <summary>
    /// Each of these fields is assigned by the constructor, so the null initializers are always
    /// overwritten; arguments are stored as given, without checks.
    /// </summary>
    private readonly IAccountDatabaseService accountDatabaseService = null;
    private readonly ICashTransactionDatabaseService cashTransactionDatabaseService = null;
    private readonly IPositionAssignmentService positionAssignmentService = null;
    private readonly IPositionCalculationService positionCalculationService = null;
    private readonly IPositionDatabaseService positionDatabaseService = null;
    private readonly ITradeDatabaseService tradeDatabaseService = null;
    private readonly IInstrumentDatabaseService instrumentDatabaseService = null;
    private readonly IEquityDatabaseService equityDatabaseService = null;
    private readonly IOrderDatabaseService orderDatabaseService = null;
    private readonly ITagDatabaseService tagDatabaseService = null;
    private readonly ITradingPlanDatabaseService tradingPlanDatabaseService = null;
    private readonly IOptionsRiskCalculatorService optionsRiskCalculatorService = null;
    private readonly IPriceHistoryWorkingContext priceHistoryWorkingContext = null;
    private readonly IPositionSnapshotService positionSnapshotService = null;
    private readonly ICurrencyRateDatabaseService currencyRateDatabaseService = null;
    private readonly IStrategyAssigner strategyAssigner = null;
    private readonly ISettingsService settingsService = null;
    private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService = null;

    /// <summary>
    /// The parameter order differs from the field order: tradeDatabaseService and
    /// priceHistoryDatabaseService come last. Positional callers must follow this list.
    /// </summary>
    public ViewFactory(IAccountDatabaseService accountDatabaseService,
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
      this.accountDatabaseService = accountDatabaseService;
      this.cashTransactionDatabaseService = cashTransactionDatabaseService;
      this.positionAssignmentService = positionAssignmentService;
      this.positionCalculationService = positionCalculationService;
      this.positionDatabaseService = positionDatabaseService;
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
      this.tradeDatabaseService = tradeDatabaseService;
      this.priceHistoryDatabaseService = priceHistoryDatabaseService;
    }

    #region account

    /// <summary>
    /// This is a lazy iterator, so views are created again each time the result is enumerated.
    /// </summary>
    public IEnumerable<AccountView> CreateAccountView(IEnumerable<AccountExt> accounts)
    {
      foreach (var account in accounts)
        yield return AccountView.Create(account);
    }

    public BindingList<AccountView> CreateAccountViewBindingList(IEnumerable<AccountExt> accounts)
    {
      // ToList runs the lazy iterator once, so the list holds a fixed set of view instances.
      var views = CreateAccountView(accounts).ToList();
      return new AccountView.AccountBindingList(views, accountDatabaseService);
    }

    #endregion

    #region Cash transactions

    /// <summary>
    /// This is lazy like the account version; settingsService is handed to every view it creates.
    /// </summary>
    public IEnumerable<CashTransactionsView> CreateCashTransactionsView(IEnumerable<CashTransactionExt> cashTransactions)
    {
      foreach (var c in cashTransactions)
      {
        yield return CashTransactionsView.Create(c, settingsService);
      }
    }

    public BindingList<CashTransactionsView> CreateCashTransactionsViewBindingList(IEnumerable<CashTransactionExt> cashTransactions)
    {
      var views = CreateCashTransactionsView(cashTransactions).ToList();
      return new CashTransactionsView.CashTransactionsBindingList(views, cashTransactionDatabaseService, accountDatabaseService, settingsService);
    }

    #endregion

    #region instrument

    /// <summary>
    /// Single-instrument entry point, also used by the sequence overload below.
    /// </summary>
    public InstrumentView CreateInstrumentView(InstrumentExt instrument)
    {
      var instrumentView = new InstrumentView(instrument,
                                             positionCalculationService,
                                             positionAssignmentService,
                                             tradeDatabaseService,
                                             cashTransactionDatabaseService,
                                             instrumentDatabaseService,
                                             positionDatabaseService,
                                             settingsService,
                                             priceHistoryDatabaseService,
                                             this);
      // The flag is cleared after construction, so a newly made view starts with Updated false
      // whatever the constructor did.
      instrumentView.Updated = false;
      return instrumentView;
    }

    public IEnumerable<InstrumentView> CreateInstrumentView(IEnumerable<InstrumentExt> instruments)
    {
      // Contains is a substring test, so any ticker that includes the DummyTicker marker is
      // dropped, not only exact matches. The result is lazy.
      return instruments.Where(e => !e.Ticker.Contains(InstrumentExt.DummyTicker)).Select(e => CreateInstrumentView(e));
    }

    public BindingList<InstrumentView> CreateInstrumentViewBindingList(IEnumerable<InstrumentExt> instruments)
    {
      var views = CreateInstrumentView(instruments).ToList();
      // The binding list takes the services in a different order from the InstrumentView
      // constructor (trade, instrument, then cash-transaction service), so edits here must follow
      // this constructor's signature.
      return new InstrumentView.InstrumentViewBindingList(views,
                                         positionCalculationService,
                                         positionAssignmentService,
                                         tradeDatabaseService, instrumentDatabaseService,
                                         cashTransactionDatabaseService,
                                         positionDatabaseService,
                                         settingsService,
                                         priceHistoryDatabaseService,
                                         this);
    }

    #endregion

    #region complex position helper

    public ComplexPositionHelperView CreateComplexPositionHelperView(ComplexPositionHelper position)
    {
      return new ComplexPositionHelperView(position, this);
    }

    public IEnumerable<ComplexPositionHelperView> CreateComplexPositionHelperView(IEnumerable<ComplexPositionHelper> positions)
    {
      // ToArray builds every view at once, unlike the lazy account and portfolio overloads.
      return positions.Select(e => CreateComplexPositionHelperView(e)).ToArray();
    }

    public BindingList<ComplexPositionHelperView> CreateComplexPositionHelperViewBindingList(IEnumerable<ComplexPositionHelper> positions)
    {
      // A plain BindingList with no services attached.
      return new BindingList<ComplexPositionHelperView>(CreateComplexPositionHelperView(positions).ToList());
    }

    #endregion

    #region equity

    /// <summary>
    /// previousElement is null for the first point of an account, and ctOffset defaults to 0 when
    /// no cash transactions fall on the equity date.
    /// </summary>
    public EquityView CreateEquityView(IEquity equity, IEquity previousElement = null,
                                        decimal ctOffset = 0)
    {
      return new EquityView(equity, previousElement, settingsService, ctOffset);
    }

    /// <summary>
    /// Lazy iterator. The cash-transaction dictionary is built on first enumeration. Views are then
    /// yielded per account in ascending date order, each linked to the preceding equity point of
    /// the same account.
    /// </summary>
    public IEnumerable<EquityView> CreateEquityView(IEnumerable<IEquity> equityList,
                                                    IEnumerable<CashTransactionExt> cashTransactions)
    {
      // The lookup is keyed by AccountID and then by calendar day (time of day dropped). Each
      // entry holds the net signed cash flow of that day in base currency.
      var ctGroups = cashTransactions
                    .GroupBy(e=>e.AccountID)
                    .ToDictionary(e=>e.Key,
                                  e=>e.GroupBy(it=>it.Date.Date).ToDictionary(it=>it.Key,
                                  it=>it.ToArray().Sum(ct =>
                                  {
                                    // Credits always count as negative and accruals as positive,
                                    // whatever the stored sign; any other type adds 0. For
                                    // example, a credit of 100 and an accrual of 30 on one day
                                    // give -100 + 30 = -70.
                                    if (ct.Type == CashTransactionType.Credit)
                                      return -1 * Math.Abs(ct.ValueInBase);
                                    if (ct.Type == CashTransactionType.Accrual)
                                      return Math.Abs(ct.ValueInBase);
                                    return 0m;
                                  })));
      
      // Grouping by AccountID keeps equity chains separate, so previousElement never crosses
      // accounts.
      foreach (var groups in equityList.GroupBy(e => e.AccountID).ToDictionary(e => e.Key, e => e.ToList()))
      {
        // Reset per account, so the first point of each account gets a null predecessor.
        IEquity lastItem = null;
        foreach (var equity in groups.Value.OrderBy(e=>e.Date))
        {
          // The offset is looked up by the equity's calendar day. Two equity points on the same
          // day both receive that day's full offset. A missing account or day yields 0.
          yield return CreateEquityView(equity, lastItem,
            ctGroups.ContainsKey(groups.Key) && ctGroups[groups.Key].ContainsKey(equity.Date.Date) ? ctGroups[groups.Key][equity.Date.Date] : 0);
          lastItem = equity;
        }
      }
    }

    public BindingList<EquityView> CreateEquityViewBindingList(IEnumerable<IEquity> equityList,
                                                                IEnumerable<CashTransactionExt> cashTransactions)
    {
      // The lazy sequence is materialized here before being wrapped with the equity, account and
      // settings services.
      return new EquityView.EquityBindingList(CreateEquityView(equityList, cashTransactions).ToList(),
                                              equityDatabaseService, accountDatabaseService, settingsService);
    }

    #endregion

    #region leg

    /// <summary>
    /// Builds one LegsView per distinct instrument among the position's trades, from that
    /// instrument's snapshots. Legs follow the enumeration order of the instrument-ID dictionary.
    /// </summary>
    public BindingList<LegsView> GenerateLegs(AccountExt account,
                                        IPositionView position,
                                        IQuantityModifier qm,
                                        bool openPosition)
    {
      var legs = new BindingList<LegsView>();

      // Instrument IDs are mapped to the Instrument object of the first trade seen for that ID.
      var allIns = position
                  .Trades
                  .GroupBy(e => e.Instrument.ID)
                  .ToDictionary(e => e.Key,
                                e => e.First().Instrument);
      // Each instrument's trades are sorted by date before their PTrade objects are passed to the
      // snapshot service.
      foreach (var tr in position.Trades.GroupBy(e=>e.Instrument.ID).ToDictionary(e=>e.Key,
                                                                                  e=>e.OrderBy(it=>it.Date).ToArray()))
      {
        var ins = allIns[tr.Key];
        var leg = new LegsView();
        var ptradesForIns = tr.Value.Select(e => e.PTrade).ToArray();
        var sList = positionSnapshotService
                    .GetSnapshots(account,
                                  ins,
                                  ptradesForIns,
                                  qm,
                                  openPosition,
                                  null)
                    .ToArray();
        // Last and First throw on an empty sequence, so the snapshot service must return at least
        // one snapshot for each instrument.
        var lastSnapshot = sList.Last();
        var firstSnapshot = sList.First();
        bool openPos;
        // If the leg ends flat it is treated as closed, even when openPosition is true. The
        // earliest flat snapshot is used, so a leg that went flat, reopened and went flat again
        // reports its first flat point. Otherwise the caller's openPosition decides.
        if (lastSnapshot.OpenShares == 0m)
        {
          openPos = false;
          lastSnapshot = sList.First(e => e.OpenShares == 0m);
        }
        else
          openPos = openPosition;
        leg.Instrument = ins;
        leg.AccountID = account.ID;
        leg.Ticker = ins.Ticker;
        leg.Currency = ins.ISOCurrencySymbol;
        leg.Strike = ins.Strike;
        leg.OptionType = ins.OptType;
        leg.AssetCategory = ins.Type;
        leg.ExpirationDate = ins.ExpirationDate;
        leg.Multiplier = ins.Multiplier;
        // TotalShares of exactly 0 falls to Short.
        leg.PositionDirection = lastSnapshot.TotalShares > 0 ? PositionDirection.Long : PositionDirection.Short;
        // Open legs show remaining shares, closed legs total shares; the profit fields below
        // likewise use unrealized FIFO values when open and realized FIFO values when closed.
        leg.Quantity = openPos ? lastSnapshot.OpenShares : lastSnapshot.TotalShares;
        // Net profit is profit plus commission as stored, in both the original currency and the
        // base currency.
        leg.NetProfit = openPos ? lastSnapshot.FifoUnrealizedProfit + lastSnapshot.CommissionOriginal : 
                                  lastSnapshot.FifoProfitOriginal + lastSnapshot.CommissionOriginal;
        leg.Profit = openPos ? lastSnapshot.FifoUnrealizedProfit : lastSnapshot.FifoProfitOriginal;
        leg.Commission = lastSnapshot.CommissionOriginal;
        leg.NetProfitInBase = openPos ? lastSnapshot.FifoUnrealizedProfitInBase + lastSnapshot.CommissionInBase : 
                                        lastSnapshot.FifoProfitInBase + lastSnapshot.CommissionInBase;
        leg.CommissionInBase = lastSnapshot.CommissionInBase;
        leg.ProfitInBase = openPos ? lastSnapshot.FifoUnrealizedProfitInBase : lastSnapshot.FifoProfitInBase;
        // For a closed leg, the amount sums OpenAmount only over snapshots whose open-share sign
        // matches the first snapshot. Starting long at +100, the flat snapshots (sign 0) and any
        // flipped short ones (sign -1) are skipped.
        leg.Amount = openPos ? lastSnapshot.OpenAmount : sList.Sum(e =>
        {
          if (Math.Sign(firstSnapshot.OpenShares) != Math.Sign(e.OpenShares))
            return 0m;
          return e.OpenAmount;
        });
        leg.AverageOpenPrice = lastSnapshot.FifoAveragePrice;
        leg.AverageClosePrice = lastSnapshot.FifoAverageClosePrice;
        // Same sign filter as Amount, applied to base-currency amounts.
        leg.AmountInBase = openPos ? lastSnapshot.OpenAmountInBase : sList.Sum(e =>
        {
          if (Math.Sign(firstSnapshot.OpenShares) != Math.Sign(e.OpenShares))
            return 0m;
          return e.OpenAmountInBase;
        });
        leg.EntryDate = firstSnapshot.Date;
        // ExitDate stays unset while the chosen snapshot still has open shares.
        if(lastSnapshot.OpenShares == 0m)
          leg.ExitDate = lastSnapshot.Date;
        legs.Add(leg);
      }

      return legs;
    }

    #endregion

    #region open position

    /// <summary>
    /// Passes almost every stored service plus the factory. priceDataProvider is optional and
    /// forwarded as null when omitted.
    /// </summary>
    public OpenPositionView CreateOpenPositionView(PositionExt position,
                                     PositionSnapshot snapshot,
                                     IQuantityModifier quantityModifier,
                                     AccountExt account,
                                     IStockChartDataProvider priceDataProvider = null)
    {
      return new OpenPositionView(position,
                                  snapshot,
                                  quantityModifier,
                                  account,
                                  priceHistoryWorkingContext,
                                  priceDataProvider,
                                  positionCalculationService,
                                  positionDatabaseService,
                                  equityDatabaseService,
                                  accountDatabaseService,
                                  optionsRiskCalculatorService,
                                  tradingPlanDatabaseService,
                                  positionSnapshotService,
                                  tradeDatabaseService,
                                  currencyRateDatabaseService,
                                  instrumentDatabaseService,
                                  strategyAssigner,
                                  settingsService,
                                  priceHistoryDatabaseService,
                                  this);
    }

    public BindingList<OpenPositionView> CreateOpenPositionViewBindingList(IEnumerable<OpenPositionView> positions)
    {
      // Wraps views already built by the caller; no services are attached.
      return new OpenPositionView.OpenPositionBindingList(positions.ToList());
    }

    #endregion

    #region order

    public IEnumerable<OrderView> CreateOrderView(IEnumerable<IOrder> orders)
    {
      // Materialized eagerly; each order view gets only settingsService.
      return orders.Select(e => new OrderView(e, settingsService)).ToArray();
    }

    public BindingList<OrderView> CreateOrderViewBindingList(IEnumerable<IOrder> orders, InstrumentExt instrument)
    {
      var views = CreateOrderView(orders).ToList();
      // The list is tied to a single instrument along with the order, account and settings
      // services.
      return new OrderView.OrderBindingList(views, instrument, orderDatabaseService, accountDatabaseService, settingsService);
    }

    #endregion

    #region portfolio

    public PortfolioView CreatePortfolioView(IVirtualAccount_X_Positions virtualPos)
    {
      return new PortfolioView(virtualPos, accountDatabaseService);
    }

    /// <summary>
    /// Lazy; each portfolio view gets only the account service.
    /// </summary>
    public IEnumerable<PortfolioView> CreatePortfolioView(IEnumerable<IVirtualAccount_X_Positions> virtualPositions)
    {
      foreach (var pos in virtualPositions)
        yield return CreatePortfolioView(pos);
    }

    public BindingList<PortfolioView> CreatePortfolioViewBindingList(IEnumerable<IVirtualAccount_X_Positions> virtualPositions)
    {
      // ToArray snapshots the input, then ToList runs the lazy mapping once.
      var views = CreatePortfolioView(virtualPositions.ToArray()).ToList();

      var bindingList = new BindingList<PortfolioView>(views);
      // All three flags are off, so bound controls cannot edit, add or remove rows through this
      // list.
      bindingList.AllowEdit = false;
      bindingList.AllowNew = false;
      bindingList.AllowRemove = false;

      return bindingList;
    }

    #endregion

    #region position

    public PositionView CreatePositionView(PositionExt position,
                                           IQuantityModifier quantityModifier,
                                           IEquity equity,
                                           AccountExt account)
    {
      return new PositionView(position,
                              quantityModifier,
                              equity,
                              account,
                              priceHistoryWorkingContext,
                              positionCalculationService,
                              positionDatabaseService,
                              accountDatabaseService,
                              optionsRiskCalculatorService,
                              positionSnapshotService,
                              tradeDatabaseService,
                              instrumentDatabaseService,
                              strategyAssigner,
                              tradingPlanDatabaseService,
                              settingsService,
                              this);
    }

    /// <summary>
    /// Lazy: account, equity and snapshot lookups run only as the result is enumerated. Open-mode
    /// results mix OpenPositionView and PositionView, hence the IPositionView element type.
    /// </summary>
    public IEnumerable<IPositionView> CreatePositionView(IEnumerable<PositionExt> positions, DateTime dateEnd,
                                                         bool openPositionsMode, long accountId = -1)
    {
      var seatc = positions.ToArray();
      // Snapshot lookups use dateEnd capped at the current time, while the closed-date and equity
      // checks below use the uncapped dateEnd.
      var dateEndFinal = DateTime.Now < dateEnd ? DateTime.Now : dateEnd;
      // Shared across iterations: it is reloaded only when a position's Percentage is not 1.
      // Otherwise the value from an earlier position, or null, is passed on.
      IEquity lastEquity = null;
      foreach (var pos in seatc)
      {
        // With the default accountId of -1, the virtual position is looked up with -1 as the
        // account.
        var qm = QuantityModifier.Create(accountDatabaseService.LoadVirtualPositionByOpenTradeID(accountId, pos.OpenTradeID));
        if (openPositionsMode)
        {
          // A null EndDate makes the lifted comparison false, so EndDate.Value below is only
          // reached when it has a value. Positions closed before dateEnd become plain
          // PositionViews with equity at their end date.
          if (pos.IsClosed && pos.EndDate < dateEnd)
          {
            if (qm.Percentage != 1m)
              lastEquity = equityDatabaseService.GetByDate(pos.EndDate.Value, accountId);
            yield return CreatePositionView(pos, qm, lastEquity,
              accountDatabaseService.Load(pos.AccountID));
          }
          else
          {
            // Still open, or closed at or after dateEnd: a snapshot at the capped date decides
            // between an open-position view and a plain one.
            var account = accountDatabaseService.Load(pos.AccountID);
            var snapshot = positionSnapshotService.GetSnapshot(account, pos, dateEndFinal, null);
            if (snapshot != null)
              yield return CreateOpenPositionView(pos, snapshot, qm, account);
            else
            {
              // With no snapshot, equity is taken at the uncapped dateEnd, not at dateEndFinal.
              if (qm.Percentage != 1m)
                lastEquity = equityDatabaseService.GetByDate(dateEnd, accountId);
              yield return CreatePositionView(pos, qm, lastEquity, account);
            }
          }
        }
        else
        {
          // Outside open mode every position becomes a PositionView, with equity at dateEnd when
          // Percentage is not 1.
          if (qm.Percentage != 1m)
            lastEquity = equityDatabaseService.GetByDate(dateEnd, accountId);
          yield return CreatePositionView(pos, qm, lastEquity,
                                          accountDatabaseService.Load(pos.AccountID));
        }
      }
    }

    public BindingList<IPositionView> CreatePositionViewBindingList(IEnumerable<PositionExt> positions, long accountId)
    {
      var originalPositions = positions.ToArray();
      // Uses the current time as dateEnd and keeps openPositionsMode false, so every result is a
      // PositionView.
      return CreatePositionViewBindingList(originalPositions, DateTime.Now, accountId: accountId);
    }

    public BindingList<IPositionView> CreatePositionViewBindingList(IEnumerable<PositionExt> positions,
                                                                    DateTime dateEnd,
                                                                    bool openPositionsMode = false, long accountId = -1)
    {
      var originalPositions = positions.ToArray();

      // ToList enumerates the lazy iterator fully, so all database lookups happen here.
      return new PositionView.IPositionBindingList(CreatePositionView(originalPositions, dateEnd, openPositionsMode, accountId).ToList());
    }
    #endregion

    #region trade

    /// <summary>
    /// Private helper that gives each trade view the trade, tag and settings services.
    /// </summary>
    private PTradeView CreatePTradeView(IPTrade e, IQuantityModifier quantityModifier)
    {
      return new PTradeView(e, quantityModifier, tradeDatabaseService, tagDatabaseService, settingsService);
    }

    public IEnumerable<PTradeView> CreatePTradeView(IEnumerable<IPTrade> trades,
                                                    IQuantityModifier quantityModifier)
    {
      // The input is copied to an array first and the result is materialized, so later changes to
      // the source do not affect it.
      return trades.ToArray().Select(e =>
      {
        return CreatePTradeView(e, quantityModifier);
      }).ToArray();
    }

    public BindingList<PTradeView> CreatePTradeViewBindingList(IEnumerable<IPTrade> trades,
                                                               IQuantityModifier quantityModifier)
    {
      var originalTrades = trades.ToArray();
      return new PTradeView.PTrBindingList(CreatePTradeView(originalTrades, quantityModifier).ToList());
    }

    public BindingList<PTradeView> CreatePTradeViewBindingList(IEnumerable<IPTrade> trades,
                                                               DateTime date,
                                                               IQuantityModifier quantityModifier)
    {
      var originalTrades = trades.ToArray();

      // Every view is built first, then those dated after date are dropped; the cutoff is
      // inclusive.
      return new PTradeView.PTrBindingList
        (CreatePTradeView(originalTrades, quantityModifier).Where(e => e.Date <= date).ToList());
    }

    public TradeView CreateTradeView(TradeExt trade)
    {
      // Each trade view receives the instrument, trade, tag, settings and price-history services.
      return new TradeView(trade, instrumentDatabaseService,
                  tradeDatabaseService, tagDatabaseService, settingsService, priceHistoryDatabaseService);
    }

    public IEnumerable<TradeView> CreateTradeView(IEnumerable<TradeExt> trades)
    {
      // Eager, like the PTrade overload.
      return trades.ToArray().Select(e => CreateTradeView(e)).ToArray();
    }

    public BindingList<TradeView> CreateTradeViewBindingList(IEnumerable<TradeExt> trades)
    {
      var originalTrades = trades.ToArray();

      // The list also gets the account service, which single trade views do not receive.
      return new TradeView.TrBindingList(CreateTradeView(originalTrades).ToList(),
          tradeDatabaseService, instrumentDatabaseService, tagDatabaseService,
          accountDatabaseService, settingsService, priceHistoryDatabaseService);
    }

    #endregion

    #region trading plan

    public TradingPlanView CreateTradingPlanView(ITradingPlan line)
    {
      // The view receives the factory so it can build its own child views.
      return new TradingPlanView(line, this);
    }

    public BindingList<TradingPlanView> CreateTradingPlanViewBindingList(IEnumerable<ITradingPlan> elements)
    {
      var originalElements = elements.ToArray();
      // Builds views with the same constructor as CreateTradingPlanView, directly.
      var views = originalElements.Select(e => new TradingPlanView(e, this)).ToList();
      return new TradingPlanViewBindingList(views, this, tradingPlanDatabaseService);
    }

    public TradingPlanLineDefinitionView CreateTradingPlanLineDefinitionView(ITradingPlanLineDefinition line)
    {
      // Line definition views get only the trading plan service.
      return new TradingPlanLineDefinitionView(line, tradingPlanDatabaseService);
    }

    public TradingPlanLineDefinitionViewBindingList CreateTradingPlanLineDefinitionViewBindingList(IEnumerable<ITradingPlanLineDefinition> elements, long tradingPlanID)
    {
      var originalElements = elements.ToArray();
      // Definitions are sorted by OrderID before wrapping, so the list shows them in that order
      // whatever the input order. The owning tradingPlanID is handed to the list.
      return new TradingPlanLineDefinitionViewBindingList(originalElements.OrderBy(e => e.OrderID).Select(e => new TradingPlanLineDefinitionView(e, tradingPlanDatabaseService)).ToList(), tradingPlanID, this, tradingPlanDatabaseService);
    }

    #endregion
  }
}
