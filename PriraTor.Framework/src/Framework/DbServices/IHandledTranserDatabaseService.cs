/*
 * Records transfer IDs already handled, with their direction and account; only creation and a full
 * listing exist.
 */
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Enums; 

namespace PriraTor.Framework.DbServices
{
    public interface IHandledTranserDatabaseService
    {
        IHandledTransfer Create(string transferID, TransferDirection direction, long accountID);
        IHandledTransfer[] GetAll();
    }
}
