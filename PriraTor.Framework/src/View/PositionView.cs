/*
 * Wraps one stored position for display. Reads pass through to the position and its instrument,
 * and money and share amounts are multiplied by the quantity modifier's Percentage so that a share
 * of the position shows proportionally. Edits to the ticker and to MAE/MFE are saved at once
 * through the database services, while the spread setter only changes the in-memory field.
 * Collections, charts and the trading plan are rebuilt from services on every read. The Update
 * methods reload the position by ID and then raise PropertyChanged so bound screens re-read the
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;
using InstrumentExt = PriraTor.Framework.ModelExtension.InstrumentExt;

namespace PriraTor.View
{
    /// <summary>
    /// WithMembers extends the implicit-use mark to every member, since the members are reached
    /// through data binding rather than direct calls.
    /// </summary>
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class PositionView : IPositionView, ISupportsAccountID, ISupportsCurrency, INotifyPropertyChanged
    {
        #region Fields

        private readonly IAccountDatabaseService accountDatabaseService;
        private readonly AccountExt account;
        private readonly IEquity equity;
        private readonly IInstrumentDatabaseService instrumentDatabaseService;
        private readonly IOptionsRiskCalculatorService optionsRiskCalculatorService;
        private readonly IPositionCalculationService posCalcService;
        private readonly IPositionDatabaseService positionDatabaseService;
        private readonly IPositionSnapshotService positionSnapshotService;
        private readonly IPriceHistoryWorkingContext priceHistoryWorkingContext;
        private readonly ISettingsService settingsService;
        private readonly IStrategyAssigner strategyAssigner;
        private readonly ITradeDatabaseService tradeDatabaseService;
        private readonly ITradingPlanDatabaseService tradingPlanDatabaseService;
        private readonly IViewFactory viewFactory;
        /// <summary>
        /// Not readonly because Reload swaps in a freshly loaded copy; every property reads through
        /// this field, so after a reload all getters report the new values.
        /// </summary>
        private PositionExt position;
        /// <summary>
        /// Percentage is used as a plain multiplier: with Percentage 0.5 and a stored commission of
        /// 10, Commission reads 5.
        /// </summary>
        private IQuantityModifier quantityModifier;

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the dependencies; nothing is loaded or calculated until a property is read.
        /// </summary>
        public PositionView(PositionExt position, IQuantityModifier quantityModifier, IEquity equity, AccountExt account,
                            IPriceHistoryWorkingContext phwc, IPositionCalculationService posCalcService,
                            IPositionDatabaseService positionDatabaseService,
                            IAccountDatabaseService accountDatabaseService,
                            IOptionsRiskCalculatorService optionsRiskCalculatorService,
                            IPositionSnapshotService positionSnapshotService, ITradeDatabaseService tradeDatabaseService,
                            IInstrumentDatabaseService instrumentDatabaseService,
                            IStrategyAssigner strategyAssigner, ITradingPlanDatabaseService tradingPlanDatabaseService,
                            ISettingsService settingsService, IViewFactory viewFactory)
        {
            this.position = position;
            this.quantityModifier = quantityModifier;
            this.equity = equity;
            this.account = account;
            priceHistoryWorkingContext = phwc;
            this.posCalcService = posCalcService;
            this.positionDatabaseService = positionDatabaseService;
            this.accountDatabaseService = accountDatabaseService;
            this.optionsRiskCalculatorService = optionsRiskCalculatorService;
            this.positionSnapshotService = positionSnapshotService;
            this.tradeDatabaseService = tradeDatabaseService;
            this.instrumentDatabaseService = instrumentDatabaseService;
            this.tradingPlanDatabaseService = tradingPlanDatabaseService;
            this.strategyAssigner = strategyAssigner;
            this.viewFactory = viewFactory;
            this.settingsService = settingsService;
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public long ID
        {
            get { return position.ID; }
        }

        public string Ticker
        {
            // For Bitcoin instruments the Description is shown in place of the ticker.
            get
            {
                return position.Instrument.Type == InstrumentType.Bitcoin
                           ? position.Instrument.Description
                           : position.Instrument.Ticker;
            }
            // Only Bitcoin instruments accept edits; for any other type the assigned value is
            // silently dropped.
            set
            {
                if (position.Instrument.Type == InstrumentType.Bitcoin)
                {
                    position.Instrument.Description = value;
                    // The instrument is saved immediately, but no PropertyChanged is raised for
                    // Ticker or Description.
                    instrumentDatabaseService.Update(position.Instrument);
                }
            }
        }

        public string Description
        {
            get { return position.Instrument.Description; }
        }

        public decimal AveragePrice
        {
            get { return position.AverageOpenPrice; }
        }

        public decimal? AverageClosePrice
        {
            get { return position.AverageClosePrice; }
        }

        /// <summary>
        /// Commission, profit, offset and share amounts are scaled by Percentage; ratios, prices,
        /// stop, target and points below are passed through unscaled.
        /// </summary>
        public decimal Commission
        {
            get { return position.Commission * quantityModifier.Percentage; }
        }

        public decimal CommissionInBase
        {
            get { return position.CommissionInBase * quantityModifier.Percentage; }
        }

        /// <summary>
        /// Dates are shifted by OffsetDateTime using the general settings; EntryDate and StartDate
        /// read the same source, StartDate as a non-nullable value.
        /// </summary>
        public DateTime? EntryDate
        {
            get { return position.StartDate.OffsetDateTime(settingsService.GeneralSettings); }
        }

        public DateTime? ExitDate
        {
            get { return position.EndDate.OffsetDateTime(settingsService.GeneralSettings); }
        }

        public DateTime? LastTradeDate
        {
            get { return position.LastTradeDate.OffsetDateTime(settingsService.GeneralSettings); }
        }

        public PositionDirection LongOrShort
        {
            get { return position.LongOrShort; }
        }

        public decimal Profit
        {
            get { return position.Profit * quantityModifier.Percentage; }
        }

        public decimal ProfitInBase
        {
            get { return position.ProfitInBase * quantityModifier.Percentage; }
        }

        public decimal ProfitPercentage
        {
            get { return position.ProfitPercentage; }
        }

        public decimal NetProfit
        {
            get { return position.NetProfit * quantityModifier.Percentage; }
        }

        public decimal NetProfitInBase
        {
            get { return position.NetProfitInBase * quantityModifier.Percentage; }
        }

        public decimal Offset
        {
            get { return position.Offset * quantityModifier.Percentage; }
        }

        public decimal OffsetInBase
        {
            get { return position.OffsetInBase * quantityModifier.Percentage; }
        }

        public decimal? Stop
        {
            get { return position.Stop; }
        }

        public decimal? Target
        {
            get { return position.Target; }
        }

        public DateTime? ExpirationDate
        {
            get { return position.Instrument.ExpirationDate; }
        }

        public OptionType OptionType
        {
            get { return position.Instrument.OptType; }
        }

        public InstrumentType Type
        {
            get { return position.Instrument.Type; }
        }

        public decimal? Points
        {
            get { return position.Points; }
        }

        public string UnderlyingSymbol
        {
            get { return position.Instrument.UnderlyingSymbol; }
        }

        public decimal Strike
        {
            get { return position.Instrument.Strike; }
        }

        public decimal? InitialRisk
        {
            get
            {
                decimal? initialRisk = position.InitialRisk;
                decimal percentage = quantityModifier.Percentage;

                // A missing risk stays null instead of becoming 0; otherwise, for example, a risk
                // of 200 with Percentage 0.25 gives 50.
                return initialRisk == null ? (decimal?) null : initialRisk.GetValueOrDefault() * percentage;
            }
        }

        public decimal? InitialRiskPercent
        {
            get { return position.InitialRiskPercent; }
        }

        public decimal? CurrentRisk
        {
            get
            {
                decimal? currentRisk = position.CurrentRisk;
                decimal percentage = quantityModifier.Percentage;

                return currentRisk == null ? (decimal?) null : currentRisk.GetValueOrDefault() * percentage;
            }
        }

        public decimal? CurrentRiskPercent
        {
            get { return position.CurrentRiskPercent; }
        }

        public decimal? RMultiple
        {
            get { return position.RMultiple; }
        }

        public decimal? RiskReward
        {
            get { return position.RiskReward; }
        }

        public string AccountName
        {
            get { return account.Name; }
        }

        public long AccountID
        {
            get { return position.AccountID; }
        }

        public bool IsOpen
        {
            // Open means the position has no end date; IsClosed below comes from the position's
            // own flag instead.
            get { return !position.EndDate.HasValue; }
        }

        public string Currency
        {
            get { return position.Instrument.ISOCurrencySymbol; }
        }

        public decimal Shares
        {
            get { return position.Shares * quantityModifier.Percentage; }
        }

        public decimal OpenShares
        {
            get { return position.ActualShares * quantityModifier.Percentage; }
        }

        public IQuantityModifier QuantityModifier
        {
            get { return quantityModifier; }
        }

        public bool IsSpecialPosition
        {
            get { return position.IsSplitPosition; }
        }

        public string TagsAsString
        {
            get { return string.Join(", ", position.TagsAsArray); }
            // Assignments are ignored; tag edits take effect through TagsAsArray.
            set { }
        }

        public string[] TagsAsArray
        {
            get { return position.TagsAsArray; }
            // The position's tags are not written here. With current tags {A, B} and new value {B,
            // C}, C is added to the first trade only and A is removed from every trade that
            // carries it. First throws if the position has no trades, and a null value makes
            // Except throw.
            set
            {
                string[] added = value.Except(position.TagsAsArray).ToArray();
                // Each read of Trades builds a new list of trade views, so this view and the ones
                // in the loop below are separate objects over the same trades.
                PTradeView firstTrade = Trades.First();
                firstTrade.TagsAsArray = firstTrade.TagsAsArray.Union(added).ToArray();

                string[] deleted = position.TagsAsArray.Except(value).ToArray();

                foreach (PTradeView t in Trades)
                {
                    // Delete from all PTrades of position
                    var tagsToRemove = new List<string>();
                    foreach (string f in deleted)
                    {
                        if (t.TagsAsArray.Contains(f))
                            tagsToRemove.Add(f);
                    }

                    // Only trades that actually carry a deleted tag are reassigned, so the rest
                    // are left untouched.
                    if (tagsToRemove.Count() > 0)
                        t.TagsAsArray = t.TagsAsArray.Except(tagsToRemove).ToArray();
                }
            }
        }

        public BindingList<PTradeView> Trades
        {
            get
            {
                // Rebuilt on every read, so edits to the list itself are not kept between reads.
                return viewFactory.CreatePTradeViewBindingList(position.Trades, quantityModifier);
            }
        }

        public string TradingPlan
        {
            get
            {
                // Looks the plan up by the opening trade's ID; the name is empty when no plan is
                // found. The setter ignores assignments.
                ITradingPlan tradingPlan = tradingPlanDatabaseService.GeTradingPlanByOpenTradeId(OpenTradeID);

                return tradingPlan == null ? "" : tradingPlan.Name;
            }
            set { }
        }

        /// <summary>
        /// Each view counts as one position. WinRate is 1 when net profit in base currency is
        /// positive and 0 for zero or a loss.
        /// </summary>
        public int Positions
        {
            get { return 1; }
        }

        public decimal WinRate
        {
            get
            {
                return NetProfitInBase > 0
                    ? 1
                    : 0;
            }
        }

        public string SpreadType
        {
            get { return GetSpreadType(position, strategyAssigner); }
            // With no spread, any value is stored. Otherwise the value is stored only when it
            // differs from the name the assigner gives for the instrument's spread type, and
            // choosing the recognised name clears SpreadField. Unlike MAE/MFE, no
            // database update is made here.
            set
            {
                if (position.Instrument.SpreadType_ == PriraTor.Common.SpreadType.NoSpread)
                    position.SpreadField = value;
                else if (strategyAssigner.GetStrategyName(position.Instrument.SpreadType_) != value)
                    position.SpreadField = value;
                else
                    position.SpreadField = string.Empty;
            }
        }

        public decimal CommissionPerProfit
        {
            get
            {
                // Returns 0 when profit is zero rather than dividing by zero. Both values carry
                // the same Percentage, so the factor cancels: commission 5 over profit 50 gives
                // 0.1.
                if (Profit != 0)
                    return Commission / Profit;
                return 0;
            }
        }

        public decimal CommissionPerProfitInBase
        {
            get
            {
                if (ProfitInBase != 0)
                    return CommissionInBase / ProfitInBase;
                return 0;
            }
        }

        public DateTime StartDate
        {
            get { return position.StartDate.OffsetDateTime(settingsService.GeneralSettings); }
        }

        public DateTime? EndDate
        {
            get { return position.EndDate.OffsetDateTime(settingsService.GeneralSettings); }
        }

        public bool IsClosed => position.IsClosed;

        public decimal? MAE
        {
            get { return position.MAE; }
            // Setting a value also marks MAE_MFE_Finished and saves the whole position at once.
            set
            {
                position.MAE = value;
                position.MAE_MFE_Finished = true;
                positionDatabaseService.Update(position);
            }
        }

        public decimal? MFE
        {
            get { return position.MFE; }
            set
            {
                position.MFE = value;
                position.MAE_MFE_Finished = true;
                positionDatabaseService.Update(position);
            }
        }

        public BindingList<CashTransactionsView> CashTransactions
        {
            get { return viewFactory.CreateCashTransactionsViewBindingList(position.CashTransactions); }
        }

        public BindingList<OrderView> Orders
        {
            get { return viewFactory.CreateOrderViewBindingList(position.Orders, position.Instrument); }
        }

        public BindingList<LegsView> Legs
        {
            // Passes this view itself, together with the account and the quantity modifier, so the
            // legs are built from the same scaled position.
            get { return viewFactory.GenerateLegs(account, this, quantityModifier, false); }
        }

        public BindingList<PositionChartBadge> PnLChart
        {
            get
            {
                // A new RunningPnL is created on each read, and the result is wrapped as a single
                // badge in a list so it can be bound to a chart.
                var rnpl = new RunningPnL(priceHistoryWorkingContext, positionSnapshotService, tradeDatabaseService,
                                          settingsService);
                var pcb = new PositionChartBadge();

                pcb.Data = rnpl.Calculate(position, account, quantityModifier);
                pcb.Currency = position.Instrument.ISOCurrencySymbol;

                return new BindingList<PositionChartBadge> {pcb};
            }
        }

        public BindingList<PayoffDiagramBadge> PayoffDiagram
        {
            get
            {
                var pdb = new PayoffDiagramBadge();

                // The curve is computed from the whole position; the quantity modifier is not
                // passed to it.
                pdb.Data = optionsRiskCalculatorService.GetPnLCurve(Position).ToArray();
                pdb.Currency = position.Instrument.ISOCurrencySymbol;

                return new BindingList<PayoffDiagramBadge> {pdb};
            }
        }

        public BindingList<PortfolioView> Portfolios
        {
            // Portfolios come from the virtual positions loaded by the opening trade's ID.
            get { return viewFactory.CreatePortfolioViewBindingList(accountDatabaseService.LoadVirtualPositionByOpenTradeID(position.OpenTradeID)); }
        }

        public InstrumentExt Instrument
        {
            get { return position.Instrument; }
        }

        public PositionExt Position
        {
            get { return position; }
        }

        #endregion

        #region Implicit interface members

        public InstrumentExt GetInstrument()
        {
            return position.Instrument;
        }

        public long OpenTradeID
        {
            get { return position.OpenTradeID; }
        }

        public decimal? NetPLToEquity
        {
            get
            {
                // With equity known and non-zero and ProfitInBase non-zero, the scaled net profit is
                // divided by equity: for example, 500 over 10000 gives 0.05. Otherwise the stored
                // ratio is used.
                if (equity != null && equity.Value != 0 && ProfitInBase != 0)
                {
                    return NetProfitInBase/equity.Value;
                }

                return position.NetPLToEquity;
            }
        }

        public PositionExt GetPosition()
        {
            return position;
        }

        public void OrdersChanged()
        {
            // Recalculates before saving so the stored position includes the effects of the
            // changed orders.
            posCalcService.OrdersChanged(position);
            positionDatabaseService.Update(position);
        }

        public void UpdateMaeMfe()
        {
            // Reloads first so that handlers reading MAE and MFE see the saved values, not the old
            // in-memory copy.
            Reload();

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MAE"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MFE"));
        }

        public void UpdateRiskNumbers()
        {
            Reload();

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentRisk"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentRiskPercent"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("InitialRisk"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("InitialRiskPercent"));
        }

        /// <summary>
        /// Raises the event without reloading, since the SpreadType getter recomputes the name from
        /// the position on every read.
        /// </summary>
        public void UpdateSpreadType()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("SpreadType"));
        }

        public void UpdateTradingPlan()
        {
            // Raises the event without reloading, since the TradingPlan getter looks the plan up
            // again on every read.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs("TradingPlan"));
        }

        #endregion

        #region Implementation

        private void Reload()
        {
            // Replaces the field with a new object; references obtained earlier from Position or
            // GetPosition still point to the old copy.
            position = positionDatabaseService.Load(ID);
        }

        /// <summary>
        /// A non-empty SpreadField, set by the user, always wins. Otherwise NoSpread gives the
        /// localised "NoSpread" text, Unknown gives an empty string, and any other type gives the
        /// assigner's strategy name.
        /// </summary>
        public static string GetSpreadType(PositionExt position, IStrategyAssigner strategyAssigner)
        {
            if (string.IsNullOrEmpty(position.SpreadField))
            {
                if (position.Instrument.SpreadType_ == PriraTor.Common.SpreadType.NoSpread)
                {
                    return ResourceHelper.GetString("NoSpread");
                }
                if (position.Instrument.SpreadType_ == PriraTor.Common.SpreadType.Unknown)
                {
                    return string.Empty;
                }

                return strategyAssigner.GetStrategyName(position.Instrument.SpreadType_);
            }
            return position.SpreadField;
        }

        #endregion

        /// <summary>
        /// A binding list of position views that bound controls cannot add new rows to, because
        /// AllowNew is off.
        /// </summary>
        public class IPositionBindingList : BindingList<IPositionView>
        {
            public IPositionBindingList(IList<IPositionView> list) : base(list)
            {
                AllowNew = false;
            }
        }
    }
}
