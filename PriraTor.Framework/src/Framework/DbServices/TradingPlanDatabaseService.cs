/*
 * Keeps an in-memory copy of all trading plans and of the links from open trades to plans. It
 * passes every write on plans and checklist lines through to the static model classes. Plan reads
 * go through LoadCaches, which fills both dictionaries from the database on first use, or on the
 * first use after ClearCaches dropped them. Methods that change plans drop the caches, so the next
 * read sees the change. Checklist lines and their links to trades are read and written straight
 * through and never touch the caches; assigning a plan to a trade drops the caches.
 */
namespace PriraTor.Framework.DbServices
{
    using System.Linq;

    using Database.Extensibility.Model;

    using ModelExtension;

    using ObjectModel;

    using ServiceModel;

    using PriraTor.Framework.Utils;

    using Database.Extensibility.Services;

    using System.Collections.Generic;

    public class TradingPlanDatabaseService : CacheSupportedDatabaseService, ITradingPlanDatabaseService
    {
        /// <summary>
        /// Maps an open trade ID to the plan assigned to it; the values are the same instances held
        /// in _normal.
        /// </summary>
        private Dictionary<long, ITradingPlan> _reference;
        /// <summary>
        /// Maps a plan ID to its plan; it is null until LoadCaches runs and null again after
        /// ClearCaches.
        /// </summary>
        private Dictionary<long, ITradingPlan> _normal;
        /// <summary>
        /// Guards the pair of dictionaries so that a load under this lock and a clear never
        /// interleave.
        /// </summary>
        private object _lock = new object();

        public TradingPlanDatabaseService(IMessagingService messagingService) : base(messagingService)
        {
        }

        #region Wrapping for trading plans

        public ITradingPlan Create(string name, string description)
        {
            // Drops the caches so the next Load or GetAll reads the new plan back from the
            // database.
            var created = TradingPlan.Create(name, description);
            ClearCaches();
            return created;
        }

        public ITradingPlan Ensure(string name, string description)
        {
            var ensured = TradingPlan.Ensure(name, description);
            ClearCaches();
            return ensured;
        }

        public void Update(ITradingPlan plan)
        {
            // The write comes first and the clear afterwards, so a read after this call reloads
            // the updated name and description.
            TradingPlan.Update(plan.ID, plan.Name, plan.Description);
            ClearCaches();
        }

        public ITradingPlan Load(long id)
        {
            lock (_lock)
            {
                LoadCaches();
                ITradingPlan value;
                // TryGetValue leaves value null when the ID is unknown, so a missing plan yields
                // null rather than an exception.
                _normal.TryGetValue(id, out value);
                return value;
            }
        }

        public ITradingPlan[] GetAll()
        {
            lock (_lock)
            {
                LoadCaches();
                // Copies the values into a new array, so callers hold a snapshot that a later
                // clear of the caches does not change.
                return _normal.Values.ToArray();
            }
        }

        #endregion

        #region Wrapping for trading plan lines

        public ITradingPlanLineDefinition AssignTradingPlanLine(long tradingPlanID, string description, int completeness, int orderID)
        {
            // Goes straight to the database; lines are not cached here, so no cache needs
            // clearing.
            return TradingPlanLineDefinition.Create(description, completeness, tradingPlanID, orderID);
        }

        #endregion

        public void DeleteTradingPlan(ITradingPlan plan)
        {
            TradingPlan.Delete(plan.ID);
            ClearCaches();
        }

        public void DeleteTradingPlanLineDefinition(ITradingPlanLineDefinition entity)
        {
            TradingPlanLineDefinition.Delete(entity.ID);
        }

        public int GetHighestOrderID(long tradingPlanID)
        {
            return TradingPlanLineDefinition.GetHighestOrderID(tradingPlanID);
        }

        public void Update(ITradingPlanLineDefinition tradingPlanLine)
        {
            TradingPlanLineDefinition.Update(tradingPlanLine.ID, tradingPlanLine.Description, tradingPlanLine.Completeness, tradingPlanLine.TradingPlanID, tradingPlanLine.OrderID);
        }

        private void LoadCaches()
        {
            // Both dictionaries are rebuilt together whenever either is missing, so the plan
            // instances in _reference are always the ones in _normal.
            if (_normal == null || _reference == null)
            {
                _normal = TradingPlan.GetAll().ToDictionary(e => e.ID);
                // Each link is resolved through _normal, so a link whose plan ID is not loaded
                // makes the indexer throw KeyNotFoundException. Two links for the same open trade
                // make ToDictionary throw ArgumentException.
                _reference = TradingPlan_X_OpenTradeID.GetAll().ToDictionary(e => e.OpenTradeID, e => _normal[e.TradingPlanID]);
            }
        }

        public ITradingPlan GeTradingPlanByOpenTradeId(long openTradeID)
        {
            lock (_lock)
            {
                LoadCaches();
                // An open trade with no assigned plan yields null.
                return _reference.ContainsKey(openTradeID) ? _reference[openTradeID] : null;
            }
        }

        protected override void ClearCaches()
        {
            lock (_lock)
            {
                _reference = null;
                _normal = null;
            }
        }


        public ITradingPlanLine[] GetTradingPlanLinesByOpenTradeID(long openTradeID)
        {
            return TradingPlanLine.GetByOpenTradeID(openTradeID);
        }

        public void SetTradingPlanToPosition(long tradingPlanID, long openTradeID)
        {
            TradingPlan_X_OpenTradeID.SetTradingPlanToPosition(tradingPlanID, openTradeID);
            ClearCaches();
        }

        public void DeleteByOpenTradeID(long openTradeID)
        {
            TradingPlan_X_OpenTradeID.DeleteByOpenTradeID(openTradeID);
        }

        public void SetConnection(long openTradeID, long lineDefinitionID)
        {
            TradingPlanLine.SetConnection(openTradeID, lineDefinitionID);
        }

        public void RemoveConnection(long openTradeID, long lineDefinitionID)
        {
            TradingPlanLine.RemoveConnection(openTradeID, lineDefinitionID);
        }
    }
}
