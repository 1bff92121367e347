/*
 * Hosts a report control and a settings control that share one typed settings object, and keeps
 * the report redrawn as that object or the data changes. The constructor docks the report to fill
 * the content and docks the settings control inside a flyout panel, which ShowSettingsPanel and
 * HideSettingsPanel open and close. SaveState writes the settings as a string under
 * "ReportSettings", and InitState reads them back into all three holders. Redraws wait until
 * UIShown has run, then follow filter changes, loading and PositionsChanged events; CleanUp
 * removes the event handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.DockPanels;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite
{
  public class XtraReportDockContent<T> : XtraReportDockContent, Charts.IChartSettingsProvider, IFilterChangeProvider where T : ChartSettingsBase, new()
  {
    protected readonly XtraReportBaseControl<T> _Control;
    protected T _Settings;
    private readonly SpecificChartSettingsBaseControl<T> _SettingsControl;
    /// <summary>
    /// Stays false until UIShown, so UpdateContent ignores calls from OnLoad or events that arrive
    /// before the content is visible.
    /// </summary>
    protected bool _Initialized;

    public XtraReportDockContent(XtraReportBaseControl<T> reportControl, SpecificChartSettingsBaseControl<T> settingsControl, T settings, IUpdateService updateService)
      : base(updateService)
    {
      this._Control = reportControl;
      this._Settings = settings;
      this.Controls.Add(this._Control);
      this._Control.Dock = DockStyle.Fill;
      this.flyoutPanelControl1.Controls.Add(settingsControl);
      settingsControl.Dock = DockStyle.Fill;
      this._SettingsControl = settingsControl;
      // The field and the report control now hold the same settings instance; the settings
      // control's DataSource is not set here, only in InitState.
      this._Control.Settings = settings;
    }

    public void ShowSettingsPanel()
    {
      this.flyoutPanel1.ShowPopup();
    }

    public void HideSettingsPanel()
    {
      this.flyoutPanel1.HidePopup();
    }

    public virtual void OnFilterChanged()
    {
      this.UpdateContent();
    }

    internal override void SaveState(IDictionary<string, string> statesOnly)
    {
      base.SaveState(statesOnly);
      // The key must match the one InitState reads.
      statesOnly["ReportSettings"] = ChartSettingsBase.Serialize<T>(this._Settings);
    }

    internal override void InitState(IDictionary<string, string> statesOnly)
    {
      base.InitState(statesOnly);
      PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "ReportSettings", res =>
      {
        // A null result from Deserialize falls back to a new T with default values. The new object
        // then replaces the settings in the field, the report control and the settings control, so
        // all three keep pointing at one instance.
        T settings = ChartSettingsBase.Deserialize<T>(res) ?? new T();
        this._Settings = settings;
        this._Control.Settings = settings;
        this._SettingsControl.DataSource = this._Settings;
      }, false);
    }

    public override void UIShown()
    {
      // The flag is set before UpdateContent; the other order would make that first call return
      // without drawing.
      this._Initialized = true;
      this.UpdateContent();
    }

    protected virtual void UpdateContent()
    {
      if (!this._Initialized)
        return;
      this._Control.Redraw();
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // The report control gets the data provider before any redraw can happen.
      this._Control.DataProvider = this.DataProvider;
      this.UpdateContent();
      this._UpdateService.PositionsChanged += new EventHandler<PositionsChangedEventArgs>(this.UpdateServicePositionsChanged);
    }

    private void UpdateServicePositionsChanged(object sender, PositionsChangedEventArgs e)
    {
      this.UpdateContent();
    }

    public override void CleanUp()
    {
      base.CleanUp();
      // Removing a new delegate for the same method and target matches the one added in OnLoad,
      // because delegate equality compares method and target.
      this._UpdateService.PositionsChanged -= new EventHandler<PositionsChangedEventArgs>(this.UpdateServicePositionsChanged);
      this._Control.UnsubscribeEvents();
    }
  }
}
