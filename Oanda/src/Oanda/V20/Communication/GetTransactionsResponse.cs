/*
 * Internal response shape carrying a list of Transaction records, plus the last transaction ID as
 * a string.
 */
using Oanda.V20.Model;
using System.Collections.Generic;

namespace Oanda.V20.Communication
{
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "renaming"), System.Reflection.Obfuscation(Feature = "properties renaming")]
    internal class GetTransactionsResponse
    {
        public string lastTransactionID { get; set; }

        public IList<Transaction> transactions { get; set; }
    }
}
