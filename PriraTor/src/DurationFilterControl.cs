/*
 * Shows the trade-duration part of a filter as links and lets the user edit it in a dialog.
 * SetFilterSettings is expected before use, and excludeMode picks the include or the exclude half.
 * Unlike the other filter controls, this one copies nothing back after OK. It hands the settings
 * object to the dialog and then only raises the filter-changed event. Each duration entry is
 * rendered through FormatDurationRange.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PriraTor.DomainModel;

internal sealed class DurationFilterControl : FilterLinkControlBase, IFlagToggle
{
    private FilterSettings filterSettings;
    private bool excludeMode;

    public void SetFilterSettings(FilterSettings settings)
    {
        filterSettings = settings;
    }

    public bool IsExcludeMode()
    {
        return excludeMode;
    }

    public void SetExcludeMode(bool exclude)
    {
        excludeMode = exclude;
    }

    public override void HandleLinkClick(object link)
    {
        FilterSettings.DurationFilterSettings settings = excludeMode ? filterSettings.DurationSettings.Exclude : filterSettings.DurationSettings.Include;
        Point location = Control.MousePosition;

        DurationFilterDialog dialog = new DurationFilterDialog(settings, excludeMode);
        try
        {
            dialog.Location = location;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // notifyingChange marks the time while listeners run, and the finally clears it
                // even if a handler throws.
                try
                {
                    notifyingChange = true;
                    RaiseFilterChanged();
                    return;
                }
                finally
                {
                    notifyingChange = false;
                }
            }
        }
        finally
        {
            // Disposal happens on every path, including the early return after the event.
            dialog.Dispose();
        }
    }

    protected override void RebuildLinks()
    {
        if (filterSettings == null)
        {
            base.RebuildLinks();
            return;
        }

        List<LinkLabel.Link> links = new List<LinkLabel.Link>();
        linkText = FilterLinkControlBase.BuildLinks<FilterSettings.DurationFilterSettings.Duration>(links, GetCaption(), excludeMode ? filterSettings.DurationSettings.Exclude : filterSettings.DurationSettings.Include, GetAllText(), GetNoneText(), GetSeparator(), new Func<object, object>(FormatDurationRange));
        linkItems.Clear();
        foreach (LinkLabel.Link link in links)
        {
            linkItems.Add(link);
        }
    }

    /// <summary>
    /// Only days, hours and minutes reach the format. For example, 1 day 2:30:45 supplies 1, 2 and
    /// 30, and the seconds are dropped.
    /// </summary>
    private string FormatTimeSpan(TimeSpan span)
    {
        return string.Format(UiStrings.GetDurationFormat(), span.Days, span.Hours, span.Minutes);
    }

    bool IFlagToggle.GetFlag()
    {
        if (excludeMode)
        {
            return filterSettings.DurationSettings.Exclude.GetFlag();
        }

        return filterSettings.DurationSettings.Include.GetFlag();
    }

    void IFlagToggle.SetFlag(bool value)
    {
        if (excludeMode)
        {
            filterSettings.DurationSettings.Exclude.SetFlag(value);
            return;
        }

        filterSettings.DurationSettings.Include.SetFlag(value);
    }

    /// <summary>
    /// The format gets the maximum duration as its first argument and the minimum as its second, so
    /// the order of the format's placeholders decides how the range reads.
    /// </summary>
    private object FormatDurationRange(object value)
    {
        FilterSettings.DurationFilterSettings.Duration duration = (FilterSettings.DurationFilterSettings.Duration)value;
        return string.Format(UiStrings.GetDurationRangeFormat(), FormatTimeSpan(duration.GetMaxDuration()), FormatTimeSpan(duration.GetMinDuration()));
    }
}
