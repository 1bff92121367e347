/*
 * Fetches exchange rates from an ICurrencyRateDownloader and stores the successful ones through
 * the tax currency rate database service. The dictionary overload of UpdateCurrencyRates starts
 * one task per target currency, and each task calls DownloadRates; the method blocks until all of
 * them finish. DownloadRates unpacks the downloader's object-array rows, reports failed dates as
 * status text and bulk-inserts the rest. The list of available currencies is fetched on first use
 * and kept once it is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriraTor.Common.Feedback;
using PriraTor.Common.Services;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Database.Extensibility.Utils;
using PriraTor.Framework.DbServices;
using PriraTor.Plugin.Import;

namespace PriraTor.ServiceModel
{
	public class TaxCurrencyRateDownloadService : ITaxCurrencyRateDownloadService
	{
		private readonly IUIFeedbackService _uiFeedbackService;

		private readonly ITaxCurrencyRateDatabaseService _currencyRateDatabaseService;

		private readonly ICurrencyRateDownloader _currencyRateDownloader;

		/// <summary>
		/// Filled by the first call that returns rows; every later caller gets this same instance,
		/// so changes made to it are seen by all.
		/// </summary>
		private readonly Dictionary<string, string> _availableTaxCurrencies = new Dictionary<string, string>();

		public TaxCurrencyRateDownloadService(ISettingsService settingsService, IUIFeedbackService uiFeedbackService, ITaxCurrencyRateDatabaseService currencyRateDatabaseService, ICurrencyRateDownloader currencyRateDownloader)
		{
			_uiFeedbackService = uiFeedbackService;
			_currencyRateDatabaseService = currencyRateDatabaseService;
			_currencyRateDownloader = currencyRateDownloader;
		}

		public void UpdateCurrencyRates(string fromCurrency, string toCurrency, DateTime[] dates, TaxCurrencyWorkingContext workingContext)
		{
			_currencyRateDownloader.GetExchangeRate(dates[0], fromCurrency, toCurrency);
			_currencyRateDownloader.GetExchangeRateMultiple(dates, fromCurrency, toCurrency);
		}

		public Dictionary<string, string> GetAvailableTaxCurrencies()
		{
			if (_availableTaxCurrencies.Count > 0)
			{
				return _availableTaxCurrencies;
			}
			// In each row, element 0 becomes the key and element 1 the value, both cast to string;
			// a repeated key makes Dictionary.Add throw.
			foreach (object[] availableTaxCurrency in (object[][])_currencyRateDownloader.GetAvailableTaxCurrencies())
			{
				_availableTaxCurrencies.Add((string)availableTaxCurrency[0], (string)availableTaxCurrency[1]);
			}
			return _availableTaxCurrencies;
		}

		public void UpdateCurrencyRates(string currencyFrom, Dictionary<string, HashSet<DateTime>> updates, TaxCurrencyWorkingContext workingContext)
		{
			List<DateTime> dateTimeList = new List<DateTime>();
			List<Task> tasks = new List<Task>();
			foreach (string currencyTo in updates.Keys)
			{
				// Since C# 5 a foreach variable is fresh on each iteration, so each task captures
				// its own target currency, and the DownloadRates calls for different currencies
				// run concurrently.
				tasks.Add(Task.Factory.StartNew(delegate
				{
					DownloadRates(currencyFrom, currencyTo, updates[currencyTo].ToList());
				}));
				dateTimeList.Clear();
			}
			// If any task fails, WaitAll throws an AggregateException once all tasks have
			// completed.
			Task.WaitAll(tasks.ToArray());
		}

		private void DownloadRates(string currencyFrom, string currencyTo, List<DateTime> dates)
		{
			// Sorting changes only the ToList copy handed in by the caller, not the set in
			// updates.
			dates.Sort();
			List<TaxCurrencySkeleton> list = new List<TaxCurrencySkeleton>();
			_uiFeedbackService.AddStatusText($"Downloading exchange rates: {currencyFrom}->{currencyTo}", MessageType.Information);
			// Each row is read as a rate (double), a date (string) and a status code (int).
			foreach (object[] exchangeRateMultiple in (object[][])_currencyRateDownloader.GetExchangeRateMultiple(dates.ToArray(), currencyFrom, currencyTo))
			{
				double num = (double)exchangeRateMultiple[0];
				// DateTime.Parse uses the current thread culture to read the date text.
				DateTime dateTime = DateTime.Parse((string)exchangeRateMultiple[1]);
				CurrencyQueryResult currencyQueryResult;
				// Code 0 means success, 1 failure and 2 no source. Any other code throws, which
				// abandons the pair before anything from it is stored.
				switch ((int)exchangeRateMultiple[2])
				{
				case 0:
					currencyQueryResult = CurrencyQueryResult.Success;
					break;
				case 1:
					currencyQueryResult = CurrencyQueryResult.Failure;
					break;
				case 2:
					currencyQueryResult = CurrencyQueryResult.NoSource;
					break;
				default:
					throw new Exception("Unknwon message type");
				}
				if (currencyQueryResult != CurrencyQueryResult.Success)
				{
					_uiFeedbackService.AddStatusText($"Unable to download exchange rate {currencyFrom}->{currencyTo} at {dateTime}", MessageType.Error);
				}
				else
				{
					list.Add(new TaxCurrencySkeleton
					{
						CurrencyFrom = currencyFrom,
						CurrencyTo = currencyTo,
						Date = dateTime,
						Rate = (decimal)num
					});
				}
			}
			// Only successful rows reach the database, in one bulk call per currency pair; the
			// call is made even when the list is empty.
			_currencyRateDatabaseService.CreateBulk(list);
		}
	}
}
