/*
 * Shows the profit-or-loss part of a trade filter as links and edits it in a dialog.
 * SetFilterSettings is expected before use, and excludeMode picks the include or the exclude half.
 * On OK, the chosen half has its all state cleared and its value list replaced by the dialog's
 * selection, and then the filter-changed event fires. RebuildLinks renders the values of the same
 * half, and unlike the account and duration controls it passes no formatting function.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PriraTor.DomainModel;
using PriraTor.Database.Extensibility.Enums;

internal sealed class ProfitOrLossFilterControl : FilterLinkControlBase, IFlagToggle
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
        Point location = Control.MousePosition;

        if (!excludeMode)
        {
            filterSettings.ProfitOrLossSettings.Include.GetValues();
        }
        else
        {
            filterSettings.ProfitOrLossSettings.Exclude.GetValues();
        }

        // The using block disposes the dialog on every path, including the early return after the
        // event.
        using (ProfitOrLossDialog dialog = new ProfitOrLossDialog(excludeMode ? filterSettings.ProfitOrLossSettings.Exclude : filterSettings.ProfitOrLossSettings.Include))
        {
            dialog.Location = location;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                if (!excludeMode)
                {
                    // SetAll(false) runs on both sides, so after OK only the listed values remain.
                    // If the selection is empty, the list is left empty.
                    filterSettings.ProfitOrLossSettings.Include.SetAll(false);
                    filterSettings.ProfitOrLossSettings.Include.GetValues().Clear();
                    filterSettings.ProfitOrLossSettings.Include.GetValues().AddRange(dialog.GetSelectedValues());
                }
                else
                {
                    filterSettings.ProfitOrLossSettings.Exclude.SetAll(false);
                    filterSettings.ProfitOrLossSettings.Exclude.GetValues().Clear();
                    filterSettings.ProfitOrLossSettings.Exclude.GetValues().AddRange(dialog.GetSelectedValues());
                }

                // notifyingChange is set only for the duration of the event and is cleared in the
                // finally even if a listener throws.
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
    }

    protected override void RebuildLinks()
    {
        if (filterSettings == null)
        {
            base.RebuildLinks();
            return;
        }

        List<LinkLabel.Link> links = new List<LinkLabel.Link>();
        linkText = FilterLinkControlBase.BuildLinks<ProfitOrLoss>(links, GetCaption(), excludeMode ? filterSettings.ProfitOrLossSettings.Exclude : filterSettings.ProfitOrLossSettings.Include, GetAllText(), GetNoneText(), GetSeparator());
        linkItems.Clear();
        foreach (LinkLabel.Link link in links)
        {
            linkItems.Add(link);
        }
    }

    /// <summary>
    /// Reads and writes go to whichever side excludeMode currently selects.
    /// </summary>
    bool IFlagToggle.GetFlag()
    {
        if (excludeMode)
        {
            return filterSettings.ProfitOrLossSettings.Exclude.GetFlag();
        }

        return filterSettings.ProfitOrLossSettings.Include.GetFlag();
    }

    void IFlagToggle.SetFlag(bool value)
    {
        if (excludeMode)
        {
            filterSettings.ProfitOrLossSettings.Exclude.SetFlag(value);
            return;
        }

        filterSettings.ProfitOrLossSettings.Include.SetFlag(value);
    }
}
