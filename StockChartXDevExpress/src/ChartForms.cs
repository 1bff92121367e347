// Own missing code, written from its callers: the chart's line-study properties dialog and the template name dialog.
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ModulusFE.ChartElementProperties;

namespace StockChartXDevExpress
{
    /// <summary>
    /// Edits a list of chart element properties in a grid bound to that list; edits land in the
    /// ChartElementProperty objects themselves.
    /// </summary>
    public class StudyPropertiesXtraForm : XtraForm
    {
        public StudyPropertiesXtraForm(List<ChartElementProperty> properties)
        {
            Text = "Properties";
            // AllowUserToAddRows false removes the blank new-row line at the bottom.
            var grid = new DataGridView { Dock = DockStyle.Fill, DataSource = properties, AllowUserToAddRows = false };
            // Columns exist only after binding completes, so the Name column is locked inside that
            // event.
            grid.DataBindingComplete += (s, e) => grid.Columns[nameof(ChartElementProperty.Name)].ReadOnly = true;
            Controls.Add(grid);
            AddButtons(this);
        }

        internal static void AddButtons(Form form)
        {
            // Right-to-left flow puts Cancel, added first, at the right edge with OK to its left;
            // Enter presses OK and Esc presses Cancel.
            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK };
            panel.Controls.Add(cancel);
            panel.Controls.Add(ok);
            form.Controls.Add(panel);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
        }
    }

    /// <summary>Asks for the name of a new template; OK needs a name no template has yet.</summary>
    public class TemplateNameXtraForm : XtraForm
    {
        private readonly TextEdit textEditName = new TextEdit { Dock = DockStyle.Top };

        public TemplateNameXtraForm(List<string> existingNames)
        {
            Text = "Template name";
            Height = 120;
            Controls.Add(textEditName);
            StudyPropertiesXtraForm.AddButtons(this);
            FormClosing += (s, e) =>
            {
                // Example: with existing names A and B, typing " A " trims to A and the close is
                // cancelled. Cancel always closes, and Contains is case-sensitive.
                if (DialogResult == DialogResult.OK && (string.IsNullOrWhiteSpace(TemplateName) || existingNames.Contains(TemplateName)))
                    e.Cancel = true;
            };
        }

        public string TemplateName => textEditName.Text.Trim();
    }
}
