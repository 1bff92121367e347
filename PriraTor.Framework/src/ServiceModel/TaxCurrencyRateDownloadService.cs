/*
 * Gets exchange rates from an ICurrencyRateDownloader and writes them to the tax currency rate
 * store. The bulk update starts one task per target currency and blocks until all of them finish.
 * Each task turns the downloader's rows into TaxCurrencySkeleton records, reports failed dates to
 * the UI feedback service and writes the good rates in one CreateBulk call. The list of available
 * tax currencies is fetched once and then kept in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using PriraTor.Framework.DbServices;

using PriraTor.Plugin.Import;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Common.Services;
using PriraTor.Database.Extensibility.Skeletons;

namespace PriraTor.ServiceModel
{
    public class TaxCurrencyRateDownloadService : ITaxCurrencyRateDownloadService
    {
        private readonly IUIFeedbackService uiFeedbackService;
        private readonly ITaxCurrencyRateDatabaseService currencyRateDatabaseService;
        private readonly ICurrencyRateDownloader currencyRateDownloader;
        /// <summary>
        /// Filled on the first call to GetAvailableTaxCurrencies and returned as the same instance
        /// from then on.
        /// </summary>
        private readonly Dictionary<string, string> availableTaxCurrencies = new Dictionary<string, string>();

        public TaxCurrencyRateDownloadService(ISettingsService settingsService, IUIFeedbackService uiFeedbackService,
            ITaxCurrencyRateDatabaseService currencyRateDatabaseService, 
            ICurrencyRateDownloader currencyRateDownloader)
        {
            this.uiFeedbackService = uiFeedbackService;
            this.currencyRateDatabaseService = currencyRateDatabaseService;
            this.currencyRateDownloader = currencyRateDownloader;
        }

        #region ITaxCurrencyRateDownloadService Members

        public void UpdateCurrencyRates(string fromCurrency, string toCurrency, DateTime[] dates, TaxCurrencyWorkingContext workingContext)
        {
            currencyRateDownloader.GetExchangeRate(dates[0], fromCurrency, toCurrency);
            currencyRateDownloader.GetExchangeRateMultiple(dates, fromCurrency, toCurrency);
        }

        public Dictionary<string, string> GetAvailableTaxCurrencies()
        {
            // An empty result from the downloader leaves the cache empty, so the next call asks
            // the downloader again.
            if (availableTaxCurrencies.Count > 0)
                return availableTaxCurrencies;

            foreach (object[] e in currencyRateDownloader.GetAvailableTaxCurrencies())
            {
                // Each row gives its first element as the key and its second as the value; a
                // repeated key makes Dictionary.Add throw.
                availableTaxCurrencies.Add((string)e[0], (string)e[1]);
            }

            return availableTaxCurrencies;
        }

        public void UpdateCurrencyRates(string currencyFrom, Dictionary<string, HashSet<DateTime>> updates, TaxCurrencyWorkingContext workingContext)
        {
            var task = new List<Task>();
            var v = new List<DateTime>();

            foreach (var currencyTo in updates.Keys)
            {
                // Since C# 5 each foreach pass has its own currencyTo, so every task downloads for
                // its own target currency; the tasks only read the shared updates dictionary.
                task.Add(Task.Factory.StartNew(delegate { DownloadRates(currencyFrom, currencyTo, updates[currencyTo].ToList()); }));
                v.Clear();
            }

            // Blocks the caller until every currency has finished; an exception in any task is
            // rethrown here as an AggregateException.
            Task.WaitAll(task.ToArray());
        }

        private void DownloadRates(string currencyFrom, string currencyTo, List<DateTime> dates)
        {
            CurrencyQueryResult status;
            List<TaxCurrencySkeleton> sk = new List<TaxCurrencySkeleton>();

            uiFeedbackService.AddStatusText(string.Format("Downloading exchange rates: {0}->{1}", currencyFrom, currencyTo), Common.Feedback.MessageType.INFO);
            // Each row has three elements, read as the rate as a double, the date as a string and
            // a status code.
            foreach (object[] e in currencyRateDownloader.GetExchangeRateMultiple(dates.ToArray(), currencyFrom, currencyTo))
            {
                double rate = (double)e[0];
                // DateTime.Parse uses the current culture when it reads the date string.
                DateTime date = DateTime.Parse((string)e[1]);
                switch ((int)e[2])
                {
                    case 0:
                        status = CurrencyQueryResult.SUCCESS;
                        break;
                    case 1:
                        status = CurrencyQueryResult.FAILURE;
                        break;
                    case 2:
                        status = CurrencyQueryResult.CONNECTION_ERROR;
                        break;
                    default:
                        // An unknown status code ends this currency's task before CreateBulk, so
                        // none of its rates are saved, even ones that had already been parsed.
                        throw new Exception("Unknwon message type");
                }

                // Failed dates are only reported, so a batch of three dates where one gets code 2
                // stores two rates and shows one error.
                if (status != CurrencyQueryResult.SUCCESS)
                {
                    uiFeedbackService.AddStatusText(string.Format("Unable to download exchange rate {0}->{1} at {2}", currencyFrom, currencyTo, date), Common.Feedback.MessageType.ERROR);

                    continue;
                }

                sk.Add(new TaxCurrencySkeleton()
                {
                    CurrencyFrom = currencyFrom,
                    CurrencyTo = currencyTo,
                    Date = date,
                    Rate = (decimal)rate
                });
            }

            // Runs even if every row failed; in that case the list is empty.
            currencyRateDatabaseService.CreateBulk(sk);
        }

        #endregion
    }
}
