/*
 * Resolves an exchange rate for a date by trying three sources in order: rates stored for the
 * account, then results already fetched by this instance, then the downloader. Each source matches
 * only on the same calendar day as the request, ignoring the time of day. Every downloader reply,
 * except a connection error, is appended to the in-memory cache; every reply is returned. The cache lives as
 * long as the service instance and grows with each distinct download.
 */
using System;
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Common.Services;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Plugin.Import;

namespace PriraTor.ServiceModel
{
    public class CurrencyRateService : ICurrencyRateService
    {
        AccountExt _account;
        List<CurrencyMessage> _cache = new List<CurrencyMessage>();
        private readonly ICurrencyRateSeachService _currencyRateSeachService;
        private readonly ISettingsService _settingsService;
        private readonly ICurrencyRateDownloader _currencyRateDownloader;

        public CurrencyRateService(AccountExt account, ICurrencyRateSeachService currencyRateSeachService, ISettingsService settingsService, ICurrencyRateDownloader currencyRateDownloader)
        {
            _currencyRateSeachService = currencyRateSeachService;
            _settingsService = settingsService;
            _account = account;
            _currencyRateDownloader = currencyRateDownloader;
        }

        public CurrencyMessage GetCurrencyRate(DateTime date, string from, string to)
        {
            // The stored-rate lookup uses only from, date and the account. A hit is reported with
            // To set to the account's base currency, not the to argument.
            var rate = _currencyRateSeachService.BinarySearch(from, date, _account.ID);
            if (rate != null && rate.Date.Year == date.Year && rate.Date.Month == date.Month && rate.Date.Day == date.Day)
            {
                return new CurrencyMessage() { Date = rate.Date, From = from, To = _account.BaseCurrency, Value = rate.Value, Message = CurrencyQueryResult.Success };
            }

            foreach (CurrencyMessage item in _cache)
            {
                if (item.Date.Year == date.Year && item.Date.Month == date.Month && item.Date.Day == date.Day && item.From == from && item.To == to)
                {
                    return item;
                }
            }

            // The reply is an untyped array: index 0 holds a boxed double rate, index 1 a date
            // string parsed with the current culture, and index 2 an int status. Any other shape
            // throws a cast or parse exception to the caller.
            object[] result = _currencyRateDownloader.GetExchangeRate(date, from, to);
            double v = (double)result[0];
            DateTime d = DateTime.Parse((string)result[1]);
            int message = (int)result[2];

            CurrencyQueryResult res;
            // Statuses 0, 1 and 2 map to Success, InternetConnectionError and Fail. Any other code
            // throws before anything is cached.
            if (message == 0)
                res = CurrencyQueryResult.Success;
            else if (message == 1)
                res = CurrencyQueryResult.InternetConnectionError;
            else if (message == 2)
                res = CurrencyQueryResult.Fail;
            else
                throw new Exception("Unknwon message type");

            CurrencyMessage m = new CurrencyMessage() { Date = d, Value = (decimal)v, Message = res, From = from, To = to };
            if (res != CurrencyQueryResult.InternetConnectionError)
                _cache.Add(m);
            return m;
        }
    }
}
