/*
 * Wrapper matching the JSON object whose transactions array GetTransactionHistory unpacks; the
 * field name is what the serializer matches.
 */
using System.Collections.Generic;
using System.Reflection;
using OandaRestApi.Model;

namespace OandaRestApi.Communication
{
    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class GetTransactionHistoryResponse
    {
        public List<Transaction> transactions;
    }
}
