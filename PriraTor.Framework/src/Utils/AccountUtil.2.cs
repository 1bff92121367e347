using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Utils
{
    /// <summary>
    /// Contains utilities for Account.
    /// </summary>
    public class AccountUtil
    {
        /// <summary>
        /// Sets the master account.
        /// </summary>
        /// <param name="newMasterAccount">The new master account.</param>
        /// <param name="accountDatabaseService">The account database service.</param>
        public static void SetMasterAccount(AccountExt newMasterAccount, IAccountDatabaseService accountDatabaseService)
        {
            // The historical data module moves from the old master to the new one, and both flags
            // are swapped before saving. If the new account is already the master, the module is
            // set and then cleared on the same object.
            AccountExt oldMasterAccount = accountDatabaseService.MasterAccount();
            newMasterAccount.HistoricalDataModule = oldMasterAccount.HistoricalDataModule;
            oldMasterAccount.HistoricalDataModule = null;
            newMasterAccount.Master = true;
            oldMasterAccount.Master = false;
            // The old master is saved first, so if the second update fails, no account is left
            // marked as master.
            accountDatabaseService.Update(oldMasterAccount);
            accountDatabaseService.Update(newMasterAccount);
        }
    }
}
