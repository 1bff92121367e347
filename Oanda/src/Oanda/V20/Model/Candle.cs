/*
 * Holds one deserialized price bar: Candle has its time, volume and a completeness flag, and Mid
 * has its four prices as strings. Util.ConvertCandle reads o, c, h and l as open, close, high and
 * low, parses them with en-US, and builds a HistoricalPrice.
 */
namespace Oanda.V20.Model
{
    using System.Reflection;

    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class Mid
    {
        public string c { get; set; }

        public string h { get; set; }

        public string l { get; set; }

        public string o { get; set; }
    }

    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class Candle
    {
        public bool complete { get; set; }

        public Mid mid { get; set; }

        public string time { get; set; }

        public int volume { get; set; }
    }
}
