using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores instrument distribution chart settings.
    /// </summary>
    [Serializable]
    public class InstrumentDistributionChartSettings : StackedChartSettings
    {
        /// <summary>
        /// Starts false, so profit and loss are summed per symbol until enabled.
        /// </summary>
        private bool _SumByUnderlying;

        /// <summary>
        /// Gets or sets whther to sum profit/loss by underlying symbols.
        /// </summary>
        public bool SumByUnderlying
        {
            // Notifies under the name SumByUnderlying when changed.
            get => _SumByUnderlying;
            set => ChangeAndNotify(ref _SumByUnderlying, value, nameof(SumByUnderlying));
        }
    }
}
