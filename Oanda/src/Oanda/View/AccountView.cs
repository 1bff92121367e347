/*
 * Implements IAccountView with public setters on every property, including the Id, Name and
 * Currency that the interface only reads. It can be built empty or copied from an OandaRestApi
 * account record.
 */
using OandaRestApi.Model;
using Oanda.Common.Interfaces;
using Account = OandaRestApi.Model.Account;

namespace Oanda.View
{
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    public class AccountView : IAccountView
    {
        #region Properties

        public long Id { get; set; }

        public string Name { get; set; }

        public string Currency { get; set; }

        public bool Import { get; set; }

        public long LastTransactionID { get; set; }

        #endregion

        #region Constructors

        public AccountView()
        {

        }

        public AccountView(Account account)
        {
            Id = account.accountId;
            Currency = account.accountCurrency;
            Name = account.accountName;
            // Copied accounts start at -1, while the empty constructor leaves 0; Import stays
            // false in both.
            LastTransactionID = -1;
        }

        #endregion
    }
}
