/*
 * Repository contracts the callers name in PriraTor.Database.Extensibility.Services and no file declares, read off
 * the DbServices that implement them. IEntityDatabaseService<T> and IEntityDatabaseServiceExt<T> give a
 * repository the Update and Delete of one entity (the stored interface or its *Ext model).
 */
using System;
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.ServiceModel;

namespace PriraTor.Database.Extensibility.Services
{
    /// <summary>
    /// Update writes back an entity already loaded and Delete removes one; neither contract creates
    /// entities, so the services below declare their own Create where they need one.
    /// </summary>
    public interface IEntityDatabaseService<T>
    {
        void Update(T entity);
        void Delete(T entity);
    }

    /// <summary>
    /// Same members as IEntityDatabaseService&lt;T&gt; but a distinct interface, so one service can
    /// carry Update and Delete for two entity types, as ICashTransactionDatabaseService does.
    /// </summary>
    public interface IEntityDatabaseServiceExt<T>
    {
        void Update(T entity);
        void Delete(T entity);
    }

    /// <summary>
    /// Reads go by account ID; in the date methods the dates come before the account ID.
    /// </summary>
    public interface IEquityDatabaseService : IEntityDatabaseService<IEquity>
    {
        IEquity[] GetByAccountIDOnDate(DateTime startDate, DateTime endDate, long accountID);
        IEquity GetByDate(DateTime date, long accountID);
        IEquity[] GetByAccountID(long accountID);
        IEquity[] GetAll();
        void DeleteByAccountID(long accountId);
        void CreateBulk(IEnumerable<EquitySkeleton> equityList);
        IEquity Create(DateTime date, decimal value, long accountID);
    }

    /// <summary>
    /// Inheriting both contracts gives two overloads each of Update and Delete, one for
    /// CashTransactionExt and one for ICashTransaction.
    /// </summary>
    public interface ICashTransactionDatabaseService : IEntityDatabaseServiceExt<CashTransactionExt>, IEntityDatabaseService<ICashTransaction>
    {
        CashTransactionExt[] GetAll();
        CashTransactionExt[] GetByAccountID(long accountID);
        CashTransactionExt[] GetByPositionID(long posID);
        CashTransactionExt[] GetByAccountIDOnDate(DateTime startDate, DateTime endDate, long accountID);
        CashTransactionExt[] GetByBindSplitPositionID(long bindSplitPositionID);
        CashTransactionExt LoadByTransactionID(string transactionID);
        void BulkSave(IEnumerable<CashTransactionSkeleton> cashTransactions);
        void DeleteTemporaryAll();
        /// <summary>
        /// Only the trailing reportDate has a default, null, so every other argument, including the
        /// nullable bindOpenTradeID, must be passed.
        /// </summary>
        CashTransactionExt Create(DateTime date, decimal value, CashTransactionType type, long accountID,
            string description, string currency, long? bindOpenTradeID, bool temporary, decimal exchangeRate,
            string transactionID, DateTime? reportDate = null);
        string GetRealTransactionID(string transactionID);
    }

    /// <summary>
    /// There is no per-rate Update or Delete: rates are removed all at once by DeleteAll, added by
    /// CreateBulk and read by source currency.
    /// </summary>
    public interface ITaxCurrencyRateDatabaseService
    {
        void DeleteAll();
        void CreateBulk(IEnumerable<TaxCurrencySkeleton> source);
        TaxCurrencyRateExt[] GetByCurrencyFrom(string currencyFrom);
    }

    public interface IFilterDatabaseService : IEntityDatabaseService<IFilter>
    {
        IFilter Create(string name, int type, byte[] value);
        void Update(long id, string name, int type, byte[] value);
        IFilter Load(long id);
        IEnumerable<IFilter> GetAll();
        IFilter GetByName(string name);
        IFilter Ensure(string name);
        bool DoesNameExsist(string name);
    }

    /// <summary>
    /// UpdateCurrencyRates takes either one currency pair with an array of dates, or one source
    /// currency with a dictionary of string keys to date sets, where no date repeats under a key.
    /// </summary>
    public interface ITaxCurrencyRateDownloadService
    {
        void UpdateCurrencyRates(string fromCurrency, string toCurrency, DateTime[] dates, TaxCurrencyWorkingContext workingContext);
        Dictionary<string, string> GetAvailableTaxCurrencies();
        void UpdateCurrencyRates(string currencyFrom, Dictionary<string, HashSet<DateTime>> updates, TaxCurrencyWorkingContext workingContext);
    }
}
