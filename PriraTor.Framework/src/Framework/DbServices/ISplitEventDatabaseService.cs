/*
 * Declares storage for split events per instrument, for split positions per instrument and
 * account, and for the ISplitPTrade records that tie a trade and a share quantity to a split
 * position.
 */
namespace PriraTor.Framework.DbServices
{
	using System;
	using System.Collections.Generic;
	using PriraTor.Framework.ModelExtension;
	using PriraTor.ObjectModel;
	using PriraTor.Database.Extensibility.Model;

	public interface ISplitEventDatabaseService {

		/// <summary>
		/// Takes the position and trade as objects. CreateSplitPTrade records the same kind of link
		/// from plain IDs.
		/// </summary>
		void AssignTradeToSplitPosition(ISplitPosition splitPosition, TradeExt trade, decimal shares);
		ISplitEvent CreateSplitEvent(long instrumentID, DateTime date, decimal from, decimal to);
		ISplitPosition CreateSplitPosition(long instrumentID, long accountID, DateTime startDate);
		ISplitPTrade CreateSplitPTrade(long splitPositionID, long tradeID, decimal shares);
		void Delete(ISplitEvent entity);
		void DeleteBySplitPositionID(long splitPositionID);
		IEnumerable<ISplitPTrade> GetByInstrumentAndAccountID(long instrumentID, long accountID);
		IEnumerable<ISplitPTrade> GetBySplitPositionID(long splitPositionID);
		IEnumerable<ISplitEvent> GetSplitEventsByInstrumentID(long instrumentID);
		IEnumerable<ISplitPosition> GetSplitPositionByInstrumentAndAccountID(long instrumentID, long accountID);
		decimal GetSplitPTradeCountByTradeID(long tradeID);
		void Update(ISplitEvent entity);
		void Update(ISplitPosition entity);
	}
}
