partial class PositionSizerUserControl
{
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PositionSizerUserControl));
        DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule conditionValidationRule1 = new DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule();
        this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
        this.simpleButtonUpdate = new DevExpress.XtraEditors.SimpleButton();
        this.textEditProfit = new DevExpress.XtraEditors.TextEdit();
        this.imageComboBoxEditMethod = new DevExpress.XtraEditors.ImageComboBoxEdit();
        this.textEditCurrentRiskPercent = new DevExpress.XtraEditors.TextEdit();
        this.textEditCurrentRisk = new DevExpress.XtraEditors.TextEdit();
        this.imageComboBoxEditLongOrShort = new DevExpress.XtraEditors.ImageComboBoxEdit();
        this.imageCollectionLongOrShort = new DevExpress.Utils.ImageCollection(this.components);
        this.textEditRiskReward = new DevExpress.XtraEditors.TextEdit();
        this.textEditTargetPrice = new DevExpress.XtraEditors.TextEdit();
        this.gridLookUpEditAccounts = new DevExpress.XtraEditors.GridLookUpEdit();
        this.gridLookUpEditAccountView = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
        this.textEditMaxRiskPercentage = new DevExpress.XtraEditors.TextEdit();
        this.textEditTotalEquity = new DevExpress.XtraEditors.TextEdit();
        this.textEditMaxRisk = new DevExpress.XtraEditors.TextEdit();
        this.textEditStopPrice = new DevExpress.XtraEditors.TextEdit();
        this.textEditCurrentPrice = new DevExpress.XtraEditors.TextEdit();
        this.textEditShareSize = new DevExpress.XtraEditors.TextEdit();
        this.gridLookUpEditInstruments = new DevExpress.XtraEditors.GridLookUpEdit();
        this.instrumentViewBindingSource = new System.Windows.Forms.BindingSource(this.components);
        this.gridLookUpEdit1View = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutControlItemAccount = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItemInstrument = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlGroupAction = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItemShareSize = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItemCurrentPrice = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItemStopPrice = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItemTarget = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlGroupRisk = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutControlItemCurrentRisk = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItemMaxRisk = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItemMaxRiskPercent = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItemcurrentRiskPercent = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItemRiskReward = new DevExpress.XtraLayout.LayoutControlItem();
        this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
        this.layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
        this.dxValidationProvider1 = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);
        this.repositoryItemCurrencyEditor1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
        this.colAccount = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colBaseCurrency = new DevExpress.XtraGrid.Columns.GridColumn();
        this.repositoryItemCurrencyEditor3 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
        this.colTicker = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colMultiplier = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colISOCurrencySymbol = new DevExpress.XtraGrid.Columns.GridColumn();
        this.positionSizerBindingSource = new System.Windows.Forms.BindingSource(this.components);
        this.accountViewBindingSource = new System.Windows.Forms.BindingSource(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
        this.layoutControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.textEditProfit.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.imageComboBoxEditMethod.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditCurrentRiskPercent.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditCurrentRisk.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.imageComboBoxEditLongOrShort.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.imageCollectionLongOrShort)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditRiskReward.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditTargetPrice.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditAccounts.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditAccountView)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditMaxRiskPercentage.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditTotalEquity.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditMaxRisk.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditStopPrice.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditCurrentPrice.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditShareSize.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditInstruments.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit1View)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemAccount)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemInstrument)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupAction)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemShareSize)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCurrentPrice)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemStopPrice)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemTarget)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupRisk)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCurrentRisk)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemMaxRisk)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemMaxRiskPercent)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcurrentRiskPercent)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemRiskReward)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.dxValidationProvider1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor3)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.positionSizerBindingSource)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.accountViewBindingSource)).BeginInit();
        this.SuspendLayout();
        // 
        // layoutControl1
        // 
        this.layoutControl1.Controls.Add(this.simpleButtonUpdate);
        this.layoutControl1.Controls.Add(this.textEditProfit);
        this.layoutControl1.Controls.Add(this.imageComboBoxEditMethod);
        this.layoutControl1.Controls.Add(this.textEditCurrentRiskPercent);
        this.layoutControl1.Controls.Add(this.textEditCurrentRisk);
        this.layoutControl1.Controls.Add(this.imageComboBoxEditLongOrShort);
        this.layoutControl1.Controls.Add(this.textEditRiskReward);
        this.layoutControl1.Controls.Add(this.textEditTargetPrice);
        this.layoutControl1.Controls.Add(this.gridLookUpEditAccounts);
        this.layoutControl1.Controls.Add(this.textEditMaxRiskPercentage);
        this.layoutControl1.Controls.Add(this.textEditTotalEquity);
        this.layoutControl1.Controls.Add(this.textEditMaxRisk);
        this.layoutControl1.Controls.Add(this.textEditStopPrice);
        this.layoutControl1.Controls.Add(this.textEditCurrentPrice);
        this.layoutControl1.Controls.Add(this.textEditShareSize);
        this.layoutControl1.Controls.Add(this.gridLookUpEditInstruments);
        resources.ApplyResources(this.layoutControl1, "layoutControl1");
        this.layoutControl1.Name = "layoutControl1";
        this.layoutControl1.Root = this.layoutControlGroup1;
        // 
        // simpleButtonUpdate
        // 
        resources.ApplyResources(this.simpleButtonUpdate, "simpleButtonUpdate");
        this.simpleButtonUpdate.Name = "simpleButtonUpdate";
        this.simpleButtonUpdate.StyleController = this.layoutControl1;
        this.simpleButtonUpdate.Click += new System.EventHandler(this.simpleButtonUpdate_Click);
        // 
        // textEditProfit
        // 
        this.textEditProfit.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "Profit", true));
        resources.ApplyResources(this.textEditProfit, "textEditProfit");
        this.textEditProfit.Name = "textEditProfit";
        this.textEditProfit.Properties.Mask.EditMask = resources.GetString("textEditProfit.Properties.Mask.EditMask");
        this.textEditProfit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("textEditProfit.Properties.Mask.MaskType")));
        this.textEditProfit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("textEditProfit.Properties.Mask.UseMaskAsDisplayFormat")));
        this.textEditProfit.Properties.ReadOnly = true;
        this.textEditProfit.StyleController = this.layoutControl1;
        // 
        // imageComboBoxEditMethod
        // 
        this.imageComboBoxEditMethod.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "SizingMethod", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        this.imageComboBoxEditMethod.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.positionSizerBindingSource, "SizingMethodEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.imageComboBoxEditMethod, "imageComboBoxEditMethod");
        this.imageComboBoxEditMethod.Name = "imageComboBoxEditMethod";
        this.imageComboBoxEditMethod.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("imageComboBoxEditMethod.Properties.Buttons"))))});
        this.imageComboBoxEditMethod.StyleController = this.layoutControl1;
        // 
        // textEditCurrentRiskPercent
        // 
        this.textEditCurrentRiskPercent.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "CurrentRiskPercent", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        this.textEditCurrentRiskPercent.DataBindings.Add(new System.Windows.Forms.Binding("ReadOnly", this.positionSizerBindingSource, "CurrentRiskPercentReadOnly", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.textEditCurrentRiskPercent, "textEditCurrentRiskPercent");
        this.textEditCurrentRiskPercent.Name = "textEditCurrentRiskPercent";
        this.textEditCurrentRiskPercent.Properties.EditValueChangedDelay = 200;
        this.textEditCurrentRiskPercent.Properties.Mask.EditMask = resources.GetString("textEditCurrentRiskPercent.Properties.Mask.EditMask");
        this.textEditCurrentRiskPercent.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("textEditCurrentRiskPercent.Properties.Mask.MaskType")));
        this.textEditCurrentRiskPercent.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("textEditCurrentRiskPercent.Properties.Mask.UseMaskAsDisplayFormat")));
        this.textEditCurrentRiskPercent.StyleController = this.layoutControl1;
        // 
        // textEditCurrentRisk
        // 
        this.textEditCurrentRisk.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "CurrentRisk", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        this.textEditCurrentRisk.DataBindings.Add(new System.Windows.Forms.Binding("ReadOnly", this.positionSizerBindingSource, "CurrentRiskReadOnly", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.textEditCurrentRisk, "textEditCurrentRisk");
        this.textEditCurrentRisk.Name = "textEditCurrentRisk";
        this.textEditCurrentRisk.Properties.Mask.EditMask = resources.GetString("textEditCurrentRisk.Properties.Mask.EditMask");
        this.textEditCurrentRisk.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("textEditCurrentRisk.Properties.Mask.MaskType")));
        this.textEditCurrentRisk.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("textEditCurrentRisk.Properties.Mask.UseMaskAsDisplayFormat")));
        this.textEditCurrentRisk.StyleController = this.layoutControl1;
        // 
        // imageComboBoxEditLongOrShort
        // 
        this.imageComboBoxEditLongOrShort.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "Direction", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        this.imageComboBoxEditLongOrShort.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.positionSizerBindingSource, "DirectionEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.imageComboBoxEditLongOrShort, "imageComboBoxEditLongOrShort");
        this.imageComboBoxEditLongOrShort.Name = "imageComboBoxEditLongOrShort";
        this.imageComboBoxEditLongOrShort.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("imageComboBoxEditLongOrShort.Properties.Buttons"))))});
        this.imageComboBoxEditLongOrShort.Properties.LargeImages = this.imageCollectionLongOrShort;
        this.imageComboBoxEditLongOrShort.Properties.SmallImages = this.imageCollectionLongOrShort;
        this.imageComboBoxEditLongOrShort.StyleController = this.layoutControl1;
        // 
        // imageCollectionLongOrShort
        // 
        this.imageCollectionLongOrShort.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionLongOrShort.ImageStream")));
        this.imageCollectionLongOrShort.Images.SetKeyName(0, "up.png");
        this.imageCollectionLongOrShort.Images.SetKeyName(1, "down.png");
        this.imageCollectionLongOrShort.Images.SetKeyName(2, "navigate_minus.png");
        // 
        // textEditRiskReward
        // 
        this.textEditRiskReward.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "RiskReward", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.textEditRiskReward, "textEditRiskReward");
        this.textEditRiskReward.Name = "textEditRiskReward";
        this.textEditRiskReward.Properties.DisplayFormat.FormatString = "f2";
        this.textEditRiskReward.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
        this.textEditRiskReward.Properties.ReadOnly = true;
        this.textEditRiskReward.StyleController = this.layoutControl1;
        // 
        // textEditTargetPrice
        // 
        this.textEditTargetPrice.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "Target", true));
        this.textEditTargetPrice.DataBindings.Add(new System.Windows.Forms.Binding("ReadOnly", this.positionSizerBindingSource, "TargetReadOnly", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.textEditTargetPrice, "textEditTargetPrice");
        this.textEditTargetPrice.Name = "textEditTargetPrice";
        this.textEditTargetPrice.Properties.EditValueChangedDelay = 1000;
        this.textEditTargetPrice.Properties.Mask.EditMask = resources.GetString("textEditTargetPrice.Properties.Mask.EditMask");
        this.textEditTargetPrice.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("textEditTargetPrice.Properties.Mask.MaskType")));
        this.textEditTargetPrice.StyleController = this.layoutControl1;
        this.textEditTargetPrice.EditValueChanged += new System.EventHandler(this.textEditTargetPrice_EditValueChanged);
        // 
        // gridLookUpEditAccounts
        // 
        this.gridLookUpEditAccounts.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "AccountId", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.gridLookUpEditAccounts, "gridLookUpEditAccounts");
        this.gridLookUpEditAccounts.Name = "gridLookUpEditAccounts";
        this.gridLookUpEditAccounts.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("gridLookUpEditAccounts.Properties.Buttons"))))});
        this.gridLookUpEditAccounts.Properties.DataSource = this.accountViewBindingSource;
        this.gridLookUpEditAccounts.Properties.DisplayMember = "Name";
        this.gridLookUpEditAccounts.Properties.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
        this.repositoryItemCurrencyEditor1});
        this.gridLookUpEditAccounts.Properties.ValueMember = "ID";
        this.gridLookUpEditAccounts.Properties.View = this.gridLookUpEditAccountView;
        this.gridLookUpEditAccounts.StyleController = this.layoutControl1;
        // 
        // gridLookUpEditAccountView
        // 
        this.gridLookUpEditAccountView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
        this.colName,
        this.colAccount,
        this.colBaseCurrency});
        this.gridLookUpEditAccountView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
        this.gridLookUpEditAccountView.Name = "gridLookUpEditAccountView";
        this.gridLookUpEditAccountView.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.gridLookUpEditAccountView.OptionsView.ShowGroupPanel = false;
        // 
        // colName
        // 
        resources.ApplyResources(this.colName, "colName");
        this.colName.FieldName = "Name";
        this.colName.Name = "colName";
        // 
        // textEditMaxRiskPercentage
        // 
        this.textEditMaxRiskPercentage.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "MaxRiskPercent", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        this.textEditMaxRiskPercentage.DataBindings.Add(new System.Windows.Forms.Binding("ReadOnly", this.positionSizerBindingSource, "MaxRiskPercentReadOnly", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.textEditMaxRiskPercentage, "textEditMaxRiskPercentage");
        this.textEditMaxRiskPercentage.Name = "textEditMaxRiskPercentage";
        this.textEditMaxRiskPercentage.Properties.EditValueChangedDelay = 200;
        this.textEditMaxRiskPercentage.Properties.Mask.EditMask = resources.GetString("textEditMaxRiskPercentage.Properties.Mask.EditMask");
        this.textEditMaxRiskPercentage.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("textEditMaxRiskPercentage.Properties.Mask.MaskType")));
        this.textEditMaxRiskPercentage.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("textEditMaxRiskPercentage.Properties.Mask.UseMaskAsDisplayFormat")));
        this.textEditMaxRiskPercentage.StyleController = this.layoutControl1;
        // 
        // textEditTotalEquity
        // 
        this.textEditTotalEquity.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "TotalEquity", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        this.textEditTotalEquity.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.positionSizerBindingSource, "TotalEquityEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.textEditTotalEquity, "textEditTotalEquity");
        this.textEditTotalEquity.Name = "textEditTotalEquity";
        this.textEditTotalEquity.Properties.EditValueChangedDelay = 200;
        this.textEditTotalEquity.StyleController = this.layoutControl1;
        // 
        // textEditMaxRisk
        // 
        this.textEditMaxRisk.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "MaxRisk", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        this.textEditMaxRisk.DataBindings.Add(new System.Windows.Forms.Binding("ReadOnly", this.positionSizerBindingSource, "MaxRiskReadOnly", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.textEditMaxRisk, "textEditMaxRisk");
        this.textEditMaxRisk.Name = "textEditMaxRisk";
        this.textEditMaxRisk.Properties.Mask.EditMask = resources.GetString("textEditMaxRisk.Properties.Mask.EditMask");
        this.textEditMaxRisk.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("textEditMaxRisk.Properties.Mask.MaskType")));
        this.textEditMaxRisk.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("textEditMaxRisk.Properties.Mask.UseMaskAsDisplayFormat")));
        this.textEditMaxRisk.StyleController = this.layoutControl1;
        // 
        // textEditStopPrice
        // 
        this.textEditStopPrice.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "Stop", true));
        this.textEditStopPrice.DataBindings.Add(new System.Windows.Forms.Binding("ReadOnly", this.positionSizerBindingSource, "StopReadOnly", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.textEditStopPrice, "textEditStopPrice");
        this.textEditStopPrice.Name = "textEditStopPrice";
        this.textEditStopPrice.Properties.EditValueChangedDelay = 1000;
        this.textEditStopPrice.Properties.Mask.EditMask = resources.GetString("textEditStopPrice.Properties.Mask.EditMask");
        this.textEditStopPrice.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("textEditStopPrice.Properties.Mask.MaskType")));
        this.textEditStopPrice.StyleController = this.layoutControl1;
        this.textEditStopPrice.EditValueChanged += new System.EventHandler(this.textEditTargetPrice_EditValueChanged);
        // 
        // textEditCurrentPrice
        // 
        this.textEditCurrentPrice.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "CurrentPrice", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.textEditCurrentPrice, "textEditCurrentPrice");
        this.textEditCurrentPrice.Name = "textEditCurrentPrice";
        this.textEditCurrentPrice.Properties.EditValueChangedDelay = 300;
        this.textEditCurrentPrice.Properties.Mask.EditMask = resources.GetString("textEditCurrentPrice.Properties.Mask.EditMask");
        this.textEditCurrentPrice.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("textEditCurrentPrice.Properties.Mask.MaskType")));
        this.textEditCurrentPrice.StyleController = this.layoutControl1;
        // 
        // textEditShareSize
        // 
        this.textEditShareSize.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "ShareSize", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        this.textEditShareSize.DataBindings.Add(new System.Windows.Forms.Binding("ReadOnly", this.positionSizerBindingSource, "ShareSizeReadOnly", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.textEditShareSize, "textEditShareSize");
        this.textEditShareSize.Name = "textEditShareSize";
        this.textEditShareSize.Properties.EditValueChangedDelay = 200;
        this.textEditShareSize.Properties.Mask.EditMask = resources.GetString("textEditShareSize.Properties.Mask.EditMask");
        this.textEditShareSize.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("textEditShareSize.Properties.Mask.MaskType")));
        this.textEditShareSize.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("textEditShareSize.Properties.Mask.UseMaskAsDisplayFormat")));
        this.textEditShareSize.StyleController = this.layoutControl1;
        conditionValidationRule1.ConditionOperator = DevExpress.XtraEditors.DXErrorProvider.ConditionOperator.IsNotBlank;
        conditionValidationRule1.ErrorText = "This value is not valid";
        conditionValidationRule1.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Information;
        this.dxValidationProvider1.SetValidationRule(this.textEditShareSize, conditionValidationRule1);
        // 
        // gridLookUpEditInstruments
        // 
        this.gridLookUpEditInstruments.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.positionSizerBindingSource, "InstrumentId", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        this.gridLookUpEditInstruments.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.positionSizerBindingSource, "InstrumentsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.gridLookUpEditInstruments, "gridLookUpEditInstruments");
        this.gridLookUpEditInstruments.Name = "gridLookUpEditInstruments";
        this.gridLookUpEditInstruments.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("gridLookUpEditInstruments.Properties.Buttons"))))});
        this.gridLookUpEditInstruments.Properties.DataSource = this.instrumentViewBindingSource;
        this.gridLookUpEditInstruments.Properties.DisplayMember = "Ticker";
        this.gridLookUpEditInstruments.Properties.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
        this.repositoryItemCurrencyEditor3});
        this.gridLookUpEditInstruments.Properties.ValueMember = "ID";
        this.gridLookUpEditInstruments.Properties.View = this.gridLookUpEdit1View;
        this.gridLookUpEditInstruments.StyleController = this.layoutControl1;
        // 
        // gridLookUpEdit1View
        // 
        this.gridLookUpEdit1View.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
        this.colTicker,
        this.colType,
        this.colMultiplier,
        this.colISOCurrencySymbol});
        this.gridLookUpEdit1View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
        this.gridLookUpEdit1View.Name = "gridLookUpEdit1View";
        this.gridLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.gridLookUpEdit1View.OptionsView.ShowGroupPanel = false;
        // 
        // layoutControlGroup1
        // 
        resources.ApplyResources(this.layoutControlGroup1, "layoutControlGroup1");
        this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        this.layoutControlGroup1.GroupBordersVisible = false;
        this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
        this.layoutControlGroup2,
        this.layoutControlGroupAction,
        this.layoutControlGroupRisk,
        this.emptySpaceItem1,
        this.layoutControlGroup3});
        this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
        this.layoutControlGroup1.Name = "layoutControlGroup1";
        this.layoutControlGroup1.Size = new System.Drawing.Size(1623, 1230);
        this.layoutControlGroup1.TextVisible = false;
        // 
        // layoutControlGroup2
        // 
        resources.ApplyResources(this.layoutControlGroup2, "layoutControlGroup2");
        this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
        this.layoutControlItemAccount,
        this.layoutControlItemInstrument,
        this.layoutControlItem2,
        this.layoutControlItem5,
        this.layoutControlItem1});
        this.layoutControlGroup2.Location = new System.Drawing.Point(0, 0);
        this.layoutControlGroup2.Name = "layoutControlGroup2";
        this.layoutControlGroup2.Size = new System.Drawing.Size(1577, 289);
        // 
        // layoutControlItemAccount
        // 
        this.layoutControlItemAccount.Control = this.gridLookUpEditAccounts;
        resources.ApplyResources(this.layoutControlItemAccount, "layoutControlItemAccount");
        this.layoutControlItemAccount.Location = new System.Drawing.Point(0, 0);
        this.layoutControlItemAccount.Name = "layoutControlItemAccount";
        this.layoutControlItemAccount.Size = new System.Drawing.Size(1523, 48);
        this.layoutControlItemAccount.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlItemInstrument
        // 
        this.layoutControlItemInstrument.Control = this.gridLookUpEditInstruments;
        resources.ApplyResources(this.layoutControlItemInstrument, "layoutControlItemInstrument");
        this.layoutControlItemInstrument.Location = new System.Drawing.Point(0, 48);
        this.layoutControlItemInstrument.Name = "layoutControlItemInstrument";
        this.layoutControlItemInstrument.Size = new System.Drawing.Size(1350, 48);
        this.layoutControlItemInstrument.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlItem2
        // 
        this.layoutControlItem2.Control = this.textEditTotalEquity;
        resources.ApplyResources(this.layoutControlItem2, "layoutControlItem2");
        this.layoutControlItem2.Location = new System.Drawing.Point(0, 144);
        this.layoutControlItem2.Name = "layoutControlItem2";
        this.layoutControlItem2.Size = new System.Drawing.Size(1523, 48);
        this.layoutControlItem2.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlItem5
        // 
        this.layoutControlItem5.Control = this.simpleButtonUpdate;
        this.layoutControlItem5.Location = new System.Drawing.Point(1350, 48);
        this.layoutControlItem5.Name = "layoutControlItem5";
        this.layoutControlItem5.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
        this.layoutControlItem5.Size = new System.Drawing.Size(173, 48);
        this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
        this.layoutControlItem5.TextVisible = false;
        // 
        // layoutControlItem1
        // 
        this.layoutControlItem1.Control = this.imageComboBoxEditMethod;
        this.layoutControlItem1.Location = new System.Drawing.Point(0, 96);
        this.layoutControlItem1.Name = "layoutControlItem1";
        this.layoutControlItem1.Size = new System.Drawing.Size(1523, 48);
        resources.ApplyResources(this.layoutControlItem1, "layoutControlItem1");
        this.layoutControlItem1.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlGroupAction
        // 
        resources.ApplyResources(this.layoutControlGroupAction, "layoutControlGroupAction");
        this.layoutControlGroupAction.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
        this.layoutControlItem4,
        this.layoutControlItemShareSize,
        this.layoutControlItemCurrentPrice,
        this.layoutControlItemStopPrice,
        this.layoutControlItemTarget});
        this.layoutControlGroupAction.Location = new System.Drawing.Point(0, 289);
        this.layoutControlGroupAction.Name = "layoutControlGroupAction";
        this.layoutControlGroupAction.Size = new System.Drawing.Size(1577, 241);
        // 
        // layoutControlItem4
        // 
        this.layoutControlItem4.Control = this.imageComboBoxEditLongOrShort;
        resources.ApplyResources(this.layoutControlItem4, "layoutControlItem4");
        this.layoutControlItem4.Location = new System.Drawing.Point(0, 0);
        this.layoutControlItem4.Name = "layoutControlItem4";
        this.layoutControlItem4.Size = new System.Drawing.Size(758, 48);
        this.layoutControlItem4.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlItemShareSize
        // 
        this.layoutControlItemShareSize.Control = this.textEditShareSize;
        resources.ApplyResources(this.layoutControlItemShareSize, "layoutControlItemShareSize");
        this.layoutControlItemShareSize.Location = new System.Drawing.Point(758, 0);
        this.layoutControlItemShareSize.Name = "layoutControlItemShareSize";
        this.layoutControlItemShareSize.Size = new System.Drawing.Size(765, 48);
        this.layoutControlItemShareSize.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlItemCurrentPrice
        // 
        this.layoutControlItemCurrentPrice.Control = this.textEditCurrentPrice;
        resources.ApplyResources(this.layoutControlItemCurrentPrice, "layoutControlItemCurrentPrice");
        this.layoutControlItemCurrentPrice.Location = new System.Drawing.Point(0, 48);
        this.layoutControlItemCurrentPrice.Name = "layoutControlItemCurrentPrice";
        this.layoutControlItemCurrentPrice.Size = new System.Drawing.Size(1523, 48);
        this.layoutControlItemCurrentPrice.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlItemStopPrice
        // 
        this.layoutControlItemStopPrice.Control = this.textEditStopPrice;
        resources.ApplyResources(this.layoutControlItemStopPrice, "layoutControlItemStopPrice");
        this.layoutControlItemStopPrice.Location = new System.Drawing.Point(0, 96);
        this.layoutControlItemStopPrice.Name = "layoutControlItemStopPrice";
        this.layoutControlItemStopPrice.Size = new System.Drawing.Size(758, 48);
        this.layoutControlItemStopPrice.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlItemTarget
        // 
        this.layoutControlItemTarget.Control = this.textEditTargetPrice;
        resources.ApplyResources(this.layoutControlItemTarget, "layoutControlItemTarget");
        this.layoutControlItemTarget.Location = new System.Drawing.Point(758, 96);
        this.layoutControlItemTarget.Name = "layoutControlItemTarget";
        this.layoutControlItemTarget.Size = new System.Drawing.Size(765, 48);
        this.layoutControlItemTarget.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlGroupRisk
        // 
        resources.ApplyResources(this.layoutControlGroupRisk, "layoutControlGroupRisk");
        this.layoutControlGroupRisk.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
        this.layoutControlItemCurrentRisk,
        this.layoutControlItemMaxRisk,
        this.layoutControlItemMaxRiskPercent,
        this.layoutControlItemcurrentRiskPercent,
        this.layoutControlItemRiskReward});
        this.layoutControlGroupRisk.Location = new System.Drawing.Point(0, 530);
        this.layoutControlGroupRisk.Name = "layoutControlGroupRisk";
        this.layoutControlGroupRisk.Size = new System.Drawing.Size(1577, 241);
        // 
        // layoutControlItemCurrentRisk
        // 
        this.layoutControlItemCurrentRisk.Control = this.textEditCurrentRisk;
        resources.ApplyResources(this.layoutControlItemCurrentRisk, "layoutControlItemCurrentRisk");
        this.layoutControlItemCurrentRisk.Location = new System.Drawing.Point(0, 0);
        this.layoutControlItemCurrentRisk.Name = "layoutControlItemCurrentRisk";
        this.layoutControlItemCurrentRisk.Size = new System.Drawing.Size(758, 48);
        this.layoutControlItemCurrentRisk.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlItemMaxRisk
        // 
        this.layoutControlItemMaxRisk.Control = this.textEditMaxRisk;
        resources.ApplyResources(this.layoutControlItemMaxRisk, "layoutControlItemMaxRisk");
        this.layoutControlItemMaxRisk.Location = new System.Drawing.Point(758, 0);
        this.layoutControlItemMaxRisk.Name = "layoutControlItemMaxRisk";
        this.layoutControlItemMaxRisk.Size = new System.Drawing.Size(765, 48);
        this.layoutControlItemMaxRisk.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlItemMaxRiskPercent
        // 
        this.layoutControlItemMaxRiskPercent.Control = this.textEditMaxRiskPercentage;
        resources.ApplyResources(this.layoutControlItemMaxRiskPercent, "layoutControlItemMaxRiskPercent");
        this.layoutControlItemMaxRiskPercent.Location = new System.Drawing.Point(758, 48);
        this.layoutControlItemMaxRiskPercent.Name = "layoutControlItemMaxRiskPercent";
        this.layoutControlItemMaxRiskPercent.Size = new System.Drawing.Size(765, 48);
        this.layoutControlItemMaxRiskPercent.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlItemcurrentRiskPercent
        // 
        this.layoutControlItemcurrentRiskPercent.Control = this.textEditCurrentRiskPercent;
        resources.ApplyResources(this.layoutControlItemcurrentRiskPercent, "layoutControlItemcurrentRiskPercent");
        this.layoutControlItemcurrentRiskPercent.Location = new System.Drawing.Point(0, 48);
        this.layoutControlItemcurrentRiskPercent.Name = "layoutControlItemcurrentRiskPercent";
        this.layoutControlItemcurrentRiskPercent.Size = new System.Drawing.Size(758, 48);
        this.layoutControlItemcurrentRiskPercent.TextSize = new System.Drawing.Size(174, 29);
        // 
        // layoutControlItemRiskReward
        // 
        this.layoutControlItemRiskReward.Control = this.textEditRiskReward;
        resources.ApplyResources(this.layoutControlItemRiskReward, "layoutControlItemRiskReward");
        this.layoutControlItemRiskReward.Location = new System.Drawing.Point(0, 96);
        this.layoutControlItemRiskReward.Name = "layoutControlItemRiskReward";
        this.layoutControlItemRiskReward.Size = new System.Drawing.Size(1523, 48);
        this.layoutControlItemRiskReward.TextSize = new System.Drawing.Size(174, 29);
        // 
        // emptySpaceItem1
        // 
        this.emptySpaceItem1.AllowHotTrack = false;
        this.emptySpaceItem1.Location = new System.Drawing.Point(0, 916);
        this.emptySpaceItem1.Name = "emptySpaceItem1";
        this.emptySpaceItem1.Size = new System.Drawing.Size(1577, 268);
        this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
        // 
        // layoutControlGroup3
        // 
        this.layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
        this.layoutControlItem3});
        this.layoutControlGroup3.Location = new System.Drawing.Point(0, 771);
        this.layoutControlGroup3.Name = "layoutControlGroup3";
        this.layoutControlGroup3.Size = new System.Drawing.Size(1577, 145);
        resources.ApplyResources(this.layoutControlGroup3, "layoutControlGroup3");
        // 
        // layoutControlItem3
        // 
        this.layoutControlItem3.Control = this.textEditProfit;
        this.layoutControlItem3.Location = new System.Drawing.Point(0, 0);
        this.layoutControlItem3.Name = "layoutControlItem3";
        this.layoutControlItem3.Size = new System.Drawing.Size(1523, 48);
        resources.ApplyResources(this.layoutControlItem3, "layoutControlItem3");
        this.layoutControlItem3.TextSize = new System.Drawing.Size(174, 29);
        // 
        // repositoryItemCurrencyEditor1
        // 
        this.repositoryItemCurrencyEditor1.Name = "repositoryItemCurrencyEditor1";
        this.repositoryItemCurrencyEditor1.UseLongNames = false;
        this.repositoryItemCurrencyEditor1.UseSmallImagesOny = false;
        // 
        // colAccount
        // 
        resources.ApplyResources(this.colAccount, "colAccount");
        this.colAccount.FieldName = "Account";
        this.colAccount.Name = "colAccount";
        // 
        // colBaseCurrency
        // 
        resources.ApplyResources(this.colBaseCurrency, "colBaseCurrency");
        this.colBaseCurrency.ColumnEdit = this.repositoryItemCurrencyEditor1;
        this.colBaseCurrency.FieldName = "BaseCurrency";
        this.colBaseCurrency.Name = "colBaseCurrency";
        // 
        // repositoryItemCurrencyEditor3
        // 
        resources.ApplyResources(this.repositoryItemCurrencyEditor3, "repositoryItemCurrencyEditor3");
        this.repositoryItemCurrencyEditor3.Name = "repositoryItemCurrencyEditor3";
        this.repositoryItemCurrencyEditor3.UseLongNames = false;
        this.repositoryItemCurrencyEditor3.UseSmallImagesOny = false;
        // 
        // colTicker
        // 
        resources.ApplyResources(this.colTicker, "colTicker");
        this.colTicker.FieldName = "Ticker";
        this.colTicker.Name = "colTicker";
        // 
        // colType
        // 
        resources.ApplyResources(this.colType, "colType");
        this.colType.FieldName = "Type";
        this.colType.Name = "colType";
        // 
        // colMultiplier
        // 
        resources.ApplyResources(this.colMultiplier, "colMultiplier");
        this.colMultiplier.DisplayFormat.FormatString = "G29";
        this.colMultiplier.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
        this.colMultiplier.FieldName = "Multiplier";
        this.colMultiplier.Name = "colMultiplier";
        // 
        // colISOCurrencySymbol
        // 
        resources.ApplyResources(this.colISOCurrencySymbol, "colISOCurrencySymbol");
        this.colISOCurrencySymbol.ColumnEdit = this.repositoryItemCurrencyEditor3;
        this.colISOCurrencySymbol.FieldName = "ISOCurrencySymbol";
        this.colISOCurrencySymbol.Name = "colISOCurrencySymbol";
        // 
        // positionSizerBindingSource
        // 
        this.positionSizerBindingSource.DataSource = typeof(PriraTor.Calculation.PositionSizer);
        // 
        // accountViewBindingSource
        // 
        this.accountViewBindingSource.DataSource = typeof(PriraTor.View.AccountView);
        // 
        // PositionSizerUserControl
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.layoutControl1);
        this.Name = "PositionSizerUserControl";
        this.Load += new System.EventHandler(this.PositionSizerUserControl_Load);
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
        this.layoutControl1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.textEditProfit.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.imageComboBoxEditMethod.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditCurrentRiskPercent.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditCurrentRisk.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.imageComboBoxEditLongOrShort.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.imageCollectionLongOrShort)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditRiskReward.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditTargetPrice.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditAccounts.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditAccountView)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditMaxRiskPercentage.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditTotalEquity.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditMaxRisk.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditStopPrice.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditCurrentPrice.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditShareSize.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditInstruments.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEdit1View)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemAccount)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemInstrument)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupAction)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemShareSize)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCurrentPrice)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemStopPrice)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemTarget)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupRisk)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCurrentRisk)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemMaxRisk)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemMaxRiskPercent)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemcurrentRiskPercent)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemRiskReward)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.dxValidationProvider1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor3)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.positionSizerBindingSource)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.accountViewBindingSource)).EndInit();
        this.ResumeLayout(false);
    }

    private DevExpress.XtraLayout.LayoutControl layoutControl1;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
    private DevExpress.XtraEditors.GridLookUpEdit gridLookUpEditInstruments;
    private DevExpress.XtraGrid.Views.Grid.GridView gridLookUpEdit1View;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemInstrument;
    private DevExpress.XtraEditors.TextEdit textEditMaxRiskPercentage;
    private DevExpress.XtraEditors.TextEdit textEditTotalEquity;
    private DevExpress.XtraEditors.TextEdit textEditMaxRisk;
    private DevExpress.XtraEditors.TextEdit textEditStopPrice;
    private DevExpress.XtraEditors.TextEdit textEditCurrentPrice;
    private DevExpress.XtraEditors.TextEdit textEditShareSize;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemShareSize;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemCurrentPrice;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemStopPrice;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemMaxRisk;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemMaxRiskPercent;
    private DevExpress.XtraEditors.GridLookUpEdit gridLookUpEditAccounts;
    private DevExpress.XtraGrid.Views.Grid.GridView gridLookUpEditAccountView;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemAccount;
    private System.Windows.Forms.BindingSource accountViewBindingSource;
    private System.Windows.Forms.BindingSource instrumentViewBindingSource;
    private PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor repositoryItemCurrencyEditor1;
    private PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory repositoryItemAssetCategory1;
    private DevExpress.XtraEditors.TextEdit textEditTargetPrice;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemTarget;
    private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider dxValidationProvider1;
    private DevExpress.XtraEditors.TextEdit textEditRiskReward;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemRiskReward;
    private DevExpress.XtraGrid.Columns.GridColumn colName;
    private DevExpress.XtraGrid.Columns.GridColumn colAccount;
    private DevExpress.XtraGrid.Columns.GridColumn colBaseCurrency;
    private DevExpress.XtraEditors.ImageComboBoxEdit imageComboBoxEditLongOrShort;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
    private DevExpress.Utils.ImageCollection imageCollectionLongOrShort;
    private DevExpress.XtraEditors.TextEdit textEditCurrentRiskPercent;
    private DevExpress.XtraEditors.TextEdit textEditCurrentRisk;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemCurrentRisk;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemcurrentRiskPercent;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupAction;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupRisk;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
    private PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor repositoryItemCurrencyEditor3;
    private DevExpress.XtraGrid.Columns.GridColumn colISOCurrencySymbol;
    private DevExpress.XtraGrid.Columns.GridColumn colMultiplier;
    private DevExpress.XtraGrid.Columns.GridColumn colType;
    private DevExpress.XtraGrid.Columns.GridColumn colTicker;
    private System.Windows.Forms.BindingSource positionSizerBindingSource;
    private DevExpress.XtraEditors.ImageComboBoxEdit imageComboBoxEditMethod;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
    private DevExpress.XtraEditors.TextEdit textEditProfit;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup3;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
    private DevExpress.XtraEditors.SimpleButton simpleButtonUpdate;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
}
