/*
 * Holds the two flags shared by cumulative profit-and-loss charts, on top of the coloring options
 * of PnLColoringChartSettingsBase. Subclasses such as CumulativePnLChartSettings inherit both and
 * add their own.
 */
using System;
using System.Xml.Serialization;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class CumulativePnLChartSettingsBase : PnLColoringChartSettingsBase
    {
        #region Private members

        private bool _UseOpenDate;
        private bool _UseNetPnL;

        #endregion

        #region Properties

        public bool UseOpenDate
        {
            get { return _UseOpenDate; }
            set { ChangeAndNotify(ref _UseOpenDate, value); }
        }

        public bool UseNetPnL
        {
            get { return _UseNetPnL; }
            set { ChangeAndNotify(ref _UseNetPnL, value); }
        }

        #endregion
    }
}
