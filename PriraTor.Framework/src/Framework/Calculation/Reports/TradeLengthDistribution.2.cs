/*
 * Groups closed positions into holding-time buckets and totals their profit, loss and flat results
 * per bucket. Calculate measures each trade's duration, picks the first bucket whose upper bound
 * it stays below, and hands the position to AddPosition. AddPosition updates that bucket's
 * BarStatistics in a dictionary that CreateDictionary has pre-filled with one entry per
 * BarElements member. The statistics are then copied into a Result as three lists of Data rows,
 * one row per bucket in each list, with empty buckets included as zero rows.
 */
using System;
using System.Collections.Generic;
using PriraTor.Framework.ModelExtension;
namespace PriraTor.Framework.Calculation.Reports
{
    public class TradeLengthDistribution
    {
        public TradeLengthDistribution.Result Calculate(IEnumerable<PositionExt> positionList)
        {
            PositionExt p = null;
            DateTime endDate;
            // Every bucket must exist before AddPosition runs, because it reads
            // dictionary[barLabel] without checking that the key is present.
            Dictionary<BarElements, BarStatistics> dictionary = this.CreateDictionary();
            // These are the upper bounds of the intraday and daily buckets, from one minute to
            // seven days. Each bound is exclusive, so a trade must be strictly shorter than a
            // bound to fall in that bucket.
            TimeSpan span = new TimeSpan(0, 0, 1, 0);
            TimeSpan span2 = new TimeSpan(0, 0, 2, 0);
            TimeSpan span3 = new TimeSpan(0, 0, 5, 0);
            TimeSpan span4 = new TimeSpan(0, 0, 15, 0);
            TimeSpan span5 = new TimeSpan(0, 1, 0, 0);
            TimeSpan span6 = new TimeSpan(0, 4, 0, 0);
            TimeSpan span7 = new TimeSpan(1, 0, 0, 0);
            TimeSpan span8 = new TimeSpan(7, 0, 0, 0);
            TimeSpan length = new TimeSpan();
            int num = 0;
            foreach (PositionExt ext2 in positionList)
            {
                // Open positions are skipped, so they appear in no count or total.
                if (!ext2.IsClosed)
                {
                    continue;
                }
                p = ext2;
                endDate = p.EndDate.Value;
                length = endDate - p.StartDate;
                // Whole months held: Jan 31 to Feb 8 gives 0, and Jan 1 to Jan 31 gives 0.
                num = ((endDate.Year * 12) + endDate.Month) - ((p.StartDate.Year * 12) + p.StartDate.Month);
                // AddMonths lowers the month count by one when the start day has not yet been
                // reached in the end month. The 15th of one month to the 20th three months later
                // keeps 3. The 15th to the 10th three months later drops to 2.
                if (p.StartDate.AddMonths(num) > endDate)
                    num--;
                // A trade of exactly one minute fails this test and goes to TwoMin, while a
                // 40-second trade lands in OneMin. Each bucket is therefore named after the upper
                // bound of its range.
                if (length < span)
                {
                    this.AddPosition(dictionary, BarElements.OneMin, p);
                    continue;
                }
                if (length < span2)
                {
                    this.AddPosition(dictionary, BarElements.TwoMin, p);
                    continue;
                }
                if (length < span3)
                {
                    this.AddPosition(dictionary, BarElements.FiveMin, p);
                    continue;
                }
                if (length < span4)
                {
                    this.AddPosition(dictionary, BarElements.Fifteen, p);
                    continue;
                }
                if (length < span5)
                {
                    this.AddPosition(dictionary, BarElements.OneHour, p);
                    continue;
                }
                if (length < span6)
                {
                    this.AddPosition(dictionary, BarElements.FourHour, p);
                    continue;
                }
                if (length < span7)
                {
                    this.AddPosition(dictionary, BarElements.Oneday, p);
                    continue;
                }
                if (length < span8)
                {
                    this.AddPosition(dictionary, BarElements.OneWeek, p);
                    continue;
                }
                // Reached only for trades of at least a week; a 10-day trade has num 0 and lands
                // in OneMonth, whether or not it spans a month boundary.
                if (num < 1)
                {
                    this.AddPosition(dictionary, BarElements.OneMonth, p);
                    continue;
                }
                if (num < 3)
                {
                    this.AddPosition(dictionary, BarElements.ThreeMonth, p);
                    continue;
                }
                if (num < 6)
                {
                    this.AddPosition(dictionary, BarElements.HalfYear, p);
                    continue;
                }
                if (num < 12)
                {
                    this.AddPosition(dictionary, BarElements.Year, p);
                    continue;
                }
                // Trades held twelve or more whole months land here. For example, the 1st of a
                // month to the 2nd of the same month a year later gives num 12.
                this.AddPosition(dictionary, BarElements.MultiYear, p);
            }
            TradeLengthDistribution.Result result = new TradeLengthDistribution.Result();
            foreach (KeyValuePair<BarElements, BarStatistics> pair in dictionary)
            {
                result.Profit.Add(new TradeLengthDistribution.Data { BarElement = pair.Key, Count = pair.Value.GetProfitCount(), Value = pair.Value.GetProfit() });
                result.Loss.Add(new TradeLengthDistribution.Data { BarElement = pair.Key, Count = pair.Value.GetLossCount(), Value = pair.Value.GetLoss() });
                result.Flat.Add(new TradeLengthDistribution.Data { BarElement = pair.Key, Count = pair.Value.GetFlatCount(), Value = pair.Value.GetFlat() });
            }
            return result;
        }
        /// <summary>
        /// The trade is sorted into profit, flat or loss by the sign of NetProfit, but the amount
        /// added is NetProfitInBase. The sign test and the summed figure therefore come from
        /// different properties. A zero NetProfit adds only to the flat count.
        /// </summary>
        private void AddPosition(Dictionary<BarElements, BarStatistics> dictionary, BarElements barLabel, PositionExt p)
        {
            if (p.NetProfit > 0M)
            {
                dictionary[barLabel].SetProfit(dictionary[barLabel].GetProfit() + p.NetProfitInBase);
                BarStatistics local1 = dictionary[barLabel];
                local1.SetProfitCount(local1.GetProfitCount() + 1);
            }
            else if (p.NetProfit == 0M)
            {
                BarStatistics local2 = dictionary[barLabel];
                local2.SetFlatCount(local2.GetFlatCount() + 1);
            }
            else
            {
                // Losses are summed as absolute values, so a bucket's loss total is non-negative
                // and reads as a magnitude next to the profit total.
                dictionary[barLabel].SetLoss(dictionary[barLabel].GetLoss() + Math.Abs(p.NetProfitInBase));
                BarStatistics local3 = dictionary[barLabel];
                local3.SetLossCount(local3.GetLossCount() + 1);
            }
        }
        private Dictionary<BarElements, BarStatistics> CreateDictionary()
        {
            Dictionary<BarElements, BarStatistics> dictionary = new Dictionary<BarElements, BarStatistics>();
            // Enum.GetValues returns the members ordered by numeric value, so buckets are added
            // from OneMin (0) through MultiYear (12).
            foreach (BarElements barLabel in Enum.GetValues(typeof(BarElements)))
            {
                dictionary.Add(barLabel, new BarStatistics());
            }
            return dictionary;
        }
        /// <summary>
        /// Holds the mutable running totals for one bucket: summed amounts and trade counts for
        /// winning, losing and flat trades, all starting at zero.
        /// </summary>
        private sealed class BarStatistics
        {
            private decimal profit;
            private decimal loss;
            private decimal flat;
            private int profitCount;
            private int lossCount;
            private int flatCount;
            public decimal GetProfit()
            {
                return this.profit;
            }
            public void SetProfit(decimal value)
            {
                this.profit = value;
            }
            public decimal GetLoss()
            {
                return this.loss;
            }
            public void SetLoss(decimal value)
            {
                this.loss = value;
            }
            public decimal GetFlat()
            {
                return this.flat;
            }
            public void SetFlat(decimal value)
            {
                this.flat = value;
            }
            public int GetProfitCount()
            {
                return this.profitCount;
            }
            public void SetProfitCount(int value)
            {
                this.profitCount = value;
            }
            public int GetLossCount()
            {
                return this.lossCount;
            }
            public void SetLossCount(int value)
            {
                this.lossCount = value;
            }
            public int GetFlatCount()
            {
                return this.flatCount;
            }
            public void SetFlatCount(int value)
            {
                this.flatCount = value;
            }
        }
        /// <summary>
        /// One bucket's row in a result list: the bucket, the number of trades in it and their
        /// summed amount.
        /// </summary>
        public class Data
        {
            private string argument;
            private TradeLengthDistribution.BarElements barElement;
            private decimal value;
            private int count;
            public string Argument
            {
                get
                {
                    return this.argument;
                }
                set
                {
                    this.argument = value;
                }
            }
            public TradeLengthDistribution.BarElements BarElement
            {
                get
                {
                    return this.barElement;
                }
                set
                {
                    this.barElement = value;
                }
            }
            public decimal Value
            {
                get
                {
                    return this.value;
                }
                set
                {
                    this.value = value;
                }
            }
            public int Count
            {
                get
                {
                    return this.count;
                }
                set
                {
                    this.count = value;
                }
            }
        }
        /// <summary>
        /// Profit, Loss and Flat each get one Data row per bucket, added in the same loop, so rows
        /// at the same index refer to the same bucket. The fields are readonly, but the lists
        /// themselves can still be changed.
        /// </summary>
        public class Result
        {
            public readonly List<TradeLengthDistribution.Data> Flat = new List<TradeLengthDistribution.Data>();
            public readonly List<TradeLengthDistribution.Data> Loss = new List<TradeLengthDistribution.Data>();
            public readonly List<TradeLengthDistribution.Data> Profit = new List<TradeLengthDistribution.Data>();
        }
        /// <summary>
        /// The members are listed out of order, but their numbers rise with holding length from 0
        /// to 12. CreateDictionary iterates them in that numeric order.
        /// </summary>
        public enum BarElements
        {
            FiveMin = 2,
            FourHour = 5,
            Fifteen = 3,
            HalfYear = 10,
            MultiYear = 12,
            OneHour = 4,
            OneMin = 0,
            OneMonth = 8,
            Oneday = 6,
            OneWeek = 7,
            ThreeMonth = 9,
            TwoMin = 1,
            Year = 11
        }
    }
}
