/*
 * A date paired with a decimal value, ordered by date.
 */
using System;
using PriraTor.Common;
using System.Diagnostics;

namespace PriraTor.Framework.Calculation
{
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
            // Sets the date 100 days before DateTime.MaxValue, so such points sort after any real
            // date; Value stays 0.
            this.Date = DateTime.MaxValue - new TimeSpan(100, 0, 0, 0);
        }

        private DateTime _Date;
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        private decimal _Value;
        public decimal Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        #region IComparable<DateAndValue> Members

        public int CompareTo(DateAndValue y)
        {
            // Equal dates fall back to comparing hash codes, so distinct objects with the same
            // date still get an order. A null argument throws NullReferenceException.
            if (this.Date == y.Date)
                return this.GetHashCode().CompareTo(y.GetHashCode());
            return Date.CompareTo(y.Date);
        }

        #endregion

       
    }
}
