/*
 * Declares one lookup: a rate message for a currency pair on a date.
 */
using System;

namespace PriraTor.Plugin.Import
{
    public interface ICurrencyRateService
    {
        CurrencyMessage GetCurrencyRate(DateTime date, string from, string to);
    }
}
