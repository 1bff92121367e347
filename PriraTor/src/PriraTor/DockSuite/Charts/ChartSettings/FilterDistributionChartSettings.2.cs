using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores filter distribution chart settings.
    /// </summary>
    [Serializable]
    public class FilterDistributionChartSettings : StackedChartSettings
    {
        /// <summary>
        /// Default filters are included unless the user turns this off.
        /// </summary>
        private bool _IncludeDefaultFilters = true;

        public FilterDistributionChartSettings()
        {
        }

        /// <summary>
        /// Gets or sets the value whether to include the default filters.
        /// </summary>
        public bool IncludeDefaultFilters
        {
            // Setting an unchanged value goes through ChangeAndNotify like the other stacked chart
            // options.
            get => _IncludeDefaultFilters;
            set => ChangeAndNotify(ref _IncludeDefaultFilters, value, nameof(IncludeDefaultFilters));
        }
    }
}
