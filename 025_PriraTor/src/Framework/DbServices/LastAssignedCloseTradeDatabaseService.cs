/*
 * Forwards reads, creates, updates and deletes of last-assigned close trade records to static
 * LastAssignedCloseTrade members. Records are looked up by account and instrument pair, by account
 * alone or all at once. Deletes work by record ID, by account or by a complex instrument. GetAll
 * is static and is therefore reached through the class rather than an instance.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
  public class LastAssignedCloseTradeDatabaseService : ILastAssignedCloseTradeDatabaseService
  {
    public ILastAssignedCloseTrade LoadByAccountAndInstrumentID(long accountID, long instrumentID)
    {
      return LastAssignedCloseTrade.LoadByAccountAndInstrumentID(accountID, instrumentID);
    }

    public ILastAssignedCloseTrade Create(long accountId, long instrumentID, long? lastAssignedCloseTradeID)
    {
      // The close-trade ID is nullable, so a record can be created for an account and instrument
      // before any close trade is assigned.
      return LastAssignedCloseTrade.Create(accountId, instrumentID, lastAssignedCloseTradeID);
    }

    public void DeleteByAccountID(long accountID)
    {
      LastAssignedCloseTrade.DeleteByAccountID(accountID);
    }

    public void DeleteByComplexInstrument(InstrumentExt instrument)
    {
      // The whole InstrumentExt is forwarded, so LastAssignedCloseTrade chooses which of its
      // properties select the rows to delete.
      LastAssignedCloseTrade.DeleteByComplexInstrument(instrument);
    }

    public static IEnumerable<ILastAssignedCloseTrade> GetAll()
    {
      return LastAssignedCloseTrade.GetAll();
    }

    public IEnumerable<ILastAssignedCloseTrade> LoadByAccountID(long accountID)
    {
      return LastAssignedCloseTrade.LoadByAccountID(accountID);
    }

    public void Delete(ILastAssignedCloseTrade entity)
    {
      // Deletes by the entity's ID through DeleteById.
      LastAssignedCloseTrade.DeleteById(entity.ID);
    }

    public void Update(ILastAssignedCloseTrade entity)
    {
      // The entity's TradeID fills the position that Create fills with the last-assigned close
      // trade ID.
      LastAssignedCloseTrade.Update(entity.ID, entity.AccountID, entity.InstrumentID, entity.TradeID);
    }
  }
}
