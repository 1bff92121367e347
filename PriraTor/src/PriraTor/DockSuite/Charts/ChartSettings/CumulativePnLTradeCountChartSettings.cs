/*
 * Settings for its chart; adds no options to CumulativePnLChartSettingsBase.
 */
using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class CumulativePnLTradeCountChartSettings : CumulativePnLChartSettingsBase
    {
    }
}
