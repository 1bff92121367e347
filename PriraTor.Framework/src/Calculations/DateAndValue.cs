/*
 * Wraps a date, an amount and an offset in mutable properties backed by plain fields. The factory
 * methods map domain records into instances: equity records carry a caller-supplied correction as
 * the offset, while price history records leave the offset at zero. CompareTo orders instances by
 * date, so lists of them sort into a time series.
 */
using System;
using System.Linq;

using PriraTor.ObjectModel;

namespace PriraTor.Calculations
{
	/// <summary>
	/// This class is used to keep date and corresponding value.
	/// </summary>
	public class DateAndValue: IComparable<DateAndValue>
	{
		#region Public Properties

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>The date.</value>
		public DateTime Date { get { return this.date; } set { this.date = value; } }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public decimal Value { get { return this.value; } set { this.value = value; } }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>The offset.</value>
        public decimal Offset { get { return this.offset; } set { this.offset = value; } }

		#endregion Public Properties

		#region Public Static Methods

        /// <summary>
        /// Creates from equity.
        /// </summary>
        /// <param name="equity">The equity.</param>
        /// <param name="dwCorrection">The dw correction.</param>
        /// <returns></returns>
		public static DateAndValue CreateFromEquity(Equity equity, decimal dwCorrection)
		{
			// The correction is stored apart from the equity value rather than added to it, so
			// callers can apply or ignore it.
			return new DateAndValue() 
			{ 
				Date = equity.Date, 
				Value = equity.Value, 
				Offset = dwCorrection 
			};
		}

        /// <summary>
        /// Creates the instance from price history.
        /// </summary>
        /// <param name="history">The history.</param>
        /// <returns></returns>
		public static DateAndValue CreateFromPriceHistory(PriceHistory history)
		{
			// Records without a close yield null, so callers must check the result before using
			// it.
			if (history.Close != null)
            {
                // Offset is never set here and keeps its default of zero.
                DateAndValue dateAndValue = new DateAndValue();
                dateAndValue.Date = history.Date;
                dateAndValue.Value = history.Close.Value;
                return dateAndValue;
            }
			return null;
		}

		#endregion Public Static Methods

		#region IComparable<DateAndValue> Members

        /// <summary>
        /// Compares the current object with another object of the same type.
        /// </summary>
        /// <param name="y">An object to compare with this object.</param>
        /// <returns></returns>
		public int CompareTo(DateAndValue y)
		{
			// Equal dates fall back to hash codes, so two distinct objects on one day usually
			// compare unequal, in no meaningful order. A null argument throws when its Date is
			// read.
			if (this.Date == y.Date)
				return this.GetHashCode().CompareTo(y.GetHashCode());

			return this.Date.CompareTo(y.Date);
		}

		#endregion IComparable<DateAndValue> Members

        /// <summary>
        /// Until set, these fields hold DateTime.MinValue and zero.
        /// </summary>
        DateTime date;
        decimal value;
        decimal offset;
	}
}
