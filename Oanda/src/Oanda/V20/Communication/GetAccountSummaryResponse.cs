/*
 * Response shape holding an extended account record and the last transaction ID as a string, while
 * AccountView stores that ID as a long.
 */
using Oanda.V20.Model;
// ReSharper disable InconsistentNaming

namespace Oanda.V20.Communication
{
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "renaming"), System.Reflection.Obfuscation(Feature = "properties renaming")]
    public class GetAccountSummaryResponse
    {
        public AccountExtended account { get; set; }

        public string lastTransactionID { get; set; }
    }
}
