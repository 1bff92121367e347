// Lays out the plain dialogs the shell opens: a caption, a body filling the form and a row of buttons at the bottom.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

internal static class DialogLayout
{
    /// <summary>
    /// Buttons flow right to left, so the first one passed ends up rightmost; the first OK button
    /// becomes AcceptButton and the last Cancel button becomes CancelButton.
    /// </summary>
    public static void Arrange(Form form, string caption, Control body, params SimpleButton[] buttons)
    {
        FlowLayoutPanel buttonRow = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36, Padding = new Padding(4) };
        foreach (SimpleButton button in buttons)
        {
            buttonRow.Controls.Add(button);
            if (button.DialogResult == DialogResult.OK && form.AcceptButton == null)
                form.AcceptButton = button;
            if (button.DialogResult == DialogResult.Cancel)
                form.CancelButton = button;
        }
        // The body is added before the button row; docking is laid out from the last added control
        // back, so the row takes the bottom first and the body fills only what is left instead of
        // running under the buttons.
        body.Dock = DockStyle.Fill;
        form.Controls.Add(body);
        form.Controls.Add(buttonRow);
        form.Text = caption;
        form.StartPosition = FormStartPosition.CenterParent;
        form.MinimizeBox = false;
        form.MaximizeBox = false;
        form.ShowInTaskbar = false;
        // A default size; callers that need another set ClientSize again after this call.
        form.ClientSize = new Size(460, 320);
    }

    public static SimpleButton Button(string text, DialogResult result)
    {
        // The button's DialogResult closes a modal form when clicked, unless it is None.
        return new SimpleButton { Text = text, DialogResult = result, Width = 100 };
    }

    /// <summary>Label and editor pairs, one a row.</summary>
    public static TableLayoutPanel Fields(params Control[] labelsAndEditors)
    {
        // Controls fill the cells left to right, so arguments must alternate label and editor: a
        // 140 pixel label column and an editor column taking the rest; an odd count leaves the
        // last row with a label alone.
        TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, Padding = new Padding(8), AutoScroll = true };
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140));
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        foreach (Control control in labelsAndEditors)
        {
            control.Dock = DockStyle.Fill;
            table.Controls.Add(control);
        }
        return table;
    }
}
