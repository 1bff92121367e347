/*
 * One open position from the positions reply: instrument, unit count, side text and average price.
 */
using System.Reflection;

namespace OandaRestApi.Model
{
    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class OpenPosition
    {
        public string instrument { get; set; }
        public long units { get; set; }
        public string side { get; set; }
        public decimal avgPrice { get; set; }
    }
}
