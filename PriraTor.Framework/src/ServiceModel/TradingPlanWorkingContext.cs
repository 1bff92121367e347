/*
 * Loads all trading plans once at construction and builds a second index from open trade IDs to
 * those same plan objects, using the link records. Nothing changes either dictionary afterwards,
 * so lookups always reflect the data as first loaded.
 */
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Model;
using PriraTor.ObjectModel;

namespace PriraTor.ServiceModel
{
    public class TradingPlanWorkingContext
    {
        private Dictionary<long, ITradingPlan>          _positionPlanCache = new Dictionary<long, ITradingPlan>();
        private Dictionary<long, ITradingPlan>          _plansCache = new Dictionary<long, ITradingPlan>();

        public TradingPlanWorkingContext()
        {
            var items = TradingPlan.GetAll();
            _plansCache = items.ToDictionary(e => e.ID);
            var xPlanPositions = TradingPlan_X_OpenTradeID.GetAll();
            // Each link's plan is looked up in _plansCache, so a link naming a plan that was not
            // loaded throws KeyNotFoundException, and two links with the same open trade ID throw
            // ArgumentException.
            _positionPlanCache = xPlanPositions.ToDictionary(e => e.OpenTradeID, e => _plansCache[e.TradingPlanID]);
        }

        public ITradingPlan GetPlanByOpenTradeID(long openTradeID)
        {
            // Returns null when no plan is linked to the trade.
            if(_positionPlanCache.ContainsKey(openTradeID))
            {
                return _positionPlanCache[openTradeID];
            }

            return null;
        }

        public ITradingPlan GetPlanByID(long id)
        {
            if (_plansCache.ContainsKey(id))
            {
                return _plansCache[id];
            }

            return null;
        }

        public ITradingPlan[] GetAll()
        {
            return _plansCache.Values.ToArray();
        }
    }
}
