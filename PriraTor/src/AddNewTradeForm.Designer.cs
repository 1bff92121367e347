partial class AddNewTradeForm {
    
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
        if ((disposing && (this.components != null))) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    
    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddNewTradeForm));
        this.panel5 = new DevExpress.XtraEditors.PanelControl();
        this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
        this.panel1 = new DevExpress.XtraEditors.PanelControl();
        this.checkEditCalculateStop = new DevExpress.XtraEditors.CheckEdit();
        this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
        this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
        this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
        this.gridLookUpEdit2 = new DevExpress.XtraEditors.GridLookUpEdit();
        this.accountViewBindingSource = new System.Windows.Forms.BindingSource(this.components);
        this.repositoryItemCurrencyEditor2 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
        this.gridLookUpEdit2View = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colAccountID = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colBaseCurrency = new DevExpress.XtraGrid.Columns.GridColumn();
        this.textEditRR = new DevExpress.XtraEditors.TextEdit();
        this.textEditRisk = new DevExpress.XtraEditors.TextEdit();
        this.textEditTarget = new DevExpress.XtraEditors.TextEdit();
        this.textEditStop = new DevExpress.XtraEditors.TextEdit();
        this.textEditExchangeRate = new DevExpress.XtraEditors.TextEdit();
        this.textEditExchange = new DevExpress.XtraEditors.TextEdit();
        this.textEditCommission = new DevExpress.XtraEditors.TextEdit();
        this.textEditPrice = new DevExpress.XtraEditors.TextEdit();
        this.textEditShares = new DevExpress.XtraEditors.TextEdit();
        this.dateEditTradeDate = new DevExpress.XtraEditors.DateEdit();
        this.gridLookUpEdit1 = new DevExpress.XtraEditors.GridLookUpEdit();
        this.instrumentViewBindingSource = new System.Windows.Forms.BindingSource(this.components);
        this.repositoryItemCurrencyEditor1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
        this.repositoryItemAssetCategory1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory();
        this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
        this.repositoryItemOptionType1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType();
        this.gridLookUpEdit1View = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colTicker = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colUnderlyingSymbol = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colISOCurrencySymbol = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colMultiplier = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colExpirationDate = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colOptType = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colStrike = new DevExpress.XtraGrid.Columns.GridColumn();
        this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
        this.dxValidationProvider1 = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);
        this.validationProvider2 = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.panel5)).BeginInit();
        this.panel5.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
        this.panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.checkEditCalculateStop.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
        this.layoutControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit2.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.accountViewBindingSource)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor2)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit2View)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditRR.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditRisk.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditTarget.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditStop.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditExchangeRate.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditExchange.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditCommission.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditPrice.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditShares.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.dateEditTradeDate.Properties.CalendarTimeProperties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.dateEditTradeDate.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit1.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemAssetCategory1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit1View)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.dxValidationProvider1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.validationProvider2)).BeginInit();
        this.SuspendLayout();
        // 
        // panel5
        // 
        this.panel5.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panel5.Appearance.BackColor")));
        this.panel5.Appearance.Options.UseBackColor = true;
        this.panel5.Controls.Add(this.labelControl1);
        resources.ApplyResources(this.panel5, "panel5");
        this.panel5.Name = "panel5";
        // 
        // labelControl1
        // 
        resources.ApplyResources(this.labelControl1, "labelControl1");
        this.labelControl1.Name = "labelControl1";
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.checkEditCalculateStop);
        this.panel1.Controls.Add(this.buttonOk);
        this.panel1.Controls.Add(this.buttonCancel);
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Name = "panel1";
        // 
        // checkEditCalculateStop
        // 
        resources.ApplyResources(this.checkEditCalculateStop, "checkEditCalculateStop");
        this.checkEditCalculateStop.Name = "checkEditCalculateStop";
        this.checkEditCalculateStop.Properties.Caption = resources.GetString("checkEditCalculateStop.Properties.Caption");
        this.checkEditCalculateStop.CheckedChanged += new System.EventHandler(this.CalculateStopTargetCheckChanged);
        // 
        // buttonOk
        // 
        resources.ApplyResources(this.buttonOk, "buttonOk");
        this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.buttonOk.Name = "buttonOk";
        this.buttonOk.Click += new System.EventHandler(this.ButtonOkOnClick);
        // 
        // buttonCancel
        // 
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";
        // 
        // layoutControl1
        // 
        this.layoutControl1.Controls.Add(this.gridLookUpEdit2);
        this.layoutControl1.Controls.Add(this.textEditRR);
        this.layoutControl1.Controls.Add(this.textEditRisk);
        this.layoutControl1.Controls.Add(this.textEditTarget);
        this.layoutControl1.Controls.Add(this.textEditStop);
        this.layoutControl1.Controls.Add(this.textEditExchangeRate);
        this.layoutControl1.Controls.Add(this.textEditExchange);
        this.layoutControl1.Controls.Add(this.textEditCommission);
        this.layoutControl1.Controls.Add(this.textEditPrice);
        this.layoutControl1.Controls.Add(this.textEditShares);
        this.layoutControl1.Controls.Add(this.dateEditTradeDate);
        this.layoutControl1.Controls.Add(this.gridLookUpEdit1);
        resources.ApplyResources(this.layoutControl1, "layoutControl1");
        this.layoutControl1.Name = "layoutControl1";
        this.layoutControl1.Root = this.layoutControlGroup1;
        // 
        // gridLookUpEdit2
        // 
        resources.ApplyResources(this.gridLookUpEdit2, "gridLookUpEdit2");
        this.gridLookUpEdit2.Name = "gridLookUpEdit2";
        this.gridLookUpEdit2.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("gridLookUpEdit2.Properties.Buttons"))))});
        this.gridLookUpEdit2.Properties.DataSource = this.accountViewBindingSource;
        this.gridLookUpEdit2.Properties.DisplayMember = "Name";
        this.gridLookUpEdit2.Properties.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
                    this.repositoryItemCurrencyEditor2});
        this.gridLookUpEdit2.Properties.ValueMember = "ID";
        this.gridLookUpEdit2.Properties.View = this.gridLookUpEdit2View;
        this.gridLookUpEdit2.StyleController = this.layoutControl1;
        // 
        // accountViewBindingSource
        // 
        this.accountViewBindingSource.DataSource = typeof(PriraTor.View.AccountView);
        // 
        // repositoryItemCurrencyEditor2
        // 
        resources.ApplyResources(this.repositoryItemCurrencyEditor2, "repositoryItemCurrencyEditor2");
        this.repositoryItemCurrencyEditor2.Name = "repositoryItemCurrencyEditor2";
        this.repositoryItemCurrencyEditor2.UseLongNames = false;
        this.repositoryItemCurrencyEditor2.UseSmallImagesOny = false;
        // 
        // gridLookUpEdit2View
        // 
        this.gridLookUpEdit2View.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                    this.colName,
                    this.colAccountID,
                    this.colBaseCurrency});
        this.gridLookUpEdit2View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
        this.gridLookUpEdit2View.Name = "gridLookUpEdit2View";
        this.gridLookUpEdit2View.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.gridLookUpEdit2View.OptionsView.ShowGroupPanel = false;
        // 
        // colName
        // 
        resources.ApplyResources(this.colName, "colName");
        this.colName.FieldName = "Name";
        this.colName.Name = "colName";
        this.colName.OptionsColumn.AllowEdit = false;
        // 
        // colAccountID
        // 
        resources.ApplyResources(this.colAccountID, "colAccountID");
        this.colAccountID.FieldName = "AccountID";
        this.colAccountID.Name = "colAccountID";
        this.colAccountID.OptionsColumn.AllowEdit = false;
        // 
        // colBaseCurrency
        // 
        resources.ApplyResources(this.colBaseCurrency, "colBaseCurrency");
        this.colBaseCurrency.ColumnEdit = this.repositoryItemCurrencyEditor2;
        this.colBaseCurrency.FieldName = "BaseCurrency";
        this.colBaseCurrency.Name = "colBaseCurrency";
        this.colBaseCurrency.OptionsColumn.ReadOnly = true;
        // 
        // textEditRR
        // 
        resources.ApplyResources(this.textEditRR, "textEditRR");
        this.textEditRR.Name = "textEditRR";
        this.textEditRR.Properties.ReadOnly = true;
        this.textEditRR.StyleController = this.layoutControl1;
        // 
        // textEditRisk
        // 
        resources.ApplyResources(this.textEditRisk, "textEditRisk");
        this.textEditRisk.Name = "textEditRisk";
        this.textEditRisk.Properties.ReadOnly = true;
        this.textEditRisk.StyleController = this.layoutControl1;
        // 
        // textEditTarget
        // 
        resources.ApplyResources(this.textEditTarget, "textEditTarget");
        this.textEditTarget.Name = "textEditTarget";
        this.textEditTarget.StyleController = this.layoutControl1;
        this.textEditTarget.Tag = "Target";
        this.textEditTarget.EditValueChanged += new System.EventHandler(this.TextBoxEditValueChanged);
        // 
        // textEditStop
        // 
        resources.ApplyResources(this.textEditStop, "textEditStop");
        this.textEditStop.Name = "textEditStop";
        this.textEditStop.StyleController = this.layoutControl1;
        this.textEditStop.Tag = "Stop";
        this.textEditStop.EditValueChanged += new System.EventHandler(this.TextBoxEditValueChanged);
        // 
        // textEditExchangeRate
        // 
        resources.ApplyResources(this.textEditExchangeRate, "textEditExchangeRate");
        this.textEditExchangeRate.Name = "textEditExchangeRate";
        this.textEditExchangeRate.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
        this.textEditExchangeRate.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
        this.textEditExchangeRate.Properties.Mask.EditMask = resources.GetString("textEditExchangeRate.Properties.Mask.EditMask");
        this.textEditExchangeRate.StyleController = this.layoutControl1;
        this.textEditExchangeRate.EditValueChanged += new System.EventHandler(this.TextBoxEditValueChanged);
        // 
        // textEditExchange
        // 
        resources.ApplyResources(this.textEditExchange, "textEditExchange");
        this.textEditExchange.Name = "textEditExchange";
        this.textEditExchange.StyleController = this.layoutControl1;
        // 
        // textEditCommission
        // 
        resources.ApplyResources(this.textEditCommission, "textEditCommission");
        this.textEditCommission.Name = "textEditCommission";
        this.textEditCommission.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
        this.textEditCommission.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
        this.textEditCommission.Properties.Mask.EditMask = resources.GetString("textEditCommission.Properties.Mask.EditMask");
        this.textEditCommission.StyleController = this.layoutControl1;
        this.textEditCommission.EditValueChanged += new System.EventHandler(this.TextBoxEditValueChanged);
        // 
        // textEditPrice
        // 
        resources.ApplyResources(this.textEditPrice, "textEditPrice");
        this.textEditPrice.Name = "textEditPrice";
        this.textEditPrice.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
        this.textEditPrice.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
        this.textEditPrice.Properties.Mask.EditMask = resources.GetString("textEditPrice.Properties.Mask.EditMask");
        this.textEditPrice.StyleController = this.layoutControl1;
        this.textEditPrice.Tag = "Price";
        this.textEditPrice.EditValueChanged += new System.EventHandler(this.TextBoxEditValueChanged);
        // 
        // textEditShares
        // 
        resources.ApplyResources(this.textEditShares, "textEditShares");
        this.textEditShares.Name = "textEditShares";
        this.textEditShares.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
        this.textEditShares.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
        this.textEditShares.Properties.Mask.EditMask = resources.GetString("textEditShares.Properties.Mask.EditMask");
        this.textEditShares.StyleController = this.layoutControl1;
        this.textEditShares.Tag = "Shares";
        this.textEditShares.EditValueChanged += new System.EventHandler(this.TextBoxEditValueChanged);
        // 
        // dateEditTradeDate
        // 
        resources.ApplyResources(this.dateEditTradeDate, "dateEditTradeDate");
        this.dateEditTradeDate.Name = "dateEditTradeDate";
        this.dateEditTradeDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("dateEditTradeDate.Properties.Buttons"))))});
        this.dateEditTradeDate.Properties.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
        this.dateEditTradeDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton()});
        this.dateEditTradeDate.Properties.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.Classic;
        this.dateEditTradeDate.Properties.DisplayFormat.FormatString = "g";
        this.dateEditTradeDate.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        this.dateEditTradeDate.Properties.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
        this.dateEditTradeDate.StyleController = this.layoutControl1;
        this.dateEditTradeDate.Tag = "Date";
        this.dateEditTradeDate.EditValueChanged += new System.EventHandler(this.TextBoxEditValueChanged);
        // 
        // gridLookUpEdit1
        // 
        resources.ApplyResources(this.gridLookUpEdit1, "gridLookUpEdit1");
        this.gridLookUpEdit1.Name = "gridLookUpEdit1";
        this.gridLookUpEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("gridLookUpEdit1.Properties.Buttons"))))});
        this.gridLookUpEdit1.Properties.DataSource = this.instrumentViewBindingSource;
        this.gridLookUpEdit1.Properties.DisplayMember = "Ticker";
        this.gridLookUpEdit1.Properties.PopupFormSize = new System.Drawing.Size(550, 350);
        this.gridLookUpEdit1.Properties.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
                    this.repositoryItemCurrencyEditor1,
                    this.repositoryItemAssetCategory1,
                    this.repositoryItemDateEdit1,
                    this.repositoryItemOptionType1});
        this.gridLookUpEdit1.Properties.ValueMember = "ID";
        this.gridLookUpEdit1.Properties.View = this.gridLookUpEdit1View;
        this.gridLookUpEdit1.StyleController = this.layoutControl1;
        this.gridLookUpEdit1.EditValueChanged += new System.EventHandler(this.gridLookUpEdit1_EditValueChanged);
        // 
        // instrumentViewBindingSource
        // 
        this.instrumentViewBindingSource.DataSource = typeof(PriraTor.View.InstrumentView);
        // 
        // repositoryItemCurrencyEditor1
        // 
        resources.ApplyResources(this.repositoryItemCurrencyEditor1, "repositoryItemCurrencyEditor1");
        this.repositoryItemCurrencyEditor1.Name = "repositoryItemCurrencyEditor1";
        this.repositoryItemCurrencyEditor1.UseLongNames = false;
        this.repositoryItemCurrencyEditor1.UseSmallImagesOny = false;
        // 
        // repositoryItemAssetCategory1
        // 
        resources.ApplyResources(this.repositoryItemAssetCategory1, "repositoryItemAssetCategory1");
        this.repositoryItemAssetCategory1.Name = "repositoryItemAssetCategory1";
        this.repositoryItemAssetCategory1.ShowIndexAssetCategory = false;
        // 
        // repositoryItemDateEdit1
        // 
        this.repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit1.Buttons"))))});
        this.repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton()});
        this.repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
        // 
        // repositoryItemOptionType1
        // 
        resources.ApplyResources(this.repositoryItemOptionType1, "repositoryItemOptionType1");
        this.repositoryItemOptionType1.Name = "repositoryItemOptionType1";
        // 
        // gridLookUpEdit1View
        // 
        this.gridLookUpEdit1View.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                    this.colTicker,
                    this.colUnderlyingSymbol,
                    this.colISOCurrencySymbol,
                    this.colType,
                    this.colMultiplier,
                    this.colExpirationDate,
                    this.colOptType,
                    this.colStrike});
        this.gridLookUpEdit1View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
        this.gridLookUpEdit1View.Name = "gridLookUpEdit1View";
        this.gridLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.gridLookUpEdit1View.OptionsView.ShowGroupPanel = false;
        // 
        // colTicker
        // 
        resources.ApplyResources(this.colTicker, "colTicker");
        this.colTicker.FieldName = "Ticker";
        this.colTicker.Name = "colTicker";
        // 
        // colUnderlyingSymbol
        // 
        resources.ApplyResources(this.colUnderlyingSymbol, "colUnderlyingSymbol");
        this.colUnderlyingSymbol.FieldName = "UnderlyingSymbol";
        this.colUnderlyingSymbol.Name = "colUnderlyingSymbol";
        // 
        // colISOCurrencySymbol
        // 
        resources.ApplyResources(this.colISOCurrencySymbol, "colISOCurrencySymbol");
        this.colISOCurrencySymbol.ColumnEdit = this.repositoryItemCurrencyEditor1;
        this.colISOCurrencySymbol.FieldName = "ISOCurrencySymbol";
        this.colISOCurrencySymbol.Name = "colISOCurrencySymbol";
        // 
        // colType
        // 
        resources.ApplyResources(this.colType, "colType");
        this.colType.ColumnEdit = this.repositoryItemAssetCategory1;
        this.colType.FieldName = "Type";
        this.colType.Name = "colType";
        // 
        // colMultiplier
        // 
        this.colMultiplier.FieldName = "Multiplier";
        this.colMultiplier.Name = "colMultiplier";
        resources.ApplyResources(this.colMultiplier, "colMultiplier");
        // 
        // colExpirationDate
        // 
        resources.ApplyResources(this.colExpirationDate, "colExpirationDate");
        this.colExpirationDate.ColumnEdit = this.repositoryItemDateEdit1;
        this.colExpirationDate.FieldName = "ExpirationDate";
        this.colExpirationDate.Name = "colExpirationDate";
        // 
        // colOptType
        // 
        resources.ApplyResources(this.colOptType, "colOptType");
        this.colOptType.ColumnEdit = this.repositoryItemOptionType1;
        this.colOptType.FieldName = "OptType";
        this.colOptType.Name = "colOptType";
        // 
        // colStrike
        // 
        this.colStrike.FieldName = "Strike";
        this.colStrike.Name = "colStrike";
        resources.ApplyResources(this.colStrike, "colStrike");
        // 
        // layoutControlGroup1
        // 
        resources.ApplyResources(this.layoutControlGroup1, "layoutControlGroup1");
        this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        this.layoutControlGroup1.GroupBordersVisible = false;
        this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                    this.layoutControlGroup2,
                    this.layoutControlGroup3});
        this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
        this.layoutControlGroup1.Name = "layoutControlGroup1";
        this.layoutControlGroup1.Size = new System.Drawing.Size(700, 284);
        this.layoutControlGroup1.TextVisible = false;
        // 
        // layoutControlGroup2
        // 
        resources.ApplyResources(this.layoutControlGroup2, "layoutControlGroup2");
        this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                    this.layoutControlItem8,
                    this.layoutControlItem9,
                    this.layoutControlItem10,
                    this.layoutControlItem11});
        this.layoutControlGroup2.Location = new System.Drawing.Point(0, 162);
        this.layoutControlGroup2.Name = "layoutControlGroup2";
        this.layoutControlGroup2.Size = new System.Drawing.Size(680, 102);
        this.layoutControlGroup2.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
        // 
        // layoutControlItem8
        // 
        this.layoutControlItem8.Control = this.textEditStop;
        resources.ApplyResources(this.layoutControlItem8, "layoutControlItem8");
        this.layoutControlItem8.Location = new System.Drawing.Point(0, 0);
        this.layoutControlItem8.Name = "layoutControlItem8";
        this.layoutControlItem8.Size = new System.Drawing.Size(339, 24);
        this.layoutControlItem8.TextSize = new System.Drawing.Size(90, 13);
        // 
        // layoutControlItem9
        // 
        this.layoutControlItem9.Control = this.textEditTarget;
        resources.ApplyResources(this.layoutControlItem9, "layoutControlItem9");
        this.layoutControlItem9.Location = new System.Drawing.Point(339, 0);
        this.layoutControlItem9.Name = "layoutControlItem9";
        this.layoutControlItem9.Size = new System.Drawing.Size(317, 24);
        this.layoutControlItem9.TextSize = new System.Drawing.Size(90, 13);
        // 
        // layoutControlItem10
        // 
        this.layoutControlItem10.Control = this.textEditRisk;
        resources.ApplyResources(this.layoutControlItem10, "layoutControlItem10");
        this.layoutControlItem10.Location = new System.Drawing.Point(0, 24);
        this.layoutControlItem10.Name = "layoutControlItem10";
        this.layoutControlItem10.Size = new System.Drawing.Size(339, 36);
        this.layoutControlItem10.TextSize = new System.Drawing.Size(90, 13);
        // 
        // layoutControlItem11
        // 
        this.layoutControlItem11.Control = this.textEditRR;
        resources.ApplyResources(this.layoutControlItem11, "layoutControlItem11");
        this.layoutControlItem11.Location = new System.Drawing.Point(339, 24);
        this.layoutControlItem11.Name = "layoutControlItem11";
        this.layoutControlItem11.Size = new System.Drawing.Size(317, 36);
        this.layoutControlItem11.TextSize = new System.Drawing.Size(90, 13);
        // 
        // layoutControlGroup3
        // 
        resources.ApplyResources(this.layoutControlGroup3, "layoutControlGroup3");
        this.layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                    this.layoutControlItem1,
                    this.layoutControlItem2,
                    this.layoutControlItem4,
                    this.layoutControlItem3,
                    this.layoutControlItem5,
                    this.layoutControlItem6,
                    this.layoutControlItem7,
                    this.layoutControlItem12});
        this.layoutControlGroup3.Location = new System.Drawing.Point(0, 0);
        this.layoutControlGroup3.Name = "layoutControlGroup3";
        this.layoutControlGroup3.Size = new System.Drawing.Size(680, 162);
        // 
        // layoutControlItem1
        // 
        this.layoutControlItem1.Control = this.gridLookUpEdit1;
        resources.ApplyResources(this.layoutControlItem1, "layoutControlItem1");
        this.layoutControlItem1.Location = new System.Drawing.Point(0, 24);
        this.layoutControlItem1.Name = "layoutControlItem1";
        this.layoutControlItem1.Size = new System.Drawing.Size(656, 24);
        this.layoutControlItem1.TextSize = new System.Drawing.Size(90, 13);
        // 
        // layoutControlItem2
        // 
        this.layoutControlItem2.Control = this.dateEditTradeDate;
        resources.ApplyResources(this.layoutControlItem2, "layoutControlItem2");
        this.layoutControlItem2.Location = new System.Drawing.Point(0, 48);
        this.layoutControlItem2.Name = "layoutControlItem2";
        this.layoutControlItem2.Size = new System.Drawing.Size(339, 24);
        this.layoutControlItem2.TextSize = new System.Drawing.Size(90, 13);
        // 
        // layoutControlItem4
        // 
        this.layoutControlItem4.Control = this.textEditPrice;
        resources.ApplyResources(this.layoutControlItem4, "layoutControlItem4");
        this.layoutControlItem4.Location = new System.Drawing.Point(339, 48);
        this.layoutControlItem4.Name = "layoutControlItem4";
        this.layoutControlItem4.Size = new System.Drawing.Size(317, 24);
        this.layoutControlItem4.TextSize = new System.Drawing.Size(90, 13);
        // 
        // layoutControlItem3
        // 
        this.layoutControlItem3.Control = this.textEditShares;
        resources.ApplyResources(this.layoutControlItem3, "layoutControlItem3");
        this.layoutControlItem3.Location = new System.Drawing.Point(0, 72);
        this.layoutControlItem3.Name = "layoutControlItem3";
        this.layoutControlItem3.Size = new System.Drawing.Size(339, 24);
        this.layoutControlItem3.TextSize = new System.Drawing.Size(90, 13);
        // 
        // layoutControlItem5
        // 
        this.layoutControlItem5.Control = this.textEditCommission;
        resources.ApplyResources(this.layoutControlItem5, "layoutControlItem5");
        this.layoutControlItem5.Location = new System.Drawing.Point(339, 72);
        this.layoutControlItem5.Name = "layoutControlItem5";
        this.layoutControlItem5.Size = new System.Drawing.Size(317, 24);
        this.layoutControlItem5.TextSize = new System.Drawing.Size(90, 13);
        // 
        // layoutControlItem6
        // 
        this.layoutControlItem6.Control = this.textEditExchange;
        resources.ApplyResources(this.layoutControlItem6, "layoutControlItem6");
        this.layoutControlItem6.Location = new System.Drawing.Point(0, 96);
        this.layoutControlItem6.Name = "layoutControlItem6";
        this.layoutControlItem6.Size = new System.Drawing.Size(339, 24);
        this.layoutControlItem6.TextSize = new System.Drawing.Size(90, 13);
        // 
        // layoutControlItem7
        // 
        this.layoutControlItem7.Control = this.textEditExchangeRate;
        resources.ApplyResources(this.layoutControlItem7, "layoutControlItem7");
        this.layoutControlItem7.Location = new System.Drawing.Point(339, 96);
        this.layoutControlItem7.Name = "layoutControlItem7";
        this.layoutControlItem7.Size = new System.Drawing.Size(317, 24);
        this.layoutControlItem7.TextSize = new System.Drawing.Size(90, 13);
        // 
        // layoutControlItem12
        // 
        this.layoutControlItem12.Control = this.gridLookUpEdit2;
        resources.ApplyResources(this.layoutControlItem12, "layoutControlItem12");
        this.layoutControlItem12.Location = new System.Drawing.Point(0, 0);
        this.layoutControlItem12.Name = "layoutControlItem12";
        this.layoutControlItem12.Size = new System.Drawing.Size(656, 24);
        this.layoutControlItem12.TextSize = new System.Drawing.Size(90, 13);
        // 
        // AddNewTradeXtraForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.layoutControl1);
        this.Controls.Add(this.panel1);
        this.Controls.Add(this.panel5);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "AddNewTradeXtraForm";
        this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.AddNewTradeFormHelpButtonClicked);
        this.Load += new System.EventHandler(this.DynamicInstrumentRelatedLookUp_Load);
        this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AddNewTradeFormHelpRequested);
        ((System.ComponentModel.ISupportInitialize)(this.panel5)).EndInit();
        this.panel5.ResumeLayout(false);
        this.panel5.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
        this.panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.checkEditCalculateStop.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
        this.layoutControl1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit2.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.accountViewBindingSource)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor2)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit2View)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditRR.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditRisk.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditTarget.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditStop.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditExchangeRate.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditExchange.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditCommission.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditPrice.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditShares.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.dateEditTradeDate.Properties.CalendarTimeProperties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.dateEditTradeDate.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit1.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemAssetCategory1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit1View)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.dxValidationProvider1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.validationProvider2)).EndInit();
        this.ResumeLayout(false);

    }

    #endregion

    private DevExpress.XtraEditors.PanelControl panel5;
    private DevExpress.XtraEditors.LabelControl labelControl1;
    private DevExpress.XtraEditors.PanelControl panel1;
    private DevExpress.XtraEditors.SimpleButton buttonOk;
    private DevExpress.XtraEditors.SimpleButton buttonCancel;
    private DevExpress.XtraLayout.LayoutControl layoutControl1;
    private DevExpress.XtraEditors.DateEdit dateEditTradeDate;
    private DevExpress.XtraEditors.GridLookUpEdit gridLookUpEdit1;
    private DevExpress.XtraGrid.Views.Grid.GridView gridLookUpEdit1View;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
    private DevExpress.XtraEditors.TextEdit textEditCommission;
    private DevExpress.XtraEditors.TextEdit textEditPrice;
    private DevExpress.XtraEditors.TextEdit textEditShares;
    private System.Windows.Forms.BindingSource instrumentViewBindingSource;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
    private PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor repositoryItemCurrencyEditor1;
    private PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory repositoryItemAssetCategory1;
    private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;
    private PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType repositoryItemOptionType1;
    private DevExpress.XtraGrid.Columns.GridColumn colTicker;
    private DevExpress.XtraGrid.Columns.GridColumn colUnderlyingSymbol;
    private DevExpress.XtraGrid.Columns.GridColumn colISOCurrencySymbol;
    private DevExpress.XtraGrid.Columns.GridColumn colType;
    private DevExpress.XtraGrid.Columns.GridColumn colMultiplier;
    private DevExpress.XtraGrid.Columns.GridColumn colExpirationDate;
    private DevExpress.XtraGrid.Columns.GridColumn colOptType;
    private DevExpress.XtraGrid.Columns.GridColumn colStrike;
    private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider dxValidationProvider1;
    private DevExpress.XtraEditors.TextEdit textEditExchange;
    private DevExpress.XtraEditors.TextEdit textEditExchangeRate;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
    private DevExpress.XtraEditors.TextEdit textEditRR;
    private DevExpress.XtraEditors.TextEdit textEditRisk;
    private DevExpress.XtraEditors.TextEdit textEditTarget;
    private DevExpress.XtraEditors.TextEdit textEditStop;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup3;
    private DevExpress.XtraEditors.CheckEdit checkEditCalculateStop;
    private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider validationProvider2;
    private DevExpress.XtraEditors.GridLookUpEdit gridLookUpEdit2;
    private System.Windows.Forms.BindingSource accountViewBindingSource;
    private PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor repositoryItemCurrencyEditor2;
    private DevExpress.XtraGrid.Views.Grid.GridView gridLookUpEdit2View;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
    private DevExpress.XtraGrid.Columns.GridColumn colName;
    private DevExpress.XtraGrid.Columns.GridColumn colAccountID;
    private DevExpress.XtraGrid.Columns.GridColumn colBaseCurrency;
}
