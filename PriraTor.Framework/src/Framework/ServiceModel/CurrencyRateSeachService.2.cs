/*
 * Finds the currency rate for a symbol and account that applies on a given date by binary
 * searching the rates the database service returns, which Array.BinarySearch needs sorted by
 * ascending date. The nested comparer lets rate elements be compared with a bare DateTime.
 */
using System;
using System.Collections;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;

namespace PriraTor.Framework.ServiceModel
{
    public class CurrencyRateSeachService : ICurrencyRateSeachService
    {
        private readonly ICurrencyRateDatabaseService _currencyRateDatabaseService;

        public CurrencyRateSeachService(ICurrencyRateDatabaseService currencyRateDatabaseService)
        {
            _currencyRateDatabaseService = currencyRateDatabaseService;
        }

        public ICurrencyRate BinarySearch(string isoCurrencySymbol, DateTime date, long accountID)
        {
            var arr = _currencyRateDatabaseService.GetByIsoCurrencySymbol(isoCurrencySymbol, accountID);

            var index = Array.BinarySearch(arr, date, new ComparisonComparer());
            if (index < 0)
            {
                // A miss gives the complement of the next larger element's index, so the code
                // steps back to the latest earlier rate. It uses the last rate when the date is
                // past the end and keeps index 0 when the date precedes every rate, e.g. dates 1,
                // 5 and 9 with a query of 6 give ~2, so the result is index 1 (date 5).
                index = ~index;
                if (index > arr.Length - 1)
                {
                    index = arr.Length - 1;
                }
                else
                {
                    if (index != 0)
                        index--;
                }
            }

            // Checked after the search because an empty array yields ~0 and the clamp then leaves
            // index -1.
            if (arr.Length == 0)
                return null;

            return arr[index];
        }

        public class ComparisonComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                // Either argument may be an array element or the searched DateTime, so each side
                // is unwrapped separately.
                var date1 = (x as ICurrencyRate)?.Date ?? (DateTime)x;
                var date2 = (y as ICurrencyRate)?.Date ?? (DateTime)y;

                return date1.CompareTo(date2);
            }
        }
    }
}
