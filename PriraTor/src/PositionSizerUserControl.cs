/*
 * Binds a PositionSizer to the editors and keeps its stop, target, direction and instrument in
 * step with chart lines from an IStopTargetProvider. BindServices creates the sizer, sets it as
 * the data source of positionSizerBindingSource and wires the service events, and it has to run
 * before Load, which reads _viewFactory and the database services. The two chart line handlers are
 * created only once a direction is set, and dropping a line on the chart writes the value back
 * into the sizer. Changing the instrument discards both handlers and rebuilds them about a second
 * later. The update button downloads quotes on a worker thread, then loads the last price on the
 * UI thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using PriraTor.Calculation;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.View;
using static StockChartXCommon.PropertyChangedHelper;
using StopTargetHandler = StockChartXDevExpress.StockChartXtraUserControl.StopTargetHandler;

public sealed partial class PositionSizerUserControl : DevExpress.XtraEditors.XtraUserControl
{
    /// <summary>
    /// This is created while the constructor runs, so it captures the UI thread's context;
    /// continuations scheduled on it can safely touch editors and chart lines.
    /// </summary>
    private readonly TaskScheduler _uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

    private IStopTargetProvider _chartUserControl;
    /// <summary>
    /// This and _TargetHandler stay null until updateChartTargetAndStopTrigger creates them, and
    /// updateChartManualInstrument sets them back to null when the instrument changes.
    /// </summary>
    private StopTargetHandler _StopTargetHandler;
    private StopTargetHandler _TargetHandler;
    private PositionSizer _positionSizer;
    private IViewFactory _viewFactory;
    private IAccountDatabaseService _accountDatabaseService;
    private IInstrumentDatabaseService _instrumentDatabaseService;
    private IQuoteFeedService _quoteFeedService;
    private IUpdateService _updateService;

    public PositionSizerUserControl()
    {
        InitializeComponent();

        if (!DesignMode)
        {
            addValidation();

            // Each item's value is a PositionDirection, so the EditValue binding to Direction
            // carries the enum itself; 0 and 1 are indexes into imageCollectionLongOrShort.
            imageComboBoxEditLongOrShort.Properties.Items.AddRange(new[]
            {
                    new ImageComboBoxItem(ActionCaptions.GetLong(), PositionDirection.Long, 0),
                    new ImageComboBoxItem(ActionCaptions.GetShort(), PositionDirection.Short, 1)
            });
        }
    }

    /// <summary>
    /// Each call builds a new PositionSizer and makes it the data source for every bound editor;
    /// UnbindServices undoes only the two update-service subscriptions.
    /// </summary>
    public void BindServices(IStopTargetProvider stopTargetProvider, IEquityDatabaseService equityDatabaseService, IAccountDatabaseService accountDatabaseService, IInstrumentDatabaseService instrumentDatabaseService, IQuoteFeedService quoteFeedService, IViewFactory viewFactory, IUpdateService updateService, IPriceHistoryDatabaseService priceHistoryDatabaseService)
    {
        _updateService = updateService;

        _positionSizer = new PositionSizer(equityDatabaseService, priceHistoryDatabaseService, instrumentDatabaseService);

        _accountDatabaseService = accountDatabaseService;
        _instrumentDatabaseService = instrumentDatabaseService;
        
        _quoteFeedService = quoteFeedService;
        _viewFactory = viewFactory;
        _chartUserControl = stopTargetProvider;
        positionSizerBindingSource.DataSource = _positionSizer;
        // Multicast handlers run in the order they were subscribed, so chart sync and validation
        // run before the binding reset below.
        _positionSizer.PropertyChanged += positionSizer_PropertyChanged;
        // Mono's bindings do not follow PropertyChanged: the source pushes each change to the editors.
        _positionSizer.PropertyChanged += (s, e) => positionSizerBindingSource.ResetBindings(false);
        _updateService.EquityChanged += _updateService_EquityChanged;
        _updateService.InstrumentsChanged += _updateService_InstrumentsChanged;
    }

    public void UnbindServices()
    {
        _updateService.EquityChanged -= _updateService_EquityChanged;
        _updateService.InstrumentsChanged -= _updateService_InstrumentsChanged;
        // The sizer's PropertyChanged handlers are left attached here.
        _chartUserControl.ClearHandlers();
    }

    void _updateService_InstrumentsChanged(object sender, EventArgs e)
    {
        // Reloads only the instrument list; the account list was set once in Load.
        loadData();
    }

    void _updateService_EquityChanged(object sender, EventArgs e)
    {
        _positionSizer.LoadEquity();
    }

    /// <summary>
    /// Picks a single branch by property name, so each change updates only the matching part of the
    /// chart or layout; validation runs after every change, whatever the property.
    /// </summary>
    private void positionSizer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == GetPropertyName(() => _positionSizer.Target))
        {
            updateChartTargetTrigger();
        }
        else if (e.PropertyName == GetPropertyName(() => _positionSizer.Stop))
        {
            updateChartStopAndTargetTrigger();
        }
        else if (e.PropertyName == GetPropertyName(() => _positionSizer.InstrumentId))
        {
            updateChartManualInstrument();
        }
        else if (e.PropertyName == GetPropertyName(() => _positionSizer.MaxRiskVisible))
        {
            setVisibilityMaxRisk();
        }
        else if (e.PropertyName == GetPropertyName(() => _positionSizer.Direction))
        {
            updateChartTargetAndStopTrigger();
        }
        else if (e.PropertyName == GetPropertyName(() => _positionSizer.CurrentPrice))
        {
            // The current price is written only when both handlers exist; both lines move to it.
            if (_StopTargetHandler != null && _TargetHandler != null)
             {
                 _StopTargetHandler.StopLineData.Price = Convert.ToDouble(_positionSizer.CurrentPrice);
                 _TargetHandler.StopLineData.Price = Convert.ToDouble(_positionSizer.CurrentPrice);
             }
        }
        this.dxValidationProvider1.Validate();
    }

    /// <summary>
    /// Setting Target raises PropertyChanged, which reaches updateChartTargetTrigger; that writes
    /// back only when the values differ. For example, dropping the line at 10.5 sets Target to
    /// 10.5, the handler's Value is already 10.5, and nothing is echoed back.
    /// </summary>
    private void TargetLineData_ValueChanged(object Sender, StopTargetHandler.ValueChangedArgs e)
    {
        decimal value = Convert.ToDecimal(e.Value);
        if (value != _positionSizer.Target)
        {
            _positionSizer.Target = value;
        }
    }

    /// <summary>
    /// Same echo guard as TargetLineData_ValueChanged, applied to Stop and
    /// updateChartStopAndTargetTrigger.
    /// </summary>
    private void StopLineData_ValueChanged(object Sender, StopTargetHandler.ValueChangedArgs e)
    {
        decimal value = Convert.ToDecimal(e.Value);
        if (value != _positionSizer.Stop)
        {
            _positionSizer.Stop = value;
        }
    }

    private void PositionSizerUserControl_Load(object sender, EventArgs e)
    {
        if (!DesignMode)
        {
            loadData();
            AccountView[] accounts = _viewFactory.CreateAccountView(_accountDatabaseService.GetAllNonVirtual()).ToArray();
            gridLookUpEditAccounts.Properties.DataSource = accounts;
            // With exactly one non-virtual account it is preselected; with zero or several,
            // AccountId stays unset.
            if (accounts.Count() == 1)
            {
                _positionSizer.AccountId = accounts[0].ID;
            }

            // One combo item per PositionSizerTypes value, with the enum value as the item value
            // for the SizingMethod binding.
            foreach (object sizingMethod in Enum.GetValues(typeof(PositionSizerTypes)))
            {
                imageComboBoxEditMethod.Properties.Items.Add(new ImageComboBoxItem(EnumDisplay.ToDisplayString((Enum)sizingMethod), sizingMethod));
            }
        }
    }

    private void loadData()
    {
        // Funds, options, indexes and bonds are left out of the pickable instruments.
        gridLookUpEditInstruments.Properties.DataSource = _viewFactory.CreateInstrumentViewBindingList(_instrumentDatabaseService.GetAll().Where(a => a.Type != InstrumentType.Fund && a.Type != InstrumentType.Option && a.Type != InstrumentType.Index && a.Type != InstrumentType.Bond));
    }

    /// <summary>
    /// With Direction None nothing is created. Existing handlers are reused, but both restrictions
    /// are recomputed on every call, so a direction change updates lines that already exist.
    /// </summary>
    private void updateChartTargetAndStopTrigger()
    {
        if (_chartUserControl != null)
        {
            if ((_positionSizer.Direction != PositionDirection.None))
            {
                if (_TargetHandler == null)
                {
                    _TargetHandler = _chartUserControl.CreateTargetHandler(_positionSizer.Direction, _positionSizer.Target, _positionSizer.CurrentPrice);
                    _TargetHandler.ValueChanged += TargetLineData_ValueChanged;
                }

                if (_StopTargetHandler == null)
                {
                    _StopTargetHandler = _chartUserControl.CreateStopTarget(_positionSizer.Direction, _positionSizer.Stop, _positionSizer.CurrentPrice);
                    _StopTargetHandler.ValueChanged += StopLineData_ValueChanged;
                }

                // The stop line gets the Limit restriction and the target line gets StopLimit,
                // both for the current direction.
                _StopTargetHandler.StopLineData.Restriction = StockChartXDevExpress.StockChartXtraUserControl.CalculateRestriction(OrdrType.Limit, _positionSizer.Direction);
                _TargetHandler.StopLineData.Restriction = StockChartXDevExpress.StockChartXtraUserControl.CalculateRestriction(OrdrType.StopLimit, _positionSizer.Direction);
            }
        }
    }

    /// <summary>
    /// This only pushes the value to the chart; it does nothing until a handler exists, and
    /// creating one is left to updateChartTargetAndStopTrigger.
    /// </summary>
    private void updateChartTargetTrigger()
    {
        if (_chartUserControl != null)
        {
            if ((_positionSizer.Direction != PositionDirection.None))
            {
                double value = Convert.ToDouble(_positionSizer.Target);
                if (_TargetHandler != null)
                {
                    if (_TargetHandler.Value != value)
                    {
                        _TargetHandler.Value = value;
                    }
                }
            }
        }
    }

    private void updateChartStopAndTargetTrigger()  
    {
        if (_chartUserControl != null)
        {
            if ((_positionSizer.Direction != PositionDirection.None))
            {
                double value = Convert.ToDouble(_positionSizer.Stop);
                if (_StopTargetHandler != null)
                {
                    if (_StopTargetHandler.Value != value)
                    {
                        _StopTargetHandler.Value = value;
                    }

                }
            }
        }
    }


    /// <summary>
    /// An instrument change enables the update button, detaches and cleans up both old handlers and
    /// nulls them, so the next updateChartTargetAndStopTrigger builds fresh lines for the new
    /// instrument.
    /// </summary>
    private void updateChartManualInstrument()
    {
        if (_positionSizer.Instrument != null)
        {
            simpleButtonUpdate.Enabled = true;
            _chartUserControl.SetInstrument(_positionSizer.Instrument);
            if (_StopTargetHandler != null)
            {
                _StopTargetHandler.ValueChanged -= StopLineData_ValueChanged;
                _StopTargetHandler.CleanUp();
            }

            if (_TargetHandler != null)
            {
                _TargetHandler.ValueChanged -= TargetLineData_ValueChanged;
                _TargetHandler.CleanUp();
            }
            _StopTargetHandler = null;
            _TargetHandler = null;
            if (_positionSizer.HasCurrentPrice)
            {
                // Both delayUpdateChartTargetAndStopTrigger and this continuation call
                // updateChartTargetAndStopTrigger on the UI thread; whichever runs second finds
                // the handlers already present and only reapplies the restrictions. The
                // continuation is skipped if the task fails or AppState.CancellationToken is
                // cancelled.
                Task.Factory.StartNew(delayUpdateChartTargetAndStopTrigger).ContinueWith(updateChartAfterDelay, AppState.CancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, _uiTaskScheduler);
            }
        }
    }

    /// <summary>
    /// Every rule uses ErrorType.Information. The account rule has no ErrorText, while the share
    /// size rule comes from InitializeComponent.
    /// </summary>
    private void addValidation()
    {
        ConditionValidationRule conditionValidationRule = new ConditionValidationRule();
        conditionValidationRule.ErrorType = ErrorType.Information;
        conditionValidationRule.ConditionOperator = ConditionOperator.IsNotBlank;
        conditionValidationRule.ErrorText = StringResources.GetVrSelectAnInstrument();
        dxValidationProvider1.SetValidationRule(gridLookUpEditInstruments, conditionValidationRule);

        conditionValidationRule = new ConditionValidationRule();
        conditionValidationRule.ErrorType = ErrorType.Information;
        conditionValidationRule.ConditionOperator = ConditionOperator.IsNotBlank;
        dxValidationProvider1.SetValidationRule(gridLookUpEditAccounts, conditionValidationRule);

        PriceValidationRule priceValidationRule = new PriceValidationRule();
        priceValidationRule.ErrorType = ErrorType.Information;
        dxValidationProvider1.SetValidationRule(textEditCurrentPrice, priceValidationRule);

        priceValidationRule = new PriceValidationRule();
        priceValidationRule.ErrorType = ErrorType.Information;
        dxValidationProvider1.SetValidationRule(textEditStopPrice, priceValidationRule);

        // This runs once at construction so the markers show before the user edits anything.
        dxValidationProvider1.Validate();
    }

    private void setVisibilityMaxRisk()
    {
        // Both max-risk items are shown or hidden together from the single MaxRiskVisible flag.
        layoutControlItemMaxRisk.Visibility = _positionSizer.MaxRiskVisible ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
        layoutControlItemMaxRiskPercent.Visibility = _positionSizer.MaxRiskVisible ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
    }

    private void simpleButtonUpdate_Click(object sender, EventArgs e)
    {
        // The button stays disabled for the download. loadLastPrice re-enables it only on failure;
        // otherwise updateChartManualInstrument enables it again when an instrument is chosen.
        simpleButtonUpdate.Enabled = false;
        // TaskContinuationOptions.None lets loadLastPrice run after a faulted download too, which
        // is why it checks IsFaulted.
        Task.Factory.StartNew(Download1SecondBarAsync).ContinueWith(loadLastPrice, AppState.CancellationToken, TaskContinuationOptions.None, _uiTaskScheduler);
    }

    private void textEditTargetPrice_EditValueChanged(object sender, EventArgs e)
    {
         // Both the stop and target editors are wired to this handler; it calls the control's own
         // Validate, not dxValidationProvider1.
         this.Validate();
    }

    private void delayUpdateChartTargetAndStopTrigger()
    {
        // The one-second wait blocks a thread-pool thread, not the UI thread.
        Thread.Sleep(1000);

        AppState.InvokeOnUi(() => updateChartTargetAndStopTrigger());
    }

    private void updateChartAfterDelay(Task task)
    {
        updateChartTargetAndStopTrigger();
    }

    private void Download1SecondBarAsync()
    {
        _quoteFeedService.StartDownload(new[] { _positionSizer.Instrument }, false, false);
    }

    private void loadLastPrice(Task task)
    {
        // GetBaseException unwraps the task's AggregateException to its innermost cause for the
        // message.
        if (task.IsFaulted)
        {
            simpleButtonUpdate.Enabled = true;
            DevExpress.XtraEditors.XtraMessageBox.Show(task.Exception.GetBaseException().Message);
            return;
        }
        // This runs on the UI scheduler, so the PropertyChanged events it raises update the
        // editors and chart on the right thread.
        _positionSizer.LoadLastPrice();
    }
}
