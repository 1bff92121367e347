/*
 * Reads and writes cash transaction records through the shared DbFacade data layer and returns
 * them as CashTransactionExt view objects. Every query result passes through the base class's Map
 * or MapEnumerable, which turn ICashTransaction records into CashTransactionExt. The list lookups
 * call ToArray, so the facade's sequence is read in full before the method returns. Writes go the
 * other way: Update and Delete accept either form of a record and pass its fields or ID straight
 * to the facade, while BulkSave hands skeletons over without mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PriraTor.Common;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.DbServices
{
    public class CashTransactionDatabaseService : ServiceBaseWithAutoMapper<ICashTransaction, CashTransactionExt>, ICashTransactionDatabaseService
    {
        private readonly ITradeDatabaseService _tradeDatabaseService;

        public CashTransactionDatabaseService(ITradeDatabaseService tradeDatabaseService, IAutoMapperService autoMapperService) : base(autoMapperService)
        {
            _tradeDatabaseService = tradeDatabaseService;
        }

        public CashTransactionExt[] GetAll()
        {
            return MapEnumerable(DbFacade.CashTransaction_SelectAll()).ToArray();
        }

        public CashTransactionExt[] GetByAccountID(long accountID)
        {
            return MapEnumerable(DbFacade.CashTransaction_SelectByAccountID(accountID)).ToArray();
        }

        public CashTransactionExt[] GetByPositionID(long posID)
        {
            return MapEnumerable(DbFacade.CashTransactions_GetByPositionID(posID)).ToArray();
        }

        /// <summary>
        /// Filters by a date range and a single account; the facade receives the dates before the
        /// account ID, in the same order as this method's parameters.
        /// </summary>
        public CashTransactionExt[] GetByAccountIDOnDate(DateTime startDate, DateTime endDate, long accountID)
        {
            return MapEnumerable(DbFacade.CashTransactions_SelectByAccountIDOnDate(startDate, endDate, accountID)).ToArray();
        }
        
        public CashTransactionExt[] GetByBindSplitPositionID(long bindSplitPositionID)
        {
            return MapEnumerable(DbFacade.CashTransactions_SelectByBindSplitPositionID(bindSplitPositionID)).ToArray();
        }

        /// <summary>
        /// Looks up one record by its string transaction ID, not by the numeric ID, and maps that
        /// single result to a CashTransactionExt.
        /// </summary>
        public CashTransactionExt LoadByTransactionID(string transactionID)
        {
            return Map(DbFacade.CashTransaction_LoadByTransactionID(transactionID));
        }

        /// <summary>
        /// Skeletons go to the facade unmapped and nothing is returned, so a bulk save gives
        /// callers no IDs or view objects back.
        /// </summary>
        public void BulkSave(IEnumerable<CashTransactionSkeleton> cashTransactions)
        {
            DbFacade.CashTransaction_BulkSave(cashTransactions);
        }

        public void DeleteTemporaryAll()
        {
            DbFacade.CashTransaction_DeleteTemporaryAll();
        }

        public void Delete(CashTransactionExt entity)
        {
            DbFacade.CashTransaction_Delete(entity.ID);
        }

        /// <summary>
        /// Overwrites the stored record identified by entity.ID with all thirteen fields listed
        /// here. The ICashTransaction overload below sends the same list, so a field added to one
        /// call must be added to both.
        /// </summary>
        public void Update(CashTransactionExt entity)
        {
            DbFacade.CashTransaction_Update(entity.ID, entity.Date, entity.Value, entity.Type, entity.AccountID,
                                            entity.Description, entity.ISOCurrencySymbol, entity.BindOpenTradeID,
                                            entity.Temporary,
                                            entity.ExchangeRate, entity.TransactionID, entity.BindSplitPositionID,
                                            entity.ReportDate);
        }

        public void Delete(ICashTransaction entity)
        {
            DbFacade.CashTransaction_Delete(entity.ID);
        }

        public void Update(ICashTransaction entity)
        {
            DbFacade.CashTransaction_Update(entity.ID, entity.Date, entity.Value, entity.Type, entity.AccountID,
                                            entity.Description, entity.ISOCurrencySymbol, entity.BindOpenTradeID,
                                            entity.Temporary,
                                            entity.ExchangeRate, entity.TransactionID, entity.BindSplitPositionID,
                                            entity.ReportDate);
        }

        /// <summary>
        /// Creates a record and returns it mapped. When reportDate is left out it is passed on as
        /// null. No split-position binding is taken here, unlike in Update, so that link can only
        /// be written later through Update.
        /// </summary>
        public CashTransactionExt Create(DateTime date, decimal value, CashTransactionType type, long accountID, string description, string currency,
                                         long? bindOpenTradeID, bool temporary, decimal exchangeRate, string transactionID, DateTime? reportDate=null)
        {
            return Map(DbFacade.CashTransaction_Create(date, value, type, accountID, description, currency,
                                                       bindOpenTradeID, temporary, exchangeRate, transactionID, reportDate));
        }
        
        /// <summary>
        /// Returns the facade's string for the given transaction ID as it is, without mapping.
        /// </summary>
        public string GetRealTransactionID(string transactionID)
        {
            return DbFacade.CashTransaction_GetRealTransactionID(transactionID);
        }
    }
}
