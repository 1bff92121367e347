/*
 * Wrapper matching the JSON object whose accounts array GetAccountList unpacks; the field name is
 * what the serializer matches.
 */
using System.Collections.Generic;
using System.Reflection;
using OandaRestApi.Model;

namespace OandaRestApi.Communication
{
    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class GetAccountsResponse
    {
        public List<Account> accounts;
    }
}
