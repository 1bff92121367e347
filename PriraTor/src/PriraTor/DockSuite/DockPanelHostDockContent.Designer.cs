namespace PriraTor.DockSuite
{
	partial class DockPanelHostDockContent
	{
		#region Variables

		private System.ComponentModel.IContainer components;

		#endregion

		#region Disposing

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"><c>true</c> if managed resources should be disposed; otherwise, <c>false</c>.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}

		#endregion

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( DockPanelHostDockContent ) );
			this.dockManager1 = new PriraTor.DockPanels.PriraTorDockManager( this.components );
			this.documentManager1 = new DevExpress.XtraBars.Docking2010.DocumentManager( this.components );
			this.tabbedView1 = new DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView( this.components );
			((System.ComponentModel.ISupportInitialize)( this.dockManager1 )).BeginInit();
			((System.ComponentModel.ISupportInitialize)( this.documentManager1 )).BeginInit();
			((System.ComponentModel.ISupportInitialize)( this.tabbedView1 )).BeginInit();
			this.SuspendLayout();
			// 
			// progressPanel1
			// 
			this.progressPanel1.Appearance.BackColor = ( (System.Drawing.Color)( resources.GetObject( "progressPanel1.Appearance.BackColor" ) ) );
			this.progressPanel1.Appearance.ForeColor = ( (System.Drawing.Color)( resources.GetObject( "progressPanel1.Appearance.ForeColor" ) ) );
			this.progressPanel1.Appearance.Options.UseBackColor = true;
			this.progressPanel1.Appearance.Options.UseForeColor = true;
			// 
			// dockManager1
			// 
			this.dockManager1.DockModeVS2005FadeSpeed = 400;
			this.dockManager1.Form = this;
			this.dockManager1.TopZIndexControls.AddRange( new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusBar",
            "System.Windows.Forms.MenuStrip",
            "System.Windows.Forms.StatusStrip",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl",
            "DevExpress.XtraBars.Navigation.OfficeNavigationBar",
            "DevExpress.XtraBars.Navigation.TileNavPane",
            "DevExpress.XtraBars.TabFormControl"} );
			// 
			// documentManager1
			// 
			this.documentManager1.ContainerControl = this;
			this.documentManager1.View = this.tabbedView1;
			this.documentManager1.ViewCollection.AddRange( new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this.tabbedView1} );
			// 
			// tabbedView1
			// 
			this.tabbedView1.RootContainer.Element = null;
			// 
			// DockPanelHostDockContent
			// 
			this.Appearance.BackColor = ( (System.Drawing.Color)( resources.GetObject( "DockPanelHostDockContent.Appearance.BackColor" ) ) );
			this.Appearance.Font = ( (System.Drawing.Font)( resources.GetObject( "DockPanelHostDockContent.Appearance.Font" ) ) );
			this.Appearance.ForeColor = ( (System.Drawing.Color)( resources.GetObject( "DockPanelHostDockContent.Appearance.ForeColor" ) ) );
			this.Appearance.Options.UseBackColor = true;
			this.Appearance.Options.UseFont = true;
			this.Appearance.Options.UseForeColor = true;
			resources.ApplyResources( this, "$this" );
			this.LookAndFeel.SkinName = "DevExpress Dark Style";
			this.Name = "DockPanelHostDockContent";
			this.Controls.SetChildIndex( this.progressPanel1, 0 );
			((System.ComponentModel.ISupportInitialize)( this.dockManager1 )).EndInit();
			((System.ComponentModel.ISupportInitialize)( this.documentManager1 )).EndInit();
			((System.ComponentModel.ISupportInitialize)( this.tabbedView1 )).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();
		}
		private DevExpress.XtraBars.Docking2010.DocumentManager documentManager1; 
		private DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabbedView1; 
		private DockPanels.PriraTorDockManager dockManager1; 

				#endregion
	}
}
