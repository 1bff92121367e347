/*
 * Holds the id and tags of one entry in the account list that RestServiceV2.GetAccountList
 * deserializes.
 */
namespace Oanda.V20.Model
{
    using System.Collections.Generic;
    using System.Reflection;

    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class Account
    {
        public string id { get; set; }

        public IList<object> tags { get; set; }
    }
}
