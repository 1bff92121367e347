/*
 * Sorts closed positions into holding-time buckets and totals each bucket's winning, losing and
 * flat positions. Calculate first creates one accumulator per BarElements value through
 * InitialData. It then measures each position's holding time, picks the first bucket whose upper
 * bound the time falls under, and has Update add the position to that bucket's accumulator.
 * Finally the accumulators are copied into the three lists of a Result, so a bucket with no
 * positions still appears with zero count and value.
 */
using System;
using System.Collections.Generic;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports
{
    public class TradeLengthDistribution
    {
        /// <summary>
        /// Open positions are skipped, so EndDate is read only when IsClosed is true. An empty
        /// input yields a Result whose three lists each hold one zero entry per bucket.
        /// </summary>
        public Result Calculate(IEnumerable<PositionExt> positionList)
        {
            Result ret = new Result();

            Dictionary<BarElements, Value> data = InitialData();

            // Upper bounds are exclusive: a position held exactly 1 minute is not below t1, so it
            // lands in TwoMin, as does one held 90 seconds.
            TimeSpan t1 = new TimeSpan(0, 0, 1, 0);
            TimeSpan t2 = new TimeSpan(0, 0, 2, 0);
            TimeSpan t5 = new TimeSpan(0, 0, 5, 0);
            TimeSpan t15 = new TimeSpan(0, 0, 15, 0);
            TimeSpan t1h = new TimeSpan(0, 1, 0, 0);
            TimeSpan t4h = new TimeSpan(0, 4, 0, 0);
            TimeSpan t1d = new TimeSpan(1, 0, 0, 0);
            TimeSpan t1w = new TimeSpan(7, 0, 0, 0);
            TimeSpan t;

            foreach (var pos in positionList)
            {
                if (!pos.IsClosed)
                {
                    continue;
                }
                var endDate = pos.EndDate.Value;
                t = endDate - pos.StartDate;
                // Counts whole months held. A position opened on Jan 31 and closed on Feb 8 gives
                // 0, so once it fails the one-week test it goes to OneMonth.
                var fullMonths = (endDate.Year * 12 + endDate.Month) - (pos.StartDate.Year * 12 + pos.StartDate.Month);
                if (pos.StartDate.AddMonths(fullMonths) > endDate)
                {
                    fullMonths--;
                }

                // The tests run from shortest to longest and the first match wins, which is why
                // each test needs only an upper bound.
                if (t < t1)
                {
                    Update(data, BarElements.OneMin, pos);
                }
                else if (t < t2)
                {
                    Update(data, BarElements.TwoMin, pos);
                }
                else if (t < t5)
                {
                    Update(data, BarElements.FiveMin, pos);
                }
                else if (t < t15)
                {
                    Update(data, BarElements.Fifteen, pos);
                }
                else if (t < t1h)
                {
                    Update(data, BarElements.OneHour, pos);
                }
                else if (t < t4h)
                {
                    Update(data, BarElements.FourHour, pos);
                }
                else if (t < t1d)
                {
                    Update(data, BarElements.Oneday, pos);
                }
                else if (t < t1w)
                {
                    Update(data, BarElements.OneWeek, pos);
                }
                else if (fullMonths < 1)
                {
                    // From here on, buckets are chosen by month count rather than elapsed time,
                    // and any position reaching this point was held at least a week.
                    Update(data, BarElements.OneMonth, pos);
                }
                else if (fullMonths < 3)
                {
                    Update(data, BarElements.ThreeMonth, pos);
                }
                else if (fullMonths < 6)
                {
                    Update(data, BarElements.HalfYear, pos);
                }
                else if (fullMonths < 12)
                {
                    Update(data, BarElements.Year, pos);
                }
                else
                {
                    Update(data, BarElements.MultiYear, pos);
                }
            }

            // Every bucket yields one entry in each of Profit, Loss and Flat, so the three lists
            // have equal length and the same BarElement order.
            foreach (var pair in data)
            {
                ret.Profit.Add(new Data()
                {
                    BarElement = pair.Key,
                    Count = pair.Value.ProfitPositions,
                    Value = pair.Value.Profit
                });
                ret.Loss.Add(new Data()
                {
                    BarElement = pair.Key,
                    Count = pair.Value.LossPositions,
                    Value = pair.Value.Loss
                });
                ret.Flat.Add(new Data()
                {
                    BarElement = pair.Key,
                    Count = pair.Value.FlatPositions,
                    Value = pair.Value.Flat
                });
            }

            return ret;
        }

        /// <summary>
        /// The sign of NetProfit picks the category and NetProfitInBase supplies the amount. A loss
        /// is stored as a positive magnitude, so a NetProfitInBase of -250 adds 250 to Loss.
        /// </summary>
        private void Update(Dictionary<BarElements, Value> data, BarElements barSize, PositionExt positionExt)
        {
            if (positionExt.NetProfit > 0)
            {
                data[barSize].Profit = data[barSize].Profit + positionExt.NetProfitInBase;
                data[barSize].ProfitPositions = data[barSize].ProfitPositions + 1;
                return;
            }

            if (positionExt.NetProfit != 0)
            {
                data[barSize].Loss = data[barSize].Loss + Math.Abs(positionExt.NetProfitInBase);
                data[barSize].LossPositions = data[barSize].LossPositions + 1;
                return;
            }

            // A position whose NetProfit is exactly zero is only counted here, and the Flat total
            // is left as it is.
            data[barSize].FlatPositions = data[barSize].FlatPositions + 1;
        }

        private Dictionary<BarElements, Value> InitialData()
        {
            Dictionary<BarElements, Value> data = new Dictionary<BarElements, Value>();

            // Adding every enum value up front lets Update index data[barSize] with no missing-key
            // check.
            foreach (BarElements value in Enum.GetValues(typeof(BarElements)))
            {
                data.Add(value, new Value());
            }

            return data;
        }

        public enum BarElements
        {
            OneMin,
            TwoMin,
            FiveMin,
            Fifteen,
            OneHour,
            FourHour,
            Oneday,
            OneWeek,
            OneMonth,
            ThreeMonth,
            HalfYear,
            Year,
            MultiYear,
        }

        /// <summary>
        /// Running totals for one bucket; Result receives copies of these values, not the object
        /// itself.
        /// </summary>
        private sealed class Value
        {
            public decimal Profit { get; set; }
            public decimal Loss { get; set; }
            public decimal Flat { get; set; }
            public int ProfitPositions { get; set; }
            public int LossPositions { get; set; }
            public int FlatPositions { get; set; }
        }

        public class Data
        {
            public string Argument { get; set; }
            public BarElements BarElement { get; set; }
            public decimal Value { get; set; }
            public int Count { get; set; }
        }

        public class Result
        {
            public readonly List<Data> Profit = new List<Data>();
            public readonly List<Data> Loss = new List<Data>();
            public readonly List<Data> Flat = new List<Data>();
        }
    }
}
