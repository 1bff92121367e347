/*
 * Options for the profit-and-loss distribution chart. A net-PnL switch starting false and
 * MergePositionProfits starting true are added to the inherited coloring options.
 */
using System;
using System.Xml.Serialization;
using PriraTor.ServicesAndTools;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class PnLDistributionChartSettings : PnLColoringChartSettingsBase
    {
        private bool _UseNetPnL;
        private bool _MergePositionProfits = true;

        #region Properties

        public bool UseNetPnL
        {
            get { return _UseNetPnL; }
            set
            {
                if (_UseNetPnL != value)
                {
                    _UseNetPnL = value;
                    OnPropertyChanged("UseNetPnL");
                }
            }
        }

        public bool MergePositionProfits
        {
            get { return _MergePositionProfits; }
            set
            {
                // Assigning the current value again raises no event, because both setters skip the
                // notification when nothing changes.
                if (_MergePositionProfits != value)
                {
                    _MergePositionProfits = value;
                    OnPropertyChanged("MergePositionProfits");
                }
            }
        }

        #endregion
    }
}
