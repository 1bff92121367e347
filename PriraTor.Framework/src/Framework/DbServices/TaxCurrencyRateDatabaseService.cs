/*
 * Stores and reads the currency rates used for tax. Rates are written in bulk from skeleton
 * objects, and reads return mapped extension objects.
 */
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.ModelExtension;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class TaxCurrencyRateDatabaseService : ITaxCurrencyRateDatabaseService
    {
        private readonly ServiceModel.IAutoMapperService autoMapperService;
        public TaxCurrencyRateDatabaseService(ServiceModel.IAutoMapperService autoMapperService)
        {
            this.autoMapperService = autoMapperService;
        }
        /// <summary>
        /// Removes every stored rate, whatever its currency.
        /// </summary>
        public void DeleteAll() => TaxCurrencyRate.DeleteAll();
        public void CreateBulk(IEnumerable<TaxCurrencySkeleton> source) => TaxCurrencyRate.CreateBulk(source);
        /// <summary>
        /// ToArray forces mapping to run once, here, so callers get a fixed array instead of a lazy
        /// sequence that would map again on every enumeration.
        /// </summary>
        public PriraTor.Database.Extensibility.Extensions.TaxCurrencyRateExt[] GetByCurrencyFrom(string currencyFrom) => autoMapperService.MapEnumerable<TaxCurrencyRate, PriraTor.Database.Extensibility.Extensions.TaxCurrencyRateExt>(TaxCurrencyRate.GetByCurrencyFrom(currencyFrom)).ToArray();
    }
}
