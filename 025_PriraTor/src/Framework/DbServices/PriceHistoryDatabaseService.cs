/*
 * Forwards price-bar queries and writes to the static PriceHistory methods, returning
 * IDbPriceHistory records without mapping. Two methods add their own logic.
 * CopyPriceHistoryBetweenInstruments re-points one instrument's daily bars to another and then
 * removes entries on the target that share a date and bar size. CleanUpDailyBars deletes daily
 * bars that fall outside the set PriceHistoryComparer reduces them to. The class has no access
 * modifier, so it is internal to its assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.DbServices
{
    class PriceHistoryDatabaseService : IPriceHistoryDatabaseService
    {
        public IDbPriceHistory Add(InstrumentExt instrument, DateTime date, BarSize barSize, decimal? open, decimal? close, decimal? min, decimal? max, decimal? volume)
        {
            // PriceHistory.Create takes its arguments in a different order from this method:
            // barSize comes after the four prices, and volume comes last.
            return PriraTor.ObjectModel.PriceHistory.Create(instrument.ID, date, open, close, min, max, barSize, volume);
        }

        public IDbPriceHistory[] GetByInstrumentID(long instrumentID)
        {
            return PriraTor.ObjectModel.PriceHistory.GetByInstrumentID(instrumentID);
        }

        public IDbPriceHistory[] GetByInstrumentIDAndBarSize(long instrumentID, BarSize barSize)
        {
            return PriraTor.ObjectModel.PriceHistory.GetByInstrumentIDAndBarSize(instrumentID, barSize);
        }

        public IDbPriceHistory[] GetByInstrumentIDDailyBarsOnly(long instrumentID)
        {
            return PriraTor.ObjectModel.PriceHistory.GetByInstrumentIDDailyBarsOnly(instrumentID);
        }

        public IDbPriceHistory GetLastPrice(long instrumentID)
        {
            return PriraTor.ObjectModel.PriceHistory.GetLastPrice(instrumentID);
        }

        public IDbPriceHistory GetLastPrice(long instrumentID, DateTime date)
        {
            return PriraTor.ObjectModel.PriceHistory.GetLastPrice(instrumentID, date);
        }

        public IDbPriceHistory[] GetByInstrumentIDOnDateRange(long instrumentID, DateTime startDate, DateTime endDate)
        {
            return PriraTor.ObjectModel.PriceHistory.GetByInstrumentIDOnDateRange(instrumentID, startDate, endDate);
        }

        public IDbPriceHistory[] GetByInstrumentIDOnDateRangeDailyOnly(long instrumentID, DateTime startDate, DateTime endDate)
        {
            return PriraTor.ObjectModel.PriceHistory.GetByInstrumentIDOnDateRangeDailyOnly(instrumentID, startDate, endDate);
        }

        public IDbPriceHistory[] GetByInstrumentIDOnDateRangeIntradayOnly(long instrumentID, DateTime startDate, DateTime endDate)
        {
            return PriraTor.ObjectModel.PriceHistory.GetByInstrumentIDOnDateRangeIntradayOnly(instrumentID, startDate, endDate);
        }

        public void CreateBulk(IEnumerable<IPriceHistory> source)
        {
            PriraTor.ObjectModel.PriceHistory.CreateBulk(source);
        }

        /// <summary>
        /// Moves rather than duplicates the bars. Each daily bar of from gets to as its
        /// InstrumentID and is updated in place, so from loses those bars, while its intraday bars
        /// stay. The target is then reloaded and cleared of entries that share a date and bar size.
        /// </summary>
        public void CopyPriceHistoryBetweenInstruments(long from, long to)
        {
            foreach (PriraTor.ObjectModel.PriceHistory priceHistory in PriraTor.ObjectModel.PriceHistory.GetByInstrumentIDDailyBarsOnly(from))
            {
                priceHistory.InstrumentID = to;
                priceHistory.Update();
            }

            RemoveDuplicatedPriceHistoryElements(PriraTor.ObjectModel.Instrument.Load(to));
        }

        /// <summary>
        /// Distinct keeps the first element of each group that PriceHistoryComparer treats as
        /// equal. Contains then checks against that list with the element type's default equality,
        /// not the comparer. Each bar that Contains rejects is deleted by ID.
        /// </summary>
        public void CleanUpDailyBars(long instrumentId)
        {
            IDbPriceHistory[] priceHistories = GetByInstrumentIDDailyBarsOnly(instrumentId);
            var distinctList = priceHistories.Distinct(new PriraTor.ObjectModel.PriceHistoryComparer()).ToList();

            foreach (IDbPriceHistory priceHistory in priceHistories)
            {
                if (!distinctList.Contains(priceHistory))
                {
                    PriraTor.ObjectModel.PriceHistory.DeleteByID((priceHistory.ID));
                }
            }
        }

        ///Removes price history entries of the instrument that share the same date and bar size with another entry.
        private static void RemoveDuplicatedPriceHistoryElements(PriraTor.ObjectModel.Instrument instrument)
        {
            var priceHistoryList = instrument.PriceHistory.ToList();

            // Each pass removes one or two elements from the working list, so the loop ends once
            // the list is empty.
            while (priceHistoryList.Count > 0)
            {
                var item = priceHistoryList[0];
                PriraTor.Database.Extensibility.Model.IDbPriceHistory itemToRemove = null;

                for (int index = 1; index < priceHistoryList.Count; index++)
                {
                    var item2 = priceHistoryList[index];
                    // Only the first later entry with the same Date and BarSize is taken as the
                    // match for item.
                    if (item.Date == item2.Date && item.BarSize == item2.BarSize)
                    {
                        itemToRemove = item2;
                        break;
                    }
                }

                // An item with no match is kept in the database and only dropped from the working
                // list.
                if (itemToRemove == null)
                {
                    priceHistoryList.Remove(item);
                    continue;
                }

                priceHistoryList.Remove(item);
                priceHistoryList.Remove(itemToRemove);

                // The earlier entry of the pair is deleted and the matching one is kept. For two
                // rows A then B on the same date and bar size, A is removed from the database and
                // B stays.
                PriraTor.ObjectModel.PriceHistory.DeleteByID((item.ID));
            }
        }

        public void Update(IDbPriceHistory entity)
        {
            PriraTor.ObjectModel.PriceHistory.Update(entity.ID, entity.InstrumentID, entity.Date, entity.BarSize, entity.Open, entity.Close, entity.Min, entity.Max, entity.Volume);
        }

        /// <summary>
        /// Forwards the instrument ID to PriceHistory.Delete; this is not a delete by record ID.
        /// </summary>
        public void Delete(long instrumentID)
        {
            PriraTor.ObjectModel.PriceHistory.Delete(instrumentID);
        }
    }
}
