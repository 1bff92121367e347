using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Plugin.Import;

namespace PriraTor.Plugin.Model
{
	/// <summary>
	/// Interface that a data feed plugin must implement
	/// </summary>
	public interface IDataFeedPlugin
	{
		/// <summary>
		/// Initialize the datafeed, setup channel communication
		/// </summary>
		void Initialize(ImportContext services, IDataFeedChannels channels);

		/// <summary>
		/// A short title ideaally starting with Provider: Information.
		/// This property should be available in all datafeed state. If you cannot return the name (for download element management), return an empty string
		/// </summary>
		string ShortDescription { get; }

		/// <summary>
		/// Connect to the remote server. Asynchronous functions should not be used.
		/// </summary>
		bool Connect();

		/// <summary>
		/// Called when the datafeed is not needed anymore
		/// </summary>
		void Disconnect();

		/// <summary>
		/// An identifier identifying the datafeed plugin
		/// </summary>
		string ID { get; }

		/// <summary>
		/// If true, the setup button will be enabled
		/// </summary>
		bool HasSetup { get; }

		/// <summary>
		/// Called when setup button is pushed
		/// </summary>
		void ShowSetup();

		/// <summary>
		/// List of supported way of getting historical data. Daily is will be downloaded often, minute data might be downloaded only once and store locally
		/// </summary>
		IList<BarSize> SupportedMethods { get; }

		/// <summary>
		/// Asset categories this data feed can serve.
		/// </summary>
		IList<InstrumentType> SupportedAssetCategories { get; }

		/// <summary>
		/// If true, the plugin is expected to handle RealTimeSubscriptions and publish quotes
		/// through PublishRealTime.
		/// </summary>
		bool SupportsRealTime { get; }
		/// <summary>
		/// If true, this plugin is hidden from view
		/// </summary>
		bool Hidden { get; }
	}
}
