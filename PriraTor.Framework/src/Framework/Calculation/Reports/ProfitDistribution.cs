/*
 * Turns position results into report series: a per-date sum of values, and histograms of profit or
 * R-multiple values. Profit values come from TimeDistribution.GetDateAndValueList, and R values
 * come from closed positions. Both histograms go through CalculateDistribution, which splits the
 * min-to-max range into equal buckets. Distribute then walks the ascending values and the buckets
 * together, counting entries per bucket. The only mutable field is the bucket cap of 20, which is
 * read but never changed here.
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
    public class ProfitDistribution : IProfitDistribution
    {
        private readonly IAccountDatabaseService _accountDatabaseService;
        private readonly IPositionSnapshotService _positionSnapshotService;
        private readonly IPriceHistoryWorkingContext _priceHistoryWorkingContext;
        /// <summary>
        /// Upper limit on histogram buckets; fewer are used when there are fewer values.
        /// </summary>
        private int _numberOfDistributionPoints = 20;

        public ProfitDistribution(IAccountDatabaseService accountDatabaseService, IPositionSnapshotService positionSnapshotService, IPriceHistoryWorkingContext priceHistoryWorkingContext)
        {
            _accountDatabaseService = accountDatabaseService;
            _positionSnapshotService = positionSnapshotService;
            _priceHistoryWorkingContext = priceHistoryWorkingContext;
        }

        /// <summary>
        /// Returns one entry per distinct date, in ascending date order, whose value is the sum of
        /// all entries for that date.
        /// </summary>
        public List<DateAndValue> CalculateDistributionPoints(IEnumerable<PositionExt> positionList, bool useNetPnL, bool mergeProfits, bool inPips, AccountExt virtualAccount)
        {
            var result = new List<DateAndValue>();
            DateAndValue currentDav = null;
            var dateAndValueList = TimeDistribution.GetDateAndValueList(_accountDatabaseService, _priceHistoryWorkingContext, _positionSnapshotService, positionList, useNetPnL, mergeProfits, true, inPips, virtualAccount);
            foreach (var dav in dateAndValueList.OrderBy(x => x.Date))
            {
                // Ordering by date makes equal dates adjacent, so comparing with the last kept
                // entry is enough to merge them.
                if (currentDav == null || currentDav.Date != dav.Date)
                {
                    currentDav = dav;
                    result.Add(currentDav);
                }
                else 
                {
                    // Adds into the first entry object of that date itself, so the object from
                    // GetDateAndValueList is changed rather than copied.
                    currentDav.Value += dav.Value;
                }
            }

            return result;
        }

        public List<ProfitAndValue> CalculateProfitDistribution(IEnumerable<PositionExt> positionList, bool useNetPnL, bool mergeProfits, bool inPips, AccountExt virtualAccount)
        {
            var dateAndValueList = TimeDistribution.GetDateAndValueList(_accountDatabaseService, _priceHistoryWorkingContext, _positionSnapshotService, positionList, useNetPnL, mergeProfits, true, inPips, virtualAccount);
            return CalculateDistribution(dateAndValueList);
        }

        /// <summary>
        /// Histogram of R-multiples over closed positions that have one, each dated at its end
        /// date.
        /// </summary>
        public List<ProfitAndValue> CalculateRDistribution(IEnumerable<PositionExt> positionList)
        {
            var dateAndValueList = new List<DateAndValue>();
            foreach (var position in positionList)
            {
                if (!position.IsClosed) continue;
                if (position.RMultiple.HasValue)
                {
                    dateAndValueList.Add(new DateAndValue(position.EndDate.Value, position.RMultiple.Value));
                }
            }
            return CalculateDistribution(dateAndValueList);
        }

        private List<ProfitAndValue> CalculateDistribution(List<DateAndValue> dateAndValueList)
        {
            List<DistributionPoint> distributionPoints = new List<DistributionPoint>();

            // Empty input yields null, while all-equal values yield an empty list, so callers see
            // both.
            if (dateAndValueList.Count == 0) return null;

            dateAndValueList.Sort();

            var max = GetMaxValue(dateAndValueList);
            var min = GetMinValue(dateAndValueList);
            var intervalSize = max - min;

            // The bucket count is capped at the number of values, so 5 values give 5 buckets
            // rather than 20, and the divisor below is at least 1.
            var numberOfDistributionPoints = _numberOfDistributionPoints;
            if (dateAndValueList.Count < numberOfDistributionPoints)
            {
                numberOfDistributionPoints = dateAndValueList.Count;
            }

            // For min -10, max 30 and 5 buckets, the width is 8, giving buckets that start at -10,
            // -2, 6, 14 and 22.
            decimal boundarySize = intervalSize / numberOfDistributionPoints;

            decimal minValue = min;
            // When every value is equal, max equals min, no bucket is made, and Distribute returns
            // an empty list.
            while (minValue < max && distributionPoints.Count < numberOfDistributionPoints)
            {
                // The last bucket ends exactly at max, absorbing any rounding left by the decimal
                // division so that the largest value fits.
                var size = distributionPoints.Count == numberOfDistributionPoints - 1 ? max - minValue : boundarySize;
                distributionPoints.Add(new DistributionPoint{LeftBoundary = minValue, BoundarySize = size});
                minValue += boundarySize;
            }

            var sortedPV = dateAndValueList.OrderBy(p => p.Value);

            return Distribute(sortedPV, distributionPoints);
        }

        /// <summary>
        /// Walks the values in ascending order alongside the ascending buckets. A value stays in
        /// the current bucket if it lies within its inclusive bounds; otherwise the next bucket is
        /// tried, so a value on a shared edge counts in the lower bucket. The result has one entry
        /// per non-empty bucket, keyed by its midpoint, with the count as the value.
        /// </summary>
        private List<ProfitAndValue> Distribute(IEnumerable<DateAndValue> sortedPV, List<DistributionPoint> distributionPoints)
        {
            if (distributionPoints.Count == 0) return new List<ProfitAndValue>();

            var enumerator = sortedPV.GetEnumerator();
            // At least one value exists here, because CalculateDistribution returns early on an
            // empty list.
            enumerator.MoveNext();

            var profitAndValue = enumerator.Current;
            Dictionary<decimal, decimal> resultDic = new Dictionary<decimal, decimal>();

            var distPointEnumerator = distributionPoints.GetEnumerator();
            distPointEnumerator.MoveNext();
            var distributionPoint = distPointEnumerator.Current;

            while (true)
            {
                if (profitAndValue.Value < distributionPoint.LeftBoundary) throw new ArgumentOutOfRangeException("Element cannot be less then the left boundary");

                if (profitAndValue.Value >= distributionPoint.LeftBoundary && (profitAndValue.Value <= distributionPoint.RightBoundary))
                {
                    if (!resultDic.ContainsKey(distributionPoint.MiddlePoint))
                    {
                         resultDic[distributionPoint.MiddlePoint] = 0m;
                    }
                    resultDic[distributionPoint.MiddlePoint]++;

                    var found = enumerator.MoveNext();
                    if (!found) break;
                    profitAndValue = enumerator.Current;
                }
                else
                {
                    distPointEnumerator.MoveNext();
                    distributionPoint = distPointEnumerator.Current;
                }
            }
            return resultDic.Select(x=>new ProfitAndValue{Profit = x.Key, Value = x.Value}).ToList();
        }

        /// <summary>
        /// Linear scan that does not rely on the list being sorted.
        /// </summary>
        private static decimal GetMinValue(List<DateAndValue> sortedPV)
        {
            var min = sortedPV.Count > 0 ? sortedPV.First().Value : 0m;
            foreach (var profitAndValue in sortedPV)
            {
                if (min >= profitAndValue.Value)
                {
                    min = profitAndValue.Value;
                }
            }
            return min;
        }

        private static decimal GetMaxValue(List<DateAndValue> sortedPV)
        {
            var max = sortedPV.Count > 0 ? sortedPV.First().Value : 0m;
            foreach (var profitAndValue in sortedPV)
            {
                if (max <= profitAndValue.Value)
                {
                    max = profitAndValue.Value;
                }
            }
            return max;
        }

        /// <summary>
        /// Profit holds a bucket midpoint, and Value holds the number of entries falling in that
        /// bucket.
        /// </summary>
        public class ProfitAndValue
        {
            public decimal Profit { get; set; }
            public decimal Value { get; set; }
        }

        private sealed class DistributionPoint
        {
            public decimal LeftBoundary { get; set; }
            public decimal BoundarySize { get; set; }

            public decimal RightBoundary
            {
                get
                {
                    return LeftBoundary+BoundarySize;
                }
            }

            /// <summary>
            /// Bucket centre used as the histogram key; for example, left 6 and size 8 give 10.
            /// </summary>
            public decimal MiddlePoint
            {
                get
                {
                    return LeftBoundary+ BoundarySize/new decimal(2);
                }
            }
        }

    }
    
}
