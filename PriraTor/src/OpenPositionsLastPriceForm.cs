/*
 * Builds a grid with one SetLastPricesView row per given position, each starting at the current
 * time and the instrument's last stored close price. Rows in a currency other than the master
 * account's base currency fetch an exchange rate on a thread-pool thread. On Save, only rows whose
 * date or price was edited are written: a daily price-history entry, plus, once the row's rate
 * lookup has found a rate or one was typed, a currency rate for every non-virtual account. Window
 * placement is kept in application settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Common;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.Framework;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Plugin.Import;
using PriraTor.Properties;
using PriraTor.ServiceModel;
using PriraTor.ServiceModel.Interface;
using Settings = PriraTor.Properties.Settings;
using PriraTor.Common.Services;

public sealed class OpenPositionsLastPriceForm : XtraForm
{
  private readonly InstrumentExt[] positions;
  private readonly IAccountDatabaseService _accountDatabaseService;
  private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;
  private readonly ICurrencyRateSeachService _currencyRateSeachService;
  private readonly ICurrencyRateDatabaseService _currencyRateDatabaseService;
  private readonly ISettingsService _settingsService;
  private readonly ICurrencyRateDownloader _currencyRateDownloader;
  private readonly BindingList<SetLastPricesView> lastPricesList = new BindingList<SetLastPricesView>();

  private System.ComponentModel.IContainer components = null;
  private PanelControl panel5;
  private LabelControl labelControl1;
  private PanelControl panel1;
  private SimpleButton buttonSave;
  private SimpleButton buttonCancel;
  private DevExpress.XtraGrid.GridControl gridControl1;
  private GridView gridView1;
  private System.Windows.Forms.BindingSource setLastPricesViewBindingSource;
  private DevExpress.XtraGrid.Columns.GridColumn colTicker;
  private DevExpress.XtraGrid.Columns.GridColumn colAssertCategory;
  private DevExpress.XtraGrid.Columns.GridColumn colDate;
  private DevExpress.XtraGrid.Columns.GridColumn colPrice;
  private DevExpress.XtraGrid.Columns.GridColumn colExchangeRate;
  private RepositoryItemAssetCategory repositoryItemAssetCategory1;
  private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;
  private RepositoryItemPriceTextEdit repositoryItemPriceTextEdit1;

  public OpenPositionsLastPriceForm
    ( InstrumentExt[] positions
    , IAccountDatabaseService accountDatabaseService
    , IPriceHistoryDatabaseService priceHistoryDatabaseService
    , ICurrencyRateSeachService currencyRateSeachService
    , ICurrencyRateDatabaseService currencyRateDatabaseService
    , ISettingsService settingsService
    , ICurrencyRateDownloader currencyRateDownloader)
  {
    this.positions = positions;
    _accountDatabaseService = accountDatabaseService;
    _priceHistoryDatabaseService = priceHistoryDatabaseService;
    _currencyRateSeachService = currencyRateSeachService;
    _currencyRateDatabaseService = currencyRateDatabaseService;
    _settingsService = settingsService;
    _currencyRateDownloader = currencyRateDownloader;
    // InitializeComponent must run first because InitStuff assigns to gridControl1, which is
    // created there.
    InitializeComponent();
    InitStuff();
  }

  private void InitStuff()
  {
    foreach (var instrumentExt in positions)
      lastPricesList.Add(new SetLastPricesView(instrumentExt, _currencyRateSeachService, _accountDatabaseService, _currencyRateDatabaseService, _priceHistoryDatabaseService, _settingsService, _currencyRateDownloader));
    // Replaces the typed binding source set in InitializeComponent, so the grid edits these row
    // objects in place and Save reads the edited values back from the same list.
    gridControl1.DataSource = lastPricesList;
  }

  private void SetLastPricesXtraForm_Load(object sender, EventArgs e)
  {
    // A zero point is treated as no saved placement, so the designer's default position and size
    // stay in effect.
    if (Settings.Default.OpenPositionsLastPriceWindowPos != new Point(0, 0))
    {
      Location = Settings.Default.OpenPositionsLastPriceWindowPos;
      Size = Settings.Default.OpenPositionsLastPriceWindowSize;
    }
  }

  private void SetLastPricesXtraForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
  {
    // Saved on every close, whether Save or Cancel was pressed, and read back by the Load handler.
    Settings.Default.OpenPositionsLastPriceWindowPos = Location;
    Settings.Default.OpenPositionsLastPriceWindowSize = Size;
  }

  private void SetLastPricesXtraForm_HelpButtonClicked(object sender, CancelEventArgs e)
  {
    this.SetHelp("Open positions view");
  }

  private void SetLastPricesXtraForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs e)
  {
    this.SetHelp("Open positions view");
  }

  /// <summary>
  /// Runs before the dialog closes, since buttonSave carries DialogResult.OK.
  /// </summary>
  private void buttonSave_Click(object sender, EventArgs e)
  {
    AccountExt[] accounts = _accountDatabaseService.GetAllNonVirtual();
    foreach (var view in lastPricesList)
    {
      // A row counts as edited only if Date or Price differs from its construction-time value; a
      // row where only ExchangeRate was changed is skipped and nothing is written for it.
      if (view.Date == view.DefaultDate && view.Price == view.DefaultPrice)
        continue;
      // Stores the entered price as a daily bar for the chosen date, with the remaining bar values
      // left null.
      _priceHistoryDatabaseService.Add(view.Instrument, view.Date, BarSize.Daily, null, view.Price, null, null, null);
      // A row whose rate lookup is still running or found no rate keeps its placeholder rate out
      // of storage.
      if (view.IsRatePending || view.IsRateFailed)
        continue;
      foreach (var account in accounts)
        _currencyRateDatabaseService.Ensure(view.Date, view.Instrument.ISOCurrencySymbol, account.ID, view.ExchangeRate);
    }
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
      components.Dispose();
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    var resources = new ComponentResourceManager(typeof(OpenPositionsLastPriceForm));
    panel5 = new PanelControl();
    labelControl1 = new LabelControl();
    panel1 = new PanelControl();
    buttonSave = new SimpleButton();
    buttonCancel = new SimpleButton();
    gridControl1 = new DevExpress.XtraGrid.GridControl();
    setLastPricesViewBindingSource = new System.Windows.Forms.BindingSource();
    gridView1 = new GridView();
    colTicker = new DevExpress.XtraGrid.Columns.GridColumn();
    colAssertCategory = new DevExpress.XtraGrid.Columns.GridColumn();
    repositoryItemAssetCategory1 = new RepositoryItemAssetCategory();
    colDate = new DevExpress.XtraGrid.Columns.GridColumn();
    repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
    colPrice = new DevExpress.XtraGrid.Columns.GridColumn();
    repositoryItemPriceTextEdit1 = new RepositoryItemPriceTextEdit();
    colExchangeRate = new DevExpress.XtraGrid.Columns.GridColumn();
    ((ISupportInitialize)panel5).BeginInit();
    panel5.SuspendLayout();
    ((ISupportInitialize)panel1).BeginInit();
    panel1.SuspendLayout();
    ((ISupportInitialize)gridControl1).BeginInit();
    ((ISupportInitialize)setLastPricesViewBindingSource).BeginInit();
    ((ISupportInitialize)gridView1).BeginInit();
    ((ISupportInitialize)repositoryItemAssetCategory1).BeginInit();
    ((ISupportInitialize)repositoryItemDateEdit1).BeginInit();
    ((ISupportInitialize)repositoryItemDateEdit1.VistaTimeProperties).BeginInit();
    ((ISupportInitialize)repositoryItemPriceTextEdit1).BeginInit();
    SuspendLayout();
    // 
    // panel5
    // 
    panel5.Appearance.BackColor = (Color)resources.GetObject("panel5.Appearance.BackColor");
    panel5.Appearance.Options.UseBackColor = true;
    panel5.Controls.Add(labelControl1);
    resources.ApplyResources(panel5, "panel5");
    panel5.Name = "panel5";
    // 
    // labelControl1
    // 
    resources.ApplyResources(labelControl1, "labelControl1");
    labelControl1.Name = "labelControl1";
    // 
    // panel1
    // 
    panel1.Controls.Add(buttonSave);
    panel1.Controls.Add(buttonCancel);
    resources.ApplyResources(panel1, "panel1");
    panel1.Name = "panel1";
    // 
    // buttonSave
    // 
    resources.ApplyResources(buttonSave, "buttonSave");
    buttonSave.DialogResult = System.Windows.Forms.DialogResult.OK;
    buttonSave.Name = "buttonSave";
    buttonSave.Click += buttonSave_Click;
    // 
    // buttonCancel
    // 
    resources.ApplyResources(buttonCancel, "buttonCancel");
    buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    buttonCancel.Name = "buttonCancel";
    // 
    // gridControl1
    // 
    gridControl1.DataSource = setLastPricesViewBindingSource;
    resources.ApplyResources(gridControl1, "gridControl1");
    gridControl1.MainView = gridView1;
    gridControl1.Name = "gridControl1";
    gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemAssetCategory1, repositoryItemDateEdit1, repositoryItemPriceTextEdit1 });
    gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridView1 });
    // 
    // setLastPricesViewBindingSource
    // 
    setLastPricesViewBindingSource.DataSource = typeof(SetLastPricesView);
    // 
    // gridView1
    // 
    gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colTicker, colAssertCategory, colDate, colPrice, colExchangeRate });
    gridView1.GridControl = gridControl1;
    gridView1.Name = "gridView1";
    gridView1.OptionsCustomization.AllowFilter = false;
    gridView1.OptionsCustomization.AllowGroup = false;
    gridView1.OptionsView.ShowGroupPanel = false;
    // 
    // colTicker
    // 
    resources.ApplyResources(colTicker, "colTicker");
    colTicker.FieldName = "Ticker";
    colTicker.Name = "colTicker";
    colTicker.OptionsColumn.ReadOnly = true;
    // 
    // colAssertCategory
    // 
    resources.ApplyResources(colAssertCategory, "colAssertCategory");
    colAssertCategory.ColumnEdit = repositoryItemAssetCategory1;
    colAssertCategory.FieldName = "AssertCategory";
    colAssertCategory.Name = "colAssertCategory";
    colAssertCategory.OptionsColumn.ReadOnly = true;
    // 
    // repositoryItemAssetCategory1
    // 
    resources.ApplyResources(repositoryItemAssetCategory1, "repositoryItemAssetCategory1");
    repositoryItemAssetCategory1.Name = "repositoryItemAssetCategory1";
    repositoryItemAssetCategory1.ShowIndexAssetCategory = false;
    // 
    // colDate
    // 
    resources.ApplyResources(colDate, "colDate");
    colDate.ColumnEdit = repositoryItemDateEdit1;
    colDate.FieldName = "Date";
    colDate.Name = "colDate";
    // 
    // repositoryItemDateEdit1
    // 
    resources.ApplyResources(repositoryItemDateEdit1, "repositoryItemDateEdit1");
    repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("repositoryItemDateEdit1.Buttons")) });
    repositoryItemDateEdit1.DisplayFormat.FormatString = "g";
    repositoryItemDateEdit1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
    repositoryItemDateEdit1.EditFormat.FormatString = "g";
    repositoryItemDateEdit1.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
    repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
    repositoryItemDateEdit1.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
    repositoryItemDateEdit1.VistaEditTime = DevExpress.Utils.DefaultBoolean.True;
    repositoryItemDateEdit1.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
    // 
    // colPrice
    // 
    resources.ApplyResources(colPrice, "colPrice");
    colPrice.ColumnEdit = repositoryItemPriceTextEdit1;
    colPrice.FieldName = "Price";
    colPrice.Name = "colPrice";
    // 
    // repositoryItemPriceTextEdit1
    // 
    resources.ApplyResources(repositoryItemPriceTextEdit1, "repositoryItemPriceTextEdit1");
    repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
    // 
    // colExchangeRate
    // 
    resources.ApplyResources(colExchangeRate, "colExchangeRate");
    colExchangeRate.ColumnEdit = repositoryItemPriceTextEdit1;
    colExchangeRate.FieldName = "ExchangeRate";
    colExchangeRate.Name = "colExchangeRate";
    // 
    // SetLastPricesXtraForm
    // 
    resources.ApplyResources(this, "$this");
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    Controls.Add(gridControl1);
    Controls.Add(panel1);
    Controls.Add(panel5);
    MaximizeBox = false;
    MinimizeBox = false;
    Name = "SetLastPricesXtraForm";
    ShowIcon = false;
    ShowInTaskbar = false;
    HelpButtonClicked += SetLastPricesXtraForm_HelpButtonClicked;
    FormClosing += SetLastPricesXtraForm_FormClosing;
    Load += SetLastPricesXtraForm_Load;
    HelpRequested += SetLastPricesXtraForm_HelpRequested;
    ((ISupportInitialize)panel5).EndInit();
    panel5.ResumeLayout(false);
    panel5.PerformLayout();
    ((ISupportInitialize)panel1).EndInit();
    panel1.ResumeLayout(false);
    ((ISupportInitialize)gridControl1).EndInit();
    ((ISupportInitialize)setLastPricesViewBindingSource).EndInit();
    ((ISupportInitialize)gridView1).EndInit();
    ((ISupportInitialize)repositoryItemAssetCategory1).EndInit();
    ((ISupportInitialize)repositoryItemDateEdit1.VistaTimeProperties).EndInit();
    ((ISupportInitialize)repositoryItemDateEdit1).EndInit();
    ((ISupportInitialize)repositoryItemPriceTextEdit1).EndInit();
    ResumeLayout(false);
  }

  #region Nested type: SetLastPricesView

  /// <summary>
  /// One grid row: read-only ticker and category, an editable date and price, and an exchange rate
  /// filled in the background and announced through PropertyChanged.
  /// </summary>
  public class SetLastPricesView : INotifyPropertyChanged
  {
    private readonly InstrumentExt _instrument;
    private DateTime _date;
    /// <summary>
    /// Stays 1 when the instrument's currency equals the master account's base currency, because
    /// CallUpdates then never queues a lookup.
    /// </summary>
    private decimal _exchangeRate = decimal.One;
    private readonly IAccountDatabaseService _accountDatabaseService;
    private readonly ICurrencyRateDatabaseService _currencyRateDatabaseService;
    private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;
    private readonly ISettingsService _settingsService;
    /// <summary>
    /// Static, so the first row ever built creates it and every later row and dialog shares it,
    /// bound to the master account read at that time.
    /// </summary>
    private static CurrencyRateService _currencyRateService;
    private decimal _price;
    private DateTime _defaultDate;
    private decimal _defaultPrice;
    private int _rateRequest;
    private int _pendingLookups;
    private bool _rateFailed;

    public SetLastPricesView(InstrumentExt instrument, ICurrencyRateSeachService erwc, IAccountDatabaseService accountDatabaseService, ICurrencyRateDatabaseService currencyRateDatabaseService, IPriceHistoryDatabaseService priceHistoryDatabaseService, ISettingsService settingsService, ICurrencyRateDownloader currencyRateDownloader)
    {
      _settingsService = settingsService;

      if (_currencyRateService == null)
        _currencyRateService = new CurrencyRateService(accountDatabaseService.MasterAccount(), erwc, settingsService, currencyRateDownloader);

      _instrument = instrument;
      _accountDatabaseService = accountDatabaseService;
      _currencyRateDatabaseService = currencyRateDatabaseService;
      _priceHistoryDatabaseService = priceHistoryDatabaseService;
      // Setting Date already calls CallUpdates, so with the explicit call below a foreign-currency
      // row queues two lookups.
      Date = DateTime.Now;
      // These defaults are the baseline buttonSave_Click compares against to decide whether a row
      // was edited.
      DefaultDate = Date;
      decimal? lastPrice = priceHistoryDatabaseService.GetLastPrice(_instrument.ID)?.Close;
      // With no stored history, Price and DefaultPrice both stay 0, so the row is saved only if
      // the user enters a non-zero price or changes the date.
      if (lastPrice.HasValue)
      {
        Price = lastPrice.Value;
        DefaultPrice = Price;
      }
      erwc.BinarySearch(instrument.ISOCurrencySymbol, Date, accountDatabaseService.MasterAccount().ID);
      CallUpdates();
    }

    public string Ticker { get { return _instrument.Ticker; } }
    public InstrumentType AssertCategory { get { return _instrument.Type;} }
    public InstrumentExt Instrument { get { return _instrument;} }
    public DateTime Date
    {
      get
      {
        return _date;
      }
      set
      {
        _date = value;
        // Each date change refetches the rate for the new date; Price changes trigger nothing.
        CallUpdates();
      }
    }
    public decimal Price
    {
      get
      {
        return _price;
      }
      set
      {
        _price = value;
      }
    }
    public decimal ExchangeRate
    {
      get
      {
        return _exchangeRate;
      }
      set
      {
        Interlocked.Increment(ref _rateRequest);
        _exchangeRate = value;
        _rateFailed = false;
        RaisePropertyChanged("ExchangeRate");
      }
    }

    public DateTime DefaultDate
    {
      get
      {
        return _defaultDate;
      }
      private set
      {
        _defaultDate = value;
      }
    }

    public decimal DefaultPrice
    {
      get
      {
        return _defaultPrice;
      }
      private set
      {
        _defaultPrice = value;
      }
    }

    internal bool IsRatePending { get { return Thread.VolatileRead(ref _pendingLookups) > 0; } }
    internal bool IsRateFailed { get { return _rateFailed; } }

    public event PropertyChangedEventHandler PropertyChanged;
    internal void RaisePropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    private void CallUpdates()
    {
      // Example: a EUR instrument with a EUR master base currency returns here and keeps a rate of
      // 1.
      if (_instrument.ISOCurrencySymbol == _accountDatabaseService.MasterAccount().BaseCurrency )
        return;
      Interlocked.Increment(ref _pendingLookups);
      ThreadPool.QueueUserWorkItem(UpdateItemWorker, Interlocked.Increment(ref _rateRequest));
    }

    private void UpdateItemWorker(object state)
    {
      int request = (int)state;
      if (_currencyRateService != null)
      {
        // Date is read when the worker runs, so the rate matches the date in effect then, not at
        // queue time. The rows share the one service, whose cache takes one lookup at a time; a
        // lookup that throws, as with no connection, fails.
        CurrencyMessage cr;
        try
        {
          lock (_currencyRateService)
            cr = _currencyRateService.GetCurrencyRate(Date, _instrument.ISOCurrencySymbol, _accountDatabaseService.MasterAccount().BaseCurrency);
        }
        catch (Exception)
        {
          cr = new CurrencyMessage { Message = CurrencyQueryResult.Failed };
        }
        // The result, found or not, is passed to ServiceLocator.UIFormat rather than applied on
        // the worker thread; any result other than Succeeded leaves the row without a rate to store.
        ServiceLocator.UIFormat(() =>
        {
          if (request == Thread.VolatileRead(ref _rateRequest))
          {
            if (cr.Message == CurrencyQueryResult.Succeeded) { _exchangeRate = cr.Value; _rateFailed = false; RaisePropertyChanged("ExchangeRate"); }
            else _rateFailed = true;
          }
          Interlocked.Decrement(ref _pendingLookups);
        });
      }
      else
        Interlocked.Decrement(ref _pendingLookups);
    }
  }

  #endregion
}
