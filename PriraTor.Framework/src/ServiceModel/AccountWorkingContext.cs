/*
 * Caches all accounts in a dictionary keyed by ID, built once at construction, and serves them as
 * arrays filtered by the Virtual flag. A lookup by an unknown ID reloads the whole dictionary
 * before giving up, so accounts added after construction can still be found.
 */
namespace PriraTor.ServiceModel
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;

    using ObjectModel;

    public class AccountWorkingContext
    {
        private Dictionary<long, Account> accounts;

        public AccountWorkingContext()
        {
            this.LoadAccounts();
        }

        private void LoadAccounts()
        {
            this.accounts = Account.GetAll().ToDictionary(e => e.ID);
        }

        public Account[] GetAll()
        {
            return this.accounts.Values.ToArray();
        }

        public Account[] GetAllNonVirtual()
        {
            return this.accounts.Values.Where(e => !e.Virtual).ToArray();
        }

        public Account[] GetAllVirtual()
        {
            return this.accounts.Values.Where(e => e.Virtual).ToArray();
        }

        public Account GetByID(long id)
        {
            if (this.accounts.TryGetValue(id, out var account))
            {
                return account;
            }

            this.LoadAccounts();
            // Null is returned only when the ID is absent even after the reload.
            return this.accounts.ContainsKey(id) ? this.accounts[id] : null;
        }
    }
}
