/*
 * Settings for its chart; declares no options beyond ChartSettingsBase.
 */
using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class RMultipleCumulativeChartSettings : ChartSettingsBase
    {
    }
}
