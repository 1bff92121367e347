/*
 * Collects a price split for one instrument: a date, a From/To ratio and an instrument chosen from
 * a grid lookup. The lookup's rows are loaded from the instrument database when the form loads.
 * Edits to the date, ratio or instrument all run one handler. That handler validates every editor
 * through a DXValidationProvider, loads the chosen instrument, and finds the daily bar closest to
 * the date. It then shows that bar's close and the close scaled by From/To. The Split and Cancel
 * buttons carry OK and Cancel dialog results, and callers read the getters afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;
using PriraTor.Utils;
using PriraTor.View;

/// <summary>
/// The dialog returns the date, From/To ratio and instrument through its getters once it closes
/// with OK.
/// </summary>
public sealed class SplitPriceForm : XtraForm
{
  /// <summary>
  /// The edit handler checks Current and does nothing while it is true. Only the constructor's
  /// using block sets it.
  /// </summary>
  private readonly Scope<Boolean> suppress = new Scope<Boolean>();
  /// <summary>
  /// Holds the last instrument loaded by the edit handler. It stays null until a valid edit occurs,
  /// keeps its old value when validation fails, and becomes null if Load finds no row.
  /// </summary>
  private InstrumentExt instrument;
  private readonly IInstrumentDatabaseService instrumentDatabase;
  private readonly ITradeDatabaseService tradeDatabase;
  private readonly IViewFactory viewFactory;
  private readonly IPriceHistoryWorkingContext priceHistoryWorkingContext;

  private IContainer components;
  private PanelControl panelControl1;
  private SimpleButton simpleButtonSplit;
  private SimpleButton simpleButtonCancel;
  private PanelControl panelControlUp;
  private LabelControl labelControl1;
  private LayoutControl layoutControl1;
  private LayoutControlGroup layoutControlGroup1;
  private GridLookUpEdit gridLookUpEdit1;
  private BindingSource instrumentViewBindingSource;
  private RepositoryItemCurrencyEditor repositoryItemCurrencyEditor1;
  private RepositoryItemCurrencyEditor repositoryItemCurrencyEditor2;
  private GridView gridLookUpEdit1View;
  private GridColumn colTicker;
  private GridColumn colDescription;
  private GridColumn colUnderlyingSymbol;
  private GridColumn colISOCurrencySymbol;
  private GridColumn colType;
  private GridColumn colMultiplier;
  private GridColumn colExpirationDate;
  private GridColumn colOptType;
  private GridColumn colStrike;
  private TextEdit textEditTo;
  private TextEdit textEditFrom;
  private DateEdit dateEdit1;
  private TextEdit textEditAfter;
  private TextEdit textEditBefore;
  private LayoutControlGroup layoutControlGroup2;
  private LayoutControlItem layoutControlItem1;
  private LayoutControlItem layoutControlItem2;
  private LayoutControlItem layoutControlItem3;
  private LayoutControlItem layoutControlItem4;
  private LayoutControlGroup layoutControlGroup3;
  private LayoutControlItem layoutControlItem5;
  private LayoutControlItem layoutControlItem6;
  private DXValidationProvider dxValidationProvider1;
  private RepositoryItemAssetCategory repositoryItemPriceTextEdit1;
  private RepositoryItemOptionType repositoryItemCurrencyEditor3;

  public SplitPriceForm(IInstrumentDatabaseService instrumentDatabaseService, ITradeDatabaseService tradeDatabaseService, IPriceHistoryWorkingContext priceHistoryWorkingContext, IViewFactory viewFactory)
  {
    this.viewFactory = viewFactory;
    this.tradeDatabase = tradeDatabaseService;
    this.instrumentDatabase = instrumentDatabaseService;
    this.priceHistoryWorkingContext = priceHistoryWorkingContext;
    using (suppress.CreateNewScope(true))
    {
      InitializeComponent();
      // Setting the date raises EditValueChanged, which the active scope turns into a no-op.
      dateEdit1.EditValue = DateTime.Now;
      // On a new form the instrument is blank and the ratio boxes are empty, so validation fails
      // and Split starts disabled.
      BtnSplitEnable();
    }
  }

  public DateTime GetSelectedDate()
  {
    // The cast throws on a null EditValue, and the date rule is what keeps the value non-blank
    // while Split is enabled.
    return (DateTime)dateEdit1.EditValue;
  }

  public Decimal GetFromValue()
  {
    // The cast assumes validation has passed. A blank or non-decimal value would throw.
    return (Decimal)textEditFrom.EditValue;
  }

  public Decimal GetToValue()
  {
    // Like GetFromValue, this relies on the To rule having passed; a value greater than 0 also
    // makes it a safe divisor.
    return (Decimal)textEditTo.EditValue;
  }

  public InstrumentExt GetSelectedInstrument()
  {
    // Returns the instrument from the last successful lookup, or null if none has loaded yet.
    return instrument;
  }

  private void BtnSplitEnable()
  {
    // The button is enabled only when the instrument and date are non-blank and both ratio values
    // are greater than zero.
    simpleButtonSplit.Enabled = dxValidationProvider1.Validate();
  }

  private void SplitXtraForm_Load(object sender, EventArgs e)
  {
    // Runs after the constructor, so the lookup stays empty until the form loads; the list covers
    // every instrument returned by GetAll.
    gridLookUpEdit1.Properties.DataSource = viewFactory.CreateInstrumentViewBindingList(instrumentDatabase.GetAll());
  }

  /// <summary>
  /// All four editors share this handler, so changing the instrument, date, From or To recomputes
  /// the before/after prices.
  /// </summary>
  private void gridLookUpEdit1_EditValueChanged(object sender, EventArgs e)
  {
    // Edits made while the scope is active are ignored. The constructor wraps setup in it so that
    // setting the date does not trigger a database load before the form has loaded.
    if (suppress.Current)
    {
      return;
    }
    // Returning here keeps the previous instrument and prices and disables the split
    // button.
    if (!dxValidationProvider1.Validate())
    {
      simpleButtonSplit.Enabled = false;
      return;
    }
    // The lookup's ValueMember is "ID", so EditValue is the instrument key. Validation passing
    // first guarantees it is not blank before the Int64 cast.
    instrument = instrumentDatabase.Load((Int64)gridLookUpEdit1.EditValue);
    // When no row exists, the Before and After boxes keep the values from the previous successful
    // lookup.
    if (instrument == null)
    {
      return;
    }
    if (!dxValidationProvider1.Validate())
    {
      return;
    }
    simpleButtonSplit.Enabled = true;
    // The split button is already enabled here, so a missing price bar leaves it on and only the
    // two price boxes are cleared.
    IPriceHistory ter = priceHistoryWorkingContext.GetClosestDate(instrument.ID, BarSize.Day, GetSelectedDate());
    // Uses daily bars and the bar closest to the chosen date, so a weekend date still finds a
    // price if a nearby bar exists.
    if (ter == null)
    {
      textEditBefore.EditValue = null;
      textEditAfter.EditValue = null;
      return;
    }
    textEditBefore.EditValue = ter.Close;
    // Worked example: a close of 120 with From 1 and To 3 gives 120 * 1 / 3 = 40. The To rule
    // (greater than 0) passing earlier is what keeps the divisor non-zero.
    textEditAfter.EditValue = ter.Close * GetFromValue() / GetToValue();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    components = new Container();
    ComponentResourceManager resources = new ComponentResourceManager(typeof(SplitPriceForm));
    ConditionValidationRule instrumentRule = new ConditionValidationRule();
    ConditionValidationRule toRule = new ConditionValidationRule();
    ConditionValidationRule fromRule = new ConditionValidationRule();
    ConditionValidationRule dateRule = new ConditionValidationRule();
    panelControl1 = new PanelControl();
    simpleButtonSplit = new SimpleButton();
    simpleButtonCancel = new SimpleButton();
    panelControlUp = new PanelControl();
    labelControl1 = new LabelControl();
    layoutControl1 = new LayoutControl();
    textEditAfter = new TextEdit();
    textEditBefore = new TextEdit();
    gridLookUpEdit1 = new GridLookUpEdit();
    instrumentViewBindingSource = new BindingSource(components);
    repositoryItemCurrencyEditor1 = new RepositoryItemCurrencyEditor();
    repositoryItemCurrencyEditor2 = new RepositoryItemCurrencyEditor();
    repositoryItemPriceTextEdit1 = new RepositoryItemAssetCategory();
    repositoryItemCurrencyEditor3 = new RepositoryItemOptionType();
    gridLookUpEdit1View = new GridView();
    colTicker = new GridColumn();
    colDescription = new GridColumn();
    colUnderlyingSymbol = new GridColumn();
    colISOCurrencySymbol = new GridColumn();
    colType = new GridColumn();
    colMultiplier = new GridColumn();
    colExpirationDate = new GridColumn();
    colOptType = new GridColumn();
    colStrike = new GridColumn();
    textEditTo = new TextEdit();
    textEditFrom = new TextEdit();
    dateEdit1 = new DateEdit();
    layoutControlGroup1 = new LayoutControlGroup();
    layoutControlGroup2 = new LayoutControlGroup();
    layoutControlItem1 = new LayoutControlItem();
    layoutControlItem2 = new LayoutControlItem();
    layoutControlItem3 = new LayoutControlItem();
    layoutControlItem4 = new LayoutControlItem();
    layoutControlGroup3 = new LayoutControlGroup();
    layoutControlItem5 = new LayoutControlItem();
    layoutControlItem6 = new LayoutControlItem();
    dxValidationProvider1 = new DXValidationProvider(components);
    ((ISupportInitialize)panelControl1).BeginInit();
    panelControl1.SuspendLayout();
    ((ISupportInitialize)panelControlUp).BeginInit();
    panelControlUp.SuspendLayout();
    ((ISupportInitialize)layoutControl1).BeginInit();
    layoutControl1.SuspendLayout();
    ((ISupportInitialize)textEditAfter.Properties).BeginInit();
    ((ISupportInitialize)textEditBefore.Properties).BeginInit();
    ((ISupportInitialize)gridLookUpEdit1.Properties).BeginInit();
    ((ISupportInitialize)instrumentViewBindingSource).BeginInit();
    ((ISupportInitialize)repositoryItemCurrencyEditor1).BeginInit();
    ((ISupportInitialize)repositoryItemCurrencyEditor2).BeginInit();
    ((ISupportInitialize)repositoryItemPriceTextEdit1).BeginInit();
    ((ISupportInitialize)repositoryItemCurrencyEditor3).BeginInit();
    ((ISupportInitialize)gridLookUpEdit1View).BeginInit();
    ((ISupportInitialize)textEditTo.Properties).BeginInit();
    ((ISupportInitialize)textEditFrom.Properties).BeginInit();
    ((ISupportInitialize)dateEdit1.Properties.CalendarTimeProperties).BeginInit();
    ((ISupportInitialize)dateEdit1.Properties).BeginInit();
    ((ISupportInitialize)layoutControlGroup1).BeginInit();
    ((ISupportInitialize)layoutControlGroup2).BeginInit();
    ((ISupportInitialize)layoutControlItem1).BeginInit();
    ((ISupportInitialize)layoutControlItem2).BeginInit();
    ((ISupportInitialize)layoutControlItem3).BeginInit();
    ((ISupportInitialize)layoutControlItem4).BeginInit();
    ((ISupportInitialize)layoutControlGroup3).BeginInit();
    ((ISupportInitialize)layoutControlItem5).BeginInit();
    ((ISupportInitialize)layoutControlItem6).BeginInit();
    ((ISupportInitialize)dxValidationProvider1).BeginInit();
    SuspendLayout();
    // 
    // panelControl1
    // 
    panelControl1.Controls.Add(simpleButtonSplit);
    panelControl1.Controls.Add(simpleButtonCancel);
    resources.ApplyResources(panelControl1, "panelControl1");
    panelControl1.Name = "panelControl1";
    // 
    // simpleButtonSplit
    // 
    resources.ApplyResources(simpleButtonSplit, "simpleButtonSplit");
    simpleButtonSplit.DialogResult = DialogResult.OK;
    simpleButtonSplit.Name = "simpleButtonSplit";
    // 
    // simpleButtonCancel
    // 
    resources.ApplyResources(simpleButtonCancel, "simpleButtonCancel");
    simpleButtonCancel.DialogResult = DialogResult.Cancel;
    simpleButtonCancel.Name = "simpleButtonCancel";
    // 
    // panelControlUp
    // 
    panelControlUp.Appearance.BackColor = (Color)resources.GetObject("panelControlUp.Appearance.BackColor");
    panelControlUp.Appearance.Options.UseBackColor = true;
    panelControlUp.Controls.Add(labelControl1);
    resources.ApplyResources(panelControlUp, "panelControlUp");
    panelControlUp.Name = "panelControlUp";
    // 
    // labelControl1
    // 
    resources.ApplyResources(labelControl1, "labelControl1");
    labelControl1.Name = "labelControl1";
    // 
    // layoutControl1
    // 
    layoutControl1.Controls.Add(textEditAfter);
    layoutControl1.Controls.Add(textEditBefore);
    layoutControl1.Controls.Add(gridLookUpEdit1);
    layoutControl1.Controls.Add(textEditTo);
    layoutControl1.Controls.Add(textEditFrom);
    layoutControl1.Controls.Add(dateEdit1);
    resources.ApplyResources(layoutControl1, "layoutControl1");
    layoutControl1.Name = "layoutControl1";
    layoutControl1.Root = layoutControlGroup1;
    // 
    // textEditAfter
    // 
    resources.ApplyResources(textEditAfter, "textEditAfter");
    textEditAfter.Name = "textEditAfter";
    textEditAfter.Properties.ReadOnly = true;
    textEditAfter.StyleController = layoutControl1;
    // 
    // textEditBefore
    // 
    resources.ApplyResources(textEditBefore, "textEditBefore");
    textEditBefore.Name = "textEditBefore";
    textEditBefore.Properties.ReadOnly = true;
    textEditBefore.StyleController = layoutControl1;
    // 
    // gridLookUpEdit1
    // 
    resources.ApplyResources(gridLookUpEdit1, "gridLookUpEdit1");
    gridLookUpEdit1.Name = "gridLookUpEdit1";
    gridLookUpEdit1.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("gridLookUpEdit1.Properties.Buttons")) });
    gridLookUpEdit1.Properties.DataSource = instrumentViewBindingSource;
    gridLookUpEdit1.Properties.DisplayMember = "Ticker";
    gridLookUpEdit1.Properties.NullText = resources.GetString("gridLookUpEdit1.Properties.NullText");
    gridLookUpEdit1.Properties.PopupView = gridLookUpEdit1View;
    gridLookUpEdit1.Properties.RepositoryItems.AddRange(new RepositoryItem[] { repositoryItemCurrencyEditor1, repositoryItemCurrencyEditor2, repositoryItemPriceTextEdit1, repositoryItemCurrencyEditor3 });
    gridLookUpEdit1.Properties.ValueMember = "ID";
    gridLookUpEdit1.StyleController = layoutControl1;
    gridLookUpEdit1.Tag = "Instrument";
    instrumentRule.ConditionOperator = ConditionOperator.IsNotBlank;
    instrumentRule.ErrorText = "This value is not valid";
    instrumentRule.ErrorType = ErrorType.Critical;
    dxValidationProvider1.SetValidationRule(gridLookUpEdit1, instrumentRule);
    gridLookUpEdit1.EditValueChanged += gridLookUpEdit1_EditValueChanged;
    // 
    // instrumentViewBindingSource
    // 
    instrumentViewBindingSource.DataSource = typeof(InstrumentView);
    // 
    // repositoryItemCurrencyEditor1
    // 
    resources.ApplyResources(repositoryItemCurrencyEditor1, "repositoryItemCurrencyEditor1");
    repositoryItemCurrencyEditor1.Name = "repositoryItemCurrencyEditor1";
    repositoryItemCurrencyEditor1.UseLongNames = false;
    repositoryItemCurrencyEditor1.UseSmallImagesOny = false;
    // 
    // repositoryItemCurrencyEditor2
    // 
    resources.ApplyResources(repositoryItemCurrencyEditor2, "repositoryItemCurrencyEditor2");
    repositoryItemCurrencyEditor2.Name = "repositoryItemCurrencyEditor2";
    repositoryItemCurrencyEditor2.UseLongNames = false;
    repositoryItemCurrencyEditor2.UseSmallImagesOny = false;
    // 
    // repositoryItemPriceTextEdit1
    // 
    resources.ApplyResources(repositoryItemPriceTextEdit1, "repositoryItemPriceTextEdit1");
    repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
    repositoryItemPriceTextEdit1.ShowIndexAssetCategory = false;
    // 
    // repositoryItemCurrencyEditor3
    // 
    resources.ApplyResources(repositoryItemCurrencyEditor3, "repositoryItemCurrencyEditor3");
    repositoryItemCurrencyEditor3.Name = "repositoryItemCurrencyEditor3";
    // 
    // gridLookUpEdit1View
    // 
    gridLookUpEdit1View.Columns.AddRange(new GridColumn[] { colTicker, colDescription, colUnderlyingSymbol, colISOCurrencySymbol, colType, colMultiplier, colExpirationDate, colOptType, colStrike });
    gridLookUpEdit1View.FocusRectStyle = DrawFocusRectStyle.RowFocus;
    gridLookUpEdit1View.Name = "gridLookUpEdit1View";
    gridLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
    gridLookUpEdit1View.OptionsView.ShowGroupPanel = false;
    // 
    // colTicker
    // 
    resources.ApplyResources(colTicker, "colTicker");
    colTicker.FieldName = "Ticker";
    colTicker.Name = "colTicker";
    // 
    // colDescription
    // 
    resources.ApplyResources(colDescription, "colDescription");
    colDescription.FieldName = "Description";
    colDescription.Name = "colDescription";
    // 
    // colUnderlyingSymbol
    // 
    resources.ApplyResources(colUnderlyingSymbol, "colUnderlyingSymbol");
    colUnderlyingSymbol.FieldName = "UnderlyingSymbol";
    colUnderlyingSymbol.Name = "colUnderlyingSymbol";
    // 
    // colISOCurrencySymbol
    // 
    resources.ApplyResources(colISOCurrencySymbol, "colISOCurrencySymbol");
    colISOCurrencySymbol.ColumnEdit = repositoryItemCurrencyEditor1;
    colISOCurrencySymbol.FieldName = "ISOCurrencySymbol";
    colISOCurrencySymbol.Name = "colISOCurrencySymbol";
    // 
    // colType
    // 
    resources.ApplyResources(colType, "colType");
    colType.ColumnEdit = repositoryItemPriceTextEdit1;
    colType.FieldName = "Type";
    colType.Name = "colType";
    // 
    // colMultiplier
    // 
    resources.ApplyResources(colMultiplier, "colMultiplier");
    colMultiplier.FieldName = "Multiplier";
    colMultiplier.Name = "colMultiplier";
    // 
    // colExpirationDate
    // 
    resources.ApplyResources(colExpirationDate, "colExpirationDate");
    colExpirationDate.DisplayFormat.FormatString = "d";
    colExpirationDate.DisplayFormat.FormatType = FormatType.DateTime;
    colExpirationDate.FieldName = "ExpirationDate";
    colExpirationDate.Name = "colExpirationDate";
    // 
    // colOptType
    // 
    resources.ApplyResources(colOptType, "colOptType");
    colOptType.ColumnEdit = repositoryItemCurrencyEditor3;
    colOptType.FieldName = "OptType";
    colOptType.Name = "colOptType";
    // 
    // colStrike
    // 
    resources.ApplyResources(colStrike, "colStrike");
    colStrike.FieldName = "Strike";
    colStrike.Name = "colStrike";
    // 
    // textEditTo
    // 
    resources.ApplyResources(textEditTo, "textEditTo");
    textEditTo.Name = "textEditTo";
    textEditTo.Properties.EditFormat.FormatType = FormatType.Numeric;
    textEditTo.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("textEditTo.Properties.Mask.MaskType");
    textEditTo.StyleController = layoutControl1;
    textEditTo.Tag = "To";
    toRule.ConditionOperator = ConditionOperator.Greater;
    toRule.ErrorText = "This value is not valid";
    toRule.Value1 = 0;
    dxValidationProvider1.SetValidationRule(textEditTo, toRule);
    textEditTo.EditValueChanged += gridLookUpEdit1_EditValueChanged;
    // 
    // textEditFrom
    // 
    resources.ApplyResources(textEditFrom, "textEditFrom");
    textEditFrom.Name = "textEditFrom";
    textEditFrom.Properties.EditFormat.FormatType = FormatType.Numeric;
    textEditFrom.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)resources.GetObject("textEditFrom.Properties.Mask.MaskType");
    textEditFrom.StyleController = layoutControl1;
    textEditFrom.Tag = "From";
    fromRule.ConditionOperator = ConditionOperator.Greater;
    fromRule.ErrorText = "This value is not valid";
    fromRule.Value1 = 0;
    dxValidationProvider1.SetValidationRule(textEditFrom, fromRule);
    textEditFrom.EditValueChanged += gridLookUpEdit1_EditValueChanged;
    // 
    // dateEdit1
    // 
    resources.ApplyResources(dateEdit1, "dateEdit1");
    dateEdit1.Name = "dateEdit1";
    dateEdit1.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("dateEdit1.Properties.Buttons")) });
    dateEdit1.Properties.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
    dateEdit1.StyleController = layoutControl1;
    dateEdit1.Tag = "Date";
    dateRule.ConditionOperator = ConditionOperator.IsNotBlank;
    dateRule.ErrorText = "This value is not valid";
    dateRule.ErrorType = ErrorType.Critical;
    dxValidationProvider1.SetValidationRule(dateEdit1, dateRule);
    dateEdit1.EditValueChanged += gridLookUpEdit1_EditValueChanged;
    // 
    // layoutControlGroup1
    // 
    resources.ApplyResources(layoutControlGroup1, "layoutControlGroup1");
    layoutControlGroup1.EnableIndentsWithoutBorders = DefaultBoolean.True;
    layoutControlGroup1.GroupBordersVisible = false;
    layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] { layoutControlGroup2, layoutControlGroup3 });
    layoutControlGroup1.Name = "layoutControlGroup1";
    layoutControlGroup1.Size = new Size(1106, 420);
    layoutControlGroup1.TextVisible = false;
    // 
    // layoutControlGroup2
    // 
    resources.ApplyResources(layoutControlGroup2, "layoutControlGroup2");
    layoutControlGroup2.Items.AddRange(new BaseLayoutItem[] { layoutControlItem1, layoutControlItem2, layoutControlItem3, layoutControlItem4 });
    layoutControlGroup2.Location = new Point(0, 0);
    layoutControlGroup2.Name = "layoutControlGroup2";
    layoutControlGroup2.Size = new Size(1066, 211);
    // 
    // layoutControlItem1
    // 
    layoutControlItem1.Control = dateEdit1;
    resources.ApplyResources(layoutControlItem1, "layoutControlItem1");
    layoutControlItem1.Location = new Point(0, 0);
    layoutControlItem1.Name = "layoutControlItem1";
    layoutControlItem1.Size = new Size(1018, 42);
    layoutControlItem1.TextSize = new Size(111, 25);
    // 
    // layoutControlItem2
    // 
    layoutControlItem2.Control = textEditFrom;
    resources.ApplyResources(layoutControlItem2, "layoutControlItem2");
    layoutControlItem2.Location = new Point(0, 42);
    layoutControlItem2.Name = "layoutControlItem2";
    layoutControlItem2.Size = new Size(508, 42);
    layoutControlItem2.TextSize = new Size(111, 25);
    // 
    // layoutControlItem3
    // 
    layoutControlItem3.Control = textEditTo;
    resources.ApplyResources(layoutControlItem3, "layoutControlItem3");
    layoutControlItem3.Location = new Point(508, 42);
    layoutControlItem3.Name = "layoutControlItem3";
    layoutControlItem3.Size = new Size(510, 42);
    layoutControlItem3.TextSize = new Size(111, 25);
    // 
    // layoutControlItem4
    // 
    layoutControlItem4.Control = gridLookUpEdit1;
    resources.ApplyResources(layoutControlItem4, "layoutControlItem4");
    layoutControlItem4.Location = new Point(0, 84);
    layoutControlItem4.Name = "layoutControlItem4";
    layoutControlItem4.Size = new Size(1018, 42);
    layoutControlItem4.TextSize = new Size(111, 25);
    // 
    // layoutControlGroup3
    // 
    resources.ApplyResources(layoutControlGroup3, "layoutControlGroup3");
    layoutControlGroup3.Items.AddRange(new BaseLayoutItem[] { layoutControlItem5, layoutControlItem6 });
    layoutControlGroup3.Location = new Point(0, 211);
    layoutControlGroup3.Name = "layoutControlGroup3";
    layoutControlGroup3.Size = new Size(1066, 169);
    // 
    // layoutControlItem5
    // 
    layoutControlItem5.Control = textEditBefore;
    resources.ApplyResources(layoutControlItem5, "layoutControlItem5");
    layoutControlItem5.Location = new Point(0, 0);
    layoutControlItem5.Name = "layoutControlItem5";
    layoutControlItem5.Size = new Size(508, 84);
    layoutControlItem5.TextSize = new Size(111, 25);
    // 
    // layoutControlItem6
    // 
    layoutControlItem6.Control = textEditAfter;
    resources.ApplyResources(layoutControlItem6, "layoutControlItem6");
    layoutControlItem6.Location = new Point(508, 0);
    layoutControlItem6.Name = "layoutControlItem6";
    layoutControlItem6.Size = new Size(510, 84);
    layoutControlItem6.TextSize = new Size(111, 25);
    // 
    // SplitPriceForm
    // 
    resources.ApplyResources(this, "$this");
    AutoScaleMode = AutoScaleMode.Font;
    Controls.Add(layoutControl1);
    Controls.Add(panelControlUp);
    Controls.Add(panelControl1);
    MaximizeBox = false;
    MinimizeBox = false;
    Name = "SplitXtraForm";
    ShowInTaskbar = false;
    Load += SplitXtraForm_Load;
    ((ISupportInitialize)panelControl1).EndInit();
    panelControl1.ResumeLayout(false);
    ((ISupportInitialize)panelControlUp).EndInit();
    panelControlUp.ResumeLayout(false);
    panelControlUp.PerformLayout();
    ((ISupportInitialize)layoutControl1).EndInit();
    layoutControl1.ResumeLayout(false);
    ((ISupportInitialize)textEditAfter.Properties).EndInit();
    ((ISupportInitialize)textEditBefore.Properties).EndInit();
    ((ISupportInitialize)gridLookUpEdit1.Properties).EndInit();
    ((ISupportInitialize)instrumentViewBindingSource).EndInit();
    ((ISupportInitialize)repositoryItemCurrencyEditor1).EndInit();
    ((ISupportInitialize)repositoryItemCurrencyEditor2).EndInit();
    ((ISupportInitialize)repositoryItemPriceTextEdit1).EndInit();
    ((ISupportInitialize)repositoryItemCurrencyEditor3).EndInit();
    ((ISupportInitialize)gridLookUpEdit1View).EndInit();
    ((ISupportInitialize)textEditTo.Properties).EndInit();
    ((ISupportInitialize)textEditFrom.Properties).EndInit();
    ((ISupportInitialize)dateEdit1.Properties.CalendarTimeProperties).EndInit();
    ((ISupportInitialize)dateEdit1.Properties).EndInit();
    ((ISupportInitialize)layoutControlGroup1).EndInit();
    ((ISupportInitialize)layoutControlGroup2).EndInit();
    ((ISupportInitialize)layoutControlItem1).EndInit();
    ((ISupportInitialize)layoutControlItem2).EndInit();
    ((ISupportInitialize)layoutControlItem3).EndInit();
    ((ISupportInitialize)layoutControlItem4).EndInit();
    ((ISupportInitialize)layoutControlGroup3).EndInit();
    ((ISupportInitialize)layoutControlItem5).EndInit();
    ((ISupportInitialize)layoutControlItem6).EndInit();
    ((ISupportInitialize)dxValidationProvider1).EndInit();
    ResumeLayout(false);
  }
}
