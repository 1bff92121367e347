/*
 * Extends the cumulative P&L chart settings with a single Stacked flag, which starts out false.
 */
using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class StackedChartSettings : CumulativePnLChartSettings
    {
        #region Properties
        private bool _Stacked = false;
        public bool Stacked
        {
            get { return _Stacked; }
            set
            {
                // Reassigning the current value skips both the store and the OnPropertyChanged
                // call, so only real changes are announced.
                if (_Stacked != value)
                {
                    _Stacked = value;
                    OnPropertyChanged("Stacked");
                }
            }
        }
        #endregion
    }
}
