// Own missing code, written from its callers: the string resources of the MT4 plugins (SR.resx beside it).
using System.Resources;

namespace MetaTrader4
{
    /// <summary>
    /// Each property looks up its text in this assembly's MetaTrader4.SR resources on every read,
    /// using the current UI culture. A key that is not found gives null.
    /// </summary>
    internal static class SR
    {
        /// <summary>
        /// The base name must match the embedded resource's namespace-qualified name; otherwise
        /// GetString throws MissingManifestResourceException.
        /// </summary>
        internal static readonly ResourceManager ResourceManager = new ResourceManager("MetaTrader4.SR", typeof(SR).Assembly);
        /// <summary>
        /// Because the text is fetched on each read rather than stored, a changed UI culture shows
        /// up the next time the property is read.
        /// </summary>
        internal static string ErrorDuringParsingSummary => ResourceManager.GetString("ErrorDuringParsingSummary");
        internal static string ErrorMessage => ResourceManager.GetString("ErrorMessage");
        internal static string FailedToUpdateTicker => ResourceManager.GetString("FailedToUpdateTicker");
        internal static string FirstAvailableDate => ResourceManager.GetString("FirstAvailableDate");
        internal static string ItemsUpdated => ResourceManager.GetString("ItemsUpdated");
        internal static string Message => ResourceManager.GetString("Message");
        internal static string RunSetupFirst => ResourceManager.GetString("RunSetupFirst");
        internal static string UnableToConnect => ResourceManager.GetString("UnableToConnect");
        internal static string UnableToDownloadData => ResourceManager.GetString("UnableToDownloadData");
        internal static string UnableToParseLine => ResourceManager.GetString("UnableToParseLine");
        internal static string UnknownTicker => ResourceManager.GetString("UnknownTicker");
    }
}
