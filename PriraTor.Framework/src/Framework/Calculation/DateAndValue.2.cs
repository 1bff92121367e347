/*
 * Pairs a date with a decimal value and orders instances by date, breaking ties on equal dates by
 * hash code so two different objects with the same date usually do not compare as equal.
 */
using System;

namespace PriraTor.Framework.Calculation
{
    using Framework.ModelExtension;
    using PriraTor.Common;
    using System.Diagnostics;

    [DebuggerDisplay("DateAndValue ({Date}, {Value}) ")]
    public class DateAndValue : IDateValue, IComparable<DateAndValue>
    {
        public DateAndValue(DateTime date, decimal value)
        {
            this.Date = date;
            this.Value = value;
        }

        public DateAndValue()
        {
            // The parameterless form places the date 100 days before DateTime.MaxValue.
            Date = DateTime.MaxValue - new TimeSpan(100, 0, 0, 0);
        }

        public DateTime Date { get; set; }
        public decimal Value { get; set; }

        public int CompareTo(DateAndValue y)
        {
            // The class does not override GetHashCode, so equal-date order follows object hash
            // codes: it has no meaning and can be 0 if two hashes collide. A null argument throws
            // here.
            if (this.Date == y.Date)
                return this.GetHashCode().CompareTo(y.GetHashCode());

            return this.Date.CompareTo(y.Date);
        }
    }
}
