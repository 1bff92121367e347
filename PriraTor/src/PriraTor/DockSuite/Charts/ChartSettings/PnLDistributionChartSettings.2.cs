using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores PnL distribution chart settings.
    /// </summary>
    [Serializable]
    public class PnLDistributionChartSettings : PnLColoringChartSettingsBase
    {
        /// <summary>
        /// Net PnL is off by default while merging position profits is on.
        /// </summary>
        private bool _UseNetPnL;
        private bool _MergePositionProfits = true;

        public PnLDistributionChartSettings()
        {
        }

        /// <summary>
        /// Gets or sets the value whether to use the net PnL value.
        /// </summary>
        public bool UseNetPnL
        {
            get => _UseNetPnL;
            set
            {
                // Unchanged assignments are ignored, so no redundant redraw occurs.
                if (_UseNetPnL != value)
                {
                    _UseNetPnL = value;
                    OnPropertyChanged(nameof(UseNetPnL));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value whether to merge position profits.
        /// </summary>
        public bool MergePositionProfits
        {
            get => _MergePositionProfits;
            set
            {
                // Notifies under MergePositionProfits only when the flag flips.
                if (_MergePositionProfits != value)
                {
                    _MergePositionProfits = value;
                    OnPropertyChanged(nameof(MergePositionProfits));
                }
            }
        }
    }
}
