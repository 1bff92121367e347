/*
 * Rates for the risk metrics, in percent: the risk-analysis and risk-dashboard panels divide them by 100.
 */
using System;
using PriraTor.Common.Settings;

namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class RiskAnalysisSettings : ISettingsEntry
    {
        public RiskAnalysisSettings()
        {
            SetDefault();
        }

        public decimal RiskFreeRate { get; set; }

        public decimal MinimumAcceptableReturn { get; set; }

        string ISettingsEntry.Description => StringResources.GetSeRiskAnalysis();

        string ISettingsEntry.Name => StringResources.GetSeRiskAnalysis();

        int ISettingsEntry.Index => 6;

        public void SetDefault()
        {
            RiskFreeRate = 0m;
            MinimumAcceptableReturn = 0m;
        }
    }
}
