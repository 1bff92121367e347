/*
 * Keeps an in-memory cache of price bars keyed by instrument id, then bar size, then bar date, and
 * fills it lazily from the price history database service. Each public read first calls an
 * EditPriceHistory overload, which loads a missing instrument or instrument/bar-size pair and
 * keeps it in memory until Clear or ClearAll drops it. AddBulk merges new bars into the same lists
 * and returns only those whose date was not yet stored. Every public method locks _priceHistories;
 * the private helpers take no lock and rely on their callers holding it.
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
        /// Instrument id to bar size to bars sorted ascending by date. A list holds one bar per
        /// date, so a later write for the same date replaces the earlier bar. This dictionary is
        /// also the lock object.
        /// </summary>
        private readonly Dictionary<long, Dictionary<BarSize, SortedList<DateTime, IPriceHistory>>>
            _priceHistories = new Dictionary<long, Dictionary<BarSize, SortedList<DateTime, IPriceHistory>>>();
        /// <summary>
        /// Instrument ids in this set are skipped by the single-argument EditPriceHistory.
        /// </summary>
        private readonly HashSet<long> _instruments = new HashSet<long>();

        public QuoteFeedCache(IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            _priceHistoryDatabaseService = priceHistoryDatabaseService;
        }

        public DateTime Min(long instrumentId, BarSize barSize)
        {
            lock (_priceHistories)
            {
                EditPriceHistory(instrumentId, barSize);
                // SortedList keys are ascending, so the first key is the earliest date; an empty
                // list yields default(DateTime) rather than an exception.
                return _priceHistories[instrumentId][barSize].Keys.FirstOrDefault();
            }
        }

        public DateTime Max(long instrumentId, BarSize barSize)
        {
            lock (_priceHistories)
            {
                EditPriceHistory(instrumentId, barSize);
                // The last key is the latest date; an empty list yields default(DateTime), as in
                // Min.
                return _priceHistories[instrumentId][barSize].Keys.LastOrDefault();
            }
        }

        public IPriceHistory GetLastElement(long instrumentId, BarSize barSize)
        {
            lock (_priceHistories)
            {
                EditPriceHistory(instrumentId, barSize);

                // Returns the bar with the latest date, or null when neither the database nor the
                // cache holds any bar for the pair.
                if (_priceHistories[instrumentId][barSize].Any())
                {
                    var last = _priceHistories[instrumentId][barSize].Last();

                    return last.Value;
                }
                return null;
            }

        }

        /// <summary>
        /// Creates empty containers for a missing instrument or bar size without touching the
        /// database, then reports whether a bar with exactly this date is stored.
        /// </summary>
        private bool DoesElementExist(long instrumentId, BarSize barSize, DateTime date)
        {
            if (!_priceHistories.ContainsKey(instrumentId))
            {
                _priceHistories[instrumentId] = new Dictionary<BarSize, SortedList<DateTime, IPriceHistory>>();
            }

            if (!_priceHistories[instrumentId].ContainsKey(barSize))
            {
                _priceHistories[instrumentId][barSize] = new SortedList<DateTime, IPriceHistory>();
            }

            return _priceHistories[instrumentId][barSize].ContainsKey(date);
        }

        public void Clear(long instrumentId)
        {
            // Removing the instrument drops all its bar sizes, so the next read for it reloads
            // from the database.
            lock (_priceHistories)
                _priceHistories.Remove(instrumentId);
        }

        public void ClearAll()
        {
            // Empties the whole cache; every later read reloads from the database.
            lock (_priceHistories)
                _priceHistories.Clear();
        }

        /// <summary>
        /// Returns the bars actually inserted, in input order. A bar whose date is already stored
        /// is skipped. This includes a second bar with the same instrument, bar size and date in
        /// one batch, because the first is added before the second is checked.
        /// </summary>
        public IPriceHistory[] AddBulk(IEnumerable<IPriceHistory> elements)
        {
            var result = new List<IPriceHistory>();
            lock (_priceHistories)
            {
                foreach (var element in elements)
                {
                    // The pair is loaded from the database first, so the check below compares
                    // against stored bars and a later read still sees the full history.
                    EditPriceHistory(element.InstrumentID, element.BarSize);
                    if (!DoesElementExist(element.InstrumentID, element.BarSize, element.Date))
                    {
                        result.Add(element);
                        Add(element);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Assumes the instrument and bar-size containers exist, which the preceding
        /// EditPriceHistory call guarantees.
        /// </summary>
        private void Add(IPriceHistory element)
        {
            _priceHistories[element.InstrumentID][element.BarSize][element.Date] = element;
        }

        public IPriceHistory[] GetAll(long instrumentId, BarSize barSize)
        {
            lock (_priceHistories)
            {
                EditPriceHistory(instrumentId, barSize);

                // Values come out in ascending date order.
                return _priceHistories[instrumentId][barSize].Values.ToArray();
            }
        }

        public IPriceHistory[] GetAll(long instrumentId)
        {
            lock (_priceHistories)
            {
                EditPriceHistory(instrumentId);

                // Within each bar size bars are in date order, but the order between bar sizes
                // follows dictionary enumeration.
                return _priceHistories[instrumentId].SelectMany(e => e.Value).Select(e => e.Value).ToArray();
            }
        }

        /// <summary>
        /// Returns the object containing <paramref name="date"/> or the closest possible.
        /// </summary>
        public IPriceHistory GetClosestElement(long instrumentId, BarSize barSize, DateTime date)
        {
            lock (_priceHistories)
            {
                EditPriceHistory(instrumentId, barSize);

                if (_priceHistories.ContainsKey(instrumentId) && _priceHistories[instrumentId].ContainsKey(barSize))
                {
                    if (_priceHistories[instrumentId][barSize].ContainsKey(date))
                        return _priceHistories[instrumentId][barSize][date];
                    else
                    {
                        var items = _priceHistories[instrumentId][barSize].ToArray();
                        if (items.Count() == 0)
                            return null;
                        // The pairs are copied to an array so the sorted keys can be binary
                        // searched by position.
                        var index = Array.BinarySearch(items.Select(e => e.Key).ToArray(), date);

                        if (index < 0)
                        {
                            // ~index is the insertion point, the position of the first key later
                            // than date. With keys 1, 3, 5 and date 4 the search returns ~2, and
                            // index steps back to 1, giving the bar at 3, even when the later bar
                            // is nearer. Date 6 gives 3, past the end, so the last bar is used.
                            // Date 0 gives 0, so the first bar is kept.
                            index = ~index;

                            if (index > items.Length - 1)
                                index = items.Length - 1;
                            else if (index != 0)
                                index--;
                        }
                        
                        return items[index].Value;
                    }
                }
                else return null;
            }
        }

        /// <summary>
        /// Hits the database only when the bar-size list is missing, so each pair is fetched once
        /// until cleared. A list already created by the single-argument overload counts as loaded.
        /// Each row is cast to IPriceHistory, and of rows sharing a date the last one stays.
        /// </summary>
        private void EditPriceHistory(long instrumentId, BarSize barSize)
        {
            if (!_priceHistories.ContainsKey(instrumentId))
            {
                _priceHistories[instrumentId] = new Dictionary<BarSize, SortedList<DateTime, IPriceHistory>>();
            }

            if (!_priceHistories[instrumentId].ContainsKey(barSize))
            {
                _priceHistories[instrumentId][barSize] = new SortedList<DateTime, IPriceHistory>();

                var result = _priceHistoryDatabaseService.GetByInstrumentIDAndBarSize(instrumentId, barSize);

                foreach (IDbPriceHistory element in result)
                {
                    _priceHistories[instrumentId][barSize][element.Date] = (IPriceHistory)element;
                }
            }
        }

        /// <summary>
        /// Orders bars by Date ascending; a null argument throws because Date is read directly.
        /// </summary>
        class CompareTradeAction : IComparer<IPriceHistory>
        {
            public int Compare(IPriceHistory a, IPriceHistory b)
            {
                return a.Date.CompareTo(b.Date);
            }
        }

        /// <summary>
        /// Loads every bar size of the instrument in one database call. It creates lists for the
        /// bar sizes it meets and writes each row by date, overwriting any cached bar with the same
        /// date.
        /// </summary>
        private void EditPriceHistory(long instrumentId)
        {
            if (!_instruments.Contains(instrumentId))
            {
                if (!_priceHistories.ContainsKey(instrumentId))
                {
                    _priceHistories[instrumentId] = new Dictionary<BarSize, SortedList<DateTime, IPriceHistory>>();
                }

                var result = _priceHistoryDatabaseService.GetByInstrumentID(instrumentId);

                foreach (var element in result)
                {
                    if (!_priceHistories[instrumentId].ContainsKey(element.BarSize))
                    {
                        _priceHistories[instrumentId][element.BarSize] = new SortedList<DateTime, IPriceHistory>();
                    }

                    _priceHistories[instrumentId][element.BarSize][element.Date] = element;
                }
            }
        }
    }
}
