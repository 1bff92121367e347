using DevExpress.XtraPivotGrid;
using System;
using PriraTor.ServicesAndTools;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores pivot grid settings.
    /// </summary>
    [Serializable]
    public class PivotGridSettings : PnLColoringChartSettingsBase
    {
        /// <summary>
        /// Layout starts at its type default; both date columns group by month until changed.
        /// </summary>
        private PivotLayout _Layout;
        private bool _OpenPositionsMode;
        /// <summary>
        /// PivotGroupInterval is the DevExpress pivot grid enum, so this value can be applied
        /// directly to a date field's grouping.
        /// </summary>
        private PivotGroupInterval _EntryDateGroupInterval = PivotGroupInterval.DateMonth;
        private PivotGroupInterval _ExitDateGroupInterval = PivotGroupInterval.DateMonth;

        public PivotGridSettings()
        {
        }

        /// <summary>
        /// Gets or sets the entry date column group interval.
        /// </summary>
        public PivotGroupInterval EntryDateGroupInterval
        {
            get => _EntryDateGroupInterval;
            set => ChangeAndNotify(ref _EntryDateGroupInterval, value, nameof(EntryDateGroupInterval));
        }

        /// <summary>
        /// Gets or sets the exit date column group interval.
        /// </summary>
        public PivotGroupInterval ExitDateGroupInterval
        {
            get => _ExitDateGroupInterval;
            set => ChangeAndNotify(ref _ExitDateGroupInterval, value, nameof(ExitDateGroupInterval));
        }

        /// <summary>
        /// Gets or sets the grid layout.
        /// </summary>
        public PivotLayout Layout
        {
            get => _Layout;
            // Routed through ChangeAndNotify; what equality it uses for a PivotLayout depends on
            // that helper.
            set => this.ChangeAndNotify(ref _Layout, value, nameof(Layout));
        }

        /// <summary>
        /// Gets or sets whether to use open positions mode.
        /// </summary>
        public bool OpenPositionsMode
        {
            get => _OpenPositionsMode;
            set
            {
                // Manual compare-and-notify, equivalent to ChangeAndNotify: no notification when
                // the value is unchanged.
                if (_OpenPositionsMode != value)
                {
                    _OpenPositionsMode = value;
                    OnPropertyChanged(nameof(OpenPositionsMode));
                }
            }
        }
    }
}
