using System.Windows.Forms;
using DevExpress.XtraEditors.DXErrorProvider;

/// <summary>
/// A field that must hold a number (commission, shares).
/// </summary>
public sealed class RequiredValidationRule : ValidationRule
{
    public RequiredValidationRule()
    {
        this.ErrorText = StringResources.GetVrNumber();
    }

    public override bool Validate(Control control, object value)
    {
        if (value is decimal)
            return true;
        return decimal.TryParse(value as string, out _);
    }
}
