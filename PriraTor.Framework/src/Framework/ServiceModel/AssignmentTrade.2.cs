/*
 * Wraps a stored trade for position assignment, passes its fields through, and tracks how many of
 * its shares are assigned against how many remain once split position trades are subtracted.
 */
using System;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.ServiceModel
{
    public class AssignmentTrade
    {
        public AssignmentTrade(TradeExt trade,
                               ISplitEventDatabaseService splitEventDatabaseService)
        {
            Trade = trade;
            _splitEventDatabaseService = splitEventDatabaseService;
            // Starts as all shares available at construction time; later changes to the split
            // count do not update it.
            AssignedShares = SharesAvailable;
        }

        public InstrumentExt Instrument => Trade.Instrument;
        public string Ticker => Trade.Instrument.Ticker;

        public DateTime Date => Trade.Date;
        public decimal Price => Trade.Price;

        public TradeDirection TradeDirection => Trade.TradeDirection;

        public long ID => Trade.ID;
        public TradeExt Trade { get; }

        public decimal OrigShares => Trade.Shares;
        public decimal AssignedShares { get; set; }
        /// <summary>
        /// Recomputed with a database call on every read, e.g. 100 original shares with 30 counted
        /// for this trade ID gives 70.
        /// </summary>
        public decimal SharesAvailable => OrigShares - _splitEventDatabaseService.GetSplitPTradeCountByTradeID(ID);

        private readonly ISplitEventDatabaseService _splitEventDatabaseService;
    }
}
