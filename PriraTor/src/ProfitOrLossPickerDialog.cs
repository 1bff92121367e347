/*
 * Modal checklist dialog for choosing among profit, loss and fee. The base constructor adds one
 * item per value. The settings constructor stores a filter whose items get checked when the form
 * loads. After OK, the caller reads the checked values back with GetSelectedProfitOrLoss. The
 * dialog itself never writes to the settings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.DomainModel;

internal sealed class ProfitOrLossPickerDialog : XtraForm
{
    /// <summary>
    /// Read by the Load handler in InitializeComponent to pre-check the matching items.
    /// </summary>
    private readonly FilterSettings.ProfitOrLossFilterSettings selectedProfitOrLoss;

    public ProfitOrLossPickerDialog()
    {
        this.InitializeComponent();

        this.checkedListBoxControl1.Items.Add(new DevExpress.XtraEditors.Controls.CheckedListBoxItem(new ProfitOrLossItem(ProfitOrLoss.Profit)));
        this.checkedListBoxControl1.Items.Add(new DevExpress.XtraEditors.Controls.CheckedListBoxItem(new ProfitOrLossItem(ProfitOrLoss.Loss)));
        this.checkedListBoxControl1.Items.Add(new DevExpress.XtraEditors.Controls.CheckedListBoxItem(new ProfitOrLossItem(ProfitOrLoss.Fee)));
    }

    /// <summary>
    /// Chains to the parameterless constructor so the three items exist before the settings are
    /// stored and matched on Load.
    /// </summary>
    public ProfitOrLossPickerDialog(FilterSettings.ProfitOrLossFilterSettings profitOrLossFilterSettings) : this()
    {
        this.selectedProfitOrLoss = profitOrLossFilterSettings;
    }

    public List<ProfitOrLoss> GetSelectedProfitOrLoss()
    {
        var selected = new List<ProfitOrLoss>();
        foreach (DevExpress.XtraEditors.Controls.CheckedListBoxItem item in this.checkedListBoxControl1.Items)
        {
            // Only fully checked items count; indeterminate items are skipped.
            if (item.CheckState == CheckState.Checked)
            {
                // Results keep insertion order Profit, Loss, Fee; for example, checking Fee and
                // then Profit returns [Profit, Fee].
                selected.Add(((ProfitOrLossItem)item.Value).GetValue());
            }
        }
        return selected;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    ///     Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private DevExpress.XtraEditors.PanelControl panel2;

    private DevExpress.XtraEditors.SimpleButton buttonOk;

    private DevExpress.XtraEditors.SimpleButton buttonCancel;

    /// <summary>
    /// CheckOnClick is set in InitializeComponent, so a single click toggles an item.
    /// </summary>
    private DevExpress.XtraEditors.CheckedListBoxControl checkedListBoxControl1;

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfitOrLossPickerDialog));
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
        // 
        // ProfitOrLossSelectorForm
        // 
        this.AcceptButton = this.buttonOk;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        this.ControlBox = false;
        this.Controls.Add(this.checkedListBoxControl1);
        this.Controls.Add(this.panel2);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Name = "ProfitOrLossSelectorForm";
        this.ShowInTaskbar = false;
        this.Load += delegate
        {
            foreach (ProfitOrLoss key in this.selectedProfitOrLoss.GetItems())
            {
                foreach (DevExpress.XtraEditors.Controls.CheckedListBoxItem item in this.checkedListBoxControl1.Items)
                {
                    if (item.Value != null && ((ProfitOrLossItem)item.Value).GetValue() == key)
                    {
                        item.CheckState = CheckState.Checked;
                    }
                }
            }
        };
        ((System.ComponentModel.ISupportInitialize)(this.panel2)).EndInit();
        this.panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).EndInit();
        this.ResumeLayout(false);
    }

    #endregion Windows Form Designer generated code

    /// <summary>
    /// Wraps an enum value so the list shows its display string through ToString, while GetValue
    /// hands back the raw value for comparison and results.
    /// </summary>
    private sealed class ProfitOrLossItem 
    {
        private ProfitOrLoss profitOrLoss;

        public ProfitOrLossItem(ProfitOrLoss profitOrLoss)
        {
            this.SetValue(profitOrLoss);
        }

        public ProfitOrLoss GetValue()
        {
            return this.profitOrLoss;
        }

        private void SetValue(ProfitOrLoss value)
        {
            this.profitOrLoss = value;
        }

        public override string ToString()
        {
            return EnumDisplay.ToDisplayString(this.GetValue());
        }
    }
}
