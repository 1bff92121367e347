using PriraTor.Common;

namespace PriraTor.Plugin.Model
{
	/// <summary>
	/// Tells the plugin whether a RealTimeSubscriptions request adds or removes an instrument.
	/// </summary>
	public enum SubscriptionState
	{
		Subscribe,
		Unsubscribe
	}

	public enum Side
	{
		Buy,
		Sell,
	}

	public enum OrderDirection
	{
		/// <summary>
		/// New order is opening a new position
		/// </summary>
		Open,
		New = Open,
		/// <summary>
		/// New order is closing (wholely or partially an existing position
		/// </summary>
		Close
	}

	public enum OrderType
	{
		Market,
		Limit,
		Stop,
		StopLimit
	}
}
