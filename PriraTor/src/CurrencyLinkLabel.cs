/*
 * Shows the currency filter as a composite link label and edits it through a popup. A link click
 * opens a preset selector at the mouse position for either the include or the exclude side of the
 * currency settings, picked by the exclude flag. On OK that side's items are replaced and the
 * links are rebuilt. The same flag decides which side BuildSegments renders and whose enabled
 * state the IFlaggable members read and write. SetFilterSettings has to be called before a click
 * or a flag call, because those paths dereference the settings without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PriraTor.DomainModel;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Enums;

internal sealed class CurrencyLinkLabel : CompositeLinkLabel, IFlaggable
{
    private FilterSettings filterSettings;

    private bool isExcludeSelected;

    /// <summary>
    /// Currencies listed first in the selector, in this order, when the database reports them; all
    /// others follow in database order.
    /// </summary>
    private static readonly string[] groupedCurrencies = new string[]
    {
        "USD",
        "EUR",
        "GBP",
        "CAD",
        "CHF",
        "JPY",
        "AUD",
        "HKD",
        "SEK",
        "NOK",
        "HUF"
    };

    public void SetFilterSettings(FilterSettings filterSettings)
    {
        this.filterSettings = filterSettings;
    }

    public bool IsExcludeMode()
    {
        return this.isExcludeSelected;
    }

    public void SetExcludeMode(bool value)
    {
        this.isExcludeSelected = value;
    }

    public override void OnLinkClicked(object link)
    {
        var filterSettings = this.isExcludeSelected ? 
            this.filterSettings.CurrencySettings.Exclude :
            this.filterSettings.CurrencySettings.Include;
        
        var p = Control.MousePosition;

        using (var itemFilterSelectorForm = new PresetFilterSelectorForm(filterSettings, isExcludeSelected, GetCurrencies(), StringResources.GetCsAllCurrencies()) { Location = p })
        {
            var dialogResult = itemFilterSelectorForm.ShowDialog(this);
            if (dialogResult == DialogResult.OK)
            {
                // Only the include side records the "all" choice from the selector; for exclude,
                // only the checked list is replaced.
                if (isExcludeSelected == false)
                {
                    filterSettings.SetAll(itemFilterSelectorForm.IsAllSelected());
                    // Clearing before AddRange replaces the previous selection rather than merging
                    // into it.
                    filterSettings.GetItems().Clear();
                    filterSettings.GetItems().AddRange(itemFilterSelectorForm.GetCheckedValues());
                }
                else
                {
                    filterSettings.GetItems().Clear();
                    filterSettings.GetItems().AddRange(itemFilterSelectorForm.GetCheckedValues());
                }

                try
                {
                    // InLayout is set for the rebuild and reset in finally, so it is cleared even
                    // if UpdateLinks throws.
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
        // Without settings there is nothing to render, so the base class builds the segments.
        if (filterSettings == null) { base.BuildSegments(); return; }

        var linkCollection = new List<System.Windows.Forms.LinkLabel.Link>();
        // BuildText fills linkCollection with the links for the side picked by the exclude flag
        // and returns the display text; those links then replace the old contents of LinkList.
        this.PlainText = CompositeLinkLabel.BuildText<string>(
            linkCollection,
            EnumerateSegments(),
            (isExcludeSelected ? filterSettings.CurrencySettings.Exclude : filterSettings.CurrencySettings.Include),
            GetAllString(),
            GetNoneString(),
            GetAddWholeString());
        LinkList.Clear();
        foreach (var l in linkCollection)
            LinkList.Add(l);
    }

    private IEnumerable<string> GetCurrencies()
    {
        // Copies the database list so grouped entries can be removed as they are yielded. For
        // example, with a database list of [SEK, BRL, USD] the result is USD, SEK, BRL. Because
        // this is an iterator, the database is queried only when enumeration starts.
        var currencies = new List<string>(AppState.GetService<IInstrumentDatabaseService>()
            .GetCurrencies());

        foreach (string currency in groupedCurrencies)
        {
            if (currencies.Contains(currency))
            {
                currencies.Remove(currency);
                yield return currency;
            }
        }

        foreach (var currency in currencies)
        {
            yield return currency;
        }
    }

    bool IFlaggable.GetFlag()
    {
        if (this.isExcludeSelected)
        {
            return this.filterSettings.CurrencySettings.Exclude.IsEnabled();
        }
        return this.filterSettings.CurrencySettings.Include.IsEnabled();
    }

    void IFlaggable.SetFlag(bool value)
    {
        if (this.isExcludeSelected)
        {
            this.filterSettings.CurrencySettings.Exclude.SetEnabled(value);
            return;
        }
        this.filterSettings.CurrencySettings.Include.SetEnabled(value);
    }
}
