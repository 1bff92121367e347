/*
 * Holds one fixed point of a profit history: a date, the share count and profit at that date, and
 * the position it belongs to. All of them are set in the constructor and can only be read
 * afterwards.
 */
using System;

using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation
{
    public class ProfitHistoryCalculator
    {
        public class ProfitHistoryElement
        {
            readonly DateTime date;
            readonly decimal shares;
            readonly decimal profit;
            readonly PositionExt position;

            /// <summary>
            /// Each argument is stored as given, with no checks, so a null position is kept and
            /// later returned by Position.
            /// </summary>
            public ProfitHistoryElement(DateTime date, decimal shares, decimal profit, PositionExt position)
            {
                this.date = date;
                this.shares = shares;
                this.profit = profit;
                this.position = position;
            }

            public DateTime Date
            {
                get { return date; }
            }

            public decimal Shares
            {
                get { return shares; }
            }

            public decimal Profit
            {
                get { return profit; }
            }

            public PositionExt Position
            {
                get { return position; }
            }
        }
    }
}
