/*
 * Base for price-action charts that adds a UseNetPnL flag to the coloring options. This flag is
 * its own field, separate from the like-named flags in CumulativePnLChartSettingsBase and
 * PnLDistributionChartSettings.
 */
using System.Xml.Serialization;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    public class PriceActionChartSettingsBase : PnLColoringChartSettingsBase
    {
        private bool _UseNetPnL;
        #region Properties
        public bool UseNetPnL
        {
            get { return _UseNetPnL; }
            set
            {
                if (_UseNetPnL != value)
                {
                    _UseNetPnL = value;
                    OnPropertyChanged("UseNetPnL");
                }
            }
        }
        #endregion
    }
}
