using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores chart control settings.
    /// </summary>
    [Serializable]
    public class CumulativePnLChartSettings : CumulativePnLChartSettingsBase
    {
        /// <summary>
        /// Both options start false; ChangeAndNotify raises a notification only through the base
        /// settings chain, so these flags share the persistence and notify behaviour of every other
        /// chart setting.
        /// </summary>
        private bool _AddRelevantCashTransactions;
        private bool _InPercentage;

        /// <summary>
        /// Gets or sets whether to add relevant cash transactions.
        /// </summary>
        public bool AddRelevantCashTransactions
        {
            // Plain getter; the setter routes through ChangeAndNotify so bound views refresh when
            // the flag flips.
            get => _AddRelevantCashTransactions;
            set => this.ChangeAndNotify(ref _AddRelevantCashTransactions, value, nameof(AddRelevantCashTransactions));
        }

        /// <summary>
        /// Gets or sets whether to show the values in percentage.
        /// </summary>
        public bool InPercentage
        {
            get => _InPercentage;
            set => this.ChangeAndNotify(ref _InPercentage, value, nameof(InPercentage));
        }
    }
}
