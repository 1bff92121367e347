/*
 * Holds the data for a monthly tracker report: a list of rows, a trading summary, a start and end
 * date and a calculation period, all filled from outside.
 */
using System;
using System.Collections.Generic;

namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
    public class MonthlyTracker
    {
        #region Constructor :

        public MonthlyTracker()
        {
        }

        #endregion

        #region Member Variables :

        /// <summary>
        /// Starts as an empty list, so Rows is never null. Callers add to this list rather than
        /// replace it.
        /// </summary>
        private List<MonthlyTrackerRow> rows = new List<MonthlyTrackerRow>();

        #endregion

        #region Properties :
        public List<MonthlyTrackerRow> Rows
        {
            get { return rows; }
            private set { rows = value; }
        }
        public TradingSummary TradingSummary { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public CalculationPeriod Period { get; set; }

        #endregion
    }
}
