/*
 * Manages tags and the links that attach them to trades, converting stored tag records into TagExt
 * through the mapper. Reads go straight to the stored records each time. The two concurrent
 * dictionaries form a cache. EnsureCache fills it only when both dictionaries are empty, and
 * ClearCache empties both, so a cleared cache is rebuilt in full on the next fill.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using Tag = PriraTor.ObjectModel.Tag;

namespace PriraTor.Framework.DbServices
{
    public class TagDatabaseService : ITagDatabaseService
    {
        private readonly IAutoMapperService autoMapper;
        /// <summary>
        /// Holds cached tags keyed by tag ID.
        /// </summary>
        private readonly ConcurrentDictionary<long, TagExt> tagCache = new ConcurrentDictionary<long, TagExt>();
        /// <summary>
        /// Maps a trade ID to the IDs of all tags linked to it.
        /// </summary>
        private readonly ConcurrentDictionary<long, long[]> tradeCache = new ConcurrentDictionary<long, long[]>();

        public TagDatabaseService(IAutoMapperService autoMapper)
        {
            this.autoMapper = autoMapper;
        }

        public TagExt Create(string name) => autoMapper.Map<PriraTor.ObjectModel.Tag, TagExt>(PriraTor.ObjectModel.Tag.Create(name));

        public TagExt Ensure(string name) => autoMapper.Map<PriraTor.ObjectModel.Tag, TagExt>(PriraTor.ObjectModel.Tag.Ensure(name));

        public void Update(TagExt tag)
        {
            // Only the ID and name are written back.
            Tag.Update(tag.ID, tag.Name);
        }

        public TagExt[] GetAll() => autoMapper.MapEnumerable<PriraTor.ObjectModel.Tag, TagExt>(PriraTor.ObjectModel.Tag.GetAll()).ToArray();

        public ITag_X_Trade[] GetAllTag_X_Trades() => Tag_X_Trade.GetAll();
        public TagExt[] GetByTradeID(long tradeID) => autoMapper.MapEnumerable<PriraTor.ObjectModel.Tag, TagExt>(PriraTor.ObjectModel.Tag.GetByTradeID(tradeID)).ToArray();
        public TagExt[] GetByPositionID(long positionID) => autoMapper.MapEnumerable<PriraTor.ObjectModel.Tag, TagExt>(PriraTor.ObjectModel.Tag.GetByPositionID(positionID)).ToArray();
        public void Delete(TagExt tag) => PriraTor.ObjectModel.Tag.Delete(tag.ID);

        /// <summary>
        /// Counts the link rows for this tag, which gives the number of trades carrying it.
        /// </summary>
        public int Occurences(TagExt tag) => Tag_X_Trade.GetByTagID(tag.ID).Count();

        public void AddTrade(TradeExt trade, TagExt tag) => PriraTor.ObjectModel.Tag.AddTrade(trade.ID, tag.ID);

        /// <summary>
        /// Looks up the tag by name, or creates it if it does not exist, before linking it, so the
        /// caller needs no tag object. The stored tag is used without mapping.
        /// </summary>
        public void AddTrade(TradeExt trade, string name)
        {
            var tag = PriraTor.ObjectModel.Tag.Ensure(name);
            PriraTor.ObjectModel.Tag.AddTrade(trade.ID, tag.ID);
        }

        public void RemoveTrade(TradeExt trade, TagExt tag) => PriraTor.ObjectModel.Tag.RemoveTrade(trade.ID, tag.ID);

        /// <summary>
        /// Unlinks each tag in turn. An empty array changes nothing.
        /// </summary>
        public void RemoveTrades(TradeExt trade, TagExt[] tags)
        {
            foreach (TagExt tag in tags)
                PriraTor.ObjectModel.Tag.RemoveTrade(trade.ID, tag.ID);
        }

        private void ClearCache()
        {
            tagCache.Clear();
            tradeCache.Clear();
        }

        private void EnsureCache()
        {
            // Both dictionaries must be empty, so a partly filled cache is never topped up.
            if (tradeCache.Count == 0 && tagCache.Count == 0)
            {
                foreach (var tag in autoMapper.MapEnumerable<PriraTor.ObjectModel.Tag, TagExt>(PriraTor.ObjectModel.Tag.GetAll()).ToArray())
                {
                    tagCache.TryAdd(tag.ID, tag);
                }

                // Grouping by trade means a trade with three link rows becomes one entry holding
                // three tag IDs.
                foreach (var trade_x_tag in Tag_X_Trade.GetAll().GroupBy(e => e.TradeID))
                {
                    tradeCache.TryAdd(trade_x_tag.Key, trade_x_tag.Select(e => e.TagID).ToArray());
                }
            }
        }
    }
}
