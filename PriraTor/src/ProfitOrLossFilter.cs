/*
 * Renders a filter's profit/loss choices as link text and edits them in a picker dialog.
 * SetFilterSettings and SetExcludeMode choose the list to use: GetSettings returns the Exclude
 * list in exclude mode and the Include list otherwise, and every read, edit and flag call goes
 * through it. A click opens the picker at the mouse; on OK it replaces the list's items with the
 * picked ones and calls Apply.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.DomainModel;

/// <summary>
/// Shows the include or exclude profit/loss outcomes of a filter as clickable text.
/// </summary>
internal sealed class ProfitOrLossFilter : CompositeLinkLabel, IFlaggable
{
    private FilterSettings filterSettings;
    private bool excludeMode;

    public void SetFilterSettings(FilterSettings settings)
    {
        filterSettings = settings;
    }

    public void SetExcludeMode(bool value)
    {
        excludeMode = value;
    }

    private FilterSettings.ProfitOrLossFilterSettings GetSettings()
    {
        return excludeMode ? filterSettings.ProfitOrLossSettings.Exclude : filterSettings.ProfitOrLossSettings.Include;
    }

    public override void OnLinkClicked(object link)
    {
        var settings = GetSettings();
        using (var dialog = new ProfitOrLossPickerDialog(settings) { Location = Control.MousePosition })
        {
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;
            settings.GetItems().Clear();
            settings.GetItems().AddRange(dialog.GetSelectedProfitOrLoss());
            Apply();
        }
    }

    protected override void BuildSegments()
    {
        // Until settings are given, the base class builds the text.
        if (filterSettings == null) { base.BuildSegments(); return; }
        var links = new List<LinkLabel.Link>();
        PlainText = BuildText<ProfitOrLoss>(links, EnumerateSegments(), GetSettings(), GetAllString(), GetNoneString(), GetAddWholeString());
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
