/*
 * Passes tax currency rate operations straight to the static PriraTor.ObjectModel.TaxCurrencyRate
 * methods. Bulk delete and bulk create take skeletons as given, and lookups by source currency are
 * mapped to TaxCurrencyRateExt through the injected IAutoMapperService. No state is kept between
 * calls.
 */
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.DbServices
{
    public class TaxCurrencyRateDatabaseService : ITaxCurrencyRateDatabaseService
    {
        #region FIELDS
        private readonly IAutoMapperService _AutoMapper;
        #endregion

        #region CTORS
        public TaxCurrencyRateDatabaseService(IAutoMapperService autoMapperService)
        {
            _AutoMapper = autoMapperService;
        }
        #endregion

        #region INTERFACE
        public void DeleteAll()
        {
            PriraTor.ObjectModel.TaxCurrencyRate.DeleteAll();
        }

        public void CreateBulk(IEnumerable<TaxCurrencySkeleton> source)
        {
            PriraTor.ObjectModel.TaxCurrencyRate.CreateBulk(source);
        }

        public TaxCurrencyRateExt[] GetByCurrencyFrom(string currencyFrom)
        {
            // Mapping runs once over the whole result, and ToArray gives the caller an array that
            // does not depend on later enumeration.
            return _AutoMapper.MapEnumerable<PriraTor.ObjectModel.TaxCurrencyRate, TaxCurrencyRateExt>(PriraTor.ObjectModel.TaxCurrencyRate.GetByCurrencyFrom(currencyFrom)).ToArray();
        }
        #endregion
    }
}
