/*
 * Holds the filter settings and an include or exclude switch; GetSettings picks
 * DurationSettings.Include or Exclude from that switch on every call, so the click dialog, the
 * link text and the IFlaggable flag all act on the same half. A click opens DurationFilterDialog
 * at the mouse and calls Apply only after OK; the flag is that half's enabled state.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PriraTor.DomainModel;

/// <summary>
/// Shows the include or exclude position-duration ranges of a filter as clickable text.
/// </summary>
internal sealed class DurationLinkLabel : CompositeLinkLabel, IFlaggable
{
    private FilterSettings filterSettings;
    private bool isExclude;

    public void SetFilterSettings(FilterSettings settings)
    {
        filterSettings = settings;
    }

    public void SetExclude(bool value)
    {
        isExclude = value;
    }

    private FilterSettings.DurationFilterSettings GetSettings()
    {
        // SetFilterSettings must have been called first; with no settings this throws.
        return isExclude ? filterSettings.DurationSettings.Exclude : filterSettings.DurationSettings.Include;
    }

    public override void OnLinkClicked(object link)
    {
        using (var dialog = new DurationFilterDialog(GetSettings(), isExclude) { Location = Control.MousePosition })
        {
            if (dialog.ShowDialog(this) == DialogResult.OK)
                Apply();
        }
    }

    protected override void BuildSegments()
    {
        // With no settings yet the base segments are kept; otherwise the text and links are
        // rebuilt from the current ranges and the link list replaced.
        if (filterSettings == null) { base.BuildSegments(); return; }
        var links = new List<LinkLabel.Link>();
        PlainText = BuildText<FilterSettings.DurationFilterSettings.Duration>(links, EnumerateSegments(), GetSettings(), GetAllString(), GetNoneString(), GetAddWholeString(),
            value => DurationFilterDialog.Format((FilterSettings.DurationFilterSettings.Duration)value));
        LinkList.Clear();
        LinkList.AddRange(links);
    }

    bool IFlaggable.GetFlag()
    {
        return GetSettings().IsEnabled();
    }

    void IFlaggable.SetFlag(bool value)
    {
        GetSettings().SetEnabled(value);
    }
}
