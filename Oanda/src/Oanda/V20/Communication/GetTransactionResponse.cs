/*
 * Response shape for a single Transaction, paired with the last transaction ID as a string.
 */
using Oanda.V20.Model;
// ReSharper disable InconsistentNaming

namespace Oanda.V20.Communication
{
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "renaming"), System.Reflection.Obfuscation(Feature = "properties renaming")]
    public class GetTransactionResponse
    {
        public string lastTransactionID { get; set; }

        public Transaction transaction { get; set; }
    }
}
