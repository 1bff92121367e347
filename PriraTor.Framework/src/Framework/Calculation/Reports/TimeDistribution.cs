/*
 * Builds per-period profit and loss tables: by hour of day, day of week, day of month and month of
 * year. Each Create method first seeds every possible bucket, so periods without trades still
 * appear with zero totals. It then gets the trade values from the static GetDateAndValueList,
 * always with merging turned off, and adds each value to the bucket picked from its Date. Positive
 * values go to Profit and the rest to Loss, each with a trade count. The three injected services
 * are used only as arguments to that call.
 */
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriraTor.Framework.Calculation.Reports
{
    public partial class TimeDistribution : ITimeDistribution
    {
        /// <summary>
        /// These are kept only to be passed on to GetDateAndValueList; no method here uses them
        /// directly.
        /// </summary>
        private readonly IAccountDatabaseService _accountDatabaseService;
        private readonly IPositionSnapshotService _positionSnapshotService;
        private readonly IPriceHistoryWorkingContext _priceHistoryWorkingContext;

        public TimeDistribution(IAccountDatabaseService accountDatabaseService, IPositionSnapshotService positionSnapshotService, IPriceHistoryWorkingContext priceHistoryWorkingContext)
        {
            _accountDatabaseService = accountDatabaseService;
            _positionSnapshotService = positionSnapshotService;
            _priceHistoryWorkingContext = priceHistoryWorkingContext;
        }

        /// <summary>
        /// All 24 hours are filled in first, so hours without trades still appear with zeros. The
        /// hour comes from Date, which is the entry or exit time depending on useEntryDate.
        /// </summary>
        public List<HourOfDayDistribution> CreateHourOfDayDistribution(IEnumerable<PositionExt> positionList, bool useNetPL, bool useEntryDate, bool inPips, AccountExt virtualAccount)
        {
            // DateTime.Hour always lies between 0 and 23, so after this loop every lookup by hour
            // finds a bucket.
            var dictionary = new Dictionary<int, HourOfDayDistribution>();
            for (int i = 0; i < 24; i++)
            {
                dictionary[i] = new HourOfDayDistribution { Hour = i, Profit = 0, Loss = 0 };
            }

            // Passes false for merging profits, so each trade is counted on its own.
            foreach (var dateAndValue in GetDateAndValueList(_accountDatabaseService, _priceHistoryWorkingContext, _positionSnapshotService, positionList, useNetPL, false, useEntryDate, inPips, virtualAccount))
            {
                // A value of exactly zero is counted as a loss.
                if (dateAndValue.Value > 0)
                {
                    // For example, trades of 30 at 9:15 and 20 at 9:40 leave hour 9 with Profit 50
                    // and ProfitNumber 2.
                    dictionary[dateAndValue.Date.Hour].Profit = dictionary[dateAndValue.Date.Hour].Profit + dateAndValue.Value;
                    dictionary[dateAndValue.Date.Hour].ProfitNumber++;
                }
                else
                {
                    // Loss is kept as a negative sum, as in the day and month distributions.
                    dictionary[dateAndValue.Date.Hour].Loss = dictionary[dateAndValue.Date.Hour].Loss + dateAndValue.Value;
                    dictionary[dateAndValue.Date.Hour].LossNumber++;    
                }
            }

            // The list always has 24 entries, one per hour.
            return dictionary.Values.ToList();
        }

        public List<DayOfWeekDistribution> CreateDayOfWeekDistribution(IEnumerable<PositionExt> positionList, bool useNetPL, bool useEntryDate, bool inPips, AccountExt virtualAccount)
        {
            var dictionary = new Dictionary<int, DayOfWeekDistribution>();

            // The values are fetched before the buckets are seeded, but the order does not matter
            // because both steps finish before the loop that fills the buckets.
            var dateAndValueList = GetDateAndValueList(_accountDatabaseService, _priceHistoryWorkingContext, _positionSnapshotService, positionList, useNetPL, false, useEntryDate, inPips, virtualAccount);

            // Keys are the DayOfWeek integer values, 0 for Sunday through 6 for Saturday.
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                // Day is stored in each bucket so that callers can identify it without relying on
                // the list order.
                dictionary[(int)day] = new DayOfWeekDistribution { Day = day };
            }

            foreach (var dateAndValue in dateAndValueList)
            {
                // As in the hourly table, a value of exactly zero goes to the loss side.
                if (dateAndValue.Value > 0)
                {
                    dictionary[(int)dateAndValue.Date.DayOfWeek].Profit = dictionary[(int)dateAndValue.Date.DayOfWeek].Profit + dateAndValue.Value;
                    dictionary[(int)dateAndValue.Date.DayOfWeek].ProfitNumber++;
                }
                else
                {
                    // Loss accumulates as a negative or zero sum, so PnL gives the net result and
                    // LossAbs gives the magnitude.
                    dictionary[(int)dateAndValue.Date.DayOfWeek].Loss = dictionary[(int)dateAndValue.Date.DayOfWeek].Loss + dateAndValue.Value;
                    dictionary[(int)dateAndValue.Date.DayOfWeek].LossNumber++;
                }
            }
            // The list always has seven entries, one per weekday.
            return dictionary.Values.ToList();
        }

        public List<DayOfMonthDistribution> CreateDayOfMonthDistribution(IEnumerable<PositionExt> positionList, bool useNetPL, bool useEntryDate, bool inPips, AccountExt virtualAccount)
        {
            var dictionary = new Dictionary<int, DayOfMonthDistribution>();

            // Days 1 to 31 are always present. Day 31 only collects trades from months that have
            // 31 days.
            for (int i = 1; i <= 31; i++)
            {
                dictionary[i] = new DayOfMonthDistribution { DayOfMonth = i };
            }

            var dateAndValueList = GetDateAndValueList(_accountDatabaseService, _priceHistoryWorkingContext, _positionSnapshotService, positionList, useNetPL, false, useEntryDate, inPips, virtualAccount);
            foreach (var dateAndValue in dateAndValueList)
            {
                if (dateAndValue.Value > 0)
                {
                    // DateTime.Day is always from 1 to 31, which matches the seeded keys.
                    dictionary[dateAndValue.Date.Day].Profit = dictionary[dateAndValue.Date.Day].Profit + dateAndValue.Value;
                    dictionary[dateAndValue.Date.Day].ProfitNumber++;
                }
                else
                {
                    dictionary[dateAndValue.Date.Day].Loss = dictionary[dateAndValue.Date.Day].Loss + dateAndValue.Value;
                    dictionary[dateAndValue.Date.Day].LossNumber++;
                }
            }
            // The list always has 31 entries, including day 31 even when no trade fell on it.
            return dictionary.Values.ToList();
        }

        public List<MonthOfYearDistribution> CreateMonthOfYearDistribution(IEnumerable<PositionExt> positionList, bool useNetPL, bool useEntryDate, bool inPips, AccountExt virtualAccount)
        {
            // Each trade is counted on its own, because merging is turned off here as in the other
            // tables.
            var dateAndValueList = GetDateAndValueList(_accountDatabaseService, _priceHistoryWorkingContext, _positionSnapshotService, positionList, useNetPL, false, useEntryDate, inPips, virtualAccount);

            var dictionary = new Dictionary<int,MonthOfYearDistribution>();
            // Keys match DateTime.Month, from 1 to 12.
            for (int i = 1; i <= 12; i++)
            {
                dictionary[i] = new MonthOfYearDistribution { Month = i };
            }

            foreach (var dateAndValue in dateAndValueList)
            {
                if (dateAndValue.Value > 0)
                {
                    // For example, 40 on March 3 and -15 on March 20 give Month 3 a Profit of 40
                    // and a Loss of -15, so its PnL is 25.
                    dictionary[dateAndValue.Date.Month].Profit = dictionary[dateAndValue.Date.Month].Profit + dateAndValue.Value;
                    dictionary[dateAndValue.Date.Month].ProfitNumber++;
                }
                else
                {
                    dictionary[dateAndValue.Date.Month].Loss = dictionary[dateAndValue.Date.Month].Loss + dateAndValue.Value;
                    dictionary[dateAndValue.Date.Month].LossNumber++;    
                }
            }

            // The list always has 12 entries, one per month.
            return dictionary.Values.ToList();
        }

        /// <summary>
        /// Adds the calendar day, from 1 to 31, that the bucket covers.
        /// </summary>
        public class DayOfMonthDistribution : Distribution
        {
            public int DayOfMonth { get; set; }
        }
        
        public class DayOfWeekDistribution : Distribution
        {
            public DayOfWeek Day { get; set; }
        }

        /// <summary>
        /// Base for all time buckets. PnL is Profit plus Loss, so it is the net result when Loss
        /// holds a negative sum. For example, Profit 120 and Loss -45 give 75.
        /// </summary>
        public class Distribution
        {
            /// <summary>
            /// This is computed on every read from the two sums, so it can never disagree with
            /// them.
            /// </summary>
            public decimal PnL
            {
                get
                {
                    return Profit + Loss;
                }
            }
            public decimal Profit { get; set; }
            /// <summary>
            /// This counts only trades with a value above zero.
            /// </summary>
            public int ProfitNumber { get; set; }
            public decimal Loss { get; set; }
            /// <summary>
            /// For example, a Loss of -45 gives a LossAbs of 45.
            /// </summary>
            public decimal LossAbs
            {
                get
                {
                    return Math.Abs(Loss);
                }
            }
            /// <summary>
            /// This counts trades with a value of zero or below, so ProfitNumber plus LossNumber is
            /// the number of values that fell in the bucket.
            /// </summary>
            public int LossNumber { get; set; }
        }

        /// <summary>
        /// Hour holds the value of DateTime.Hour, from 0 to 23.
        /// </summary>
        public class HourOfDayDistribution : Distribution
        {
            public int Hour { get; set; }
        }

        /// <summary>
        /// Month holds the value of DateTime.Month, from 1 for January to 12 for December.
        /// </summary>
        public class MonthOfYearDistribution : Distribution
        {
            public int Month { get; set; }
        }
    }
}
