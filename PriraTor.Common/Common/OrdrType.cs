namespace PriraTor.Common
{
    /// <summary>The kind of an order stored with a trade.</summary>
    public enum OrdrType
    {
        NotDefined = 0, Default = NotDefined,
        Stop = 1, STP = Stop,
        Target = 2, Target1 = Target, OrderTarget = Target,
        Limit = 3,
        Market = 4,
        StopLimit = 5, Stop_Limit = StopLimit,
        Buy = 6, BUY = Buy, BuyOrder = Buy,
        SellOrder = 7,
        Gtc = 8,
    }
}
