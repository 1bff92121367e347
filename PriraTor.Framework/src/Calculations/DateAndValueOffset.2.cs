/*
 * Pairs a date and value, held by the DateAndValue base, with a decimal Offset, and builds such
 * points from equity records or from price-history closes.
 */
using System;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.Calculation;

namespace PriraTor.Calculations
{
    public class DateAndValueOffset : DateAndValue
    {
        private decimal offset;

        public decimal Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        /// <summary>
        /// Orders by Date first; on equal dates it compares GetHashCode results, so same-date
        /// points still get an order, but one unrelated to Value or Offset.
        /// </summary>
        public int CompareTo(DateAndValueOffset y)
        {
            if (Date == y.Date)
                return GetHashCode().CompareTo(y.GetHashCode());
            return Date.CompareTo(y.Date);
        }

        public static DateAndValueOffset CreateFromEquity(IEquity equity, decimal dwCorrection)
        {
            return new DateAndValueOffset()
            {
                Date = equity.Date,
                Value = equity.Value,
                Offset = dwCorrection
            };
        }

        /// <summary>
        /// Returns null when the history row has no Close, so callers must filter nulls; the date
        /// is read through the row's ILastPrice view.
        /// </summary>
        public static DateAndValueOffset CreateFromPriceHistory(IDbPriceHistory history)
        {
            decimal? close = history.Close;
            return close.HasValue ? new DateAndValueOffset() { Date = ((ILastPrice)history).Date, Value = close.Value } : null;
        }
    }
}
