/*
 * Declares a live-price plugin. Initialize receives the host's ImportContext, and GetConnection
 * returns an IRealTimeConnection for quote subscriptions. When SupportTrading is true,
 * TradingInterface exposes order placement through ITradePlugin. IsConnected, Disconnect and the
 * setup members let the host manage the plugin.
 */
using PriraTor.Plugin.Import; 

namespace PriraTorPlugins.RealTime
{
	public interface IRealTimePlugin
	{
		/// <summary>
		/// Initializes the Plugin. 
		/// back.
		/// </summary>
		/// <param name="services">Context information</param>
		void Initialize(ImportContext services);

		void Disconnect();
		
		/// <summary>
		/// Get the short description string for this plugin interface instance
		/// </summary>
		string ShortDescription { get; }

		/// <summary>
		/// Get the ID string for this plugin interface instance
		/// </summary>
		string ID { get; }

		/// <summary>
		/// Show the plugin set-up dialog
		/// </summary>
		void ShowSetup();

		/// <summary>
		/// Returns true if this plugin instance is to provides set-up information for the user
		/// </summary>
		bool HasSetup { get; }

		/// <summary>
		/// Indicates if this plugin can be use for trading
		/// </summary>
		bool SupportTrading { get; }
		
		/// <summary>
		/// Is the plugin connected
		/// </summary>
		bool IsConnected { get; }

		/// <summary>
		/// Return IRealTimeConnection object.
		/// Connections are established and kept alive during the application via "using" statement
		/// </summary>
		IRealTimeConnection GetConnection();


		/// <summary>
		/// Defines the interface for trading
		/// </summary>
		/// <returns>The interface defined by ITradePlugin</returns>
		ITradePlugin TradingInterface();
	}
}
