/*
 * Holds the descriptive and bookkeeping fields of a tradable instrument, with ToString and
 * Description falling back to the ticker.
 */
using System;

using PriraTor.Common;


namespace PriraTor.Plugin.Model
{
    public class Instrument : IHistoricalInstrument
    {
        public string Ticker { get; set; }
        private string _Description;
        public string Description {
            // Returns Ticker when the stored description is null or empty, so setting Description
            // to "" restores the fallback.
            get {
                if (string.IsNullOrEmpty(_Description))
                    return Ticker;
                return _Description;
            }
            set => _Description = value;
        }

        public string Currency { get; set; }
        public decimal Multiplier { get; set; }
        public InstrumentType Type { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public OptionType OptionType { get; set; }
        public decimal Strike { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, though the setter still accepts null.
        /// </summary>
        private string _UnderlyingSymbol = "";
        public String UnderlyingSymbol { get => _UnderlyingSymbol; set => _UnderlyingSymbol = value; }

        public string Exchange { get; set; }
        public long ID { get; set; }
        public long? UnderlyingInstrumentID { get; set; }
        public bool Benchmark { get; set; } = false;
        public bool WatchList { get; set; } = false;
        public bool UpdateHistory { get; set; } = false;
        public override string ToString()
        {
            return Ticker;
        }
        public long? ConId { get; set; } = null;
    }
}
