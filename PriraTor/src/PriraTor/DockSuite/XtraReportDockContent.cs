/*
 * A generic report panel that docks a report control over its whole area and puts a settings
 * control inside a slide-out flyout panel. The report control and the settings control share one
 * settings object of type T, which is saved into and restored from a string dictionary under the
 * key "ReportSettings". Redraws run only after UIShown has set _Initialized, so the OnLoad call
 * and any earlier position-change or filter-change events do nothing before then. OnLoad
 * subscribes to PositionsChanged and CleanUp removes that handler, so CleanUp must run when the
 * panel closes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PriraTor.Common.Connection.CommonDataProvider;
using PriraTor.ServiceModel;
using PriraTor.TDPServices;
using PriraTor.Winforms.Database.Extensions;
using PriraTor.Winforms.Database.ServiceProvider;
using PriraTor.DockPanels;
using PriraTor.DockSuite.Charts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.Controls;

namespace PriraTor.DockSuite
{
    public class XtraReportDockContent<T> : XtraReportDockContent, IChartSettingsProvider, IFilterChangeProvider where T : ChartSettingsBase, new()
    {
        protected readonly XtraReportBaseControl<T> _Control;
        protected T _Settings;
        /// <summary>
        /// Kept so InitState can give the restored settings object to the flyout editor as its
        /// DataSource.
        /// </summary>
        private readonly SpecificChartSettingsBaseControl<T> _SettingsControl;


        /// <summary>
        /// Stays false until UIShown, and UpdateContent checks it before every redraw.
        /// </summary>
        protected bool _Initialized;


        public XtraReportDockContent(XtraReportBaseControl<T> reportControl, SpecificChartSettingsBaseControl<T> settingsControl, T settings, IUpdateService updateService) : base(updateService)
        {
            _Control = reportControl;
            _Settings = settings;

            Controls.Add(_Control);
            _Control.Dock = DockStyle.Fill;

            flyoutPanelControl1.Controls.Add(settingsControl);
            settingsControl.Dock = DockStyle.Fill;
            _SettingsControl = settingsControl;

            // The report control gets the same instance the panel saves, so edits made through it
            // show up in SaveState.
            _Control.Settings = settings;
        }


        public void ShowSettingsPanel()
        {
            flyoutPanel1.ShowPopup();
        }

        public void HideSettingsPanel()
        {
            flyoutPanel1.HidePopup();
        }


        public virtual void OnFilterChanged()
        {
            UpdateContent();
        }


        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            base.SaveState(statesOnly);
            // Only _Settings is saved here, so the restored settings object must be handed back to
            // both controls in InitState.
            statesOnly["ReportSettings"] = ChartSettingsBase.Serialize(_Settings);
        }

        internal override void InitState(IDictionary<string, string> statesOnly)
        {
            base.InitState(statesOnly);
            // This callback runs only when the key is present, so a dictionary without it keeps
            // the settings passed to the constructor.
            PriraTorDockBaseUserControl.TryApplyStateValue(statesOnly, "ReportSettings", res =>
            {
                T newSettings = ChartSettingsBase.Deserialize<T>(res);
                // A null result from Deserialize falls back to default settings, so a panel never
                // holds null settings.
                if (newSettings == null)
                    newSettings = new T();
                _Settings = newSettings;
                // Both controls must get the new instance, or they would keep editing and drawing
                // the old settings object.
                _Control.Settings = newSettings;
                _SettingsControl.DataSource = _Settings;
            }, false);
        }

        public override void UIShown()
        {
            _Initialized = true;
            UpdateContent();
        }

        protected virtual void UpdateContent()
        {
            if (_Initialized)
                _Control.Redraw();
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // The data provider is set before the first redraw can happen, because UIShown comes
            // after load.
            _Control.DataProvider = DataProvider;
            UpdateContent();
            _UpdateService.PositionsChanged += UpdateServicePositionsChanged;
        }

        private void UpdateServicePositionsChanged(object sender, PositionsChangedEventArgs e)
        {
            UpdateContent();
        }


        public override void CleanUp()
        {
            base.CleanUp();
            // Removing the handler stops the update service from keeping this panel alive and
            // redrawing it after it is closed.
            _UpdateService.PositionsChanged -= UpdateServicePositionsChanged;
            _Control.UnsubscribeEvents();
        }
    }
}
