/*
 * Pairs a dated value with an offset correction, building one either from an equity record plus a
 * deposit/withdrawal correction or from a price-history close. The offset travels with Date and
 * Value, and the price-history path leaves it at zero.
 */
using System;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.Calculation;

namespace PriraTor.Calculations
{
    public class DateAndValueOffset : DateAndValue
    {
        public decimal Offset { get; set; }

        /// <summary>
        /// Orders by date. When the dates are equal, the result comes from comparing the two
        /// objects' hash codes instead.
        /// </summary>
        public int CompareTo(DateAndValueOffset y)
        {
            if (Date == y.Date)
                return GetHashCode().CompareTo(y.GetHashCode());

            return Date.CompareTo(y.Date);
        }

        public static DateAndValueOffset CreateFromEquity(IEquity equity, decimal dwCorrection)
        {
            var dv = new DateAndValueOffset
            {
                Date  = equity.Date,
                Value = equity.Value,
                Offset = dwCorrection
            };
            return dv;
        }

        /// <summary>
        /// Returns null when the close price is missing, so callers must skip nulls. The date is
        /// read through the ILastPrice view of the same record.
        /// </summary>
        public static DateAndValueOffset CreateFromPriceHistory(IDbPriceHistory history)
        {
            decimal? value = history.Close;
            if (value.HasValue)
            {
                DateAndValueOffset r = new DateAndValueOffset { Date = ((ILastPrice)history).Date };
                r.Value = value.Value;
                return r;
            }

            return null;
        }
    }
}
