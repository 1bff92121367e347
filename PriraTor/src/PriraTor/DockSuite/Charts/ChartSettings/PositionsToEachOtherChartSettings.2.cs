using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores positions to each other chart settings.
    /// </summary>
    [Serializable]
    public class PositionsToEachOtherChartSettings : ChartSettingsBase
    {
        /// <summary>
        /// Starts false; notification goes through ChangeAndNotify.
        /// </summary>
        private bool _CombinedMode;

        /// <summary>
        /// Gets or sets the combined mode value.
        /// </summary>
        public bool CombinedMode
        {
            // Shares the name CombinedMode with the total equity settings, but the two are
            // separate classes with separate state.
            get => _CombinedMode;
            set => ChangeAndNotify(ref _CombinedMode, value, nameof(CombinedMode));
        }
    }
}
