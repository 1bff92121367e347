/*
 * Hosts a risk-analysis view with three risk panels (a VAMI chart, a risk-metrics panel and an
 * equity bar chart) and a slide-out panel for editing chart settings. One risk-analysis settings
 * object and one common chart settings object are shared by reference among the panels and their
 * editor controls. Changing a calculation setting, changing the filter or calling ReDraw
 * recalculates the shared RiskAnalysisProvider on a worker task, then redraws all three panels on
 * the UI thread. SaveState and InitState round-trip the splitter positions and both settings
 * objects as strings, rewiring every consumer when a restored object replaces the current one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Win;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using static PriraTor.Calculations.PMPT;
using PriraTor.DockPanels;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    /// <summary>
    /// Risk-analysis dock content. The three panels read their data from the RiskAnalysisProvider
    /// after ReDraw has recalculated it.
    /// </summary>
    class RiskAnalysisDockContent : ReportBaseDockContent, IChartSettingsProvider
    {
        #region Controls

        /// <summary>
        /// Captured when the field is initialised, so the instance must be built on the UI thread
        /// for the continuations in ReDraw to run there.
        /// </summary>
        private readonly TaskScheduler _UIScheduler = TaskScheduler.FromCurrentSynchronizationContext();

        private readonly RiskMetricsControl _RiskMetricsControl;

        private readonly VamiChartControl _VamiChartControl;

        private readonly RiskEquityBarChartControl _RiskEquityBarChartControl;

        /// <summary>
        /// Not readonly because InitState can replace it with a deserialized instance.
        /// </summary>
        private CommonChartSettings _CommonChartSettings;

        /// <summary>
        /// Replaced in InitState; the PropertyChanged subscription must move with it.
        /// </summary>
        private RiskAnalysisSettings _RiskAnalysisSetting = new RiskAnalysisSettings();

        private readonly CommonChartSettingsControl _CommonChartSettingsControl;

        private readonly RiskAnalysisSettingsControl _RiskAnalysisSettingsControl;

        #endregion

        #region Dependencies

        private readonly RiskAnalysisProvider _RiskAnalysisProvider;

        private readonly ISettingsService _SettingsService;

        #endregion

        private bool _restored;

        #region Designer

        private IContainer components;

        private SplitContainerControl splitContainerControl1;

        private SplitContainerControl splitContainerControl2;

        private FlyoutPanel flyoutPanel1;

        private FlyoutPanelControl flyoutPanelControl1;

        private SplitContainer splitContainer1;

        #endregion

        public RiskAnalysisDockContent(RiskAnalysisProvider riskAnalysisProvider, ISettingsService settingsService, IUpdateService updateService) : base(updateService)
        {
            _RiskAnalysisProvider = riskAnalysisProvider;
            _SettingsService = settingsService;
            _CommonChartSettings = new CommonChartSettings(settingsService);

            InitializeComponent();
            splitContainerControl1.FixupDesignerMergedCollapsedPanel();
            splitContainerControl2.FixupDesignerMergedCollapsedPanel();
            // This instance is handed to the VAMI chart, the bar chart, the metrics control and
            // the settings editor below, so edits in the editor reach all three views.
            _RiskAnalysisSetting = new RiskAnalysisSettings();
            _RiskMetricsControl = new RiskMetricsControl(riskAnalysisProvider);
            _VamiChartControl = new VamiChartControl(riskAnalysisProvider, settingsService);
            _RiskEquityBarChartControl = new RiskEquityBarChartControl(riskAnalysisProvider, settingsService);

            splitContainerControl1.Panel1.Controls.Add(_VamiChartControl);
            splitContainerControl2.Panel1.Controls.Add(_RiskMetricsControl);
            splitContainerControl2.Panel2.Controls.Add(_RiskEquityBarChartControl);

            _VamiChartControl.Dock = DockStyle.Fill;
            _RiskMetricsControl.Dock = DockStyle.Fill;
            _RiskEquityBarChartControl.Dock = DockStyle.Fill;

            _VamiChartControl.SpecificSettings = _RiskAnalysisSetting;
            _RiskEquityBarChartControl.SpecificSettings = _RiskAnalysisSetting;
            _RiskMetricsControl.Settings = _RiskAnalysisSetting;

            _VamiChartControl.CommonChartSettings = _CommonChartSettings;
            _RiskEquityBarChartControl.CommonChartSettings = _CommonChartSettings;

            _CommonChartSettingsControl = new CommonChartSettingsControl(false)
            {
                DateTimeScaleEnabled = false,
            };

            // Created only to read the available appearance and palette names for the settings
            // editor, then disposed right away.
            var chart = new ChartControl();
            _CommonChartSettingsControl.AppearanceNames = chart.GetAppearanceNames();
            _CommonChartSettingsControl.PaletteNames = chart.GetPaletteNames();
            chart.Dispose();

            _RiskAnalysisSettingsControl = new RiskAnalysisSettingsControl { DataSource = _RiskAnalysisSetting };

            splitContainer1.Panel1.Controls.Add(_CommonChartSettingsControl);
            splitContainer1.Panel2.Controls.Add(_RiskAnalysisSettingsControl);

            _CommonChartSettingsControl.DataSource = _CommonChartSettings;

            _CommonChartSettingsControl.Dock = DockStyle.Fill;
            _RiskAnalysisSettingsControl.Dock = DockStyle.Fill;

            // Subscribed last, after every consumer holds this instance, so a change made through
            // the editor can trigger a recalculation.
            _RiskAnalysisSetting.PropertyChanged += _RiskAnalysisSetting_PropertyChanged;
        }

        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            base.SaveState(statesOnly);
            // Stored with the invariant culture under the fixed keys that InitState reads back.
            statesOnly["Splitter1"] = splitContainerControl1.SplitterPosition.ToString(CultureInfo.InvariantCulture);
            statesOnly["Splitter2"] = splitContainerControl2.SplitterPosition.ToString(CultureInfo.InvariantCulture);

            statesOnly["CommonChartSettings"] = ChartSettingsBase.Serialize(_CommonChartSettings);
            statesOnly["SpecificSettings"] = ChartSettingsBase.Serialize(_RiskAnalysisSetting);
        }

        internal override void InitState(IDictionary<string, string> statesOnly)
        {
            _restored = true;
            base.InitState(statesOnly);

            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "Splitter1",
                res => { splitContainerControl1.SplitterPosition = int.Parse(res); }, false);

            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "Splitter2",
                res => { splitContainerControl2.SplitterPosition = int.Parse(res); }, false);

            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "CommonChartSettings", res =>
            {
                // A null result from Deserialize falls back to defaults built from the settings
                // service, as in the constructor.
                var chartSetting = ChartSettingsBase.Deserialize<CommonChartSettings>(res) ??
                                   new CommonChartSettings(_SettingsService);

                _CommonChartSettings = chartSetting;

                // Each consumer still points at the old object, so the new one must be pushed to
                // both charts and the editor.
                _VamiChartControl.CommonChartSettings = _CommonChartSettings;
                _RiskEquityBarChartControl.CommonChartSettings = _CommonChartSettings;

                _CommonChartSettingsControl.DataSource = _CommonChartSettings;
            }, false);

            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "SpecificSettings", res =>
            {
                var setting = ChartSettingsBase.Deserialize<RiskAnalysisSettings>(res) ??
                              new RiskAnalysisSettings();

                // Unhooking the old object keeps later changes to it from triggering redraws after
                // it has been replaced.
                if (null != _RiskAnalysisSetting)
                {
                    _RiskAnalysisSetting.PropertyChanged -= _RiskAnalysisSetting_PropertyChanged;
                }

                _RiskAnalysisSetting = setting;

                _VamiChartControl.SpecificSettings = _RiskAnalysisSetting;
                _RiskEquityBarChartControl.SpecificSettings = _RiskAnalysisSetting;
                _RiskMetricsControl.Settings = _RiskAnalysisSetting;

                _RiskAnalysisSettingsControl.DataSource = _RiskAnalysisSetting;

                // Re-subscribed only after every consumer has been switched, matching the order in
                // the constructor.
                _RiskAnalysisSetting.PropertyChanged += _RiskAnalysisSetting_PropertyChanged;
            }, false);
        }

        /// <summary>
        /// Only Annualize, CustomParametersState, MAR and RFR feed the calculation, so other
        /// property changes do not recalculate. Annualize also sets the chart time unit. For
        /// example, Quarter becomes DateTimeMeasureUnit.Quarter before ReDraw. Any other Annualize
        /// value leaves the current unit as it is.
        /// </summary>
        private void _RiskAnalysisSetting_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var changed = false;

            if (e.PropertyName == "Annualize")
            {
                changed = true;
            }

            if (e.PropertyName == "CustomParametersState")
            {
                changed = true;
            }

            if (e.PropertyName == "MAR")
            {
                changed = true;
            }

            if (e.PropertyName == "RFR")
            {
                changed = true;
            }

            if (changed)
            {
                if (_RiskAnalysisSetting.Annualize == CalculationPeriod.Year)
                {
                    _CommonChartSettings.DateTimeMeasurementUnit = DateTimeMeasureUnit.Year;
                }
                else if (_RiskAnalysisSetting.Annualize == CalculationPeriod.Month)
                {
                    _CommonChartSettings.DateTimeMeasurementUnit = DateTimeMeasureUnit.Month;
                }
                else if (_RiskAnalysisSetting.Annualize == CalculationPeriod.Quarter)
                {
                    _CommonChartSettings.DateTimeMeasurementUnit = DateTimeMeasureUnit.Quarter;
                }

                ReDraw();
            }
        }

        public override void OnFilterChanged()
        {
            ReDraw();
        }

        protected override void ReDraw()
        {
            // The recalculation runs off the UI thread. Only the continuations below touch the
            // controls.
            var result = Task.Factory.StartNew(() =>
            {
                // The application-wide settings supply the default rates as percentages. Dividing
                // by 100m turns them into fractions, so a risk-free rate of 5 becomes 0.05.
                var analysisSettings = (PriraTor.Configuration.AppSettings.RiskAnalysisSettings) _SettingsService.EnsureSettings(typeof(PriraTor.Configuration.AppSettings.RiskAnalysisSettings));
                var minimumAcceptableReturn = analysisSettings.MinimumAcceptableReturn / 100m;
                var riskFreeReturn = analysisSettings.RiskFreeRate / 100m;

                // With CustomParametersState set to SpecificSettings, this view's own MAR and RFR
                // replace the application-wide defaults, scaled the same way.
                if (_RiskAnalysisSetting.CustomParametersState == TreeState.SpecificSettings)
                {
                    minimumAcceptableReturn = _RiskAnalysisSetting.MAR / 100m;
                    riskFreeReturn = _RiskAnalysisSetting.RFR / 100m;
                }

                // The filtered equities are materialised once, and the calculation uses the
                // DataProvider's current start and end dates.
                var equities = DataProvider.FilterEquities().ToArray();
                _RiskAnalysisProvider.ReCalculate(equities,
                    riskFreeReturn, minimumAcceptableReturn
                    , DataProvider.StartDate, DataProvider.EndDate, 
                    _RiskAnalysisSetting.Annualize);
            });

            // Runs on the captured UI scheduler and only after a successful recalculation, so the
            // panels never redraw from a failed run.
            result.ContinueWith(o =>
            {
                _VamiChartControl.Redraw();
                _RiskEquityBarChartControl.Redraw();
                _RiskMetricsControl.OnRedraw();
            },
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                _UIScheduler);

            // A faulted recalculation is reported on the UI thread instead. A cancelled task runs
            // neither continuation.
            result.ContinueWith(t => UiFeedbackHost.ShowExceptionReport(t.Exception), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);
        }

        /// <summary>
        /// Recalculates and redraws in the same way as a filter change.
        /// </summary>
        private void RiskAnalysisDockContent_Shown(object sender, EventArgs e)
        {
            ReDraw();
        }

        private void RiskAnalysisDockContent_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            AppState.ShowHelpForControl(this, "Risk analysis");
        }

        public void ShowSettingsPanel()
        {
            // The flyout holds both settings editors. It closes on an outside click, as set in
            // InitializeComponent.
            flyoutPanel1.ShowPopup();
        }

        public void HideSettingsPanel()
        {
            flyoutPanel1.HidePopup();
        }

        public override void CleanUp()
        {
            base.CleanUp();
            _RiskMetricsControl.CleanUp();
            // Reverses the panel fixups applied to both split containers in the constructor.
            splitContainerControl1.RestoreDesignerMergedCollapsedPanel();
            splitContainerControl2.RestoreDesignerMergedCollapsedPanel();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container. Child controls are released by the base Dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The outer split is vertical (Horizontal is false). Its first panel
        /// holds the settings flyout and, after the constructor runs, the VAMI chart. Its second
        /// panel holds the inner split, which the constructor fills with the metrics panel and the
        /// bar chart. The splitter positions 226 and 446 are defaults that InitState can overwrite.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(RiskAnalysisDockContent));
            this.splitContainerControl1 = new SplitContainerControl();
            this.flyoutPanel1 = new FlyoutPanel();
            this.flyoutPanelControl1 = new FlyoutPanelControl();
            this.splitContainer1 = new SplitContainer();
            this.splitContainerControl2 = new SplitContainerControl();
            ((ISupportInitialize)this.splitContainerControl1).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((ISupportInitialize)this.flyoutPanel1).BeginInit();
            this.flyoutPanel1.SuspendLayout();
            ((ISupportInitialize)this.flyoutPanelControl1).BeginInit();
            this.flyoutPanelControl1.SuspendLayout();
            ((ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.SuspendLayout();
            ((ISupportInitialize)this.splitContainerControl2).BeginInit();
            this.splitContainerControl2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerControl1
            // 
            resources.ApplyResources(this.splitContainerControl1, "splitContainerControl1");
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.flyoutPanel1);
            resources.ApplyResources(this.splitContainerControl1.Panel1, "splitContainerControl1.Panel1");
            this.splitContainerControl1.Panel2.Controls.Add(this.splitContainerControl2);
            resources.ApplyResources(this.splitContainerControl1.Panel2, "splitContainerControl1.Panel2");
            this.splitContainerControl1.SplitterPosition = 226;
            // 
            // flyoutPanel1
            // 
            this.flyoutPanel1.Controls.Add(this.flyoutPanelControl1);
            resources.ApplyResources(this.flyoutPanel1, "flyoutPanel1");
            this.flyoutPanel1.Name = "flyoutPanel1";
            this.flyoutPanel1.Options.AnimationType = PopupToolWindowAnimation.Slide;
            this.flyoutPanel1.Options.CloseOnOuterClick = true;
            this.flyoutPanel1.Options.HorzIndent = 10;
            this.flyoutPanel1.OwnerControl = this.splitContainerControl1;
            // 
            // flyoutPanelControl1
            // 
            this.flyoutPanelControl1.Controls.Add(this.splitContainer1);
            resources.ApplyResources(this.flyoutPanelControl1, "flyoutPanelControl1");
            this.flyoutPanelControl1.FlyoutPanel = this.flyoutPanel1;
            this.flyoutPanelControl1.Name = "flyoutPanelControl1";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainerControl2
            // 
            resources.ApplyResources(this.splitContainerControl2, "splitContainerControl2");
            this.splitContainerControl2.Name = "splitContainerControl2";
            resources.ApplyResources(this.splitContainerControl2.Panel1, "splitContainerControl2.Panel1");
            resources.ApplyResources(this.splitContainerControl2.Panel2, "splitContainerControl2.Panel2");
            this.splitContainerControl2.SplitterPosition = 446;
            // 
            // RiskAnalysisDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splitContainerControl1);
            this.Name = "RiskAnalysisDockContent";
            this.HelpRequested += new HelpEventHandler(this.RiskAnalysisDockContent_HelpRequested);
            ((ISupportInitialize)this.splitContainerControl1).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((ISupportInitialize)this.flyoutPanel1).EndInit();
            this.flyoutPanel1.ResumeLayout(false);
            ((ISupportInitialize)this.flyoutPanelControl1).EndInit();
            this.flyoutPanelControl1.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainerControl2).EndInit();
            this.splitContainerControl2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
