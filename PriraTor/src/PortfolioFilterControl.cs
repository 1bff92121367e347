/*
 * Shows the account part of a trade filter as clickable links and lets the user edit it in a
 * picker dialog. SetFilterSettings is expected before a click, a rebuild or a flag access.
 * SetExcludeMode chooses whether the include half or the exclude half of the account settings is
 * shown and edited. A click opens the dialog at the mouse pointer, copies the chosen account ids
 * back on OK and raises the filter-changed event. RebuildLinks renders that same half as link
 * text, turning each stored id into an account name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PriraTor.DomainModel;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;

internal sealed class PortfolioFilterControl : FilterLinkControlBase, IFlagToggle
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
        // The half is chosen once here, so the dialog reads from and writes back to the side that
        // excludeMode selected.
        FilterSettings.PortfolioFilterSettings settings = excludeMode ? filterSettings.PortfolioSettings.Exclude : filterSettings.PortfolioSettings.Include;
        Point location = Control.MousePosition;

        PortfolioFilterDialog dialog = new PortfolioFilterDialog(settings, excludeMode, ServiceLocator.Resolve<IAccountDatabaseService>());
        try
        {
            dialog.Location = location;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // Only the include side takes the dialog's all-accounts choice. The exclude side
                // keeps its all state and has just its id list replaced.
                if (!excludeMode)
                {
                    settings.SetAll(dialog.IsAllSelected());
                    settings.GetValues().Clear();
                    settings.GetValues().AddRange(dialog.GetSelectedAccountIds());
                }
                else
                {
                    settings.GetValues().Clear();
                    settings.GetValues().AddRange(dialog.GetSelectedAccountIds());
                }

                // notifyingChange is true only while filter-changed listeners run, and the finally
                // resets it even if a handler throws.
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
        finally
        {
            // The dialog is disposed whether the user confirmed, cancelled or the handler threw.
            dialog.Dispose();
        }
    }

    protected override void RebuildLinks()
    {
        AccountNameLookup lookup = new AccountNameLookup();
        if (filterSettings == null)
        {
            base.RebuildLinks();
            return;
        }

        List<LinkLabel.Link> links = new List<LinkLabel.Link>();
        // The account list is fetched again on every rebuild and reaches BuildLinks through the
        // lookup, which maps each stored id to a display name.
        lookup.accounts = ServiceLocator.Resolve<IAccountDatabaseService>().GetAllVirtual();
        linkText = FilterLinkControlBase.BuildLinks<long>(links, GetCaption(), excludeMode ? filterSettings.PortfolioSettings.Exclude : filterSettings.PortfolioSettings.Include, GetAllText(), GetNoneText(), GetSeparator(), new Func<object, object>(lookup.FindAccountName));
        linkItems.Clear();
        foreach (LinkLabel.Link link in links)
        {
            linkItems.Add(link);
        }
    }

    /// <summary>
    /// Both flag accessors follow excludeMode, so changing the mode also changes which side's flag
    /// is read and written.
    /// </summary>
    bool IFlagToggle.GetFlag()
    {
        if (excludeMode)
        {
            return filterSettings.PortfolioSettings.Exclude.GetFlag();
        }

        return filterSettings.PortfolioSettings.Include.GetFlag();
    }

    void IFlagToggle.SetFlag(bool value)
    {
        if (excludeMode)
        {
            filterSettings.PortfolioSettings.Exclude.SetFlag(value);
            return;
        }

        filterSettings.PortfolioSettings.Include.SetFlag(value);
    }

    private void InitializeComponent()
    {
        this.SuspendLayout();
        AllString = UiStrings.GetAccountsAllText();
        this.ResumeLayout(false);
    }

    private sealed class AccountNameLookup
    {
        public AccountExt[] accounts;

        /// <summary>
        /// Linear search over the fetched accounts. An id that is not in the list yields an empty
        /// name instead of an error.
        /// </summary>
        internal object FindAccountName(object id)
        {
            foreach (AccountExt account in accounts)
            {
                if (account.ID == (long)id)
                {
                    return account.Name;
                }
            }

            return string.Empty;
        }
    }
}
