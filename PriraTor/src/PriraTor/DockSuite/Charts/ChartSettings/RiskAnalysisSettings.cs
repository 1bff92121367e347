/*
 * Parameters for the risk-analysis view, added to the inherited coloring options: a
 * CalculationPeriod named Annualize, a TreeState for the custom-parameter option, and the RFR and
 * MAR values. Each setter compares before storing and notifies only on a change.
 */
using System;
using Decimal = System.Decimal;
using PriraTor.Calculations.PMPT;
using PriraTor.ServicesAndTools;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class RiskAnalysisSettings : PnLColoringChartSettingsBase
    {
        /// <summary>
        /// Annualize starts at CalculationPeriod.Annual and CustomParametersState at
        /// TreeState.Default. RFR and MAR both start at Decimal.One, and these values are kept when
        /// a saved file lacks their elements.
        /// </summary>
        private CalculationPeriod _Annualize = CalculationPeriod.Annual;
        private TreeState _CustomParametersState = TreeState.Default;
        private Decimal _RFR = Decimal.One;
        private Decimal _MAR = Decimal.One;

        #region Properties

        public CalculationPeriod Annualize
        {
            get { return _Annualize; }
            set
            {
                if (_Annualize != value)
                {
                    _Annualize = value;
                    OnPropertyChanged("Annualize");
                }
            }
        }

        public TreeState CustomParametersState
        {
            get { return _CustomParametersState; }
            set
            {
                if (_CustomParametersState != value)
                {
                    _CustomParametersState = value;
                    OnPropertyChanged("CustomParametersState");
                }
            }
        }

        public Decimal RFR
        {
            get { return _RFR; }
            set
            {
                // The RFR and MAR setters apply no range check, so zero and negative values are
                // stored as given.
                if (_RFR != value)
                {
                    _RFR = value;
                    OnPropertyChanged("RFR");
                }
            }
        }

        public Decimal MAR
        {
            get { return _MAR; }
            set
            {
                if (_MAR != value)
                {
                    _MAR = value;
                    OnPropertyChanged("MAR");
                }
            }
        }

        #endregion
    }
}
