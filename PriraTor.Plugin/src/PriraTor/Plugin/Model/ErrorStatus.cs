/*
 * Lists error outcomes; Skipped and Failed are aliases sharing the values of SKIP_DATA and Error.
 */
namespace PriraTor.Plugin.Model
{
    public enum ErrorStatus
    {
        NotFound,
        RemoveCandidate,
        Error,
        Timeout,
        NoUpdate,
        Cancelled,
        SKIP_DATA,
        ErrorPermId,
        Skipped = SKIP_DATA,
        Failed = Error
    }
}
