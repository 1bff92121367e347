/*
 * Holds every position from the position database service in a dictionary keyed by ID, filled once
 * at construction. Lookups read only that dictionary, and UpdateByIDs is the one way to refresh
 * it, by reloading the given IDs from the database.
 */
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.ServiceModel
{
    public class PositionWorkingContext
    {
        private Dictionary<long, PositionExt>          _positions;

        public PositionWorkingContext()
        {
            this._Init();
        }

        private void _Init()
        {
            // ToDictionary throws if two loaded positions share an ID.
            _positions = ServiceContext.Current.ResolveDependency<IPositionDatabaseService>().GetAll().ToDictionary(e => e.ID);
        }

        public PositionExt[] GetAll()
        {
            return _positions.Values.ToArray();
        }

        public PositionExt GetByID(long positionId)
        {
            // TryGetValue leaves value null for an unknown ID, so callers get null instead of an
            // exception.
            PositionExt value = null;
           _positions.TryGetValue(positionId, out value);
            return value;
        }

        public IEnumerable<PositionExt> GetPositionsByInstrumentId(long instrumentId)
        {
            return _positions.Values.Where(e => e.Instrument.ID == instrumentId).ToArray();
        }

        public void UpdateByIDs(HashSet<long> ids)
        {
            foreach(var id in ids)
            {
                var position = ServiceContext.Current.ResolveDependency<IPositionDatabaseService>().Load(id);

                if(position == null)
                {
                    // A position the database no longer returns is dropped, and Remove does
                    // nothing if it was never cached.
                    _positions.Remove(id);
                    continue;
                }

                // The indexer adds new IDs and replaces existing ones.
                _positions[id] = position;
            }
        }
    }
}
