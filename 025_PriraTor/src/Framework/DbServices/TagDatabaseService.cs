/*
 * Serves tags to the framework by calling the static Tag, Tag_X_Trade and Trade object-model
 * methods and mapping each returned Tag to a TagExt through the injected IAutoMapperService. Reads
 * map the whole result set and return it as an array. Writes pass only IDs and names to the object
 * model, so the other fields of a TagExt are ignored on Update and Delete. Trade links are made
 * and broken one trade ID and tag ID pair at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class TagDatabaseService: ITagDatabaseService
    {
        #region FIELDS
        private readonly IAutoMapperService _AutoMapper;

        private readonly ConcurrentDictionary<long, TagExt> _TagCache = new ConcurrentDictionary<long, TagExt>();
        private readonly ConcurrentDictionary<long, long[]> _TagXCache = new ConcurrentDictionary<long, long[]>();
        #endregion

        #region CTORS
        public TagDatabaseService(IAutoMapperService autoMapper)
        {
            _AutoMapper = autoMapper;
        }
        #endregion

        #region ACCESSOR
        #endregion

        #region INTERFACE


        public TagExt Create(string name)
        {
            // Create and Ensure both map the object-model result at once, so the caller gets a
            // TagExt rather than the Tag.
            return _AutoMapper.Map<Tag, TagExt>(Tag.Create(name));
        }

        public TagExt Ensure(string name)
        {
            return _AutoMapper.Map<Tag, TagExt>(Tag.Ensure(name));
        }

        public void Update(TagExt tag)
        {
            Tag.Update(tag.ID, tag.Name);
        }

        public TagExt[] GetAll()
        {
            return _AutoMapper.MapEnumerable<Tag, TagExt>(Tag.GetAll()).ToArray();
        }

        public ITag_X_Trade[] GetAllTag_X_Trades()
        {
            // Returns the object-model link rows as they are, with no mapping to extension types.
            return Tag_X_Trade.GetAll();
        }

        public TagExt[] GetByTradeID(long tradeID)
        {
            return _AutoMapper.MapEnumerable<Tag, TagExt>(Tag.GetByTradeID(tradeID)).ToArray();
        }

        public TagExt[] GetByPositionID(long positionID)
        {
            return _AutoMapper.MapEnumerable<Tag, TagExt>(Tag.GetByPositionID(positionID)).ToArray();
        }

        public void Delete(TagExt tag)
        {
            Tag.Delete(tag.ID);
        }

        public int Occurences(TagExt tag)
        {
            // Counts every trade that Trade.GetByTagID returns, with no fake-trade filter, unlike
            // TradeDatabaseService.GetByTagID.
            return Trade.GetByTagID(tag.ID).Count();
        }

        public void AddTrade(TradeExt trade, TagExt tag)
        {
            Tag.AddTrade(trade.ID, tag.ID);
        }

        public void AddTrade(TradeExt trade, string name)
        {
            // The tag is taken from Tag.Ensure and not mapped, since only its ID is needed for the
            // link.
            var tag = Tag.Ensure(name);
            Tag.AddTrade(trade.ID, tag.ID);
        }

        public void RemoveTrade(TradeExt trade, TagExt tag)
        {
            Tag.RemoveTrade(trade.ID, tag.ID);
        }

        public void RemoveTrades(TradeExt trade, TagExt[] tags)
        {
            // Each tag is unlinked in its own call, so an empty array removes nothing and a null
            // array throws when the foreach starts.
            foreach (var tag in tags)
                Tag.RemoveTrade(trade.ID, tag.ID);
        }
        #endregion

        #region HELPERS
        private void ClearCaches()
        {
            _TagCache.Clear();
            _TagXCache.Clear();
        }

        private void LoadCache()
        {
            if (_TagXCache.Count == 0 && _TagCache.Count == 0)
            {
                // Load tags
                var tags = _AutoMapper.MapEnumerable<Tag, TagExt>(Tag.GetAll()).ToArray();
                foreach (var tag in tags)
                {
                    _TagCache.TryAdd(tag.ID, tag);
                }

                // Load Tag x Trade connection
                var Tag_X_Trades = Tag_X_Trade.GetAll().GroupBy(x => x.TradeID);
                foreach (var tag_Xs in Tag_X_Trades)
                {
                    _TagXCache.TryAdd(tag_Xs.Key,
                                    tag_Xs.Select(x => x.TagID).ToArray());
                }
            }
        }
        #endregion

        #region CLASSES
        #endregion
    }
}
