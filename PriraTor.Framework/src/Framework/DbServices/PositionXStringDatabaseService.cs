/*
 * Keeps the custom text fields of positions, keyed by open-trade ID and field. They are served
 * from an in-memory cache built from every stored record on first use. Set writes to storage and
 * the cache together. ClearCaches drops the cache so that the next Get or Set reloads it. All
 * cache creation and changes run under one lock.
 */
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Common.Data;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.DbServices
{
    public class PositionXStringDatabaseService : CacheSupportedDatabaseService, IPositionXStringDatabaseService
    {
        public PositionXStringDatabaseService(IMessagingService messagingService) : base(messagingService)
        {
        }

        /// <summary>
        /// Outer key is the open-trade ID, inner key the custom field; the value is the stored
        /// record, so its ID is available for updates.
        /// </summary>
        private Dictionary<long, Dictionary<PositionCustomField, _PositionXString>> _cache;
        private object _synclock = new object();

        /// <summary>
        /// Builds the cache only when it is null, and the check runs inside the lock, so concurrent
        /// first callers load it just once.
        /// </summary>
        private void EnsureCache()
        {
            lock(_synclock) 
            {
                if (null == _cache)
                {
                    _cache = new Dictionary<long, Dictionary<PositionCustomField, _PositionXString>>();

                    foreach (var pxs in _PositionXString.GetAll())
                    {
                        if (!_cache.ContainsKey(pxs.OpenTradeID))
                            _cache[pxs.OpenTradeID] = new Dictionary<PositionCustomField, _PositionXString>();

                        // If two records share a trade and field, the later one in GetAll replaces
                        // the earlier. Records (7, A) and (7, B) give one inner dictionary under
                        // key 7 with two entries.
                        _cache[pxs.OpenTradeID][pxs.Field] = pxs;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when either the trade or the field has no entry, so a missing value and a
        /// stored null look the same.
        /// </summary>
        public string Get(long openTradeID, PositionCustomField field)
        {
            lock (_synclock)
            {
                EnsureCache();

                if (_cache.ContainsKey(openTradeID))
                {
                    if (_cache[openTradeID].ContainsKey(field))
                        return _cache[openTradeID][field].Value;
                }

                return null;
            }
        }

        public void Set(long openTradeID, PositionCustomField field, string value)
        {
            lock (_synclock)
            {
                EnsureCache();

                // Existing record: its value is changed in the cache and the full record is
                // written back by its ID.
                if (_cache.ContainsKey(openTradeID) && _cache[openTradeID].ContainsKey(field))
                {
                    var pxs = _cache[openTradeID][field];

                    pxs.Value = value;
                    _PositionXString.Update(pxs.ID, pxs.OpenTradeID, pxs.Field, pxs.Value);

                    return;
                }
                else
                {
                    // No record yet: one is created in storage, and the returned record is cached,
                    // creating the trade's inner dictionary when needed.
                    var pxs = _PositionXString.Create(openTradeID, field, value);
                    if (!_cache.ContainsKey(openTradeID))
                        _cache[openTradeID] = new Dictionary<PositionCustomField, _PositionXString>();
                    _cache[openTradeID][field] = pxs;
                }
            }
        }

        /// <summary>
        /// Setting the cache to null makes the next EnsureCache reload everything from storage.
        /// </summary>
        protected override void ClearCaches()
        {
            lock (_synclock)
            {
                if (null != _cache)
                    _cache = null;
            }
        }
    }
}
