/*
 * Holds a candle reply: the list of candles plus the granularity and instrument strings they
 * belong to.
 */
using System.Collections.Generic;

namespace Oanda.V20.Communication
{
    internal class GetCandles
    {
        public IList<Oanda.V20.Model.Candle> candles { get; set; }
        public string granularity { get; set; }
        public string instrument { get; set; }
    }
}
