using System;
using PriraTor.Common;

namespace PriraTor.Plugin.Model
{
	/// <summary>
	/// Interface that allows for trade execution to be implemented in a realtime plugin
	/// </summary>
	public interface ITradePlugin
	{
		/// <summary>
		/// Event raised when pending orders changed for any reason
		/// </summary>
		event EventHandler<EventArgs> PendingOrdersChanged;

		/// <summary>
		/// Event raised when open position changed for any reason
		/// </summary>
		event EventHandler<EventArgs> OpenPositionsChanged;

		/// <summary>
		/// Call to completely cease functioning
		/// </summary>
		void Disconnect();

		/// <summary>
		/// Get the instruments that are allowed to traded through this interface
		/// </summary>
		Instrument[] GetInstrumentList();

		/// <summary>
		/// Request an asynchronous execution of the order
		/// </summary>
		OrderResult SendOrder(Order order);

		/// <summary>
		/// Orders not yet filled. Callers can re-read this after PendingOrdersChanged is raised,
		/// since the event carries no order data.
		/// </summary>
		Order[] PendingOrders();
	}
}
