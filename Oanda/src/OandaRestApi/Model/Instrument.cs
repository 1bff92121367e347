/*
 * One tradable instrument from the instruments reply; pip stays the string received, and
 * maxTradeUnits is an int.
 */
using System.Reflection;

namespace OandaRestApi.Model
{
    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class Instrument
    {
        public string instrument { get; set; }
        public string displayName { get; set; }
        public string pip { get; set; }
        public int maxTradeUnits { get; set; }
    }
}
