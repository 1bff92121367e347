// Tags to import (Trading tools → Import tags): one tag a line, typed or loaded from a text file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

/// <summary>
/// Modal dialog whose only state is the text box; the caller shows it and, after OK, reads
/// GetSelectedTags.
/// </summary>
internal sealed class TagImportDialog : XtraForm
{
    private readonly TextBox textBoxTags = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true };

    public TagImportDialog()
    {
        // DialogResult.None keeps the dialog open when the load button is clicked.
        SimpleButton loadButton = DialogLayout.Button("Load file...", DialogResult.None);
        loadButton.Click += (sender, e) =>
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Text files (*.txt;*.csv)|*.txt;*.csv|All files (*.*)|*.*" })
            {
                // A chosen file replaces the whole text box contents; cancelling the file dialog
                // leaves them as they are.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    textBoxTags.Text = File.ReadAllText(dialog.FileName);
            }
        };
        DialogLayout.Arrange(this, "Import tags", textBoxTags,
            DialogLayout.Button("Cancel", DialogResult.Cancel), DialogLayout.Button("Import", DialogResult.OK), loadButton);
    }

    public IEnumerable<string> GetSelectedTags()
    {
        // Example: "a, b\r\na;" splits into "a", " b" and "a", trimming gives "a", "b" and "a",
        // and the case-sensitive Distinct leaves "a" and "b".
        return textBoxTags.Text.Split(new[] { '\r', '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(tag => tag.Trim()).Where(tag => tag.Length > 0).Distinct().ToList();
    }
}
