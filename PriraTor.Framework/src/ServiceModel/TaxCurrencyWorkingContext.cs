/*
 * Caches exchange rates per source currency, grouped by target currency and sorted by date, and
 * loads a source's rates the first time they are needed. Both lookups load a missing source first:
 * one returns all rates on the given dates across every target currency, and the other
 * binary-searches for the rate in effect on a date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using PriraTor.ObjectModel;

namespace PriraTor.ServiceModel {
    /// <summary>
    ///     提供用于税款计算的汇率快速查询功能，采用缓存以提升查询效率。本算法原理是将汇率按照汇率
    /// 起始币种分组到两个字典，第一个字典是以一个汇率起始币种为键的字典，按照它的终止货币类型再
    /// 一次分组形成第二个字典。因此得到的内存数据结构是：Dictionary-Dictionary-按日期排序的
    /// TaxCurrencyRate数组，按日期查询时采用二分查找。
    /// </summary>
    public class TaxCurrencyWorkingContext {
        private readonly Dictionary<
            string,
            Dictionary<string, TaxCurrencyRate[]>
        > _cache;

        public TaxCurrencyWorkingContext() {
            _cache = new Dictionary<string, Dictionary<string, TaxCurrencyRate[]>>();
        }

        public void PreLoad(string currencyFrom, bool overwrite = false) {
            // Without overwrite, a source currency that is already cached is never reloaded.
            if (overwrite || !_cache.ContainsKey(currencyFrom)) {
                _cache[currencyFrom] = TaxCurrencyRate
                    .GetByCurrencyFrom(currencyFrom)
                    .GroupBy(e => e.CurrencyTo)
                    .ToDictionary(e => e.Key, e => e.OrderBy(r => r.Date).ToArray());
            }
        }

        public TaxCurrencyRate[] GetAll(string currencyFrom, HashSet<DateTime> dates) {
            if (!_cache.ContainsKey(currencyFrom)) {
                PreLoad(currencyFrom);
            }

            // Dates must match exactly, with the time of day included.
            return _cache[currencyFrom].Values.SelectMany(e => e).Where(e => dates.Contains(e.Date)).ToArray();
        }

        public TaxCurrencyRate BinarySearch(string currencyFrom, string currencyTo, DateTime date) {
            TaxCurrencyRate[] currencyRates = null;

            if (!_cache.ContainsKey(currencyFrom)) {
                PreLoad(currencyFrom);
            }

            if (_cache.ContainsKey(currencyFrom) && _cache[currencyFrom].ContainsKey(currencyTo)) {
                currencyRates = _cache[currencyFrom][currencyTo];

                var index = Array.BinarySearch(currencyRates, date, new ComparisonComparer());

                // Without an exact match, takes the latest earlier rate: rates on Jan 1, 5 and 9
                // with Jan 7 give ~index 2, reduced to Jan 5. Later than Jan 9 clamps to Jan 9;
                // earlier than Jan 1 stays at Jan 1.
                if (index < 0) {
                    index = ~index;

                    if (index > currencyRates.Length - 1) {
                        index = currencyRates.Length - 1;
                    } else if (index != 0) {
                        index--;
                    }
                }

                // An empty array clamps to -1, hence the length check before indexing.
                return currencyRates.Length == 0 ? null : currencyRates[index];
            }
            return null;
        }

        public class ComparisonComparer : IComparer {
            private int Compare(TaxCurrencyRate x, TaxCurrencyRate y) {
                return x.Date.CompareTo(y.Date);
            }

            public int Compare(object x, object y) {
                var a = x as TaxCurrencyRate;
                var b = y as TaxCurrencyRate;

                // Array.BinarySearch passes the DateTime key as well as elements, so either side
                // may be either type.
                var va = a != null ? a.Date : (DateTime) x;
                var vb = b != null ? b.Date : (DateTime) y;

                return va.CompareTo(vb);
            }
        }
    }
}
