using System.Reactive.Subjects;

namespace PriraTor.Plugin.Model
{
	/// <summary>
	/// Set of channels handed to a data feed plugin in Initialize. The plugin publishes history,
	/// status and quotes through the methods and listens on the two subjects for requests.
	/// </summary>
	public interface IDataFeedChannels
	{
		/// <summary>
		/// Channel that accepts downloaded data (history download)
		/// </summary>
		void PublishHistorical(PriraTor.Common.IPriceHistory element);
		/// <summary>
		/// Channel to send messages to the data feed management component (status change for instance)
		/// </summary>
		void PublishStatus(DataFeedStatusMessage message);
		/// <summary>
		/// Channel to send real time price message to
		/// </summary>
		void PublishRealTime(PriraTor.Common.IQuoteUpdateElement element);

		/// <summary>
		/// Channel to ask for download of elements. The subject itself is where the plugin could subscribe to receive download requests.
		/// Please note that the channels are monitored by the property QueueSize. MaxElements and InstrumentFilter are only suggestion, plugin can
		/// interpret it on their own.
		/// </summary>
		ISubject<DownloadCommand> DownloadElements { get; }
		/// <summary>
		/// Subject on which the plugin receives requests to start or stop live prices for an
		/// instrument, each carrying a SubscriptionState.
		/// </summary>
		ISubject<SubscriptionChange> RealTimeSubscriptions { get; }
	}
}
