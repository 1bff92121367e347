/*
 * Stores the pivot grid's state: its layout, an open-positions mode flag, and how entry and exit
 * dates are grouped. These sit on top of the profit-and-loss coloring options inherited from
 * PnLColoringChartSettingsBase.
 */
using DevExpress.XtraPivotGrid;
using System;
using System.Xml.Serialization;
using PriraTor.ServicesAndTools;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class PivotGridSettings : PnLColoringChartSettingsBase
    {
        private PivotLayout _Layout;
        private bool _OpenPositionsMode;
        /// <summary>
        /// Both date fields start at PivotGroupInterval.DateMonth. Entry and exit dates are
        /// therefore grouped by month until they are changed or loaded from a file that contains
        /// these elements.
        /// </summary>
        private PivotGroupInterval _EntryDateGroupInterval = PivotGroupInterval.DateMonth;
        private PivotGroupInterval _ExitDateGroupInterval = PivotGroupInterval.DateMonth;
       
        #region Properties

        public PivotGroupInterval EntryDateGroupInterval
        {
            get { return _EntryDateGroupInterval; }
            set { ChangeAndNotify(ref _EntryDateGroupInterval, value); }
        }

        public PivotGroupInterval ExitDateGroupInterval
        {
            get { return _ExitDateGroupInterval; }
            set { ChangeAndNotify(ref _ExitDateGroupInterval, value); }
        }

        public PivotLayout Layout
        {
            get { return _Layout; }
            set { ChangeAndNotify(ref _Layout, value); }
        }

        public bool OpenPositionsMode
        {
            get { return _OpenPositionsMode; }
            set
            {
                // This setter is written by hand instead of using ChangeAndNotify. It still raises
                // OnPropertyChanged only when the value actually changes.
                if (_OpenPositionsMode != value)
                {
                    _OpenPositionsMode = value;
                    OnPropertyChanged("OpenPositionsMode");
                }
            }
        }

        #endregion
    }
}
