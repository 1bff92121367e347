namespace StockChartXDevExpress
{
    using System.Windows.Controls;
    using System.Windows.Forms;
    using DevExpress.XtraBars;

    partial class StockChartXtraUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StockChartXDevExpress.StockChartXtraUserControl));
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barIndicators = new DevExpress.XtraBars.Bar();
            this.barListItemIndicators = new DevExpress.XtraBars.BarListItem();
            this.barListItemPriceStyles = new DevExpress.XtraBars.BarListItem();
            this.barZoom = new DevExpress.XtraBars.Bar();
            this.barButtonItemZoomIn = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemZoomOut = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemZoomReset = new DevExpress.XtraBars.BarButtonItem();
            this.barGrid = new DevExpress.XtraBars.Bar();
            this.barCheckItemShowX = new DevExpress.XtraBars.BarCheckItem();
            this.barCheckItemShowY = new DevExpress.XtraBars.BarCheckItem();
            this.barCheckItem3D = new DevExpress.XtraBars.BarCheckItem();
            this.barDrawings = new DevExpress.XtraBars.Bar();
            this.barButtonItemTrendLine = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemHorizontalLine = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemVerticalLine = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemRectangle = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemEllipse = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemErrorChannel = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barTemplates = new DevExpress.XtraBars.Bar();
            this.barEditItemTemplate = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBoxTemplates = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.barButtonItemUpdate = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemSaveTemplate = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDeleteTemplate = new DevExpress.XtraBars.BarButtonItem();
            this.barBarSize = new DevExpress.XtraBars.Bar();
            this.barEditItemBarSizes = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBoxBars = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.barButtonItemBackfill = new DevExpress.XtraBars.BarButtonItem();
            this.barCheckItemLoadOnDemand = new DevExpress.XtraBars.BarCheckItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.imageCollectionSmall = new DevExpress.Utils.ImageCollection(this.components);
            this.barButtonItemDeleteStudy = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDeleteSeries = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemEdit = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.imageCollectionLarge = new DevExpress.Utils.ImageCollection(this.components);
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemTextEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.popupMenuLineStudies = new DevExpress.XtraBars.PopupMenu(this.components);
            this.popupMenuSeries = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barButtonItemRefresh = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxTemplates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxBars)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionSmall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuLineStudies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuSeries)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.barIndicators,
            this.barZoom,
            this.barGrid,
            this.barDrawings,
            this.barTemplates,
            this.barBarSize});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Images = this.imageCollectionSmall;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barListItemIndicators,
            this.barButtonItemZoomIn,
            this.barButtonItemZoomOut,
            this.barButtonItemZoomReset,
            this.barCheckItemShowX,
            this.barCheckItemShowY,
            this.barCheckItem3D,
            this.barButtonItemTrendLine,
            this.barButtonItemEllipse,
            this.barButtonItemErrorChannel,
            this.barButtonItemRectangle,
            this.barButtonItem1,
            this.barButtonItemHorizontalLine,
            this.barButtonItemVerticalLine,
            this.barListItemPriceStyles,
            this.barEditItemTemplate,
            this.barButtonItemSaveTemplate,
            this.barButtonItemDeleteTemplate,
            this.barButtonItemUpdate,
            this.barButtonItemDeleteStudy,
            this.barButtonItemDeleteSeries,
            this.barEditItemBarSizes,
            this.barButtonItemEdit,
            this.barButtonItem2,
            this.barButtonItemBackfill,
            this.barCheckItemLoadOnDemand,
            this.barButtonItemRefresh});
            this.barManager1.LargeImages = this.imageCollectionLarge;
            this.barManager1.MaxItemId = 35;
            this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemComboBox1,
            this.repositoryItemTextEdit2,
            this.repositoryItemTextEdit3,
            this.repositoryItemComboBoxTemplates,
            this.repositoryItemComboBoxBars});
            // 
            // barIndicators
            // 
            this.barIndicators.BarName = "Tools";
            this.barIndicators.DockCol = 1;
            this.barIndicators.DockRow = 0;
            this.barIndicators.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barIndicators.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle | DevExpress.XtraBars.BarLinkUserDefines.Width, this.barListItemIndicators, "", false, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph, "", ""),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.barListItemPriceStyles, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph)});
            resources.ApplyResources(this.barIndicators, "barIndicators");
            // 
            // barListItemIndicators
            // 
            resources.ApplyResources(this.barListItemIndicators, "barListItemIndicators");
            this.barListItemIndicators.Id = 0;
            this.barListItemIndicators.ImageIndex = 3;
            this.barListItemIndicators.LargeImageIndex = 3;
            this.barListItemIndicators.MenuCaption = "Select an indicator";
            this.barListItemIndicators.Name = "barListItemIndicators";
            this.barListItemIndicators.ShowMenuCaption = true;
            this.barListItemIndicators.ListItemClick += new DevExpress.XtraBars.ListItemClickEventHandler(this.barListItemIndicators_ListItemClick);
            // 
            // barListItemPriceStyles
            // 
            resources.ApplyResources(this.barListItemPriceStyles, "barListItemPriceStyles");
            this.barListItemPriceStyles.Id = 19;
            this.barListItemPriceStyles.ImageIndex = 11;
            this.barListItemPriceStyles.LargeImageIndex = 11;
            this.barListItemPriceStyles.Name = "barListItemPriceStyles";
            this.barListItemPriceStyles.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.barListItemPriceStyles.ListItemClick += new DevExpress.XtraBars.ListItemClickEventHandler(this.barListItemPriceStyles_ListItemClick);
            // 
            // barZoom
            // 
            this.barZoom.BarName = "Zoom";
            this.barZoom.DockCol = 2;
            this.barZoom.DockRow = 0;
            this.barZoom.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barZoom.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemZoomIn),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemZoomOut),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemZoomReset)});
            resources.ApplyResources(this.barZoom, "barZoom");
            // 
            // barButtonItemZoomIn
            // 
            resources.ApplyResources(this.barButtonItemZoomIn, "barButtonItemZoomIn");
            this.barButtonItemZoomIn.Id = 3;
            this.barButtonItemZoomIn.ImageIndex = 1;
            this.barButtonItemZoomIn.LargeImageIndex = 1;
            this.barButtonItemZoomIn.Name = "barButtonItemZoomIn";
            this.barButtonItemZoomIn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemZoomIn_ItemClick);
            // 
            // barButtonItemZoomOut
            // 
            resources.ApplyResources(this.barButtonItemZoomOut, "barButtonItemZoomOut");
            this.barButtonItemZoomOut.Id = 4;
            this.barButtonItemZoomOut.ImageIndex = 2;
            this.barButtonItemZoomOut.LargeImageIndex = 2;
            this.barButtonItemZoomOut.Name = "barButtonItemZoomOut";
            this.barButtonItemZoomOut.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemZoomOut_ItemClick);
            // 
            // barButtonItemZoomReset
            // 
            resources.ApplyResources(this.barButtonItemZoomReset, "barButtonItemZoomReset");
            this.barButtonItemZoomReset.Id = 5;
            this.barButtonItemZoomReset.ImageIndex = 0;
            this.barButtonItemZoomReset.LargeImageIndex = 0;
            this.barButtonItemZoomReset.Name = "barButtonItemZoomReset";
            this.barButtonItemZoomReset.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemZoomReset_ItemClick);
            // 
            // barGrid
            // 
            this.barGrid.BarName = "Grid";
            this.barGrid.DockCol = 5;
            this.barGrid.DockRow = 0;
            this.barGrid.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barGrid.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemShowX),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemShowY),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItem3D)});
            this.barGrid.Offset = 123;
            resources.ApplyResources(this.barGrid, "barGrid");
            this.barGrid.Visible = false;
            // 
            // barCheckItemShowX
            // 
            resources.ApplyResources(this.barCheckItemShowX, "barCheckItemShowX");
            this.barCheckItemShowX.Id = 9;
            this.barCheckItemShowX.Name = "barCheckItemShowX";
            this.barCheckItemShowX.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItemShowX_CheckedChanged);
            // 
            // barCheckItemShowY
            // 
            resources.ApplyResources(this.barCheckItemShowY, "barCheckItemShowY");
            this.barCheckItemShowY.Id = 10;
            this.barCheckItemShowY.Name = "barCheckItemShowY";
            this.barCheckItemShowY.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItemShowY_CheckedChanged);
            // 
            // barCheckItem3D
            // 
            resources.ApplyResources(this.barCheckItem3D, "barCheckItem3D");
            this.barCheckItem3D.Id = 11;
            this.barCheckItem3D.Name = "barCheckItem3D";
            this.barCheckItem3D.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItem3D_CheckedChanged);
            // 
            // barDrawings
            // 
            this.barDrawings.BarName = "Drawings";
            this.barDrawings.DockCol = 4;
            this.barDrawings.DockRow = 0;
            this.barDrawings.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barDrawings.FloatLocation = new System.Drawing.Point(686, 167);
            this.barDrawings.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemTrendLine),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemHorizontalLine),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemVerticalLine),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemRectangle),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemEllipse),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemErrorChannel),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem1)});
            this.barDrawings.Offset = 451;
            resources.ApplyResources(this.barDrawings, "barDrawings");
            // 
            // barButtonItemTrendLine
            // 
            resources.ApplyResources(this.barButtonItemTrendLine, "barButtonItemTrendLine");
            this.barButtonItemTrendLine.Id = 12;
            this.barButtonItemTrendLine.ImageIndex = 4;
            this.barButtonItemTrendLine.LargeImageIndex = 4;
            this.barButtonItemTrendLine.Name = "barButtonItemTrendLine";
            this.barButtonItemTrendLine.Tag = "TrendLine";
            this.barButtonItemTrendLine.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemTrendLine_ItemClick);
            // 
            // barButtonItemHorizontalLine
            // 
            resources.ApplyResources(this.barButtonItemHorizontalLine, "barButtonItemHorizontalLine");
            this.barButtonItemHorizontalLine.Id = 17;
            this.barButtonItemHorizontalLine.ImageIndex = 9;
            this.barButtonItemHorizontalLine.LargeImageIndex = 9;
            this.barButtonItemHorizontalLine.Name = "barButtonItemHorizontalLine";
            this.barButtonItemHorizontalLine.Tag = "HorizontalLine";
            this.barButtonItemHorizontalLine.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemTrendLine_ItemClick);
            // 
            // barButtonItemVerticalLine
            // 
            resources.ApplyResources(this.barButtonItemVerticalLine, "barButtonItemVerticalLine");
            this.barButtonItemVerticalLine.Id = 18;
            this.barButtonItemVerticalLine.ImageIndex = 10;
            this.barButtonItemVerticalLine.LargeImageIndex = 10;
            this.barButtonItemVerticalLine.Name = "barButtonItemVerticalLine";
            this.barButtonItemVerticalLine.Tag = "VerticalLine";
            this.barButtonItemVerticalLine.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemTrendLine_ItemClick);
            // 
            // barButtonItemRectangle
            // 
            resources.ApplyResources(this.barButtonItemRectangle, "barButtonItemRectangle");
            this.barButtonItemRectangle.Id = 15;
            this.barButtonItemRectangle.ImageIndex = 7;
            this.barButtonItemRectangle.LargeImageIndex = 7;
            this.barButtonItemRectangle.Name = "barButtonItemRectangle";
            this.barButtonItemRectangle.Tag = "Rectangle";
            this.barButtonItemRectangle.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemTrendLine_ItemClick);
            // 
            // barButtonItemEllipse
            // 
            resources.ApplyResources(this.barButtonItemEllipse, "barButtonItemEllipse");
            this.barButtonItemEllipse.Id = 13;
            this.barButtonItemEllipse.ImageIndex = 8;
            this.barButtonItemEllipse.LargeImageIndex = 8;
            this.barButtonItemEllipse.Name = "barButtonItemEllipse";
            this.barButtonItemEllipse.Tag = "Ellipse";
            this.barButtonItemEllipse.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemTrendLine_ItemClick);
            // 
            // barButtonItemErrorChannel
            // 
            resources.ApplyResources(this.barButtonItemErrorChannel, "barButtonItemErrorChannel");
            this.barButtonItemErrorChannel.Id = 14;
            this.barButtonItemErrorChannel.ImageIndex = 6;
            this.barButtonItemErrorChannel.LargeImageIndex = 6;
            this.barButtonItemErrorChannel.Name = "barButtonItemErrorChannel";
            this.barButtonItemErrorChannel.Tag = "ErrorChannel";
            this.barButtonItemErrorChannel.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemTrendLine_ItemClick);
            // 
            // barButtonItem1
            // 
            resources.ApplyResources(this.barButtonItem1, "barButtonItem1");
            this.barButtonItem1.Id = 16;
            this.barButtonItem1.ImageIndex = 5;
            this.barButtonItem1.LargeImageIndex = 5;
            this.barButtonItem1.Name = "barButtonItem1";
            this.barButtonItem1.Tag = "FibonacciRetracements";
            this.barButtonItem1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemTrendLine_ItemClick);
            // 
            // barTemplates
            // 
            this.barTemplates.BarName = "Templates";
            this.barTemplates.DockCol = 3;
            this.barTemplates.DockRow = 0;
            this.barTemplates.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barTemplates.FloatLocation = new System.Drawing.Point(688, 147);
            this.barTemplates.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.Width, this.barEditItemTemplate, "", false, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard, "", ""),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemUpdate),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemSaveTemplate),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemDeleteTemplate)});
            this.barTemplates.Offset = 321;
            resources.ApplyResources(this.barTemplates, "barTemplates");
            // 
            // barEditItemTemplate
            // 
            resources.ApplyResources(this.barEditItemTemplate, "barEditItemTemplate");
            this.barEditItemTemplate.Edit = this.repositoryItemComboBoxTemplates;
            this.barEditItemTemplate.Id = 21;
            this.barEditItemTemplate.Name = "barEditItemTemplate";
            this.barEditItemTemplate.EditValueChanged += new System.EventHandler(this.barEditItemTemplate_EditValueChanged);
            // 
            // repositoryItemComboBoxTemplates
            // 
            resources.ApplyResources(this.repositoryItemComboBoxTemplates, "repositoryItemComboBoxTemplates");
            this.repositoryItemComboBoxTemplates.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBoxTemplates.Buttons")))),
            });
            this.repositoryItemComboBoxTemplates.Name = "repositoryItemComboBoxTemplates";
            this.repositoryItemComboBoxTemplates.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // barButtonItemUpdate
            // 
            resources.ApplyResources(this.barButtonItemUpdate, "barButtonItemUpdate");
            this.barButtonItemUpdate.Id = 24;
            this.barButtonItemUpdate.ImageIndex = 16;
            this.barButtonItemUpdate.LargeImageIndex = 16;
            this.barButtonItemUpdate.Name = "barButtonItemUpdate";
            this.barButtonItemUpdate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemUpdate_ItemClick);
            // 
            // barButtonItemSaveTemplate
            // 
            resources.ApplyResources(this.barButtonItemSaveTemplate, "barButtonItemSaveTemplate");
            this.barButtonItemSaveTemplate.Id = 22;
            this.barButtonItemSaveTemplate.ImageIndex = 13;
            this.barButtonItemSaveTemplate.LargeImageIndex = 13;
            this.barButtonItemSaveTemplate.Name = "barButtonItemSaveTemplate";
            this.barButtonItemSaveTemplate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemSaveTemplate_ItemClick);
            // 
            // barButtonItemDeleteTemplate
            // 
            resources.ApplyResources(this.barButtonItemDeleteTemplate, "barButtonItemDeleteTemplate");
            this.barButtonItemDeleteTemplate.Id = 23;
            this.barButtonItemDeleteTemplate.ImageIndex = 14;
            this.barButtonItemDeleteTemplate.LargeImageIndex = 14;
            this.barButtonItemDeleteTemplate.Name = "barButtonItemDeleteTemplate";
            this.barButtonItemDeleteTemplate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemDeleteTemplate_ItemClick);
            // 
            // barBarSize
            // 
            this.barBarSize.BarName = "Bar Size";
            this.barBarSize.DockCol = 0;
            this.barBarSize.DockRow = 0;
            this.barBarSize.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barBarSize.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barEditItemBarSizes),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemBackfill),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemLoadOnDemand),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemRefresh)});
            resources.ApplyResources(this.barBarSize, "barBarSize");
            // 
            // barEditItemBarSizes
            // 
            resources.ApplyResources(this.barEditItemBarSizes, "barEditItemBarSizes");
            this.barEditItemBarSizes.Edit = this.repositoryItemComboBoxBars;
            this.barEditItemBarSizes.Id = 28;
            this.barEditItemBarSizes.Name = "barEditItemBarSizes";
            // 
            // repositoryItemComboBoxBars
            // 
            this.repositoryItemComboBoxBars.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBoxBars.Buttons")))),
            });
            this.repositoryItemComboBoxBars.Name = "repositoryItemComboBoxBars";
            this.repositoryItemComboBoxBars.EditValueChanged += new System.EventHandler(this.repositoryItemComboBoxBars_EditValueChanged);
            // 
            // barButtonItemBackfill
            // 
            resources.ApplyResources(this.barButtonItemBackfill, "barButtonItemBackfill");
            this.barButtonItemBackfill.Id = 31;
            this.barButtonItemBackfill.ImageIndex = 19;
            this.barButtonItemBackfill.LargeImageIndex = 19;
            this.barButtonItemBackfill.Name = "barButtonItemBackfill";
            this.barButtonItemBackfill.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.barButtonItemBackfill.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemBackfill_ItemClick);
            // 
            // barCheckItemLoadOnDemand
            // 
            resources.ApplyResources(this.barCheckItemLoadOnDemand, "barCheckItemLoadOnDemand");
            this.barCheckItemLoadOnDemand.Id = 33;
            this.barCheckItemLoadOnDemand.Name = "barCheckItemLoadOnDemand";
            this.barCheckItemLoadOnDemand.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItemAutoRefresh_CheckedChanged);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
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
            // imageCollectionSmall
            // 
            this.imageCollectionSmall.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionSmall.ImageStream")));
            this.imageCollectionSmall.Images.SetKeyName(0, "view_1_1.png");
            this.imageCollectionSmall.Images.SetKeyName(1, "zoom_in.png");
            this.imageCollectionSmall.Images.SetKeyName(2, "zoom_out.png");
            this.imageCollectionSmall.Images.SetKeyName(3, "line-chart.png");
            this.imageCollectionSmall.Images.SetKeyName(4, "AddTrendLine_16.png");
            this.imageCollectionSmall.Images.SetKeyName(5, "FibonacciRetracements_16.png");
            this.imageCollectionSmall.Images.SetKeyName(6, "ErrorChannel_16.png");
            this.imageCollectionSmall.Images.SetKeyName(7, "Rectangle_16.png");
            this.imageCollectionSmall.Images.SetKeyName(8, "Ellipse_16.png");
            this.imageCollectionSmall.Images.SetKeyName(9, "HorizontalLine_16.png");
            this.imageCollectionSmall.Images.SetKeyName(10, "VerticalLine_16.png");
            this.imageCollectionSmall.Images.SetKeyName(11, "oszillograph.png");
            this.imageCollectionSmall.Images.SetKeyName(12, "Logaritmic_16.png");
            this.imageCollectionSmall.Images.SetKeyName(13, "disk_blue_add.png");
            this.imageCollectionSmall.Images.SetKeyName(14, "disk_blue_delete.png");
            this.imageCollectionSmall.Images.SetKeyName(15, "disks.png");
            this.imageCollectionSmall.Images.SetKeyName(16, "disk_blue.png");
            this.imageCollectionSmall.Images.SetKeyName(17, "form_blue_edit.png");
            this.imageCollectionSmall.Images.SetKeyName(18, "delete.png");
            this.imageCollectionSmall.Images.SetKeyName(19, "navigate_left2.png");
            this.imageCollectionSmall.Images.SetKeyName(20, "server_to_client.png");
            // 
            // barButtonItemDeleteStudy
            // 
            resources.ApplyResources(this.barButtonItemDeleteStudy, "barButtonItemDeleteStudy");
            this.barButtonItemDeleteStudy.Id = 25;
            this.barButtonItemDeleteStudy.ImageIndex = 18;
            this.barButtonItemDeleteStudy.LargeImageIndex = 18;
            this.barButtonItemDeleteStudy.Name = "barButtonItemDeleteStudy";
            this.barButtonItemDeleteStudy.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemDeleteStudy_ItemClick);
            // 
            // barButtonItemDeleteSeries
            // 
            resources.ApplyResources(this.barButtonItemDeleteSeries, "barButtonItemDeleteSeries");
            this.barButtonItemDeleteSeries.Id = 26;
            this.barButtonItemDeleteSeries.Name = "barButtonItemDeleteSeries";
            this.barButtonItemDeleteSeries.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemDeleteSeries_ItemClick);
            // 
            // barButtonItemEdit
            // 
            resources.ApplyResources(this.barButtonItemEdit, "barButtonItemEdit");
            this.barButtonItemEdit.Id = 29;
            this.barButtonItemEdit.ImageIndex = 17;
            this.barButtonItemEdit.LargeImageIndex = 17;
            this.barButtonItemEdit.Name = "barButtonItemEdit";
            this.barButtonItemEdit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemEdit_ItemClick);
            // 
            // barButtonItem2
            // 
            resources.ApplyResources(this.barButtonItem2, "barButtonItem2");
            this.barButtonItem2.Id = 30;
            this.barButtonItem2.Name = "barButtonItem2";
            // 
            // imageCollectionLarge
            // 
            resources.ApplyResources(this.imageCollectionLarge, "imageCollectionLarge");
            this.imageCollectionLarge.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionLarge.ImageStream")));
            this.imageCollectionLarge.Images.SetKeyName(0, "view_1_1.png");
            this.imageCollectionLarge.Images.SetKeyName(1, "zoom_in.png");
            this.imageCollectionLarge.Images.SetKeyName(2, "zoom_out.png");
            this.imageCollectionLarge.Images.SetKeyName(3, "line-chart.png");
            this.imageCollectionLarge.Images.SetKeyName(4, "AddTrendLine_32.png");
            this.imageCollectionLarge.Images.SetKeyName(5, "FibonacciRetracements_32.png");
            this.imageCollectionLarge.Images.SetKeyName(6, "ErrorChannel_32.png");
            this.imageCollectionLarge.Images.SetKeyName(7, "Rectangle_32.png");
            this.imageCollectionLarge.Images.SetKeyName(8, "Ellipse_32.png");
            this.imageCollectionLarge.Images.SetKeyName(9, "HorizontalLine_32.png");
            this.imageCollectionLarge.Images.SetKeyName(10, "VerticalLine_32.png");
            this.imageCollectionLarge.Images.SetKeyName(11, "oszillograph.png");
            this.imageCollectionLarge.Images.SetKeyName(12, "Logaritmic_32.png");
            this.imageCollectionLarge.Images.SetKeyName(13, "disk_blue_add.png");
            this.imageCollectionLarge.Images.SetKeyName(14, "disk_blue_delete.png");
            this.imageCollectionLarge.Images.SetKeyName(15, "disks.png");
            this.imageCollectionLarge.Images.SetKeyName(16, "disk_blue.png");
            this.imageCollectionLarge.Images.SetKeyName(17, "form_blue_edit.png");
            this.imageCollectionLarge.Images.SetKeyName(18, "delete.png");
            this.imageCollectionLarge.Images.SetKeyName(19, "navigate_left2.png");
            this.imageCollectionLarge.Images.SetKeyName(20, "server_to_client.png");
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // repositoryItemComboBox1
            // 
            resources.ApplyResources(this.repositoryItemComboBox1, "repositoryItemComboBox1");
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBox1.Buttons")))),
            });
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // repositoryItemTextEdit2
            // 
            resources.ApplyResources(this.repositoryItemTextEdit2, "repositoryItemTextEdit2");
            this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
            // 
            // repositoryItemTextEdit3
            // 
            resources.ApplyResources(this.repositoryItemTextEdit3, "repositoryItemTextEdit3");
            this.repositoryItemTextEdit3.Name = "repositoryItemTextEdit3";
            // 
            // elementHost1
            // 
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // popupMenuLineStudies
            // 
            this.popupMenuLineStudies.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemEdit),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemDeleteStudy)});
            this.popupMenuLineStudies.Manager = this.barManager1;
            this.popupMenuLineStudies.Name = "popupMenuLineStudies";
            // 
            // popupMenuSeries
            // 
            this.popupMenuSeries.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemDeleteSeries)});
            this.popupMenuSeries.Manager = this.barManager1;
            this.popupMenuSeries.Name = "popupMenuSeries";
            // 
            // barButtonItemRefresh
            // 
            resources.ApplyResources(this.barButtonItemRefresh, "barButtonItemRefresh");
            this.barButtonItemRefresh.Id = 34;
            this.barButtonItemRefresh.ImageIndex = 20;
            this.barButtonItemRefresh.ImageIndexDisabled = 20;
            this.barButtonItemRefresh.Name = "barButtonItemRefresh";
            this.barButtonItemRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemRefresh_ItemClick);
            // 
            // StockChartXtraUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "StockChartXtraUserControl";
            this.Load += new System.EventHandler(this.StockChartXtraUserControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxTemplates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxBars)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionSmall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuLineStudies)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuSeries)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar barIndicators;
        private DevExpress.XtraBars.Bar barZoom;
        private DevExpress.XtraBars.Bar barGrid;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.Utils.ImageCollection imageCollectionSmall;
        private DevExpress.Utils.ImageCollection imageCollectionLarge;
        private DevExpress.XtraBars.BarListItem barListItemIndicators;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit3;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBoxTemplates;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private DevExpress.XtraBars.BarButtonItem barButtonItemZoomIn;
        private DevExpress.XtraBars.BarButtonItem barButtonItemZoomOut;
        private DevExpress.XtraBars.BarButtonItem barButtonItemZoomReset;
        private DevExpress.XtraBars.BarCheckItem barCheckItemShowX;
        private DevExpress.XtraBars.BarCheckItem barCheckItemShowY;
        private DevExpress.XtraBars.BarCheckItem barCheckItem3D;
        private DevExpress.XtraBars.Bar barDrawings;
        private DevExpress.XtraBars.BarButtonItem barButtonItemTrendLine;
        private DevExpress.XtraBars.BarButtonItem barButtonItemEllipse;
        private DevExpress.XtraBars.BarButtonItem barButtonItemErrorChannel;
        private DevExpress.XtraBars.BarButtonItem barButtonItemRectangle;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItemHorizontalLine;
        private DevExpress.XtraBars.BarButtonItem barButtonItemVerticalLine;
        private DevExpress.XtraBars.BarListItem barListItemPriceStyles;
        private DevExpress.XtraBars.Bar barTemplates;
        private DevExpress.XtraBars.BarEditItem barEditItemTemplate;
        private DevExpress.XtraBars.BarButtonItem barButtonItemSaveTemplate;
        private DevExpress.XtraBars.BarButtonItem barButtonItemDeleteTemplate;
        private DevExpress.XtraBars.BarButtonItem barButtonItemUpdate;
        private BarButtonItem barButtonItemDeleteStudy;
        private PopupMenu popupMenuLineStudies; 
        private BarButtonItem barButtonItemDeleteSeries;
        private PopupMenu popupMenuSeries;
        private DevExpress.XtraBars.Bar barBarSize;
        private DevExpress.XtraBars.BarEditItem barEditItemBarSizes;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryItemComboBoxBars;
        private BarButtonItem barButtonItemEdit;
        private BarButtonItem barButtonItem2;
        private BarButtonItem barButtonItemBackfill;
        private BarCheckItem barCheckItemLoadOnDemand;
        private BarButtonItem barButtonItemRefresh;


    }
}
