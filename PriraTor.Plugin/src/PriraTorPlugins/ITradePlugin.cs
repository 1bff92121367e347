/*
 * Declares order placement for trading plugins: orders are sent one at a time, pending orders are
 * listed on demand, and events signal changes to pending orders and open positions.
 */
using System;

namespace PriraTorPlugins
{
	public enum Side
	{
		Buy,
		Sell
	}

	public enum OrderType
	{
		Market,
		Limit,
		Stop,
		StopLimit
	}

	public enum OrderDirection
	{
		Open,
		Close
	}

	public interface ITradePlugin
	{
		event EventHandler<EventArgs> PendingOrdersChanged;
		event EventHandler<EventArgs> OpenPositionsChanged;

		OrderResult SendOrder(Order order);
		
		Order[] PendingOrders();
		
		void Disconnect();

		Instrument[] GetInstrumentList();
	}
}
