/*
 * Serves trading plans and their links to open trades. Two plain dictionaries are built together
 * from the database on the first read and dropped together by ClearCaches. Every access to the
 * dictionaries goes through _Lock: readers call LoadInternal inside the lock, and ClearCaches sets
 * both to null inside it. Writes to plans and to plan-to-open-trade links clear the cache so the
 * next read rebuilds it. Line definition writes go only to the database and leave the cache as it
 * is.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.DbServices
{
    public class TradingPlanDatabaseService : CacheSupportedDatabaseService, ITradingPlanDatabaseService
    {
        #region FIELDS
        /// <summary>
        /// Maps open trade ID to its plan. The values are the same objects that _TradingPlansByID
        /// holds.
        /// </summary>
        private Dictionary<long, ITradingPlan> _TradingPlansByOpenTradeID;
        private Dictionary<long, ITradingPlan> _TradingPlansByID;
        /// <summary>
        /// Guards both dictionaries, which are not thread-safe on their own.
        /// </summary>
        private object _Lock = new object();

        #endregion

        #region CTORS

        public TradingPlanDatabaseService(IMessagingService messagingService) : base(messagingService) { }

        #endregion

        #region INTERFACE
        public ITradingPlan Create(string name, string description)
        {
            // The cache is cleared after the write, so the next Load reads the new plan back.
            var created = PriraTor.ObjectModel.TradingPlan.Create(name, description);

            ClearCaches();
            return created;
        }

        public ITradingPlan Ensure(string name, string description)
        {
            var ensured = PriraTor.ObjectModel.TradingPlan.Ensure(name, description);

            // The cache is cleared after Ensure whatever it returns.
            ClearCaches();
            return ensured;
        }

        public void Update(ITradingPlan plan)
        {
            PriraTor.ObjectModel.TradingPlan.Update(plan.ID, plan.Name, plan.Description);

            ClearCaches();
        }

        public ITradingPlan Load(long id)
        {
            lock (_Lock)
            {
                LoadInternal();

                ITradingPlan tradingPlan;
                // TryGetValue leaves tradingPlan null when the ID is unknown, so a missing plan
                // returns null.
                _TradingPlansByID.TryGetValue(id, out tradingPlan);
                return tradingPlan;
            }
        }

        public ITradingPlan[] GetAll()
        {
            lock(_Lock)
            {
                LoadInternal();

                // Returned as an array copy, so the caller keeps it after a later clear.
                return _TradingPlansByID.Values.ToArray();
            }
        }

        public ITradingPlanLineDefinition AssignTradingPlanLine(long tradingPlanID,
                                                            string description,
                                                            int completeness,
                                                            int orderID)
        {
            // Arguments are passed in the object model's order: description, completeness, plan
            // ID, order ID.
            return PriraTor.ObjectModel.TradingPlanLineDefinition.Create(description, completeness, tradingPlanID, orderID);
        }

        public void DeleteTradingPlan(ITradingPlan plan)
        {
            PriraTor.ObjectModel.TradingPlan.Delete(plan.ID);

            ClearCaches();
        }

        public void DeleteTradingPlanLineDefinition(ITradingPlanLineDefinition entity)
        {
            // Only the line definition row is deleted; the plan cache is not cleared.
            PriraTor.ObjectModel.TradingPlanLineDefinition.Delete(entity.ID);
        }

        public int GetHighestOrderID(long tradingPlanID)
        {
            return PriraTor.ObjectModel.TradingPlanLineDefinition.GetHighestOrderID(tradingPlanID);
        }

        public void Update(ITradingPlanLineDefinition tradingPlanLine)
        {
            PriraTor.ObjectModel.TradingPlanLineDefinition.Update(tradingPlanLine.ID,
                                                        tradingPlanLine.Description,
                                                        tradingPlanLine.Completeness,
                                                        tradingPlanLine.TradingPlanID,
                                                        tradingPlanLine.OrderID);
        }

        private void LoadInternal()
        {
            // If either dictionary is null, both are rebuilt, since the link map refers to plan
            // objects taken from the ID map.
            if (_TradingPlansByID == null || _TradingPlansByOpenTradeID == null)
            {
                var tradingPlans = TradingPlan.GetAll();

                // ToDictionary throws if two plans share an ID.
                _TradingPlansByID = tradingPlans.ToDictionary(p => p.ID);

                var tradingPlan_X_OpenTradeIDs = PriraTor.ObjectModel.TradingPlan_X_OpenTradeID.GetAll();
                // Each link finds its plan through the fresh ID map. A link that names a plan ID
                // not in the map throws KeyNotFoundException, and two links with the same open
                // trade ID throw ArgumentException.
                _TradingPlansByOpenTradeID = tradingPlan_X_OpenTradeIDs.ToDictionary(r => r.OpenTradeID,
                                                                                r => _TradingPlansByID[r.TradingPlanID]);
            }
        }

        public ITradingPlan GeTradingPlanByOpenTradeId(long openTradeID)
        {
            lock (_Lock)
            {
                LoadInternal();

                // An open trade with no plan link gives null.
                if (_TradingPlansByOpenTradeID.ContainsKey(openTradeID))
                {
                    return _TradingPlansByOpenTradeID[openTradeID];
                }

                return null;
            }
        }

        protected override void ClearCaches()
        {
            lock (_Lock)
            {
                // Setting the fields to null is what marks the cache as unloaded for LoadInternal.
                _TradingPlansByOpenTradeID = null;
                _TradingPlansByID = null;
            }
        }

        public ITradingPlanLine[] GetTradingPlanLinesByOpenTradeID(long openTradeID)
        {
            // Read straight from the database; trading plan lines are not cached here.
            return PriraTor.ObjectModel.TradingPlanLine.LoadByOpenTradeID(openTradeID);
        }

        public void SetTradingPlanToPosition(long tradingPlanID, long openTradeID)
        {
            PriraTor.ObjectModel.TradingPlan_X_OpenTradeID.SetTradingPlanToPosition(tradingPlanID, openTradeID);

            ClearCaches();
        }

        public void DeleteByOpenTradeID(long openTradeID)
        {
            ClearCaches();

            PriraTor.ObjectModel.TradingPlan_X_OpenTradeID.DeleteByOpenTradeID(openTradeID);
        }

        public void SetConnection(long openTradeID, long lineDefinitionID)
        {
            ClearCaches();

            PriraTor.ObjectModel.TradingPlanLine.SetConnection(openTradeID, lineDefinitionID);
        }

        public void RemoveConnection(long openTradeID, long lineDefinitionID)
        {
            ClearCaches();

            PriraTor.ObjectModel.TradingPlanLine.RemoveConnection(openTradeID, lineDefinitionID);
        }
        #endregion
    }
}
