/*
 * Carries the same CombinedMode flag as PositionsToEachOtherChartSettings. Because it derives from
 * PnLColoringChartSettingsBase, it also holds the profit and loss colors, the coloring state and
 * the pips flag.
 */
using System;
using System.Xml.Serialization;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class PositionsToTotalEquityChartSettings : PnLColoringChartSettingsBase
    {
        private bool _CombinedMode;
        #region Properties
        public bool CombinedMode
        {
            get { return _CombinedMode; }
            set { ChangeAndNotify(ref _CombinedMode, value); }
        }
        #endregion
    }
}
