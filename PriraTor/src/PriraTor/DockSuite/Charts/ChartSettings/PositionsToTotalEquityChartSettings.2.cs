using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores positions to total equity chart settings.
    /// </summary>
    [Serializable]
    public class PositionsToTotalEquityChartSettings : PnLColoringChartSettingsBase
    {
        /// <summary>
        /// Starts false; unlike the positions to each other settings, this class also carries PnL
        /// colours.
        /// </summary>
        private bool _CombinedMode;

        /// <summary>
        /// Gets or sets the combined mode value.
        /// </summary>
        public bool CombinedMode
        {
            // Notifies under the name CombinedMode when the value changes.
            get => _CombinedMode;
            set => this.ChangeAndNotify(ref _CombinedMode, value, nameof(CombinedMode));
        }
    }
}
