/*
 * Describes one historical-data download job: the instrument, date range and bar size are fixed at
 * construction, while State (starting as Enqueued) and the RemoveCandidate flag can be changed by
 * any holder.
 */
using PriraTor.Common;
using System.Collections.Concurrent;
using System;

namespace PriraTor.Plugin.Model
{
    public class DownloadElement
    {
        public HistoricalInstrument Instrument { get; private set; }

        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }
        public BarSize Size { get; private set; }
        public bool RemoveCandidate { get; set; } = false;
        /// <summary>
        /// No transitions between these values are enforced here; any code may assign any State.
        /// </summary>
        public enum Status { Enqueued, Finished, Error, Postpone, Skip, InProgress };
        private Status _State = Status.Enqueued;
        public Status State { get => _State; set => _State = value; }

        public DownloadElement(HistoricalInstrument instrument, DateTime startDate, DateTime endDate, BarSize size)
        {
            Instrument = instrument;
            StartDate = startDate;
            EndDate = endDate;
            Size = size;
        }
    }
}
