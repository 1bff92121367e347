// The strings of the OANDA plugins (their string resources are not in the tree).
namespace Oanda
{
    internal static class SR
    {
        internal static readonly string AT_Live = "Live";
        internal static readonly string AT_Demo = "Demo (practice)";
        internal static readonly string AuthorizationFailed = "Authorization failed.";
        internal static readonly string CheckToken = "Access denied: please check the access token in the setup.";
        internal static readonly string FailedToUpdateTicker = "Failed to update {0}";
        internal static readonly string UnableToParseTime = "Unable to parse time: {0}";
    }
}
