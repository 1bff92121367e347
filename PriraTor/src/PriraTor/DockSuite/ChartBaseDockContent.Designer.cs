#pragma warning disable 1591

namespace PriraTor.DockSuite
{
	partial class ChartBaseDockContent
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Class Methods

		#region Protected

		/// <summary>
		/// Overrides Dispose to clean up the component list.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartBaseDockContent));
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
			this.barSubItemSaveImageAs = new DevExpress.XtraBars.BarSubItem();
			this.barButtonItemPDF = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItemJpeg = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItemBMP = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItemPNG = new DevExpress.XtraBars.BarButtonItem();
			this.barSubItemResolution = new DevExpress.XtraBars.BarSubItem();
			this.barCheckItemDaily = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemWeekly = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemMonthly = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemYearly = new DevExpress.XtraBars.BarCheckItem();
			this.barSubItemShadingMode = new DevExpress.XtraBars.BarSubItem();
			this.barCheckItemOne = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemTwo = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemThree = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemFour = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemFive = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemSix = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemSeven = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemEight = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemNone = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemUse3D = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemUseOpenDate = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItemCalculateWithNetPL = new DevExpress.XtraBars.BarCheckItem();
			this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
			this.barCheckItem1 = new DevExpress.XtraBars.BarCheckItem();
			this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
			this.SuspendLayout();
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
			// 
			// barManager1
			// 
			this.barManager1.DockControls.Add(this.barDockControlTop);
			this.barManager1.DockControls.Add(this.barDockControlBottom);
			this.barManager1.DockControls.Add(this.barDockControlLeft);
			this.barManager1.DockControls.Add(this.barDockControlRight);
			this.barManager1.Form = this;
			this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barSubItemSaveImageAs,
            this.barButtonItemPDF,
            this.barButtonItemJpeg,
            this.barButtonItemBMP,
            this.barButtonItemPNG,
            this.barSubItemResolution,
            this.barCheckItemDaily,
            this.barCheckItemWeekly,
            this.barCheckItemMonthly,
            this.barCheckItemYearly,
            this.barSubItemShadingMode,
            this.barCheckItemOne,
            this.barCheckItemTwo,
            this.barCheckItemThree,
            this.barCheckItemFour,
            this.barCheckItemFive,
            this.barCheckItemSix,
            this.barCheckItemSeven,
            this.barCheckItemEight,
            this.barCheckItemNone,
            this.barCheckItemUse3D,
            this.barCheckItemUseOpenDate,
            this.barCheckItemCalculateWithNetPL,
            this.barButtonItem1,
            this.barCheckItem1});
			this.barManager1.MaxItemId = 32;
			// 
			// barSubItemSaveImageAs
			// 
			resources.ApplyResources(this.barSubItemSaveImageAs, "barSubItemSaveImageAs");
			this.barSubItemSaveImageAs.Id = 0;
			this.barSubItemSaveImageAs.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemPDF),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemJpeg),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemBMP),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemPNG)});
			this.barSubItemSaveImageAs.Name = "barSubItemSaveImageAs";
			// 
			// barButtonItemPDF
			// 
			resources.ApplyResources(this.barButtonItemPDF, "barButtonItemPDF");
			this.barButtonItemPDF.Id = 1;
			this.barButtonItemPDF.Name = "barButtonItemPDF";
			this.barButtonItemPDF.Tag = "PDF";
			this.barButtonItemPDF.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleSaveImageClick);
			// 
			// barButtonItemJpeg
			// 
			resources.ApplyResources(this.barButtonItemJpeg, "barButtonItemJpeg");
			this.barButtonItemJpeg.Id = 2;
			this.barButtonItemJpeg.Name = "barButtonItemJpeg";
			this.barButtonItemJpeg.Tag = "JPEG";
			this.barButtonItemJpeg.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleSaveImageClick);
			// 
			// barButtonItemBMP
			// 
			resources.ApplyResources(this.barButtonItemBMP, "barButtonItemBMP");
			this.barButtonItemBMP.Id = 3;
			this.barButtonItemBMP.Name = "barButtonItemBMP";
			this.barButtonItemBMP.Tag = "BMP";
			this.barButtonItemBMP.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleSaveImageClick);
			// 
			// barButtonItemPNG
			// 
			resources.ApplyResources(this.barButtonItemPNG, "barButtonItemPNG");
			this.barButtonItemPNG.Id = 4;
			this.barButtonItemPNG.Name = "barButtonItemPNG";
			this.barButtonItemPNG.Tag = "PNG";
			this.barButtonItemPNG.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleSaveImageClick);
			// 
			// barSubItemResolution
			// 
			resources.ApplyResources(this.barSubItemResolution, "barSubItemResolution");
			this.barSubItemResolution.Id = 5;
			this.barSubItemResolution.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemDaily),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemWeekly),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemMonthly),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemYearly)});
			this.barSubItemResolution.Name = "barSubItemResolution";
			// 
			// barCheckItemDaily
			// 
			resources.ApplyResources(this.barCheckItemDaily, "barCheckItemDaily");
			this.barCheckItemDaily.Id = 10;
			this.barCheckItemDaily.Name = "barCheckItemDaily";
			this.barCheckItemDaily.Tag = ChartResolution.Daily;
			this.barCheckItemDaily.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleResolutionClick);
			// 
			// barCheckItemWeekly
			// 
			resources.ApplyResources(this.barCheckItemWeekly, "barCheckItemWeekly");
			this.barCheckItemWeekly.Id = 11;
			this.barCheckItemWeekly.Name = "barCheckItemWeekly";
			this.barCheckItemWeekly.Tag = ChartResolution.Weekly;
			this.barCheckItemWeekly.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleResolutionClick);
			// 
			// barCheckItemMonthly
			// 
			resources.ApplyResources(this.barCheckItemMonthly, "barCheckItemMonthly");
			this.barCheckItemMonthly.Id = 12;
			this.barCheckItemMonthly.Name = "barCheckItemMonthly";
			this.barCheckItemMonthly.Tag = ChartResolution.Monthly;
			this.barCheckItemMonthly.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleResolutionClick);
			// 
			// barCheckItemYearly
			// 
			resources.ApplyResources(this.barCheckItemYearly, "barCheckItemYearly");
			this.barCheckItemYearly.Id = 13;
			this.barCheckItemYearly.Name = "barCheckItemYearly";
			this.barCheckItemYearly.Tag = ChartResolution.Yearly;
			this.barCheckItemYearly.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleResolutionClick);
			// 
			// barSubItemShadingMode
			// 
			resources.ApplyResources(this.barSubItemShadingMode, "barSubItemShadingMode");
			this.barSubItemShadingMode.Id = 14;
			this.barSubItemShadingMode.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemOne),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemTwo),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemThree),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemFour),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemFive),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemSix),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemSeven),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemEight),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemNone)});
			this.barSubItemShadingMode.Name = "barSubItemShadingMode";
			// 
			// barCheckItemOne
			// 
			resources.ApplyResources(this.barCheckItemOne, "barCheckItemOne");
			this.barCheckItemOne.Id = 15;
			this.barCheckItemOne.Name = "barCheckItemOne";
			this.barCheckItemOne.Tag = dotnetCHARTING.WinForms.ShadingEffectMode.One;
			this.barCheckItemOne.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleShadingModeClick);
			// 
			// barCheckItemTwo
			// 
			resources.ApplyResources(this.barCheckItemTwo, "barCheckItemTwo");
			this.barCheckItemTwo.Id = 16;
			this.barCheckItemTwo.Name = "barCheckItemTwo";
			this.barCheckItemTwo.Tag = dotnetCHARTING.WinForms.ShadingEffectMode.Two;
			this.barCheckItemTwo.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleShadingModeClick);
			// 
			// barCheckItemThree
			// 
			resources.ApplyResources(this.barCheckItemThree, "barCheckItemThree");
			this.barCheckItemThree.Id = 17;
			this.barCheckItemThree.Name = "barCheckItemThree";
			this.barCheckItemThree.Tag = dotnetCHARTING.WinForms.ShadingEffectMode.Three;
			this.barCheckItemThree.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleShadingModeClick);
			// 
			// barCheckItemFour
			// 
			resources.ApplyResources(this.barCheckItemFour, "barCheckItemFour");
			this.barCheckItemFour.Id = 18;
			this.barCheckItemFour.Name = "barCheckItemFour";
			this.barCheckItemFour.Tag = dotnetCHARTING.WinForms.ShadingEffectMode.Four;
			this.barCheckItemFour.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleShadingModeClick);
			// 
			// barCheckItemFive
			// 
			resources.ApplyResources(this.barCheckItemFive, "barCheckItemFive");
			this.barCheckItemFive.Id = 19;
			this.barCheckItemFive.Name = "barCheckItemFive";
			this.barCheckItemFive.Tag = dotnetCHARTING.WinForms.ShadingEffectMode.Five;
			this.barCheckItemFive.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleShadingModeClick);
			// 
			// barCheckItemSix
			// 
			resources.ApplyResources(this.barCheckItemSix, "barCheckItemSix");
			this.barCheckItemSix.Id = 20;
			this.barCheckItemSix.Name = "barCheckItemSix";
			this.barCheckItemSix.Tag = dotnetCHARTING.WinForms.ShadingEffectMode.Six;
			this.barCheckItemSix.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleShadingModeClick);
			// 
			// barCheckItemSeven
			// 
			resources.ApplyResources(this.barCheckItemSeven, "barCheckItemSeven");
			this.barCheckItemSeven.Id = 21;
			this.barCheckItemSeven.Name = "barCheckItemSeven";
			this.barCheckItemSeven.Tag = dotnetCHARTING.WinForms.ShadingEffectMode.Seven;
			this.barCheckItemSeven.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleShadingModeClick);
			// 
			// barCheckItemEight
			// 
			resources.ApplyResources(this.barCheckItemEight, "barCheckItemEight");
			this.barCheckItemEight.Id = 22;
			this.barCheckItemEight.Name = "barCheckItemEight";
			this.barCheckItemEight.Tag = dotnetCHARTING.WinForms.ShadingEffectMode.Eight;
			this.barCheckItemEight.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleShadingModeClick);
			// 
			// barCheckItemNone
			// 
			resources.ApplyResources(this.barCheckItemNone, "barCheckItemNone");
			this.barCheckItemNone.Id = 23;
			this.barCheckItemNone.Name = "barCheckItemNone";
			this.barCheckItemNone.Tag = dotnetCHARTING.WinForms.ShadingEffectMode.None;
			this.barCheckItemNone.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleShadingModeClick);
			// 
			// barCheckItemUse3D
			// 
			resources.ApplyResources(this.barCheckItemUse3D, "barCheckItemUse3D");
			this.barCheckItemUse3D.Id = 24;
			this.barCheckItemUse3D.Name = "barCheckItemUse3D";
			this.barCheckItemUse3D.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HandleSetUse3D);
			// 
			// barCheckItemUseOpenDate
			// 
			resources.ApplyResources(this.barCheckItemUseOpenDate, "barCheckItemUseOpenDate");
			this.barCheckItemUseOpenDate.Id = 25;
			this.barCheckItemUseOpenDate.Name = "barCheckItemUseOpenDate";
			this.barCheckItemUseOpenDate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(
				delegate(object sender,
						DevExpress.XtraBars.ItemClickEventArgs e)
				{
					this.useOpenDate = !this.useOpenDate;
					this.RedrawChart();
				}
			);
			// 
			// barCheckItemCalculateWithNetPL
			// 
			resources.ApplyResources(this.barCheckItemCalculateWithNetPL, "barCheckItemCalculateWithNetPL");
			this.barCheckItemCalculateWithNetPL.Id = 26;
			this.barCheckItemCalculateWithNetPL.Name = "barCheckItemCalculateWithNetPL";
			this.barCheckItemCalculateWithNetPL.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(
				delegate(object sender,
						DevExpress.XtraBars.ItemClickEventArgs e)
				{
					this.useNetPL = !this.useNetPL;
					this.RedrawChart();
				}
			);
			// 
			// barButtonItem1
			// 
			this.barButtonItem1.Id = 30;
			this.barButtonItem1.Name = "barButtonItem1";
			// 
			// barCheckItem1
			// 
			this.barCheckItem1.Id = 31;
			this.barCheckItem1.Name = "barCheckItem1";
			// 
			// popupMenu1
			// 
			this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItemSaveImageAs),
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItemResolution, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItemShadingMode),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemUse3D),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemUseOpenDate, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemCalculateWithNetPL, true)});
			this.popupMenu1.Manager = this.barManager1;
			this.popupMenu1.Name = "popupMenu1";
			this.popupMenu1.BeforePopup += new System.ComponentModel.CancelEventHandler(this.HandleMenuBeforePopup);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.DoubleBuffered = true;
			this.Name = "ChartBaseDockContent";
			this.ShowIcon = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(
				delegate(object sender, System.Windows.Forms.FormClosingEventArgs e)
				{
					global::aw.ake(new System.EventHandler<System.EventArgs>(this.HandlePositionsChanged));
					global::aw.aka(new System.EventHandler<System.EventArgs>(this.HandleAccountDataChanged));
					global::aw.ajw(new System.EventHandler<System.EventArgs>(this.HandleAccountDataChanged));
					global::aw.aju(new System.EventHandler<System.EventArgs>(this.HandleAccountDataChanged));
					global::aw.ajs(new System.EventHandler<System.EventArgs>(this.HandleAccountDataChanged));
				}
			);
			this.Load += new System.EventHandler(
				delegate(object sender, System.EventArgs e)
				{
					global::aw.ajz(new System.EventHandler<System.EventArgs>(this.HandleAccountDataChanged));
					global::aw.ajv(new System.EventHandler<System.EventArgs>(this.HandleAccountDataChanged));
					global::aw.ajt(new System.EventHandler<System.EventArgs>(this.HandleAccountDataChanged));
					global::aw.ajr(new System.EventHandler<System.EventArgs>(this.HandleAccountDataChanged));
				}
			);
			this.Shown += new System.EventHandler(
				delegate(object sender, System.EventArgs e)
				{
					this.RefreshChart();
				}
			);
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		#endregion

		#region Designer Fields

		/// <summary>
		/// The dock area at the top of the window.
		/// </summary>
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		/// <summary>
		/// The dock area at the bottom of the window.
		/// </summary>
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		/// <summary>
		/// The dock area on the left of the window.
		/// </summary>
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		/// <summary>
		/// The dock area on the right of the window.
		/// </summary>
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		/// <summary>
		/// The sub menu that contains the items that save the chart as an image.
		/// </summary>
		private DevExpress.XtraBars.BarSubItem barSubItemSaveImageAs;
		/// <summary>
		/// Saves the chart in PDF format.
		/// </summary>
		private DevExpress.XtraBars.BarButtonItem barButtonItemPDF;
		/// <summary>
		/// Saves the chart in JPEG format.
		/// </summary>
		private DevExpress.XtraBars.BarButtonItem barButtonItemJpeg;
		/// <summary>
		/// Saves the chart in BMP format.
		/// </summary>
		private DevExpress.XtraBars.BarButtonItem barButtonItemBMP;
		/// <summary>
		/// Saves the chart in PNG format.
		/// </summary>
		private DevExpress.XtraBars.BarButtonItem barButtonItemPNG;
		/// <summary>
		/// The menu of resolutions for the chart.
		/// </summary>
		private DevExpress.XtraBars.BarSubItem barSubItemResolution;
		/// <summary>
		/// The menu item that selects the daily resolution.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemDaily;
		/// <summary>
		/// The menu item that selects the weekly resolution.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemWeekly;
		/// <summary>
		/// The menu item that selects the monthly resolution.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemMonthly;
		/// <summary>
		/// The menu item that selects the yearly resolution.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemYearly;
		/// <summary>
		/// The menu of shading effects for the chart.
		/// </summary>
		private DevExpress.XtraBars.BarSubItem barSubItemShadingMode;
		/// <summary>
		/// A shading mode menu item.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemOne;
		/// <summary>
		/// A shading mode menu item.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemTwo;
		/// <summary>
		/// A shading mode menu item.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemThree;
		/// <summary>
		/// A shading mode menu item.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemFour;
		/// <summary>
		/// A shading mode menu item.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemFive;
		/// <summary>
		/// A shading mode menu item.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemSix;
		/// <summary>
		/// A shading mode menu item.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemSeven;
		/// <summary>
		/// A shading mode menu item.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemEight;
		/// <summary>
		/// The menu item that turns shading off.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemNone;
		/// <summary>
		/// The menu item that displays the chart in 3D.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemUse3D;
		/// <summary>
		/// The menu item that toggles the use of open dates.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemUseOpenDate;
		/// <summary>
		/// The menu item that toggles calculating with net P/L.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItemCalculateWithNetPL;
		/// <summary>
		/// Unused.
		/// </summary>
		private DevExpress.XtraBars.BarButtonItem barButtonItem1;
		/// <summary>
		/// Unused.
		/// </summary>
		private DevExpress.XtraBars.BarCheckItem barCheckItem1;
		/// <summary>
		/// The popup menu that shows for the chart.
		/// </summary>
		protected DevExpress.XtraBars.PopupMenu popupMenu1;
		/// <summary>
		/// A manager for all that relates to bars on the form.
		/// </summary>
		protected DevExpress.XtraBars.BarManager barManager1;

		#endregion
	}

}

#pragma warning restore 1591
