/*
 * Describes a link entity assigning a decimal share quantity of one trade to one position.
 * ITradeDatabaseService lists, updates and deletes these rows per position.
 */
namespace PriraTor.ObjectModel
{
    using PriraTor.Database.Extensibility.Model;
	using PriraTor.Database.Extensibility.Services;
	using PriraTor.Framework.DbServices;

    //-------------------------------------------------------------------

    public interface IPTrade : IEntityBase
    {
        //---------------------------------------------------------------
        
        long PositionID { get; set; }

        decimal Shares { get; set; }

        long TradeID { get; set; }

        //---------------------------------------------------------------
    }

    //-------------------------------------------------------------------
}
