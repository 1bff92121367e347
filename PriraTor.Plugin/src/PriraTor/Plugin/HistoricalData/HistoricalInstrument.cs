/*
 * Extends an instrument with a series of price bars and a last price; each bar is an immutable
 * record of open, close, high, low and volume for a date and bar size.
 */
using System;
using System.Collections.Generic;
using PriraTorPlugins;

namespace PriraTor.Plugin.HistoricalData
{
    public class HistoricalInstrument : Instrument
    {
        /// <summary>
        /// The list is created once and has no setter, so callers fill the series in place through
        /// Add rather than replacing the list.
        /// </summary>
        private readonly List<HistoricalPrice> _HistoricalPrices = new List<HistoricalPrice>();
        public List<HistoricalPrice> HistoricalPrices
        {
            get
            {
                return _HistoricalPrices;
            }
        }
        public decimal LastPrice { get; set; }
    }

    public class HistoricalPrice
    {
        public DateTime Date { get; private set; }
        public BarSize BarSize { get; private set; }
        public decimal Open { get; private set; }
        public decimal Close { get; private set; }

        public decimal High { get; private set; }
        public decimal Low { get; private set; }
        public decimal Volume { get; private set; }

        /// <summary>
        /// The parameters take close before high and low, not open-high-low-close order, so
        /// positional callers must follow this sequence; values are set only here.
        /// </summary>
        public HistoricalPrice(DateTime date, BarSize barSize, decimal open, decimal close, decimal high, decimal low, decimal volume)
        {
            Date = date;
            BarSize = barSize;

            Open = open;
            Close = close;
            High = high;
            Low = low;
            Volume = volume;


        }
    }
}
