/*
 * One account record as the serializer fills it from the accounts reply: numeric id, name,
 * currency and margin rate.
 */
using System.Reflection;

namespace OandaRestApi.Model
{
    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class Account
    {
        public long accountId { get; set; }
        public string accountName { get; set; }
        public string accountCurrency { get; set; }
        public decimal marginRate { get; set; }
    }
}
