/*
 * Hosts several dockable panels inside one filterable document and serves as their data source.
 * Panels read the date range, virtual account and filtered positions, trades, equities and cash
 * transactions through the ISubPanelDataProvider members, each of which forwards to the base class
 * filter methods. Initialize is called after construction to hand the designer-built docking
 * components to the sub-docking service and to add the chart-settings button. Filter changes,
 * cleanup and temporary-value clearing are passed on to each hosted panel. The panel layout is
 * saved as a Base64 string under one state key and restored from that key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockPanels;
using PriraTor.DockSuite.Charts.Providers;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.DockSuite
{
	/// <summary>
	/// Document that hosts dockable analysis panels and shares its filters with them.
	/// </summary>
	public class DockPanelHostDockContent : FilterBarBaseDockContent, ISubPanelDataProvider
	{
		/// <summary>
		/// SaveState and InitState must use the same key, or a saved layout will not be found on
		/// restore.
		/// </summary>
		private const string PANEL_SAVE_KEY = "Panel";

		private BarButtonItem barButtonItemChartSettings;
		private System.ComponentModel.IContainer components;
		private PriraTorDockManager dockManager1;
		private DocumentManager documentManager1;
		private TabbedView tabbedView1;
		private readonly IDockHost _DockingService = new PriraTor.ServiceModel.SubDockingService();

		public DockPanelHostDockContent(IEquityDatabaseService equityDatabaseService,
			ICashTransactionDatabaseService cashTransactionDatabaseService,
			ITradeDatabaseService tradeDatabaseService,
			IAccountDatabaseService accountDatabaseService,
			IPositionDatabaseService positionDatabaseService,
			IFilterDatabaseService filterDatabaseService,
			PriraTor.ServiceModel.ISettingsService settingsService,
			PriraTor.ServiceModel.IUpdateService updateService)
			: base(equityDatabaseService, cashTransactionDatabaseService, tradeDatabaseService, accountDatabaseService, filterDatabaseService, positionDatabaseService, settingsService, updateService)
		{
			InitializeComponent();
			this.Text = UiStrings.GetPanelHostTitle();
		}

		/// <summary>
		/// When true, InitState restores with RestoreOldLayout instead of RestoreLayout, so it has
		/// to be set before InitState runs.
		/// </summary>
		public bool RestoreOldState { get; set; }

		public IDockHost DockingService
		{
			get { return _DockingService; }
		}

		public PriraTor.Framework.ServiceModel.IPositionCalculationService PositionCalculationService { get; set; }

		DateTime ISubPanelDataProvider.StartDate
		{
			get { return FilterDateStart; }
		}

		DateTime ISubPanelDataProvider.EndDate
		{
			get { return FilterDateEnd; }
		}

		bool ISubPanelDataProvider.IsAllDateSelected
		{
			get { return IsAllDateSelected; }
		}

		AccountExt ISubPanelDataProvider.VirtualAccount
		{
			get { return VirtualAccount; }
		}

		public void Initialize()
		{
			_DockingService.ArrangeDocking(dockManager1, documentManager1, tabbedView1);
			_DockingService.RegisterActivePanelChangedHandler(new EventHandler<EventArgs>(DockingServiceActivePanelChanged));
			SkinColorHelper.RegisterControl(this);

			// The button starts hidden, and DockingServiceActivePanelChanged shows it only while
			// the active panel has settings.
			barButtonItemChartSettings = this.CreateButtonToBar<BarButtonItem>(UiStrings.GetChartSettingsCaption(), false);
			barButtonItemChartSettings.ItemClick += barButtonItemChartSettings_ItemClick;
			barButtonItemChartSettings.Visibility = BarItemVisibility.Never;
		}

		private void DockingServiceActivePanelChanged(object sender, EventArgs e)
		{
			// This is re-evaluated on every active-panel change, so switching to a panel without
			// settings hides the button again.
			barButtonItemChartSettings.Visibility = _DockingService.HasActivePanelSettings()
				? BarItemVisibility.Always
				: BarItemVisibility.Never;
		}

		public override void CleanUp()
		{
			base.CleanUp();
			// Panels are cleaned up after the base document, and the skin registration made in
			// Initialize is removed last.
			foreach (PriraTorBaseDockPanel panel in _DockingService.GetPanels())
			{
				panel.CleanUp();
			}
			SkinColorHelper.UnregisterControl(this);
		}

		private void barButtonItemChartSettings_ItemClick(object sender, ItemClickEventArgs e)
		{
			_DockingService.Undock();
		}

		public override void CleanTemporaryValues()
		{
			base.CleanTemporaryValues();
			foreach (PriraTorBaseDockPanel panel in _DockingService.GetPanels())
			{
				panel.ClearTemporaryValues();
			}
		}

		internal override void SaveState(IDictionary<string, string> statesOnly)
		{
			base.SaveState(statesOnly);
			// The layout bytes are stored as Base64 so they fit the string-valued state
			// dictionary, and InitState decodes them with Convert.FromBase64String.
			statesOnly[PANEL_SAVE_KEY] = Convert.ToBase64String(_DockingService.SaveLayout());
		}

		internal override void InitState(IDictionary<string, string> statesOnly)
		{
			base.InitState(statesOnly);
			PriraTorDockBaseUserControl.TryApplyStateValue(statesOnly, PANEL_SAVE_KEY, res =>
			{
				if (RestoreOldState)
				{
					_DockingService.RestoreOldLayout(Convert.FromBase64String(res));
					// The return keeps RestoreLayout from also running after an old-format
					// restore.
					return;
				}
				_DockingService.RestoreLayout(Convert.FromBase64String(res));
			}, false);
		}

		protected override void OnFiltersChanged()
		{
			base.OnFiltersChanged();
			// The null checks make the call return quietly when dockManager1 or its panel
			// collection is not set yet. Only PriraTorBaseDockPanel instances are notified;
			// other dock panels are skipped. This loop walks dockManager1.Panels, while CleanUp
			// walks the docking service's panels.
			if (dockManager1 != null && dockManager1.Panels != null)
			{
				foreach (PriraTorBaseDockPanel panel in dockManager1.Panels
					.Where(x => x is PriraTorBaseDockPanel)
					.Cast<PriraTorBaseDockPanel>())
				{
					panel.FiltersChanged();
				}
			}
		}

		IEnumerable<PositionExt> ISubPanelDataProvider.FilterPositionsExceptDate(IEnumerable<PositionExt> positions)
		{
			return FilterPositionsExceptDate(positions);
		}

		IEnumerable<PositionExt> ISubPanelDataProvider.FilterPositions()
		{
			// Panels always get the base FilterPositions with false and cannot choose the other
			// mode.
			return FilterPositions(false);
		}

		IEnumerable<TradeExt> ISubPanelDataProvider.FilterTrades(IEnumerable<TradeExt> trades)
		{
			return FilterTrades(trades);
		}

		IEnumerable<IEquity> ISubPanelDataProvider.FilterEquities()
		{
			return FilterEquities();
		}

		/// <summary>
		/// This public overload always passes true to include initial transactions, while interface
		/// callers choose the flag themselves.
		/// </summary>
		public IEnumerable<CashTransactionExt> FilterCashTransactions()
		{
			return FilterCashTransactions(true);
		}

		IEnumerable<CashTransactionExt> ISubPanelDataProvider.FilterCashTransactions(bool includeInitial)
		{
			return FilterCashTransactions(includeInitial);
		}

		public IEnumerable<PositionExt> FilterPositionAllOpens(IEnumerable<PositionExt> positions)
		{
			return FilterPositionsAllOpensInternal(positions);
		}

		void ISubPanelDataProvider.StartProgress()
		{
			// The interface takes no message, so the progress indicator starts with empty text.
			StartProgress("");
		}

		void ISubPanelDataProvider.EndProgress()
		{
			EndProgress();
		}

		/// <summary>
		/// The host keeps no cache of its own, so this does nothing.
		/// </summary>
		public void ClearCache()
		{
		}

		protected override void Dispose(bool disposing)
		{
			// components owns the dock manager, document manager and tabbed view created in
			// InitializeComponent, so disposing it releases them together with the document.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the docking components inside components and binds them to this document. Colours
		/// and font come from the resource file, and the skin is fixed to a dark style.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DockPanelHostDockContent));
			dockManager1 = new PriraTorDockManager(components);
			documentManager1 = new DocumentManager(components);
			tabbedView1 = new TabbedView(components);
			((System.ComponentModel.ISupportInitialize)dockManager1).BeginInit();
			((System.ComponentModel.ISupportInitialize)documentManager1).BeginInit();
			((System.ComponentModel.ISupportInitialize)tabbedView1).BeginInit();
			SuspendLayout();
			// 
			// progressPanel1
			// 
			progressPanel1.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("progressPanel1.Appearance.BackColor");
			progressPanel1.Appearance.ForeColor = (System.Drawing.Color)resources.GetObject("progressPanel1.Appearance.ForeColor");
			progressPanel1.Appearance.Options.UseBackColor = true;
			progressPanel1.Appearance.Options.UseForeColor = true;
			// 
			// dockManager1
			// 
			dockManager1.DockModeVS2005FadeSpeed = 400;
			dockManager1.Form = this;
			dockManager1.TopZIndexControls.AddRange(new string[] {
				"DevExpress.XtraBars.BarDockControl",
				"DevExpress.XtraBars.StandaloneBarDockControl",
				"System.Windows.Forms.StatusBar",
				"System.Windows.Forms.MenuStrip",
				"System.Windows.Forms.StatusStrip",
				"DevExpress.XtraBars.Ribbon.RibbonStatusBar",
				"DevExpress.XtraBars.Ribbon.RibbonControl",
				"DevExpress.XtraBars.Navigation.OfficeNavigationBar",
				"DevExpress.XtraBars.Navigation.TileNavPane",
				"DevExpress.XtraBars.TabFormControl"});
			// 
			// documentManager1
			// 
			documentManager1.ContainerControl = this;
			documentManager1.View = tabbedView1;
			documentManager1.ViewCollection.AddRange(new BaseView[] { tabbedView1 });
			// 
			// tabbedView1
			// 
			tabbedView1.RootContainer.Element = null;
			// 
			// DockPanelHostDockContent
			// 
			Appearance.BackColor = (System.Drawing.Color)resources.GetObject("DockPanelHostDockContent.Appearance.BackColor");
			Appearance.Font = (System.Drawing.Font)resources.GetObject("DockPanelHostDockContent.Appearance.Font");
			Appearance.ForeColor = (System.Drawing.Color)resources.GetObject("DockPanelHostDockContent.Appearance.ForeColor");
			Appearance.Options.UseBackColor = true;
			Appearance.Options.UseFont = true;
			Appearance.Options.UseForeColor = true;
			resources.ApplyResources(this, "$this");
			LookAndFeel.SkinName = "DevExpress Dark Style";
			Name = "DockPanelHostDockContent";
			Controls.SetChildIndex(progressPanel1, 0);
			((System.ComponentModel.ISupportInitialize)dockManager1).EndInit();
			((System.ComponentModel.ISupportInitialize)documentManager1).EndInit();
			((System.ComponentModel.ISupportInitialize)tabbedView1).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
