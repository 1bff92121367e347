/*
 * Manages the main window's dock panels and tabbed documents on top of DockingBase. Initialize
 * must run first, because every panel's content is resolved from the Autofac container it stores
 * and the properties view binds to the account data source it stores. New content is wrapped in a
 * PriraTorBaseDockPanel, registered with the DockManager and docked as a tabbed document. Sub
 * content goes into a DockPanelHost, preferring the host that was last activated. Activating a
 * document records that host and pushes the panel's selection into the account data source. A
 * properties panel is kept tabbed beside a given primary panel, and layouts round-trip as byte
 * arrays through the base class.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PriraTor.DockPanels;
using PriraTor.DockSuite;
using Autofac;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using PriraTor.Common;

namespace PriraTor.ServiceModel
{
	sealed class DockingService : DockingBase, IDockPanelManager, IDockLayoutState
	{
		#region Public methods

		/// <summary>
		/// The data source is assigned after the base Initialize, so if a document activation fires
		/// during that call, OnDocumentActivated finds _PropertyContainer null and skips the
		/// selection push.
		/// </summary>
		public void Initialize(DockManager dockManager, DocumentManager documentManager, TabbedView tabbedView, Form.ControlCollection childrenControls, IAccountDataSource propertyContainer, IContainer container)
		{
			this._Container = container;
			this._Children = childrenControls;

			this.Initialize(dockManager, documentManager, tabbedView);

			this._PropertyContainer = propertyContainer;
		}

		/// <summary>
		/// Returns the properties panel for primaryPanel. If the active tab already hosts
		/// PropertiesDockContent, that panel is rebound to the current data source and returned.
		/// Otherwise a new panel is built around the shared _PropertiesDockContent instance.
		/// </summary>
		public PriraTorBaseDockPanel FindPanel(DockPanel primaryPanel)
		{
			var propertiesContent = primaryPanel.ActiveChild is PriraTorBaseDockPanel
				? (primaryPanel.ActiveChild as PriraTorBaseDockPanel).Control as PropertiesDockContent
				: null;

			if (propertiesContent != null)
			{
				propertiesContent.Initialize(this._PropertyContainer);

				return primaryPanel.ActiveChild as PriraTorBaseDockPanel;
			}

			var newDockPanel = new PriraTorBaseDockPanel(this._PropertiesDockContent, DockingStyle.Fill, true, DockManager)
			{

				ID = this._NavigatorPanelId,
				Name = StringResources.GetNgProperties(),
				Index = 2
			};

			this._PropertiesPanel = newDockPanel;

			// The panel is added to the manager floating first and only then moved into
			// primaryPanel's tab group.
			DockManager.AddPanel(DockingStyle.Float, this._PropertiesPanel);
			this._PropertiesPanel.DockAsTab(primaryPanel);

			// Without a close button the user cannot remove the panel, and ResetPanels skips it as
			// well, so it stays through a reset.
			this._PropertiesPanel.Options.ShowCloseButton = false;
			this._PropertiesDockContent.Initialize(this._PropertyContainer);

			return this._PropertiesPanel;
		}

		public void ResetPanels()
		{
			// The panels are copied to an array first, so that closing them cannot disturb the
			// enumeration. Panels that are not PriraTorBaseDockPanel, such as the navigator and
			// log panels, are left open.
			foreach (var dp in DockManager.Panels.ToArray())
			{
				if (!(dp is PriraTorBaseDockPanel))
					continue;

				var dockPanel = (PriraTorBaseDockPanel)dp;

				if (dockPanel.ControlType == typeof(PropertiesDockContent))
					continue;

				dockPanel.Close();
			}
		}

		/// <summary>
		/// Always creates a new panel, even when one for T already exists; AddDocumentPanel is the
		/// path that reuses an existing one. A fresh Guid keeps the ID from colliding with the
		/// fixed panel IDs.
		/// </summary>
		public PriraTorBaseDockPanel AddDockPanel<T>(Image logo = null) where T : PriraTorDockBaseUserControl
		{
			var instance = this._Container.Resolve<T>();
			var dockPanel = new PriraTorBaseDockPanel(instance);

			dockPanel.Register(DockManager);
			dockPanel.DockedAsTabbedDocument = true;
			dockPanel.ID = Guid.NewGuid();
			dockPanel.FloatLocation = new Point(922, 730);
			dockPanel.SavedIndex = 1;
			dockPanel.SavedMdiDocument = true;
			dockPanel.Image = logo;

			DockManager.AddPanel(DockingStyle.Left, dockPanel);
			// UIShown is called only after the panel has been added to the manager.
			instance.UIShown();

			return dockPanel;
		}

		/// <summary>
		/// Works like AddDockPanel, but the content is a DockPanelHostDockContent that is
		/// initialized before it is wrapped, and the result is a DockPanelHost that can hold sub
		/// content.
		/// </summary>
		public DockPanelHost GetPanelHost(Image logo = null)
		{
			var dockPanel = this._Container.Resolve<DockPanelHostDockContent>();

			dockPanel.Initialize();

			var newDockPanel = new DockPanelHost(dockPanel);

			newDockPanel.Register(DockManager);
			newDockPanel.DockedAsTabbedDocument = true;
			newDockPanel.ID = Guid.NewGuid();
			newDockPanel.FloatLocation = new Point(922, 730);
			newDockPanel.SavedIndex = 1;
			newDockPanel.SavedMdiDocument = true;

			DockManager.AddPanel(DockingStyle.Left, newDockPanel);
			newDockPanel.Image = logo;

			dockPanel.UIShown();

			return newDockPanel;
		}

		/// <summary>
		/// The host is chosen in this order: the last activated host if it is not disposed, then
		/// the first root panel whose control is a DockPanelHostDockContent, then a newly created
		/// host.
		/// </summary>
		public void ShowDockableContent<T>(Image logo = null) where T : PriraTorSubDockContentBase
		{
			DockPanelHost host = (this._ActiveHost != null && !this._ActiveHost.IsDisposed)
				? this._ActiveHost
				: (DockPanelHost)this.GetInstance<DockPanelHostDockContent>();

			if (host == null)
				host = this.GetPanelHost(logo);

			if (host == null) return;

			var instance = this._Container.Resolve<T>();
			// DataProvider is set to the host's content before registration, so the sub content is
			// tied to the host it is placed in.
			instance.DataProvider = host.GetHostDockContent();

			var dockPanel = new PriraTorBaseDockPanel(instance);

			dockPanel.Image = logo;

			// The panel is registered inside the host's own dock panel, not with the main
			// DockManager.
			host.GetDockPanel().RegisterPanel(dockPanel);

			instance.UIShown();
		}

		/// <summary>
		/// Reuses an existing root panel for T by activating it. For example, calling this twice
		/// with the same T leaves one panel, and the second call only brings it to the front.
		/// </summary>
		public PriraTorBaseDockPanel AddDocumentPanel<T>(Image logo = null) where T : PriraTorDockBaseUserControl
		{
			var dockPanel = this.GetInstance<T>();

			if (dockPanel != null)
				DockManager.ActivePanel = dockPanel;
			else
				dockPanel = this.AddDockPanel<T>(logo);

			return dockPanel;
		}

		/// <summary>
		/// Goes through the reusing path; ShowDocumentDockContent always opens another panel.
		/// </summary>
		public void ShowDockContent<T>(Image logo = null) where T : PriraTorDockBaseUserControl
		{
			this.AddDocumentPanel<T>(logo);
		}

		public void ShowDocumentDockContent<T>(Image logo = null) where T : PriraTorDockBaseUserControl
		{
			this.AddDockPanel<T>(logo);
		}

		public void ShowChartDockContent<T>(Image logo = null) where T : PriraTorSubDockContentBase
		{
			this.ShowDockableContent<T>(logo);
		}

		public void AddSubDockContent<T>(Image logo = null) where T : PriraTorSubDockContentBase
		{
			this.ShowDockableContent<T>(logo);
		}

		public void ShowNewChartContainer(Image logo = null)
		{
			this.GetPanelHost(logo);
		}

		public void ClosePanel(PriraTorBaseDockPanel panel)
		{
			panel.Close();
		}

		public void CloseAllDocuments()
		{
			foreach (var panel in this.GetRegisteredPanels())
				panel.Close();
		}

		public PriraTorBaseDockPanel GetActiveDocument()
		{
			return this.GetActivePanel();
		}

		public byte[] SaveLayoutToXml()
		{
			return this.SaveLayout();
		}

		public void LoadLayoutFromXml(byte[] data)
		{
			this.RestoreLayout(data);
		}

		/// <summary>
		/// Searches only DockManager.RootPanels and returns the first panel whose ControlType is T,
		/// or null if there is none.
		/// </summary>
		private PriraTorBaseDockPanel GetInstance<T>()
		{
			return DockManager.RootPanels.Where(
				dp => dp is PriraTorBaseDockPanel).Cast<PriraTorBaseDockPanel>()
				.Where(dp => dp.ControlType == typeof(T)).FirstOrDefault();
		}

		#endregion

		/// <summary>
		/// Falls back in this order: the base ActivePanel, then the manager's active panel if it is
		/// a PriraTorBaseDockPanel, then the control of the tabbed view's active document. Returns
		/// null when none of these applies.
		/// </summary>
		public PriraTorBaseDockPanel GetActivePanel()
		{
			if (this.ActivePanel != null)
			{
				return this.ActivePanel;
			}

			if (DockManager.ActivePanel != null && DockManager.ActivePanel is PriraTorBaseDockPanel)
				return (PriraTorBaseDockPanel)DockManager.ActivePanel;

			if (DocumentView?.ActiveDocument?.Control is PriraTorBaseDockPanel)
				return (PriraTorBaseDockPanel)DocumentView.ActiveDocument.Control;

			return null;
		}

		public void SetActivePanel(PriraTorBaseDockPanel value)
		{
			DockManager.ActivePanel = value;
		}

		protected override void OnDocumentActivated(DocumentEventArgs e)
		{
			base.OnDocumentActivated(e);

			PriraTorBaseDockPanel dockPanel = e.Document.Control as PriraTorBaseDockPanel;

			if (dockPanel == null)
			{
				return;
			}

			// The base ActivePanel is tested here, not the activated document, and the result sets
			// the host that ShowDockableContent fills next.
			if (this.ActivePanel is DockPanelHost)
				this._ActiveHost = (DockPanelHost)this.ActivePanel;

			if (this._PropertyContainer == null)
				return;

			var selection = dockPanel.GetSelection();

			// A null selection leaves the previous value holder in place.
			if (selection != null)
				this._PropertyContainer.SetValueHolder(selection);
		}

		public void ShowAll()
		{
			foreach (DockPanel panel in this.EnumerateAllPanels<DockPanel>())
			{
				if (panel == null)
					continue;

				panel.Enabled = false;
			}
		}

		public void HideAll()
		{
			foreach (DockPanel panel in this.EnumerateAllPanels<DockPanel>())
			{
				if (panel == null)
					continue;

				panel.Enabled = true;
			}
		}

		private DevExpress.XtraBars.Docking.DockPanel dockPanelNavigator;
		private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
		private DevExpress.XtraBars.Docking.DockPanel panelContainerLeftSide;
		private PriraTor.DockSuite.NavigatorDockControl navigatorDockControl;
		private DevExpress.XtraBars.Docking.DockPanel panelContainerBottomLeft;
		private ImportStateControl importStateUserControl1;
		private DevExpress.XtraBars.Docking.DockPanel dockPanelLog;
		private DevExpress.XtraBars.Docking.ControlContainer dockPanel3_Container;
		/// <summary>
		/// Fixed IDs give these panels the same identity every time they are created.
		/// </summary>
		readonly Guid _NavigatorPanelId = new Guid("b8e982db-b6e0-4c51-b58a-efeeca2bb331");
		readonly Guid _PropertiesPanelId = new Guid("c9e983db-c6e0-4c51-b58a-efeeca2bb331");
		DockPanel _NavigatorPanel = new DockPanel();
		DockPanel _ImportStatePanel = new DockPanel();
		PriraTorBaseDockPanel _PropertiesPanel = null;
		/// <summary>
		/// A single content instance is shared by every properties panel that FindPanel builds.
		/// </summary>
		PropertiesDockContent _PropertiesDockContent = new PropertiesDockContent();

		// services
		private IAccountDataSource _PropertyContainer;
		/// <summary>
		/// Holds the last host seen on activation. It may be disposed by the time it is read, so
		/// ShowDockableContent checks IsDisposed before using it.
		/// </summary>
		private DockPanelHost _ActiveHost;
		private Form.ControlCollection _Children;
		private IContainer _Container;

		#region Layout

		/// <summary>
		/// Builds the fixed left-side layout. A container docked left holds the navigator panel and
		/// a tabbed bottom container. That bottom container holds the log panel, whose content is
		/// an ImportStateControl. Each panel gets a fixed ID.
		/// </summary>
		public void BuildLayout()
		{
			this.dockPanelNavigator = new DevExpress.XtraBars.Docking.DockPanel();
			this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
			this.panelContainerLeftSide = new DevExpress.XtraBars.Docking.DockPanel();
			this.navigatorDockControl = new NavigatorDockControl();
			this.panelContainerBottomLeft = new DevExpress.XtraBars.Docking.DockPanel();
			this.importStateUserControl1 = new ImportStateControl();
			this.dockPanelLog = new DevExpress.XtraBars.Docking.DockPanel();
			this.dockPanel3_Container = new DevExpress.XtraBars.Docking.ControlContainer();
			// 
			// panelContainerLeftSide
			// 
			this.panelContainerLeftSide.Controls.Add(this.dockPanelNavigator);
			this.panelContainerLeftSide.Controls.Add(this.panelContainerBottomLeft);
			this.panelContainerLeftSide.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
			this.panelContainerLeftSide.ID = new System.Guid("b7e983db-a6e0-4c51-b58a-efeeca2bb331");
			this.panelContainerLeftSide.Name = "panelContainerLeftSide";
			this.panelContainerLeftSide.OriginalSize = new System.Drawing.Size(300, 200);
			// 
			// dockPanelNavigator
			// 
			this.dockPanelNavigator.Controls.Add(this.dockPanel1_Container);
			this.dockPanelNavigator.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
			this.dockPanelNavigator.ID = new System.Guid("84958072-3ef1-47c5-9c79-8e0f622c81c6");
			this.dockPanelNavigator.Name = "dockPanelNavigator";
			// The navigator cannot float, be closed, be maximized or dock bottom or right, which
			// keeps it on the left.
			this.dockPanelNavigator.Options.AllowDockBottom = false;
			this.dockPanelNavigator.Options.AllowDockRight = false;
			this.dockPanelNavigator.Options.AllowFloating = false;
			this.dockPanelNavigator.Options.ShowCloseButton = false;
			this.dockPanelNavigator.Options.ShowMaximizeButton = false;
			this.dockPanelNavigator.OriginalSize = new System.Drawing.Size(300, 413);
			// 
			// dockPanel1_Container
			// 
			this.dockPanel1_Container.Controls.Add(this.navigatorDockControl);
			this.dockPanel1_Container.Name = "dockPanel1_Container";
			// 
			// navigatorDockControl
			// 
			this.navigatorDockControl.Appearance.Options.UseFont = true;
			this.navigatorDockControl.SetDockPanel(null);
			this.navigatorDockControl.Name = "navigatorDockControl";
			// 
			// panelContainerBottomLeft
			// 
			this.panelContainerBottomLeft.ActiveChild = this.dockPanelLog;
			this.panelContainerBottomLeft.Controls.Add(this.dockPanelLog);
			this.panelContainerBottomLeft.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
			this.panelContainerBottomLeft.ID = new System.Guid("9c1f9c10-42cb-4d9e-9f5a-6df34ca08f2a");
			this.panelContainerBottomLeft.Name = "panelContainerBottomLeft";
			this.panelContainerBottomLeft.OriginalSize = new System.Drawing.Size(300, 493);
			this.panelContainerBottomLeft.Tabbed = true;
			// 
			// dockPanelLog
			// 
			this.dockPanelLog.Controls.Add(this.dockPanel3_Container);
			this.dockPanelLog.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
			this.dockPanelLog.ID = new System.Guid("7946df12-f854-4183-9e31-f1390732d219");
			this.dockPanelLog.Name = "dockPanelLog";
			// The log panel has the same restrictions as the navigator, and it additionally cannot
			// dock top or float on double-click.
			this.dockPanelLog.Options.AllowDockBottom = false;
			this.dockPanelLog.Options.AllowDockRight = false;
			this.dockPanelLog.Options.AllowDockTop = false;
			this.dockPanelLog.Options.AllowFloating = false;
			this.dockPanelLog.Options.FloatOnDblClick = false;
			this.dockPanelLog.Options.ShowCloseButton = false;
			this.dockPanelLog.Options.ShowMaximizeButton = false;
			this.dockPanelLog.OriginalSize = new System.Drawing.Size(200, 200);
			// 
			// dockPanel3_Container
			// 
			this.dockPanel3_Container.Controls.Add(this.importStateUserControl1);
			this.dockPanel3_Container.Name = "dockPanel3_Container";
			// 
			// importStateUserControl1
			// 
			this.importStateUserControl1.Name = "importStateUserControl1";
		}

		#endregion


	}
}
