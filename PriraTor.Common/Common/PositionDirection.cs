namespace PriraTor.Common
{
    /// <summary>Whether a position is long, short or made of several legs.</summary>
    public enum PositionDirection
    {
        Undefined = 0, Unknown = Undefined, None = Undefined, FlatPosn = Undefined,
        Long = 1, LongPosn = Long,
        Short = 2, ShortPosn = Short,
        Spread = 3, ComplexPosition = Spread,
        Straddle = 4,
        Both = 5,
    }
}
