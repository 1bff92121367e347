/*
 * Forwards work on split events, split positions and the links between split positions and trades
 * (SplitPTrade) to their static object-model classes. Most methods pass IDs and fields straight
 * through. The exception is AssignTradeToSplitPosition, which may move a split position's start
 * date earlier, and save it, before linking a trade.
 */
using System;
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class SplitEventDatabaseService : ISplitEventDatabaseService
    {
        public void Delete(ISplitEvent entity)
        {
            PriraTor.ObjectModel.SplitEvent.Delete(entity.ID);
        }

        public void Update(ISplitEvent entity)
        {
            // Writes the event's instrument, date, From and To ratio values and Fired state, keyed
            // by its ID.
            PriraTor.ObjectModel.SplitEvent.Update(entity.ID, entity.InstrumentID, entity.Date, entity.From, entity.To, entity.Fired);
        }

        /// <summary>
        /// Deletes the SplitPosition row with this ID; it does not touch split events.
        /// </summary>
        public void DeleteBySplitPositionID(long splitPositionID)
        {
            PriraTor.ObjectModel.SplitPosition.DeleteByID(splitPositionID);
        }

        public void Update(ISplitPosition entity)
        {
            // Writes the split position's instrument, account, start and end dates, keyed by its
            // ID.
            PriraTor.ObjectModel.SplitPosition.Update(entity.ID, entity.InstrumentID, entity.AccountID, entity.StartDate, entity.EndDate);
        }

        public ISplitEvent CreateSplitEvent(long instrumentID, DateTime date, decimal from, decimal to)
        {
            return PriraTor.ObjectModel.SplitEvent.Create(instrumentID, date, from, to);
        }

        public ISplitPTrade CreateSplitPTrade(long splitPositionID, long tradeID, decimal shares)
        {
            return PriraTor.ObjectModel.SplitPTrade.Create(splitPositionID, tradeID, shares);
        }

        public ISplitPosition CreateSplitPosition(long instrumentID, long accountID, DateTime startDate)
        {
           return PriraTor.ObjectModel.SplitPosition.Create(instrumentID, accountID, startDate);
        }

        /// <summary>
        /// If the trade is earlier than the split position's start, the start is moved back to the
        /// trade date and saved before the link row is created. For example, with a start on day
        /// 10, a trade on day 8 moves the start to day 8, while a trade on day 12 changes nothing.
        /// The link is created either way and, unlike CreateSplitPTrade, is not returned.
        /// </summary>
        public void AssignTradeToSplitPosition(ISplitPosition splitPosition, TradeExt trade, decimal shares)
        {
            if (splitPosition.StartDate > trade.Date)
            {
                splitPosition.StartDate = trade.Date;
                this.Update(splitPosition);
            }

            PriraTor.ObjectModel.SplitPTrade.Create(splitPosition.ID, trade.ID, shares);
        }

        public IEnumerable<ISplitEvent> GetSplitEventsByInstrumentID(long instrumentID)
        {
            return PriraTor.ObjectModel.SplitEvent.GetByInstrumentID(instrumentID);
        }

        public IEnumerable<ISplitPTrade> GetBySplitPositionID(long splitPositionID)
        {
            return PriraTor.ObjectModel.SplitPTrade.GetBySplitPositionID(splitPositionID);
        }

        public IEnumerable<ISplitPTrade> GetByInstrumentAndAccountID(long instrumentID, long accountID)
        {
            return PriraTor.ObjectModel.SplitPTrade.GetByInstrumentAndAccountID(instrumentID, accountID);
        }

        public IEnumerable<ISplitPosition> GetSplitPositionByInstrumentAndAccountID(long instrumentID, long accountID)
        {
            return PriraTor.ObjectModel.SplitPosition.GetByInstrumentAndAccountID(instrumentID, accountID);
        }

        /// <summary>
        /// The count from SplitPTrade.GetCountByTradeID is returned as a decimal.
        /// </summary>
        public decimal GetSplitPTradeCountByTradeID(long tradeID)
        {
            return PriraTor.ObjectModel.SplitPTrade.GetCountByTradeID(tradeID);
        }
    }
}
