/*
 * Options for the drawdown chart: two flags for how the drawdown is based and two for how its line
 * is drawn, all set through ChangeAndNotify.
 */
using System;
using System.Xml.Serialization;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class DrawdownChartSettings : ChartSettingsBase
    {
        private bool _BasedOnClosedPositions;
        private bool _Intraday;
        /// <summary>
        /// By default the area line is on and Transparency is 135. This setter stores whatever int
        /// it is given, whereas NumberOfPositionsChartSettings holds its Transparency to 0..255.
        /// </summary>
        private bool _AreaLine = true;
        private int _Transparency = 135;

        #region Properties

        public bool AreaLine
        {
            get { return _AreaLine; }
            set { ChangeAndNotify(ref _AreaLine, value); }
        }

        public int Transparency
        {
            get { return _Transparency; }
            set { ChangeAndNotify(ref _Transparency, value); }
        }

        public bool BasedOnClosedPositions
        {
            get { return _BasedOnClosedPositions; }
            set { ChangeAndNotify(ref _BasedOnClosedPositions, value); }
        }

        public bool Intraday
        {
            get { return _Intraday; }
            set { ChangeAndNotify(ref _Intraday, value); }
        }

        #endregion
    }
}
