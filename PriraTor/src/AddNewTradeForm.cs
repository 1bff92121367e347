/*
 * Dialog that records one trade for a chosen instrument and account and, for opening trades,
 * optional stop and target orders. A caller builds it with its services and must then call one
 * Setup overload, which builds the controls, fills the defaults and sets the validation rules.
 * From there the edit handlers keep price, exchange rate, risk and reward in step. Exchange rates
 * and last prices are looked up on thread-pool threads and written back through
 * AppState.InvokeOnUi. On OK the trade is saved, positions are repartitioned, and the stop and
 * limit orders are created in the background.
 */
using System;
using System.Linq;
using System.Threading;
using PriraTor.Framework.DbServices;


public sealed partial class AddNewTradeForm : DevExpress.XtraEditors.XtraForm {
    
    /// <summary>
    /// Held open with true while Setup fills the controls; the edit handlers return early when
    /// Current is set, so the values Setup writes set off no price, rate or stop lookups.
    /// </summary>
    private readonly PriraTor.Utils.Scope<bool> updatingEdits = new PriraTor.Utils.Scope<bool>();
    
    /// <summary>
    /// Account given by Setup(TradeView); SetControlValues picks it over the master account as the
    /// default.
    /// </summary>
    private PriraTor.Framework.ModelExtension.AccountExt currentAccount;
    
    /// <summary>
    /// Instrument taken from Setup or the instrument lookup. When Setup gives one, the lookup is
    /// locked to it. Ensure, LoadLastPrice and the date handler all read it.
    /// </summary>
    private PriraTor.Framework.ModelExtension.InstrumentExt currentInstrument;
    
    /// <summary>
    /// Open trade ID passed to tradeService.Create on OK; set only by Setup(IPositionView),
    /// otherwise null.
    /// </summary>
    private System.Nullable<long> openTradeId;
    
    /// <summary>
    /// Entry date of the position being closed; SetControlValues uses it to default the trade date.
    /// </summary>
    private System.Nullable<System.DateTime> entryDate;
    
    /// <summary>
    /// Chosen mode. Only BUY shows the stop and target group and the calculate checkbox.
    /// </summary>
    private AddNewTradeForm.FormMode type;
    
    /// <summary>
    /// BUY opens a new trade (New, AddNewSpecificOne), CLOSE closes an open position (Close, CreateNonSpreadExitTrade).
    /// </summary>
    public enum FormMode { BUY, CLOSE, Duplicate, New = BUY, AddNewSpecificOne = BUY, Close = CLOSE, CreateNonSpreadExitTrade = CLOSE }
    
    private string exchange;
    
    /// <summary>
    /// Default price from the position's or trade's first trade, shown in G29 format.
    /// </summary>
    private System.Nullable<decimal> price;
    
    /// <summary>
    /// Default share count; set only when closing a position.
    /// </summary>
    private System.Nullable<decimal> shares;
    
    /// <summary>
    /// Price history source; also locked by LoadLastPrice and the date handler so their closest-bar
    /// lookups never run at the same time.
    /// </summary>
    private readonly PriraTor.ServiceModel.IPriceHistoryWorkingContext service;
    
    /// <summary>
    /// One CurrencyRateService per account, made on first use by GetCurrencyRateProgramQuery;
    /// reached from pool threads, so it is accessed only under a lock on itself.
    /// </summary>
    private System.Collections.Generic.Dictionary<PriraTor.Framework.ModelExtension.AccountExt, PriraTor.ServiceModel.CurrencyRateService> currencyRateProgramQueries = new System.Collections.Generic.Dictionary<PriraTor.Framework.ModelExtension.AccountExt, PriraTor.ServiceModel.CurrencyRateService>();
    
    private readonly PriraTor.Framework.ServiceModel.IPositionCalculationService serviceModel;
    
    private readonly PriraTor.Framework.PositionAssignment.IPositionAssignmentService assigmentServiceModel;
    
    private readonly PriraTor.Database.Extensibility.Services.IInstrumentDatabaseService instrumentDatabaseService;
    
    private readonly PriraTor.Database.Extensibility.Services.IAccountDatabaseService dataSource;
    
    private readonly PriraTor.Framework.DbServices.ITradeDatabaseService tradeService;
    
    private readonly PriraTor.Framework.DbServices.IOrderDatabaseService orderService;
    
    private readonly PriraTor.View.IViewFactory viewFactory;
    
    private readonly PriraTor.Framework.ServiceModel.ICurrencyRateSeachService currencyRateSearch;
    
    private readonly PriraTor.Framework.DbServices.ICurrencyRateDatabaseService currencyRateService;
    
    private readonly PriraTor.ServiceModel.ISettingsService settingsService;
    
    private readonly PriraTor.ServiceModel.IUpdateService updateService;
    
    private readonly PriraTor.Common.Services.ICurrencyRateDownloader currencyRateDownloader;

    /// <summary>
    /// Only stores the services. No controls exist yet, since InitializeComponent runs inside
    /// DataBind, called from Setup.
    /// </summary>
    public AddNewTradeForm(PriraTor.Framework.ServiceModel.IPositionCalculationService serviceModel, PriraTor.Framework.PositionAssignment.IPositionAssignmentService assigmentServiceModel, PriraTor.Database.Extensibility.Services.IInstrumentDatabaseService instrumentDatabaseService, PriraTor.Database.Extensibility.Services.IAccountDatabaseService dataSource, PriraTor.View.IViewFactory viewFactory, PriraTor.Framework.DbServices.IOrderDatabaseService orderService, PriraTor.ServiceModel.IPriceHistoryWorkingContext service, PriraTor.Framework.ServiceModel.ICurrencyRateSeachService currencyRateSearch, PriraTor.Framework.DbServices.ICurrencyRateDatabaseService currencyRateService, PriraTor.Framework.DbServices.ITradeDatabaseService tradeService, PriraTor.ServiceModel.ISettingsService settingsService, PriraTor.ServiceModel.IUpdateService updateService, PriraTor.Common.Services.ICurrencyRateDownloader currencyRateDownloader) {
        this.serviceModel = serviceModel;
        this.assigmentServiceModel = assigmentServiceModel;
        this.instrumentDatabaseService = instrumentDatabaseService;
        this.dataSource = dataSource;
        this.tradeService = tradeService;
        this.orderService = orderService;
        this.currencyRateService = currencyRateService;
        this.viewFactory = viewFactory;
        this.settingsService = settingsService;
        this.service = service;
        this.currencyRateSearch = currencyRateSearch;
        this.updateService = updateService;
        this.currencyRateDownloader = currencyRateDownloader;
    }
    
    /// <summary>
    /// Fills defaults from an open position: its instrument, ID, entry date, and the exchange and
    /// price of its first trade. In CLOSE mode shares default to minus the open shares, so 100 open
    /// shares give -100. A null position leaves every default empty.
    /// </summary>
    public void Setup(AddNewTradeForm.FormMode type, PriraTor.View.IPositionView openTrade) {
        using (this.updatingEdits.CreateNewScope(true)) {
            if ((openTrade != null)) {
                this.currentInstrument = openTrade.GetInstrument();
                this.openTradeId = new System.Nullable<long>(openTrade.OpenTradeID);
                this.entryDate = new System.Nullable<System.DateTime>(openTrade.EntryDate.Value);
                this.exchange = openTrade.Trades[0].Exchange;
                this.price = new System.Nullable<decimal>(openTrade.Trades[0].Price);
                if ((type == AddNewTradeForm.FormMode.CLOSE)) {
                    this.shares = new System.Nullable<decimal>((-1 * openTrade.OpenShares));
                }
            }
            this.type = type;
            this.DataBind();
        }
    }
    
    /// <summary>
    /// Fills defaults from an existing trade, and loads its account so that account, not the
    /// master, becomes the default choice.
    /// </summary>
    public void Setup(AddNewTradeForm.FormMode type, PriraTor.View.TradeView trade) {
        using (this.updatingEdits.CreateNewScope(true)) {
            if ((trade != null)) {
                this.currentInstrument = trade.GetTrade().Instrument;
                this.exchange = trade.Exchange;
                this.price = new System.Nullable<decimal>(trade.Price);
                this.currentAccount = this.dataSource.Load(trade.GetTrade().AccountID);
            }
            this.type = type;
            this.DataBind();
        }
    }
    
    /// <summary>
    /// Fills only the instrument; a null view leaves the instrument lookup free to choose.
    /// </summary>
    public void Setup(AddNewTradeForm.FormMode type, PriraTor.View.InstrumentView instrumentView) {
        using (this.updatingEdits.CreateNewScope(true)) {
            if ((instrumentView != null)) {
                this.currentInstrument = instrumentView.GetInstrument();
            }
            this.type = type;
            this.DataBind();
        }
    }
    
    /// <summary>
    /// Order matters: controls must exist before values go in, and the rules must be set before
    /// UpdateControls runs the validators that enable OK. Each Setup overload lands here, so each
    /// call runs InitializeComponent.
    /// </summary>
    private void DataBind() {
        this.InitializeComponent();
        this.SetControlValues();
        this.SetupControlsValidationRules();
        this.UpdateControls();
        if ((this.type == AddNewTradeForm.FormMode.BUY)) {
            this.layoutControlGroup2.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
            this.checkEditCalculateStop.Visible = true;
        }
        else {
            this.layoutControlGroup2.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            this.checkEditCalculateStop.Visible = false;
        }
    }
    
    /// <summary>
    /// Commission starts at 0 so its required rule passes at once.
    /// </summary>
    private void SetControlValues() {
        this.textEditCommission.EditValue = "0";
        if ((this.currentInstrument != null)) {
            // A known instrument fixes the lookup, so the trade cannot be moved to another
            // instrument.
            this.gridLookUpEdit1.EditValue = this.currentInstrument.ID;
            this.gridLookUpEdit1.Enabled = false;
        }
        if (this.entryDate.HasValue) {
            // The default trade date is one hour after entry, so an entry at 09:30 gives 10:30;
            // with no entry date it is the current time.
            this.dateEditTradeDate.EditValue = this.entryDate.Value.AddHours(1);
        }
        else {
            this.dateEditTradeDate.EditValue = System.DateTime.Now;
        }
        if (this.price.HasValue) {
            // G29 drops trailing zeros: 12.5000 shows as 12.5.
            this.textEditPrice.EditValue = this.price.Value.ToString("G29");
        }
        if (this.shares.HasValue) {
            this.textEditShares.EditValue = this.shares.Value.ToString("G29");
        }
        // The trade's account, or else the master account, is the default choice. A matching
        // instrument currency fixes the rate at 1; otherwise a rate lookup is queued.
        PriraTor.Framework.ModelExtension.AccountExt defaultAccount = (this.currentAccount ?? this.dataSource.MasterAccount());
        if ((defaultAccount != null)) {
            this.gridLookUpEdit2.EditValue = defaultAccount.ID;
            if (((this.currentInstrument != null) 
                        && (defaultAccount.BaseCurrency == this.currentInstrument.ISOCurrencySymbol))) {
                this.textEditExchangeRate.EditValue = "1";
                this.textEditExchangeRate.Enabled = false;
            }
            else {
                this.Ensure(defaultAccount);
            }
        }
    }
    
    /// <summary>
    /// dxValidationProvider1 holds the rules that always gate OK: instrument, date, price,
    /// commission, shares and exchange rate. validationProvider2 holds the stop and target rules,
    /// which read the price and shares edits and count only while the calculate checkbox is
    /// checked.
    /// </summary>
    private void SetupControlsValidationRules() {
        DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule conditionValidationRule = new DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule();
        conditionValidationRule.ConditionOperator = DevExpress.XtraEditors.DXErrorProvider.ConditionOperator.IsNotBlank;
        conditionValidationRule.ErrorText = StringResources.GetVrSelectAnInstrument();
        this.dxValidationProvider1.SetValidationRule(this.gridLookUpEdit1, conditionValidationRule);
        DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule conditionValidationRule2 = new DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule();
        conditionValidationRule2.ConditionOperator = DevExpress.XtraEditors.DXErrorProvider.ConditionOperator.IsNotBlank;
        conditionValidationRule2.ErrorText = StringResources.GetVrSelectDateTime();
        this.dxValidationProvider1.SetValidationRule(this.dateEditTradeDate, conditionValidationRule2);
        PriceValidationRule priceValidationRule = new PriceValidationRule();
        priceValidationRule.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
        this.dxValidationProvider1.SetValidationRule(this.textEditPrice, priceValidationRule);
        RequiredValidationRule commissionValidationRule = new RequiredValidationRule();
        commissionValidationRule.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
        this.dxValidationProvider1.SetValidationRule(this.textEditCommission, commissionValidationRule);
        RequiredValidationRule sharesValidationRule = new RequiredValidationRule();
        this.dxValidationProvider1.SetValidationRule(this.textEditShares, sharesValidationRule);
        RequiredValidationRule exchangeRateValidationRule = new RequiredValidationRule();
        this.dxValidationProvider1.SetValidationRule(this.textEditExchangeRate, exchangeRateValidationRule);
        PriceSharesValidationRule stopValidationRule = new PriceSharesValidationRule(this.textEditPrice, this.textEditShares, PriceSharesValidationRule.PriceSharesCheck.Stop);
        this.validationProvider2.SetValidationRule(this.textEditStop, stopValidationRule);
        PriceSharesValidationRule targetValidationRule = new PriceSharesValidationRule(this.textEditPrice, this.textEditShares, PriceSharesValidationRule.PriceSharesCheck.Target);
        this.validationProvider2.SetValidationRule(this.textEditTarget, targetValidationRule);
    }
    
    /// <summary>
    /// Runs after each edit change. Unchecking the checkbox disables and blanks the four stop and
    /// target fields, so ButtonOkOnClick's later parse of them fails and no orders are made.
    /// </summary>
    private void UpdateControls() {
        this.buttonOk.Enabled = (this.dxValidationProvider1.Validate() && (this.checkEditCalculateStop.Checked ? this.validationProvider2.Validate() : true));
        this.textEditStop.Enabled = this.checkEditCalculateStop.Checked;
        this.textEditTarget.Enabled = this.checkEditCalculateStop.Checked;
        this.textEditRisk.Enabled = this.checkEditCalculateStop.Checked;
        this.textEditRR.Enabled = this.checkEditCalculateStop.Checked;
        if ((this.checkEditCalculateStop.Checked == false)) {
            this.textEditStop.EditValue = "";
            this.textEditTarget.EditValue = "";
            this.textEditRisk.EditValue = "";
            this.textEditRR.EditValue = "";
        }
    }
    
    /// <summary>
    /// Recomputes risk and reward from typed stop and target values. It needs a numeric instrument
    /// ID (a string value is lookup text, not an ID), the checkbox checked, all four fields
    /// parsing, and nonzero stop and target; otherwise it changes nothing.
    /// </summary>
    private void CalculateRiskRewards() {
        if (((this.gridLookUpEdit1.EditValue == null) 
                    || (this.gridLookUpEdit1.EditValue is string))) {
            return;
        }
        if ((this.checkEditCalculateStop.Checked == false)) {
            return;
        }
        decimal shareCount;
        decimal entryPrice;
        decimal stop;
        decimal target;
        if ((((decimal.TryParse(((string)(this.textEditShares.EditValue)), out shareCount) 
                    && decimal.TryParse(((string)(this.textEditPrice.EditValue)), out entryPrice)) 
                    && (decimal.TryParse(((string)(this.textEditStop.EditValue)), out stop) 
                    && decimal.TryParse(((string)(this.textEditTarget.EditValue)), out target))) 
                    && ((stop != 0) && (target != 0)))) {
            // Loads the instrument for its Multiplier, which scales per-unit moves into money.
            PriraTor.Framework.ModelExtension.InstrumentExt instrument = this.instrumentDatabaseService.Load(((long)(this.gridLookUpEdit1.EditValue)));
            // For 100 shares bought at 50, stop 48, target 56 and multiplier 1: risk = 200, reward
            // = 600. A short's negative share count keeps both positive when stop is above and
            // target below entry.
            decimal risk = (((entryPrice - stop) * shareCount) * instrument.Multiplier);
            decimal reward = (((target - entryPrice) * shareCount) * instrument.Multiplier);
            this.textEditStop.EditValue = stop.ToString("G29");
            this.textEditTarget.EditValue = target.ToString("G29");
            this.textEditRisk.EditValue = risk.ToString("G29");
            if ((risk != 0)) {
                // Reward per unit of risk, rounded to three places: 600 / 200 = 3; 100 / 30 =
                // 3.333. Skipped when risk is 0, as at stop equal to entry.
                this.textEditRR.EditValue = System.Math.Round((reward / risk), 3).ToString("G29");
            }
        }
    }
    
    /// <summary>
    /// Suggests a stop and target from price and shares: 1% against the trade for the stop and 2%
    /// with it for the target. Zero shares leave both 0, so nothing is written.
    /// </summary>
    private void FillinStopTarget() {
        if ((this.checkEditCalculateStop.Checked == false)) {
            return;
        }
        decimal shareCount;
        decimal entryPrice;
        decimal stop;
        decimal target;
        decimal risk;
        decimal reward;
        shareCount = 0;
        stop = 0;
        target = 0;
        risk = 0;
        reward = 0;
        entryPrice = 0;
        if (((decimal.TryParse(((string)(this.textEditShares.EditValue)), out shareCount) && decimal.TryParse(((string)(this.textEditPrice.EditValue)), out entryPrice)) 
                    && ((this.gridLookUpEdit1.EditValue != null) 
                    && (this.gridLookUpEdit1.EditValue is string) == false))) {
            var instrument = this.instrumentDatabaseService.Load(((long)(this.gridLookUpEdit1.EditValue)));
            if ((shareCount > 0)) {
                // The decimal constructor with scale 2 gives 0.99 and 1.02. For 100 shares at 50
                // and multiplier 1: stop 49.5, target 51, risk 50, reward 100, R/R 2.
                stop = (entryPrice * new decimal(99, 0, 0, false, 2));
                target = (entryPrice * new decimal(102, 0, 0, false, 2));
            }
            else if ((shareCount < 0)) {
                // For a short, 1.01 and 0.98 apply. For -100 shares at 50: stop 50.5, target 49,
                // risk (50-50.5)*-100 = 50, reward 100, R/R 2.
                stop = (entryPrice * new decimal(101, 0, 0, false, 2));
                target = (entryPrice * new decimal(98, 0, 0, false, 2));
            }
            if (((stop == 0) == false) 
                        && ((target == 0) == false)) {
                risk = (((entryPrice - stop) 
                            * (shareCount * instrument.Multiplier)));
                reward = (((target - entryPrice) 
                            * (shareCount * instrument.Multiplier)));
                // These writes raise TextBoxEditValueChanged with the Stop and Target tags, which
                // reach CalculateRiskRewards.
                this.textEditStop.EditValue = stop.ToString("G29");
                this.textEditTarget.EditValue = target.ToString("G29");
                this.textEditRisk.EditValue = risk.ToString("G29");
                if ((risk != 0)) {
                    this.textEditRR.EditValue = (reward / risk).ToString("G29");
                }
            }
        }
    }
    
    /// <summary>
    /// Runs before the OK button's DialogResult closes the form, so the trade is saved first. The
    /// lookup, date and numeric edits are cast and parsed as they stand; the validation rules that
    /// enable OK are what keep them well-formed.
    /// </summary>
    private void ButtonOkOnClick(object sender, System.EventArgs e) {
        this.currentInstrument = this.instrumentDatabaseService.Load(((long)(this.gridLookUpEdit1.EditValue)));
        if ((this.currentInstrument == null)) {
            throw new System.NotSupportedException("Instrument lookup must have a value");
        }
        System.DateTime tradeDate = ((System.DateTime)(this.dateEditTradeDate.EditValue));
        string exchangeName = (this.textEditExchange.EditValue as string);
        if ((exchangeName == null)) {
            exchangeName = "";
        }
        // Commission is stored as minus its absolute value, so 5 and -5 both become -5; a new GUID
        // string is passed, and openTradeId is non-null only for a position Setup.
        PriraTor.Framework.ModelExtension.TradeExt trade = this.tradeService.Create(decimal.Parse(((string)(this.textEditShares.EditValue))), decimal.Parse(((string)(this.textEditPrice.EditValue))), tradeDate, System.Guid.NewGuid().ToString(), (-1 * System.Math.Abs(decimal.Parse(((string)(this.textEditCommission.EditValue))))), exchangeName, this.currentInstrument, ((long)(this.gridLookUpEdit2.EditValue)), 0, decimal.Parse(((string)(this.textEditExchangeRate.EditValue))), this.openTradeId);
        // An enabled rate field means the currencies differ and the user's rate applies. The rate
        // is stored for the trade date, currency and account; when disabled it is the fixed 1 and
        // is not stored.
        if (this.textEditExchangeRate.Enabled) {
            this.currencyRateService.Ensure(tradeDate, this.currentInstrument.ISOCurrencySymbol, ((long)(this.gridLookUpEdit2.EditValue)), decimal.Parse(((string)(this.textEditExchangeRate.EditValue))));
        }
        // Positions are rebuilt before orders are made, because the background step finds the new
        // position by matching its OpenTradeID to the new trade.
        this.assigmentServiceModel.RepartitionPositions(this.currentInstrument);
        this.updateService.RaiseTradesChanged();
        // Off the UI thread, makes one stop order and one limit order, each one minute after the
        // trade date, for each matching position whose stop or target field parses; blank fields
        // make none. Any exception is reported, not thrown.
        ThreadPool.QueueUserWorkItem((object state) => {
            try {
                foreach (PriraTor.Framework.ModelExtension.PositionExt position in this.currentInstrument.Positions) {
                    if ((position.OpenTradeID != trade.ID)) {
                        continue;
                    }
                    decimal stop;
                    if (decimal.TryParse(((string)(this.textEditStop.EditValue)), out stop)) {
                        this.orderService.Create(stop, tradeDate.AddMinutes(1), null, new System.Nullable<long>(position.OpenTradeID), PriraTor.Common.OrdrType.Stop, this.currentInstrument.ID, ((long)(this.gridLookUpEdit2.EditValue)));
                    }
                    decimal target;
                    if (decimal.TryParse(((string)(this.textEditTarget.EditValue)), out target)) {
                        this.orderService.Create(target, tradeDate.AddMinutes(1), null, new System.Nullable<long>(position.OpenTradeID), PriraTor.Common.OrdrType.Limit, this.currentInstrument.ID, ((long)(this.gridLookUpEdit2.EditValue)));
                    }
                    this.updateService.RaiseOrdersChanged(true);
                }
            }
            catch (System.Exception ex) {
                UiFeedbackHost.ShowExceptionReport(ex);
            }
        });
    }
    
    /// <summary>
    /// Replaces the designer's typed binding sources with the real instruments and non-virtual
    /// accounts when the form loads.
    /// </summary>
    private void DynamicInstrumentRelatedLookUp_Load(object sender, System.EventArgs e) {
        this.gridLookUpEdit1.Properties.DataSource = viewFactory.CreateInstrumentViewBindingList(this.instrumentDatabaseService.GetAll());
        this.gridLookUpEdit2.Properties.DataSource = this.viewFactory.CreateAccountView(this.dataSource.GetAllNonVirtual()).ToArray();
    }
    
    /// <summary>
    /// Shared by the date, price, shares, commission, rate, stop and target edits; DateEdit derives
    /// from TextEdit, so the cast also covers the date. The Tag picks the work: Stop or Target
    /// recompute risk, Price or Shares suggest a stop and target, Date fetches a price and a rate.
    /// Commission and rate have no Tag and only refresh the controls.
    /// </summary>
    private async void TextBoxEditValueChanged(object sender, System.EventArgs e) {
        PriraTor.Framework.ModelExtension.AccountExt account = null;
        // The account is read before the scope check, and only when the lookup holds a numeric ID.
        if ((this.gridLookUpEdit2.EditValue is long)) {
            account = this.dataSource.Load((long)(this.gridLookUpEdit2.EditValue));
        }
        if (this.updatingEdits.Current) {
            return;
        }
        DevExpress.XtraEditors.TextEdit textBox = (sender as DevExpress.XtraEditors.TextEdit);
        if ((textBox != null)) {
            if ((((string)(textBox.Tag) == "Stop") 
                        || ((string)(textBox.Tag) == "Target"))) {
                this.CalculateRiskRewards();
            }
        }
        if ((textBox != null)) {
            if (((string)(textBox.Tag) == "Price") 
                        || ((string)(textBox.Tag) == "Shares")) {
                this.FillinStopTarget();
            }
        }
        if (((textBox != null) 
                    && ((this.currentInstrument != null) && (string)(textBox.Tag) == "Date"))) {
            PriraTor.Common.IPriceHistory interval = null;
            // The closest daily bar to the new date is looked up on a pool thread under the
            // service lock; after the await the code is back on the UI thread, so writing the
            // price is allowed. That write raises this handler again with the Price tag.
            await System.Threading.Tasks.Task.Factory.StartNew(() => {
                lock (service) {
                    try {
                        if ((this.dateEditTradeDate.EditValue != null)) {
                            interval = service.GetClosestDate(this.currentInstrument.ID, PriraTor.Common.BarSize.Daily, ((System.DateTime)(this.dateEditTradeDate.EditValue)));
                        }
                    }
                    catch (System.Exception ex) {
                        UiFeedbackHost.ShowExceptionReport(ex);
                    }
                }
            });
            if ((interval != null)) {
                if (interval.Close.HasValue) {
                    this.textEditPrice.EditValue = interval.Close.Value.ToString("G29");
                }
            }
            // Rates depend on the date, so a new one is looked up for the chosen date when the
            // field is editable.
            this.Ensure(account);
        }
        this.UpdateControls();
    }
    
    /// <summary>
    /// Runs when the user picks an instrument. A null or string value means no row is chosen, and a
    /// failed load is ignored.
    /// </summary>
    private void gridLookUpEdit1_EditValueChanged(object sender, System.EventArgs e) {
        if (this.updatingEdits.Current) {
            return;
        }
        if (((this.gridLookUpEdit1.EditValue == null) 
                    || (this.gridLookUpEdit1.EditValue is string))) {
            return;
        }
        try {
            this.currentInstrument = this.instrumentDatabaseService.Load(((long)(this.gridLookUpEdit1.EditValue)));
        }
        catch {
            return;
        }
        if ((this.currentInstrument != null)) {
            PriraTor.Framework.ModelExtension.AccountExt account = null;
            if ((this.gridLookUpEdit2.EditValue is long)) {
                account = this.dataSource.Load(((long)(this.gridLookUpEdit2.EditValue)));
            }
            // Same-currency pairs fix the rate at 1 and lock the field; otherwise it is unlocked,
            // and Ensure only looks up a rate while it is unlocked.
            if (((account != null) 
                        && (this.currentInstrument.ISOCurrencySymbol == account.BaseCurrency))) {
                this.textEditExchangeRate.EditValue = "1";
                this.textEditExchangeRate.Enabled = false;
            }
            else {
                this.textEditExchangeRate.Enabled = true;
            }
            this.Ensure(account);
            // Prefills the price with the latest close, on a pool thread.
            ThreadPool.QueueUserWorkItem(this.LoadLastPrice);
        }
        this.UpdateControls();
    }
    
    /// <summary>
    /// Checking the box fills suggested values at once; UpdateControls then enables the fields, or
    /// blanks them on uncheck.
    /// </summary>
    private void CalculateStopTargetCheckChanged(object sender, System.EventArgs e) {
        this.FillinStopTarget();
        this.UpdateControls();
    }
    
    private void AddNewTradeFormHelpRequested(object sender, System.Windows.Forms.HelpEventArgs e) {
        AppState.ShowHelpForForm(this, "Trading menu");
    }
    
    private void AddNewTradeFormHelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e) {
        AppState.ShowHelpForForm(this, "Trading menu");
    }
    
    /// <summary>
    /// Returns the cached rate service for the chosen account, making one on first use. Any
    /// failure, such as a lookup value that is not a numeric ID, gives null, which Ensure treats as
    /// no lookup.
    /// </summary>
    private PriraTor.ServiceModel.CurrencyRateService GetCurrencyRateProgramQuery() {
        try {
            PriraTor.Framework.ModelExtension.AccountExt account = this.dataSource.Load(((long)(this.gridLookUpEdit2.EditValue)));
            lock (this.currencyRateProgramQueries) {
                if ((this.currencyRateProgramQueries.ContainsKey(account) == false)) {
                    this.currencyRateProgramQueries[account] = new PriraTor.ServiceModel.CurrencyRateService(account, this.currencyRateSearch, this.settingsService, this.currencyRateDownloader);
                }
                return this.currencyRateProgramQueries[account];
            }
        }
        catch {
            return null;
        }
    }
    
    /// <summary>
    /// Fetches the rate for the trade date from the instrument's currency to the account's base
    /// currency on a pool thread. The UI write happens only if the field is still enabled, so a
    /// change to a same-currency pair in the meantime keeps its 1.
    /// </summary>
    private void Ensure(PriraTor.Framework.ModelExtension.AccountExt account) {
        if (this.textEditExchangeRate.Enabled) {
            if (((account != null) 
                        && (this.currentInstrument != null))) {
                ThreadPool.QueueUserWorkItem((object state) => {
                    var service = this.GetCurrencyRateProgramQuery();
                    if ((service != null)) {
                        // Only an ExchangeFound result is applied; any other outcome leaves the
                        // field as typed.
                        var currencyMessge = service.GetCurrencyRate(((System.DateTime)(this.dateEditTradeDate.EditValue)), this.currentInstrument.ISOCurrencySymbol, account.BaseCurrency);
                        if ((currencyMessge.Message == PriraTor.Plugin.Import.CurrencyQueryResult.ExchangeFound)) {
                            AppState.InvokeOnUi(() => {
                                if (this.textEditExchangeRate.Enabled) {
                                    this.textEditExchangeRate.EditValue = currencyMessge.Value.ToString();
                                }
                            });
                        }
                    }
                });
            }
        }
    }
    
    /// <summary>
    /// Thread-pool callback. It takes the closest daily bar to now under the shared lock and posts
    /// its close to the price field, which sets off the Price handling in TextBoxEditValueChanged.
    /// Errors are shown in an exception report.
    /// </summary>
    private void LoadLastPrice(object state) {
        try {
            lock (this.service) {
                if ((this.currentInstrument != null)) {
                    PriraTor.Common.IPriceHistory lastPrice = this.service.GetClosestDate(this.currentInstrument.ID, PriraTor.Common.BarSize.Daily, System.DateTime.Now);
                    AppState.InvokeOnUi(() => {
                        if ((lastPrice != null)) {
                            if (lastPrice.Close.HasValue) {
                                this.textEditPrice.EditValue = lastPrice.Close.Value.ToString("G29");
                            }
                        }
                    });
                }
            }
        }
        catch (System.Exception ex) {
            UiFeedbackHost.ShowExceptionReport(ex);
        }
    }
}
