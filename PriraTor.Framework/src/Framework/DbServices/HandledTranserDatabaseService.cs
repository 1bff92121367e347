/*
 * Records a processed transfer by its transfer ID, direction and account, and lists all records,
 * passing both operations straight to cd.
 */
namespace PriraTor.Framework.DbServices
{
    using PriraTor.Database.Extensibility.Enums;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Services;

    public class HandledTranserDatabaseService : IHandledTranserDatabaseService
    {
        #region IHandledTranserDatabaseService Members

        public IHandledTransfer Create(string transferID, TransferDirection direction, long accountID)
        {
            return cd.akr(transferID, direction, accountID);
        }

        public IHandledTransfer[] GetAll()
        {
            return cd.akv();
        }
        #endregion
    }
}
