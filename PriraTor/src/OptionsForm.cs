/// <summary>
/// Provides the user interface for editing a forex group's settings.
/// </summary>
/// <seealso cref="DevExpress.XtraEditors.XtraForm" />
public sealed partial class OptionsForm
    : DevExpress.XtraEditors.XtraForm
{
    private System.ComponentModel.IContainer components;
    private DevExpress.XtraEditors.PanelControl headerPanel;
    private DevExpress.XtraEditors.LabelControl headerLabel;
    private DevExpress.XtraEditors.PanelControl buttonPanel;
    private DevExpress.XtraEditors.SimpleButton okButton;
    private DevExpress.XtraEditors.SimpleButton cancelButton;
    private DevExpress.XtraLayout.LayoutControl layoutControl;
    private DevExpress.XtraEditors.TextEdit firstValueTextEdit;
    private DevExpress.XtraEditors.TextEdit secondValueTextEdit;
    private DevExpress.XtraLayout.LayoutControlGroup rootLayoutGroup;
    private DevExpress.XtraLayout.LayoutControlItem firstValueLayoutItem;
    private DevExpress.XtraLayout.LayoutControlItem sortingMethodLayoutItem;
    private DevExpress.XtraEditors.CheckEdit firstOptionCheckEdit;
    private DevExpress.XtraEditors.CheckEdit secondOptionCheckEdit;
    private CurrencyFlagComboBox currencyFlagComboBox;
    private DevExpress.XtraLayout.LayoutControlGroup advancedLayoutGroup;
    private DevExpress.XtraLayout.LayoutControlItem optionLayoutItem1;
    private DevExpress.XtraLayout.LayoutControlItem optionLayoutItem2;
    private DevExpress.XtraLayout.LayoutControlItem optionLayoutItem3;
    private DevExpress.XtraEditors.ComboBoxEdit sortingMethodComboBox;
    private DevExpress.XtraLayout.LayoutControlItem thirdValueLayoutItem;
    private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider validationProvider;
    private DevExpress.XtraEditors.CheckEdit thirdOptionCheckEdit;
    private DevExpress.XtraLayout.LayoutControlItem secondValueLayoutItem;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;

    /// <summary>Initializes a new instance of the <see cref="OptionsForm"/> class.</summary>
    public OptionsForm()
    {
        this.InitializeComponent();

        // Only these two methods are offered; GetSortingMethod casts EditValue straight to the
        // enum, so the list must hold enum values, not strings.
        this.sortingMethodComboBox.Properties.Items.Add(
            PriraTor.Database.Extensibility.Enums.ForexPositionSortingMethod.ById);
        this.sortingMethodComboBox.Properties.Items.Add(
            PriraTor.Database.Extensibility.Enums.ForexPositionSortingMethod.ByTime);

        // Without a default, EditValue would stay null and GetSortingMethod would throw on the
        // unboxing cast.
        this.sortingMethodComboBox.EditValue =
            PriraTor.Database.Extensibility.Enums.ForexPositionSortingMethod.ById;

        // Validation runs once after setup so the confirm button starts in the right state before
        // any edit event fires.
        this.okButton.Enabled = this.validationProvider.Validate();
    }

    /// <summary>Gets the value of the first text field.</summary>
    /// <returns>The text of the first field.</returns>
    public string GetFirstValue()
    {
        // A direct cast, so this returns null while the field is empty and throws if EditValue
        // holds a non-string value.
        return (string)this.firstValueTextEdit.EditValue;
    }

    /// <summary>Sets the value of the first text field.</summary>
    /// <param name="value">The text to set.</param>
    public void SetFirstValue(string value)
    {
        this.firstValueTextEdit.EditValue = value;
    }

    /// <summary>Gets the value of the second text field.</summary>
    /// <returns>The text of the second field.</returns>
    public string GetSecondValue()
    {
        return (string)this.secondValueTextEdit.EditValue;
    }

    /// <summary>Sets the value of the second text field.</summary>
    /// <param name="value">The text to set.</param>
    public void SetSecondValue(string value)
    {
        this.secondValueTextEdit.EditValue = value;
    }

    /// <summary>Gets the sorting method.</summary>
    /// <returns>
    /// One value from the <see cref="PriraTor.Database.Extensibility.Enums.ForexPositionSortingMethod"/> enumeration.
    /// </returns>
    public PriraTor.Database.Extensibility.Enums.ForexPositionSortingMethod GetSortingMethod()
    {
        // Throws if EditValue is null or not a boxed ForexPositionSortingMethod, for example after
        // a caller sets a plain string.
        return (PriraTor.Database.Extensibility.Enums.ForexPositionSortingMethod)this.sortingMethodComboBox.EditValue;
    }

    /// <summary>Sets the sorting method to the specified value.</summary>
    /// <param name="sortingMethod">The sorting method to set.</param>
    public void SetSortingMethod(
        PriraTor.Database.Extensibility.Enums.ForexPositionSortingMethod sortingMethod)
    {
        this.sortingMethodComboBox.EditValue = sortingMethod;
    }

    /// <summary>Gets the value selected in the flag selector.</summary>
    /// <returns>The selected value.</returns>
    public string GetThirdValue()
    {
        // Returns null when nothing is selected in the flag selector.
        return (string)this.currencyFlagComboBox.EditValue;
    }

    /// <summary>Sets the value selected in the flag selector.</summary>
    /// <param name="value">The value to select.</param>
    public void SetThirdValue(string value)
    {
        this.currencyFlagComboBox.EditValue = value;
    }

    /// <summary>Gets a value indicating whether the second option is checked.</summary>
    /// <returns>True if the second option is checked else false.</returns>
    public bool GetSecondOption()
    {
        return this.secondOptionCheckEdit.Checked;
    }

    /// <summary>Sets the second option; checking it clears the first option.</summary>
    /// <param name="value">True to check the second option else false.</param>
    public void SetSecondOption(bool value)
    {
        // The first and second options exclude each other. The mutual call cannot recurse without
        // end, because SetFirstOption(false) does not call back.
        if(value)
        {
            this.SetFirstOption(false);
        }

        // Set after clearing the other option, so the two are never checked together once this
        // method returns.
        this.secondOptionCheckEdit.Checked = value;
    }

    /// <summary>Gets a value indicating whether the first option is checked.</summary>
    /// <returns>True if the first option is checked else false.</returns>
    public bool GetFirstOption()
    {
        return this.firstOptionCheckEdit.Checked;
    }

    /// <summary>Sets the first option; checking it clears the second option.</summary>
    /// <param name="value">True to check the first option else false.</param>
    public void SetFirstOption(bool value)
    {
        // Mirrors SetSecondOption: checking this option clears the second one, and passing false
        // leaves the second one as it is.
        if(value)
        {
            this.SetSecondOption(false);
        }

        this.firstOptionCheckEdit.Checked = value;
    }

    /// <summary>Gets a value indicating whether the third option is checked.</summary>
    /// <returns>True if the third option is checked else false.</returns>
    public bool GetThirdOption()
    {
        return this.thirdOptionCheckEdit.Checked;
    }

    /// <summary>Sets the third option.</summary>
    /// <param name="value">True to check the third option else false.</param>
    public void SetThirdOption(bool value)
    {
        // The third option is independent and touches neither of the other two.
        this.thirdOptionCheckEdit.Checked = value;
    }

    /// <summary>
    /// Shared handler for edit changes. It revalidates all fields on each change, so the confirm
    /// button is enabled only while every rule in the validation provider passes.
    /// </summary>
    private void OnEditValueChanged(object sender, System.EventArgs e)
    {
        this.okButton.Enabled = this.validationProvider.Validate();
    }

    protected override void Dispose(bool disposing)
    {
        // The designer container exists only if components were added to it, so it can be null
        // here.
        if(disposing && (this.components != null))
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }
}
