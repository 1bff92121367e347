/*
 * Shows the instruments whose WatchList flag is set, in a grid inherited from the instrument list
 * panel, and lets the user add and remove them there. UpdateData loads the list on a pool thread
 * inside a calculation scope and hands the binding list to the UI thread. A new grid row is marked
 * as a watch-list entry, and validating a row writes it back through its own Update or, if that
 * throws, through the instrument database service. The Delete key clears the flag on the selected
 * rows and reloads, so those instruments drop out of the filtered list.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Common.Interfaces;
using PriraTor.Common.License;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;
using PriraTor.View;

#endregion

namespace PriraTor.DockSuite
{
	public class WatchListDockContent : InstrumentListDockContent
	{
        /// <summary>
        /// Not passed to the base class; it is used only in UpdateData, to open a calculation scope
        /// around loading the instruments.
        /// </summary>
        private readonly IDatabaseCalculationService _DatabaseCalculationService;

		#region Construction and destruction

        public WatchListDockContent(IAccountDatabaseService accountDatabaseService,
                                     IPositionCalculationService positionCalculationService, 
                                     IPositionAssignmentService positionAssignmentService, 
                                     IInstrumentDatabaseService instrumentDatabaseService, 
                                     IStrategyAssigner strategyAssigner,
                                     IChartTemplateDatabaseService chartTemplateDatabaseService,
                                     ITradeDatabaseService tradeDatabaseService, 
                                     ISplitEventDatabaseService splitEventDatabaseService, 
                                     IViewFactory viewFactory,
                                     IPositionDatabaseService positionDatabaseService,
                                     IMaeMfeCalculator maeMfeCalculator,
                                     IOrderDatabaseService orderDatabaseService,
                                     IPresetDatabaseService presetDatabaseService,
                                     IPriceHistoryDatabaseService priceHistoryDatabaseService,
                                     IDatabaseCalculationService databaseCalculationService,
                                     ISettingsService settingsService,
                                     ILicenseService licenseService,
                                    IQuoteFeedService quoteFeedService,
                                    IStockChartDataProvider stockChartDataProvider,
                                     IChartObjectDatabaseService chartObjectDatabaseService,
                                     IUpdateService updateService,
                                     IMarketGridBinder gridColumnSelectorService)
            : base(accountDatabaseService, positionCalculationService, positionAssignmentService, instrumentDatabaseService, strategyAssigner,
                   chartTemplateDatabaseService,chartObjectDatabaseService, tradeDatabaseService, splitEventDatabaseService, maeMfeCalculator, positionDatabaseService, orderDatabaseService, presetDatabaseService, priceHistoryDatabaseService,
                   settingsService, licenseService, quoteFeedService, stockChartDataProvider, viewFactory, updateService, gridColumnSelectorService)
		{
            _DatabaseCalculationService = databaseCalculationService;
			InitializeComponent();
            // The benchmark and watch-list columns are hidden here, after InitializeComponent. The
            // watch-list column would read true on every row this panel loads.
            colBenchmark.Visible = false;
            colWatchList.Visible = false;
            // Restores the grid layout saved under the WatchList preset, so this panel keeps its
            // own column layout.
            _GridExtension.LoadLayout(PresetType.WatchList);
            ManualModification(true);

		}
		#endregion

      

        protected override void UpdateService_SettingsChanged(object sender, EventArgs e)
		{
		}

		#region Updates
		protected override void UpdateData()
		{
			// The database read and view building run on a thread-pool thread. Only the
			// binding-source assignment goes back to the UI thread, because WinForms controls must
			// be touched on the thread that created them.
			ThreadPool.QueueUserWorkItem(o=>
                                             {
                                                  BindingList<InstrumentView> list;
                                                  // The scope object from StartCalculation is disposed
                                                  // by the using block as soon as the list is built,
                                                  // before the UI is touched.
                                                  using (_DatabaseCalculationService.StartCalculation())
                                                  {
                                                      // Filters on the WatchList flag, so rows whose flag
                                                      // was cleared and saved disappear on the next
                                                      // reload.
                                                      list = _ViewFactory.CreateInstrumentViewBindingList(_InstrumentDatabaseService.GetAll().Where(i => i.WatchList));
                                                  }
                                                  // The assignment is marshalled through
                                                  // AppState.InvokeOnUi. Invalidate(true) repaints
                                                  // this control and its children with the new data.
                                                  AppState.InvokeOnUi(() =>
                                                                          {
                                                                              instrumentViewBindingSource.DataSource = list;
                                                                              Invalidate(true);
                                                                          });
             				                });
         		}

		#endregion
		#region control events
		/// <summary>
		/// Marks the focused row object as a watch-list entry, so an instrument entered in the
		/// new-item row is saved with the flag set.
		/// </summary>
		protected override void gridViewInstruments_InitNewRow(object sender, InitNewRowEventArgs e)
		{
            GridView view = sender as GridView;
            if (view != null)
            {
                var row = view.GetFocusedRow() as InstrumentView;
                if (row != null)
                    row.WatchList = true;
            }
		}
        protected override void gridViewInstruments_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                GridView view = sender as GridView;
                if (view != null)
                {
                    // Delete only clears and stores the flag on each selected row. The instruments
                    // themselves are not removed.
                    foreach (var rowHandle in view.GetSelectedRows())
                    {
                        var row = view.GetRow(rowHandle) as InstrumentView;
                        if (row != null)
                        {
                            // Each row is saved on its own with Update, so a failure part way
                            // leaves the earlier rows already changed.
                            row.WatchList = false;
                            row.Update();
                        }
                    }
                }
                // Runs even when the sender is not a GridView. The reload removes the unflagged
                // rows from view.
                UpdateData();
            }
        }

		/// <summary>
		/// The normal path saves the edited row through InstrumentView.Update and accepts it with
		/// no error text. If Update throws, the instrument is ensured through the database service
		/// from the view's fields: ticker, description, underlying, currency, type, multiplier,
		/// expiry, option type, strike, underlying ID and exchange. The flag is then set on the
		/// returned record, the record is stored, the row is accepted and the view object is
		/// deleted. InstrumentsChanged is raised in either case, even when the row is not an
		/// InstrumentView.
		/// </summary>
		protected override void gridViewInstruments_ValidateRow(object sender, ValidateRowEventArgs e)
		{
			var instrumentView = e.Row as InstrumentView;

			try
			{
				if( instrumentView != null)
				{
					instrumentView.Update();
					e.Valid = true;
					e.ErrorText = "";
				}
			}
			catch
			{
				if( instrumentView != null )
				{
					InstrumentExt instrumentExt = _InstrumentDatabaseService.Ensure(instrumentView.Ticker,
                                                                                   instrumentView.Description,
                                                                                   instrumentView.UnderlyingSymbol,
                                                                                   instrumentView.ISOCurrencySymbol,
                                                                                   instrumentView.Type, instrumentView.Multiplier, instrumentView.ExpirationDate,
                                                                                   instrumentView.OptType, instrumentView.Strike,
                                                                                   instrumentView.UnderlyingInstrumentID,
                                                                                   instrumentView.PrimaryExchange);
					instrumentExt.WatchList = true;
					_InstrumentDatabaseService.Update(instrumentExt);
					e.Valid = true;
					
					instrumentView.Delete();
					
				}
			}
			_UpdateService.RaiseInstrumentsChanged(null, null);
		}
		#endregion

		#region Help
        private void WatchListDockContent_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Wired to HelpRequested in InitializeComponent. It opens the help topic for this
            // panel by the fixed name "Watchlist view".
            AppState.ShowHelpForControl(this, "Watchlist view");
        }
		#endregion

		#region Cleanup
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only base.Dispose
            // does work here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


		#region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
	        var resources = new System.ComponentModel.ComponentResourceManager(typeof(WatchListDockContent));
	        ((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).BeginInit();
	        this.SuspendLayout();
	        // 
	        // $this
	        // 
	        resources.ApplyResources(this, "$this");
	        this.Name = "WatchListDockContent";
	        this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.WatchListDockContent_HelpRequested);
	        ((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).EndInit();
	        this.ResumeLayout(false);
        }
		#endregion

		#region Data
        private IContainer components;
		#endregion

		#endregion


	}
}
