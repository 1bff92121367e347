/*
 * The trade id and unit count nested inside a Transaction as its tradeOpened object.
 */
using System.Reflection;

namespace OandaRestApi.Model
{
    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class TradeOpened
    {
        public long id { get; set; }
        public long units { get; set; }
    }
}
