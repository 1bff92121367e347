// Setup dialog of the Excel/CSV importers (culture, list separator, commission), written from its caller ExcelImporterBaseClass.ShowSetup.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ExcelBasedImporters
{
    /// <summary>
    /// Data must be set before the form is shown. The setter reads value.Culture.Name, and Store
    /// writes into _Data, so a null model or null culture throws.
    /// </summary>
    public class CSVFormatSelectorForm : DevExpress.XtraEditors.XtraForm
    {
        public class Model
        {
            public CultureInfo Culture { get; set; }
            public string SeparatorCharacter { get; set; }
            public bool OverrideSeparator { get; set; }
            public decimal Commission { get; set; }
            public bool CommissionEnabled { get; set; }
        }

        /// <summary>
        /// Lists every specific culture sorted by display name. DisplayMember makes each entry show
        /// its DisplayName.
        /// </summary>
        readonly ComboBox _Culture = new ComboBox { Left = 130, Top = 12, Width = 220, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "DisplayName" };
        readonly CheckBox _Override = new CheckBox { Left = 12, Top = 44, Width = 118, Text = "List separator" };
        readonly ComboBox _Separator = new ComboBox { Left = 130, Top = 44, Width = 220, DropDownStyle = ComboBoxStyle.DropDownList };
        readonly NumericUpDown _Commission = new NumericUpDown { Left = 130, Top = 76, Width = 220, DecimalPlaces = 4, Minimum = -1000000, Maximum = 1000000 };
        /// <summary>
        /// Kept in the same order as the four display items added in the constructor. Store maps
        /// the chosen index back through this array, so both lists must change together.
        /// </summary>
        readonly string[] _Separators = { ",", ";", ":", "\t" };
        Model _Data;

        public CSVFormatSelectorForm()
        {
            Text = "Import settings";
            ClientSize = new System.Drawing.Size(362, 148);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            _Culture.Items.AddRange(CultureInfo.GetCultures(CultureTypes.SpecificCultures).OrderBy(c => c.DisplayName).ToArray());
            _Separator.Items.AddRange(new object[] { SR.CS_Comma, SR.CS_SemiColon, SR.CS_Colon, SR.CS_Tab });
            _Override.CheckedChanged += (s, e) => _Separator.Enabled = _Override.Checked;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 194, Top = 112 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 275, Top = 112 };
            // Store runs only on OK, including Enter through AcceptButton. Cancel leaves the model
            // untouched.
            ok.Click += (s, e) => Store();
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { new Label { Text = "Culture", Left = 12, Top = 15 }, _Culture, _Override, _Separator,
                new Label { Text = "Commission", Left = 12, Top = 78 }, _Commission, ok, cancel });
        }

        public Model Data
        {
            get { return _Data; }
            set
            {
                _Data = value;
                // A culture not in the list, such as a neutral one, finds no match. Nothing is
                // then selected, and Store keeps the model's culture.
                _Culture.SelectedItem = _Culture.Items.Cast<CultureInfo>().FirstOrDefault(c => c.Name == value.Culture.Name);
                // An unknown separator gives IndexOf -1, which is clamped to 0. For example, "|"
                // shows as the comma and is written back as "," on OK.
                _Separator.SelectedIndex = Math.Max(0, Array.IndexOf(_Separators, value.SeparatorCharacter));
                _Override.Checked = value.OverrideSeparator;
                // Set directly as well, because CheckedChanged does not fire when Checked keeps
                // its current value.
                _Separator.Enabled = value.OverrideSeparator;
                // NumericUpDown.Value throws ArgumentOutOfRangeException for values outside
                // ±1,000,000.
                _Commission.Value = value.Commission;
                // Disabling only greys out the box; Store still copies its value back.
                _Commission.Enabled = value.CommissionEnabled;
            }
        }

        void Store()
        {
            if (_Culture.SelectedItem != null) _Data.Culture = (CultureInfo)_Culture.SelectedItem;
            // The setter always selects an index from 0 to 3, so this lookup stays inside the
            // array.
            _Data.SeparatorCharacter = _Separators[_Separator.SelectedIndex];
            _Data.OverrideSeparator = _Override.Checked;
            _Data.Commission = _Commission.Value;
        }
    }
}
