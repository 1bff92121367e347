/*
 * Carries one flag, CombinedMode, for the positions-to-each-other chart. It derives directly from
 * ChartSettingsBase, so it has none of the coloring options.
 */
using System;
using System.Xml.Serialization;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class PositionsToEachOtherChartSettings : ChartSettingsBase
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
