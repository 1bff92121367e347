/*
 * Wraps one position record as a row object for data binding. Most properties read straight from
 * the position, its instrument or the account. Currency amounts, risk and share counts are
 * multiplied by the quantity modifier's Percentage; prices, percentages and R values are returned
 * unscaled. A few setters write back at once through the database services. The Update methods
 * reload the position from the database and then raise PropertyChanged, so bound grids re-read the
 * affected fields. Collection and chart properties build fresh lists through the view factory or
 * calculators on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.DatabaseValueAttributes;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.CustomDataProvider;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;
using PriraTor.ObjectModel;
using PriraTor.ProfitLoss;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;
using System.ComponentModel;
using PriraTor.Framework.Widgets.Controls;
using PriraTor.Framework.Widgets.Resources;
using PriraTor.Framework.Scenario.Core;

namespace PriraTor.View
{
    /// <summary>
    /// PropertyChanged is raised only from the Update methods below. Property setters such as MAE,
    /// MFE, Ticker or SpreadType raise nothing themselves.
    /// </summary>
    public class PositionView : IPositionView, ISupportsAccountID, ISupportsCurrency, INotifyPropertyChanged
    {
        /// <summary>
        /// Not readonly because UpdatePosition swaps in a freshly loaded object. Every getter reads
        /// through this field, so after a reload all properties reflect the new instance.
        /// </summary>
        private PositionExt position;
        /// <summary>
        /// Its Percentage scales monetary amounts, risk and share counts. Prices, Stop, Target,
        /// percentages and ratio fields bypass it.
        /// </summary>
        private IQuantityModifier quantityModifier;

        /// <summary>
        /// May be null; NetPLToEquity checks for that before dividing by its value.
        /// </summary>
        private readonly IEquity equity;
        private readonly AccountExt account;
        private readonly IPriceHistoryWorkingContext phwc;
        private readonly IPositionCalculationService posCalcService;
        private readonly IPositionDatabaseService positionDatabaseService;
        private readonly IAccountDatabaseService accountDatabaseService;
        private readonly IViewFactory viewFactory;
        private readonly IOptionsRiskCalculatorService optionsRiskCalculatorService;
        private readonly IPositionSnapshotService positionSnapshotService;
        private readonly ITradeDatabaseService tradeDatabaseService;
        private readonly IInstrumentDatabaseService instrumentDatabaseService;
        private readonly IStrategyAssigner strategyAssigner;
        private readonly ITradingPlanDatabaseService tradingPlanDatabaseService;
        private readonly ISettingsService settingsService;

        public PositionView(PositionExt position, IQuantityModifier quantityModifier, IEquity equity, AccountExt account, IPriceHistoryWorkingContext phwc, IPositionCalculationService posCalcService, IPositionDatabaseService positionDatabaseService, IAccountDatabaseService accountDatabaseService, IOptionsRiskCalculatorService optionsRiskCalculatorService, IPositionSnapshotService positionSnapshotService, ITradeDatabaseService tradeDatabaseService, IInstrumentDatabaseService instrumentDatabaseService, IStrategyAssigner strategyAssigner, ITradingPlanDatabaseService tradingPlanDatabaseService, ISettingsService settingsService, IViewFactory viewFactory)
        {
            this.position = position;
            this.quantityModifier = quantityModifier;

            this.equity = equity;
            this.account = account;
            this.phwc = phwc;
            this.posCalcService = posCalcService;
            this.positionDatabaseService = positionDatabaseService;
            this.accountDatabaseService = accountDatabaseService;
            this.optionsRiskCalculatorService = optionsRiskCalculatorService;
            this.positionSnapshotService = positionSnapshotService;
            this.tradeDatabaseService = tradeDatabaseService;
            this.instrumentDatabaseService = instrumentDatabaseService;
            this.strategyAssigner = strategyAssigner;
            this.tradingPlanDatabaseService = tradingPlanDatabaseService;
            this.viewFactory = viewFactory;
            this.settingsService = settingsService;
        }

        #region a

        [DataField("ID")]
        public long ID
        {
            get { return position.ID; }
        }

        #region Positions

        [DataField("Ticker")]
        public string Ticker
        {
            get
            {
                // For Xtra instruments the description serves as an editable display name and is
                // shown whenever it differs from the ticker. For every other instrument type the
                // ticker is returned.
                if (position.Instrument.Type == InstrumentType.Xtra && position.Instrument.Ticker != position.Instrument.Description)
                    return position.Instrument.Description;

                return position.Instrument.Ticker;
            }
            set
            {
                // Only Xtra instruments accept the edit; for other types the assigned value is
                // discarded. The text is stored in Description, not Ticker, and the instrument is
                // saved immediately.
                if (position.Instrument.Type == InstrumentType.Xtra)
                {
                    position.Instrument.Description = value;
                    instrumentDatabaseService.Update(position.Instrument);
                }
            }
        }

        /// <summary>
        /// Unlike Ticker, this always returns the raw description, whatever the instrument type.
        /// </summary>
        [DataField("ExchangeFieldNoDisplay")]
        public string Description
        {
            get { return position.Instrument.Description; }
        }

        [DataField("AveragePrice")]
        public decimal AveragePrice
        {
            get { return position.AverageOpenPrice; }
        }

        [DataField("AverageExitPrice")]
        public decimal? AverageClosePrice
        {
            get { return position.AverageClosePrice; }
        }

        [DataField("Commission", BusinessLogic.Currency)]
        public decimal Commission
        {
            // Scaled by the quantity modifier. For example, a commission of 10 with Percentage 0.5
            // reads as 5.
            get { return position.Commission * quantityModifier.Percentage; }
        }

        [DataField("CommInBase", BusinessLogic.Currency)]
        public decimal CommissionInBase
        {
            get { return position.CommissionInBase * quantityModifier.Percentage; }
        }

        [DataField("EntryDate", BusinessLogic.Date)]
        public DateTime? EntryDate
        {
            // Stored dates pass through DateUtil.OffsetDateTime with the general settings before
            // they are exposed. Every date property here uses that conversion except
            // ExpirationDate, which returns the instrument value as stored.
            get { return DateUtil.OffsetDateTime(position.StartDate, settingsService.GeneralSettings); }
        }

        [DataField("ExitDate", BusinessLogic.Date)]
        public DateTime? ExitDate
        {
            get { return DateUtil.OffsetDateTime(position.EndDate, settingsService.GeneralSettings); }
        }

        [DataField("DateLastTrade", BusinessLogic.Date)]
        public DateTime? LastTradeDate
        {
            get { return DateUtil.OffsetDateTime(position.LastTradeDate, settingsService.GeneralSettings); }
        }

        [DataField("LongOrShort")]
        public PositionDirection LongOrShort
        {
            get { return position.LongOrShort; }
        }

        [DataField("P/L", BusinessLogic.Currency)]
        public decimal Profit
        {
            // Profit and its base, net and offset variants are all scaled the same way. A
            // Percentage of 0.25 turns a stored 400 into 100.
            get { return position.Profit * quantityModifier.Percentage; }
        }

        [DataField("P/LInBase", BusinessLogic.Currency)]
        public decimal ProfitInBase
        {
            get { return position.ProfitInBase * quantityModifier.Percentage; }
        }

        [DataField("ProfitPercentage", BusinessLogic.Percent)]
        public decimal ProfitPercentage
        {
            get { return position.ProfitPercentage; }
        }

        [DataField("NetProfit", BusinessLogic.Currency)]
        public decimal NetProfit
        {
            get { return position.NetProfit * quantityModifier.Percentage; }
        }

        [DataField("NetProfitInBase", BusinessLogic.Currency)]
        public decimal NetProfitInBase
        {
            get { return position.NetProfitInBase * quantityModifier.Percentage; }
        }

        [DataField("Offset", BusinessLogic.Currency)]
        public decimal Offset
        {
            get { return position.Offset * quantityModifier.Percentage; }
        }

        [DataField("OffsetInBase", BusinessLogic.Currency)]
        public decimal OffsetInBase
        {
            get { return position.OffsetInBase * quantityModifier.Percentage; }
        }

        [DataField("PlannedStop", BusinessLogic.Currency)]
        public decimal? Stop
        {
            get { return position.Stop; }
        }

        [DataField("PlannedTarget", BusinessLogic.Currency)]
        public decimal? Target
        {
            get { return position.Target; }
        }

        [DataField("exp_date", BusinessLogic.Date)]
        public DateTime? ExpirationDate
        {
            get { return position.Instrument.ExpirationDate; }
        }

        [DataField("OptionType")]
        public OptionType OptionType
        {
            get { return position.Instrument.OptType; }
        }

        [DataField("InstrumentType")]
        public InstrumentType Type
        {
            get { return position.Instrument.Type; }
        }

        [DataField("PointValue")]
        public decimal? Points
        {
            get { return position.Points; }
        }

        [DataField("InstrumentUnderlyingSymbol")]
        public string UnderlyingSymbol
        {
            get { return position.Instrument.UnderlyingSymbol; }
        }

        [DataField("InstrumentStrike")]
        public decimal Strike
        {
            get { return position.Instrument.Strike; }
        }

        [DataField("InitialRisk", BusinessLogic.Currency)]
        public decimal? InitialRisk
        {
            get
            {
                // A missing initial risk stays null rather than becoming zero. A present value is
                // scaled like the other currency amounts, so 200 with Percentage 0.25 gives 50.
                var val = position.InitialRisk;
                var mod = quantityModifier.Percentage;

                if (!val.HasValue)
                    return null;

                return (val * mod);
            }
        }

        [DataField("InitialRiskPercent", BusinessLogic.Percent)]
        public decimal? InitialRiskPercent
        {
            get { return position.InitialRiskPercent; }
        }

        [DataField("CurrentRisk", BusinessLogic.Currency)]
        public decimal? CurrentRisk
        {
            get
            {
                // Same null handling and scaling as InitialRisk.
                var val = position.CurrentRisk;
                var mod = quantityModifier.Percentage;

                if (!val.HasValue)
                    return null;

                return (val * mod);
            }
        }

        [DataField("CurrentRiskPercent", BusinessLogic.Percent)]
        public decimal? CurrentRiskPercent
        {
            get { return position.CurrentRiskPercent; }
        }

        [DataField("RMultiple", BusinessLogic.Percent)]
        public decimal? RMultiple
        {
            get { return position.RMultiple; }
        }

        [DataField("RiskReward", BusinessLogic.Percent)]
        public decimal? RiskReward
        {
            get { return position.RiskReward; }
        }

        [DataField("AccountName")]
        public string AccountName
        {
            // Comes from the account given to the constructor. UpdatePosition does not replace it.
            get { return account.Name; }
        }

        [DataField("AccountID")]
        public long AccountID
        {
            get { return position.AccountID; }
        }

        public bool IsOpen
        {
            // Open means the position has no end date. IsClosed further down reads a separate flag
            // on the position, so the two are not tied together in this class.
            get { return !position.EndDate.HasValue; }
        }

        [DataField("TradeCurrency")]
        public string Currency
        {
            get { return position.Instrument.ISOCurrencySymbol; }
        }

        #region Scaling

        [DataField("Shares")]
        public decimal Shares
        {
            // Shares reads the position's Shares, while OpenShares reads ActualShares. Both are
            // multiplied by the same Percentage.
            get { return position.Shares * quantityModifier.Percentage; }
        }

        [DataField("OpenShares")]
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

        #endregion Scaling

        #endregion Positions

        #region Education

        [DataField("Tags")]
        public string TagsAsString
        {
            get { return string.Join(", ", position.TagsAsArray); }
            // Writes are discarded; TagsAsArray is the settable form.
            set { }
        }

        public string[] TagsAsArray
        {
            get { return position.TagsAsArray; }
            // Tags are never written to the position directly; the difference between the old and
            // new sets is applied to trade views. Example: position tags {A, B}, new value {B, C}.
            // C is unioned into the first trade's tags, A is stripped from every trade that
            // carries it, and B is left alone. First() throws InvalidOperationException when the
            // position has no trades.
            set
            {
                //Check which of the new tags in the array are not in the position tags
                var newPositionTags = value.Except(position.TagsAsArray).ToArray();
                //Select the first trade (normally the entry trade)
                var firstTrade = this.Trades.First();

                //Set the new position tags to the entry trade
                firstTrade.TagsAsArray = firstTrade.TagsAsArray.Union(newPositionTags).ToArray();

                //Check which of the tags of the position need to be removed
                var removedPositionTags = position.TagsAsArray.Except(value).ToArray();
                if (removedPositionTags.Any())
                {
                    // Trades is read again here, which calls the view factory a second time
                    // instead of reusing the list from the first-trade step.
                    foreach (var trade in Trades)
                    {
                        var tagsToRemove = new List<string>();
                        foreach (var tag in removedPositionTags)
                            if (trade.TagsAsArray.Contains(tag))
                                tagsToRemove.Add(tag);

                        // Trades carrying none of the removed tags are skipped, so their
                        // TagsAsArray setter is not invoked.
                        if (tagsToRemove.Any())
                        {
                            trade.TagsAsArray = trade.TagsAsArray.Except(tagsToRemove).ToArray();
                        }
                    }
                }
            }
        }

        [DataField("Trades")]
        public BindingList<PTradeView> Trades
        {
            get
            {
                // Not cached. Each read asks the view factory for a new list over the current
                // position's trades and passes this view's quantity modifier along.
                return viewFactory.CreatePTradeViewBindingList(position.Trades, quantityModifier);
            }
        }

        [DataField("TradingPlan")]
        public string TradingPlan
        {
            get
            {
                // Looked up by the position's open trade ID on every read; an empty string stands
                // for "no plan". The setter below discards values, and UpdateTradingPlan only
                // announces that the text may have changed.
                var tradingPlan = tradingPlanDatabaseService.GeTradingPlanByOpenTradeId(OpenTradeID);
                if (tradingPlan != null)
                {
                    return tradingPlan.Name;
                }

                return "";
            }
            set
            {
            }
        }

        /// <summary>
        /// Fixed at one per row. WinRate below is likewise either 0 or 1.
        /// </summary>
        public int Positions => 1;

        public decimal WinRate
        {
            get
            {
                // Only a strictly positive base net profit counts as a win; break-even and losses
                // both give 0.
                return (NetProfitInBase <= 0) ? 0m : 1m;
            }
        }

        [DataField("StrategyFieldNoDisplay")]
        public string SpreadType
        {
            get
            {
                return GetSpreadType(position, strategyAssigner);
            }
            // A user text is stored only when it differs from the name derived from the
            // instrument's spread type. Selecting the derived name again clears SpreadField.
            set
            {
                // With a NotApplicable spread type there is no derived name to compare against, so
                // any value, including an empty one, is stored as is.
                if (position.Instrument.SpreadType_ == PriraTor.Common.SpreadType.NotApplicable)
                    position.SpreadField = value;
                else
                {
                    // Example: if the assigner names the spread X and the user picks X,
                    // SpreadField is cleared and GetSpreadType falls back to X. Typing Y stores Y,
                    // which then takes precedence on every read.
                    if (strategyAssigner.GetStrategyName(position.Instrument.SpreadType_) != value)
                        position.SpreadField = value;
                    else
                        position.SpreadField = string.Empty;
                }
            }
        }

        public decimal CommissionPerProfit
        {
            get
            {
                // Zero profit returns 0 instead of dividing by zero. Both operands carry the same
                // Percentage, so the ratio does not depend on the modifier: commission 5 over
                // profit 50 gives 0.1 at any nonzero Percentage.
                if (Profit != 0)
                {
                    return Commission / Profit;
                }
                return 0;
            }
        }

        public decimal CommissionPerProfitInBase
        {
            get
            {
                if (ProfitInBase != 0)
                {
                    // Same guard and scale independence as CommissionPerProfit, using
                    // base-currency amounts.
                    return CommissionInBase / ProfitInBase;
                }
                return 0;
            }
        }

        [DataField("StartDate", BusinessLogic.Date)]
        public DateTime StartDate
        {
            // Same source and conversion as EntryDate, but typed as a non-nullable DateTime.
            get { return DateUtil.OffsetDateTime(position.StartDate, settingsService.GeneralSettings); }
        }

        [DataField("EndDate", BusinessLogic.Date)]
        public DateTime? EndDate
        {
            get { return DateUtil.OffsetDateTime(position.EndDate, settingsService.GeneralSettings); }
        }

        public bool IsClosed
        {
            get { return position.IsClosed; }
        }

        [DataField("MAEPosition", BusinessLogic.Currency)]
        public decimal? MAE
        {
            get
            {
                return position.MAE;
            }
            set
            {
                // Setting either MAE or MFE also sets MAE_MFE_Finished and saves the whole
                // position at once. No notification is raised here; UpdateMaeMfe raises it after a
                // reload.
                position.MAE = value;
                position.MAE_MFE_Finished = true;
                positionDatabaseService.Update(position);
            }
        }

        [DataField("MFEPosition", BusinessLogic.Currency)]
        public decimal? MFE
        {
            get
            {
                return position.MFE;
            }
            set
            {
                position.MFE = value;
                position.MAE_MFE_Finished = true;
                positionDatabaseService.Update(position);
            }
        }

        [DataField("CashTransactions")]
        public BindingList<CashTransactionsView> CashTransactions
        {
            get { return viewFactory.CreateCashTransactionsViewBindingList(position.CashTransactions); }
        }

        [DataField("Orders")]
        public BindingList<OrderView> Orders
        {
            // The instrument is passed along with the orders so the order views can use it.
            get { return viewFactory.CreateOrderViewBindingList(position.Orders, position.Instrument); }
        }

        [DataField("Legs")]
        public BindingList<LegsView> Legs
        {
            // Regenerated from this view and the account on every read.
            get { return viewFactory.GenerateLegs(account, this, quantityModifier, false); }
        }

        public BindingList<PositionChartBadge> PnLChart
        {
            get
            {
                // A new RunningPnL is built and run on every read, so repeated reads repeat the
                // calculation. The list holds a single badge tagged with the instrument's
                // currency.
                var runningPnL = new RunningPnL(phwc, positionSnapshotService, tradeDatabaseService, settingsService);
                return new BindingList<PositionChartBadge>
                {
                    new PositionChartBadge
                    {
                        Data = runningPnL.Calculate(position, account, quantityModifier),
                        Currency = position.Instrument.ISOCurrencySymbol
                    }
                };
            }
        }

        public BindingList<PayoffDiagramBadge> PayoffDiagram
        {
            get
            {
                return new BindingList<PayoffDiagramBadge>
                {
                    new PayoffDiagramBadge
                    {
                        // Reads the current position through the Position property. The returned
                        // curve points are materialized into an array.
                        Data = optionsRiskCalculatorService.GetPnLCurve(Position).ToArray(),
                        Currency = position.Instrument.ISOCurrencySymbol
                    }
                };
            }
        }

        public BindingList<PortfolioView> Portfolios
        {
            // Virtual positions are looked up by open trade ID on each read.
            get { return viewFactory.CreatePortfolioViewBindingList(accountDatabaseService.LoadVirtualPositionByOpenTradeID(position.OpenTradeID)); }
        }

        #endregion Education

        #endregion a

        #region GRIDVIEW INTERNAL MEMBERS

        public InstrumentExt Instrument { get { return position.Instrument; } }
        public PositionExt Position { get { return position; } }

        #endregion GRIDVIEW INTERNAL MEMBERS

        public InstrumentExt GetInstrument()
        {
            return position.Instrument;
        }

        public long OpenTradeID
        {
            get { return position.OpenTradeID; }
        }

        /// <summary>
        /// The equity ratio is computed only when equity is supplied with a nonzero value and base
        /// profit is nonzero.
        /// Otherwise the value stored on the position is returned.
        /// </summary>
        public decimal? NetPLToEquity
        {
            get
            {
                // Example: NetProfitInBase 500 against equity 10,000 gives 0.05. Because
                // NetProfitInBase is scaled, a Percentage of 0.5 halves the result to 0.025, while
                // the stored fallback below is returned unscaled.
                if (equity != null && equity.Value != 0 && ProfitInBase != 0)
                {
                    return NetProfitInBase / equity.Value;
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
            // The calculation service runs on the in-memory position before the save, so whatever
            // it changes there is persisted. No PropertyChanged is raised, so bound views see the
            // changes only when they read again.
            posCalcService.OrdersChanged(position);
            positionDatabaseService.Update(position);
        }

        public void UpdateMaeMfe()
        {
            // The reload must come first, so that handlers reading MAE and MFE in response to the
            // events get the database values.
            UpdatePosition();

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MAE"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MFE"));
        }

        /// <summary>
        /// Update Position data from the database.
        /// </summary>
        private void UpdatePosition()
        {
            // Replaces the wrapped object rather than copying into it. A caller still holding the
            // earlier PositionExt from GetPosition or Position keeps that old instance.
            position = positionDatabaseService.Load(position.ID);
        }

        public void UpdateRiskNumbers()
        {
            // Reloads first, then announces only the four risk properties. Other fields of the
            // reloaded object may differ too, but they are not announced.
            UpdatePosition();

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentRisk"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentRiskPercent"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("InitialRisk"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("InitialRiskPercent"));
        }

        public void UpdateSpreadType()
        {
            // Raises only the notification; the text is recomputed by GetSpreadType when the
            // binding reads SpreadType again.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SpreadType)));
        }

        public void UpdateTradingPlan()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TradingPlan)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Static, needing only a position and an assigner. Order of precedence: a non-empty
        /// SpreadField wins; then NotApplicable maps to a resource text and NotAssigned to an empty
        /// string; any other spread type gets the assigner's strategy name.
        /// </summary>
        public static string GetSpreadType(PositionExt position, IStrategyAssigner strategyAssigner)
        {
            if (!string.IsNullOrEmpty(position.SpreadField))
                return position.SpreadField;

            if (position.Instrument.SpreadType_ == PriraTor.Common.SpreadType.NotApplicable)
                return Resources.TXTStrategyNotApplicable;

            if (position.Instrument.SpreadType_ == PriraTor.Common.SpreadType.NotAssigned)
                return string.Empty;

            return strategyAssigner.GetStrategyName(position.Instrument.SpreadType_);
            
        }
        /// <summary>
        /// base(t) wraps the supplied list instead of copying it, so edits through the binding list
        /// reach t. With AllowNew false, AddNew throws instead of creating rows.
        /// </summary>
        public class IPositionBindingList : BindingList<IPositionView>
        {
            public IPositionBindingList(System.Collections.Generic.IList<IPositionView> t) : base(t)
            {
                this.AllowNew = false;
            }
        }
    }
}
