/*
 * Copies the ranges of one duration settings object into a list, where the user adds ranges from
 * two day spinners and removes the selected one; only closing with OK replaces the settings' items
 * with the list's ranges, in list order. Until then edits live only in the list box, so Cancel or
 * the close box leaves the settings as they were. Format renders a range in days and also gives
 * the text of DurationLinkLabel's links.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.DomainModel;

/// <summary>
/// Edits the duration ranges (in days) of one half of a filter's duration criterion; OK writes them back.
/// </summary>
internal sealed class DurationFilterDialog : XtraForm
{
    private readonly FilterSettings.DurationFilterSettings settings;
    private readonly ListBoxControl listRanges = new ListBoxControl();
    private readonly SpinEdit spinFrom = new SpinEdit();
    private readonly SpinEdit spinTo = new SpinEdit();

    /// <summary>
    /// excludeMode only picks the caption; which half is edited depends on the settings object
    /// passed in.
    /// </summary>
    public DurationFilterDialog(FilterSettings.DurationFilterSettings settings, bool excludeMode)
    {
        this.settings = settings;
        Text = excludeMode ? "Exclude durations" : "Include durations";
        // Manual placement lets the Location set by the caller, the mouse position in
        // DurationLinkLabel, take effect.
        StartPosition = FormStartPosition.Manual;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ClientSize = new System.Drawing.Size(300, 230);
        listRanges.SetBounds(8, 8, 284, 120);
        spinFrom.SetBounds(8, 138, 80, 20);
        spinTo.SetBounds(96, 138, 80, 20);
        var buttonAdd = new SimpleButton { Text = "Add" };
        buttonAdd.SetBounds(184, 136, 50, 24);
        buttonAdd.Click += (s, e) => AddRange();
        var buttonRemove = new SimpleButton { Text = "Remove" };
        buttonRemove.SetBounds(240, 136, 52, 24);
        buttonRemove.Click += (s, e) => { if (listRanges.SelectedIndex >= 0) listRanges.Items.RemoveAt(listRanges.SelectedIndex); };
        var buttonOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK };
        buttonOk.SetBounds(136, 196, 75, 24);
        var buttonCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel };
        buttonCancel.SetBounds(217, 196, 75, 24);
        Controls.AddRange(new Control[] { listRanges, spinFrom, spinTo, buttonAdd, buttonRemove, buttonOk, buttonCancel });
        AcceptButton = buttonOk;
        CancelButton = buttonCancel;
        // Existing ranges are wrapped, not copied, so unchanged ones are written back as the same
        // Duration objects.
        foreach (var duration in settings.GetItems())
            listRanges.Items.Add(new RangeItem(duration));
    }

    private void AddRange()
    {
        var duration = new FilterSettings.DurationFilterSettings.Duration();
        // Spinner values are days and may be fractional: 1.5 becomes 36 hours.
        duration.SetFrom(TimeSpan.FromDays((double)spinFrom.Value));
        duration.SetTo(TimeSpan.FromDays((double)spinTo.Value));
        // Only ranges ending strictly after their start are kept; From 5 To 5 is dropped without a
        // message, and overlaps or duplicates are not checked.
        if (duration.GetTo() > duration.GetFrom())
            listRanges.Items.Add(new RangeItem(duration));
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        base.OnClosing(e);
        // Any result other than OK keeps the settings unchanged.
        if (DialogResult != DialogResult.OK)
            return;
        settings.GetItems().Clear();
        settings.GetItems().AddRange(listRanges.Items.Cast<RangeItem>().Select(item => item.Duration));
    }

    public static string Format(FilterSettings.DurationFilterSettings.Duration duration)
    {
        // Days with at most two decimals and no trailing zeros: 1.5 to 7 days shows as "1.5 - 7".
        return $"{duration.GetFrom().TotalDays:0.##} - {duration.GetTo().TotalDays:0.##}";
    }

    private sealed class RangeItem
    {
        public readonly FilterSettings.DurationFilterSettings.Duration Duration;

        public RangeItem(FilterSettings.DurationFilterSettings.Duration duration)
        {
            Duration = duration;
        }

        public override string ToString()
        {
            // The list box shows each item through ToString, so list rows match the link texts.
            return Format(Duration);
        }
    }
}
