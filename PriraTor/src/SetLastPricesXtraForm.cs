/*
 * Shows one editable grid row per instrument with a date, price and exchange rate, and on Save
 * writes changed prices to price history and their rates for each non-virtual account. Each row
 * starts at the current time and the instrument's last stored close. When the instrument's
 * currency differs from the master account's base currency, setting the row's date queues a rate
 * lookup on the thread pool. Lookups share one static rate service under a lock and hand results
 * back to the UI thread, where a request number decides whether a result still applies. Save reads
 * the pending and failed flags, so such a row saves its price but no rate.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Services;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Plugin.Import;
using PriraTor.Properties;
using PriraTor.ServiceModel;

public sealed class SetLastPricesXtraForm : XtraForm
{
	public class SetLastPricesView : INotifyPropertyChanged
	{
		/// <summary>
		/// Static, so the first row ever built creates it and every later row of every form shares
		/// it.
		/// </summary>
		private static PriraTor.ServiceModel.CurrencyRateService currencyRateService;

		private readonly InstrumentExt instrument;

		/// <summary>
		/// Starts at one and changes only through a finished lookup or a typed value, so a
		/// same-currency row saves a rate of one unless the user types another.
		/// </summary>
		private decimal exchangeRate = Decimal.One;

		/// <summary>
		/// Lookups queued but not yet finished. IsRatePending is true while any remain.
		/// </summary>
		private int pendingLookups;

		/// <summary>
		/// Each queued lookup takes the incremented value and each ExchangeRate set bumps it, so a
		/// result applies only if no later lookup or rate set has happened.
		/// </summary>
		private int rateRequest;

		/// <summary>
		/// Set by a failed lookup that still applied, and cleared only by the ExchangeRate setter;
		/// queuing a new lookup leaves it set.
		/// </summary>
		private bool rateFailed;

		private DateTime date;

		private readonly IAccountDatabaseService accountDatabaseService;

		private readonly ICurrencyRateDatabaseService currencyRateDatabaseService;

		private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;

		private readonly ISettingsService settingsService;

		private decimal price;

		/// <summary>
		/// DefaultDate and DefaultPrice hold the starting values; Save skips a row whose Date and
		/// Price still equal both.
		/// </summary>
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

		public InstrumentExt Instrument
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
				// Every date set, including the one in the constructor, queues a lookup for the
				// new date; no PropertyChanged is raised for Date.
				UpdateExchangeRate();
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
				// Bumping the request number first makes any lookup still running stale, so a
				// typed rate is not overwritten when that lookup returns.
				Interlocked.Increment(ref rateRequest);
				exchangeRate = value;
				rateFailed = false;
				RaisePropertyChanged("ExchangeRate");
			}
		}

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
				// Read with VolatileRead because the count can be lowered on a worker thread.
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

		internal void RaisePropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		private void UpdateExchangeRate()
		{
			string iSOCurrencySymbol = instrument.ISOCurrencySymbol;
			// When the currency matches the base currency, no lookup is queued and the current
			// rate is kept.
			if (iSOCurrencySymbol != accountDatabaseService.MasterAccount().BaseCurrency)
			{
				Interlocked.Increment(ref pendingLookups);
				// Date and request number are captured on the calling thread, so the worker looks
				// up the date that was set and ApplyRate can tell whether a newer request
				// superseded it.
				ThreadPool.QueueUserWorkItem(FetchExchangeRate, new object[] { date, Interlocked.Increment(ref rateRequest) });
			}
		}

		private void FetchExchangeRate(object state)
		{
			// With no service nothing is looked up, but the pending count is still released so the
			// row does not stay pending.
			if (currencyRateService == null)
			{
				Interlocked.Decrement(ref pendingLookups);
				return;
			}
			DateTime requestDate = (DateTime)((object[])state)[0];
			RateFetchContext context = new RateFetchContext
			{
				View = this,
				RequestDate = requestDate,
				Request = (int)((object[])state)[1]
			};
			// Uses the date captured when the lookup was queued. The rows share the one service, whose
			// cache takes one lookup at a time; a lookup that throws, as with no connection, fails.
			CurrencyMessage currencyMessage;
			try
			{
				lock (currencyRateService)
				{
					currencyMessage = currencyRateService.GetCurrencyRate(requestDate, instrument.ISOCurrencySymbol, accountDatabaseService.MasterAccount().BaseCurrency);
				}
			}
			catch (Exception)
			{
				currencyMessage = new CurrencyMessage { Message = CurrencyQueryResult.Error };
			}
			context.Result = currencyMessage;
			// ExchangeRate raises PropertyChanged, which the bound grid handles, so the result,
			// found or not, is marshalled to the UI thread.
			AppState.InvokeOnUi(new Action(context.ApplyRate));
		}

		/// <summary>
		/// The instrument and services are assigned before Date is set, because the Date setter
		/// reads them to queue the first lookup.
		/// </summary>
		public SetLastPricesView(InstrumentExt instrument, ICurrencyRateSeachService erwc, IAccountDatabaseService accountDatabaseService, ICurrencyRateDatabaseService currencyRateDatabaseService, IPriceHistoryDatabaseService priceHistoryDatabaseService, ISettingsService settingsService, ICurrencyRateDownloader currencyRateDownloader)
		{
			this.settingsService = settingsService;
			if (currencyRateService == null)
			{
				currencyRateService = new PriraTor.ServiceModel.CurrencyRateService(accountDatabaseService.MasterAccount(), erwc, settingsService, currencyRateDownloader);
			}
			this.instrument = instrument;
			this.accountDatabaseService = accountDatabaseService;
			this.currencyRateDatabaseService = currencyRateDatabaseService;
			this.priceHistoryDatabaseService = priceHistoryDatabaseService;
			Date = DateTime.Now;
			DefaultDate = Date;
			decimal? lastClose;
			if (this.priceHistoryDatabaseService.GetLastPrice(this.instrument.ID) == null)
			{
				lastClose = default(decimal?);
			}
			else
			{
				IDbPriceHistory lastPrice = this.priceHistoryDatabaseService.GetLastPrice(this.instrument.ID);
				lastClose = lastPrice.Close;
			}
			// With no stored price, Price and DefaultPrice both stay zero.
			if (lastClose.HasValue)
			{
				Price = lastClose.Value;
				DefaultPrice = Price;
			}
			erwc.BinarySearch(instrument.ISOCurrencySymbol, Date, this.accountDatabaseService.MasterAccount().ID);
			// For a foreign-currency instrument this is the second lookup: the Date setter took
			// request 1 and this takes request 2, so pendingLookups is 2. Request 1 is ignored
			// because 1 ≠ 2, while request 2 applies and its rate set bumps the number to 3.
			UpdateExchangeRate();
		}

		/// <summary>
		/// Carries one lookup's date, request number and result from the worker thread to ApplyRate
		/// on the UI thread.
		/// </summary>
		internal sealed class RateFetchContext
		{
			public CurrencyMessage Result;

			public SetLastPricesView View;

			public DateTime RequestDate;

			public int Request;

			internal void ApplyRate()
			{
				// Only the latest lookup applies, and none after the user typed a rate; a failed one
				// leaves the row without a rate to store.
				if (View.Date == RequestDate && Request == Thread.VolatileRead(ref View.rateRequest))
				{
					// A nonzero Message marks a failed query; zero counts as success and its Value
					// becomes the rate.
					if (Result.Message != 0)
					{
						View.rateFailed = true;
					}
					else
					{
						// Going through the setter bumps the request number, clears rateFailed and
						// refreshes the grid.
						View.ExchangeRate = Result.Value;
					}
				}
				// Runs whether or not the result applied, so stale lookups also release their
				// pending count.
				Interlocked.Decrement(ref View.pendingLookups);
			}
		}
	}

	private readonly InstrumentExt[] instruments;

	private readonly IAccountDatabaseService accountDatabaseService;

	private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;

	private readonly ICurrencyRateSeachService currencyRateSearchService;

	private readonly ICurrencyRateDatabaseService currencyRateDatabaseService;

	private readonly ISettingsService settingsService;

	private readonly ICurrencyRateDownloader currencyRateDownloader;

	/// <summary>
	/// A BindingList passes each row's PropertyChanged on to the grid as a list change.
	/// </summary>
	private readonly BindingList<SetLastPricesView> rows = new BindingList<SetLastPricesView>();

	private IContainer components;

	private PanelControl panel5;

	private LabelControl labelControl1;

	private PanelControl panel1;

	private SimpleButton buttonSave;

	private SimpleButton buttonCancel;

	private GridControl gridControl1;

	private BindingSource setLastPricesViewBindingSource;

	private GridView gridView1;

	private GridColumn colTicker;

	private GridColumn colAssertCategory;

	private GridColumn colDate;

	private GridColumn colPrice;

	private GridColumn colExchangeRate;

	private PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory repositoryItemAssetCategory1;

	private RepositoryItemDateEdit repositoryItemDateEdit1;

	private PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit repositoryItemPriceTextEdit1;

	public SetLastPricesXtraForm(InstrumentExt[] instruments, IAccountDatabaseService accountDatabaseService, IPriceHistoryDatabaseService priceHistoryDatabaseService, ICurrencyRateSeachService erwc, ICurrencyRateDatabaseService currencyRateDatabaseService, ISettingsService settingsService, ICurrencyRateDownloader currencyRateDownloader)
	{
		this.instruments = instruments;
		this.accountDatabaseService = accountDatabaseService;
		this.priceHistoryDatabaseService = priceHistoryDatabaseService;
		currencyRateSearchService = erwc;
		this.currencyRateDatabaseService = currencyRateDatabaseService;
		this.settingsService = settingsService;
		this.currencyRateDownloader = currencyRateDownloader;
		InitializeComponent();
		LoadRows();
	}

	/// <summary>
	/// Each row starts its own lookups as it is built. The BindingList then replaces the designer's
	/// BindingSource as the grid's data source.
	/// </summary>
	private void LoadRows()
	{
		foreach (InstrumentExt instrument in instruments)
		{
			rows.Add(new SetLastPricesView(instrument, currencyRateSearchService, accountDatabaseService, currencyRateDatabaseService, priceHistoryDatabaseService, settingsService, currencyRateDownloader));
		}
		gridControl1.DataSource = rows;
	}

	/// <summary>
	/// Column FieldName strings must match SetLastPricesView property names. Ticker and
	/// AssertCategory are read-only, the date editor shows and edits the time with format g, and
	/// ExchangeRate shares the price editor. Save has DialogResult OK, so the dialog closes after
	/// its Click handler runs.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(SetLastPricesXtraForm));
		panel5 = new PanelControl();
		labelControl1 = new LabelControl();
		panel1 = new PanelControl();
		buttonSave = new SimpleButton();
		buttonCancel = new SimpleButton();
		gridControl1 = new GridControl();
		setLastPricesViewBindingSource = new BindingSource();
		gridView1 = new GridView();
		colTicker = new GridColumn();
		colAssertCategory = new GridColumn();
		repositoryItemAssetCategory1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory();
		colDate = new GridColumn();
		repositoryItemDateEdit1 = new RepositoryItemDateEdit();
		colPrice = new GridColumn();
		repositoryItemPriceTextEdit1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit();
		colExchangeRate = new GridColumn();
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
		panel5.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("panel5.Appearance.BackColor");
		panel5.Appearance.Options.UseBackColor = true;
		panel5.Controls.Add(labelControl1);
		resources.ApplyResources(panel5, "panel5");
		panel5.Name = "panel5";
		resources.ApplyResources(labelControl1, "labelControl1");
		labelControl1.Name = "labelControl1";
		panel1.Controls.Add(buttonSave);
		panel1.Controls.Add(buttonCancel);
		resources.ApplyResources(panel1, "panel1");
		panel1.Name = "panel1";
		resources.ApplyResources(buttonSave, "buttonSave");
		buttonSave.DialogResult = DialogResult.OK;
		buttonSave.Name = "buttonSave";
		buttonSave.Click += new EventHandler(buttonSave_Click);
		resources.ApplyResources(buttonCancel, "buttonCancel");
		buttonCancel.DialogResult = DialogResult.Cancel;
		buttonCancel.Name = "buttonCancel";
		gridControl1.DataSource = setLastPricesViewBindingSource;
		resources.ApplyResources(gridControl1, "gridControl1");
		gridControl1.MainView = gridView1;
		gridControl1.Name = "gridControl1";
		gridControl1.RepositoryItems.AddRange(new RepositoryItem[3] { repositoryItemAssetCategory1, repositoryItemDateEdit1, repositoryItemPriceTextEdit1 });
		gridControl1.ViewCollection.AddRange(new BaseView[1] { gridView1 });
		setLastPricesViewBindingSource.DataSource = typeof(SetLastPricesView);
		gridView1.Columns.AddRange(new GridColumn[5] { colTicker, colAssertCategory, colDate, colPrice, colExchangeRate });
		gridView1.GridControl = gridControl1;
		gridView1.Name = "gridView1";
		gridView1.OptionsCustomization.AllowFilter = false;
		gridView1.OptionsCustomization.AllowGroup = false;
		gridView1.OptionsView.ShowGroupPanel = false;
		resources.ApplyResources(colTicker, "colTicker");
		colTicker.FieldName = "Ticker";
		colTicker.Name = "colTicker";
		colTicker.OptionsColumn.ReadOnly = true;
		resources.ApplyResources(colAssertCategory, "colAssertCategory");
		colAssertCategory.ColumnEdit = repositoryItemAssetCategory1;
		colAssertCategory.FieldName = "AssertCategory";
		colAssertCategory.Name = "colAssertCategory";
		colAssertCategory.OptionsColumn.ReadOnly = true;
		resources.ApplyResources(repositoryItemAssetCategory1, "repositoryItemAssetCategory1");
		repositoryItemAssetCategory1.Name = "repositoryItemAssetCategory1";
		repositoryItemAssetCategory1.ShowIndexAssetCategory = false;
		resources.ApplyResources(colDate, "colDate");
		colDate.ColumnEdit = repositoryItemDateEdit1;
		colDate.FieldName = "Date";
		colDate.Name = "colDate";
		resources.ApplyResources(repositoryItemDateEdit1, "repositoryItemDateEdit1");
		repositoryItemDateEdit1.Buttons.AddRange(new EditorButton[1]
		{
			new EditorButton((ButtonPredefines)resources.GetObject("repositoryItemDateEdit1.Buttons"))
		});
		repositoryItemDateEdit1.DisplayFormat.FormatString = "g";
		repositoryItemDateEdit1.DisplayFormat.FormatType = FormatType.DateTime;
		repositoryItemDateEdit1.EditFormat.FormatString = "g";
		repositoryItemDateEdit1.EditFormat.FormatType = FormatType.DateTime;
		repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
		repositoryItemDateEdit1.VistaDisplayMode = DefaultBoolean.True;
		repositoryItemDateEdit1.VistaEditTime = DefaultBoolean.True;
		repositoryItemDateEdit1.VistaTimeProperties.Buttons.AddRange(new EditorButton[1]
		{
			new EditorButton()
		});
		resources.ApplyResources(colPrice, "colPrice");
		colPrice.ColumnEdit = repositoryItemPriceTextEdit1;
		colPrice.FieldName = "Price";
		colPrice.Name = "colPrice";
		resources.ApplyResources(repositoryItemPriceTextEdit1, "repositoryItemPriceTextEdit1");
		repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
		resources.ApplyResources(colExchangeRate, "colExchangeRate");
		colExchangeRate.ColumnEdit = repositoryItemPriceTextEdit1;
		colExchangeRate.FieldName = "ExchangeRate";
		colExchangeRate.Name = "colExchangeRate";
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(gridControl1);
		Controls.Add(panel1);
		Controls.Add(panel5);
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "SetLastPricesXtraForm";
		ShowIcon = false;
		ShowInTaskbar = false;
		HelpButtonClicked += new CancelEventHandler(SetLastPricesXtraForm_HelpButtonClicked);
		FormClosing += new FormClosingEventHandler(SetLastPricesXtraForm_FormClosing);
		Load += new EventHandler(SetLastPricesXtraForm_Load);
		HelpRequested += new HelpEventHandler(SetLastPricesXtraForm_HelpRequested);
		((ISupportInitialize)panel5).EndInit();
		panel5.ResumeLayout(performLayout: false);
		panel5.PerformLayout();
		((ISupportInitialize)panel1).EndInit();
		panel1.ResumeLayout(performLayout: false);
		((ISupportInitialize)gridControl1).EndInit();
		((ISupportInitialize)setLastPricesViewBindingSource).EndInit();
		((ISupportInitialize)gridView1).EndInit();
		((ISupportInitialize)repositoryItemAssetCategory1).EndInit();
		((ISupportInitialize)repositoryItemDateEdit1.VistaTimeProperties).EndInit();
		((ISupportInitialize)repositoryItemDateEdit1).EndInit();
		((ISupportInitialize)repositoryItemPriceTextEdit1).EndInit();
		ResumeLayout(performLayout: false);
	}

	private void SetLastPricesXtraForm_Load(object sender, EventArgs e)
	{
		// A stored position of (0,0) is taken as never saved, so the designer's placement is kept.
		if (Settings.Default.OpenPositionsLastPriceWindowPos != new System.Drawing.Point(0, 0))
		{
			Location = Settings.Default.OpenPositionsLastPriceWindowPos;
			Size = Settings.Default.OpenPositionsLastPriceWindowSize;
		}
	}

	private void SetLastPricesXtraForm_FormClosing(object sender, FormClosingEventArgs e)
	{
		// Stored each time the form closes, whichever button closed it.
		Settings.Default.OpenPositionsLastPriceWindowPos = Location;
		Settings.Default.OpenPositionsLastPriceWindowSize = Size;
	}

	private void buttonSave_Click(object sender, EventArgs e)
	{
		SetLastPricesView setLastPricesView = default(SetLastPricesView);
		// Fetched once before the loop; each changed row whose rate lookup has finished and found a
		// rate, or whose rate was typed, stores its rate for every real account, not only the master
		// account.
		AccountExt[] allNonVirtual = accountDatabaseService.GetAllNonVirtual();
		foreach (SetLastPricesView item in rows)
		{
			setLastPricesView = item;
			// Only Date and Price are compared, so a row whose only edit is a typed exchange rate
			// is not saved.
			if (setLastPricesView.Date == setLastPricesView.DefaultDate && setLastPricesView.Price == setLastPricesView.DefaultPrice)
			{
				continue;
			}
			priceHistoryDatabaseService.Add(setLastPricesView.Instrument, setLastPricesView.Date, BarSize.OneDay, null, setLastPricesView.Price, null, null, null);
			// The price is already written; a row still waiting on its lookup, or whose lookup
			// failed, skips only the rate.
			if (setLastPricesView.IsRatePending || setLastPricesView.IsRateFailed)
			{
				continue;
			}
			foreach (AccountExt accountExt in allNonVirtual)
			{
				currencyRateDatabaseService.Ensure(setLastPricesView.Date, setLastPricesView.Instrument.ISOCurrencySymbol, accountExt.ID, setLastPricesView.ExchangeRate);
			}
		}
	}

	/// <summary>
	/// F1 and the title-bar help button open the same help topic.
	/// </summary>
	private void SetLastPricesXtraForm_HelpRequested(object sender, HelpEventArgs e)
	{
		AppState.ShowHelpForForm(this, "Open positions view");
	}

	private void SetLastPricesXtraForm_HelpButtonClicked(object sender, CancelEventArgs e)
	{
		AppState.ShowHelpForForm(this, "Open positions view");
	}

	/// <summary>
	/// Disposes the designer component container when called with disposing true, then lets the
	/// base form release its controls.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
}
