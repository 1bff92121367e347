/*
 * Describes one read-only link between a tag ID and a trade ID, as returned by
 * ITagDatabaseService.GetAllTag_X_Trades.
 */
namespace PriraTor.ObjectModel
{
    //-------------------------------------------------------------------

    public interface ITag_X_Trade
    {
        //---------------------------------------------------------------

        long TagID { get; }

        long TradeID { get; }

        //---------------------------------------------------------------
    }

    //-------------------------------------------------------------------
}
