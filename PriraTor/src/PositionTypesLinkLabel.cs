/*
 * Link label that edits one half of a filter's position-type settings. SetExclude chooses whether
 * every member works on the Include or the Exclude half. BuildSegments renders that half as text
 * with links, and a link click opens PositionTypeDialog at the mouse position, writes the chosen
 * instrument types back and calls Apply. The IFlaggable members read and toggle the same half's
 * enabled flag. SetFilterSettings must come before any click or flag access, because only
 * BuildSegments checks for a null filter.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.DomainModel;

/// <summary>
/// Shows the include or exclude list of asset categories of a filter as clickable text.
/// </summary>
internal sealed class PositionTypesLinkLabel : CompositeLinkLabel, IFlaggable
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

    private FilterSettings.PositionTypeFilterSettings GetSettings()
    {
        return isExclude ? filterSettings.PositionTypeSettings.Exclude : filterSettings.PositionTypeSettings.Include;
    }

    public override void OnLinkClicked(object link)
    {
        var settings = GetSettings();
        using (var dialog = new PositionTypeDialog(settings, false) { Location = Control.MousePosition })
        {
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;
            // Only the include half records the dialog's all-checked state; on the exclude half
            // the SetAll value stays as it was.
            if (!isExclude)
                settings.SetAll(dialog.IsAllChecked());
            // The selected types replace the previous list entirely rather than being added to it.
            settings.GetItems().Clear();
            settings.GetItems().AddRange(dialog.GetSelectedInstrumentTypes());
            Apply();
        }
    }

    protected override void BuildSegments()
    {
        if (filterSettings == null) { base.BuildSegments(); return; }
        var links = new List<LinkLabel.Link>();
        PlainText = BuildText<InstrumentType>(links, EnumerateSegments(), GetSettings(), GetAllString(), GetNoneString(), GetAddWholeString());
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
