/*
 * Currency rate storage keyed by date, currency and account. It offers single, bulk and
 * ensure-style writes, plus lookups by account, by currency or for the latest rate.
 */
using System;
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Framework.DbServices
{
    public interface ICurrencyRateDatabaseService
    {
        ICurrencyRate Create(DateTime date, string currency, long accountID, decimal value);

        void CreateBulk(long accountID, IEnumerable<CurrencyRateSkeleton> source);

        ICurrencyRate Ensure(DateTime date, string currency, long accountID, decimal value);        

        ICurrencyRate[] GetAll();
        ICurrencyRate[] GetByAccountID(long accountID);

        /// <summary>
        /// The symbol comes before the account ID here and in GetLastRate, unlike CreateBulk, which
        /// takes the account first.
        /// </summary>
        ICurrencyRate[] GetByIsoCurrencySymbol(string isoCurrencySymbol, long accountID);

        ICurrencyRate GetLastRate(string isoCurrencySymbol, long accountID);
        void Update(ICurrencyRate rate);
        void Delete(ICurrencyRate rate);
    }
}
