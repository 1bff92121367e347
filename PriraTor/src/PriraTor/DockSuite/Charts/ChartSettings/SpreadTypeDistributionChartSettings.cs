/*
 * Adds a PlotRest boolean option to the stacked-chart settings; its setter hands the field, value
 * and name to ChangeAndNotify.
 */
using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable()]
    public class SpreadTypeDistributionChartSettings : StackedChartSettings
    {
        #region Properties
        private bool _PlotRest = false;
        public bool PlotRest
        {
            get { return _PlotRest; }
            set { ChangeAndNotify(ref _PlotRest, value, "PlotRest"); }
        }
        #endregion
    }
}
