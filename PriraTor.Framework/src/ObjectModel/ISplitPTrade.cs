/*
 * Describes a link giving a decimal share quantity of one trade to one split position, as
 * CreateSplitPTrade writes.
 */
namespace PriraTor.ObjectModel
{
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Framework.DbServices;

    //-------------------------------------------------------------------

    public interface ISplitPTrade : IEntityBase
	{
		decimal Shares { get; set; }

		long SplitPositionID { get; set; }

		long TradeID { get; set; }
	}
}
