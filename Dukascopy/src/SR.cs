// The status strings of the Dukascopy importers (their string resources are not in the tree).
namespace Dukascopy
{
    /// <summary>
    /// Each member is a fixed English text. The ones containing {0} or {1} are composite format
    /// strings, and string.Format fills their placeholders with its arguments in order.
    /// </summary>
    internal static class SR
    {
        internal static readonly string InvalidLink = "The link is not a valid Dukascopy report link.";
        /// <summary>
        /// One placeholder: string.Format(NetworkError, "timeout") gives "Network error: timeout".
        /// </summary>
        internal static readonly string NetworkError = "Network error: {0}";
        internal static readonly string DownloadingPortfolioStatement = "Downloading portfolio statement...";
        internal static readonly string DownloadingPositionsStatement = "Downloading positions statement...";
        internal static readonly string DownloadingTradeLog = "Downloading trade log...";
        internal static readonly string UnableToParsePortfolioStatement = "Unable to parse the portfolio statement.";
        internal static readonly string UnableToParseBalanceChange = "Unable to parse balance change: {0}";
        internal static readonly string UnableToParseBalanceField = "Unable to parse balance: {0}";
        internal static readonly string UnableToParseDate = "Unable to parse date: {0}";
        internal static readonly string UnableToParseDateTime = "Unable to parse date and time: {0}";
        internal static readonly string UnableToParseCurrency = "Unable to parse currency: {0}";
        internal static readonly string UnableToParsePrice = "Unable to parse price: {0}";
        /// <summary>
        /// Two placeholders: {0} names the field and {1} follows the colon. For example,
        /// string.Format(UnableToParseField, "quantity", "abc") gives "Unable to parse quantity:
        /// abc".
        /// </summary>
        internal static readonly string UnableToParseField = "Unable to parse {0}: {1}";
        /// <summary>
        /// {0} stands before "conversion rate" and {1} after "for", so swapping the arguments swaps
        /// them in the text.
        /// </summary>
        internal static readonly string UnableToFindConversionRate = "Unable to find the {0} conversion rate for {1}";
    }
}
