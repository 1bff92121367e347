// Readable twin of DirectionFilterLinkLabel.cs: the same label opened through OnLinkClicked and reading the picker's GetSelectedDirections where DirectionFilterLinkLabel.cs overrides and calls hashed members; DirectionFilterLinkLabel.cs stays out of the build.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.DomainModel;

/// <summary>
/// Link label that edits the long/short direction list of a filter. The excluded flag selects the
/// Exclude list; otherwise the Include list is used.
/// </summary>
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

    private IFlaggedList<PositionDirection> GetList()
    {
        return excluded ? filterSettings.LongOrShortSettings.Exclude : filterSettings.LongOrShortSettings.Include;
    }

    /// <summary>
    /// Opens the direction picker at the current mouse position to edit the selected list.
    /// </summary>
    public override void OnLinkClicked(object sender)
    {
        Point location = Control.MousePosition;
        using (PositionDirectionPicker picker = new PositionDirectionPicker(GetList()))
        {
            picker.Location = location;
            // Only OK changes the list. Cancel leaves it and the links untouched.
            if (picker.ShowDialog(this) == DialogResult.OK)
            {
                if (!excluded)
                {
                    // Marks Include before editing it, as SetFlag does. The Exclude branch does
                    // not do this.
                    GetList().MarkChanged(false);
                }
                // Clear then AddRange replaces the whole list with the picker's choice.
                GetList().GetItems().Clear();
                GetList().GetItems().AddRange(picker.GetSelectedDirections());
                Apply();
            }
        }
    }

    protected override void BuildSegments()
    {
        // Before filter settings are assigned, the base segments are shown instead.
        if (filterSettings == null)
        {
            base.BuildSegments();
            return;
        }
        List<LinkLabel.Link> links = new List<LinkLabel.Link>();
        PlainText = CompositeLinkLabel.BuildText<PositionDirection>(links, EnumerateSegments(), GetList(), GetAllString(), GetNoneString(), GetAddWholeString());
        // The link list is rebuilt from scratch so no stale links stay after a list change.
        LinkList.Clear();
        foreach (LinkLabel.Link link in links)
        {
            LinkList.Add(link);
        }
    }

    bool IFlaggable.GetFlag()
    {
        return GetList().GetFlag();
    }

    /// <summary>
    /// Marks the list before setting its flag, on whichever list excluded selects.
    /// </summary>
    void IFlaggable.SetFlag(bool flag)
    {
        GetList().MarkChanged(false);
        GetList().SetFlag(flag);
    }
}
