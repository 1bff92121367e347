/*
 * A generic dock panel that hosts a chart control with a pop-up settings flyout. The flyout holds
 * an editor for the common chart settings and one for the chart-specific settings of type T. The
 * constructor hands the same settings objects it receives to the chart control and to the editors.
 * SaveState and InitState write and restore both objects as serialized strings under fixed keys.
 * Update-service events for positions, equity, cash transactions and orders, filter changes and
 * UIShown all lead to UpdateContent, which redraws the chart. CleanUp removes the subscriptions
 * that OnLoad added.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PriraTor.Common.License;
using PriraTor.DockSuite.Charts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

#endregion

namespace PriraTor.DockSuite
{
	/// <summary>
	/// T needs a public parameterless constructor because InitState falls back to new T() when the
	/// stored specific settings cannot be read.
	/// </summary>
	public class XtraChartDockContent<T> : XtraChartDockContentForm, IChartSettingsProvider, IFilterChangeProvider where T : ChartSettingsBase, new()
	{
		#region Members

        /// <summary>
        /// These readonly members are assigned only when the constructor runs outside design mode;
        /// otherwise they stay null.
        /// </summary>
        protected readonly XtraChartBaseControl<T> _Control;

        private CommonChartSettings _CommonChartSettings;
        protected readonly CommonChartSettingsControl _CommonChartSettingsControls;

        private T _SpecificChartSettings;
        protected readonly SpecificChartSettingsBaseControl<T> _SpecificChartSettingsControl;

        protected readonly ISettingsService _SettingsService;
	    #endregion

		#region Construction and destruction

        public XtraChartDockContent(XtraChartBaseControl<T> chartControl, SpecificChartSettingsBaseControl<T> specificSettingsControl, CommonChartSettings commonChartSettings, T specificChartSettings, bool supportsIntraday,
            ISettingsService settingsService, IUpdateService updateService) : base(updateService)
		{
            _SettingsService = settingsService;

            if (!DesignMode)
            {
                _Control = chartControl;
                panelControl1.Controls.Add(_Control);
                _Control.Dock = DockStyle.Fill;

                _CommonChartSettings = commonChartSettings;
                // The date-time scale option is enabled only when the chart's X axis is of the
                // DateTime type.
                _CommonChartSettingsControls = new CommonChartSettingsControl(supportsIntraday)
                                                 {
                                                     DateTimeScaleEnabled = chartControl.XAxisType == AxisType.DateTime
                                                 };

                _SpecificChartSettingsControl = specificSettingsControl;
                _SpecificChartSettingsControl.DataSource = specificChartSettings;

                // A throwaway DevExpress ChartControl is created only to read the built-in
                // appearance and palette names for the editor lists, and it is disposed right
                // away.
                var chartControlUpdate = new DevExpress.XtraCharts.ChartControl();
                _CommonChartSettingsControls.AppearanceNames = chartControlUpdate.GetAppearanceNames();
                _CommonChartSettingsControls.PaletteNames = chartControlUpdate.GetPaletteNames();
                chartControlUpdate.Dispose();

                splitContainer1.Panel1.Controls.Add(_CommonChartSettingsControls);
                splitContainer1.Panel2.Controls.Add(_SpecificChartSettingsControl);
                _CommonChartSettingsControls.DataSource = _CommonChartSettings;
                _CommonChartSettingsControls.Dock = DockStyle.Fill;

                _Control.CommonChartSettings = _CommonChartSettings;
                _Control.SpecificSettings = specificChartSettings;
                _SpecificChartSettings = specificChartSettings;

                // Scales only the flyout height by the display scale factor, and Convert.ToInt32
                // rounds to the nearest integer. For example, a height of 300 with a factor of
                // 1.25 becomes 375.
                flyoutPanel1.Size = new Size(flyoutPanel1.Size.Width, Convert.ToInt32(flyoutPanel1.Size.Height * AppState.ScaleFactor));
            }
		}
		#endregion

        #region ***  Public methods  ***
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

        /// <summary>
        /// Walks up the parent chain and returns true if any ancestor's site is in design mode.
        /// DesignMode alone reports only this control's own site, so it misses a control nested in
        /// a designed form.
        /// </summary>
        public bool IsDesignerHosted
        {
            get
            {
                for (Control ctrl = this; ctrl != null; ctrl = ctrl.Parent)
                    if ((ctrl.Site != null) && ctrl.Site.DesignMode)
                        return true;
                return false;
            }
        }

        public override void UIShown()
        {
            UpdateContent();
        }

	    /// <summary>
	    /// The single refresh point for this panel. Subclasses can override it, and the base
	    /// version only asks the chart control to redraw.
	    /// </summary>
	    protected virtual void UpdateContent()
        {
            _Control.Redraw();
        }

        protected override void OnLoad(EventArgs e)
        {
            // The chart gets its data provider before base.OnLoad runs. Event subscriptions are
            // skipped when hosted in the designer, and CleanUp removes them again.
            _Control.DataProvider = DataProvider;
            if (!IsDesignerHosted)
            {
                _UpdateService.PositionsChanged += UpdateService_SettingsChanged;
                _UpdateService.EquityChanged += UpdateService_SettingsChanged;
                _UpdateService.CashTransactionsChanged += UpdateService_SettingsChanged;
                _UpdateService.OrdersChangedOnUI += UpdateService_SettingsChanged;
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// The base state is written first. The two settings objects are then stored under the
        /// "CommonChartSettings" and "SpecificSettings" keys, which InitState reads back.
        /// </summary>
        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            base.SaveState(statesOnly);
            statesOnly["CommonChartSettings"] = ChartSettingsBase.Serialize(_CommonChartSettings);
            statesOnly["SpecificSettings"] = ChartSettingsBase.Serialize(_SpecificChartSettings);
        }

        internal override void InitState(IDictionary<string, string> statesOnly)
        {
            base.InitState(statesOnly);
            // If deserialization yields null, fresh defaults are used. The result replaces the
            // field and is pushed to the chart control and to its editor, so both see the restored
            // settings.
            PriraTor.DockPanels.PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "CommonChartSettings", res =>
                                                       {
                                                           var comSettings = ChartSettingsBase.Deserialize<CommonChartSettings>(res);
                                                           if (comSettings == null)
                                                               comSettings = new CommonChartSettings(_SettingsService);
                                                           _CommonChartSettings =
                                                               comSettings;
                                                           _Control.CommonChartSettings = _CommonChartSettings;
                                                           _CommonChartSettingsControls.DataSource = _CommonChartSettings;
                                                       }, false);
            PriraTor.DockPanels.PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "SpecificSettings", res =>
                                                      {
                                                          var specSettings =ChartSettingsBase.Deserialize<T>(res);
                                                          if (specSettings == null)
                                                              specSettings = new T();
                                                          _SpecificChartSettings =
                                                              specSettings;
                                                          _Control.SpecificSettings = specSettings;
                                                          _SpecificChartSettingsControl.DataSource =
                                                              _SpecificChartSettings;
                                                      }, false);
        }

	    /// <summary>
	    /// Despite its name, this handler is attached to the position, equity, cash-transaction and
	    /// order events, and simply refreshes the chart.
	    /// </summary>
	    private void UpdateService_SettingsChanged(object sender, EventArgs e)
	    {
	        UpdateContent();
	    }
        #endregion

        public override void CleanTemporaryValues()
        {
            // The null-conditional covers a panel built in design mode, where _Control was never
            // set.
            _Control?.ClearCache();
        }

        #region Cleanup
        /// <summary>
        /// Removes the same four handlers that OnLoad adds, then has the chart control unsubscribe
        /// its own events.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            _UpdateService.PositionsChanged -= UpdateService_SettingsChanged;
            _UpdateService.EquityChanged -= UpdateService_SettingsChanged;
            _UpdateService.CashTransactionsChanged -= UpdateService_SettingsChanged;
            _UpdateService.OrdersChangedOnUI -= UpdateService_SettingsChanged;
            _Control.UnsubscribeEvents();
        }
		#endregion
	}
}
