/*
 * Routes feedback from background work to the WinForms UI: status messages, progress start, report
 * and end, message boxes, exception reports and modal dialogs. Callers get the nested service from
 * GetUiFeedbackService. Its methods forward to private static helpers, which move the work onto
 * the UI thread through AppState, either with InvokeOnUi or queued with PostToUi. Status messages
 * go into a shared log capped at 2000 entries and are also raised through private static events,
 * which UI parts join with the Add/Remove listener methods. The taskbar button's progress mode is
 * switched on start and end, using the parent control given by SetTaskbarOwner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils.Taskbar;
using DevExpress.Utils.Taskbar.Core;
using DevExpress.XtraEditors;
using PriraTor;
using PriraTor.Common.Feedback;
using PriraTor.Common.Import;
using PriraTor.Common.License;
using PriraTor.Properties;
using PriraTor.ServiceModel;

internal static class UiFeedbackHost
{
    #region Fields

    /// <summary>
    /// A single instance is shared by every caller; it holds no state of its own and forwards
    /// everything to the static members of the host.
    /// </summary>
    private static readonly IUIFeedbackService ms_service = new UiFeedbackService();
    private static readonly TaskbarAssistant ms_taskBarAssitant = new TaskbarAssistant();

    /// <summary>
    /// Entries are added inside a PostToUi callback, so additions happen on the UI thread, and
    /// bound controls see changes through BindingList notifications.
    /// </summary>
    private static readonly BindingList<FeedbackMessage> ms_messageLog = new BindingList<FeedbackMessage>();

    #endregion

    #region Events and Delgates

    /// <summary>
    /// These delegates let a method re-enter itself on the UI thread through Control.Invoke with
    /// the same arguments.
    /// </summary>
    private delegate void ShowMessageDelegate(string message);

    private delegate void ShowExceptionDelegate(Exception ex);
    private delegate DialogResult ShowMessageBoxDelegate(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);

    #endregion

    /// <summary>
    /// Gives the taskbar assistant the form whose taskbar button shows the progress mode set in
    /// ms_asyncStartProgress and ms_asyncFinishProgress.
    /// </summary>
    public static void SetTaskbarOwner(MainForm mainForm)
    {
        ms_taskBarAssitant.ParentControl = mainForm;
    }

    public static BindingList<FeedbackMessage> GetFeedbackMessages()
    {
        return ms_messageLog;
    }

    public static void ClearFeedbackMessages()
    {
        ms_messageLog.Clear();
    }

    /// <summary>
    /// Writes one line per entry as type then text, each ended with CRLF; an empty log leaves the
    /// clipboard untouched.
    /// </summary>
    public static void CopyFeedbackToClipboard()
    {
        if (ms_messageLog.Any())
        {
            StringBuilder sb = new StringBuilder();
            foreach (FeedbackMessage fbm in ms_messageLog)
            {
                sb.Append(string.Format("{0} {1}", fbm.MessageType.ToString(), fbm.Msg));
                sb.Append("\r\n");
            }

            Clipboard.SetText(sb.ToString());
        }
    }

    /// <summary>
    /// These events are private, so listeners can only join or leave through the Add/Remove methods
    /// below; the helpers raise them from UI-thread callbacks.
    /// </summary>
    private static event EventHandler<LogEventArgs> UpdateStatusText;
    private static event EventHandler<ProgressEventArgs> UpdateProgress;
    private static event EventHandler<EventArgs> StartProgressChanged;
    private static event EventHandler<EventArgs> EndProgressChanged;

    public static void AddStatusMessageListener(EventHandler<LogEventArgs> handler)
    {
        UpdateStatusText += handler;
    }

    public static void RemoveStatusMessageListener(EventHandler<LogEventArgs> handler)
    {
        UpdateStatusText -= handler;
    }

    public static void AddProgressReportedListener(EventHandler<ProgressEventArgs> handler)
    {
        UpdateProgress += handler;
    }

    public static void RemoveProgressReportedListener(EventHandler<ProgressEventArgs> handler)
    {
        UpdateProgress -= handler;
    }

    public static void AddProgressStartedListener(EventHandler<EventArgs> handler)
    {
        StartProgressChanged += handler;
    }

    public static void RemoveProgressStartedListener(EventHandler<EventArgs> handler)
    {
        StartProgressChanged -= handler;
    }

    public static void AddProgressEndedListener(EventHandler<EventArgs> handler)
    {
        EndProgressChanged += handler;
    }

    public static void RemoveProgressEndedListener(EventHandler<EventArgs> handler)
    {
        EndProgressChanged -= handler;
    }

    /// <summary>
    /// Get the parent control as a windows forms control
    /// </summary>
    private static Control Parent
    {
        get
        {
            return AppState.MainForm;
        }
    }

    #region MessageBox wrapper functions

    /// <summary>
    /// Show a simple message box
    /// </summary>
    /// <param name="message"></param>
    internal static void ShowMessage(string message)
    {
        XtraMessageBox.Show(message);
    }

    internal static void ShowMessage(string message, string caption)
    {
        XtraMessageBox.Show(message, caption);
    }

    /// <summary>
    /// Off the UI thread, with a live parent, this method calls itself again on the parent's thread
    /// through Invoke and returns that result; otherwise it shows the box directly, owned by
    /// Parent.
    /// </summary>
    internal static DialogResult ShowMessageBox(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        if (Parent != null)
        {
            if (Parent != null && !Parent.IsDisposed && Parent.InvokeRequired)
            {
                return (DialogResult)Parent.Invoke(new ShowMessageBoxDelegate(ShowMessageBox), new object[]{message,
                    caption,
                buttons,
                icon});
            }
        }

        return XtraMessageBox.Show(Parent, message, caption, buttons, icon);
    }

    /// <summary>
    /// Returns true only when the user picks Yes.
    /// </summary>
    internal static bool ConfirmYesNo(Control parent)
    {
        return XtraMessageBox.Show(parent, StringResources.GetCoAreYouSure(), "TradingDiary Pro", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
    }


    /// <summary>
    /// Does nothing when there is no main form, it is disposed or it is in auto-start mode.
    /// Otherwise it moves itself to the UI thread and shows the report modally, owned by the first
    /// open form when one exists.
    /// </summary>
    internal static void ShowExceptionReport(Exception ex)
    {
        if (AppState.MainForm == null || AppState.MainForm.IsDisposed || AppState.MainForm.isAutoStart)
        {
            return;
        }

        if (Parent != null && !Parent.IsDisposed && Parent.InvokeRequired)
        {
            Parent.Invoke(new ShowExceptionDelegate(ShowExceptionReport), new object[] { ex });
            return;
        }

        using (ErrorReportForm dlg = new ErrorReportForm(ex, AppState.Resolve<ILicenseService>(), AppState.Resolve<IErrorReportingService>()))
        {
            if(Application.OpenForms.Count > 0)
            {
                dlg.ShowDialog(Application.OpenForms[0]);
            }
            else
            {
                dlg.ShowDialog();
            }
        }
    }

    /// <summary>
    /// Returns early in auto-start mode; off the UI thread it re-enters itself on the main form's
    /// thread.
    /// </summary>
    internal static void ShowMainFormMessage(string message)
    {
        if (AppState.MainForm.isAutoStart)
        {
            return;
        }

        if (Parent != null && !Parent.IsDisposed && Parent.InvokeRequired)
        {
            Control form = AppState.MainForm;
            /* Send to main thread */
            form.Invoke(new ShowMessageDelegate(ShowMainFormMessage), message);
            return;
        }
    }

    #endregion

    internal static IUIFeedbackService GetUiFeedbackService()
    {
        return ms_service;
    }

    /// <summary>
    /// Adapter that exposes the host through the feedback interfaces; every member delegates to the
    /// static helpers or to AppState.
    /// </summary>
    private class UiFeedbackService : IUIFeedbackService, IFeedbackService
    {
        #region IFeedbackService subset

        public void AddStatusText(string message, MessageType messageType, MessageCategory category)
        {
            ms_asyncUpdateStatus(this, message, messageType, category);
        }

        /// <summary>
        /// Same as the overload above, with MessageCategory.Default as the category.
        /// </summary>
        public void AddStatusText(string message, MessageType messageType)
        {
            ms_asyncUpdateStatus(this, message, messageType, MessageCategory.Default);
        }

        /// <summary>
        /// steps arrives as initTick and completeStep as finalTick in ProgressEventArgs.
        /// </summary>
        public void ReportProgress(string label, int steps, int completeStep)
        {
            ms_asyncUpdateProgress(this, label, steps, completeStep);
        }
        #endregion

        public void StartProgress()
        {
            ms_asyncStartProgress(this);
        }

        public void EndProgress()
        {
            ms_asyncFinishProgress(this);
        }

        public void ShowMessage(string message)
        {
            ShowMessageBox(message, StringResources.GetFsMessage(), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// The casts convert by numeric value, so the Ex enums must keep the same values as the
        /// WinForms MessageBoxButtons, MessageBoxIcon and DialogResult members.
        /// </summary>
        public DialogResultEx ShowMessage(string message, string caption, MessageBoxButtonsEx buttons, MessageBoxIconEx icon)
        {
            return (DialogResultEx)ShowMessageBox(message, caption, (MessageBoxButtons)buttons, (MessageBoxIcon)icon);
        }

        public void ShowExceptionMessage(Exception ex)
        {
            ShowExceptionReport(ex);
        }

        public DialogResult ShowDialog(CommonDialog dialog)
        {
            return AppState.ShowCommonDialog(dialog);
        }

        public DialogResult ShowForm(Form form)
        {
            return AppState.ShowFormDialog(form);
        }

        public System.Globalization.CultureInfo GetUICulture()
        {
            return Settings.Default.Language;
        }

        public DialogResultEx RequestAnswer(string message)
        {
            // The Yes/No result is cast to DialogResultEx by its numeric value.
            DialogResult result = ShowMessageBox(message, StringResources.GetFsQuestion(), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            return (DialogResultEx)result;
        }

        public AccountIDResult RequestAccountIDDiff(string broker, string accountId)
        {
            // res is written inside the lambda; the method returns whatever the dialog set by the
            // time InvokeOnUi returns, else this default.
            AccountIDResult res = AccountIDResult.OriginalAccount; // default return old account id
            // we need to prompt the user for an account - do it on the main UI
            AppState.InvokeOnUi(() =>
            {
                using (AccountIdDiffForm dlg = new AccountIdDiffForm(broker, accountId))
                {
                    dlg.ShowDialog();
                    res = dlg.FinalResult;
                }
            });

            return res;
        }

        public DialogResultEx RequestTransfersForm(List<ITransfer> transfers)
        {
            // Stays Cancel unless the dialog ran and set a result by the time InvokeOnUi returns.
            DialogResult ret = DialogResult.Cancel;
            AppState.InvokeOnUi(() =>
           {
               using (TransfersForm dlg = new TransfersForm(transfers))
               {
                   ret = dlg.ShowDialog();
               }
           });
            return (DialogResultEx)ret;
        }

        public void MarshallToUIThread(Action fn)
        {
            // marshall the method to the UI thread
            AppState.InvokeOnUi(() =>
            {
                fn();
            });
        }

        /// <summary>
        /// Unlike MarshallToUIThread, this hands fn straight to the InvokeOnUi overload that
        /// returns fn's result to the caller.
        /// </summary>
        public T MarhsallToUIThreadSync<T>(Func<T> fn)
        {
            return AppState.InvokeOnUi(fn);
        }

        public void ShowHelp(string path)
        {
            AppState.ShowHelpForForm(AppState.MainForm, path);
        }
    }

    #region Private Methods

    /// <summary>
    /// Listeners are told first, then the taskbar button switches to indeterminate progress.
    /// </summary>
    private static void ms_asyncStartProgress(object sender)
    {
        /* Send to main thread */
        AppState.InvokeOnUi(() =>
        {
            if (StartProgressChanged != null)
            {
                StartProgressChanged(sender, EventArgs.Empty);
            }

            ms_taskBarAssitant.ProgressMode = TaskbarButtonProgressMode.Indeterminate;
            ms_taskBarAssitant.Refresh();
        });
    }

    /// <summary>
    /// The reverse order of start: the taskbar button is reset first, then listeners are told
    /// progress has ended.
    /// </summary>
    private static void ms_asyncFinishProgress(object sender)
    {
        /* Send to main thread */
        AppState.InvokeOnUi(() =>
        {
            ms_taskBarAssitant.ProgressMode = TaskbarButtonProgressMode.NoProgress;
            ms_taskBarAssitant.Refresh();

            if (EndProgressChanged != null)
            {
                EndProgressChanged(sender, EventArgs.Empty);
            }
        });
    }

    /// <summary>
    /// Queued with PostToUi, unlike start and end, which use InvokeOnUi.
    /// </summary>
    private static void ms_asyncUpdateProgress(object sender, string label, int initTick, int finalTick)
    {
        AppState.PostToUi(() =>
        {
            if (UpdateProgress != null)
            {
                UpdateProgress(sender, new ProgressEventArgs(label, initTick, finalTick));
            }
        });
    }

    /// <summary>
    /// Debug messages go into the log only when VerboseLog is on, but listeners and SetMessageLevel
    /// still receive every message, debug included.
    /// </summary>
    private static void ms_asyncUpdateStatus(object sender, string message, MessageType type, MessageCategory category)
    {
        AppState.PostToUi(() =>
        {
            if ((type != MessageType.Debug) || AppState.Resolve<ISettingsService>().GeneralSettings.VerboseLog)
            {
                // After an add, the oldest entries are removed until 2000 remain; for example, a
                // 2001st entry drops index 0.
                ms_messageLog.Add(new FeedbackMessage(type, category, message));

                // limit the log size to about 2000 entries
                while (ms_messageLog.Count > 2000)
                {
                    ms_messageLog.RemoveAt(0);
                }
            }

            if (UpdateStatusText != null)
            {
                UpdateStatusText(sender, new LogEventArgs(message, type));
            }

            // Called for every message, after the log and the listeners, so the main form's
            // message level follows each type that arrives.
            AppState.MainForm.SetMessageLevel(type);
        });
    }

    #endregion
}
