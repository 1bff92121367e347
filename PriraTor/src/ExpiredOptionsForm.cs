/*
 * Lists expired option positions in a grid, fills in their closing prices from the underlying's
 * daily price history, and then hands the list to the close service. The constructor loads the
 * list and starts a thread-pool job that works out prices, downloading missing history first.
 * Price results are written back on the UI thread because the grid is bound to the same objects.
 * The OK button queues a second thread-pool job, which waits on a reset event until the price job
 * has finished before closing the options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Calculations;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;

internal sealed partial class ExpiredOptionsForm : XtraForm
{
	private readonly ICloseExpiredOptions closeExpiredOptions;

	private readonly IInstrumentDatabaseService instrumentDatabaseService;

	private readonly IPriceHistoryWorkingContext priceHistoryContext;

	private readonly IQuoteFeedService quoteFeedService;

	private readonly IUpdateService updateService;

	/// <summary>
	/// Replaced in LoadExpiredOptions before binding, so the grid shows the service's list and not
	/// this empty one.
	/// </summary>
	private BindingList<ExpiredOptions> expiredOptions = new BindingList<ExpiredOptions>();

	/// <summary>
	/// Starts unsignalled and is set only once the price job ends, whether it succeeds or fails, so
	/// CloseOptions never runs against prices still being filled in.
	/// </summary>
	private readonly System.Threading.ManualResetEvent closePricesLoaded = new System.Threading.ManualResetEvent(false);

	public ExpiredOptionsForm(ICloseExpiredOptions closeExpiredOptions, IPriceHistoryWorkingContext priceHistoryContext, IInstrumentDatabaseService instrumentDatabaseService, IQuoteFeedService quoteFeedService, IUpdateService updateService)
	{
		this.instrumentDatabaseService = instrumentDatabaseService;
		this.closeExpiredOptions = closeExpiredOptions;
		this.quoteFeedService = quoteFeedService;
		this.updateService = updateService;
		this.priceHistoryContext = priceHistoryContext;
		this.InitializeComponent();
		// Must run before the binding lines below, which bind whatever list LoadExpiredOptions has
		// stored.
		this.LoadExpiredOptions();
		this.gridControl1.DataSource = this.expiredOptionsBindingSource;
		this.expiredOptionsBindingSource.DataSource = this.expiredOptions;
	}

	private void LoadExpiredOptions()
	{
		this.expiredOptions = this.closeExpiredOptions.GetExpiredOptions();
		System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.LoadClosePrices));
	}

	/// <summary>
	/// One pass over the options: an option whose underlying has a daily bar dated on the Friday on
	/// or before its expiry gets its price applied. When download is true, the underlyings of the
	/// other options are gathered and their quotes downloaded in one call.
	/// </summary>
	private void UpdateClosePrices(bool download)
	{
		List<InstrumentExt> list = new List<InstrumentExt>();
		foreach (ExpiredOptions expiredOption in this.expiredOptions)
		{
			ExpiredOptionsForm.OptionHolder optionHolder = new ExpiredOptionsForm.OptionHolder();
			optionHolder.expiredOption = expiredOption;
			ExpiredOptionsForm.InstrumentContext instrumentContext = new ExpiredOptionsForm.InstrumentContext();
			instrumentContext.optionHolder = optionHolder;
			instrumentContext.instrument = instrumentContext.optionHolder.expiredOption.Instrument;
			// Options with no expiry date or no underlying are skipped and keep whatever close
			// price they had.
			if (!instrumentContext.instrument.ExpirationDate.HasValue)
			{
				continue;
			}
			long? underlyingInstrumentID = instrumentContext.instrument.UnderlyingInstrumentID;
			if (!underlyingInstrumentID.HasValue)
			{
				continue;
			}
			ExpiredOptionsForm.ExpiryPriceContext priceContext = new ExpiredOptionsForm.ExpiryPriceContext();
			priceContext.instrumentContext = instrumentContext;
			IPriceHistory priceHistory = this.priceHistoryContext.GetClosestDate(underlyingInstrumentID.Value, BarSize.OneDay, instrumentContext.instrument.ExpirationDate.Value);
			priceContext.priceHistory = priceHistory;
			// Takes the bar closest to the expiry date, but only a bar from the expiry week's
			// Friday counts as the expiry price.
			if (priceContext.priceHistory != null && priceContext.priceHistory.Date.Date == this.GetLastFriday(instrumentContext.instrument.ExpirationDate.Value.Date))
			{
				AppState.InvokeOnUi(new Action(priceContext.ApplyClosePrice));
			}
			else if (download)
			{
				underlyingInstrumentID = instrumentContext.instrument.UnderlyingInstrumentID;
				if (underlyingInstrumentID.HasValue)
				{
					InstrumentExt instrumentExt = this.instrumentDatabaseService.Load(underlyingInstrumentID.Value);
					if (instrumentExt != null)
					{
						list.Add(instrumentExt);
					}
				}
			}
		}
		if (download && list.Count > 0)
		{
			AppState.InvokeOnUi(new Action(this.ShowDownloadingLabel));
			this.quoteFeedService.StartDownload(list, false, false);
			AppState.InvokeOnUi(new Action(this.HideDownloadingLabel));
		}
	}

	/// <summary>
	/// Walks back one day at a time until it reaches a Friday, for example Sunday the 21st gives
	/// Friday the 19th. A Friday is returned as it is.
	/// </summary>
	private DateTime GetLastFriday(DateTime date)
	{
		if (date.DayOfWeek == DayOfWeek.Friday)
		{
			return date;
		}
		return this.GetLastFriday(date.AddDays(-1.0));
	}

	private void ExpiredOptionsForm_HelpRequested(object sender, HelpEventArgs e)
	{
		AppState.ShowHelpForForm(this, "Tools menu");
	}

	private void simpleButton2_Click(object sender, EventArgs e)
	{
		System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.CloseOptions));
	}

	private void LoadClosePrices(object state)
	{
		try
		{
			// The first pass applies prices already stored and downloads the rest. The second
			// pass, without downloading, picks up the newly stored bars.
			this.UpdateClosePrices(true);
			this.UpdateClosePrices(false);
		}
		catch (Exception ex)
		{
			UiFeedbackHost.ShowExceptionReport(ex);
		}
		finally
		{
			this.closePricesLoaded.Set();
		}
	}

	private void ShowDownloadingLabel()
	{
		this.labelControlDownloadingPrices.Visible = true;
	}

	private void HideDownloadingLabel()
	{
		this.labelControlDownloadingPrices.Visible = false;
	}

	private void CloseOptions(object state)
	{
		try
		{
			// Blocks this pool thread, not the UI, until LoadClosePrices has finished both passes.
			this.closePricesLoaded.WaitOne();
			this.closeExpiredOptions.Close(this.expiredOptions, UiFeedbackHost.GetUiFeedbackService());
			// Posted to the UI thread so trade-change listeners run there after the close has
			// finished.
			AppState.PostToUi(new Action(this.OnOptionsClosed));
		}
		catch (Exception ex)
		{
			UiFeedbackHost.ShowExceptionReport(ex);
		}
	}

	private void OnOptionsClosed()
	{
		this.updateService.RaiseTradesChanged();
	}

	private sealed class OptionHolder
	{
		public ExpiredOptions expiredOption;
	}

	private sealed class ExpiryPriceContext
	{
		/// <summary>
		/// Only calls get a price here: the close minus the strike, floored at zero. A close of 105
		/// with strike 100 gives 5, and a close of 95 gives 0.
		/// </summary>
		internal void ApplyClosePrice()
		{
			if (this.instrumentContext.instrument.OptType == OptionType.Call && this.priceHistory.Close != null)
			{
				decimal? intrinsicValue = this.priceHistory.Close - this.instrumentContext.instrument.Strike;
				this.instrumentContext.optionHolder.expiredOption.ClosePrice = ((intrinsicValue.GetValueOrDefault() < 0m && intrinsicValue != null) ? 0m : intrinsicValue.Value);
			}
		}

		public PriraTor.Common.IPriceHistory priceHistory;

		public ExpiredOptionsForm.InstrumentContext instrumentContext;
	}

	private sealed class InstrumentContext
	{
		public InstrumentExt instrument;

		public ExpiredOptionsForm.OptionHolder optionHolder;
	}
}
