/*
 * Builds and manages the main window's docking layout on top of DockingBase. Initialize must run
 * first: it stores the Autofac container and the form controls, calls ArrangeDocking with the
 * managers, and then keeps the price-feed navigator. Tool and document panels are resolved from
 * the container, wrapped in PriraTorBaseDockPanel and added to dockManager, and are later found
 * again by the type of control they wrap. Sub-content goes into a DockPanelHost, preferring the
 * host that was last activated as a document, and document activation also forwards the panel's
 * selection to the navigator. BuildPanelLayout separately constructs the fixed navigator and
 * import-log panels.
 */
namespace PriraTor.ServiceModel
{
    using Autofac;
    using DevExpress.XtraBars.Docking;
    using DevExpress.XtraBars.Docking2010;
    using DevExpress.XtraBars.Docking2010.Views;
    using DevExpress.XtraBars.Docking2010.Views.Tabbed;
    using PriraTor.DockPanels;
    using PriraTor.DockSuite;
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    sealed class DockingService : DockingBase, global::IDockingService, global::IDockableContent
    {
        private DockPanel panelContainerLeftSide;
        private DockPanel dockPanelNavigator;
        private ControlContainer dockPanel1_Container;
        private DockPanel panelContainerBottomLeft;
        private DockPanel dockPanelLog;
        private ControlContainer dockPanel3_Container;
        /// <summary>
        /// A single properties control instance; every properties panel that GetPropertiesPanel
        /// creates wraps this same object.
        /// </summary>
        private PropertiesDockContent _PropertiesPopup = new PropertiesDockContent();
        private PriraTorBaseDockPanel panelProperty;
        /// <summary>
        /// The last DockPanelHost seen by OnDocumentActivated; ShowSubContent uses it for as long
        /// as it is not disposed.
        /// </summary>
        private global::DockPanelHost documentDockPanel;

        /// <summary>
        /// A fixed ID given to every properties panel, unlike document panels, which get a fresh
        /// Guid on each call.
        /// </summary>
        private readonly Guid IdDockPropertiesPopup = new Guid( "b8e982db-b6e0-4c51-b58a-efeeca2bb331" );
        private readonly Guid IdDockNavigatorPopup = new Guid( "c9e983db-c6e0-4c51-b58a-efeeca2bb331" );

        private global::IPriceFeed _navigatorControl;
        private readonly DockPanel panelMessages = new DockPanel();
        private readonly DockPanel panelSearchResults = new DockPanel();
        private NavigatorDockControl navigatorDockControl;

        private System.Windows.Forms.Form.ControlCollection _formControls;
        private global::le importStateUserControl;
        private IContainer _ac;

        public DockingService()
        {
        }

        public void Initialize( DockManager dockManager, DocumentManager documentManager, TabbedView tabbedView, System.Windows.Forms.Form.ControlCollection formControls, global::IPriceFeed navigatorControl, IContainer ac )
        {
            _ac = ac;
            _formControls = formControls;
            this.ArrangeDocking( dockManager, documentManager, tabbedView );
            // Stored last, so _navigatorControl is null until this point; OnDocumentActivated
            // handles that by skipping the navigator update.
            _navigatorControl = navigatorControl;
        }

        public PriraTorBaseDockPanel GetPropertiesPanel( DockPanel activePanel )
        {
            // Reuse path: when the tab already shown in activePanel wraps a PropertiesDockContent,
            // that panel is returned after its control is re-initialised with the current
            // navigator. activePanel must not be null, because ActiveChild is read from it.
            if ( activePanel.ActiveChild != null
              && activePanel.ActiveChild is PriraTorBaseDockPanel
              && ( ( PriraTorBaseDockPanel ) activePanel.ActiveChild ).Control is PropertiesDockContent cont )
            {
                cont.Initialize( _navigatorControl );
                return ( PriraTorBaseDockPanel ) activePanel.ActiveChild;
            }

            // Otherwise a new Fill-style panel is built around _PropertiesPopup and added
            // floating, then docked as a tab into activePanel so it sits beside it. Its close
            // button is hidden so the user cannot remove it.
            PriraTorBaseDockPanel baseDockPanel = new PriraTorBaseDockPanel( _PropertiesPopup, DevExpress.XtraBars.Docking.DockingStyle.Fill, true, this.dockManager );
            baseDockPanel.ID = IdDockPropertiesPopup;
            baseDockPanel.Name = global::UiStrings.ago();
            baseDockPanel.Index = 2;
            panelProperty = baseDockPanel;
            this.dockManager.AddPanel( DevExpress.XtraBars.Docking.DockingStyle.Float, panelProperty );
            panelProperty.DockAsTab( activePanel );
            panelProperty.Options.ShowCloseButton = false;
            _PropertiesPopup.Initialize( _navigatorControl );
            return panelProperty;
        }

        public void CloseNonPropertiesPanels()
        {
            // ToArray takes a snapshot, so closing panels does not change the collection being
            // enumerated. Only PriraTorBaseDockPanel instances are considered, so plain
            // DockPanels stay open, as do panels that wrap PropertiesDockContent.
            foreach ( DockPanel panel in this.dockManager.Panels.ToArray() )
            {
                if ( panel is PriraTorBaseDockPanel p )
                {
                    if ( p.ControlType != typeof( PropertiesDockContent ) )
                    {
                        p.Close();
                    }
                }
            }
        }

        public PriraTorBaseDockPanel AddDocumentPanel<T>( Image image = null ) where T : PriraTorDockBaseUserControl
        {
            PriraTorBaseDockPanel cb;
            // The control comes from the Autofac container, so Initialize must have run (otherwise
            // _ac is null) and T must be registered there. Each call adds another panel even if
            // one for T already exists; ActivateOrAddPanel is the variant that reuses an existing
            // panel.
            var ctrl = _ac.Resolve<T>();
            PriraTorBaseDockPanel priraTorDockPanel = new PriraTorBaseDockPanel( ctrl );
            {
                cb = priraTorDockPanel;
                priraTorDockPanel.Register( dockManager );
                priraTorDockPanel.DockedAsTabbedDocument = true;
                // A fresh Guid per panel keeps several documents of the same control type
                // distinct.
                priraTorDockPanel.ID = Guid.NewGuid();
                priraTorDockPanel.FloatLocation = new Point( 922, 730 );
                priraTorDockPanel.SavedIndex = 1;
                priraTorDockPanel.SavedMdiDocument = true;
                priraTorDockPanel.Image = image;
            }
            dockManager.AddPanel( DevExpress.XtraBars.Docking.DockingStyle.Left, ( DockPanel ) cb );
            // UIShown is called only after the panel has been added to dockManager.
            ctrl.UIShown();
            return cb;
        }

        public global::DockPanelHost CreateHostPanel( Image image = null )
        {
            // This follows the same sequence as AddDocumentPanel, except that the host content is
            // initialised right after it is resolved and the image is set only after the panel has
            // been added.
            DockPanelHostDockContent dockPanelHost = _ac.Resolve<DockPanelHostDockContent>();
            dockPanelHost.Initialize();
            var dockPanel = new global::DockPanelHost( dockPanelHost );
            {
                dockPanel.Register( dockManager );
                dockPanel.DockedAsTabbedDocument = true;
                dockPanel.ID = Guid.NewGuid();
                dockPanel.FloatLocation = new Point( 922, 730 );
                dockPanel.SavedIndex = 1;
                dockPanel.SavedMdiDocument = true;
            }

            dockManager.AddPanel( DevExpress.XtraBars.Docking.DockingStyle.Left, dockPanel );
            dockPanel.Image = image;
            dockPanelHost.UIShown();
            return dockPanel;
        }

        public void ShowSubContent<T>( Image image = null ) where T : PriraTorSubDockContentBase
        {
            global::DockPanelHost host;
            // The host is chosen in this order: the last activated host if it is still alive, then
            // the first root panel that wraps DockPanelHostDockContent, then a newly created host.
            // The cast assumes that such a root panel is a DockPanelHost and throws
            // InvalidCastException if it is not.
            if ( documentDockPanel != null && !documentDockPanel.IsDisposed )
            {
                host = documentDockPanel;
            }
            else
            {
                host = ( global::DockPanelHost ) GetDockPanelForType<DockPanelHostDockContent>();
            }

            if ( host == null )
            {
                host = CreateHostPanel( image );
            }

            if ( host != null )
            {
                var disp = _ac.Resolve<T>();
                // The sub-content is given the host's container control as its DataProvider before
                // it is wrapped, added and shown.
                disp.DataProvider = host.GetContainerUserControl();
                PriraTorBaseDockPanel priraTorDockPanel = new PriraTorBaseDockPanel( disp );

                {
                    priraTorDockPanel.Image = image;
                }

                // The panel is added into the host's own nested dock host rather than into the
                // main dockManager.
                host.GetDockPanelHost().AddDocumentPanel( priraTorDockPanel );
                disp.UIShown();
            }

        }

        public PriraTorBaseDockPanel ActivateOrAddPanel<T>( Image image = null ) where T : PriraTorDockBaseUserControl
        {
            // An existing root panel for T is simply activated; a new document panel is added only
            // when none is found.
            PriraTorBaseDockPanel priraTorDockPanel = GetDockPanelForType<T>();
            if ( priraTorDockPanel != null )
            {
                this.dockManager.ActivePanel = priraTorDockPanel;
                return priraTorDockPanel;
            }

            return AddDocumentPanel<T>( image );
        }

        private PriraTorBaseDockPanel GetDockPanelForType<T>()
        {
            // Only RootPanels are searched, and ControlType must equal typeof(T) exactly, so a
            // panel that wraps a subclass of T does not match. The first match is returned, and
            // null means there is none.
            foreach ( var dockPanel in from dockPanel in this.dockManager.RootPanels.Where( _ => _ is PriraTorBaseDockPanel ).Cast<PriraTorBaseDockPanel>()
                                       where dockPanel.ControlType == typeof( T )
                                       select dockPanel )
            {
                return dockPanel;
            }

            return null;
        }

        public PriraTorBaseDockPanel GetCurrentPanel()
        {
            // The order of priority is dockContentBase, then the dock manager's active panel, then
            // the control of the tabbed view's active document. The null-conditional chain yields
            // null instead of throwing when the view or its active document is missing.
            if ( dockContentBase != null )
                return dockContentBase;

            if ( dockManager.ActivePanel is PriraTorBaseDockPanel active_panel )
                return active_panel;

            if ( tabbedView?.ActiveDocument?.Control is PriraTorBaseDockPanel doc_active_panel )
                return doc_active_panel;

            return null;
        }

        public void SetCurrentPanel( PriraTorBaseDockPanel value )
        {
            dockManager.ActivePanel = value;
        }

        protected override void OnDocumentActivated( DocumentEventArgs e )
        {

            base.OnDocumentActivated( e );

            // Documents whose control is not a PriraTorBaseDockPanel are ignored after the base
            // handling has run.
            if ( !( ( e.Document.Control is PriraTorBaseDockPanel baseDockPanel ) ) )
                return;

            // When the current dockContentBase is a DockPanelHost, it becomes the target for later
            // ShowSubContent calls.
            if ( dockContentBase is global::DockPanelHost ) documentDockPanel = ( global::DockPanelHost ) dockContentBase;
            if ( _navigatorControl != null )
            {
                // The activated panel's selection is pushed to the navigator only when both a
                // navigator and a non-null selection exist.
                global::PanelSelection selection = baseDockPanel.GetSelection();
                if ( selection != null )
                     _navigatorControl.Apply( selection );
            }
        }

        public void DisableUIDockManager()
        {
            // Null entries from GetAllDockPanelForMdiParent are skipped; EnableUIDockManager below
            // repeats this loop with Enabled set to true.
            foreach ( var panel in GetAllDockPanelForMdiParent<DockPanel>() )
            {
                if ( panel == null )
                    continue;
                panel.Enabled = false;
            }
        }

        public void EnableUIDockManager()
        {
            foreach ( var panel in GetAllDockPanelForMdiParent<DockPanel>() )
            {
                if ( panel == null )
                    continue;
                panel.Enabled = true;
            }
        }

        public void BuildPanelLayout()
        {
            // All objects are created before any is configured, so the cross-references below
            // (containers holding panels, ActiveChild) point at instances that already exist.
            this.dockPanelNavigator = new DockPanel();
            this.dockPanel1_Container = new ControlContainer();
            this.panelContainerLeftSide = new DockPanel();
            this.navigatorDockControl = new PriraTor.DockSuite.NavigatorDockControl();
            this.panelContainerBottomLeft = new DockPanel();
            this.importStateUserControl = new global::le();
            this.dockPanelLog = new DockPanel();
            this.dockPanel3_Container = new ControlContainer();

            // 
            // panelContainerLeftSide
            // 
            this.panelContainerLeftSide.Controls.Add(
                dockPanelNavigator );
            // The left container holds both the navigator panel and the bottom-left container.
            this.panelContainerLeftSide.Controls.Add( this.panelContainerBottomLeft );
            this.panelContainerLeftSide.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
            // Fixed IDs, unlike the Guid.NewGuid() used for document panels, give these panels the
            // same identity on every run.
            this.panelContainerLeftSide.ID = new System.Guid( "b7e983db-a6e0-4c51-b58a-efeeca2bb331" );
            this.panelContainerLeftSide.Name = "panelContainerLeftSide";
            this.panelContainerLeftSide.OriginalSize = new System.Drawing.Size( 300, 200 );
            // 
            // dockPanelNavigator
            // 
            this.dockPanelNavigator.Controls.Add( this.dockPanel1_Container );
            this.dockPanelNavigator.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
            this.dockPanelNavigator.ID = new System.Guid( "84958072-3ef1-47c5-9c79-8e0f622c81c6" );
            this.dockPanelNavigator.Name = "dockPanelNavigator";
            // The navigator cannot be docked to the bottom or right, floated, closed or maximised.
            this.dockPanelNavigator.Options.AllowDockBottom = false;
            this.dockPanelNavigator.Options.AllowDockRight = false;
            this.dockPanelNavigator.Options.AllowFloating = false;
            this.dockPanelNavigator.Options.ShowCloseButton = false;
            this.dockPanelNavigator.Options.ShowMaximizeButton = false;
            this.dockPanelNavigator.OriginalSize = new System.Drawing.Size( 300, 413 );
            // 
            // dockPanel1_Container
            // 
            this.dockPanel1_Container.Controls.Add( this.navigatorDockControl );
            this.dockPanel1_Container.Name = "dockPanel1_Container";
            // 
            // navigatorDockControl
            // 
            this.navigatorDockControl.Appearance.Options.UseFont = true;
            this.navigatorDockControl.SetDockPanel( null );
            this.navigatorDockControl.Name = "navigatorDockControl";
            // 
            // panelContainerBottomLeft
            // 
            this.panelContainerBottomLeft.ActiveChild = this.dockPanelLog;
            this.panelContainerBottomLeft.Controls.Add( dockPanelLog );
            this.panelContainerBottomLeft.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
            this.panelContainerBottomLeft.ID = new System.Guid( "9c1f9c10-42cb-4d9e-9f5a-6df34ca08f2a" );
            this.panelContainerBottomLeft.Name = "panelContainerBottomLeft";
            this.panelContainerBottomLeft.OriginalSize = new System.Drawing.Size( 300, 493 );
            this.panelContainerBottomLeft.Tabbed = true;

            // 
            // dockPanelLog
            // 
            this.dockPanelLog.Controls.Add( this.dockPanel3_Container );
            this.dockPanelLog.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
            this.dockPanelLog.ID = new System.Guid( "7946df12-f854-4183-9e31-f1390732d219" );
            this.dockPanelLog.Name = "dockPanelLog";
            // The log panel is more restricted than the navigator: top docking and floating on
            // double-click are also disabled.
            this.dockPanelLog.Options.AllowDockBottom = false;
            this.dockPanelLog.Options.AllowDockRight = false;
            this.dockPanelLog.Options.AllowDockTop = false;
            this.dockPanelLog.Options.AllowFloating = false;
            this.dockPanelLog.Options.FloatOnDblClick = false;
            this.dockPanelLog.Options.ShowCloseButton = false;
            this.dockPanelLog.Options.ShowMaximizeButton = false;
            this.dockPanelLog.OriginalSize = new System.Drawing.Size( 200, 200 );
            // 
            // dockPanel3_Container
            // 
            this.dockPanel3_Container.Controls.Add( importStateUserControl );
            this.dockPanel3_Container.Name = "dockPanel3_Container";
            // 
            // importStateUserControl
            // 
            this.importStateUserControl.Name = "importStateUserControl1";
        }
    }
}
