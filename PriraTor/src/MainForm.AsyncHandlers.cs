// The five handlers that MainForm.Designer.cs wires, as source: the state machines of MainForm.BackgroundWork.cs (manage accounts, split, update check) and the handlers of MainForm.OptionsAndEquity.cs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using PriraTor.Framework.ModelExtension;

internal sealed partial class MainForm : XtraForm
{
    /// <summary>
    /// Snapshots each account's assigning method and rollover setting, shows the dialog, then
    /// collects accounts whose values changed; the user either repartitions them on a worker task
    /// or has the old values restored. Accounts-changed is raised in every case.
    /// </summary>
    private async void OnManageAccountsClick(object sender, ItemClickEventArgs e)
    {
        using (ManageAccountsForm dialog = AppState.Resolve<ManageAccountsForm>())
        {
            AccountChangeSet changeSet = new AccountChangeSet { Form = this, Accounts = new List<AccountExt>() };
            // Keyed by ID, so accounts created in the dialog are not in the snapshot and are
            // skipped below.
            var previous = this.accountDatabase.GetAll().ToDictionary(account => account.ID, account => new { account.AssigningMethod, account.RolloverFutures });
            dialog.ShowDialog();
            foreach (AccountExt account in this.accountDatabase.GetAll())
            {
                if (previous.ContainsKey(account.ID) && (previous[account.ID].AssigningMethod != account.AssigningMethod || previous[account.ID].RolloverFutures != account.RolloverFutures))
                    changeSet.Accounts.Add(account);
            }
            if (changeSet.Accounts.Count > 0)
            {
                if (XtraMessageBox.Show(this, StringResources.GetMfPositionAssignningMethodModified(), StringResources.GetMfPositionAssignment(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // StartNew runs the repartition on the thread pool; the await resumes on the
                    // UI thread before the change events are raised.
                    await Task.Factory.StartNew(new Action(changeSet.RepartitionAccounts));
                    this.updateService.RaiseInstrumentsChanged(null, null);
                    this.updateService.RaisePositionsChanged();
                }
                else
                {
                    // The dialog saves each property edit at once (ManageAccountsForm calls Update
                    // on every change), so the old values must be written back to the database,
                    // not only to the objects.
                    foreach (AccountExt account in changeSet.Accounts)
                    {
                        account.AssigningMethod = previous[account.ID].AssigningMethod;
                        account.RolloverFutures = previous[account.ID].RolloverFutures;
                        this.accountDatabase.Update(account);
                    }
                }
            }
            // Raised even with nothing repartitioned, since the dialog may have created, edited or
            // deleted accounts.
            this.updateService.RaiseAccountsChanged();
        }
    }

    private async void OnSplitPriceClick(object sender, ItemClickEventArgs e)
    {
        // The dialog comes from AppState and is disposed by the using block after the split has
        // finished.
        SplitWorker worker = new SplitWorker { Owner = this, Dialog = AppState.Resolve<SplitPriceForm>() };
        using (worker.Dialog)
        {
            if (worker.Dialog.ShowDialog() == DialogResult.OK)
            {
                // The split runs off the UI thread; events are raised after the await returns to
                // it.
                await Task.Factory.StartNew(new Action(worker.Split));
                this.updateService.RaiseInstrumentsChanged(null, null);
                this.updateService.RaiseTradesChanged();
            }
        }
    }

    private void OnSettingsClick(object sender, ItemClickEventArgs e)
    {
        HandleOptionsClick(sender, e);
    }

    private void OnGenerateTotalEquityClick(object sender, ItemClickEventArgs e)
    {
        HandleAccountItemClick(sender, e);
    }

    /// <summary>
    /// async void: the caller cannot observe exceptions, so every failure is caught here and shown
    /// to the user.
    /// </summary>
    private async void LoadDataAsync(bool manualCheck, bool silent)
    {
        // Message starts empty, so any text left in it after Check is reported as a connection
        // failure.
        UpdateCheckWorker worker = new UpdateCheckWorker { Request = new UpdateCheckRequest { Form = this, ManualCheck = manualCheck }, Message = "" };
        try
        {
            await Task.Factory.StartNew<string[]>(new Func<string[]>(worker.Check));
            // A null result ends the check with no message at all, even for a manual check.
            if (worker.Result == null)
                return;
            // The first element is used as the update file (empty means no update) and the second
            // as the details; Result must hold at least two.
            string updateFile = worker.Result[0];
            string details = worker.Result[1];
            if (worker.Message != "")
            {
                UiFeedbackHost.ShowMessageBox(StringResources.GetUsNotConnected(), StringResources.GetUsError(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else if (updateFile != string.Empty)
            {
                using (UpdateDialog dialog = new UpdateDialog(details))
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Quotes are stripped from the file path before it is wrapped in quotes,
                        // so it stays one argument even with spaces; the application restarts
                        // after the updater starts.
                        Process.Start(Application.StartupPath + "\\MelbeLio.Updater.exe", "\"" + updateFile.Replace("\"", string.Empty) + "\" \"" + Application.StartupPath + "\"");
                        AppState.InvokeOnUi(new Action(DelegateCache.Instance.RestartApplication));
                    }
                }
            }
            else if (!silent)
            {
                UiFeedbackHost.ShowMessageBox(StringResources.GetMfYouAreRunningTheLatest(), StringResources.GetMfNoUpdatesAvailable(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        catch (UriFormatException)
        {
            // A malformed address is reported the same way as no connection.
            UiFeedbackHost.ShowMessageBox(StringResources.GetUsNotConnected(), StringResources.GetUsError(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        catch (Exception ex)
        {
            UiFeedbackHost.ShowExceptionReport(ex);
        }
    }
}
