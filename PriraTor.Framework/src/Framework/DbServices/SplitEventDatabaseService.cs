/*
 * Stores and reads stock split events, split positions and the trades linked to them by forwarding
 * each call to the stored record types. A position's start date is kept no later than its earliest
 * assigned trade, because AssignTradeToSplitPosition widens and saves it before creating the link.
 * The link rows are the records that tie a trade and its share count to one split position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.ModelExtension;
using PriraTor.Database.Extensibility.Services;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class SplitEventDatabaseService : IEntityDatabaseService<ISplitEvent>, ISplitEventDatabaseService
    {
        /// <summary>
        /// Only the entity's ID is used to find the row to remove.
        /// </summary>
        public void Delete(ISplitEvent entity) => PriraTor.ObjectModel.SplitEvent.DeleteByID(entity.ID);

        public void Update(ISplitEvent entity) => PriraTor.ObjectModel.SplitEvent.Update(
            entity.ID,
            entity.InstrumentID,
            entity.Date,
            entity.From,
            entity.To,
            entity.Fired);

        /// <summary>
        /// Removes the position row by ID alone.
        /// </summary>
        public void DeleteBySplitPositionID(long splitPositionID) => PriraTor.ObjectModel.SplitPosition.DeleteByID(splitPositionID);

        public void Update(ISplitPosition entity) => PriraTor.ObjectModel.SplitPosition.Update(
            entity.ID, entity.InstrumentID, entity.AccountID, entity.StartDate, entity.EndDate
            );

        public ISplitEvent CreateSplitEvent(long instrumentID, DateTime date, decimal from, decimal to)
        => PriraTor.ObjectModel.SplitEvent.Create(instrumentID, date, from, to);
        /// <summary>
        /// Creates the link row directly and leaves the position's start date unchanged, unlike
        /// AssignTradeToSplitPosition.
        /// </summary>
        public ISplitPTrade CreateSplitPTrade(long splitPositionID, long tradeID, decimal shares)
            => PriraTor.ObjectModel.SplitPTrade.Create(splitPositionID, tradeID, shares);
        public ISplitPosition CreateSplitPosition(long instrumentID, long accountID, DateTime startDate)
            => PriraTor.ObjectModel.SplitPosition.Create(instrumentID, accountID, startDate);
        /// <summary>
        /// The start date only ever moves earlier. For example, a position starting on the 10th
        /// with a trade dated the 8th is moved to the 8th and saved through Update. It is then
        /// linked with the given share count. A later trade leaves the date as it is.
        /// </summary>
        public void AssignTradeToSplitPosition(ISplitPosition splitPosition, TradeExt trade, decimal shares)
        {
            if (splitPosition.StartDate > trade.Date)
            {
                splitPosition.StartDate = trade.Date;
                // Persists the widened start date. Without this call the change would exist only
                // on the in-memory object.
                Update(splitPosition);
            }
            PriraTor.ObjectModel.SplitPTrade.Create(splitPosition.ID, trade.ID, shares);
        }
        public IEnumerable<ISplitEvent> GetSplitEventsByInstrumentID(long instrumentID) => PriraTor.ObjectModel.SplitEvent.GetByInstrumentID(instrumentID);
        public IEnumerable<ISplitPTrade> GetBySplitPositionID(long splitPositionID)
            => PriraTor.ObjectModel.SplitPTrade.GetBySplitPositionID(splitPositionID);
        public IEnumerable<ISplitPTrade> GetByInstrumentAndAccountID(long instrumentID, long accountID) 
            => PriraTor.ObjectModel.SplitPTrade.GetByInstrumentAndAccountID(instrumentID, accountID);
        public IEnumerable<ISplitPosition> GetSplitPositionByInstrumentAndAccountID(long instrumentID, long accountID)
            => PriraTor.ObjectModel.SplitPosition.GetByInstrumentAndAccountID(instrumentID, accountID);
        /// <summary>
        /// The row count is returned as a decimal.
        /// </summary>
        public decimal GetSplitPTradeCountByTradeID(long tradeID) => PriraTor.ObjectModel.SplitPTrade.GetCountByTradeID(tradeID);
    }
}
