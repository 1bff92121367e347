/*
 * Looks up a currency rate by ISO currency symbol, date and account ID.
 */
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using PriraTor.View;
using System;

namespace PriraTor.Framework.ServiceModel
{
    public interface ICurrencyRateSeachService
    {
        ICurrencyRate BinarySearch(string isoCurrencySymbol, DateTime date, long accountID);
    }
}
