namespace PriraTor.ServiceModel
{
    using System;
    using System.Collections.Generic;

    using PriraTor.Framework.ModelExtension;
    using PriraTor.Plugin;
    using PriraTor.Plugin.Import;

    /// <summary>
    /// Currency conversion service
    /// </summary>
    public class CurrencyRateService : ICurrencyRateService
    {
        private readonly List<CurrencyMessage> _MessagesCache = new List<CurrencyMessage>();
        
        private readonly PriraTor.Framework.ServiceModel.ICurrencyRateSeachService _CurrencyRateSeachService;
        
        /// <remarks>
        /// Yes - passing settingsService instance as
        /// constructor param allows us free up a lot of time from
        /// the currency plugin authors as ISettingsService is a
        /// strongly typed settings container which provides easy lookup
        /// for all Prirator standard setting properties except plugin settings 
        /// which are loaded dynamically and you must adapt to IPluginSettings
        /// (currently is a bad design but someonw will get used to it)
        /// </remarks>
        private readonly ISettingsService _SettingsService;

        private AccountExt _Account;

        private readonly PriraTor.Common.Services.ICurrencyRateDownloader _CurrencyRateDownloader;

        public CurrencyRateService(AccountExt account, 
                                    PriraTor.Framework.ServiceModel.ICurrencyRateSeachService currencyRateSeachService, 
                                    ISettingsService settingsService, 
                                    PriraTor.Common.Services.ICurrencyRateDownloader currencyRateDownloader)
        {
            _CurrencyRateSeachService = currencyRateSeachService;
            _SettingsService = settingsService;
            _Account = account;
            _CurrencyRateDownloader = currencyRateDownloader;
        }

        /// <summary>
        /// returns currency rate from the database, the memory cache or a remote source
        /// </summary>
        /// <param name="date">исходный курс такой даты</param>
        /// <param name="from">из валюты</param>
        public CurrencyMessage GetCurrencyRate(DateTime date, string from, string to)
        {
            // find in a database
            PriraTor.Database.Extensibility.Model.ICurrencyRate rate =
                this._CurrencyRateSeachService.BinarySearch(from, date, _Account.ID);
            
            // A stored rate is used only when it falls on the same calendar day as the request; a
            // nearer earlier rate from the search is ignored and the lookup goes on to the cache.
            if (null != rate && rate.Date.Year == date.Year && rate.Date.Month == date.Month && rate.Date.Day == date.Day)
            {
                // Rates from storage are labelled as converting to the account base currency,
                // whatever target was requested.
                return new CurrencyMessage
                {
                    Date = rate.Date,
                    From = from,
                    To = _Account.BaseCurrency,
                    Value = rate.Value,
                    Message = CurrencyQueryResult.OK
                };
            }

            // find in a memory
            foreach (CurrencyMessage m in _MessagesCache)
            {
                // Cached entries match on day, source and target currency; the first match is
                // returned, so a duplicate added later is never reached.
                if (m.Date.Year == date.Year && m.Date.Month == date.Month && m.Date.Day == date.Day &&
                    m.From == from && m.To == to)
                    return m;
            }

            // query online

            object[] data = _CurrencyRateDownloader.GetExchangeRate(date, from, to);
            // The downloader result is read by position as value, date text and status code, and
            // each cast throws if that slot holds another type.
            double value = (double) data[0];
            // Parsed with the current culture, so the date text must be in a format that culture
            // accepts.
            DateTime rateDate = DateTime.Parse((string) data[1]);

            CurrencyQueryResult msg;

            // ReSharper disable once SwitchStatementMissingSomeCases
            switch ((int) data[2])
            {
                case 0:
                    {
                        msg = CurrencyQueryResult.OK;
                        break;
                    }
                case 1:
                    {
                        msg = CurrencyQueryResult.BadMonth;
                        break;
                    }
                case 2:
                    {
                        msg = CurrencyQueryResult.Continue;
                        break;
                    }
                default:
                    // Any status code other than 0, 1 or 2 throws before anything is cached.
                    throw new Exception("Unknwon message type");
            }

            var currencyMessage = new CurrencyMessage
            {
                Date = rateDate,
                Value = (decimal) value,
                Message = msg,
                From = from,
                To = to
            };

            // Every online result is cached whatever its status, BadMonth and Continue included,
            // so a repeat request for that day returns the same answer without another download;
            // the cache grows without bound.
            this._MessagesCache.Add(currencyMessage);

            return currencyMessage;
        }
    }
}
