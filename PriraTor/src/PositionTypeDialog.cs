/*
 * Runs a modal checklist in which the user picks instrument types for one position-type filter,
 * with an optional leading "all" entry. The two-argument constructor fills the list. The Load
 * handler, wired in InitializeComponent, then checks each entry whose type the filter holds and,
 * outside gauge mode, checks "all" when the filter reports it. While the dialog is open, the
 * ItemCheck handler keeps "all" and the types exclusive, and _internalChange stops it from
 * handling its own clearing loop. After OK, the caller reads IsAllChecked and
 * GetSelectedInstrumentTypes and writes them back; the dialog itself only reads the filter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PriraTor.Common;
using static PriraTor.DomainModel.FilterSettings;

/// <summary>
/// Selection dialog for instrument types. Outside gauge mode, an "all" entry sits before the type
/// entries.
/// </summary>
internal sealed class PositionTypeDialog : DevExpress.XtraEditors.XtraForm
{
    /// <summary>
    /// True only while the handler is clearing the type entries, so any ItemCheck raised by that
    /// loop is ignored instead of being handled again.
    /// </summary>
    private bool _internalChange = false;
    /// <summary>
    /// Stays null when the parameterless constructor is used, and Load dereferences it.
    /// </summary>
    private readonly PositionTypeFilterSettings _filter = null;
    /// <summary>
    /// Decides whether index 0 is "all" or the first type entry, which shifts every index-based
    /// check in the handler and in IsAllChecked.
    /// </summary>
    private readonly bool _isForGauges = false;
    /// <summary>
    /// Wraps an instrument type so the list shows its display text through ToString while the enum
    /// value can still be read back.
    /// </summary>
    private sealed class InstrumentTypeItem
    {
        public InstrumentTypeItem(InstrumentType type)
        {
            TradeType = type;
        }
        public InstrumentType GetInstrumentType() { return TradeType; }
        private void SetInstrType(InstrumentType type) { TradeType = type; }

        public override string ToString()
        {
            return EnumDisplay.ToDisplayString(GetInstrumentType());
        }

        private InstrumentType TradeType;
    }

    /// <summary>
    /// Builds the controls and wires the Load and ItemCheck handlers, but adds no items.
    /// </summary>
    public PositionTypeDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The filter must be non-null, because Load reads its items and its "all" flag.
    /// </summary>
    public PositionTypeDialog(PositionTypeFilterSettings filter, bool isForGauges) 
        : this()
    {
        _filter = filter;
        _isForGauges = isForGauges;

        // Index 0 holds the "all" entry only when not for gauges. The ItemCheck handler, Load and
        // IsAllChecked all read index 0.
        if (!_isForGauges) checkedListBoxControl1.Items.Add(new DevExpress.XtraEditors.Controls.CheckedListBoxItem(StringResources.GetPsAllAssetCategories()));
        // The order of these adds is the order GetSelectedInstrumentTypes returns, for example
        // Stock before Bond.
        checkedListBoxControl1.Items.Add(new DevExpress.XtraEditors.Controls.CheckedListBoxItem(new InstrumentTypeItem(InstrumentType.Stock)));
        checkedListBoxControl1.Items.Add(new DevExpress.XtraEditors.Controls.CheckedListBoxItem(new InstrumentTypeItem(InstrumentType.Option)));
        checkedListBoxControl1.Items.Add(new DevExpress.XtraEditors.Controls.CheckedListBoxItem(new InstrumentTypeItem(InstrumentType.Future)));
        checkedListBoxControl1.Items.Add(new DevExpress.XtraEditors.Controls.CheckedListBoxItem(new InstrumentTypeItem(InstrumentType.FxSpot)));
        checkedListBoxControl1.Items.Add(new DevExpress.XtraEditors.Controls.CheckedListBoxItem(new InstrumentTypeItem(InstrumentType.IndexOption)));
        checkedListBoxControl1.Items.Add(new DevExpress.XtraEditors.Controls.CheckedListBoxItem(new InstrumentTypeItem(InstrumentType.Bond)));
        checkedListBoxControl1.Items.Add(new DevExpress.XtraEditors.Controls.CheckedListBoxItem(new InstrumentTypeItem(InstrumentType.Warrant)));
    }

    /// <summary>
    /// Outside gauge mode, "all" and the individual types are kept mutually exclusive. Checking
    /// "all" clears every type, and changing any type clears "all".
    /// </summary>
    private void checkedListBoxControl1_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
        if (!_isForGauges && !_internalChange)
        {
            // Unchecking "all" needs no action, so the types stay as they are.
            if (e.Index == 0)
            {
                if (e.State == System.Windows.Forms.CheckState.Checked)
                {
                    _internalChange = true;
                    try
                    {
                        // Starts at 1 so the entry the user just checked stays checked.
                        for (int i = 1; i < checkedListBoxControl1.Items.Count; i++)
                        {
                            checkedListBoxControl1.Items[i].CheckState = System.Windows.Forms.CheckState.Unchecked;
                        }
                    }
                    finally
                    {
                        // Reset in finally so an exception in the loop cannot leave the handler
                        // disabled.
                        _internalChange = false;
                    }
                }
            }
            else if (checkedListBoxControl1.Items[0].CheckState == System.Windows.Forms.CheckState.Checked)
            {
                // Any change to a type, checking or unchecking, clears "all". For example, with
                // "all" checked, clicking Option unchecks "all", and Option takes its new state.
                checkedListBoxControl1.Items[0].CheckState = System.Windows.Forms.CheckState.Unchecked;
            }
        }
    }

    /// <summary>
    /// Returns only the checked type entries, in list order, and an empty list if none are checked.
    /// The "all" state is read separately through IsAllChecked.
    /// </summary>
    public List<InstrumentType> GetSelectedInstrumentTypes()
    {
        DevExpress.XtraEditors.Controls.CheckedListBoxItem checkedItem = null;
        List<InstrumentType> types = new List<InstrumentType>();

        foreach (DevExpress.XtraEditors.Controls.CheckedListBoxItem item in checkedListBoxControl1.Items)
        {
            // The "all" entry holds a plain string rather than an InstrumentTypeItem, so it is
            // skipped here.
            if (!(item.Value is InstrumentTypeItem)) continue;

            checkedItem = item;

            if (checkedItem.CheckState == System.Windows.Forms.CheckState.Checked)
            {
                // The cast is safe because the type test above let only wrapped types through.
                types.Add(((InstrumentTypeItem)checkedItem.Value).GetInstrumentType());
            }
        }
        return types;
    }

    public bool IsAllChecked()
    {
        // Reads whatever entry sits at index 0, which the constructor makes "all" only when not
        // for gauges.
        return checkedListBoxControl1.Items[0].CheckState == System.Windows.Forms.CheckState.Checked;
    }

    protected override void Dispose(bool disposing)
    {
        // components owns imageList, which was created with that container, so disposing the
        // container also releases the image list.
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Liga o componente em forma (realiza-se ligações de eventos, atribuição de resources...)
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PositionTypeDialog));
        this.panel2 = new DevExpress.XtraEditors.PanelControl();
        this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
        this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
        this.imageList = new System.Windows.Forms.ImageList(this.components);
        this.checkedListBoxControl1 = new DevExpress.XtraEditors.CheckedListBoxControl();
        ((System.ComponentModel.ISupportInitialize)(this.panel2)).BeginInit();
        this.panel2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).BeginInit();
        this.SuspendLayout();
        // 
        // panel2
        // 
        this.panel2.Controls.Add(this.buttonOk);
        this.panel2.Controls.Add(this.buttonCancel);
        resources.ApplyResources(this.panel2, "panel2");
        this.panel2.Name = "panel2";
        // 
        // buttonOk
        // 
        resources.ApplyResources(this.buttonOk, "buttonOk");
        this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.buttonOk.Name = "buttonOk";
        // 
        // buttonCancel
        // 
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";
        // 
        // imageList
        // 
        this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
        resources.ApplyResources(this.imageList, "imageList");
        this.imageList.TransparentColor = System.Drawing.Color.Transparent;
        // 
        // checkedListBoxControl1
        // 
        this.checkedListBoxControl1.CheckOnClick = true;
        resources.ApplyResources(this.checkedListBoxControl1, "checkedListBoxControl1");
        this.checkedListBoxControl1.Name = "checkedListBoxControl1";
        this.checkedListBoxControl1.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(this.checkedListBoxControl1_ItemCheck);
        // 
        // PositionTypeDialog
        // 
        this.AcceptButton = this.buttonOk;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        this.ControlBox = false;
        this.Controls.Add(this.checkedListBoxControl1);
        this.Controls.Add(this.panel2);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Name = "PositionTypeSelectorForm";
        this.ShowInTaskbar = false;
        this.Load += delegate
        {
            foreach (InstrumentType tmpType in _filter.GetItems())
            {
                foreach (DevExpress.XtraEditors.Controls.CheckedListBoxItem item in checkedListBoxControl1.Items)
                {
                    if (!(item.Value is InstrumentTypeItem)) continue;
                    if (tmpType == ((InstrumentTypeItem)item.Value).GetInstrumentType()) item.CheckState = CheckState.Checked;
                }
            }
            if (!_isForGauges)
            {
                if (_filter.IsAll())
                {
                    checkedListBoxControl1.Items[0].CheckState = System.Windows.Forms.CheckState.Checked;
                }
            }
        };
        ((System.ComponentModel.ISupportInitialize)(this.panel2)).EndInit();
        this.panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).EndInit();
        this.ResumeLayout(false);
    }
    private DevExpress.XtraEditors.PanelControl panel2;
    private DevExpress.XtraEditors.SimpleButton buttonOk;
    private DevExpress.XtraEditors.SimpleButton buttonCancel;
    private System.Windows.Forms.ImageList imageList;
    private System.ComponentModel.IContainer components;
    private DevExpress.XtraEditors.CheckedListBoxControl checkedListBoxControl1;
    
}
