/*
 * Adds two switches to the cumulative profit-and-loss options inherited from
 * CumulativePnLChartSettingsBase. Both start false, and each setter passes its field by ref to
 * ChangeAndNotify, so storing the value and notifying happen in one call.
 */
using System;
using System.Xml.Serialization;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class CumulativePnLChartSettings : CumulativePnLChartSettingsBase
    {
        private bool _AddRelevantCashTransactions;
        private bool _InPercentage;

        #region Properties

        public bool AddRelevantCashTransactions
        {
            get { return _AddRelevantCashTransactions; }
            set { ChangeAndNotify(ref _AddRelevantCashTransactions, value); }
        }

        public bool InPercentage
        {
            get { return _InPercentage; }
            set { ChangeAndNotify(ref _InPercentage, value); }
        }

        #endregion
    }
}
