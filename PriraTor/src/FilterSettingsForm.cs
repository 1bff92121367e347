/*
 * Edits a FilterSettings object through a two-page dialog of criterion link labels: one page of
 * include criteria and one of exclude criteria. The constructor hands the same settings to every
 * label, puts every label of both pages into a summary view, and then shows the include page. A
 * checked list box mirrors only the visible page, and checking an item sets that label's flag;
 * checking the portfolio item clears and disables the other items on that page. Back and Next
 * rebuild the list for the other page. Closing with OK joins the text of every flagged label into
 * the settings' Text and copies the typed name into Name.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PriraTor.DomainModel;
using System.Linq;

/// <summary>
/// The OK and Cancel buttons set DialogResult, and AcceptButton and CancelButton bind Enter and
/// Escape to them.
/// </summary>
internal sealed class FilterSettingsForm : XtraForm
{
    /// <summary>
    /// The caller's instance, not a copy: labels get this reference and the closing handler writes
    /// Text and Name into it.
    /// </summary>
    private readonly FilterSettings _filterSettings;
    /// <summary>
    /// Built from the form's Font before InitializeComponent runs, and released in Dispose.
    /// </summary>
    private readonly Font _fontUnderline;

    private IContainer components;
    private PanelControl panel1;
    private SimpleButton buttonOk;
    private SimpleButton buttonCancel;
    private GroupBox groupBox1;
    private Label label2;
    private Label label3;
    private TickerFilterLinkLabel includeTickerLinkLabel;
    private DirectionFilterLinkLabel includeLongOrShortLinkLabel;
    private ProfitOrLossFilter includeProfitOrLossLinkLabel;
    private PositionTypesLinkLabel includePositionTypesLinkLabel;
    private SimpleButton buttonBack;
    private SimpleButton buttonNext;
    /// <summary>
    /// The include page; it is the only panel that holds a portfolio label.
    /// </summary>
    private ControlListPanel includeLinkLabelHolderPanel1;
    private TickerFilterLinkLabel excludeTickerLinkLabel;
    private PositionTypesLinkLabel excludePositionTypesLinkLabel;
    /// <summary>
    /// The exclude page; every label in it is switched to exclude mode in InitializeComponent.
    /// </summary>
    private ControlListPanel linkLabelHolderPanel2;
    private TextEdit textBoxFilterName;
    private ProfitOrLossFilter excludeProfitOrLossLinkLabel;
    private DirectionFilterLinkLabel excludeLongOrShortLinkLabel;
    private CurrencyLinkLabel includeCurrencyLinkLabel;
    private CurrencyLinkLabel excludeCurrencyLinkLabel;
    /// <summary>
    /// Holds the labels of both pages at once, unlike the list box, which holds one page.
    /// </summary>
    private FilterSettingsViewControl filterSettingsViewControl1;
    private TagLinkLabel excludeTagLinkLabel;
    private TagLinkLabel includeTagLinkLabel;
    private AccountIdLinkLabel includeAccountIDLinkLabel;
    private AccountIdLinkLabel excludeAccountIDLinkLabel;
    private UnderlyingLinkLabel includeUnderlyingLinkLabel;
    private UnderlyingLinkLabel excludeUnderlyingLinkLabel;
    /// <summary>
    /// Items carry the label objects as values, so they must be rebuilt whenever the page changes.
    /// </summary>
    private CheckedListBoxControl checkedListBoxControl1;
    private PortfolioLinkLabel includePortfolioLinkLabel;
    private DurationLinkLabel includeDurationLinkLabel;
    private DurationLinkLabel excludeDurationLinkLabel;
    private TradingPlanLinkLabel excludeTradingPlanLinkLabel;
    private TradingPlanLinkLabel includeTradingPlanLinkLabel;

    /// <summary>
    /// InitializeComponent must run before the SetFilterSettings calls, since it is what creates
    /// the labels they are made on.
    /// </summary>
    public FilterSettingsForm(FilterSettings filterSettings)
    {
        _fontUnderline = new Font(Font, FontStyle.Underline);
        _filterSettings = filterSettings; 
        
        InitializeComponent();

        // Name is read without a null test, so a null filterSettings throws here, before the
        // guarded assignment on the next line is reached.
        Text = $"{Text} ({_filterSettings.Name})";
        if (filterSettings != null) this.textBoxFilterName.Text = filterSettings.Name;

        // Each label has to receive the settings before it is applied in the loop below.
        this.includeTickerLinkLabel.SetFilterSettings(_filterSettings);
        this.includeUnderlyingLinkLabel.SetFilterSettings(_filterSettings);
        this.includePositionTypesLinkLabel.SetFilterSettings(_filterSettings);
        this.includeLongOrShortLinkLabel.SetFilterSettings(_filterSettings);
        this.includeProfitOrLossLinkLabel.SetFilterSettings(_filterSettings);
        this.includeCurrencyLinkLabel.SetFilterSettings(_filterSettings);
        this.includeTagLinkLabel.SetFilterSettings(_filterSettings);
        this.includeAccountIDLinkLabel.SetFilterSettings(_filterSettings);
        this.includePortfolioLinkLabel.SetFilterSettings(_filterSettings);
        this.includeDurationLinkLabel.SetFilterSettings(_filterSettings);
        this.includeTradingPlanLinkLabel.SetFilterSettings(_filterSettings);
        this.excludeCurrencyLinkLabel.SetFilterSettings(_filterSettings);
        this.excludeTickerLinkLabel.SetFilterSettings(_filterSettings);
        this.excludePositionTypesLinkLabel.SetFilterSettings(_filterSettings);
        this.excludeProfitOrLossLinkLabel.SetFilterSettings(_filterSettings);
        this.excludeLongOrShortLinkLabel.SetFilterSettings(_filterSettings);
        this.excludeTagLinkLabel.SetFilterSettings(_filterSettings);
        this.excludeAccountIDLinkLabel.SetFilterSettings(_filterSettings);
        this.excludeUnderlyingLinkLabel.SetFilterSettings(_filterSettings);
        this.excludeDurationLinkLabel.SetFilterSettings(_filterSettings);
        this.excludeTradingPlanLinkLabel.SetFilterSettings(_filterSettings);

        // Every criterion on both pages is added to the summary view and applied once here, not
        // only those of the first page.
        foreach (var category in Categories())
        {
            foreach (var item in category.GetControls())
            {
                this.filterSettingsViewControl1.Items.Add(item);
                item.Apply();
            }
        }

        // Starting on the include page leaves Back disabled and Next enabled.
        ShowPanel(includeLinkLabelHolderPanel1);
    }

    private void ShowPanel(ControlListPanel holderPanel)
    {
        // Both controls stay suspended while the list is rebuilt, so neither redraws once per
        // added item.
        using (new ControlSuspender(this.filterSettingsViewControl1))
        using (new ControlSuspender(this.checkedListBoxControl1))
        {
            // The list is cleared and rebuilt from the chosen panel, so it always shows one page
            // at a time.
            this.checkedListBoxControl1.Items.Clear();

            foreach (var linkLabel in holderPanel.GetControls())
            {
                // The list box holds the link label itself as the item value, and later handlers
                // cast it back to CompositeLinkLabel and IFlaggable.
                var item = new CheckedListBoxItem(linkLabel);
                // A null control still gets a list item, but with no check state taken from a
                // flag; the check handler skips such items.
                if (linkLabel != null)
                {
                    // The check state is read back from the label's own flag each time, so checks
                    // survive switching pages even though the list items are rebuilt.
                    item.CheckState = ((IFlaggable)linkLabel).GetFlag() ? CheckState.Checked : CheckState.Unchecked;
                }

                this.checkedListBoxControl1.Items.Add(item);
            }
        }

        // Enabling has to run after the check states are restored, because it reads them.
        UpdateItemsEnabled();
        UpdateNavigationButtons(holderPanel);
    }

    /// <summary>
    /// Include comes before exclude here, so the summary view and the saved Text list include
    /// criteria first.
    /// </summary>
    private IEnumerable<ControlListPanel> Categories()
    {
        yield return this.includeLinkLabelHolderPanel1;
        yield return this.linkLabelHolderPanel2;
    }

    private void UpdateNavigationButtons(ControlListPanel holderPanel)
    {
        // Only two pages exist: the include page enables Next, and any other panel is taken to be
        // the exclude page and enables Back.
        if (holderPanel == this.includeLinkLabelHolderPanel1)
        {
            this.buttonBack.Enabled = false;
            this.buttonNext.Enabled = true;
        }
        else
        {
            this.buttonBack.Enabled = true;
            this.buttonNext.Enabled = false;
        }
    }

    /// <summary>
    /// Example: with Portfolio and Ticker checked on the include page, Ticker's flag is cleared and
    /// its item unchecked and disabled; unchecking Portfolio later re-enables Ticker but leaves it
    /// unchecked.
    /// </summary>
    private void UpdateItemsEnabled()
    {
        // Only the items of the page now shown are scanned, so a portfolio check on the include
        // page does not disable items on the exclude page.
        var portfolioChecked = false;

        // Items whose value is null are skipped by the type test, so they never count as a
        // portfolio choice.
        foreach (CheckedListBoxItem item in this.checkedListBoxControl1.Items)
        {
            // The scan stops at the first checked portfolio item; one is enough to lock the page.
            if (item.CheckState == CheckState.Checked && item.Value is PortfolioLinkLabel)
            {
                portfolioChecked = true;
                break;
            }
        }

        if (portfolioChecked)
        {
            foreach (CheckedListBoxItem item in this.checkedListBoxControl1.Items)
            {
                // Choosing a portfolio overrides every other criterion on the visible page: their
                // flags are cleared and their items disabled. The flag is cleared as well as the
                // check, because the filter text on close is built from the flags, not from the
                // list items.
                if (!(item.Value is PortfolioLinkLabel))
                {
                    ((IFlaggable)(CompositeLinkLabel)item.Value).SetFlag(false);
                    item.CheckState = CheckState.Unchecked;
                    item.Enabled = false;
                }
            }
        }
        else
        {
            // Re-enabling restores no flags that an earlier portfolio check cleared.
            foreach (CheckedListBoxItem item in this.checkedListBoxControl1.Items)
            {
                item.Enabled = true;
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Needed", "InconsistentNaming")]
    private void HandleOnFilterItemCheck(
        object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
        // The item is read by index at the moment of the check event, and its CheckState is taken
        // to be the new state.
        var item = this.checkedListBoxControl1.Items[e.Index];

        // An item with no value has no label to flag, so it is ignored.
        if (item.Value == null)
            return;

        // Values that are not CompositeLinkLabel become null here and are ignored like empty
        // items.
        var linkLabel = item.Value as CompositeLinkLabel;

        if (linkLabel != null)            
        {
            ((IFlaggable)linkLabel).SetFlag(
                item.CheckState == CheckState.Checked);                

            // Run after the flag is set, so checking the portfolio item locks the other items at
            // once.
            UpdateItemsEnabled();
            // Flags change only the model, so the summary view has to be repainted explicitly.
            this.filterSettingsViewControl1.Invalidate();
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Needed", "InconsistentNaming")]
    private void HandleOnNextClicked(object sender, EventArgs e)
    {
        // Back has no named handler; it is a lambda in InitializeComponent that shows the include
        // page.
        ShowPanel(this.linkLabelHolderPanel2);
    }

    /// <summary>Gets the updated FilterSettings from completed form.</summary>
    /// <returns>The updated filter settings.</returns>
    public FilterSettings GetFilterSettings()
    {
        // The same instance passed to the constructor is returned, and the form changes it in
        // place; its Name and Text are set on closing with OK.
        return _filterSettings;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Needed", "InconsistentNaming")]
    private void HandleOnHelpButtonClicked(object sender, CancelEventArgs e)
    {
        // The F1 HelpRequested handler in InitializeComponent opens the same topic.
        AppState.ShowHelpForForm(this, "Modify filter");
    }

    protected override void Dispose(bool disposing)
    {
        // components can be null when no designer component was registered, hence the test.
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }

        if (disposing)
        {
            // The font is disposed only on an explicit Dispose, not from the finalizer path.
            _fontUnderline.Dispose();
        }

        // Base disposal runs last, after the form's own resources are released.
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds both pages and wires their events. Exclude labels are put in exclude mode and include
    /// labels are taken out of it; each label type has its own setter name for this. The
    /// FormClosing handler returns at once unless DialogResult is OK, so Cancel leaves Text and
    /// Name as they were. On OK, it visits every label on both pages, in Categories order, and
    /// appends one line of GetPlainText for each flagged label. Example: a flagged include ticker
    /// and a flagged exclude currency give two lines, ticker first. Trim then removes the final
    /// line break.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Generated", "InconsistentNaming")]
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(FilterSettingsForm));

        this.panel1 = new PanelControl();
        this.textBoxFilterName = new TextEdit();
        this.buttonBack = new SimpleButton();
        this.buttonNext = new SimpleButton();
        this.buttonOk = new SimpleButton();
        this.buttonCancel = new SimpleButton();
        this.groupBox1 = new GroupBox();
        this.label2 = new Label();
        this.label3 = new Label();
        this.checkedListBoxControl1 = new CheckedListBoxControl();
        
        this.linkLabelHolderPanel2 = new ControlListPanel();
        this.excludeTradingPlanLinkLabel = new TradingPlanLinkLabel();
        this.excludeAccountIDLinkLabel = new AccountIdLinkLabel();
        this.excludeUnderlyingLinkLabel = new UnderlyingLinkLabel();
        this.excludeTickerLinkLabel = new TickerFilterLinkLabel();
        this.excludePositionTypesLinkLabel = new PositionTypesLinkLabel();
        this.excludeProfitOrLossLinkLabel = new ProfitOrLossFilter();
        this.excludeLongOrShortLinkLabel = new DirectionFilterLinkLabel();
        this.excludeCurrencyLinkLabel = new CurrencyLinkLabel();
        this.excludeTagLinkLabel = new TagLinkLabel();
        this.excludeDurationLinkLabel = new DurationLinkLabel();
        this.filterSettingsViewControl1 = new FilterSettingsViewControl();

        this.includeLinkLabelHolderPanel1 = new ControlListPanel();
        this.includePortfolioLinkLabel = new PortfolioLinkLabel();
        this.includeAccountIDLinkLabel = new AccountIdLinkLabel();
        this.includeUnderlyingLinkLabel = new UnderlyingLinkLabel();
        this.includeTickerLinkLabel = new TickerFilterLinkLabel();
        this.includePositionTypesLinkLabel = new PositionTypesLinkLabel();
        this.includeProfitOrLossLinkLabel = new ProfitOrLossFilter();
        this.includeLongOrShortLinkLabel = new DirectionFilterLinkLabel();
        this.includeCurrencyLinkLabel = new CurrencyLinkLabel();
        this.includeTagLinkLabel = new TagLinkLabel();
        this.includeDurationLinkLabel = new DurationLinkLabel();
        this.includeTradingPlanLinkLabel = new TradingPlanLinkLabel();

        ((ISupportInitialize)(this.panel1)).BeginInit();
        this.panel1.SuspendLayout();
        ((ISupportInitialize)(this.textBoxFilterName.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).BeginInit();
        this.linkLabelHolderPanel2.SuspendLayout();
        this.includeLinkLabelHolderPanel1.SuspendLayout();
        this.SuspendLayout();

        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.textBoxFilterName);
        this.panel1.Controls.Add(this.buttonBack);
        this.panel1.Controls.Add(this.buttonNext);
        this.panel1.Controls.Add(this.buttonOk);
        this.panel1.Controls.Add(this.buttonCancel);
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Name = "panel1";
        resources.ApplyResources(this.textBoxFilterName, "textBoxFilterName");
        this.textBoxFilterName.Name = "textBoxFilterName";

        // 
        // buttonBack
        // 
        resources.ApplyResources(this.buttonBack, "buttonBack");
        this.buttonBack.Name = "buttonBack";
        buttonBack.Click += (a, e) => ShowPanel(includeLinkLabelHolderPanel1);

        // 
        // buttonNext
        // 
        resources.ApplyResources(this.buttonNext, "buttonNext");
        this.buttonNext.Name = "buttonNext";
        this.buttonNext.Click += new EventHandler(this.HandleOnNextClicked); 

        // 
        // buttonOk
        // 
        resources.ApplyResources(this.buttonOk, "buttonOk");
        this.buttonOk.DialogResult = DialogResult.OK;
        this.buttonOk.Name = "buttonOk";

        // 
        // buttonCancel
        // 
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";

        // 
        // groupBox1
        // 
        resources.ApplyResources(this.groupBox1, "groupBox1");
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.TabStop = false;

        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";

        // 
        // label3
        // 
        resources.ApplyResources(this.label3, "label3");
        this.label3.Name = "label3";

        // 
        // checkedListBoxControl1
        // 
        resources.ApplyResources(this.checkedListBoxControl1, "checkedListBoxControl1");
        this.checkedListBoxControl1.Name = "checkedListBoxControl1";
        checkedListBoxControl1.ItemCheck += HandleOnFilterItemCheck;

        //----------------------
        // linkLabelHolderPanel2

        this.linkLabelHolderPanel2.Controls.Add(this.excludeTradingPlanLinkLabel);
        this.linkLabelHolderPanel2.Controls.Add(this.excludeAccountIDLinkLabel);
        this.linkLabelHolderPanel2.Controls.Add(this.excludeUnderlyingLinkLabel);
        this.linkLabelHolderPanel2.Controls.Add(this.excludeTickerLinkLabel);
        this.linkLabelHolderPanel2.Controls.Add(this.excludePositionTypesLinkLabel);
        this.linkLabelHolderPanel2.Controls.Add(this.excludeProfitOrLossLinkLabel);
        this.linkLabelHolderPanel2.Controls.Add(this.excludeLongOrShortLinkLabel);
        this.linkLabelHolderPanel2.Controls.Add(this.excludeCurrencyLinkLabel);
        this.linkLabelHolderPanel2.Controls.Add(this.excludeTagLinkLabel);
        this.linkLabelHolderPanel2.Controls.Add(this.excludeDurationLinkLabel);
        resources.ApplyResources(this.linkLabelHolderPanel2, "linkLabelHolderPanel2");
        this.linkLabelHolderPanel2.Name = "linkLabelHolderPanel2";

        resources.ApplyResources(this.excludeTradingPlanLinkLabel, "excludeTradingPlanLinkLabel");
        this.excludeTradingPlanLinkLabel.SetExcludeMode(true);
        this.excludeTradingPlanLinkLabel.Name = "excludeTradingPlanLinkLabel";
        this.excludeTradingPlanLinkLabel.TabStop = true;
        this.excludeTradingPlanLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.excludeAccountIDLinkLabel, "excludeAccountIDLinkLabel");
        this.excludeAccountIDLinkLabel.SetExclude(true);
        this.excludeAccountIDLinkLabel.Name = "excludeAccountIDLinkLabel";
        this.excludeAccountIDLinkLabel.TabStop = true;
        this.excludeAccountIDLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.excludeUnderlyingLinkLabel, "excludeUnderlyingLinkLabel");
        this.excludeUnderlyingLinkLabel.SetExclude(true);
        this.excludeUnderlyingLinkLabel.Name = "excludeUnderlyingLinkLabel";
        this.excludeUnderlyingLinkLabel.TabStop = true;
        this.excludeUnderlyingLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.excludeTickerLinkLabel, "excludeTickerLinkLabel");
        this.excludeTickerLinkLabel.SetExclude(true);
        this.excludeTickerLinkLabel.Name = "excludeTickerLinkLabel";
        this.excludeTickerLinkLabel.TabStop = true;
        this.excludeTickerLinkLabel.UseCompatibleTextRendering = true; 

        resources.ApplyResources(this.excludePositionTypesLinkLabel, "excludePositionTypesLinkLabel");
        this.excludePositionTypesLinkLabel.SetExclude(true);
        this.excludePositionTypesLinkLabel.Name = "excludePositionTypesLinkLabel";
        this.excludePositionTypesLinkLabel.TabStop = true;
        this.excludePositionTypesLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.excludeProfitOrLossLinkLabel, "excludeProfitOrLossLinkLabel");
        this.excludeProfitOrLossLinkLabel.SetExcludeMode(true);
        this.excludeProfitOrLossLinkLabel.Name = "excludeProfitOrLossLinkLabel";
        this.excludeProfitOrLossLinkLabel.TabStop = true;
        this.excludeProfitOrLossLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.excludeLongOrShortLinkLabel, "excludeLongOrShortLinkLabel");
        this.excludeLongOrShortLinkLabel.SetExcluded(true);
        this.excludeLongOrShortLinkLabel.Name = "excludeLongOrShortLinkLabel";
        this.excludeLongOrShortLinkLabel.TabStop = true;
        this.excludeLongOrShortLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.excludeCurrencyLinkLabel, "excludeCurrencyLinkLabel");
        this.excludeCurrencyLinkLabel.SetExcludeMode(true);
        this.excludeCurrencyLinkLabel.Name = "excludeCurrencyLinkLabel";
        this.excludeCurrencyLinkLabel.TabStop = true;
        this.excludeCurrencyLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.excludeTagLinkLabel, "excludeTagLinkLabel");
        this.excludeTagLinkLabel.SetExcludeMode(true);
        this.excludeTagLinkLabel.Name = "excludeTagLinkLabel";
        this.excludeTagLinkLabel.TabStop = true;
        this.excludeTagLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.excludeDurationLinkLabel, "excludeDurationLinkLabel");
        this.excludeDurationLinkLabel.SetExclude(true);
        this.excludeDurationLinkLabel.Name = "excludeDurationLinkLabel";
        this.excludeDurationLinkLabel.TabStop = true;
        this.excludeDurationLinkLabel.UseCompatibleTextRendering = true;

        // 
        // filterSettingsViewControl1
        // 
        resources.ApplyResources(this.filterSettingsViewControl1, "filterSettingsViewControl1");
        this.filterSettingsViewControl1.Name = "filterSettingsViewControl1";

        //-----------------------
        // includeLinkLabelHolderPanel1

        this.includeLinkLabelHolderPanel1.Controls.Add(this.includeTradingPlanLinkLabel);
        this.includeLinkLabelHolderPanel1.Controls.Add(this.includePortfolioLinkLabel);
        this.includeLinkLabelHolderPanel1.Controls.Add(this.includeAccountIDLinkLabel);
        this.includeLinkLabelHolderPanel1.Controls.Add(this.includeUnderlyingLinkLabel);
        this.includeLinkLabelHolderPanel1.Controls.Add(this.includeTickerLinkLabel);
        this.includeLinkLabelHolderPanel1.Controls.Add(this.includePositionTypesLinkLabel);
        this.includeLinkLabelHolderPanel1.Controls.Add(this.includeProfitOrLossLinkLabel);
        this.includeLinkLabelHolderPanel1.Controls.Add(this.includeLongOrShortLinkLabel);
        this.includeLinkLabelHolderPanel1.Controls.Add(this.includeCurrencyLinkLabel);
        this.includeLinkLabelHolderPanel1.Controls.Add(this.includeTagLinkLabel);
        this.includeLinkLabelHolderPanel1.Controls.Add(this.includeDurationLinkLabel);

        resources.ApplyResources(this.includeLinkLabelHolderPanel1, "includeLinkLabelHolderPanel1");
        this.includeLinkLabelHolderPanel1.Name = "includeLinkLabelHolderPanel1";

        resources.ApplyResources(this.includeTradingPlanLinkLabel, "includeTradingPlanLinkLabel");
        this.includeTradingPlanLinkLabel.SetExcludeMode(false);
        this.includeTradingPlanLinkLabel.Name = "includeTradingPlanLinkLabel";
        this.includeTradingPlanLinkLabel.TabStop = true;
        this.includeTradingPlanLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.includePortfolioLinkLabel, "includePortfolioLinkLabel");
        this.includePortfolioLinkLabel.SetUseExclude(false);
        this.includePortfolioLinkLabel.Name = "includePortfolioLinkLabel";
        this.includePortfolioLinkLabel.TabStop = true;
        this.includePortfolioLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.includeAccountIDLinkLabel, "includeAccountIDLinkLabel");
        this.includeAccountIDLinkLabel.SetExclude(false);
        this.includeAccountIDLinkLabel.Name = "includeAccountIDLinkLabel";
        this.includeAccountIDLinkLabel.TabStop = true;
        this.includeAccountIDLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.includeUnderlyingLinkLabel, "includeUnderlyingLinkLabel");
        this.includeUnderlyingLinkLabel.SetExclude(false);
        this.includeUnderlyingLinkLabel.Name = "includeUnderlyingLinkLabel";
        this.includeUnderlyingLinkLabel.TabStop = true;
        this.includeUnderlyingLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.includeTickerLinkLabel, "includeTickerLinkLabel");
        this.includeTickerLinkLabel.SetExclude(false);
        this.includeTickerLinkLabel.Name = "includeTickerLinkLabel";
        this.includeTickerLinkLabel.TabStop = true;
        this.includeTickerLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.includePositionTypesLinkLabel, "includePositionTypesLinkLabel");
        this.includePositionTypesLinkLabel.SetExclude(false);
        this.includePositionTypesLinkLabel.Name = "includePositionTypesLinkLabel";
        this.includePositionTypesLinkLabel.TabStop = true;
        this.includePositionTypesLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.includeProfitOrLossLinkLabel, "includeProfitOrLossLinkLabel");
        this.includeProfitOrLossLinkLabel.SetExcludeMode(false);
        this.includeProfitOrLossLinkLabel.Name = "includeProfitOrLossLinkLabel";
        this.includeProfitOrLossLinkLabel.TabStop = true;
        this.includeProfitOrLossLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.includeLongOrShortLinkLabel, "includeLongOrShortLinkLabel");
        this.includeLongOrShortLinkLabel.SetExcluded(false);
        this.includeLongOrShortLinkLabel.Name = "includeLongOrShortLinkLabel";
        this.includeLongOrShortLinkLabel.TabStop = true;
        this.includeLongOrShortLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.includeCurrencyLinkLabel, "includeCurrencyLinkLabel");
        this.includeCurrencyLinkLabel.SetExcludeMode(false);
        this.includeCurrencyLinkLabel.Name = "includeCurrencyLinkLabel";
        this.includeCurrencyLinkLabel.TabStop = true;
        this.includeCurrencyLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.includeTagLinkLabel, "includeTagLinkLabel");
        this.includeTagLinkLabel.SetExcludeMode(false);
        this.includeTagLinkLabel.Name = "includeTagLinkLabel";
        this.includeTagLinkLabel.TabStop = true;
        this.includeTagLinkLabel.UseCompatibleTextRendering = true;

        resources.ApplyResources(this.includeDurationLinkLabel, "includeDurationLinkLabel");
        this.includeDurationLinkLabel.SetExclude(false);
        this.includeDurationLinkLabel.Name = "includeDurationLinkLabel";
        this.includeDurationLinkLabel.TabStop = true;
        this.includeDurationLinkLabel.UseCompatibleTextRendering = true;

        // 
        // FilterSettingsForm
        // 
        this.AcceptButton = this.buttonOk;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        this.Controls.Add(this.includeLinkLabelHolderPanel1);
        this.Controls.Add(this.checkedListBoxControl1);
        this.Controls.Add(this.linkLabelHolderPanel2);
        this.Controls.Add(this.filterSettingsViewControl1);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.panel1);
        this.DoubleBuffered = true;
        this.HelpButton = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "FilterSettingsForm";
        this.ShowInTaskbar = false;
        this.HelpButtonClicked += HandleOnHelpButtonClicked;
        this.FormClosing += (a, c) =>
        {
            if (this.DialogResult != DialogResult.OK)
                return;

            var sb = new StringBuilder();

            foreach (var category in Categories())
            {
                foreach (var item in category.GetControls())
                {
                    if (((IFlaggable)item).GetFlag())
                        sb.AppendLine(item.GetPlainText()); 
                }
            }
            _filterSettings.Text = sb.ToString().Trim(); 
            _filterSettings.Name = this.textBoxFilterName.Text;
        };
        this.HelpRequested += (a, c) => AppState.ShowHelpForForm(this, "Modify filter");
        ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
        this.panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.textBoxFilterName.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).EndInit();
        this.linkLabelHolderPanel2.ResumeLayout(false);
        this.linkLabelHolderPanel2.PerformLayout();
        this.includeLinkLabelHolderPanel1.ResumeLayout(false);
        this.includeLinkLabelHolderPanel1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
