// The currency-rate server's calls as the program and the framework use them (PriraTor.Common.Services), written from the callers.
using System;

namespace PriraTor.Common.Services
{
    public interface ICurrencyRateDownloader
    {
        object[] GetExchangeRate(DateTime date, string from, string to);
        object[][] GetExchangeRateMultiple(DateTime[] dates, string from, string to);
        object[][] GetAvailableTaxCurrencies();
    }
}
