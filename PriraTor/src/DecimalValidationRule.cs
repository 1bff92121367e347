/*
 * A DevExpress validation rule that accepts an editor value only when its text parses as a decimal
 * that is zero or below.
 */
using PriraTor;

public sealed class DecimalValidationRule : DevExpress.XtraEditors.DXErrorProvider.ValidationRule
{
    public DecimalValidationRule()
    {
        ErrorText = StringResources.GetVrNegativeValue();
    }

    public override bool Validate(System.Windows.Forms.Control control, object value)
    {
        // A null value fails parsing and is rejected, while a value that is not a string makes
        // this cast throw.
        string text = (string)value;
        decimal number;
        bool valid = decimal.TryParse(text, out number);
        if (valid)
        {
            valid = number <= decimal.Zero;
        }
        return valid;
    }
}
