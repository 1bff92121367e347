/*
 * Caches price bars in memory, one list per instrument and bar size, sorted by bar date, and fills
 * each list from the price history database service the first time a read touches it. Every public
 * method locks the outer dictionary and then calls private helpers that assume the
 * lock is already held. Reads of one bar size load through CreateCollectionsIfNotExist, and GetAll
 * for a whole instrument loads through CacheAllPricesFromDbForInstrument. AddBulk uses KeyExists
 * instead, which loads through CreateCollectionsIfNotExist as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;

namespace PriraTor.ServiceModel
{
    public class QuoteFeedCache : IQuoteFeedCache
    {
        private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;
        /// <summary>
        /// Maps instrument ID to bar size to bars keyed by date, so each list stays ordered by
        /// time. This dictionary also serves as the lock object for the class.
        /// </summary>
        private readonly Dictionary<long, Dictionary<BarSize, SortedList<DateTime, IPriceHistory>>> _instrumentIDToBarSizeDict = new Dictionary<long, Dictionary<BarSize, SortedList<DateTime, IPriceHistory>>>();
        /// <summary>
        /// Only checked by CacheAllPricesFromDbForInstrument, so that method reads the database
        /// again on every call.
        /// </summary>
        private readonly HashSet<long> _allPricesForInstrumentCached = new HashSet<long>();

        public QuoteFeedCache(IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            _priceHistoryDatabaseService = priceHistoryDatabaseService;
        }

        /// <summary>
        /// Returns the earliest cached bar date. If no bars exist for the pair, it returns
        /// default(DateTime).
        /// </summary>
        public DateTime Min(long instrumentId, BarSize barSize)
        {
            lock (_instrumentIDToBarSizeDict)
            {
                CreateCollectionsIfNotExist(instrumentId, barSize);

                return _instrumentIDToBarSizeDict[instrumentId][barSize].Keys.FirstOrDefault();
            }
        }

        public DateTime Max(long instrumentId, BarSize barSize)
        {
            lock (_instrumentIDToBarSizeDict)
            {
                CreateCollectionsIfNotExist(instrumentId, barSize);

                return _instrumentIDToBarSizeDict[instrumentId][barSize].Keys.LastOrDefault();
            }
        }

        /// <summary>
        /// Takes the last entry in the sorted list, which is the bar with the latest date, or
        /// returns null if there are none.
        /// </summary>
        public IPriceHistory GetLastElement(long instrumentId, BarSize barSize)
        {
            lock (_instrumentIDToBarSizeDict)
            {
                CreateCollectionsIfNotExist(instrumentId, barSize);

                if (_instrumentIDToBarSizeDict[instrumentId][barSize].Any())
                {
                    var last = _instrumentIDToBarSizeDict[instrumentId][barSize].Last();
                    return last.Value;
                }

                return null;
            }
        }

        /// <summary>
        /// Makes sure both dictionary levels exist, loading from the database on first use, and
        /// reports whether a bar with this date is already cached. AddBulk relies on this so that
        /// its indexer assignment never fails.
        /// </summary>
        private bool KeyExists(long instrumentId, BarSize barSize, DateTime key)
        {
            CreateCollectionsIfNotExist(instrumentId, barSize);
            if (!_instrumentIDToBarSizeDict.ContainsKey(instrumentId))
                _instrumentIDToBarSizeDict[instrumentId] = new Dictionary<BarSize, SortedList<DateTime, IPriceHistory>>();

            if (!_instrumentIDToBarSizeDict[instrumentId].ContainsKey(barSize))
                _instrumentIDToBarSizeDict[instrumentId][barSize] =
                    new SortedList<DateTime, IPriceHistory>();

            return _instrumentIDToBarSizeDict[instrumentId][barSize].ContainsKey(key);
        }

        /// <summary>
        /// Clears pricehistory cache only.
        /// </summary>
        /// <param name="instrumentId"></param>
        public void Clear(long instrumentId)
        {
            lock (_instrumentIDToBarSizeDict)
            {
                _instrumentIDToBarSizeDict.Remove(instrumentId);
            }
        }

        /// <summary>
        /// Clears pricehistory cache only.
        /// </summary>
        public void ClearAll()
        {
            lock (_instrumentIDToBarSizeDict)
            {
                _instrumentIDToBarSizeDict.Clear();
            }
        }

        /// <param name="elements"></param>
        /// <returns>Returns array of newly added bars.</returns>
        public IPriceHistory[] AddBulk(IEnumerable<IPriceHistory> elements)
        {
            // The list is built under the lock, but the array is returned after the lock is
            // released.
            var newBars = new List<IPriceHistory>();
            lock (_instrumentIDToBarSizeDict)
            {
                foreach (var element in elements)
                {
                    // A bar whose instrument, bar size and date already exist is skipped, not
                    // overwritten. Only bars that were actually inserted are returned.
                    if (!KeyExists(element.InstrumentID, element.BarSize, element.Date))
                    {
                        newBars.Add(element);
                        _instrumentIDToBarSizeDict[element.InstrumentID][element.BarSize][element.Date] = element;
                    }
                }
            }
            return newBars.ToArray();
        }

        public IPriceHistory[] GetAll(long instrumentId, BarSize barSize)
        {
            lock (_instrumentIDToBarSizeDict)
            {
                CreateCollectionsIfNotExist(instrumentId, barSize);

                return _instrumentIDToBarSizeDict[instrumentId][barSize].Values.ToArray();
            }
        }

        public IPriceHistory[] GetAll(long instrumentId)
        {
            lock (_instrumentIDToBarSizeDict)
            {
                // Loads every bar size for the instrument from the database and merges the rows
                // into any lists already cached.
                CacheAllPricesFromDbForInstrument(instrumentId);

                // Flattens all bar sizes into one array. Bars are in date order within each bar
                // size, but the bar sizes come in dictionary order.
                return _instrumentIDToBarSizeDict[instrumentId]
                    .SelectMany(e => e.Value)
                    .Select(e => e.Value)
                    .ToArray();
            }
        }

        /// <summary>
        /// Returns the bar exactly at the date if there is one. Otherwise it returns the latest bar
        /// before the date, or the first bar if the date comes before all of them, or null if the
        /// list is empty.
        /// </summary>
        public IPriceHistory GetClosestElement(long instrumentId, BarSize barSize, DateTime date)
        {
            lock (_instrumentIDToBarSizeDict)
            {
                CreateCollectionsIfNotExist(instrumentId, barSize);

                if (_instrumentIDToBarSizeDict.ContainsKey(instrumentId) &&
                    _instrumentIDToBarSizeDict[instrumentId].ContainsKey(barSize))
                {
                    if (_instrumentIDToBarSizeDict[instrumentId][barSize].ContainsKey(date))
                        return _instrumentIDToBarSizeDict[instrumentId][barSize][date];

                    var arr = _instrumentIDToBarSizeDict[instrumentId][barSize].ToArray();

                    if (arr.Count() == 0)
                        return null;

                    // BinarySearch works here because the keys come from the sorted list and are
                    // already in ascending order.
                    int index = Array.BinarySearch(arr.Select(e => e.Key).ToArray(), date);

                    if (index < 0)
                    {
                        // A miss gives the complement of the insertion point. With keys 10:00,
                        // 10:05 and 10:10, a date of 10:07 gives an insertion point of 2, and the
                        // code steps back to index 1 (10:05). A date of 09:00 gives 0 and stays at
                        // the first bar. A date of 11:00 gives 3, which is clamped to the last
                        // bar.
                        index = ~index;
                        if (index > arr.Length - 1)
                            index = arr.Length - 1;
                        else if (index != 0)
                            index--;
                    }

                    return arr[index].Value;
                }

                return null;
            }
        }

        /// <summary>
        /// Reads the database only when the bar size list is first created. If that list already
        /// exists, even empty, it is used as it is.
        /// </summary>
        private void CreateCollectionsIfNotExist(long instrumentId, BarSize barSize)
        {
            if (!_instrumentIDToBarSizeDict.ContainsKey(instrumentId))
                _instrumentIDToBarSizeDict[instrumentId] = new Dictionary<BarSize, SortedList<DateTime, IPriceHistory>>();

            if (!_instrumentIDToBarSizeDict[instrumentId].ContainsKey(barSize))
            {
                _instrumentIDToBarSizeDict[instrumentId][barSize] = new SortedList<DateTime, IPriceHistory>();

                foreach (var priceHistory in _priceHistoryDatabaseService.GetByInstrumentIDAndBarSize(instrumentId, barSize))
                    _instrumentIDToBarSizeDict[instrumentId][barSize][priceHistory.Date] = priceHistory;
            }
        }

        /// <summary>
        /// Fills every bar size the database returns for this instrument. Assigning by index
        /// overwrites a cached bar that has the same date.
        /// </summary>
        private void CacheAllPricesFromDbForInstrument(long instrumentId)
        {
            if (!_allPricesForInstrumentCached.Contains(instrumentId))
            {
                if (!_instrumentIDToBarSizeDict.ContainsKey(instrumentId))
                    _instrumentIDToBarSizeDict[instrumentId] = new Dictionary<BarSize, SortedList<DateTime, IPriceHistory>>();

                var instrumentPricesFromDb = _priceHistoryDatabaseService.GetByInstrumentID(instrumentId);
                foreach (var p in instrumentPricesFromDb)
                {
                    if (!_instrumentIDToBarSizeDict[instrumentId].ContainsKey(p.BarSize))
                        _instrumentIDToBarSizeDict[instrumentId][p.BarSize] = new SortedList<DateTime, IPriceHistory>();

                    _instrumentIDToBarSizeDict[instrumentId][p.BarSize][p.Date] = p;
                }
            }
        }
    }
}
