/*
 * Turns position snapshots into a list of dated profit values. Each position gets snapshots at a
 * single date: now if it is open, or its EndDate if it is closed. With usePL, each position yields
 * one summed value dated at its StartDate. Otherwise each FIFO profit record yields its own entry,
 * dated at its entry or exit date. usePlus adds commission and the position's offset, and
 * usePlusTransfer scales each record by GetMultipliedSize. The nullable Avg, Min and Max helpers
 * return null on an empty source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.ModelExtension;
using PriraTor.Database.Extensibility.Services;

namespace PriraTor.Framework.Calculation
{
    using PriraTor.Common.Utilities;
    using PriraTor.ServiceModel;
    using PriraTor.ObjectModel;
    using PriraTor.Database.Extensibility;
    using PriraTor.Framework.ServiceModel;
    using PriraTor.Database.Extensibility.Model;

    internal static class TotalMarketValueCalculator
    {
        #region Methods

        public static List<DateAndValue> GetTotalMarketValueList(IAccountDatabaseService accDbService, IPriceHistoryWorkingContext historyPriceService, IPositionSnapshotService service, IEnumerable<PositionExt> positionList, Boolean usePlus, Boolean usePL, Boolean useEntryDate, Boolean usePlusTransfer, AccountExt acc)
        {
            List<DateAndValue> profitList = new List<DateAndValue>();
            // Accounts are keyed by ID, so duplicate IDs make ToDictionary throw, and a position
            // whose AccountID is missing throws KeyNotFoundException at the lookup below.
            Dictionary<Int64, AccountExt> accounts = accDbService.GetAll().ToDictionary(o => o.ID);
            DateTime[] dates;
            PositionSnapshot[] snapshots;
            foreach (var item in positionList)
            {
                // A closed position must have an EndDate, or the .Value read throws
                // InvalidOperationException.
                dates = new DateTime[1];
                if (!item.IsClosed)
                    dates[0] = DateTime.Now;
                else
                    dates[0] = item.EndDate.Value;
                snapshots = service.GetSnapshots(accounts[item.AccountID], item, dates, true).ToArray();

                if (usePL)
                {
                    Decimal value;
                    // The offset is added once per position, not once per snapshot. Example:
                    // records with profit 100 and -40 and commission 5 each, plus an offset of 10,
                    // give 100+5-40+5+10 = 80.
                    if (usePlus)
                    {
                        value = snapshots.Sum(o =>
                        {
                            // With scaling on, each fill's profit is divided by TickSize x
                            // |Shares| x Multiplier, using that fill's own share count.
                            return o.FifoProfitInfoList.Sum(t => (t.ProfitInBase + t.CommissionInBase) / (usePlusTransfer ? GetMultipliedSize(o.Instrument, t.Shares) : 1));
                        }) + item.OffsetInBase;
                    }
                    else
                    {
                        value = snapshots.Sum(o =>
                        {
                            return o.FifoProfitInfoList.Sum(t => t.ProfitInBase / (usePlusTransfer ? GetMultipliedSize(o.Instrument, t.Shares) : 1));
                        });
                    }
                    // The entry is dated at StartDate whatever useEntryDate is set to.
                    profitList.Add(new DateAndValue(item.StartDate, value));
                }
                else
                {
                    foreach (var snapshot in snapshots)
                    {
                        foreach (var t in snapshot.FifoProfitInfoList)
                        {
                            // Each record keeps its own date, so one position can spread entries
                            // over many dates.
                            if (useEntryDate)
                            {
                                if (usePlus)
                                    profitList.Add(new DateAndValue(t.EntryDate, (t.ProfitInBase + t.CommissionInBase) / (usePlusTransfer ? GetMultipliedSize(snapshot.Instrument, t.Shares) : 1)));
                                else
                                    profitList.Add(new DateAndValue(t.EntryDate, t.ProfitInBase / (usePlusTransfer ? GetMultipliedSize(snapshot.Instrument, t.Shares) : 1)));
                            }
                            else
                            {
                                if (usePlus)
                                    profitList.Add(new DateAndValue(t.ExitDate, (t.ProfitInBase + t.CommissionInBase) / (usePlusTransfer ? GetMultipliedSize(snapshot.Instrument, t.Shares) : 1)));
                                else
                                    profitList.Add(new DateAndValue(t.ExitDate, t.ProfitInBase / (usePlusTransfer ? GetMultipliedSize(snapshot.Instrument, t.Shares) : 1)));
                            }
                        }
                    }
                    if (usePlus)
                    {
                        // A zero offset is skipped. A nonzero one gets its own entry, dated the
                        // same way as the snapshot request.
                        if (item.OffsetInBase != decimal.Zero)
                        {
                            var t = item.IsClosed ? item.EndDate.Value : DateTime.Now;
                            profitList.Add(new DateAndValue(t, item.OffsetInBase));
                        }
                    }
                }
            }
            return profitList;
        }

        /// <summary>
        /// Example: TickSize 0.25, shares -4 and Multiplier 50 give 0.25 × 4 × 50 = 50. A zero
        /// result makes the decimal division at the callers throw DivideByZeroException.
        /// </summary>
        public static decimal GetMultipliedSize(InstrumentExt instrument, decimal shares)
        {
            return instrument.TickSize * Math.Abs(shares) * instrument.Multiplier;
        }

        /// <summary>
        /// Returns null instead of letting Average throw on an empty source. Any() and Average each
        /// enumerate the source, so a lazy query runs twice.
        /// </summary>
        public static decimal? Avg<T>(this IEnumerable<T> source, Func<T, decimal> selector)
        {
            if (source.Any())
                return source.Average(selector);
            else
                return null;
        }

        /// <summary>
        /// Same empty-to-null rule as Avg, here for the smallest selected value.
        /// </summary>
        public static decimal? Min<T>(this IEnumerable<T> source, Func<T, decimal> selector)
        {
            if (source.Any())
                return Enumerable.Min(source, selector);
            else
                return null;
        }

        /// <summary>
        /// Same empty-to-null rule, for the largest selected value.
        /// </summary>
        public static decimal? Max<T>(this IEnumerable<T> source, Func<T, decimal> selector)
        {
            if (source.Any())
                return Enumerable.Max(source, selector);
            else
                return null;
        }

        #endregion Methods
    }
}
