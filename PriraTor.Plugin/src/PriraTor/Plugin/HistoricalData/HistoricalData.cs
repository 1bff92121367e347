/*
 * Defines the contract for plugins that download historical price bars. The host describes each
 * request as a DownloadElement holding an instrument, a period and a bar size, passes the set
 * through an IDownloadElementStorage with SetDownloadQueue, and then calls Download. Each element
 * carries a State that starts at Enqueued and can be set to Finished, Error or Postpone. A plugin
 * advertises the bar sizes and asset categories it supports.
 */
using System;
using System.Collections.Generic;
using PriraTorPlugins;
using PriraTor.Plugin.Import;

namespace PriraTor.Plugin.HistoricalData
{
	/// <summary>
	/// Explicit values from 0 to 5; a stored number maps to the member with that value.
	/// </summary>
	public enum BarSize
	{
		Daily = 0,
		Hourly = 1,
		ThirdtyMin = 2,
		FifteenMin = 3,
		FiveMin = 4,
		Snapshot = 5
	}
	public class DownloadElement
	{
		public enum Status
		{
			Enqueued,
			Finished,
			Error,
			Postpone
		}

		/// <summary>
		/// Every element starts as Enqueued, and State is the only member that can change after
		/// construction.
		/// </summary>
		private Status _State = Status.Enqueued;

		public HistoricalInstrument Instrument
		{
			get; private set;
		}
		public DateTime StartDate
		{
			get; private set;
		}
		public DateTime EndDate
		{
			get; private set;
		}
		public BarSize Size
		{
			get; private set;
		}
		public Status State
		{
			get { return _State; }
			set { _State = value; }
		}

		public DownloadElement(HistoricalInstrument instrument, DateTime startDate, DateTime endDate, BarSize size)
		{
			this.Instrument = instrument;
			this.StartDate = startDate;
			this.EndDate = endDate;
			this.Size = size;
		}
	}
	/// <summary>
	/// Exposes the queued elements as an array together with their count.
	/// </summary>
	public interface IDownloadElementStorage
	{
		DownloadElement[] GetElements();
		int Count { get; }
	}
	/// <summary>
	/// Defines the Plugin API
	/// </summary>
	public interface IHistoricalDataPlugin : IDisposable
	{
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
		/// Initializes the Plugin. 
		/// back.
		/// </summary>
		void Initialize(ImportContext services);

		/// <summary>
		/// Connect to source
		/// </summary>
		bool Connect();

		/// <summary>
		/// Disconnect to source
		/// </summary>
		void Disconnect();

		/// <summary>
		/// Cancel the any operation run in parallel.
		/// </summary>
		void CancelOperation();

		/// <summary>
		/// Sets the Download Elements
		/// </summary>
		/// <param name="downloadElements"></param>
		void SetDownloadQueue(IDownloadElementStorage downloadElements);

		/// <summary>
		/// Download the queue
		/// </summary>
		void Download();

		/// <summary>
		/// Get a list of supported intervals
		/// </summary>
		IList<BarSize> SupportedMethods { get; }

		/// <summary>
		/// List of supported asset categories by the plugin
		/// </summary>
		IList<PriraTorPlugins.Instrument.TradeType> SupportedAssetCategories { get; }
	}
}
