/*
 * Shows the account IDs of a filter as link text and opens AccountIdSelectorForm so the user can
 * edit them. SetFilterSettings and SetExclude choose whether every member works on the Include or
 * the Exclude list under AccountIDSettings. SetFilterSettings must be called before a click,
 * because OnLinkClicked reads the settings without a null check. When the dialog closes with OK,
 * OnLinkClicked replaces the chosen list's IDs and rebuilds the links. BuildSegments then maps the
 * IDs back to account names. IFlaggable reads and writes the chosen list's enabled state.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PriraTor.DomainModel;

internal sealed class AccountIdLinkLabel : CompositeLinkLabel, IFlaggable
{
    private FilterSettings filterSettings;
    private bool isIDExclude = false;

    /// <summary>
    /// Chooses whether BuildSegments looks up names among virtual or non-virtual accounts; the
    /// selector dialog offers only non-virtual ones.
    /// </summary>
    protected bool useVirtualAccounts = false;
    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.AllString = StringResources.GetFsAllAccounts();
        this.ResumeLayout(false);
    }

    public void SetFilterSettings(FilterSettings settings)
    {
        this.filterSettings = settings;
    }
    public bool IsExclude()
    {
        return this.isIDExclude;
    }
    public void SetExclude(bool excluded)
    {
        this.isIDExclude = excluded;
    }
    #region override

    public override void OnLinkClicked(object sender)
    {
        // The list that matches the mode; the dialog reads it to preset its checks.
        var f = isIDExclude ? filterSettings.AccountIDSettings.Exclude : filterSettings.AccountIDSettings.Include;
        // The cursor position is read before the dialog is built so that the dialog opens at the
        // click.
        Point pt = System.Windows.Forms.Control.MousePosition;
        using (var frm = new AccountIdSelectorForm(f, isIDExclude,
            AppState.Resolve<PriraTor.Database.Extensibility.Services.IAccountDatabaseService>()))
        {
            frm.Location = pt;
            // Cancel leaves the settings untouched.
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                if (!isIDExclude)
                {
                    // Include mode also stores the All flag. The IDs are replaced rather than
                    // merged, so accounts the user unchecked drop out.
                    f.SetAll(frm.IsAllAccountsSelected());
                    f.GetItems().Clear();
                    f.GetItems().AddRange(frm.GetSelectedAccountIds());
                }
                else
                {

                    // Exclude mode has no all-accounts entry, so only the IDs are replaced.
                    f.GetItems().Clear();
                    f.GetItems().AddRange(frm.GetSelectedAccountIds());

                }
                try
                {
                    // InLayout is cleared in finally, so an exception in UpdateLinks can't leave
                    // it set.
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

    /// <summary>
    /// Without settings, the base segments are used. Otherwise BuildText fills ids with Link
    /// objects and returns the plain text. The callback maps each ID to an account name and gives
    /// an empty string for an ID that matches no account.
    /// </summary>
    protected override void BuildSegments()
    {

        if (this.filterSettings == null)
        {
            base.BuildSegments();
            return;
        }

        var ids = new List<System.Windows.Forms.LinkLabel.Link>();
        var accountService = AppState.Resolve<PriraTor.Database.Extensibility.Services.IAccountDatabaseService>();
        var accounts = this.useVirtualAccounts ?
            accountService.GetAllVirtual() :
            accountService.GetAllNonVirtual();
        this.PlainText = CompositeLinkLabel.BuildText<long>(ids, this.EnumerateSegments(),
            isIDExclude ? filterSettings.AccountIDSettings.Exclude : filterSettings.AccountIDSettings.Include,
            this.GetAllString(), this.GetNoneString(), this.GetAddWholeString(), n =>
          {
              foreach (var account in accounts)
              {
                  if (account.ID == (long)n)
                      return account.Name;
              }
              return String.Empty;
          });

        // The list is cleared before refilling, so links from an earlier build don't remain.
        this.LinkList.Clear();
        foreach (var item in ids)
        {
            this.LinkList.Add(item);
        }
    }

    #endregion

    #region IFlaggable 成员

    /// <summary>
    /// Reads the enabled state of the list chosen by SetExclude; SetFlag writes the same list.
    /// </summary>
    bool IFlaggable.GetFlag()
    {
        if (isIDExclude)
            return this.filterSettings.AccountIDSettings.Exclude.IsEnabled();
        else
            return this.filterSettings.AccountIDSettings.Include.IsEnabled();
    }

    void IFlaggable.SetFlag(bool excluded)
    {
        if (isIDExclude)
            this.filterSettings.AccountIDSettings.Exclude.SetEnabled(excluded);
        else
            this.filterSettings.AccountIDSettings.Include.SetEnabled(excluded);
    }

    #endregion
}
