/*
 * Modal dialog for choosing the values of a string filter from a checked list whose first item is
 * an "all" entry, followed by the given relevant values. On Load, each item whose value equals one
 * of the loader's stored items is checked. In single-selection mode the "all" entry is then
 * removed; otherwise it is checked when the loader reports changes. With multiple selection,
 * checking "all" clears the other checks, and checking or unchecking any other item clears "all".
 * After OK or Cancel closes the dialog, the caller reads the result through GetCheckedValues and
 * IsAllSelected.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed partial class PresetFilterSelectorForm : XtraForm
{
    private bool m_init;

    /// <summary>
    /// Supplies the previously selected values and the HasChanges flag; it is read only in the Load
    /// handler.
    /// </summary>
    private readonly IFlaggedList<string> m_stringFilterSelectorLoader;
    private readonly bool m_singleSelection;

    private System.ComponentModel.IContainer components;
    private DevExpress.XtraEditors.PanelControl panel2;
    private DevExpress.XtraEditors.SimpleButton buttonOk;
    private DevExpress.XtraEditors.SimpleButton buttonCancel;
    private DevExpress.XtraEditors.CheckedListBoxControl checkedListBoxControl1;

    public PresetFilterSelectorForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Items are added here and matched against the loader's values later, in Load, so the list is
    /// complete before any check state is restored. At this point index 0 is always the "all"
    /// entry, whose value is allSymbolsString.
    /// </summary>
    public PresetFilterSelectorForm(IFlaggedList<string> stringFilterSelectorLoader, bool singleSelection, IEnumerable<string> relevantValues, string allSymbolsString) : this()
    {
        m_singleSelection = singleSelection;
        m_stringFilterSelectorLoader = stringFilterSelectorLoader;

        var allItem = new DevExpress.XtraEditors.Controls.CheckedListBoxItem(allSymbolsString);

        checkedListBoxControl1.Items.Add(allItem);
        foreach(var symbol in relevantValues)
            checkedListBoxControl1.Items.Add(symbol);
    }

    private void StringFilterSelectorForm_Load(object sender, EventArgs e)
    {
        // Every item is compared with every stored value. A value listed twice in relevantValues
        // therefore gets both copies checked, and a stored value equal to allSymbolsString checks
        // the "all" entry.
        foreach (var value in m_stringFilterSelectorLoader.GetItems())
        {
            foreach (var itemObj in checkedListBoxControl1.Items)
            {
                var item = (DevExpress.XtraEditors.Controls.CheckedListBoxItem)itemObj;
                if (value == (string)(item.Value))
                {
                    item.CheckState = CheckState.Checked;
                }
            }
        }

        // The "all" entry is removed only after check states are restored, so index 0 is still
        // that entry during matching; after the removal every index shifts down by one.
        if (m_singleSelection)
        {
            checkedListBoxControl1.Items.RemoveAt(0);
        }
        else
        {
            if (m_stringFilterSelectorLoader.HasChanges())
            {
                checkedListBoxControl1.Items[0].CheckState = CheckState.Checked;
            }
        }
    }

    #region "View"

    /// <summary>
    /// Fires when an item is checked..
    /// </summary>
    /// <param name="e"></param>
    void checkedListBoxControl1_ItemCheck(DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
        // Acts only in multiple-selection mode. In single-selection mode index 0 is a real value,
        // and checking one item does not change any other.
        if (m_singleSelection == false)
        {
            //Check for the 'checked' item
            if (e.Index == 0)
            {
                if (e.State == CheckState.Checked)
                {
                    for (var i = 1; i < checkedListBoxControl1.Items.Count; i++)
                    {
                        checkedListBoxControl1.Items[i].CheckState = CheckState.Unchecked;
                    }
                }
                //Don't check for unchecked, let the items get passed
            }
            else
            {
                //Check the case where all items are checked
                if (checkedListBoxControl1.Items[0].CheckState == CheckState.Checked)
                {
                    //Uncheck the all items
                    checkedListBoxControl1.Items[0].CheckState = CheckState.Unchecked;
                }
            }
        }
    }

    #endregion

    public List<string> GetCheckedValues()
    {
        var values = new List<string>();
        for (var i = 0; i < checkedListBoxControl1.Items.Count; i++)
        {
            // Null values are skipped. A checked "all" entry adds its allSymbolsString text to the
            // result.
            if (checkedListBoxControl1.Items[i].CheckState == CheckState.Checked && checkedListBoxControl1.Items[i].Value != null)
            {
                values.Add((string)checkedListBoxControl1.Items[i].Value);
            }
        }
        return values;
    }

    public bool IsAllSelected()
    {
        // Reads index 0, which is the "all" entry only when it was not removed for single
        // selection. With an empty list this index access throws.
        return checkedListBoxControl1.Items[0].CheckState == CheckState.Checked;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// OK and Cancel set DialogResult, which closes the modal dialog, and CancelButton maps Escape
    /// to Cancel. ItemCheck is wired through a lambda that drops the sender.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PresetFilterSelectorForm));
        this.panel2 = new DevExpress.XtraEditors.PanelControl();
        this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
        this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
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
        // checkedListBoxControl1
        // 
        this.checkedListBoxControl1.CheckOnClick = true;
        resources.ApplyResources(this.checkedListBoxControl1, "checkedListBoxControl1");
        this.checkedListBoxControl1.Name = "checkedListBoxControl1";
        this.checkedListBoxControl1.ItemCheck += (s, e) => checkedListBoxControl1_ItemCheck(e);
        // 
        // PresetFilterSelectorForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        this.ControlBox = false;
        this.Controls.Add(this.checkedListBoxControl1);
        this.Controls.Add(this.panel2);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "StringFilterSelectorForm";
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.StringFilterSelectorForm_Load);
        ((System.ComponentModel.ISupportInitialize)(this.panel2)).EndInit();
        this.panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).EndInit();
        this.ResumeLayout(false);
    }
}
