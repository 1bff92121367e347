/*
 * Passes cash-transaction reads and writes straight to the CashTransaction data class, with no
 * caching. Results are turned into CashTransactionExt through the base class's Map and
 * MapEnumerable helpers. Methods that return lists copy the mapped sequence into an array, so the
 * query runs before the method returns. Updates and deletes are offered for both the Ext type and
 * the ICashTransaction interface. Both forms send the same fields, keyed by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using CashTransactionType = PriraTor.Common.CashTransactionType;

namespace PriraTor.Framework.DbServices
{
    public class CashTransactionDatabaseService
        : ServiceBaseWithAutoMapper<ICashTransaction, CashTransactionExt>, ICashTransactionDatabaseService, IEntityDatabaseService<ICashTransaction>
    {
        #region Fields

        private readonly ITradeDatabaseService _TradeDatabaseService;

        #endregion

        #region Ctor

        public CashTransactionDatabaseService(ITradeDatabaseService tradeDatabaseService,
            IAutoMapperService autoMapperService) :
            base(autoMapperService)
        {
            _TradeDatabaseService = tradeDatabaseService;
        }

        #endregion

        #region ICashTransactionDatabaseService

        /// <summary>
        /// Maps every stored transaction. The array is built at once rather than left as a deferred
        /// sequence.
        /// </summary>
        public CashTransactionExt[] GetAll()
        { return MapEnumerable(CashTransaction.GetAll()).ToArray(); }

        public CashTransactionExt[] GetByAccountID(long accountID)
        { return MapEnumerable(CashTransaction.GetByAccountID(accountID)).ToArray(); }

        public CashTransactionExt[] GetByPositionID(Int64 posID)
        { return MapEnumerable(CashTransaction.GetByPositionID(posID)).ToArray(); }

        /// <summary>
        /// Passes the date range and account to the database query unchanged. Any filtering on the
        /// bounds happens there.
        /// </summary>
        public CashTransactionExt[] GetByAccountIDOnDate(DateTime startDate, DateTime endDate, Int64 accountID)
        { return MapEnumerable(CashTransaction.GetByAccountIDOnDate(startDate, endDate, accountID)).ToArray(); }

        public CashTransactionExt[] GetByBindSplitPositionID(long bindSplitPositionID)
        { return MapEnumerable(CashTransaction.GetByBindSplitPositionID(bindSplitPositionID)).ToArray(); }

        /// <summary>
        /// The loaded row is passed to Map as it is, including whatever the data class returns when
        /// no row has that transaction ID.
        /// </summary>
        public CashTransactionExt LoadByTransactionID(String transactionID)
        {
            var transaction = CashTransaction.LoadByTransactionID(transactionID);
            return Map(transaction);
        }

        /// <summary>
        /// The skeletons go to the database without being mapped.
        /// </summary>
        public void BulkSave(IEnumerable<CashTransactionSkeleton> cashTransactions)
        { CashTransaction.BulkSave(cashTransactions); }

        /// <summary>
        /// Removes every transaction the database marks as temporary.
        /// </summary>
        public void DeleteTemporaryAll()
        { CashTransaction.DeleteTemporaryAll(); }
        #endregion

        #region IEntityDatabaseService<CashTransactionExt>

        /// <summary>
        /// Deletes by ID only. The other fields of the entity are not used.
        /// </summary>
        public void Delete(CashTransactionExt entity)
        { CashTransaction.Delete(entity.ID); }

        public void Update(CashTransactionExt entity)
        {
            // Writes every stored field back, keyed by entity.ID. Changing a field here means
            // changing the matching interface overload below too.
            CashTransaction.Update(
                entity.ID,
                entity.Date,
                entity.Value,
                entity.Type,
                entity.AccountID,
                entity.Description,
                entity.ISOCurrencySymbol,
                entity.BindOpenTradeID,
                entity.Temporary,
                entity.ExchangeRate,
                entity.TransactionID,
                entity.BindSplitPositionID,
                entity.ReportDate);
        }

        #endregion
        #region IEntityDatabaseService<ICashTransaction>

        /// <summary>
        /// Same as the Ext overload, for callers that hold only the interface.
        /// </summary>
        public void Delete(ICashTransaction entity)
        { CashTransaction.Delete(entity.ID); }

        public void Update(ICashTransaction entity)
        {
            CashTransaction.Update(
                entity.ID,
                entity.Date,
                entity.Value,
                entity.Type,
                entity.AccountID,
                entity.Description,
                entity.ISOCurrencySymbol,
                entity.BindOpenTradeID,
                entity.Temporary,
                entity.ExchangeRate,
                entity.TransactionID,
                entity.BindSplitPositionID,
                entity.ReportDate);
        }

        #endregion

        /// <summary>
        /// reportDate defaults to null when the caller leaves it out. The created row is mapped to
        /// CashTransactionExt.
        /// </summary>
        public CashTransactionExt Create(DateTime date, decimal value, CashTransactionType type, long accountID,
            string description, string currency, long? bindOpenTradeID, bool temporary, decimal exchangeRate,
            string transactionID, DateTime? reportDate = null)
        {
            return Map(CashTransaction.Create(date, value, type, accountID, description, currency,
                bindOpenTradeID, temporary, exchangeRate, transactionID, reportDate));
        }

        /// <summary>
        /// Passes the call straight to CashTransaction.GetRealTransactionID.
        /// </summary>
        public String GetRealTransactionID(string transactionID)
            => CashTransaction.GetRealTransactionID(transactionID);
    }
}
