/*
 * Handles the options dialog and per-account equity generation for the main form.
 * HandleOptionsClick snapshots the five non-base-currency P&L calculation methods, the format
 * culture and the font delta. It then shows the settings dialog, saves, and reacts to each change:
 * it resets the culture, offers to repartition positions in the background (or restores the old
 * methods), or asks for a restart. HandleAccountItemClick runs equity generation for the account
 * stored in the clicked item's Tag on a background task. The nested classes carry state for such
 * background work: an error message, a batch of accounts to repartition with progress feedback,
 * and an update-check request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using PriraTor;
using PriraTor.Configuration.AppSettings;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;

internal sealed partial class MainForm : XtraForm
{
    private async void HandleOptionsClick(object sender, ItemClickEventArgs e)
    {
        // These values are read before the dialog opens so they can be compared with the edited
        // settings afterwards, and written back if the user declines the rebuild.
        ProfitCalculationOfNonBaseCurrency.CalculationMethod stockMethod = this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Stock;
        ProfitCalculationOfNonBaseCurrency.CalculationMethod futureMethod = this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Future;
        ProfitCalculationOfNonBaseCurrency.CalculationMethod optionMethod = this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Option;
        ProfitCalculationOfNonBaseCurrency.CalculationMethod forexMethod = this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Forex;
        ProfitCalculationOfNonBaseCurrency.CalculationMethod cfdMethod = this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.CFD;
        CultureInfo formatCulture = ((LookAndFeelSettings)this.SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).FormatCulture;
        float fontDelta = AppState.FontDelta;
        using (SettingsForm dialog = this.container.Resolve<SettingsForm>())
        {
            dialog.ShowDialog(this);
            // Settings are saved whatever ShowDialog returns, before any comparison with the
            // snapshot.
            this.SettingsService.Save();
            // The cultures are compared by reference, so any new CultureInfo instance triggers a
            // reset, even one with the same name.
            if ((object)((LookAndFeelSettings)this.SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).FormatCulture != (object)formatCulture)
            {
                AppState.ResetCulture();
            }
            this.updateService.RaiseSettingsChanged();
            // The user is asked only when at least one trade exists and any of the five methods
            // changed; with no trades, the new methods are kept without a prompt.
            if (this.tradeDatabase.GetCount() > 0 && (stockMethod != this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Stock || futureMethod != this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Future || optionMethod != this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Option || forexMethod != this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Forex || cfdMethod != this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.CFD))
            {
                if (XtraMessageBox.Show(this, StringResources.GetMfProfitCalculationChanged(), StringResources.GetMfRebuildPositions(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Repartitioning runs on a thread-pool task, and the await resumes on the UI
                    // thread before the change events are raised.
                    await Task.Factory.StartNew(new Action(this.RepartitionPositions));
                    this.updateService.RaiseInstrumentsChanged(null, null);
                    this.updateService.RaisePositionsChanged();
                }
                else
                {
                    // Declining restores the snapshotted methods and saves them again, so the
                    // stored settings match the unrebuilt positions.
                    this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Stock = stockMethod;
                    this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Future = futureMethod;
                    this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Option = optionMethod;
                    this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.Forex = forexMethod;
                    this.SettingsService.GeneralSettings.PLCalcOfNonBasecurrency.CFD = cfdMethod;
                    this.SettingsService.Save();
                }
            }
            // A changed font delta is handled after the P&L logic and only leads to a restart
            // prompt.
            if (fontDelta != AppState.FontDelta)
            {
                AppState.AskRestart();
            }
        }
    }

    private async void HandleAccountItemClick(object sender, ItemClickEventArgs e)
    {
        EquityGenerationContext context = new EquityGenerationContext();
        context.ClickArgs = e;
        context.Owner = this;
        // A Tag that is not an AccountExt gives null, and the click then does nothing.
        context.Account = context.ClickArgs.Item.Tag as AccountExt;
        if (context.Account != null)
        {
            await Task.Factory.StartNew(new Action(context.GenerateTotalEquity));
            // This runs after the awaited generation completes, back on the UI thread.
            context.ClickArgs.Item.Enabled = true;
            AppState.SelectionServiceRX.Reset();
        }
    }

    private sealed class ErrorMessageHolder
    {
        public string Message;

        /// <summary>
        /// Shows the stored message with the generation-failed caption.
        /// </summary>
        internal void Notify()
        {
            UiFeedbackHost.ShowMessage(this.Message, StringResources.GetTgGenerationFailed());
        }
    }

    private sealed class AccountChangeSet
    {
        public List<AccountExt> Accounts;

        public MainForm Form;

        /// <summary>
        /// An exception skips the remaining accounts; it is reported instead of propagated.
        /// </summary>
        internal void RepartitionAccounts()
        {
            try
            {
                // Progress starts before the first account, and the finally block ends it even
                // when an account throws.
                IUIFeedbackService feedback = UiFeedbackHost.GetUiFeedbackService();
                feedback.StartProgress();
                try
                {
                    foreach (AccountExt account in this.Accounts)
                    {
                        // The service is resolved from the form's container once per account.
                        this.Form.container.Resolve<IPositionAssignmentService>().RepartitionPositionsAllByAccount(account, true);
                    }
                }
                finally
                {
                    feedback.EndProgress();
                }
            }
            catch (Exception ex)
            {
                // The exception is caught after progress has already ended.
                UiFeedbackHost.ShowExceptionReport(ex);
            }
        }
    }

    private sealed class UpdateCheckRequest
    {
        public MainForm Form;

        public bool ManualCheck;
    }
}
