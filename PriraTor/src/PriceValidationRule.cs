using System.Windows.Forms;
using DevExpress.XtraEditors.DXErrorProvider;

public sealed class PriceValidationRule : ValidationRule
{
    public PriceValidationRule()
    {
        this.ErrorText = StringResources.GetVrPositiveValue();
    }

    /// <summary>
    /// Decimal values must be zero or more; strings must parse as a decimal in the current culture and be
    /// zero or more.
    /// </summary>
    public override bool Validate(Control control, object value)
    {
        bool isValid;
        if (value is decimal)
        {
            isValid = (decimal) value >= 0;
        }
        else
        {
            var str = (string) value;
            isValid = decimal.TryParse(str, out var valDecimal) &&
                      valDecimal >= 0;
        }

        return isValid;
    }
}
