/*
 * Shows the tag filter of a set of filter settings as link text, with exclude mode choosing
 * between the Exclude and Include tag settings. BuildText produces the text and the links.
 * Clicking opens a selector that lists every tag name from the tag database service at the mouse
 * position, then writes the checked tags back and rebuilds the links. The IFlaggable members read
 * and set the enabled state of whichever side exclude mode selects.
 */
using System.Drawing;
using System.Collections.Generic;
using PriraTor.DomainModel;
using System.Linq;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.DbServices;
using System.Windows.Forms;

internal sealed class TagLinkLabel : CompositeLinkLabel, IFlaggable
{
    private FilterSettings filterSettings;
    /// <summary>
    /// Decides between Exclude and Include in every member that reads the filter settings.
    /// </summary>
    private bool isExclude;

    public void SetFilterSettings(FilterSettings settings)
    {
        this.filterSettings = settings;
    }

    public bool GetExcludeMode()
    {
        return this.isExclude;
    }

    public void SetExcludeMode(bool value)
    {
        this.isExclude = value;
    }

    protected override void BuildSegments()
    {
        if (this.filterSettings == null)
        {
            base.BuildSegments();
        }
        else
        {
            List<LinkLabel.Link> links = new List<LinkLabel.Link>();
            // BuildText fills links as it goes and returns the text. The all, none and add-whole
            // strings are passed through to it.
            this.PlainText = CompositeLinkLabel.BuildText<string>(links, this.EnumerateSegments(), this.isExclude ? this.filterSettings.TagSettings.Exclude : this.filterSettings.TagSettings.Include, this.GetAllString(), this.GetNoneString(), this.GetAddWholeString());
            this.LinkList.Clear();
            foreach (LinkLabel.Link link in links)
            {
                this.LinkList.Add(link);
            }
        }
    }

    void IFlaggable.SetFlag(bool value)
    {
        if (this.isExclude)
        {
            this.filterSettings.TagSettings.Exclude.SetEnabled(value);
        }
        else
        {
            this.filterSettings.TagSettings.Include.SetEnabled(value);
        }
    }

    bool IFlaggable.GetFlag()
    {
        if (this.isExclude)
        {
            return this.filterSettings.TagSettings.Exclude.IsEnabled();
        }
        return this.filterSettings.TagSettings.Include.IsEnabled();
    }

    public override void OnLinkClicked(object sender)
    {
        FilterSettings.TagFilterSettings tagSettings = this.isExclude ? this.filterSettings.TagSettings.Exclude : this.filterSettings.TagSettings.Include;
        bool value = this.isExclude;
        Point mousePosition = Control.MousePosition;
        // Tag names are fetched again every time the dialog opens.
        using (PresetFilterSelectorForm filter = new PresetFilterSelectorForm(tagSettings, value, AppState.Resolve<ITagDatabaseService>().GetAll().Select<TagExt, string>(tag => tag.Name), StringResources.GetTsAllTags()))
        {
            filter.Location = mousePosition;
            if (filter.ShowDialog(this) == DialogResult.OK)
            {
                // Include mode also stores the all-selected flag; exclude mode only replaces its
                // item list and leaves its all flag as it was.
                if (!this.isExclude)
                {
                    tagSettings.SetAll(filter.IsAllSelected());
                    // The list is cleared before adding, so it ends up holding exactly the checked
                    // values.
                    tagSettings.GetItems().Clear();
                    tagSettings.GetItems().AddRange(filter.GetCheckedValues());
                }
                else
                {
                    tagSettings.GetItems().Clear();
                    tagSettings.GetItems().AddRange(filter.GetCheckedValues());
                }
                try
                {
                    // InLayout is reset in finally, so it returns to false even if rebuilding the
                    // links throws.
                    this.InLayout = true;
                    this.UpdateLinks();
                }
                finally
                {
                    this.InLayout = false;
                }
            }
        }
    }
}
