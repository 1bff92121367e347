using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.DockSuite.Charts.ChartSettings;

namespace PriraTor.DockSuite.Charts.ChartSettingsControls
{
    /// <summary>
    /// Settings editor of a chart's flyout: a property grid over the bound settings object, so each
    /// edit goes straight to the settings the chart listens to.
    /// </summary>
    public class SpecificChartSettingsBaseControl<T> : XtraUserControl where T : ChartSettingsBase
    {
        protected readonly PropertyGrid _PropertyGrid;
        private object _DataSource;

        public SpecificChartSettingsBaseControl()
        {
            Dock = DockStyle.Fill;
            _PropertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };
            Controls.Add(_PropertyGrid);
        }

        public object DataSource
        {
            get { return _DataSource; }
            set
            {
                _DataSource = value;
                _PropertyGrid.SelectedObject = value;
            }
        }
    }
}
