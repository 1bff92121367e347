/*
 * Exposes the record of the last closing trade assigned per account and instrument through the
 * database service interfaces. Every method forwards straight to a static member of
 * LastAssignedCloseTrade, so this class keeps no state and adds no checks. Entity-based calls
 * reduce the object to its key fields before forwarding.
 */
using System.Collections.Generic;
using PriraTor.ObjectModel;
using PriraTor.Common.Data;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.DbServices
{
    public class LastAssignedCloseTradeDatabaseService : ILastAssignedCloseTradeDatabaseService, IEntityDatabaseService<ILastAssignedCloseTrade>
    {
        #region ILastAssignedCloseTradeDatabaseService Members

        public ILastAssignedCloseTrade LoadByAccountAndInstrumentID(long accountID, long instrumentID)
        {
            return LastAssignedCloseTrade.LoadByAccountAndInstrumentID(accountID, instrumentID);
        }

        #endregion

        #region ICreateOperationDatabaseService Members

        public ILastAssignedCloseTrade Create(long accountId, long instrumentID, long? lastAssignedCloseTradeID)
        {
            return LastAssignedCloseTrade.Create(accountId, instrumentID, lastAssignedCloseTradeID);
        }

        #endregion

        public void DeleteByAccountID(long accountID)
        {
            LastAssignedCloseTrade.DeleteByAccountID(accountID);
        }

        public void DeleteByComplexInstrument(InstrumentExt instrument)
        {
            LastAssignedCloseTrade.DeleteByComplexInstrument(instrument);
        }

        /// <summary>
        /// Static, so it is reachable without an instance and sits outside the instance interfaces.
        /// </summary>
        public static IEnumerable<ILastAssignedCloseTrade> GetAll()
        {
            return LastAssignedCloseTrade.GetAll();
        }

        #region IGetByAccountDatabaseService Members

        public IEnumerable<ILastAssignedCloseTrade> LoadByAccountID(long accountID)
        {
            return LastAssignedCloseTrade.LoadByAccountID(accountID);
        }

        #endregion

        #region IEntityDatabaseService Members

        /// <summary>
        /// Only the ID is forwarded, and the entity must be non-null because its ID is read.
        /// </summary>
        public void Delete(ILastAssignedCloseTrade entity)
        {
            LastAssignedCloseTrade.Delete(entity.ID);
        }

        /// <summary>
        /// Rewrites the whole stored record located by ID from the entity's account, instrument and
        /// trade values.
        /// </summary>
        public void Update(ILastAssignedCloseTrade entity)
        {
            LastAssignedCloseTrade.Update(entity.ID, entity.AccountID, entity.InstrumentID, entity.TradeID);
        }
        #endregion
    }
}
