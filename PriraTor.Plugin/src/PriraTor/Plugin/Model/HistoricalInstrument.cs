/*
 * Pairs an instrument with a thread-safe queue of price bars, and defines the bar type. A
 * HistoricalInstrument is built by copying descriptive fields from any IHistoricalInstrument, and
 * its queue starts empty. The queue is exposed directly, so producers can enqueue bars and
 * consumers dequeue them concurrently without extra locking. HistoricalPrice holds one bar, with
 * nullable open, close, high, low and volume values.
 */
using PriraTor.Common;
using System.Collections.Concurrent;

namespace PriraTor.Plugin.Model
{
    public class HistoricalInstrument : Instrument
    {
        /// <summary>
        /// Readonly, so the queue reference never changes; only its contents do.
        /// </summary>
        private readonly ConcurrentQueue<HistoricalPrice> _HistoricalPrices = new ConcurrentQueue<HistoricalPrice>();

        public ConcurrentQueue<HistoricalPrice> HistoricalPrices => _HistoricalPrices;

        private HistoricalInstrument()
        {

        }

        /// <summary>
        /// Copies only the listed descriptive fields; ID, ConId, UnderlyingInstrumentID and the
        /// Benchmark, WatchList and UpdateHistory flags keep their defaults.
        /// </summary>
        public HistoricalInstrument(IHistoricalInstrument instrument)
        {
            Ticker = instrument.Ticker;
            Description = instrument.Description;
            Currency = instrument.Currency;
            ExpirationDate = instrument.ExpirationDate;
            Exchange = instrument.Exchange;
            OptionType = instrument.OptionType;
            Type = instrument.Type;
            Strike = instrument.Strike;
            Multiplier = instrument.Multiplier;
            UnderlyingSymbol = instrument.UnderlyingSymbol;
        }
    }

    public class HistoricalPrice : IPriceHistory, ILastPrice
    {
        public long InstrumentID { get; set; }
        public System.DateTime Date { get; set; }
        public BarSize BarSize { get; set; }
        public decimal? Open { get; set; }
        public decimal? Close { get; set; }
        public decimal? High { get; set; }
        public decimal? Low { get; set; }
        public decimal? Volume { get; set; }
        public decimal OpenInterest { get; set; }
        /// <summary>
        /// Max and Min share storage with High and Low, so writing Max = 10 makes High 10 as well.
        /// </summary>
        public decimal? Max { get { return High; } set { High = value; } }

        public decimal? Min { get { return Low; } set { Low = value; } }

        public bool LastElement { get; set; }
        public DataSource Source { get; set; } = DataSource.Unknown;




        public HistoricalPrice()
        {

        }

        /// <summary>
        /// Chains to the eight-argument constructor with zero open interest, then sets
        /// InstrumentID; the other constructors leave InstrumentID at 0.
        /// </summary>
        public HistoricalPrice(long instrumentID, System.DateTime date, BarSize barSize, decimal open, decimal close, decimal high, decimal low, decimal volume)
             : this(date, barSize, open, close, high, low, volume, decimal.Zero)
        {
            InstrumentID = instrumentID;
        }
        public HistoricalPrice(System.DateTime date, BarSize barSize, decimal open, decimal close, decimal high, decimal low, decimal volume)
      : this(date, barSize, open, close, high, low, volume, decimal.Zero)
        {

        }

        public HistoricalPrice(System.DateTime date, BarSize barSize, decimal open, decimal close, decimal high, decimal low, decimal volume, decimal openInterest)
        {
            Date = date;
            BarSize = barSize;
            Open = open;
            Close = close;
            High = high;
            Low = low;
            Volume = volume;
            OpenInterest = openInterest;
        }
    }
}
