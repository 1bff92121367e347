// The status strings the downloader shows (its string resources are not in the tree).
namespace Stooq
{
    internal static class SR
    {
        internal static readonly string ItemsUpdated = "{0}: {1} prices updated";
        internal static readonly string FailedToUpdateTicker = "Failed to update {0}";
    }
}
