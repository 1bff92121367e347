/*
 * Small fixed-size modal picker for position directions. The constructor lays out a checked list
 * and OK/Cancel buttons at absolute coordinates and fills the list with two items, long and short,
 * each checked when the passed flagged list contains it. GetSelectedDirections later reads the
 * check states back into a new list. The passed list is only read here, never changed.
 * StartPosition is Manual, so the form opens at whatever Location the caller assigns before
 * showing it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PriraTor.Common;

/// <summary>
/// Lists Long and Short as checkable items, checked from the given list, and returns the ones the user checks.
/// </summary>
internal sealed class PositionDirectionPicker : XtraForm
{
    private readonly CheckedListBoxControl checkedList = new CheckedListBoxControl { CheckOnClick = true };

    public PositionDirectionPicker(IFlaggedList<PositionDirection> selected)
    {
        StartPosition = FormStartPosition.Manual;
        FormBorderStyle = FormBorderStyle.FixedSingle;
        ControlBox = false;
        ShowInTaskbar = false;
        ClientSize = new Size(200, 110);
        checkedList.SetBounds(4, 4, 192, 68);
        var buttonOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK };
        buttonOk.SetBounds(40, 80, 75, 24);
        var buttonCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel };
        buttonCancel.SetBounds(121, 80, 75, 24);
        Controls.AddRange(new Control[] { checkedList, buttonOk, buttonCancel });
        AcceptButton = buttonOk;
        CancelButton = buttonCancel;
        foreach (var direction in new[] { PositionDirection.LongPosn, PositionDirection.ShortPosn })
        {
            var item = new CheckedListBoxItem(direction, EnumDisplay.ToDisplayString(direction));
            // Check state comes from Contains, so directions in the list other than these two are
            // ignored, and duplicates make no difference.
            item.CheckState = selected.GetItems().Contains(direction) ? CheckState.Checked : CheckState.Unchecked;
            checkedList.Items.Add(item);
        }
    }

    public List<PositionDirection> GetSelectedDirections()
    {
        var result = new List<PositionDirection>();
        foreach (CheckedListBoxItem item in checkedList.Items)
        {
            // Only fully checked items count; the result follows list order (long before short)
            // and is empty when nothing is checked.
            if (item.CheckState == CheckState.Checked)
                result.Add((PositionDirection)item.Value);
        }
        return result;
    }
}
