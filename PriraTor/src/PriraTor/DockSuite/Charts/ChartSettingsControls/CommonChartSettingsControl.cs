/*
 * Settings editor built from one FlowLayoutPanel that holds a check box per name in _Options and
 * four drop-downs, each tagged with the name of the property it edits. Assigning DataSource reads
 * every tagged property of the object through TypeDescriptor into its control. During that load
 * _Loading is set, so the change events it causes are not written back. Afterwards each check or
 * selection writes its value to the same property by name. The control therefore works with any
 * object that exposes these property names with fitting types.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using PriraTor.DockSuite.Charts.ChartSettings;

namespace PriraTor.DockSuite.Charts.ChartSettingsControls
{
    /// <summary>
    /// Editor of the settings all charts share: a check box per option, the appearance and palette
    /// of the chart, and (for charts over dates) the date scale and its unit. Intraday units are
    /// offered only to charts that support them. Each edit is written to the bound settings.
    /// </summary>
    public class CommonChartSettingsControl : XtraUserControl
    {
        /// <summary>
        /// Each entry is both the check box caption and the name of the property it edits, so it
        /// must name an existing bool property of the bound object, or loading in the DataSource
        /// setter fails.
        /// </summary>
        private static readonly string[] _Options =
        {
            "Title", "ShowLegend", "ShowLabels", "ShowMarkers", "ShowCrosshairX", "ShowCrosshairY", "TitleX", "TitleY",
            "InterlaceX", "InterlaceY", "Rotated", "AxisLabelY", "LogaritmicScale"
        };

        private readonly FlowLayoutPanel _Panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoScroll = true };
        private readonly ComboBox _Appearance = NewCombo(nameof(CommonChartSettings.Appearance));
        private readonly ComboBox _Palette = NewCombo(nameof(CommonChartSettings.Palette));
        private readonly ComboBox _ScaleMode = NewCombo(nameof(CommonChartSettings.ScaleMode));
        private readonly ComboBox _MeasureUnit = NewCombo(nameof(CommonChartSettings.DateTimeMeasurementUnit));
        private object _DataSource;
        private bool _Loading;

        public CommonChartSettingsControl(bool supportsIntraday)
        {
            _ScaleMode.DataSource = Enum.GetValues(typeof(ScaleMode));
            // Without intraday support, only units whose numeric value is at least Day's are
            // offered; with it, every unit is.
            _MeasureUnit.DataSource = Enum.GetValues(typeof(DateTimeMeasureUnit)).Cast<DateTimeMeasureUnit>()
                .Where(unit => supportsIntraday || unit >= DateTimeMeasureUnit.Day).ToArray();
            foreach (var option in _Options)
            {
                var checkBox = new CheckBox { Text = option, Tag = option, AutoSize = true };
                // The lambda captures this iteration's option and checkBox, so each handler writes
                // only its own property.
                checkBox.CheckedChanged += (s, e) => Write(option, checkBox.Checked);
                _Panel.Controls.Add(checkBox);
            }
            foreach (var combo in new[] { _Appearance, _Palette, _ScaleMode, _MeasureUnit })
            {
                // SelectedItem is passed on as it is, so each combo's items must have the
                // property's type: strings for appearance and palette, enum values for scale mode
                // and measure unit.
                combo.SelectedIndexChanged += (s, e) => Write((string)combo.Tag, combo.SelectedItem);
                _Panel.Controls.Add(combo);
            }
            Controls.Add(_Panel);
        }

        public bool DateTimeScaleEnabled
        {
            get { return _ScaleMode.Enabled; }
            // One flag enables or disables both date-scale drop-downs together; the getter reports
            // only the scale-mode one.
            set { _ScaleMode.Enabled = _MeasureUnit.Enabled = value; }
        }

        public string[] AppearanceNames
        {
            // Set this before DataSource, because the DataSource setter can select the current
            // appearance only if it is among these names.
            set { _Appearance.DataSource = value; }
        }

        public string[] PaletteNames
        {
            set { _Palette.DataSource = value; }
        }

        public object DataSource
        {
            get { return _DataSource; }
            set
            {
                // The reference is stored before the null check, so assigning null detaches the
                // editor: Write then ignores edits, while the controls keep showing the last
                // values.
                _DataSource = value;
                if (value == null)
                    return;
                // Without this flag every assignment below would fire CheckedChanged or
                // SelectedIndexChanged and write onto the object while it is still being read.
                _Loading = true;
                foreach (Control control in _Panel.Controls)
                {
                    // The lookup uses the control's Tag, so every control added to the panel needs
                    // one naming a property.
                    var current = TypeDescriptor.GetProperties(value)[(string)control.Tag].GetValue(value);
                    if (control is CheckBox checkBox)
                        checkBox.Checked = (bool)current;
                    else
                        ((ComboBox)control).SelectedItem = current;
                }
                _Loading = false;
            }
        }

        private static ComboBox NewCombo(string property)
        {
            return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150, Tag = property };
        }

        private void Write(string property, object value)
        {
            // Null values are skipped too, which covers a combo with no selection, for example
            // while its list is assigned in the constructor before any DataSource exists.
            if (_Loading || _DataSource == null || value == null)
                return;
            TypeDescriptor.GetProperties(_DataSource)[property].SetValue(_DataSource, value);
        }
    }
}
