/*
 * Keeps custom string values for positions in a lazily built in-memory cache, keyed first by open
 * trade ID and then by PositionCustomField. The first Get or Set loads every row through
 * Position_X_String.GetAll. After that, reads come from the cache, and Set writes through to the
 * database while updating the cache. ClearCaches, overriding the CacheSupportedDatabaseService
 * base that receives the messaging service, drops the cache so the next call reloads it. All
 * access to _Cache happens under _CacheLock.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.ObjectModel;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.DbServices
{
    public class PositionXStringDatabaseService : CacheSupportedDatabaseService, IPositionXStringDatabaseService
    {
        /// <summary>
        /// Null until the first load and again after ClearCaches. The outer key is the open trade
        /// ID and the inner key is the field.
        /// </summary>
        private Dictionary<long, Dictionary<PositionCustomField, Position_X_String>> _Cache;
        private object _CacheLock = new object();

        public PositionXStringDatabaseService(IMessagingService messagingService)
            : base(messagingService)
        {
        }

        /// <summary>
        /// Called while Get or Set already holds _CacheLock. C# locks are reentrant on the same
        /// thread, so taking the lock again here does not block.
        /// </summary>
        private void LoadData()
        {
            lock (_CacheLock)
            {
                if (_Cache == null)
                {
                    _Cache = new Dictionary<long, Dictionary<PositionCustomField, Position_X_String>>();

                    foreach (Position_X_String Position_X_String in Position_X_String.GetAll())
                    {
                        if (!_Cache.ContainsKey(Position_X_String.OpenTradeID))
                        {
                            _Cache[Position_X_String.OpenTradeID] = new Dictionary<PositionCustomField, Position_X_String>();
                        }

                        // If two rows share an open trade ID and field, the row read later
                        // overwrites the earlier one in the cache.
                        _Cache[Position_X_String.OpenTradeID][Position_X_String.Field] = Position_X_String;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when either the trade ID or the field is missing. A stored row whose Value
        /// is null also yields null, and the two cases look the same to the caller.
        /// </summary>
        public string Get(long openTradeID, PositionCustomField field)
        {
            lock (_CacheLock)
            {
                LoadData();
                if (_Cache.ContainsKey(openTradeID) && _Cache[openTradeID].ContainsKey(field))
                {
                    return _Cache[openTradeID][field].Value;
                }

                return null;
            }
        }

        /// <summary>
        /// An existing entry has its cached object changed and is persisted with Update. If no
        /// entry exists, a new row is created and cached, adding the inner dictionary first when
        /// the trade ID is new.
        /// </summary>
        public void Set(long openTradeID, PositionCustomField field, string value)
        {
            lock (_CacheLock)
            {
                LoadData();
                if (_Cache.ContainsKey(openTradeID) && _Cache[openTradeID].ContainsKey(field))
                {
                    Position_X_String Position_X_String = _Cache[openTradeID][field];
                    Position_X_String.Value = value;
                    Position_X_String.Update(Position_X_String.ID, Position_X_String.OpenTradeID, Position_X_String.Field, Position_X_String.Value);
                    return;
                }

                Position_X_String Position_X_String2 = Position_X_String.Create(openTradeID, field, value);
                if (!_Cache.ContainsKey(openTradeID))
                {
                    _Cache[openTradeID] = new Dictionary<PositionCustomField, Position_X_String>();
                }

                _Cache[openTradeID][field] = Position_X_String2;
            }
        }

        /// <summary>
        /// The dictionary is dropped, so LoadData reads the rows again on next use.
        /// </summary>
        protected override void ClearCaches()
        {
            lock (_CacheLock)
            {
                _Cache = null;
            }
        }
    }
}
