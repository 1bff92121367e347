/*
 * Caches exchange rate histories per ISO currency symbol and returns the rate in effect on a date
 * by binary search, loading a symbol's history on its first lookup. Loads are serialized by a lock
 * shared across instances, which lookups also take to read the cache.
 */
namespace PriraTor.ServiceModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using ObjectModel;

    public class ExchangeRateWorkingContext
    {
        private readonly Dictionary<string, CurrencyRate[]> priceHistory = new Dictionary<string, CurrencyRate[]>();

        private static object syncRoot = new object();

        public Dictionary<string, CurrencyRate[]> PriceHistory
        {
            get { return this.priceHistory; }
        }

        public void Preload(Instrument instrument, long accountID)
        {
            this.Preload(instrument.ISOCurrencySymbol, accountID);
        }

        public void Preload(string isoCurrencySymbol, long accountID)
        {
            lock (syncRoot)
            {
                // The binary search below requires these rates to be sorted by Date, ascending.
                this.priceHistory[isoCurrencySymbol] = CurrencyRate.GetByIsoCurrencySymbol(isoCurrencySymbol, accountID).Cast<CurrencyRate>().ToArray();
            }
        }

        public void Preload(IEnumerable<Instrument> instruments, long accountID)
        {
            foreach (var instrument in instruments)
            {
                this.Preload(instrument, accountID);
            }
        }

        public CurrencyRate BinarySearch(string isoCurrencySymbol, DateTime date, long accountID)
        {
            CurrencyRate[] rateQuate;
            bool found;
            lock (syncRoot)
            {
                found = this.priceHistory.TryGetValue(isoCurrencySymbol, out rateQuate);
            }

            if (found)
            {
                var i = Array.BinarySearch(rateQuate, date, new ComparisonComparer());

                if (i < 0)
                {
                    // For dates 1, 5 and 9 and a search for 7, ~i is 2, and stepping back picks
                    // the rate dated 5; dates past the end clamp to the last rate, and dates
                    // before the first keep index 0.
                    i = ~i;
                    
                    if (i > rateQuate.Length - 1)
                    { 
                      i = rateQuate.Length - 1;
                    }
                    else if (i != 0)
                    { 
                      i--;
                    }
                }

                if (rateQuate.Length == 0)
                {
                    return null;
                }

                return rateQuate[i];
            }
            else
            {
                // Preload always stores an entry for the symbol, so the retry recurses only once.
                this.Preload(isoCurrencySymbol, accountID); 
                return this.BinarySearch(isoCurrencySymbol, date, accountID);
            }
        }

        public class ComparisonComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                // Either argument may be the searched date or an array element, so each is reduced
                // to a DateTime before comparing.
                return (Object.ReferenceEquals(x as CurrencyRate, null) ? (DateTime)x : (x as CurrencyRate).Date).CompareTo(Object.ReferenceEquals(y as CurrencyRate, null) ? (DateTime)y : (y as CurrencyRate).Date);
            }
        }
    }
}
