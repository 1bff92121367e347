/*
 * Wraps a trade for position assignment, passing its instrument, date, price, direction and ID
 * through unchanged. It adds two share counts: the shares still free after split events, and a
 * settable count assigned to a position. The assigned count starts equal to the free count, and
 * the free count is looked up through the split-event service on every read.
 */
using System;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.ServiceModel
{
	public class AssignmentTrade
	{
		private readonly TradeExt trade;

		private readonly ISplitEventDatabaseService splitEventDatabaseService;

		public AssignmentTrade(TradeExt trade, ISplitEventDatabaseService splitEventDatabaseService)
		{
			this.trade = trade;
			this.splitEventDatabaseService = splitEventDatabaseService;
			// Calls the split-event service during construction, so the service must be usable
			// here, and the first AssignedShares value is the free count at that moment.
			this.assignedShares = this.SharesAvailable;
		}
		public InstrumentExt Instrument
		{
			get { return this.trade.Instrument; }
		}

		public string Ticker
		{
			get { return this.trade.Instrument.Ticker; }
		}

		public DateTime Date
		{
			get { return this.trade.Date; }
		}

		public decimal Price
		{
			get { return this.trade.Price; }
		}

		public TradeDirection TradeDirection
		{
			get { return this.trade.TradeDirection; }
		}

		public long ID
		{
			get { return this.trade.ID; }
		}

		public TradeExt Trade
		{
			get { return this.trade; }
		}

		public decimal OrigShares
		{
			get { return this.trade.Shares; }
		}

		private decimal assignedShares;

		public decimal AssignedShares
		{
			get { return this.assignedShares; }
			set { this.assignedShares = value; }
		}

		public decimal SharesAvailable
		{
			// Subtracts the count the service returns for this trade ID from the trade's shares,
			// e.g. 100 shares with 30 reported gives 70; every read makes a new service call.
			get { return OrigShares - this.splitEventDatabaseService.GetSplitPTradeCountByTradeID(this.ID); }
		}
	}
}
