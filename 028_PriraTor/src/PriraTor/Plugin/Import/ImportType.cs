/*
 * Declares two independent enums with default zero-based values, so Import and Success both equal
 * zero.
 */
namespace PriraTor.Plugin.Import
{
    public enum MessageCategory
    {
        Import,
        Framework,
        Trading
    }

    public enum MessageType
    {
        Success,
        Info,
        Warning,
        Critical,
        VerboseLog
    }
}
