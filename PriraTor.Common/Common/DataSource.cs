namespace PriraTor.Common
{
    /// <summary>Where a price bar came from.</summary>
    public enum DataSource
    {
        Unknown = 0,
        Online = 1, Remote = Online,
        Offline = 2, Cache = Offline, Historical = Offline,
        IB = 3,
    }
}
