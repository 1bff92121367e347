/*
 * One price bar from the candles reply; the Mid fields hold midpoint prices because
 * GetHistoricalData asks for candleFormat=midpoint, and time stays the raw string received.
 */
using System.Reflection;

namespace OandaRestApi.Model
{
    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class Candle
    {
        public string time { get; set; }
        public decimal openMid { get; set; }
        public decimal highMid { get; set; }
        public decimal lowMid { get; set; }
        public decimal closeMid { get; set; }
        public int volume { get; set; }
        public bool complete { get; set; }
    }
}
