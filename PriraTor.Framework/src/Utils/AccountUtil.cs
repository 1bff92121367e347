/*
 * Moves the master role from the account the database currently marks as master to a given
 * account, carrying the historical data module across. Both accounts are changed in memory before
 * either is saved. The old master is saved first, so between the two updates the store holds no
 * master rather than two.
 */
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.DbServices;
using PriraTor.Database.Extensibility.Services;

namespace PriraTor.Utils
{
    public class AccountUtil
    {
        public static void SetMasterAccount(AccountExt newMasterAccount, IAccountDatabaseService accountDatabaseService)
        {
            var currentMasterAccount = accountDatabaseService.MasterAccount();

            newMasterAccount.HistoricalDataModule = currentMasterAccount.HistoricalDataModule;
            currentMasterAccount.HistoricalDataModule = null;
            newMasterAccount.Master = true;
            currentMasterAccount.Master = false;

            accountDatabaseService.Update(currentMasterAccount);
            accountDatabaseService.Update(newMasterAccount);
        }
    }
}
