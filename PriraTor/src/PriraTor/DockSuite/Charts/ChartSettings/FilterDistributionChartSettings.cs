/*
 * Extends StackedChartSettings with one flag, IncludeDefaultFilters. It starts true, so it stays
 * true when a saved XML file has no element for it.
 */
using System;
using System.Drawing.Design;
using System.Xml.Serialization;
using DevExpress.XtraCharts.Designer;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class FilterDistributionChartSettings : StackedChartSettings
    {
        private bool _IncludeDefaultFilters = true;

        #region Properties

        public bool IncludeDefaultFilters
        {
            get { return _IncludeDefaultFilters; }
            set { ChangeAndNotify(ref _IncludeDefaultFilters, value); }
        }
        #endregion
    }
}
