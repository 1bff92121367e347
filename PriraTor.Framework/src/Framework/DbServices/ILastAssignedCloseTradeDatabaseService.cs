/*
 * Keeps the last assigned close trade for each account and instrument, with removal by account or
 * by complex instrument.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public interface ILastAssignedCloseTradeDatabaseService : IEntityDatabaseService<ILastAssignedCloseTrade>
    {
        /// <summary>
        /// lastAssignedCloseTradeID is nullable, so a row can name no close trade.
        /// </summary>
        ILastAssignedCloseTrade Create(long accountId, long instrumentID, long? lastAssignedCloseTradeID);
        
        void DeleteByAccountID(long accountID);

        void DeleteByComplexInstrument(InstrumentExt instrument);

        ILastAssignedCloseTrade LoadByAccountAndInstrumentID(long accountID, long instrumentID);
        IEnumerable<ILastAssignedCloseTrade> LoadByAccountID(long accountID);
    }
}
