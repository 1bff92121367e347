namespace PriraTor.DockSuite
{
    partial class NavigatorDockContent
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageList;
        private DevExpress.XtraTreeList.TreeList treeList;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnNavigator;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigatorDockContent));
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.treeList = new DevExpress.XtraTreeList.TreeList();
            this.treeListColumnNavigator = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "percent.png");
            this.imageList.Images.SetKeyName(1, "percent.png");
            this.imageList.Images.SetKeyName(2, "pie-chart.png");
            this.imageList.Images.SetKeyName(3, "pie-chart.png");
            this.imageList.Images.SetKeyName(4, "row.png");
            this.imageList.Images.SetKeyName(5, "row.png");
            this.imageList.Images.SetKeyName(6, "table.png");
            this.imageList.Images.SetKeyName(7, "table.png");
            this.imageList.Images.SetKeyName(8, "chart.png");
            this.imageList.Images.SetKeyName(9, "chart.png");
            this.imageList.Images.SetKeyName(10, "window_gear.png");
            this.imageList.Images.SetKeyName(11, "window_gear.png");
            this.imageList.Images.SetKeyName(12, "table_selection_all.png");
            this.imageList.Images.SetKeyName(13, "table_selection_all.png");
            this.imageList.Images.SetKeyName(14, "table_selection_row.png");
            this.imageList.Images.SetKeyName(15, "table_selection_row.png");
            this.imageList.Images.SetKeyName(16, "moneybag.png");
            this.imageList.Images.SetKeyName(17, "moneybag.png");
            this.imageList.Images.SetKeyName(18, "money2.png");
            this.imageList.Images.SetKeyName(19, "money2.png");
            this.imageList.Images.SetKeyName(20, "dot-chart.png");
            this.imageList.Images.SetKeyName(21, "dot-chart.png");
            this.imageList.Images.SetKeyName(22, "windows.png");
            this.imageList.Images.SetKeyName(23, "windows.png");
            this.imageList.Images.SetKeyName(24, "gear_view.png");
            this.imageList.Images.SetKeyName(25, "gear_view.png");
            this.imageList.Images.SetKeyName(26, "gears.png");
            this.imageList.Images.SetKeyName(27, "gears.png");
            this.imageList.Images.SetKeyName(28, "money.png");
            this.imageList.Images.SetKeyName(29, "money.png");
            this.imageList.Images.SetKeyName(30, "hand_money.png");
            this.imageList.Images.SetKeyName(31, "hand_money.png");
            this.imageList.Images.SetKeyName(32, "chart_percent.png");
            this.imageList.Images.SetKeyName(33, "chart_percent.png");
            this.imageList.Images.SetKeyName(34, "column-chart.png");
            this.imageList.Images.SetKeyName(35, "column-chart.png");
            this.imageList.Images.SetKeyName(36, "column-chart_progress.png");
            this.imageList.Images.SetKeyName(37, "column-chart_progress.png");
            this.imageList.Images.SetKeyName(38, "down_minus.png");
            this.imageList.Images.SetKeyName(39, "down_minus.png");
            this.imageList.Images.SetKeyName(40, "target3.png");
            this.imageList.Images.SetKeyName(41, "target3.png");
            this.imageList.Images.SetKeyName(42, "dot-chart.png");
            this.imageList.Images.SetKeyName(43, "dot-chart.png");
            this.imageList.Images.SetKeyName(44, "column-chart_rotated.png");
            this.imageList.Images.SetKeyName(45, "column-chart-rotated.png");
            this.imageList.Images.SetKeyName(46, "paragraph.png");
            this.imageList.Images.SetKeyName(47, "paragraph.png");
            this.imageList.Images.SetKeyName(48, "money_envelope.png");
            this.imageList.Images.SetKeyName(49, "money_envelope.png");
            this.imageList.Images.SetKeyName(50, "diamond.png");
            this.imageList.Images.SetKeyName(51, "diamond.png");
            this.imageList.Images.SetKeyName(52, "funnel_up.png");
            this.imageList.Images.SetKeyName(53, "funnel_up.png");
            this.imageList.Images.SetKeyName(54, "text_sum.png");
            this.imageList.Images.SetKeyName(55, "text_sum.png");
            this.imageList.Images.SetKeyName(56, "gantt-chart.png");
            this.imageList.Images.SetKeyName(57, "gantt-chart.png");
            this.imageList.Images.SetKeyName(58, "document_chart.png");
            this.imageList.Images.SetKeyName(59, "document_chart.png");
            this.imageList.Images.SetKeyName(60, "environment.png");
            this.imageList.Images.SetKeyName(61, "environment.png");
            this.imageList.Images.SetKeyName(62, "text_formula.png");
            this.imageList.Images.SetKeyName(63, "text_formula.png");
            this.imageList.Images.SetKeyName(64, "cubes.png");
            this.imageList.Images.SetKeyName(65, "cubes.png");
            this.imageList.Images.SetKeyName(66, "currency_dollar.png");
            this.imageList.Images.SetKeyName(67, "currency_dollar.png");
            this.imageList.Images.SetKeyName(68, "money.png");
            this.imageList.Images.SetKeyName(69, "money.png");
            this.imageList.Images.SetKeyName(70, "edit.png");
            this.imageList.Images.SetKeyName(71, "edit.png");
            // 
            // treeList
            // 
            resources.ApplyResources(this.treeList, "treeList");
            this.treeList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.treeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumnNavigator});
            this.treeList.Name = "treeList";
            this.treeList.BeginUnboundLoad();
            this.treeList.AppendNode(new object[] {
            null}, -1);
            this.treeList.AppendNode(new object[] {
            null}, 0);
            this.treeList.AppendNode(new object[] {
            null}, -1);
            this.treeList.EndUnboundLoad();
            this.treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeList.OptionsView.ShowColumns = false;
            this.treeList.OptionsView.ShowHorzLines = false;
            this.treeList.OptionsView.ShowIndicator = false;
            this.treeList.OptionsView.ShowVertLines = false;
            this.treeList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1});
            this.treeList.SelectImageList = this.imageList;
            this.treeList.DoubleClick += new System.EventHandler(this.OpenWindow);
            // 
            // treeListColumnNavigator
            // 
            resources.ApplyResources(this.treeListColumnNavigator, "treeListColumnNavigator");
            this.treeListColumnNavigator.ColumnEdit = this.repositoryItemTextEdit1;
            this.treeListColumnNavigator.FieldName = "Navigator";
            this.treeListColumnNavigator.Name = "treeListColumnNavigator";
            this.treeListColumnNavigator.OptionsColumn.AllowFocus = false;
            this.treeListColumnNavigator.OptionsColumn.AllowMove = false;
            this.treeListColumnNavigator.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.treeListColumnNavigator.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.repositoryItemTextEdit1.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("repositoryItemTextEdit1.Mask.AutoComplete")));
            this.repositoryItemTextEdit1.Mask.BeepOnError = ((bool)(resources.GetObject("repositoryItemTextEdit1.Mask.BeepOnError")));
            this.repositoryItemTextEdit1.Mask.EditMask = resources.GetString("repositoryItemTextEdit1.Mask.EditMask");
            this.repositoryItemTextEdit1.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("repositoryItemTextEdit1.Mask.IgnoreMaskBlank")));
            this.repositoryItemTextEdit1.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("repositoryItemTextEdit1.Mask.MaskType")));
            this.repositoryItemTextEdit1.Mask.PlaceHolder = ((char)(resources.GetObject("repositoryItemTextEdit1.Mask.PlaceHolder")));
            this.repositoryItemTextEdit1.Mask.SaveLiteral = ((bool)(resources.GetObject("repositoryItemTextEdit1.Mask.SaveLiteral")));
            this.repositoryItemTextEdit1.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("repositoryItemTextEdit1.Mask.ShowPlaceHolders")));
            this.repositoryItemTextEdit1.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("repositoryItemTextEdit1.Mask.UseMaskAsDisplayFormat")));
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // NavigatorDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.AutoHidePortion = 0.15D;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CloseButton = false;
            this.CloseButtonVisible = false;
            this.Controls.Add(this.treeList);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)));
            this.HideOnClose = true;
            this.Name = "NavigatorDockContent";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockRight;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler((sender, hlpevent) => Settings.ShowHelp(this, "Navigator window"));
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
