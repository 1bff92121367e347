/*
 * Wraps each instrument of the given array in a row view that is bound to the grid, where the user
 * edits each row's date and price. When a row is built, it records the current time and the last
 * close as its defaults. Whenever its date is set, it queues a background currency lookup, unless
 * the instrument's currency is the master account's base currency; the result is applied in a
 * delegate handed to es.dms. On save, only rows whose date or price differ from their defaults add
 * a daily price bar and, unless the row's lookup runs or found no rate, write their exchange rate
 * for every account. After the loop, dr.daw is called.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.ObjectModel;
using PriraTor.Plugin.Import;
using PriraTor.Properties;
using PriraTor.ServiceModel;
using PriraTor.ServiceModel.ImportService;

public sealed class SetLastPricesXtraForm : XtraForm
{
	public class SetLastPricesView : INotifyPropertyChanged
	{
		/// <summary>
		/// Static, so one service is shared by every row and every form instance; the first row
		/// built creates it for the master account.
		/// </summary>
		private static CurrencyRateService currencyRateService;

		private readonly Instrument instrument;

		/// <summary>
		/// Starts at 1, so instruments already in the base currency, which never request a rate,
		/// are saved with rate 1.
		/// </summary>
		private decimal exchangeRate = 1m;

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

		public Instrument.InstrumentType AssertCategory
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
				// Every set, including grid edits and the constructor's, queues a new background
				// lookup for the chosen date.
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
				exchangeRate = value;
				rateFailed = false;
				// The notification lets the bound grid refresh the rate column when a background
				// result arrives after the row is shown.
				OnPropertyChanged("ExchangeRate");
			}
		}

		public DateTime DefaultDate
		{
			get
			{
				return defaultDate;
			}
		}

		public decimal DefaultPrice
		{
			get
			{
				return defaultPrice;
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
				currencyRateService = new CurrencyRateService(ServiceContext.Current.ObjectModelService.MasterAccount);
			}
			this.instrument = instrument;
			// Set through the property so a lookup is queued; the defaults captured next are what
			// the save handler compares against.
			Date = DateTime.Now;
			SetDefaultDate(Date);
			// With no price history, Price and DefaultPrice both stay 0.
			decimal? close = null;
			if (PriceHistory.GetLastPrice(this.instrument.ID) != null)
			{
				close = PriceHistory.GetLastPrice(this.instrument.ID).Close;
			}
			if (close.HasValue)
			{
				Price = close.Value;
				SetDefaultPrice(Price);
			}
			erwc.BinarySearch(instrument.ISOCurrencySymbol, Date, ServiceContext.Current.ObjectModelService.MasterAccount.ID);
			RequestExchangeRate();
		}

		internal void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void SetDefaultDate(DateTime value)
		{
			defaultDate = value;
		}

		private void SetDefaultPrice(decimal value)
		{
			defaultPrice = value;
		}

		private void RequestExchangeRate()
		{
			// When the currencies match, no lookup runs and the rate keeps its current value.
			if (!(instrument.ISOCurrencySymbol == ServiceContext.Current.ObjectModelService.MasterAccount.BaseCurrency))
			{
				Interlocked.Increment(ref pendingLookups);
				ThreadPool.QueueUserWorkItem(new WaitCallback(LoadExchangeRate), date);
			}
		}

		private void LoadExchangeRate(object state)
		{
			if (currencyRateService == null)
			{
				Interlocked.Decrement(ref pendingLookups);
				return;
			}
			DateTime requestedDate = (DateTime)state;
			CurrencyMessage currencyMessage = currencyRateService.GetCurrencyRate(requestedDate, instrument.ISOCurrencySymbol, ServiceContext.Current.ObjectModelService.MasterAccount.BaseCurrency);
			// Any result other than Successful leaves the rate unchanged, for example still 1 on a
			// fresh row, and the row without a rate to store.
			es.dms(delegate
			{
				if (requestedDate == date)
				{
					if (currencyMessage.Message == CurrencyQueryResult.Successful)
					{
						ExchangeRate = currencyMessage.Value;
					}
					else
					{
						rateFailed = true;
					}
				}
				Interlocked.Decrement(ref pendingLookups);
			});
		}
	}

	private IContainer components;

	private PanelControl panel5;

	private LabelControl labelControl1;

	private PanelControl panel1;

	private SimpleButton buttonSave;

	private SimpleButton buttonCancel;

	private GridControl gridControl1;

	private GridView gridView1;

	private BindingSource setLastPricesViewBindingSource;

	private GridColumn colTicker;

	private GridColumn colAssertCategory;

	private GridColumn colDate;

	private GridColumn colPrice;

	private GridColumn colExchangeRate;

	private RepositoryItemAssetCategory repositoryItemAssetCategory1;

	private RepositoryItemPriceTextEdit repositoryItemPriceTextEdit1;

	private readonly Instrument[] instruments;

	private readonly BindingList<SetLastPricesView> views = new BindingList<SetLastPricesView>();

	private RepositoryItemDateEdit repositoryItemDateEdit1;

	public SetLastPricesXtraForm(Instrument[] instrument)
	{
		instruments = instrument;
		InitializeComponent();
		// Must run after InitializeComponent, since it replaces the DataSource that
		// InitializeComponent sets on the grid.
		LoadViews();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(SetLastPricesXtraForm));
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
		repositoryItemAssetCategory1 = new RepositoryItemAssetCategory();
		colDate = new GridColumn();
		repositoryItemDateEdit1 = new RepositoryItemDateEdit();
		colPrice = new GridColumn();
		repositoryItemPriceTextEdit1 = new RepositoryItemPriceTextEdit();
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
		panel5.Appearance.BackColor = (Color)componentResourceManager.GetObject("panel5.Appearance.BackColor");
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
		buttonSave.DialogResult = DialogResult.OK;
		buttonSave.Name = "buttonSave";
		buttonSave.Click += new EventHandler(buttonSave_Click);
		componentResourceManager.ApplyResources(buttonCancel, "buttonCancel");
		buttonCancel.DialogResult = DialogResult.Cancel;
		buttonCancel.Name = "buttonCancel";
		gridControl1.DataSource = setLastPricesViewBindingSource;
		componentResourceManager.ApplyResources(gridControl1, "gridControl1");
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
		repositoryItemDateEdit1.Buttons.AddRange(new EditorButton[1]
		{
			new EditorButton((ButtonPredefines)componentResourceManager.GetObject("repositoryItemDateEdit1.Buttons"))
		});
		((RepositoryItem)repositoryItemDateEdit1).DisplayFormat.FormatString = "g";
		((RepositoryItem)repositoryItemDateEdit1).DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
		((RepositoryItem)repositoryItemDateEdit1).EditFormat.FormatString = "g";
		((RepositoryItem)repositoryItemDateEdit1).EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
		((RepositoryItem)repositoryItemDateEdit1).Name = "repositoryItemDateEdit1";
		repositoryItemDateEdit1.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
		repositoryItemDateEdit1.VistaEditTime = DevExpress.Utils.DefaultBoolean.True;
		repositoryItemDateEdit1.VistaTimeProperties.Buttons.AddRange(new EditorButton[1]
		{
			new EditorButton()
		});
		componentResourceManager.ApplyResources(colPrice, "colPrice");
		colPrice.ColumnEdit = repositoryItemPriceTextEdit1;
		colPrice.FieldName = "Price";
		colPrice.Name = "colPrice";
		componentResourceManager.ApplyResources(repositoryItemPriceTextEdit1, "repositoryItemPriceTextEdit1");
		repositoryItemPriceTextEdit1.Digits = 5;
		repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
		componentResourceManager.ApplyResources(colExchangeRate, "colExchangeRate");
		colExchangeRate.ColumnEdit = repositoryItemPriceTextEdit1;
		colExchangeRate.FieldName = "ExchangeRate";
		colExchangeRate.Name = "colExchangeRate";
		componentResourceManager.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Font;
		base.Controls.Add(gridControl1);
		base.Controls.Add(panel1);
		base.Controls.Add(panel5);
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = "SetLastPricesXtraForm";
		base.ShowIcon = false;
		base.ShowInTaskbar = false;
		HelpButtonClicked += delegate
		{
			es.dmq(this, "Open positions view");
		};
		base.FormClosing += SetLastPricesXtraForm_FormClosing;
		Load += delegate
		{
			if (Settings.Default.OpenPositionsLastPriceWindowPos != default(Point))
			{
				base.Location = Settings.Default.OpenPositionsLastPriceWindowPos;
				base.Size = Settings.Default.OpenPositionsLastPriceWindowSize;
			}
		};
		HelpRequested += SetLastPricesXtraForm_HelpRequested;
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

	private void LoadViews()
	{
		ExchangeRateWorkingContext exchangeRateContext = dr.dau();
		Instrument[] array = instruments;
		foreach (Instrument instrument in array)
		{
			views.Add(new SetLastPricesView(instrument, exchangeRateContext));
		}
		// The grid is bound to the list itself, so rate notifications from each view reach it.
		gridControl1.DataSource = views;
	}

	private void SetLastPricesXtraForm_FormClosing(object send, FormClosingEventArgs e)
	{
		// Saved on every close, whichever button was used; the Load handler restores these only
		// when a non-default position was stored.
		Settings.Default.OpenPositionsLastPriceWindowPos = base.Location;
		Settings.Default.OpenPositionsLastPriceWindowSize = base.Size;
	}

	private void buttonSave_Click(object send, EventArgs e)
	{
		SetLastPricesView setLastPricesView = null;
		Account[] all = Account.GetAll();
		foreach (SetLastPricesView item in views)
		{
			setLastPricesView = item;
			// A row is skipped only when both values match their defaults; for example, an
			// unchanged date with the price moved from 1.2 to 1.25 is saved.
			if (setLastPricesView.Date == setLastPricesView.DefaultDate && setLastPricesView.Price == setLastPricesView.DefaultPrice)
			{
				continue;
			}
			// Adds a daily bar at the row's date carrying the edited price; the other bar values
			// are passed as null.
			setLastPricesView.Instrument.PriceHistory.Add(setLastPricesView.Date, PriceHistory.BarSize.DailyHistory, null, setLastPricesView.Price, null, null, null);
			// A row whose rate lookup is still running or found no rate keeps its placeholder rate
			// out of storage.
			if (setLastPricesView.IsRatePending || setLastPricesView.IsRateFailed)
			{
				continue;
			}
			Account[] array = all;
			foreach (Account account in array)
			{
				// The same rate is written for every account, not only the master account.
				CurrencyRate.Ensure(setLastPricesView.Date, setLastPricesView.Instrument.ISOCurrencySymbol, account.ID, setLastPricesView.ExchangeRate);
			}
		}
		// Called once after the loop, even when no row changed.
		dr.daw();
	}

	private void SetLastPricesXtraForm_HelpRequested(object sender, HelpEventArgs e)
	{
		es.dmq(this, "Open positions view");
	}
}
