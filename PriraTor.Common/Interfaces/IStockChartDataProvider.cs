// What the chart control and the program ask of the quote feed (PriraTor.Common.Interfaces), written from the callers.
using System;

namespace PriraTor.Common.Interfaces
{
    public interface IStockChartDataProvider
    {
        event EventHandler QuoteDownloadModuleChanged;
        IObservable<IPriceHistory> HistoricalDataStream { get; }
        IObservable<IQuoteUpdateElement> RealTimeDataStream { get; }
        BarSize[] SupportedBarSizes { get; }
        bool LoadOfflineData(IHistoricalInstrument instrument, BarSize barSize);
        void LoadOnDemand(IHistoricalInstrument instrument, BarSize barSize);
        DateTime OffsetDateTime(DateTime date);
    }
}
