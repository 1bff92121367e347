/*
 * Defines ProfitHistoryElement, an immutable record that ties a moment to a share quantity, a
 * profit amount and the PositionExt they belong to; the outer class adds no behaviour of its own.
 */
using System;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;

using PriraTor.Common;
using System.Reactive.Linq;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.Calculation
{
    public class ProfitHistoryCalculator
    {
        public class ProfitHistoryElement
        {
            private readonly DateTime date;

            private readonly decimal shares;

            private readonly decimal profit;

            private readonly PositionExt position;

            /// <summary>
            /// Values are stored exactly as given, with no validation, and read-only fields keep
            /// them fixed after construction.
            /// </summary>
            public ProfitHistoryElement(DateTime date, decimal shares, decimal profit, PositionExt position)
            {
                this.date = date;
                this.shares = shares;
                this.profit = profit;
                this.position = position;
            }

            public DateTime Date => this.date;
            public decimal Shares => this.shares;
            public decimal Profit => this.profit;
            public PositionExt Position {
                get { return position; }
            }
        }
    }
}
