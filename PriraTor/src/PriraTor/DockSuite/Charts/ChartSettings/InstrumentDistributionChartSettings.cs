/*
 * Adds SumByUnderlying to the stacked-chart settings inherited from StackedChartSettings. It
 * starts false and is set through ChangeAndNotify like the other chart options.
 */
using System;
using System.Drawing.Design;
using System.Xml.Serialization;
using DevExpress.XtraCharts.Designer;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class InstrumentDistributionChartSettings : StackedChartSettings
    {
        private bool _SumByUnderlying;
        #region Properties
        public bool SumByUnderlying
        {
            get { return _SumByUnderlying; }
            set { ChangeAndNotify(ref _SumByUnderlying, value); }
        }
        #endregion
    }
}
