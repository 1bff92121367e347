/*
 * A link label that shows and edits one side of the long/short direction filter in a shared
 * FilterSettings, either include or exclude depending on the excluded flag. SetFilterSettings must
 * be called before any click or flag call, since those dereference the settings without a null
 * check. BuildSegments falls back to the base text while no settings are set. A click opens a
 * direction picker at the mouse, and on OK it replaces that side's items and rebuilds the links.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.DomainModel;

sealed class DirectionFilterLinkLabel : CompositeLinkLabel, IFlaggable
{
    private PriraTor.DomainModel.FilterSettings filterSettings;
    private bool excluded;

    public void SetFilterSettings(PriraTor.DomainModel.FilterSettings filterSettings)
    {
        this.filterSettings = filterSettings;
    }

    public bool GetExcluded()
    {
        return excluded;
    }

    public void SetExcluded(bool excluded)
    {
        this.excluded = excluded;
    }

    public override void OnLinkClicked(object sender)
    {
        // The mouse position is read before the dialog opens, so the picker appears where the user
        // clicked.
        Point location = Control.MousePosition;
        if (!excluded)
        {
            filterSettings.LongOrShortSettings.Include.GetItems();
        }
        else
        {
            filterSettings.LongOrShortSettings.Exclude.GetItems();
        }
        using (PositionDirectionPicker picker = new PositionDirectionPicker(excluded ? filterSettings.LongOrShortSettings.Exclude : filterSettings.LongOrShortSettings.Include))
        {
            picker.Location = location;
            if (picker.ShowDialog(this) == DialogResult.OK)
            {
                if (!excluded)
                {
                    // On the include side all entries are first reset with SetAll(false) before
                    // the item list is replaced; the exclude branch only swaps the list.
                    filterSettings.LongOrShortSettings.Include.SetAll(false);
                    filterSettings.LongOrShortSettings.Include.GetItems().Clear();
                    filterSettings.LongOrShortSettings.Include.GetItems().AddRange(picker.GetSelectedDirections());
                }
                else
                {
                    filterSettings.LongOrShortSettings.Exclude.GetItems().Clear();
                    filterSettings.LongOrShortSettings.Exclude.GetItems().AddRange(picker.GetSelectedDirections());
                }
                try
                {
                    // InLayout stays true only while the links are rebuilt; the finally block
                    // clears it even if UpdateLinks throws.
                    InLayout = true;
                    UpdateLinks();
                }
                finally
                {
                    InLayout = false;
                }
            }
        }
    }

    protected override void BuildSegments()
    {
        if (filterSettings == null)
        {
            base.BuildSegments();
            return;
        }
        List<LinkLabel.Link> links = new List<LinkLabel.Link>();
        // BuildText composes the displayed text from the active side's selection and the all, none
        // and whole strings, and fills links with the clickable ranges.
        PlainText = CompositeLinkLabel.BuildText<PositionDirection>(links, EnumerateSegments(), excluded ? filterSettings.LongOrShortSettings.Exclude : filterSettings.LongOrShortSettings.Include, GetAllString(), GetNoneString(), GetAddWholeString());
        // The list is cleared before refilling so links from the previous text do not remain.
        LinkList.Clear();
        foreach (LinkLabel.Link link in links)
        {
            LinkList.Add(link);
        }
    }

    /// <summary>
    /// The flag reflects whether the side chosen by excluded is enabled.
    /// </summary>
    bool IFlaggable.GetFlag()
    {
        if (excluded)
        {
            return filterSettings.LongOrShortSettings.Exclude.IsEnabled();
        }
        return filterSettings.LongOrShortSettings.Include.IsEnabled();
    }

    /// <summary>
    /// Setting the flag resets all entries of the active side before enabling or disabling it.
    /// </summary>
    void IFlaggable.SetFlag(bool flag)
    {
        if (excluded)
        {
            filterSettings.LongOrShortSettings.Exclude.SetAll(false);
            filterSettings.LongOrShortSettings.Exclude.SetEnabled(flag);
            return;
        }
        filterSettings.LongOrShortSettings.Include.SetAll(false);
        filterSettings.LongOrShortSettings.Include.SetEnabled(flag);
    }
}
