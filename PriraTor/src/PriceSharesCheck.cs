public sealed partial class PriceSharesValidationRule
{
    /// <summary>
    /// Which level the rule checks against the price: the stop or the target.
    /// </summary>
    public enum PriceSharesCheck
    {
        Stop,
        Target
    }
}
