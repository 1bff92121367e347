/*
 * Renders one side of a FilterSettings ticker filter, include or exclude, as link text and lets
 * the user edit it. SetFilterSettings and SetExclude pick the list, and every later step goes
 * through GetSettings, so both setters must run before a click or a flag call. A click offers each
 * distinct non-empty ticker of the instrument database, sorted, in a selector form at the mouse.
 * OK copies the checked tickers back and calls Apply. The IFlaggable flag is the enabled state of
 * the chosen side.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PriraTor.DomainModel;
using PriraTor.Database.Extensibility.Services;

/// <summary>
/// Shows the include or exclude list of tickers of a filter as clickable text.
/// </summary>
internal sealed class TickerFilterLinkLabel : CompositeLinkLabel, IFlaggable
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

    private FilterSettings.TickerFilterSettings GetSettings()
    {
        return isExclude ? filterSettings.TickerSettings.Exclude : filterSettings.TickerSettings.Include;
    }

    public override void OnLinkClicked(object link)
    {
        var settings = GetSettings();
        var values = AppState.GetService<IInstrumentDatabaseService>().GetAll().Select(instrument => instrument.Ticker)
            .Where(value => !string.IsNullOrEmpty(value)).Distinct().OrderBy(value => value);
        using (var form = new PresetFilterSelectorForm(settings, isExclude, values, StringResources.GetTsAllTickers()) { Location = Control.MousePosition })
        {
            if (form.ShowDialog(this) != DialogResult.OK)
                return;
            // Only the include side records the form's all-selected state; the exclude side's
            // setting is left untouched.
            if (!isExclude)
                settings.SetAll(form.IsAllSelected());
            // Clearing first makes the checked values replace the list rather than add to it.
            settings.GetItems().Clear();
            settings.GetItems().AddRange(form.GetCheckedValues());
            Apply();
        }
    }

    protected override void BuildSegments()
    {
        if (filterSettings == null) { base.BuildSegments(); return; }
        var links = new List<LinkLabel.Link>();
        PlainText = BuildText<string>(links, EnumerateSegments(), GetSettings(), GetAllString(), GetNoneString(), GetAddWholeString());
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
