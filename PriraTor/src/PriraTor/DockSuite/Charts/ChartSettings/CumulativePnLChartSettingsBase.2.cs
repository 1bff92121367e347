using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Represents the base class for the cumulative PnL chart settings.
    /// </summary>
    [Serializable]
    public class CumulativePnLChartSettingsBase : PnLColoringChartSettingsBase
    {
        /// <summary>
        /// Both flags start false, so a fresh cumulative chart uses the default date and gross PnL
        /// until changed.
        /// </summary>
        private bool _UseOpenDate;
        private bool _UseNetPnL;

        /// <summary>
        /// Gets or sets the use open date value.
        /// </summary>
        public bool UseOpenDate
        {
            get => _UseOpenDate;
            // Routed through ChangeAndNotify so listeners see the property name matching this
            // member.
            set => ChangeAndNotify(ref _UseOpenDate, value, nameof(UseOpenDate));
        }

        /// <summary>
        /// Gets or sets the use net PnL value.
        /// </summary>
        public bool UseNetPnL
        {
            get => _UseNetPnL;
            set => ChangeAndNotify(ref _UseNetPnL, value, nameof(UseNetPnL));
        }
    }
}
