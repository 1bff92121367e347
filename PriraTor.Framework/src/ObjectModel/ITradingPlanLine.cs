/*
 * Describes one trading plan line for one open trade: the line definition it refers to and a
 * FulFilled flag, all read-only.
 */
using PriraTor.ObjectModel;
namespace PriraTor.Database.Extensibility.Model
{
    using PriraTor.Database.Extensibility.Model;
	using PriraTor.Database.Extensibility.Services;
	using PriraTor.Framework.DbServices;

    //-------------------------------------------------------------------

    public interface ITradingPlanLine 
    {
        //---------------------------------------------------------------

				bool FulFilled{get;}

				long OpenTradeID{get;}

				long TradingPlanLineDefinitionID{get;}

        //---------------------------------------------------------------
    }

    //-------------------------------------------------------------------
}
