/*
 * Runs the main form's longer jobs and the UI steps around them: screen captures, repartitioning
 * positions, license validation at startup, update checks, stock splits, instrument merges,
 * complex-position creation, account management and total-equity generation. Small worker classes
 * hold what a background task needs. Most of them catch their own exceptions and pass them to
 * UiFeedbackHost.ShowExceptionReport. The structs implementing IAsyncStateMachine drive the
 * asynchronous flows by hand: MoveNext starts a task, parks itself with AwaitUnsafeOnCompleted if
 * the task is still running, and is re-entered with State 0 to continue after the await. UI work
 * from background threads goes through AppState.InvokeOnUi, and after data changes the matching
 * updateService events are raised.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using DevExpress.XtraEditors;
using PriraTor.Calculations;
using PriraTor.Common.Feedback;
using PriraTor.Common.License;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.DomainModel;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;

internal sealed partial class MainForm : XtraForm
{
    private void OnCaptureFullScreen()
    {
        screenCapture.CaptureFullScreen();
        // The sound is played only after the capture call has returned.
        PlayCaptureSound();
    }

    private void OnCaptureRegion()
    {
        screenCapture.CaptureRegionManual();
        // As with the full-screen capture, the sound waits until CaptureRegionManual returns.
        PlayCaptureSound();
    }

    /// <summary>
    /// Resolves IPositionAssignmentService from the container and calls
    /// RepartitionPositionsAll(true) between StartProgress and EndProgress.
    /// </summary>
    private void RepartitionPositions()
    {
        try
        {
            // EndProgress is reached even if repartitioning throws; the exception then goes to the
            // report.
            IFeedbackService feedback = UiFeedbackHost.GetUiFeedbackService();
            feedback.StartProgress();
            try
            {
                container.Resolve<IPositionAssignmentService>().RepartitionPositionsAll(true);
            }
            finally
            {
                feedback.EndProgress();
            }
        }
        catch (Exception ex)
        {
            // Failures while getting the feedback service or resolving the assignment service land
            // here as well.
            UiFeedbackHost.ShowExceptionReport(ex);
        }
    }

    /// <summary>
    /// The object parameter is never read. The method shows the re-validating status on the UI
    /// thread, validates the license until no further pass is asked for, then hides the progress
    /// bar and starts loading data.
    /// </summary>
    private void RunLicenseCheck(object state)
    {
        try
        {
            AppState.InvokeOnUi(new Action(ShowLoadedState));
            // Only a newly registered trial sets this flag again, so the new license state is
            // validated once more. Every other state leaves the loop after one pass.
            bool validating = true;
            while (validating)
            {
                validating = false;
                licenseService.Validate();
                LicensingState licensingState = licenseService.CurrentLicensingState;
                switch (licensingState)
                {
                    // Licensed and Trial need no action, so the loop ends and loading continues.
                    case LicensingState.Licensed:
                    case LicensingState.Trial:
                        break;
                    case LicensingState.Invalid:
                        AppState.ShowAction(AppState.StartupStep.InvalidLicense);
                        break;
                    case LicensingState.Expired:
                        // An expired license with a non-empty LastValidInstall shows the
                        // expiration dialog on the UI thread, which can start that install.
                        // Without one, only the LicenseExpired startup step is shown.
                        if (licenseService.LastValidInstall != string.Empty)
                        {
                            AppState.InvokeOnUi(new Action(ShowExpirationDialog));
                        }
                        else
                        {
                            AppState.ShowAction(AppState.StartupStep.LicenseExpired);
                        }
                        break;
                    case LicensingState.NotRegistered:
                    case LicensingState.TrialNotStarted:
                        // While the wizard is running, && short-circuits and no question is asked.
                        // A Yes answer registers a trial and sends the loop back to validate
                        // again.
                        if (!AppState.WizardIsRunning && UiFeedbackHost.ShowMessageBox(StringResources.GetMfRegisterTrial(), StringResources.GetMfTdpLicense(), MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.Yes)
                        {
                            licenseService.RegisterTrial();
                            validating = true;
                        }
                        break;
                }
            }
            // This runs later on the UI thread. The dispose check keeps the controls from being
            // touched if the form closed while validation was running.
            AppState.InvokeOnUi(new Action(() =>
            {
                if (!IsDisposed && !Disposing)
                {
                    statusItem.Caption = AppState.GetLicenseStatusText();
                    marqueeRepository.Stopped = true;
                    progressEditItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    LoadDataAsync(false, true);
                }
            }));
        }
        catch (Exception ex)
        {
            UiFeedbackHost.ShowExceptionReport(ex);
        }
    }

    /// <summary>
    /// Turns on the marquee progress bar and the re-validating caption. RunLicenseCheck undoes
    /// these three settings once validation ends.
    /// </summary>
    private void ShowLoadedState()
    {
        progressEditItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
        marqueeRepository.Stopped = false;
        statusItem.Caption = StringResources.GetReValidatingLicense();
    }

    /// <summary>
    /// OK opens the prices page. Yes starts the process at LastValidInstall. Any other result does
    /// nothing. The dialog is disposed on every path.
    /// </summary>
    private void ShowExpirationDialog()
    {
        using (ExpirationDialog dialog = new ExpirationDialog(licenseService.ExpirationDate))
        {
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                AppState.OpenPricesPage();
                return;
            }
            if (result == DialogResult.Yes)
            {
                Process.Start(licenseService.LastValidInstall);
            }
        }
    }

    /// <summary>
    /// Carries a name for predicate use. Matches compares FilterSettings.Name with == on string,
    /// which is ordinal and case-sensitive. It returns true when both are null.
    /// </summary>
    private sealed class NameFilterMatcher
    {
        public string SearchName;

        internal bool Matches(FilterSettings settings)
        {
            return settings.Name == SearchName;
        }
    }

    /// <summary>
    /// Same pattern as NameFilterMatcher, comparing a plugin's ID by ordinal string equality.
    /// </summary>
    private sealed class PluginIdMatcher
    {
        public string PluginId;

        internal bool Matches(HistoricalDataPluginView plugin)
        {
            return plugin.ID == PluginId;
        }
    }

    /// <summary>
    /// Merges the Source's source instrument into its target through instrumentMaintenance. The
    /// instruments-changed and trades-changed events are raised only if the merge returns without
    /// throwing; a failure shows the exception report and skips both events.
    /// </summary>
    private sealed class MergeRefresher
    {
        public MergeSource Source;

        public MainForm Owner;

        internal void MergeAndNotify()
        {
            try
            {
                Owner.instrumentMaintenance.Merge(Source.GetSource(), Source.GetTarget(), true);
                Owner.updateService.RaiseInstrumentsChanged(null, null);
                Owner.updateService.RaiseTradesChanged();
            }
            catch (Exception ex)
            {
                UiFeedbackHost.ShowExceptionReport(ex);
            }
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct UpdateCheckStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// 0 means suspended at the await and -2 means finished. The starter has to set a value
        /// other than 0 before the first MoveNext, because any other value makes MoveNext begin a
        /// fresh check.
        /// </summary>
        public int State;

        /// <summary>
        /// An async-void builder: nothing is returned for callers to await, so the outcome shows
        /// only through the dialogs below.
        /// </summary>
        public AsyncVoidMethodBuilder Builder;

        public MainForm Owner;

        public bool ManualCheck;

        private UpdateCheckWorker Worker;

        /// <summary>
        /// Silent suppresses only the "already up to date" message. Connection errors and offered
        /// updates are still shown.
        /// </summary>
        public bool Silent;

        private TaskAwaiter<string[]> Awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            MainForm owner = Owner;
            UpdateCheckRequest context = null;
            try
            {
                // The request is built only on first entry. On re-entry the Worker field already
                // holds it.
                if (state != 0)
                {
                    context = new UpdateCheckRequest();
                    context.Form = Owner;
                    context.ManualCheck = ManualCheck;
                }
                try
                {
                    TaskAwaiter<string[]> awaiter;
                    if (state != 0)
                    {
                        Worker = new UpdateCheckWorker();
                        Worker.Request = context;
                        // Message starts empty because a non-empty value after the check is read
                        // as a connection problem. Check fills it through its out parameter.
                        Worker.Message = "";
                        Worker.Result = null;
                        awaiter = Task.Factory.StartNew<string[]>(new Func<string[]>(Worker.Check)).GetAwaiter();
                        // A task that has already finished falls straight through to GetResult
                        // without suspending.
                        if (!awaiter.IsCompleted)
                        {
                            state = 0;
                            State = 0;
                            Awaiter = awaiter;
                            // State is recorded as 0 before suspending, so the next MoveNext takes
                            // the resume branch instead of starting a second check.
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = Awaiter;
                        Awaiter = default(TaskAwaiter<string[]>);
                        state = -1;
                        State = -1;
                    }
                    // GetResult rethrows anything thrown inside Check. A UriFormatException shows
                    // the not-connected message; any other exception shows the report.
                    awaiter.GetResult();
                    // A null Result ends the check silently, even for a manual check. Otherwise
                    // element 0 is the update file and element 1 the details text.
                    if (Worker.Result != null)
                    {
                        string updateFile = Worker.Result[0];
                        string details = Worker.Result[1];
                        // A non-empty Message wins over any file returned with it.
                        if (Worker.Message != "")
                        {
                            UiFeedbackHost.ShowMessageBox(StringResources.GetUsNotConnected(), StringResources.GetUsError(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else if (updateFile != string.Empty)
                        {
                            using (UpdateDialog dialog = new UpdateDialog(details))
                            {
                                if (dialog.ShowDialog(owner) == DialogResult.OK)
                                {
                                    // Quotes are removed from the file path before it is wrapped
                                    // in quotes. The updater therefore gets exactly two quoted
                                    // arguments: the update file and the startup folder.
                                    Process.Start(Application.StartupPath + "\\MelbeLio.Updater.exe", "\"" + updateFile.Replace("\"", string.Empty) + "\" \"" + Application.StartupPath + "\"");
                                    // The restart delegate is created on first use and kept in
                                    // DelegateCache.RestartAction. It closes the database, saves
                                    // settings and exits, so the updater can run alone.
                                    AppState.InvokeOnUi(DelegateCache.RestartAction ?? (DelegateCache.RestartAction = new Action(DelegateCache.Instance.RestartApplication)));
                                }
                            }
                        }
                        else if (!Silent)
                        {
                            UiFeedbackHost.ShowMessageBox(StringResources.GetMfYouAreRunningTheLatest(), StringResources.GetMfNoUpdatesAvailable(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    // This is skipped when an exception jumps to the handlers below. The field is
                    // then left set until the struct is discarded.
                    Worker = null;
                }
                catch (UriFormatException)
                {
                    UiFeedbackHost.ShowMessageBox(StringResources.GetUsNotConnected(), StringResources.GetUsError(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                catch (Exception ex)
                {
                    UiFeedbackHost.ShowExceptionReport(ex);
                }
            }
            catch (Exception ex)
            {
                // Reached only by exceptions escaping the inner handlers, such as one thrown while
                // showing a message box. The async-void builder then raises it on the captured
                // synchronization context.
                State = -2;
                Builder.SetException(ex);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Keeps a bar item, its link and its click handler together behind get/set pairs. There is no
    /// other logic.
    /// </summary>
    private sealed class MenuEntry
    {
        private DevExpress.XtraBars.BarItem Item;

        private DevExpress.XtraBars.BarItemLink Link;

        private DevExpress.XtraBars.ItemClickEventHandler ClickHandler;

        public DevExpress.XtraBars.BarItem GetItem()
        {
            return Item;
        }

        public void SetItem(DevExpress.XtraBars.BarItem item)
        {
            Item = item;
        }

        public DevExpress.XtraBars.BarItemLink GetLink()
        {
            return Link;
        }

        public void SetLink(DevExpress.XtraBars.BarItemLink link)
        {
            Link = link;
        }

        public DevExpress.XtraBars.ItemClickEventHandler GetClickHandler()
        {
            return ClickHandler;
        }

        public void SetClickHandler(DevExpress.XtraBars.ItemClickEventHandler handler)
        {
            ClickHandler = handler;
        }
    }

    /// <summary>
    /// Meant as a callback taking an unused state object. It builds complex positions from the
    /// helpers of the Batch form, then raises instruments-changed and positions-changed, in that
    /// order, only if creation succeeded.
    /// </summary>
    private sealed class ComplexPositionsWorker
    {
        public OptionsStrategyAssignXtraForm Batch;

        public MainForm Owner;

        internal void RunComplexPositions(object state)
        {
            try
            {
                AppState.Resolve<IStrategyAssigner>().CreateComplexPositions(Batch.GetPositionHelpers());
                Owner.updateService.RaiseInstrumentsChanged(null, null);
                Owner.updateService.RaisePositionsChanged();
            }
            catch (Exception ex)
            {
                UiFeedbackHost.ShowExceptionReport(ex);
            }
        }
    }

    /// <summary>
    /// Shows the split dialog on the calling thread. Only on OK does it run SplitWorker.Split as a
    /// task and raise instruments-changed and trades-changed afterwards. Cancel ends with no
    /// events.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct SplitStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncVoidMethodBuilder Builder;

        public MainForm Owner;

        private SplitWorker Worker;

        private TaskAwaiter Awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            MainForm owner = Owner;
            try
            {
                if (state != 0)
                {
                    Worker = new SplitWorker();
                    Worker.Owner = owner;
                    Worker.Dialog = AppState.Resolve<SplitPriceForm>();
                }
                try
                {
                    // On re-entry state is 0, so || short-circuits and the dialog is not shown a
                    // second time.
                    if (state == 0 || Worker.Dialog.ShowDialog() == DialogResult.OK)
                    {
                        TaskAwaiter awaiter;
                        if (state != 0)
                        {
                            awaiter = Task.Factory.StartNew(new Action(Worker.Split)).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                state = 0;
                                State = 0;
                                Awaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            awaiter = Awaiter;
                            Awaiter = default(TaskAwaiter);
                            state = -1;
                            State = -1;
                        }
                        awaiter.GetResult();
                        // Split catches its own exceptions, so these events are raised after the
                        // task even when the split itself failed.
                        owner.updateService.RaiseInstrumentsChanged(null, null);
                        owner.updateService.RaiseTradesChanged();
                    }
                }
                finally
                {
                    // While suspended, state is 0 and the dialog is kept, because the running
                    // Split still reads its selections. On resumption or on an unsuspended path
                    // state is below 0, and the dialog is disposed then.
                    if (state < 0 && Worker.Dialog != null)
                    {
                        Worker.Dialog.Dispose();
                    }
                }
                Worker = null;
            }
            catch (Exception ex)
            {
                State = -2;
                Builder.SetException(ex);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Reads the instrument, date and from/to values from the dialog, records a split event for
    /// them, applies it through instrumentMaintenance, then clears the quote feed's historical data
    /// for that instrument. Each step runs only if the previous one did not throw.
    /// </summary>
    private sealed class SplitWorker
    {
        public SplitPriceForm Dialog;

        public MainForm Owner;

        internal void Split()
        {
            try
            {
                ISplitEvent splitEvent = Owner.splitEventDatabase.CreateSplitEvent(Dialog.GetSelectedInstrument().ID, Dialog.GetSelectedDate(), Dialog.GetFromValue(), Dialog.GetToValue());
                Owner.instrumentMaintenance.Split(splitEvent);
                Owner.quoteFeed.ClearHistoricalData(Dialog.GetSelectedInstrument());
            }
            catch (Exception ex)
            {
                UiFeedbackHost.ShowExceptionReport(ex);
            }
        }
    }

    /// <summary>
    /// Disables the clicked bar item on the UI thread, generates total equity for Account, then
    /// raises equity-changed. The item is not re-enabled here.
    /// </summary>
    private sealed class EquityGenerationContext
    {
        public DevExpress.XtraBars.ItemClickEventArgs ClickArgs;

        public AccountExt Account;

        public MainForm Owner;

        public Action CachedDelegate;

        internal void GenerateTotalEquity()
        {
            try
            {
                // The delegate is created on the first call and reused from CachedDelegate
                // afterwards.
                Action disableItem = CachedDelegate;
                if (disableItem == null)
                {
                    disableItem = new Action(DisableItem);
                    CachedDelegate = disableItem;
                }
                AppState.InvokeOnUi(disableItem);
                AppState.Resolve<ITotalEquityGenerator>().Generate(Account);
                Owner.updateService.RaiseEquityChanged();
            }
            catch (TotalEquityGenerator.TEGException ex)
            {
                // Only two TEGException types get a message. Any other type leaves Message empty,
                // yet Notify is still invoked on the UI thread.
                ErrorMessageHolder holder = new ErrorMessageHolder();
                holder.Message = string.Empty;
                if (ex.ExType == TotalEquityGenerator.TEGException.ExceptionType.ResultTotalEquityIsNaN)
                {
                    holder.Message = StringResources.GetTgInitialDepositFirst();
                }
                else if (ex.ExType == TotalEquityGenerator.TEGException.ExceptionType.PreviousDayIsNaN)
                {
                    holder.Message = StringResources.GetTgInitialDepositEarlier();
                }
                AppState.InvokeOnUi(new Action(holder.Notify));
            }
            catch (Exception ex)
            {
                UiFeedbackHost.ShowExceptionReport(ex);
            }
        }

        internal void DisableItem()
        {
            ClickArgs.Item.Enabled = false;
        }
    }

    /// <summary>
    /// Runs on a task. The result is kept in Result and also returned, and Message is written
    /// through the out parameter. Exceptions are not caught here; they reach the awaiter in
    /// UpdateCheckStateMachine.
    /// </summary>
    private sealed class UpdateCheckWorker
    {
        public string[] Result;

        public string Message;

        public UpdateCheckRequest Request;

        internal string[] Check()
        {
            string[] result = Request.Form.licenseService.CheckForUpdates(Request.ManualCheck, out Message);
            Result = result;
            return result;
        }
    }

    /// <summary>
    /// Shows the account manager and detects accounts whose assigning method or futures rollover
    /// changed. It then either repartitions on a task, or restores the old values when the user
    /// declines. Accounts-changed is raised at the end of every completed path.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct ManageAccountsStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncVoidMethodBuilder Builder;

        public MainForm Owner;

        private ManageAccountsForm Dialog;

        private TaskAwaiter Awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            MainForm owner = Owner;
            try
            {
                if (state != 0)
                {
                    Dialog = AppState.Resolve<ManageAccountsForm>();
                }
                try
                {
                    TaskAwaiter awaiter = default(TaskAwaiter);
                    // true when resuming, because reaching state 0 means a repartition task was
                    // started.
                    bool repartitioning = state == 0;
                    if (state != 0)
                    {
                        AccountChangeSet changeSet = new AccountChangeSet();
                        changeSet.Form = owner;
                        changeSet.Accounts = new List<AccountExt>();
                        // A snapshot taken before the dialog opens. Each account's method and
                        // rollover flag are keyed by the account object.
                        Dictionary<AccountExt, ForexPositionSortingMethod> methods = new Dictionary<AccountExt, ForexPositionSortingMethod>();
                        Dictionary<AccountExt, bool> rollovers = new Dictionary<AccountExt, bool>();
                        foreach (AccountExt account in owner.accountDatabase.GetAll())
                        {
                            methods[account] = account.AssigningMethod;
                            rollovers[account] = account.RolloverFutures;
                        }
                        Dialog.ShowDialog();
                        foreach (AccountExt account in owner.accountDatabase.GetAll())
                        {
                            foreach (AccountExt previous in methods.Keys)
                            {
                                // Matching is by ID, so the result does not depend on GetAll
                                // returning the same objects before and after the dialog. Example:
                                // account 7 with method A before and B after is added; an account
                                // deleted in the dialog is never compared.
                                if (previous.ID == account.ID && (methods[previous] != account.AssigningMethod || rollovers[previous] != account.RolloverFutures))
                                {
                                    changeSet.Accounts.Add(account);
                                }
                            }
                        }
                        if (changeSet.Accounts.Count > 0)
                        {
                            // Yes repartitions the changed accounts on a task. No writes the
                            // snapshot values back and saves each changed account.
                            if (XtraMessageBox.Show(owner, StringResources.GetMfPositionAssignningMethodModified(), StringResources.GetMfPositionAssignment(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                awaiter = Task.Factory.StartNew(new Action(changeSet.RepartitionAccounts)).GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    state = 0;
                                    State = 0;
                                    Awaiter = awaiter;
                                    Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                    return;
                                }
                                // A task that finished at once still needs GetResult and the
                                // position events below.
                                repartitioning = true;
                            }
                            else
                            {
                                foreach (AccountExt account in changeSet.Accounts)
                                {
                                    foreach (AccountExt previous in methods.Keys)
                                    {
                                        if (previous.ID == account.ID)
                                        {
                                            account.AssigningMethod = methods[previous];
                                            account.RolloverFutures = rollovers[previous];
                                        }
                                    }
                                    owner.accountDatabase.Update(account);
                                }
                            }
                        }
                    }
                    else
                    {
                        awaiter = Awaiter;
                        Awaiter = default(TaskAwaiter);
                        state = -1;
                        State = -1;
                    }
                    // GetResult is called only when a task was started. Otherwise awaiter is still
                    // the default value.
                    if (repartitioning)
                    {
                        awaiter.GetResult();
                        owner.updateService.RaiseInstrumentsChanged(null, null);
                        owner.updateService.RaisePositionsChanged();
                    }
                    owner.updateService.RaiseAccountsChanged();
                }
                finally
                {
                    // Same rule as the split flow: the dialog is disposed only when the machine is
                    // not suspended.
                    if (state < 0 && Dialog != null)
                    {
                        Dialog.Dispose();
                    }
                }
                Dialog = null;
            }
            catch (Exception ex)
            {
                State = -2;
                Builder.SetException(ex);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Static fields hold delegates created once and then reused. Instance gives the instance
    /// methods below a target.
    /// </summary>
    [Serializable]
    private sealed class DelegateCache
    {
        public static Func<HistoricalDataPluginView, string> PluginIdSelector;

        public static Func<AccountExt, bool> AccountPredicate;

        public static Func<AccountExt, bool> NonVirtualPredicate;

        public static Action RestartAction;

        public static Func<TagExt, string> TagNameSelector;

        public static readonly DelegateCache Instance = new DelegateCache();

        internal string SelectPluginId(HistoricalDataPluginView plugin)
        {
            return plugin.ID;
        }

        internal bool IsNotVirtual(AccountExt account)
        {
            return !account.Virtual;
        }

        /// <summary>
        /// Order matters: the database is closed and settings are saved before Application.Exit
        /// ends the message loops.
        /// </summary>
        internal void RestartApplication()
        {
            AppState.CloseDatabase();
            PriraTor.Properties.Settings.Default.Save();
            Application.Exit();
        }
    }

    /// <summary>
    /// Pairs an account with an integer index through get/set pairs, with no other logic.
    /// </summary>
    private sealed class AccountSlot
    {
        private AccountExt Account;

        private int Index;

        public AccountExt GetAccount()
        {
            return Account;
        }

        public void SetAccount(AccountExt account)
        {
            Account = account;
        }

        public int GetIndex()
        {
            return Index;
        }

        public void SetIndex(int index)
        {
            Index = index;
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private partial struct OptionsStateMachine
    {
        public int State;

        public AsyncVoidMethodBuilder Builder;

        public MainForm Form;

        private float Delay;

        private SettingsForm Context;

        private TaskAwaiter Awaiter;
    }
}
