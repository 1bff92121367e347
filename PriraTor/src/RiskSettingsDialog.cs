/*
 * Holds two pieces of the risk settings UI. A validation rule checks an edited stop or target
 * value against a price field, and the sign of a shares field picks the long or short side. A base
 * settings editor hosts a property grid, a description panel and a reset button, and it fills the
 * grid from a property bag. Assigning Entry rebuilds the bindings. Reset asks for confirmation,
 * restores defaults, clears the recorded old values and refreshes the grid, in that order.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using PriraTor.ServiceModel;
using System.ComponentModel;
using System;
using System.Windows.Forms;
using PriraTor.Common.Settings;
using PriraTor.Configuration.AppSettings;
using DevExpress.XtraVerticalGrid;

public sealed partial class PriceSharesValidationRule : DevExpress.XtraEditors.DXErrorProvider.ValidationRule
{
    private readonly TextEdit priceEdit;
    private readonly TextEdit sharesEdit;
    /// <summary>
    /// Stop selects the stop check; any other value is checked as a target.
    /// </summary>
    private readonly PriceSharesCheck demandType;

    public PriceSharesValidationRule(TextEdit price, TextEdit shares, PriceSharesCheck dtype)
    {
        // This is only the starting text. A failed check overwrites ErrorText with a side-specific
        // message, which remains after later calls.
        if (dtype == PriceSharesCheck.Stop)
            base.ErrorText = "Stop cannot be higher than price";
        else
            base.ErrorText = StringResources.GetVrNumber();
        this.priceEdit = price;
        this.sharesEdit = shares;
        this.demandType = dtype;
    }

    /// <summary>
    /// Passes whenever the price or shares text does not parse, and whenever shares is zero. The sign
    /// of shares picks the side: positive is long, negative is short.
    /// </summary>
    public override bool Validate(Control control, object value)
    {
        decimal priceValue = decimal.MinusOne;
        decimal sharesValue = 0;

        // EditValue is cast to string. A null value fails TryParse, so the check passes.
        if (decimal.TryParse((string)this.priceEdit.EditValue, out priceValue))
        {
            if (decimal.TryParse((string)this.sharesEdit.EditValue, out sharesValue))
            {
                decimal newV;

                // An unparseable value is not compared and passes.
                if (!decimal.TryParse((string)value, out newV))
                    return true;

                // On the short side a stop must be above the price. For example, with the price at
                // 50 and shares at -100, a stop of 49 fails and 51 passes.
                if (demandType == PriceSharesCheck.Stop)
                {
                    if (sharesValue > 0)
                    {
                        // Example on the long side with the price at 50: a value of 50 or more fails and
                        // 49.5 passes. Equal values fail in every branch.
                        if (newV >= priceValue)
                        {
                            base.ErrorText = "Stop cannot be higher than price for long position";
                            return false;
                        }
                    }
                    else if (sharesValue < 0)
                    {
                        if (newV <= priceValue)
                        {
                            base.ErrorText = "Stop cannot be lower than price for short position";
                            return false;
                        }
                    }
                }
                else
                {
                    // A target must be above the price when long and below it when short. For
                    // example, with the price at 50 and shares at 100, a target of 55 passes and
                    // 50 fails.
                    if (sharesValue > 0)
                    {
                        if (newV <= priceValue)
                        {
                            base.ErrorText = "Target cannot be lower than price for long position";
                            return false;
                        }
                    }
                    else if (sharesValue < 0)
                    {
                        if (newV >= priceValue)
                        {
                            base.ErrorText = "Target cannot be higher than price for short position";
                            return false;
                        }
                    }
                }

                return true;
            }
            else
                return true;
        }
        else
            return true;
    }
}

internal class SettingsEditorBase : XtraUserControl, ISettingsEntryBindable
{
    protected ISettingsEntry settingsEntry;
    /// <summary>
    /// Created in the constructor and replaceable through SetPropertyBag. The grid shows whichever
    /// bag is current when RefreshGrid runs.
    /// </summary>
    protected PropertyBag propertyBag;
    private IContainer components;
    private SimpleButton buttonReset;
    private SettingsPropertyGrid propertyGridControl1;
    private PropertyDescriptionControl propertyDescriptionControl1;

    public SettingsEditorBase()
    {
        this.InitializeComponent();
        this.propertyBag = new PropertyBag();
    }

    public ISettingsEntry Entry
    {
        get
        {
            return this.settingsEntry;
        }
        set
        {
            // Every assignment reruns InitializeDataBindings, including any overrides in derived
            // editors.
            this.settingsEntry = value;
            this.InitializeDataBindings();
        }
    }

    protected object Instance => this.settingsEntry;

    protected SettingsPropertyGrid PropertyGridControl => this.propertyGridControl1;

    /// <summary>
    /// Editors add their rows and handlers to PropertyGridControl, then call this to show them.
    /// </summary>
    protected virtual void InitializeDataBindings()
    {
        // The bag is attached to the grid before it is selected into it.
        this.propertyBag.SetGrid(this.propertyGridControl1);
        this.RefreshGrid();
    }

    protected virtual void RefreshGrid()
    {
        // The selection is cleared first, so the bag is assigned anew rather than set to the
        // object that is already selected.
        this.propertyGridControl1.SelectedObject = null;
        this.propertyGridControl1.SelectedObject = this.propertyBag;
    }

    protected PropertyBag GetPropertyBag()
    {
        return this.propertyBag;
    }

    protected void SetPropertyBag(PropertyBag bag)
    {
        this.propertyBag = bag;
    }

    protected virtual void buttonReset_Click(object sender, EventArgs e)
    {
        // Nothing changes unless the user answers yes.
        if (UiFeedbackHost.ConfirmYesNo(this))
        {
            this.Entry.SetDefault();
            // Old values are cleared after the defaults are applied and before the refresh, so the
            // grid does not show values recorded before the reset.
            this.GetPropertyBag().GetOldPropertyValues().Clear();
            this.RefreshGrid();
        }
    }

    /// <summary>
    /// An empty hook for derived editors; nothing in this class subscribes it.
    /// </summary>
    protected virtual void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Control layout is applied from the resource file under each control's name, and the
    /// description panel is linked to the grid so it can describe the grid's properties.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsEditorBase));
        this.buttonReset = new SimpleButton();
        this.propertyGridControl1 = new SettingsPropertyGrid();
        this.propertyDescriptionControl1 = new PropertyDescriptionControl();
        ((ISupportInitialize)(this.propertyGridControl1)).BeginInit();
        base.SuspendLayout();
        resources.ApplyResources(this.buttonReset, "buttonReset");
        this.buttonReset.Name = "buttonReset";
        this.buttonReset.Click += new EventHandler(this.buttonReset_Click);
        resources.ApplyResources(this.propertyGridControl1, "propertyGridControl1");
        this.propertyGridControl1.Name = "propertyGridControl1";
        this.propertyGridControl1.OptionsView.AutoScaleBands = true;
        this.propertyGridControl1.OptionsView.ShowFocusedFrame = false;
        this.propertyGridControl1.OptionsView.ShowRootCategories = false;
        resources.ApplyResources(this.propertyDescriptionControl1, "propertyDescriptionControl1");
        this.propertyDescriptionControl1.Name = "propertyDescriptionControl1";
        this.propertyDescriptionControl1.PropertyGrid = this.propertyGridControl1;
        this.propertyDescriptionControl1.TabStop = false;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        base.Controls.Add(this.propertyDescriptionControl1);
        base.Controls.Add(this.propertyGridControl1);
        base.Controls.Add(this.buttonReset);
        base.Name = "SettingsEditorBase";
        ((ISupportInitialize)(this.propertyGridControl1)).EndInit();
        base.ResumeLayout(false);
    }
}
