/*
 * Describes one historical-data download: which instrument, the start-to-end date range and the
 * bar size.
 */
using System;
using PriraTor.Common;

namespace PriraTor.Plugin.Model
{
    public class DownloadCommand
    {
        public IHistoricalInstrument Instrument { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public BarSize BarSize { get; set; }
    }
}
