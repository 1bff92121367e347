/*
 * Coordinates historical quote downloads. It holds the selected data feed plugin, which can be set
 * from a plugin or an ID, and exposes the price context. It reports status, running state and
 * intraday support. It starts downloads for all or for given instruments, writes price history,
 * and clears the cache or one instrument's data.
 */
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using PriraTor.Plugin.Model;
using PriraTor.View;

namespace PriraTor.ServiceModel
{
    public interface IQuoteFeedService
    {
        List<HistoricalDataPluginView> ImportPlugins { get; }
        bool ImportRunning { get; }
        bool QuoteModuleIsSet { get; }
        IPriceHistoryWorkingContext PriceContext { get; }
        bool SelectedPluginSupportsIntraday { get; }

        void ClearHistoricalData(InstrumentExt instrument);
        void Destruct();
        void DropCache();
        HistoricalDataPluginView GetHistoricalPlugin();
        void OnNextStatus(DataFeedStatusMessage ex);
        void SetHistoricalPlugin(IDataFeedPlugin plugin);
        void SetHistoricalPlugin(string pluginId);
        void ShowSetup(HistoricalDataPluginView historicalDataPluginView);
        void StartDownload();
        void StartDownload(bool intraday, bool async);
        /// <summary>
        /// Defaults to a non-intraday, asynchronous download; the parameterless overload takes
        /// neither choice from the caller.
        /// </summary>
        void StartDownload(IEnumerable<IHistoricalInstrument> instruments, 
            bool intraday = false, bool async = true);
        /// <summary>
        /// updateLastUpdated defaults to true.
        /// </summary>
        void UpdatePriceHistory(IList<IPriceHistory> elements, bool updateLastUpdated = true);
    }
}
