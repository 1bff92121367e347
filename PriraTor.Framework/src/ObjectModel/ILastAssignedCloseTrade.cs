/*
 * Describes an entity keyed by account and instrument that records the last assigned close trade.
 * Its TradeID is nullable and is the only settable member.
 */
namespace PriraTor.ObjectModel
{
    using PriraTor.Database.Extensibility.Model;
	using PriraTor.Database.Extensibility.Services;
	using PriraTor.Framework.DbServices;

    //-------------------------------------------------------------------

    public interface ILastAssignedCloseTrade : IEntityBase
    {
        //---------------------------------------------------------------

		long AccountID { get; }

		long InstrumentID { get; }

		long? TradeID { get; set; }

        //---------------------------------------------------------------
    }

    //-------------------------------------------------------------------
}
