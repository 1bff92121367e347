/*
 * Provides equity records for an account through IEquityDatabaseService by forwarding every call
 * to static Equity members, holding no state itself. Reads cover a date range, a single date, an
 * account or everything. Writes cover single rows, bulk skeleton inserts and deletion of a whole
 * account's rows.
 */
using System;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
  public class EquityDatabaseService : IEquityDatabaseService
  {
    public IEquity[] GetByAccountIDOnDate(DateTime startDate, DateTime endDate, long accountID)
    {
      // The range bounds are forwarded in start, end order, followed by the account ID.
      return Equity.GetByAccountIDOnDate(startDate, endDate, accountID);
    }

    public IEquity GetByDate(DateTime date, long accountID)
    {
      return Equity.GetByDate(date, accountID);
    }

    public IEquity[] GetByAccountID(long accountID)
    {
      return Equity.GetByAccountID(accountID);
    }

    public IEquity[] GetAll()
    {
      return Equity.GetAll();
    }

    public void DeleteByAccountID(long accountId)
    {
      Equity.DeleteByAccountID(accountId);
    }

    public void CreateBulk(System.Collections.Generic.IEnumerable<EquitySkeleton> equityList)
    {
      Equity.CreateBulk(equityList);
    }

    public void Delete(IEquity entity)
    {
      // Only the ID is taken from the entity; no other property is consulted for the delete.
      Equity.Delete(entity.ID);
    }

    public void Update(IEquity entity)
    {
      // Only ID, Date, Value and AccountID reach the store, so any other state on the entity is
      // not written.
      Equity.Update(entity.ID, entity.Date, entity.Value, entity.AccountID);
    }

    public IEquity Create(DateTime date, decimal value, long accountID)
    {
      return Equity.Create(date, value, accountID);
    }
  }
}
