/*
 * Holds lazily built working contexts for trading plans and positions and drops them when the
 * update service announces changes, so the next property read rebuilds them from current data. The
 * static constructor subscribes to the update service events the first time the class is touched,
 * so ServiceContext.Current must be ready by then.
 */
using System;

namespace PriraTor.ServiceModel
{
    public static class CacheService
    {
        static CacheService()
        {
            ServiceContext.Current.UpdateService.BeforeAccountsChanged += new EventHandler<EventArgs>(OnBeforeAccountsChangedHandler);
            ServiceContext.Current.UpdateService.BeforeTradesChanged += new EventHandler<EventArgs>(OnBeforeTradesChangedHandler);
            ServiceContext.Current.UpdateService.BeforePositionsChanged += new EventHandler<PositionsChangedEventArgs>(OnBeforePositionsChangedHandler);
        }

        private static void OnBeforePositionsChangedHandler(object sender, PositionsChangedEventArgs e)
        {
            // A change of All discards the whole position context; any other reason keeps the
            // context and refreshes only the positions whose IDs come with the event.
            if (e.Type == PositionChangeReason.All)
            {
                _PositionWorkingContext = null;
            }
            else
            {
                PositionWorkingContext.UpdateByIDs(e.PositionIds);
            }
        }

        private static void OnBeforeTradesChangedHandler(object sender, EventArgs e)
        {
            ClearTrades();
        }

        private static void OnBeforeAccountsChangedHandler(object sender, EventArgs e)
        {
        }

        private static TradingPlanWorkingContext _TradingPlanWorkingContext;
        private static PositionWorkingContext _PositionWorkingContext;

        public static TradingPlanWorkingContext TradingPlanWorkingContext
        {
            get
            {
                if (_TradingPlanWorkingContext == null) _TradingPlanWorkingContext = new TradingPlanWorkingContext();

                return _TradingPlanWorkingContext;
            }
        }

        public static PositionWorkingContext PositionWorkingContext
        {
            get
            {
                if (_PositionWorkingContext == null) _PositionWorkingContext = new PositionWorkingContext();
                return _PositionWorkingContext;
            }
        }

        /// <summary>
        /// Trades have no context of their own; clearing them drops the position context, the same
        /// as ClearPositions.
        /// </summary>
        public static void ClearTrades()
        {
            _PositionWorkingContext = null;
        }

        public static void ClearPositions()
        {
            _PositionWorkingContext = null;
        }

        public static void ClearTradingPlans()
        {
            _TradingPlanWorkingContext = null;
        }

        /// <summary>
        /// Calling both ClearTrades and ClearPositions is harmless, since each only sets the same
        /// field to null.
        /// </summary>
        public static void ClearAll()
        {
            ClearTrades();
            ClearTradingPlans();
            ClearPositions();
        }
    }
}
