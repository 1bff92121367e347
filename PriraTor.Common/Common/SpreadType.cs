/*
 * Names the option strategy recognised for a complex position. None has several spellings that
 * share 0, and numbers are fixed only up to Custom.
 */
namespace PriraTor.Common
{
    /// <summary>The option strategy a complex position was recognised as.</summary>
    public enum SpreadType
    {
        None = 0, NoSpread = None, NotApplicable = None, SingleAsset = None, Normal = None, Regular = None,
        Unknown = 1,
        NotAssigned = 2,
        Custom = 3, Combo = Custom,
        /// <summary>
        /// From here on the members have no explicit numbers, so each is the previous one plus one:
        /// CoveredCall is 4, Collar 5, Hedge 6. Adding or moving a name shifts every stored value
        /// after it.
        /// </summary>
        CoveredCall, Collar, Hedge, CalendarSpread, BoxSpread,
        BullCallSpread, BullPutSpread, BearCallSpread, BearPutSpread,
        HorizontalBullCallSpread, HorizontalBullPutSpread, HorizontalBearCallSpread, HorizontalBearPutSpread,
        DiagonalBullCallSpread, DiagonalBullPutSpread, DiagonalBearCallSpread, DiagonalBearPutSpread,
        LongStraddle, ShortStraddle, LongStrangle, ShortStrangle,
        LongCallButterfly, LongPutButterfly, LongCallCondor, LongPutCondor,
        IronCondor, ReverseIronCondor,
    }
}
