/*
 * A docked grid lists only instruments whose Benchmark flag is set, reusing the instrument list
 * base class with a benchmark preset layout and the benchmark and watch list columns hidden.
 * UpdateData queries all instruments on a background task, keeps the flagged ones and binds them
 * back on the UI thread. The grid handlers keep the flag in step with edits: new rows are flagged,
 * rows removed with Delete are unflagged and the list is reloaded. A row whose save throws is
 * merged into the instrument that Ensure returns for its fields, and that instrument is flagged
 * instead.
 */
using System.Linq;
using System.Threading.Tasks;
using PriraTor.Common.Interfaces;
using PriraTor.Common.License;
using PriraTor.View;

namespace PriraTor.DockSuite
{
	public class BenchmarksDockContent : InstrumentListDockContent
	{
		/// <summary>
		/// Kept only so UpdateData can open a calculation scope around its query.
		/// </summary>
		readonly PriraTor.ServiceModel.IDatabaseCalculationService _DatabaseCalculationService;

		private System.ComponentModel.IContainer components;

		public BenchmarksDockContent(
			PriraTor.Database.Extensibility.Services.IAccountDatabaseService accountDatabaseService,
			PriraTor.Framework.ServiceModel.IPositionCalculationService positionCalculationService,
			PriraTor.Framework.PositionAssignment.IPositionAssignmentService positionAssignmentService,
			PriraTor.Database.Extensibility.Services.IInstrumentDatabaseService instrumentDatabaseService,
			PriraTor.StrategyRecognition.IStrategyAssigner strategyAssigner,
			PriraTor.Framework.DbServices.IChartTemplateDatabaseService chartTemplateDatabaseService,
			PriraTor.Framework.DbServices.IChartObjectDatabaseService chartObjectDatabaseService,
			PriraTor.Framework.DbServices.ISplitEventDatabaseService splitEventDatabaseService,
			PriraTor.Framework.DbServices.IPositionDatabaseService positionDatabaseService,
			PriraTor.Framework.Calculation.IMaeMfeCalculator maeMfeCalculator,
			PriraTor.Framework.DbServices.IOrderDatabaseService orderDatabaseService,
			PriraTor.View.IViewFactory viewFactory,
			PriraTor.Framework.DbServices.IPresetDatabaseService presetDatabaseService,
			PriraTor.Framework.DbServices.IPriceHistoryDatabaseService priceHistoryDatabaseService,
			PriraTor.ServiceModel.IDatabaseCalculationService databaseCalculationService,
			PriraTor.ServiceModel.ISettingsService settingsService,
			ILicenseService licenseService,
			PriraTor.ServiceModel.IQuoteFeedService quoteFeedService,
			IStockChartDataProvider stockChartDataProvider,
			PriraTor.Framework.DbServices.ITradeDatabaseService tradeDatabaseService,
			PriraTor.ServiceModel.IUpdateService updateService,
			global::IMarketGridBinder gridColumnSelectorService
			)
			: base(accountDatabaseService, positionCalculationService, positionAssignmentService,
				   instrumentDatabaseService, strategyAssigner, chartTemplateDatabaseService,
				   chartObjectDatabaseService, tradeDatabaseService,
				   splitEventDatabaseService, maeMfeCalculator, positionDatabaseService,
				   orderDatabaseService, presetDatabaseService, priceHistoryDatabaseService,
				   settingsService, licenseService, quoteFeedService, stockChartDataProvider,
				   viewFactory, updateService, gridColumnSelectorService)
		{
			_DatabaseCalculationService = databaseCalculationService;
			this.InitializeComponent();
			// Every row shown is filtered to Benchmark true, so the benchmark column would hold
			// the same value on each row.
			this.colBenchmark.Visible = false;
			this.colWatchList.Visible = false;

			// The benchmark summary preset sets the grid layout for this view, and the grid is put
			// in manual modification mode afterwards.
			_GridExtension.LoadLayout(Database.Extensibility.Enums.PresetType.BenchmarksSummaryPreset);
			this.ManualModification(true);
		}

		/// <summary>
		/// Left empty so settings changes trigger none of the base class handling in this view.
		/// </summary>
		protected override void UpdateService_SettingsChanged(object sender, System.EventArgs e)
		{
		}

		protected override void UpdateData()
		{
			// The task is discarded, so the continuation is the only place its faults surface, and
			// it runs only when the task faulted.
			_ = Task.Factory.StartNew(() =>
			  {
				  System.ComponentModel.BindingList<PriraTor.View.InstrumentView> list;
				  // The list is built while the scope from StartCalculation is open, and the scope
				  // is disposed before the UI work is queued.
				  using (this._DatabaseCalculationService.StartCalculation())
				  {
					  list = this._ViewFactory.CreateInstrumentViewBindingList(
						  this._InstrumentDatabaseService.GetAll().Where(
							  i => i.Benchmark));
				  }
				  // The binding source is bound to grid controls, so it is assigned through the UI
				  // thread.
				  AppState.InvokeOnUi(() =>
				  {
					  this.instrumentViewBindingSource.DataSource = list;
					  this.Invalidate(true);
				  });
			  }).ContinueWith(t => UiFeedbackHost.ShowExceptionReport(t.Exception),
				  TaskContinuationOptions.OnlyOnFaulted);
		}

		protected override void gridViewInstruments_InitNewRow(object sender,
			DevExpress.XtraGrid.Views.Grid.InitNewRowEventArgs e)
		{
			var gridView = sender as DevExpress.XtraGrid.Views.Grid.GridView;
			if (gridView != null)
			{
				// During InitNewRow the focused row is the row being added, so the new instrument
				// starts out as a benchmark.
				var insrumentView = gridView.GetFocusedRow() as PriraTor.View.InstrumentView;
				if (insrumentView != null)
				{
					insrumentView.Benchmark = true;
				}
			}
		}

		protected override void gridViewInstruments_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.Delete)
			{
				var gridView = sender as DevExpress.XtraGrid.Views.Grid.GridView;
				if (gridView != null)
				{
					var rowHandles = gridView.GetSelectedRows();
					// The loop variable is an index into the array, and the actual grid handle is
					// read from rowHandles at that index.
					for (int rowHandle = 0; rowHandle < rowHandles.Length; rowHandle++)
					{
						int currentRowHandle = rowHandles[rowHandle];
						var instrumentView = gridView.GetRow(currentRowHandle) as PriraTor.View.InstrumentView;
						if (instrumentView != null)
						{
							// Rows are not deleted, only unflagged, so the reload at the end drops
							// them from this list.
							instrumentView.Benchmark = false;
						}
					}
				}
			}
			// The reload runs after every key press, not only after Delete.
			this.UpdateData();
		}

		protected override void gridViewInstruments_ValidateRow(object sender, DevExpress.XtraGrid.Views.Base.ValidateRowEventArgs e)
		{
			var instrumentView = e.Row as PriraTor.View.InstrumentView;
			try
			{
				if (instrumentView != null)
				{
					// Any exception from Update goes to the catch block below instead of marking
					// the row invalid.
					instrumentView.Update();
					e.Valid = true;
					e.ErrorText = "";
				}
			}
			catch
			{
				if (instrumentView != null)
				{
					// The row's fields are passed to Ensure, and the instrument it returns is
					// flagged and saved in place of the row, whose unsaved view is then deleted.
					var existingInstrumentWithSameTicker = this._InstrumentDatabaseService.Ensure(
						instrumentView.Ticker, instrumentView.Description, instrumentView.UnderlyingSymbol,
						instrumentView.ISOCurrencySymbol, instrumentView.Type, instrumentView.Multiplier,
						instrumentView.ExpirationDate, instrumentView.OptType, instrumentView.Strike,
						instrumentView.UnderlyingInstrumentID, instrumentView.PrimaryExchange);
					existingInstrumentWithSameTicker.Benchmark = true;
					this._InstrumentDatabaseService.Update(existingInstrumentWithSameTicker);
					e.Valid = true;
					instrumentView.Delete();
				}
				// Listeners are notified even when the row was not an InstrumentView.
				this._UpdateService.RaiseInstrumentsChanged();
			}
		}

		private void BenchmarksDockContent_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			// Opens the help topic keyed by this string for the control.
			AppState.ShowHelpForControl(this, "Benchmarks view");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BenchmarksDockContent));
			((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).BeginInit();
			this.SuspendLayout();
			resources.ApplyResources(this, "$this");
			this.Name = "BenchmarksDockContent";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.BenchmarksDockContent_HelpRequested);
			((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
