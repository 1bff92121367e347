/*
 * Hosts a nested docking area inside a filter-bar dock content and serves as the data source for
 * the panels placed in it. The designer builds a dock manager and a document manager with a tabbed
 * view, and Initialize hands all three to a SubDockingService. From then on, the service owns the
 * hosted panels. CleanUp, CleanTemporaryValues and OnFiltersChanged pass each call on to those
 * panels. The ISubPanelDataProvider members forward to the base filter bar, so every hosted panel
 * sees the same dates, account and filtered positions, trades, equities and cash transactions.
 * Layout is saved as Base64 under one key and restored in one of two ways, chosen by
 * RestoreOldState.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;


using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockPanels;
using PriraTor.DockSuite.Charts.Providers;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using System.Runtime.Remoting.Messaging;
using DevExpress.XtraBars;
using DevExpress.UserSkins;
using DevExpress.Skins;
using DevExpress.LookAndFeel;

namespace PriraTor.DockSuite
{
	public partial class DockPanelHostDockContent : FilterBarBaseDockContent, ISubPanelDataProvider
	{
		#region Variables

		/// <summary>
		/// SaveState writes and InitState reads this same key, so a change here makes earlier saved
		/// layouts unreadable.
		/// </summary>
		private const string PANEL_SAVE_KEY = "Panel";
		/// <summary>
		/// Read only inside InitState, so it must be set before InitState runs to have any effect.
		/// </summary>
		private bool _restoreOldState;

		/// <summary>
		/// Created with the object, but it has no managers until Initialize passes in the
		/// designer-made ones.
		/// </summary>
		private readonly IDocumentLayoutHost _DockingService = new SubDockingService();

        /// <summary>
        /// Reference to the application wide position calculation service instance.
        /// </summary>
        private IPositionCalculationService _PositionCalculationService;

		/// <summary>
		/// Created in Initialize, not in the designer, so it is null until Initialize runs; the
		/// selection handler and the click handler both use it.
		/// </summary>
		private DevExpress.XtraBars.BarButtonItem barButtonItemChartSettings;

		#endregion
		#region Constructors

		/// <summary>
		/// The base takes filterDatabaseService before positionDatabaseService, the reverse of the
		/// order of this constructor's own parameters.
		/// </summary>
		public DockPanelHostDockContent(
			IEquityDatabaseService equityDatabaseService,
			ICashTransactionDatabaseService cashTransactionDatabaseService,
			global::PriraTor.Framework.DbServices.ITradeDatabaseService tradeDatabaseService,
			IAccountDatabaseService accountDatabaseService,
			global::PriraTor.Framework.DbServices.IPositionDatabaseService positionDatabaseService,
			IFilterDatabaseService filterDatabaseService,
			ISettingsService settingsService,
			IUpdateService updateService )
			: base( equityDatabaseService, cashTransactionDatabaseService, tradeDatabaseService, accountDatabaseService, filterDatabaseService, positionDatabaseService, settingsService, updateService )
		{
			// Must run before Initialize, which needs dockManager1, documentManager1 and
			// tabbedView1 to exist.
			InitializeComponent();

			this.Text = StringResources.GetNgReports();  
		}

		#endregion

		#region Properties

		/// <summary>
		/// True if we need to restore old states false if needs to use new states.
		/// </summary>
		public bool RestoreOldState
		{
			get { return _restoreOldState; }
			set { _restoreOldState = value; }
		}

		/// <summary>
		/// Call once, after construction: it binds the service, subscribes to selection changes,
		/// then adds the settings button hidden.
		/// </summary>
		public void Initialize()
		{
			this._DockingService.Initialize( this.dockManager1, this.documentManager1, this.tabbedView1 );
			this._DockingService.AddPanelSelectionChanged( new System.EventHandler<System.EventArgs>( this.DockingServiceActivePanelChanged ) );

			// Paired with ChartColors.Detach in CleanUp.
			ChartColors.Attach( this );

			this.barButtonItemChartSettings = this.CreateButtonToBar<DevExpress.XtraBars.BarButtonItem>( StringResources.GetDpSettings(), false );
			this.barButtonItemChartSettings.ItemClick += barButtonItemChartSettings_ItemClick;
			this.barButtonItemChartSettings.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
		}

		private void DockingServiceActivePanelChanged( object sender, EventArgs e )
		{
			// Recomputed on every selection change from the service's IsActive, not from the event
			// arguments.
			this.barButtonItemChartSettings.Visibility = this._DockingService.IsActive() ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
		}

		public IDocumentLayoutHost DockingService
		{
			get { return _DockingService; }
		}

        #region Implementation of ISubPanelDataProvider

        /// <summary>
        /// These explicit members return the base filter bar's current values, so hosted panels
        /// always read the same range and account the user picked.
        /// </summary>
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

        /// <summary>
        /// Nothing here assigns it; it stays null until set from outside, for example by the
        /// registry's PropertiesAutowired.
        /// </summary>
        public IPositionCalculationService PositionCalculationService
        {
            get { return _PositionCalculationService; }
	        set { _PositionCalculationService = value; }
        }

		/// <summary>
		/// The base runs first, then every registered panel, and the chart colours are detached
		/// last.
		/// </summary>
		public override void CleanUp()
		{
			base.CleanUp();

			foreach ( PriraTorBaseDockPanel panel in this._DockingService.GetRegisteredPanels() )
			{
				panel.CleanUp();
			}

			ChartColors.Detach( this );
		}


		#endregion

		#region Eventhandling

		private void barButtonItemChartSettings_ItemClick( object sender, ItemClickEventArgs e )
		{
			this._DockingService.Activate();
		}

		#endregion

		#endregion

		#region ISubPanelDataProvider Methods

        public override void CleanTemporaryValues()
        {
        	base.CleanTemporaryValues();

        	// Only panels the docking service has registered are cleared.
        	foreach ( PriraTorBaseDockPanel panel in this._DockingService.GetRegisteredPanels() )
        	{
				panel.ClearTemporaryValues();
        	}
        }

		/// <summary>
		/// Save state information.
		/// </summary>
		/// <param name="statesOnly">Save-target dictionary.</param>
		internal override void SaveState( IDictionary<string, string> statesOnly )
		{
			base.SaveState( statesOnly );

			using ( MemoryStream m = new MemoryStream() )
			{
				// The layout bytes are stored as Base64 because the dictionary holds strings; any
				// earlier value under this key is overwritten.
				statesOnly[PANEL_SAVE_KEY] = Convert.ToBase64String( this._DockingService.SaveLayout() );
			}
		}

		/// <summary>
		/// Load state information.
		/// </summary>
		/// <param name="statesOnly">Load source dictionary.</param>
		internal override void InitState( IDictionary<string, string> statesOnly )
		{
			base.InitState( statesOnly );

			// The callback receives the string stored under PANEL_SAVE_KEY.
			PriraTorDockBaseUserControl.SafeInvokeStateValue( statesOnly, PANEL_SAVE_KEY, ( res ) =>
			{
				// The same Base64 bytes are read either as panel XML or as a full layout; the flag
				// alone decides which.
				if ( this.RestoreOldState )
				{
					this._DockingService.LoadPanelsFromXml( Convert.FromBase64String( res ) );
				}
				else
				{
					this._DockingService.RestoreLayout( Convert.FromBase64String( res ) );
				}
			}, false );
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Raises the <see cref="E:FiltersChanged"/> event.
		/// </summary>
		protected override void OnFiltersChanged()
		{
			base.OnFiltersChanged();

			// Only PriraTorBaseDockPanel instances are notified. Other dock panels hosted by the
			// manager never receive FiltersChanged.
			if ( this.dockManager1 != null && this.dockManager1.Panels != null )
            {
				foreach ( PriraTorBaseDockPanel panel in this.dockManager1.Panels.Where( x => x is PriraTorBaseDockPanel ).Cast<PriraTorBaseDockPanel> () )
                {
                    panel.FiltersChanged();
                }
            }
		}

        IEnumerable<PositionExt> ISubPanelDataProvider.FilterPositionsExceptDate( IEnumerable<PositionExt> positions )
	    {
			return this.FilterPositionsExceptDate( positions );
	    }

	    IEnumerable<PositionExt> ISubPanelDataProvider.FilterPositions()
	    {
			return FilterPositions( false );
	    }

		IEnumerable<TradeExt> ISubPanelDataProvider.FilterTrades( IEnumerable<TradeExt> trades )
		{
			return FilterTrades( trades );
		}

	    IEnumerable<IEquity> ISubPanelDataProvider.FilterEquities()
        {
            return FilterEquities();
        }

		public IEnumerable<CashTransactionExt> FilterCashTransactions()
		{
		    // The public overload always includes initial transactions, while the interface
		    // overload lets the caller choose.
		    return FilterCashTransactions( true );
		}

	    IEnumerable<CashTransactionExt> ISubPanelDataProvider.FilterCashTransactions( bool includeInitial )
	    {
			return FilterCashTransactions( includeInitial );
	    }

	    public IEnumerable<PositionExt> FilterPositionAllOpens(IEnumerable<PositionExt> positions)
		{
			return this.FilterPositionsAllOpensInternal( positions );
		}

        void ISubPanelDataProvider.StartProgress()
        {
            // Passes an empty string as the progress text.
            this.StartProgress( "" );
        }

	    void ISubPanelDataProvider.EndProgress()
	    {
	        this.EndProgress();
	    }

		/// <summary>
		/// The host keeps no cache of its own, so this does nothing.
		/// </summary>
		public void ClearCache()
		{
		}

#endregion
	}
	
	
}
