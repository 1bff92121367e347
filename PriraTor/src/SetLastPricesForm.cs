/*
 * Builds one editable grid row per instrument passed in. Each row holds a proposed date and price
 * and an exchange rate. A row starts with the current time and the close of the instrument's last
 * stored price. Each time its date is set, it queues a thread-pool lookup of the rate from the
 * instrument's currency to the master account's base currency, and a successful result raises
 * PropertyChanged for ExchangeRate. Save walks the rows in order and skips any whose date and
 * price still equal their starting values; for each remaining row it adds a daily price and, once
 * the row's lookup has found a rate or one was typed, records the row's rate per non-virtual
 * account, then clears the cached exchange rates.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Common;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.ObjectModel;
using PriraTor.Plugin.Import;
using PriraTor.Properties;
using PriraTor.ServiceModel;
using PriraTor.ServiceModel.ImportService;

public sealed class SetLastPricesForm : XtraForm
{
    public class SetLastPricesView : INotifyPropertyChanged
    {
        /// <summary>
        /// Pairs a fetched rate with the row it belongs to, so Apply can be handed on as a
        /// parameterless Action once the background lookup has finished.
        /// </summary>
        internal sealed class ExchangeRateUpdate
        {
            public CurrencyMessage Result;

            public SetLastPricesView View;

            public DateTime RequestedDate;

            public int Request;

            internal void Apply()
            {
                // Only the latest lookup applies, and none after the user typed a rate; a failed one
                // leaves the row without a rate to store.
                if (View.Date == RequestedDate && Request == Thread.VolatileRead(ref View.rateRequest))
                {
                    if (Result.Message != CurrencyQueryResult.Success)
                    {
                        View.rateFailed = true;
                    }
                    else
                    {
                        View.ExchangeRate = Result.Value;
                    }
                }
                Interlocked.Decrement(ref View.pendingLookups);
            }
        }

        /// <summary>
        /// Static, so every row and every later opening of the dialog shares one service built from
        /// the master account; the first row constructed creates it.
        /// </summary>
        private static CurrencyRateService currencyRateService;

        private readonly Instrument instrument;

        /// <summary>
        /// Stays at one when the instrument is priced in the base currency, since no lookup is
        /// queued then, and also when no lookup succeeds.
        /// </summary>
        private decimal exchangeRate = decimal.One;

        private int rateRequest;

        private int pendingLookups;

        private bool rateFailed;

        private DateTime date;

        private decimal price;

        private DateTime defaultDate;

        private decimal defaultPrice;

        public string Ticker
        {
            get
            {
                return instrument.Ticker;
            }
        }

        public InstrumentType AssertCategory
        {
            get
            {
                return instrument.Type;
            }
        }

        public Instrument Instrument
        {
            get
            {
                return instrument;
            }
        }

        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                date = value;
                // Every assignment queues a new lookup, including the one the constructor makes,
                // so several may run at once; only the latest, if it succeeds and its date still
                // matches the row's date, sets ExchangeRate.
                RequestExchangeRate();
            }
        }

        public decimal Price
        {
            get
            {
                return price;
            }
            set
            {
                price = value;
            }
        }

        public decimal ExchangeRate
        {
            get
            {
                return exchangeRate;
            }
            set
            {
                Interlocked.Increment(ref rateRequest);
                exchangeRate = value;
                rateFailed = false;
                RaisePropertyChanged("ExchangeRate");
            }
        }

        /// <summary>
        /// DefaultDate and DefaultPrice are set only in the constructor; Save compares against them
        /// to decide whether a row was edited.
        /// </summary>
        public DateTime DefaultDate
        {
            get
            {
                return defaultDate;
            }
            private set
            {
                defaultDate = value;
            }
        }

        public decimal DefaultPrice
        {
            get
            {
                return defaultPrice;
            }
            private set
            {
                defaultPrice = value;
            }
        }

        internal bool IsRatePending
        {
            get
            {
                return Thread.VolatileRead(ref pendingLookups) > 0;
            }
        }

        internal bool IsRateFailed
        {
            get
            {
                return rateFailed;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public SetLastPricesView(Instrument instrument, ExchangeRateWorkingContext erwc)
        {
            if (currencyRateService == null)
            {
                currencyRateService = new CurrencyRateService(PriraTor.ServiceContext.Current.ObjectModelService.MasterAccount);
            }
            this.instrument = instrument;
            Date = DateTime.Now;
            // Date is assigned first so both fields hold the same instant.
            DefaultDate = Date;
            PriceHistory lastPrice = PriceHistory.GetLastPrice(this.instrument.ID);
            decimal? num = null;
            if (lastPrice != null)
            {
                num = PriceHistory.GetLastPrice(this.instrument.ID).Close;
            }
            // With no stored price, Price and DefaultPrice both stay zero, so an untouched row
            // still matches its defaults and is skipped on save.
            if (num.HasValue)
            {
                decimal? num2 = num;
                Price = num2.Value;
                DefaultPrice = Price;
            }
            erwc.BinarySearch(instrument.ISOCurrencySymbol, Date, PriraTor.ServiceContext.Current.ObjectModelService.MasterAccount.ID);
            // This lookup is queued in addition to the one the Date setter already queued above.
            RequestExchangeRate();
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChangedEventHandler = PropertyChanged;
            if (propertyChangedEventHandler != null)
            {
                propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void RequestExchangeRate()
        {
            // A matching currency, for example USD against a USD base, needs no conversion, so the
            // rate is left at its current value.
            if (instrument.ISOCurrencySymbol == PriraTor.ServiceContext.Current.ObjectModelService.MasterAccount.BaseCurrency)
            {
                return;
            }
            Interlocked.Increment(ref pendingLookups);
            ThreadPool.QueueUserWorkItem(LoadExchangeRate, Interlocked.Increment(ref rateRequest));
        }

        /// <summary>
        /// Reads Date when the work item runs rather than when it was queued, so a date changed in
        /// between is the one looked up; the result, found or not, goes to Apply on the UI thread.
        /// </summary>
        private void LoadExchangeRate(object state)
        {
            if (currencyRateService == null)
            {
                Interlocked.Decrement(ref pendingLookups);
                return;
            }
            ExchangeRateUpdate update = new ExchangeRateUpdate();
            update.View = this;
            update.Request = (int)state;
            update.RequestedDate = Date;
            update.Result = currencyRateService.GetCurrencyRate(update.RequestedDate, instrument.ISOCurrencySymbol, PriraTor.ServiceContext.Current.ObjectModelService.MasterAccount.BaseCurrency);
            HelpLauncher.dpu(new Action(update.Apply));
        }
    }

    private readonly Instrument[] instruments;

    private IContainer components;

    private PanelControl panel5;

    private LabelControl labelControl1;

    private GridColumn colTicker;

    private PanelControl panel1;

    private SimpleButton buttonSave;

    private SimpleButton buttonCancel;

    private GridControl gridControl1;

    private GridColumn colAssertCategory;

    private GridView gridView1;

    private BindingSource bindingSource1;

    /// <summary>
    /// Holds the rows in the same order as the instruments array; LoadViews binds it to the grid in
    /// place of bindingSource1.
    /// </summary>
    private readonly BindingList<SetLastPricesView> views = new BindingList<SetLastPricesView>();

    private GridColumn colDate;

    private RepositoryItemDateEdit repositoryItemDateEdit1;

    private GridColumn colPrice;

    private GridColumn colExchangeRate;

    private RepositoryItemAssetCategory repositoryItemAssetCategory1;

    private RepositoryItemPriceTextEdit repositoryItemPriceTextEdit1;

    public SetLastPricesForm(Instrument[] instruments)
    {
        this.instruments = instruments;
        InitializeComponent();
        // InitializeComponent must run first, because LoadViews assigns gridControl1.DataSource.
        LoadViews();
    }

    private void LoadViews()
    {
        // Every row receives the same working context.
        ExchangeRateWorkingContext eRWC = CacheService.ExchangeRateWorkingContext;
        Instrument[] array = instruments;
        foreach (Instrument instrument in array)
        {
            views.Add(new SetLastPricesView(instrument, eRWC));
        }
        gridControl1.DataSource = views;
    }

    /// <summary>
    /// The form's Load handler restores these values unless the saved position is (0,0).
    /// </summary>
    private void SetLastPricesForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        Settings.Default.OpenPositionsLastPriceWindowPos = base.Location;
        Settings.Default.OpenPositionsLastPriceWindowSize = base.Size;
    }

    private void SetLastPricesForm_HelpRequested(object sender, HelpEventArgs e)
    {
        HelpLauncher.dpt(this, "Open positions view");
    }

    private void ShowHelp(object sender, CancelEventArgs e)
    {
        HelpLauncher.dpt(this, "Open positions view");
    }

    /// <summary>
    /// The Save button carries DialogResult OK, so the dialog closes after this handler. For
    /// example, a row whose price is changed from 10 to 10.5 with its date untouched counts as
    /// changed and is stored.
    /// </summary>
    private void buttonSave_Click(object sender, EventArgs e)
    {
        SetLastPricesView setLastPricesView = default(SetLastPricesView);
        Account[] allNonVirtual = CacheService.AccountWorkingContext.GetAllNonVirtual();
        foreach (SetLastPricesView item in views)
        {
            setLastPricesView = item;
            // A row counts as changed if either its date or its price differs from its default; a
            // row where only ExchangeRate changed is skipped.
            if (setLastPricesView.Date == setLastPricesView.DefaultDate && setLastPricesView.Price == setLastPricesView.DefaultPrice)
            {
                continue;
            }
            setLastPricesView.Instrument.PriceHistory.Add(setLastPricesView.Date, BarSize.Daily, null, setLastPricesView.Price, null, null, null);
            // A row whose rate lookup is still running or found no rate keeps its placeholder rate
            // out of storage.
            if (setLastPricesView.IsRatePending || setLastPricesView.IsRateFailed)
            {
                continue;
            }
            Account[] array = allNonVirtual;
            foreach (Account account in array)
            {
                // The same rate is recorded once per non-virtual account, keyed by the row's date
                // and currency.
                CurrencyRate.Ensure(setLastPricesView.Date, setLastPricesView.Instrument.ISOCurrencySymbol, account.ID, setLastPricesView.ExchangeRate);
            }
        }
        // Runs even when no row was saved.
        CacheService.ClearExchageRates();
    }

    private void SetLastPricesForm_HelpButtonClicked(object sender, CancelEventArgs e)
    {
        HelpLauncher.dpt(this, "Open positions view");
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(SetLastPricesForm));
        panel5 = new DevExpress.XtraEditors.PanelControl();
        labelControl1 = new DevExpress.XtraEditors.LabelControl();
        panel1 = new DevExpress.XtraEditors.PanelControl();
        buttonSave = new DevExpress.XtraEditors.SimpleButton();
        buttonCancel = new DevExpress.XtraEditors.SimpleButton();
        gridControl1 = new DevExpress.XtraGrid.GridControl();
        bindingSource1 = new System.Windows.Forms.BindingSource();
        gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
        colTicker = new DevExpress.XtraGrid.Columns.GridColumn();
        colAssertCategory = new DevExpress.XtraGrid.Columns.GridColumn();
        repositoryItemAssetCategory1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory();
        colDate = new DevExpress.XtraGrid.Columns.GridColumn();
        repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
        colPrice = new DevExpress.XtraGrid.Columns.GridColumn();
        repositoryItemPriceTextEdit1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit();
        colExchangeRate = new DevExpress.XtraGrid.Columns.GridColumn();
        ((System.ComponentModel.ISupportInitialize)panel5).BeginInit();
        panel5.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)panel1).BeginInit();
        panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)gridControl1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)bindingSource1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)gridView1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemAssetCategory1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemDateEdit1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemDateEdit1.VistaTimeProperties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemPriceTextEdit1).BeginInit();
        SuspendLayout();
        panel5.Appearance.BackColor = (System.Drawing.Color)componentResourceManager.GetObject("panel5.Appearance.BackColor");
        panel5.Appearance.Options.UseBackColor = true;
        panel5.Controls.Add(labelControl1);
        componentResourceManager.ApplyResources(panel5, "panel5");
        panel5.Name = "panel5";
        componentResourceManager.ApplyResources(labelControl1, "labelControl1");
        labelControl1.Name = "labelControl1";
        panel1.Controls.Add(buttonSave);
        panel1.Controls.Add(buttonCancel);
        componentResourceManager.ApplyResources(panel1, "panel1");
        panel1.Name = "panel1";
        componentResourceManager.ApplyResources(buttonSave, "buttonSave");
        buttonSave.DialogResult = System.Windows.Forms.DialogResult.OK;
        buttonSave.Name = "buttonSave";
        buttonSave.Click += new System.EventHandler(buttonSave_Click);
        componentResourceManager.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        buttonCancel.Name = "buttonCancel";
        gridControl1.DataSource = bindingSource1;
        componentResourceManager.ApplyResources(gridControl1, "gridControl1");
        gridControl1.MainView = gridView1;
        gridControl1.Name = "gridControl1";
        gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemAssetCategory1, repositoryItemDateEdit1, repositoryItemPriceTextEdit1 });
        gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridView1 });
        bindingSource1.DataSource = typeof(SetLastPricesForm.SetLastPricesView);
        gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colTicker, colAssertCategory, colDate, colPrice, colExchangeRate });
        gridView1.GridControl = gridControl1;
        gridView1.Name = "gridView1";
        gridView1.OptionsCustomization.AllowFilter = false;
        gridView1.OptionsCustomization.AllowGroup = false;
        gridView1.OptionsView.ShowGroupPanel = false;
        componentResourceManager.ApplyResources(colTicker, "colTicker");
        colTicker.FieldName = "Ticker";
        colTicker.Name = "colTicker";
        colTicker.OptionsColumn.ReadOnly = true;
        componentResourceManager.ApplyResources(colAssertCategory, "colAssertCategory");
        colAssertCategory.ColumnEdit = repositoryItemAssetCategory1;
        colAssertCategory.FieldName = "AssertCategory";
        colAssertCategory.Name = "colAssertCategory";
        colAssertCategory.OptionsColumn.ReadOnly = true;
        componentResourceManager.ApplyResources(repositoryItemAssetCategory1, "repositoryItemAssetCategory1");
        repositoryItemAssetCategory1.Name = "repositoryItemAssetCategory1";
        repositoryItemAssetCategory1.ShowIndexAssetCategory = false;
        componentResourceManager.ApplyResources(colDate, "colDate");
        colDate.ColumnEdit = repositoryItemDateEdit1;
        colDate.FieldName = "Date";
        colDate.Name = "colDate";
        componentResourceManager.ApplyResources(repositoryItemDateEdit1, "repositoryItemDateEdit1");
        repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
        {
            new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)componentResourceManager.GetObject("repositoryItemDateEdit1.Buttons"))
        });
        repositoryItemDateEdit1.DisplayFormat.FormatString = "g";
        repositoryItemDateEdit1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        repositoryItemDateEdit1.EditFormat.FormatString = "g";
        repositoryItemDateEdit1.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
        repositoryItemDateEdit1.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
        repositoryItemDateEdit1.VistaEditTime = DevExpress.Utils.DefaultBoolean.True;
        repositoryItemDateEdit1.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
        {
            new DevExpress.XtraEditors.Controls.EditorButton()
        });
        componentResourceManager.ApplyResources(colPrice, "colPrice");
        colPrice.ColumnEdit = repositoryItemPriceTextEdit1;
        colPrice.FieldName = "Price";
        colPrice.Name = "colPrice";
        componentResourceManager.ApplyResources(repositoryItemPriceTextEdit1, "repositoryItemPriceTextEdit1");
        repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
        componentResourceManager.ApplyResources(colExchangeRate, "colExchangeRate");
        colExchangeRate.ColumnEdit = repositoryItemPriceTextEdit1;
        colExchangeRate.FieldName = "ExchangeRate";
        colExchangeRate.Name = "colExchangeRate";
        componentResourceManager.ApplyResources(this, "$this");
        base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        base.Controls.Add(gridControl1);
        base.Controls.Add(panel1);
        base.Controls.Add(panel5);
        base.MaximizeBox = false;
        base.MinimizeBox = false;
        base.Name = "SetLastPricesXtraForm";
        base.ShowIcon = false;
        base.ShowInTaskbar = false;
        this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(SetLastPricesForm_HelpButtonClicked);
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(SetLastPricesForm_FormClosing);
        this.Load += new System.EventHandler(delegate (object p0, System.EventArgs p1)
        {
            if (PriraTor.Properties.Settings.Default.OpenPositionsLastPriceWindowPos != new System.Drawing.Point(0, 0))
            {
                base.Location = PriraTor.Properties.Settings.Default.OpenPositionsLastPriceWindowPos;
                base.Size = PriraTor.Properties.Settings.Default.OpenPositionsLastPriceWindowSize;
            }
        });
        this.HelpRequested += new System.Windows.Forms.HelpEventHandler(delegate
        {
            HelpLauncher.dpt(this, "Open positions view");
        });
        ((System.ComponentModel.ISupportInitialize)panel5).EndInit();
        panel5.ResumeLayout(false);
        panel5.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)panel1).EndInit();
        panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)gridControl1).EndInit();
        ((System.ComponentModel.ISupportInitialize)bindingSource1).EndInit();
        ((System.ComponentModel.ISupportInitialize)gridView1).EndInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemAssetCategory1).EndInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemDateEdit1.VistaTimeProperties).EndInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemDateEdit1).EndInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemPriceTextEdit1).EndInit();
        ResumeLayout(false);
    }
}
