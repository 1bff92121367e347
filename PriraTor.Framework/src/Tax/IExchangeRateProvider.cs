/*
 * Returns an exchange rate into a currency on a date, or null.
 */
using System;

namespace PriraTor.Tax
{
    public interface IExchangeRateProvider
    {
        Decimal? GetRate(string toCurrency, DateTime date);
    }
}
