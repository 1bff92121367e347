/*
 * Internal response shape wrapping a list of Account records; the list is null until assigned.
 */
using Oanda.V20.Model;
using System.Collections.Generic;

namespace Oanda.V20.Communication
{
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "renaming"), System.Reflection.Obfuscation(Feature = "properties renaming")]
    internal class GetAccountsResponse
    {
        public IList<Account> accounts { get; set; }
    }
}
