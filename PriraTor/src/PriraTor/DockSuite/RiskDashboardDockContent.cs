/*
 * Shows risk metrics for the filtered equities in a metrics control, recalculated when shown and
 * on every filter change. Each refresh reads the risk settings from the settings service. The
 * analysis provider then recalculates over the filter's date range, and the control redraws from
 * the provider's results. The control and this content share one settings object, whose Annualize
 * flag is passed to the recalculation.
 */
using System.Linq;
using System.Windows.Forms;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockSuite.Charts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Risk metrics (Sharpe, Sortino, drawdown, ...) of the filtered accounts' equity over the
    /// chosen date range, with the application-wide risk-free rate and minimum acceptable return.
    /// </summary>
    public class RiskDashboardDockContent : FilterBarBaseDockContent
    {
        private readonly RiskAnalysisProvider _RiskAnalysisProvider;
        private readonly RiskMetricsControl _RiskMetricsControl;
        private readonly RiskAnalysisSettings _Settings = new RiskAnalysisSettings();

        public RiskDashboardDockContent(IEquityDatabaseService equityDatabaseService, ICashTransactionDatabaseService cashTransactionDatabaseService,
            ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService, IFilterDatabaseService filterDatabaseService,
            IPositionDatabaseService positionDatabaseService, ISettingsService settingsService, IUpdateService updateService, RiskAnalysisProvider riskAnalysisProvider)
            : base(equityDatabaseService, cashTransactionDatabaseService, tradeDatabaseService, accountDatabaseService, filterDatabaseService, positionDatabaseService, settingsService, updateService)
        {
            _RiskAnalysisProvider = riskAnalysisProvider;
            _RiskMetricsControl = new RiskMetricsControl(riskAnalysisProvider) { Dock = DockStyle.Fill, Settings = _Settings };
            Controls.Add(_RiskMetricsControl);
            // Brought to the front so the fill control is docked last and takes the space the
            // other docked controls leave.
            _RiskMetricsControl.BringToFront();
            Name = "RiskDashboardDockContent";
            Text = StringResources.GetNgRisk();
        }

        public override void UIShown()
        {
            base.UIShown();
            OnFiltersChanged();
        }

        protected override void OnFiltersChanged()
        {
            base.OnFiltersChanged();
            // The control is assigned in the constructor body, after the base constructor has run,
            // so any earlier call stops here.
            if (_RiskMetricsControl == null)
                return;
            var analysisSettings = (PriraTor.Configuration.AppSettings.RiskAnalysisSettings)_SettingsService.EnsureSettings(typeof(PriraTor.Configuration.AppSettings.RiskAnalysisSettings));
            // The settings hold percentages and the provider takes fractions, so a risk-free rate
            // of 2.5 is passed as 0.025.
            _RiskAnalysisProvider.ReCalculate(FilterEquities().ToArray(), analysisSettings.RiskFreeRate / 100m, analysisSettings.MinimumAcceptableReturn / 100m,
                FilterDateStart, FilterDateEnd, _Settings.Annualize);
            // Redrawing comes after ReCalculate so the control shows the new results.
            _RiskMetricsControl.OnRedraw();
        }

        public override void CleanUp()
        {
            base.CleanUp();
            // The metrics control, created in this class, gets its own CleanUp after the base
            // content's clean-up.
            _RiskMetricsControl.CleanUp();
        }
    }
}
