/*
 * The candles reply for one instrument and granularity; its candles list is what the importer
 * converts and publishes in order.
 */
using System.Collections.Generic;
using System.Reflection;

namespace OandaRestApi.Model
{
    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class HistoricalData
    {
        public string instrument { get; set; }
        public string granularity { get; set; }

        public List<Candle> candles { get; set; }
    }
}
