/*
 * Declares two independent enums with default zero-based values, so Import and Success both equal
 * zero.
 */
namespace PriraTor.Common.Feedback
{
    public enum MessageCategory
    {
        Import,
        Framework,
        Trading,
        Default,
        General,
        Helpful
    }

    public enum MessageType
    {
        Success,
        Info,
        Warning,
        Critical,
        VerboseLog,
        // The spellings the other parts use, each a member of the value it means.
        SUCCESS = Success,
        Information = Info, Informational = Info, INFORMATION = Info, INFO = Info, Inf = Info, Normal = Info, Message = Info, Note = Info,
        WARNING = Warning, warning = Warning, Warn = Warning,
        Verbose = VerboseLog, Debug = VerboseLog, Dbg = VerboseLog, Trace = VerboseLog, Log = VerboseLog,
        Error, ERROR = Error, error = Error, Err = Error,
        None,
        Alert,
        Progress,
        Status,
        Special,
        Question,
        Corrupted
    }
}
