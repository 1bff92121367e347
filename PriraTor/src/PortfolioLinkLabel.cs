/*
 * Link label that shows and edits the portfolio part of a filter, working on either its Include or
 * its Exclude list depending on the exclude mode. A click opens a portfolio selector at the mouse
 * pointer, and on OK it writes the chosen account ids into that list and rebuilds the links.
 * BuildSegments turns the list into text and links, turning ids into account names through the
 * account database service. SetFilterSettings must be called before a click or either flag method,
 * because those read mappedFilter with no null check, while BuildSegments falls back to the base
 * layout when it is null.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Services;
using static PriraTor.DomainModel.FilterSettings;
using System.Windows.Forms;

internal sealed class PortfolioLinkLabel : CompositeLinkLabel, IFlaggable
{
    /// <summary>
    /// Every read and write of portfolio selections goes through this filter's PortfolioSettings.
    /// </summary>
    private PriraTor.DomainModel.FilterSettings mappedFilter;
    /// <summary>
    /// Chooses the Exclude list when true and the Include list when false, for the click handler,
    /// the segments and both flag methods.
    /// </summary>
    private bool exclude;
    public void SetFilterSettings(PriraTor.DomainModel.FilterSettings filter)
    {
        mappedFilter = filter;
    }

    public bool IsUsingExclude()
    {
        return exclude;
    }

    public void SetUseExclude(bool excludeMode)
    {
        exclude = excludeMode;
    }

    public override void OnLinkClicked(object owner)
    {
        PortfolioFilterSettings filter = exclude ?
                                            mappedFilter.PortfolioSettings.Exclude:
                                            mappedFilter.PortfolioSettings.Include;

        // Pointer position is taken before the form is built so the dialog opens where the user
        // clicked.
        System.Drawing.Point location = Cursor.Position;

        using (var frmGenericSelector = new PortfolioSelectorForm(filter, exclude, AppState.Resolve<IAccountDatabaseService>()))
        {
            frmGenericSelector.Location = location;
            if (frmGenericSelector.ShowDialog(this) == DialogResult.OK)
            {
                // Only include mode also sets the all flag from HasValidSelection, and exclude
                // mode just replaces the ids.
                if (!exclude)
                {
                    filter.SetAll(frmGenericSelector.HasValidSelection());
                    // Clear then AddRange replaces the earlier selection instead of merging with
                    // it.
                    filter.GetItems().Clear();
                    filter.GetItems().AddRange(frmGenericSelector.GetSelectedAccountIds());
                }
                else
                {
                    filter.GetItems().Clear();
                    filter.GetItems().AddRange(frmGenericSelector.GetSelectedAccountIds());
                }
                try
                {
                    // InLayout is raised while the links are rebuilt and reset in finally, so an
                    // exception in UpdateLinks still clears it.
                    InLayout = true;
                    this.UpdateLinks();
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
        if (mappedFilter == null)
        {
            base.BuildSegments();
            return;
        }


        List<LinkLabel.Link> tmpLinks = new List<LinkLabel.Link>();
        // Accounts are fetched once per build, so the name lookup below scans this array instead
        // of calling the service for each id.
        PriraTor.Framework.ModelExtension.AccountExt[] accountList = AppState.Resolve<IAccountDatabaseService>().GetAllVirtual();

        PlainText = BuildText<long>(tmpLinks, EnumerateSegments(),
            exclude ? mappedFilter.PortfolioSettings.Exclude : mappedFilter.PortfolioSettings.Include,
            GetAllString(), GetNoneString(), GetAddWholeString(), (id) =>
            {
                // Linear search by ID, and an id with no matching account, such as a deleted one,
                // shows as an empty string.
                foreach (PriraTor.Framework.ModelExtension.AccountExt account in accountList)
                {
                    if (account.ID == (long)id)
                        return account.Name;
                }
                return string.Empty;
            });

        // Links are collected into tmpLinks first and only then copied into LinkList.
        LinkList.Clear();
        foreach (var link in tmpLinks) LinkList.Add(link);
    }

    /// <summary>
    /// Returns the enabled state of whichever list the exclude mode selects.
    /// </summary>
    bool IFlaggable.GetFlag()
    {
        if (exclude == true)
            return mappedFilter.PortfolioSettings.Exclude.IsEnabled();
        else
            return mappedFilter.PortfolioSettings.Include.IsEnabled();
    }

    /// <summary>
    /// Sets the enabled state of the list for the current mode only and leaves the other list
    /// untouched.
    /// </summary>
    void IFlaggable.SetFlag(bool is_all_checked)
    {
        if (exclude == true)
            mappedFilter.PortfolioSettings.Exclude.SetEnabled(is_all_checked);
        else
            mappedFilter.PortfolioSettings.Include.SetEnabled(is_all_checked);
    }

    /// <summary>
    /// Sets the all-accounts caption from the string resources between SuspendLayout and
    /// ResumeLayout.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        AllString = StringResources.GetFsAllAccounts();
        this.ResumeLayout(false);
    }  
}
