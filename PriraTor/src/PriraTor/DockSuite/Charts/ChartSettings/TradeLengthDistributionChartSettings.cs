/*
 * Adds three chart flags to PnLColoringChartSettingsBase; all three start false, and each setter
 * raises PropertyChanged only on a real change.
 */
using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class TradeLengthDistributionChartSettings : PnLColoringChartSettingsBase
    {
        /// <summary>
        /// The literal names passed to ChangeAndNotify must stay equal to the property names, since
        /// they are what listeners receive.
        /// </summary>
        private bool _Count;
        private bool _PlotFlatSeries;
        private bool _StackBar;

        /// <summary>
        /// Shows the number of positions instead of their P/L.
        /// </summary>
        public bool Count
        {
            get { return _Count; }
            set { ChangeAndNotify(ref _Count, value, "Count"); }
        }

        public bool PlotFlatSeries
        {
            get { return _PlotFlatSeries; }
            set { ChangeAndNotify(ref _PlotFlatSeries, value, "PlotFlatSeries"); }
        }

        public bool StackBar
        {
            get { return _StackBar; }
            set { ChangeAndNotify(ref _StackBar, value, "StackBar"); }
        }
    }
}
