/*
 * Records and lists handled transfers, identified by a transfer ID string, direction and account,
 * by forwarding calls to HandledTransfer.
 */
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
  public class HandledTranserDatabaseService : IHandledTranserDatabaseService
  {
    public IHandledTransfer Create(string transferID, TransferDirection direction, long accountID)
    {
      return HandledTransfer.Create(transferID, direction, accountID);
    }

    public IHandledTransfer[] GetAll()
    {
      return HandledTransfer.GetAll();
    }
  }
}
