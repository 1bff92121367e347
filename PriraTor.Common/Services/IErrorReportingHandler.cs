// Sends an error report to the maker's report server (PriraTor.Common.Feedback), written from its callers.
namespace PriraTor.Common.Feedback
{
    public interface IErrorReportingHandler
    {
        void SendReport(string problem, string environment, string other);
    }
}
