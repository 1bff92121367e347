/*
 * Holds the candles for one instrument at one granularity; both are plain strings, so no value is
 * checked here.
 */
using System.Collections.Generic;
using Oanda.V20.Model;

namespace Oanda.V20.Communication
{
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "renaming"), System.Reflection.Obfuscation(Feature = "properties renaming")]
    public class HistoricalData
    {
        public IList<Candle> candles { get; set; }

        public string granularity { get; set; }

        public string instrument { get; set; }
    }
}
