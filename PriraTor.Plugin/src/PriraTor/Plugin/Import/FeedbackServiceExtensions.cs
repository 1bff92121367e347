// The one-argument AddStatusText plugins call (017, 014: progress; 011: lines not parsed): a status text of type Info.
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
