/*
 * Adds risk analysis options to the PnL coloring settings: an annualizing period, a tree state for
 * custom parameters, and two decimal values. Each of the four setters stores a new value and calls
 * OnPropertyChanged only when it differs from the current one, so assigning the same value raises
 * no notification.
 */
using System;
using static PriraTor.Calculations.PMPT;
using PriraTor.ServicesAndTools;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Risk analysis settings.
    /// </summary>
    [Serializable]
    public class RiskAnalysisSettings : PnLColoringChartSettingsBase
    {
        /// <summary>
        /// Annualizing defaults to CalculationPeriod.Year until a caller or deserialized data sets
        /// another period.
        /// </summary>
        private CalculationPeriod _Annualize = CalculationPeriod.Year;
        private TreeState _CustomParametersState = TreeState.Default;

        /// <summary>
        /// Both values start at 1, and their setters take any decimal, including zero and
        /// negatives, without range checks.
        /// </summary>
        private decimal _RFR = 1;
        private decimal _MAR = 1;

        public RiskAnalysisSettings()
        {
        }

        public CalculationPeriod Annualize
        {
            get => _Annualize;
            set
            {
                if (_Annualize != value)
                {
                    _Annualize = value;
                    OnPropertyChanged(nameof(Annualize));
                }
            }
        }

        public TreeState CustomParametersState
        {
            get => _CustomParametersState;
            set
            {
                // Comparing first keeps listeners from reacting to repeated assignments of the
                // same state.
                if (_CustomParametersState != value)
                {
                    _CustomParametersState = value;
                    OnPropertyChanged(nameof(CustomParametersState));
                }
            }
        }

        public decimal RFR
        {
            get => _RFR;
            set
            {
                if (_RFR != value)
                {
                    _RFR = value;
                    OnPropertyChanged(nameof(RFR));
                }
            }
        }

        public decimal MAR
        {
            get => _MAR;
            set
            {
                if (_MAR != value)
                {
                    _MAR = value;
                    OnPropertyChanged(nameof(MAR));
                }
            }
        }
    }
}
