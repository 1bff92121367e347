/*
 * Forwards each account equity operation to a matching call on hg and keeps no cache or state.
 * Reads can select by account, by a single date, or by a start and end date. The
 * IEntityDatabaseService members pass an entity's fields on one by one.
 */
namespace PriraTor.Framework.DbServices
{
    using System;
    using System.Collections.Generic;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Database.Extensibility.Skeletons;

    public class EquityDatabaseService
        : IEquityDatabaseService, IEntityDatabaseService<IEquity>
    {
        public IEquity[] GetByAccountIDOnDate(DateTime startDate, DateTime endDate, long accountID)
        {
            // startDate and endDate are passed together with accountID, in that order, to hg.bsi.
            return hg.bsi(startDate, endDate, accountID);
        }

        public IEquity GetByDate(DateTime date, long accountID)
        {
            return hg.bsh(date, accountID);
        }

        public IEquity[] GetByAccountID(long accountID)
        {
            return hg.bsg(accountID);
        }

        public IEquity[] GetAll()
        {
            return hg.bsf();
        }

        public void DeleteByAccountID(long accountId)
        {
            hg.bse(accountId);
        }
        
        public void CreateBulk(IEnumerable<EquitySkeleton> equityList)
        {
            hg.bsj(equityList);
        }

        #region IEntityDatabaseService<IEquity> Members

        public void Delete(IEquity entity)
        {
            // Only the entity's ID is passed on; its other fields play no part in the delete.
            hg.bsd(entity.ID);
        }

        public void Update(IEquity entity)
        {
            // Every field except the ID is sent, so a caller has to set Date, Value and AccountID
            // on the entity before it calls Update.
            hg.bsb(entity.ID, entity.Date, entity.Value, entity.AccountID);
        }

        public IEquity Create(DateTime date, decimal value, long accountID)
        {
            return hg.bsa(date, value, accountID);
        }

        #endregion
    }
}
