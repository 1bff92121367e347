/*
 * Maps equities, cash transactions, price history rows and plain dates onto the market close time
 * of their calendar day. This lets PMPT's merges compare them with its generated dates using ==.
 * It also provides the product, sum, sample standard deviation and sum of squares of the
 * CurrentValue of MeasurementUnitSimple lists.
 */
using System;
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;


namespace PriraTor.Calculations
{
    public static class PMPTExtension
    {
        /// <summary>
        /// Overrides the real time of day with the market close time.
        /// </summary>
        public static DateTime FixDate(this IEquity equity, TimeSpan marketCloseTime)
        {
            return equity.Date.Date + marketCloseTime;
        }

        public static DateTime FixDate(this ICashTransaction ct, TimeSpan marketCloseTime)
        {
            return ct.Date.Date + marketCloseTime;
        }

        public static DateTime FixDate(this IDbPriceHistory priceHistory, TimeSpan marketCloseTime)
        {
            // Uses the ILastPrice date with its time of day replaced by marketCloseTime,
            // like the other overloads.
            return ((PriraTor.Common.ILastPrice)priceHistory).Date.Date + marketCloseTime;
        }

        public static DateTime FixDate(this DateAndValueOffset dateAndValue, TimeSpan marketCloseTime)
        {
            // Unlike the other overloads, this keeps any time already present in Date and adds
            // marketCloseTime on top of it.
            return dateAndValue.Date + marketCloseTime;
        }

        public static DateTime FixDate(this DateTime dateTime, TimeSpan marketCloseTime)
        {
            return dateTime.Date + marketCloseTime;
        }

        /// <summary>
        /// An empty list gives 1. Decimal multiplication throws OverflowException if the product
        /// leaves the decimal range.
        /// </summary>
        public static Decimal Product(this List<MeasurementUnitSimple> list)
        {
            Decimal prod = 1;

            for (int i = 0; i < list.Count; i++)
            {
                prod = prod * list[i].CurrentValue;
            }
            return prod;
        }

        /// <summary>
        /// An empty list gives 0.
        /// </summary>
        public static Decimal Sum(this List<MeasurementUnitSimple> list)
        {
            Decimal sum = new Decimal();

            for (int i = 0; i < list.Count; i++)
            {
                sum = sum + list[i].CurrentValue;
            }

            return sum;
        }

        /// <summary>
        /// Sample standard deviation, dividing by n - 1. It is computed in double and converted
        /// back, so precision is limited to that of double. Lists of zero or one item give 0.
        /// Example: values 1, 2, 3 have mean 2 and squared deviations 1, 0, 1; their sum 2 divided
        /// by 2 gives 1, whose root is 1.
        /// </summary>
        public static Decimal? StDev(this List<MeasurementUnitSimple> list)
        {
            int length = 0;
            double stDev = 0, meanVarianceSum = 0, mean = 0;
            try
            {
                length = list.Count;

                if (length == 0 || length == 1)
                {
                    return Convert.ToDecimal(stDev);
                }

                mean = (Double)Sum(list) / list.Count;

                for (int i = 0; i < length; i++)
                {
                    double? diffPow = Math.Pow((Double)list[i].CurrentValue - mean, 2);

                    if (diffPow == null)
                        return null;

                    meanVarianceSum += (Double)diffPow;
                }

                stDev = Math.Sqrt(meanVarianceSum / (length - 1));
            }
            catch (Exception)
            {
                throw;
            }
            return Convert.ToDecimal(stDev);
        }

        /// <summary>
        /// Sum of the squared CurrentValue of each item. An empty list gives 0.
        /// </summary>
        public static Decimal SumSQ(this List<MeasurementUnitSimple> list)
        {
            Decimal sumsq = new Decimal();

            for (int i = 0; i < list.Count; i++)
            {
                sumsq = sumsq + list[i].CurrentValue * list[i].CurrentValue;
            }

            return sumsq;
        }
    }
}
