namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores PriceActionChart control settings.
    /// </summary>
    public class PriceActionChartSettingsBase : PnLColoringChartSettingsBase
    {
        private bool _UseNetPnL;

        /// <summary>
        /// Gets or sets the use net PnL value.
        /// </summary>
        public bool UseNetPnL
        {
            get => _UseNetPnL;
            set
            {
                // Notifies only when the net PnL flag actually changes.
                if (_UseNetPnL != value)
                {
                    _UseNetPnL = value;
                    OnPropertyChanged(nameof(UseNetPnL));
                }
            }
        }
    }
}
