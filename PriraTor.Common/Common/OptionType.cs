namespace PriraTor.Common
{
    /// <summary>The right of an option; instruments that are no option carry None.</summary>
    public enum OptionType
    {
        None = 0, NONE = None, NotAnOption = None, NoOption = None, NotApplicable = None, NA = None, Underlying = None,
        Unknown = None, Undefined = None,
        Call = 1, CALL = Call, Buy = Call,
        Put = 2, PUT = Put, Sell = Put,
    }
}
