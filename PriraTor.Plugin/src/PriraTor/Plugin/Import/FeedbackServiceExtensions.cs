// The one-argument AddStatusText plugins call (Oanda, IBHistoricalDownloaderKrts: progress; ExcelBasedImporters: lines not parsed): a status text of type Info.
namespace PriraTor.Common.Feedback
{
    public static class FeedbackServiceExtensions
    {
        public static void AddStatusText(this IFeedbackService service, string message)
        {
            service.AddStatusText(message, MessageType.Info);
        }
    }
}
