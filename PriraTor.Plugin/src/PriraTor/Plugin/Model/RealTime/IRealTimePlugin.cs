using PriraTor.Plugin.Import;

namespace PriraTor.Plugin.Model.RealTime
{
	/// <summary>
	/// Plugin contract for live data providers. It is kept apart from IDataFeedPlugin and does not
	/// receive the channels.
	/// </summary>
	public interface IRealTimePlugin
	{
		/// <summary>
		/// Initialize the real time service. This is not the methods that would start downloading.
		/// Plugin should try to keep the necessary work to a minimum here
		/// </summary>
		void Initialize(ImportContext services);

		/// <summary>
		/// Called when we dont need the service anymore
		/// </summary>
		void Disconnect();

		/// <summary>
		/// Short description that would be put in title
		/// </summary>
		string ShortDescription { get; }

		/// <summary>
		/// ID of this provider
		/// </summary>
		string ID { get; }

		/// <summary>
		/// Called when setup button is clicked
		/// </summary>
		void ShowSetup();

		/// <summary>
		/// Specifies if this plugin has setup dialog
		/// </summary>
		bool HasSetup { get; }
		/// <summary>
		/// If true, TradingInterface is expected to return a usable ITradePlugin.
		/// </summary>
		bool SupportTrading { get; }
		/// <summary>
		/// Connection state of the provider, read separately from GetConnection.
		/// </summary>
		bool IsConnected { get; }
		/// <summary>
		/// Returns the connection used for live subscriptions, which the caller disposes when done.
		/// </summary>
		IRealTimeConnection GetConnection();
		/// <summary>
		/// Order execution access for this provider, relevant only when SupportTrading is true.
		/// </summary>
		ITradePlugin TradingInterface();
	}
}
