/*
 * Declares tag storage: creating and listing tags, finding them by trade or position, counting
 * occurrences, and linking or unlinking trades, with ITag_X_Trade rows exposing the raw
 * tag-to-trade links.
 */
namespace PriraTor.Framework.DbServices
{
    using PriraTor.Database.Extensibility.Model;
	using PriraTor.Framework.ModelExtension;
	using PriraTor.ObjectModel;

	public interface ITagDatabaseService
	{
        TagExt Create(string name);

        TagExt Ensure(string name);

        TagExt[] GetAll();

        TagExt[] GetByPositionID(long positionID);

        TagExt[] GetByTradeID(long tradeID);

        void Update(TagExt tag);

        void Delete(TagExt tag);

        int Occurences(TagExt tag);

        void AddTrade(TradeExt trade, TagExt tag);

        /// <summary>
        /// Names the tag by string rather than by TagExt.
        /// </summary>
        void AddTrade(TradeExt trade, string name);

        void RemoveTrade(TradeExt trade, TagExt tag);

        void RemoveTrades(TradeExt trade, TagExt[] tags);

		ITag_X_Trade[] GetAllTag_X_Trades();
	}
}
