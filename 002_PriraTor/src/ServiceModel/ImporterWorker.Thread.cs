/*
 * The part of ImporterWorker that the worker thread runs: the plugin reads its statements for the clicked button,
 * and each statement is added to its account (asking about a differing account ID when the settings say so).
 */
using System;
using PriraTor.Common.Feedback;
using PriraTor.Framework;

namespace PriraTor.ServiceModel
{
    public partial class ImporterWorker
    {
        private void WorkerThread()
        {
            try
            {
                var statements = ImportPlugin.DoImport(Context, (PriraTor.Plugin.Import.ImportButton)ImportButton);
                if (statements == null)
                    return;

                var accountIDResult = AccountIDResult.None;
                foreach (var statement in statements)
                {
                    var targetAccount = Account;
                    if (settingsService.GeneralSettings.AskForAccountIDDif)
                        DetermineAccountID(ref accountIDResult, statement, ref targetAccount);
                    AddStatement(targetAccount, statement, false);
                }
                Context.FeedbackService.AddStatusText(SR.IW_ImportFinished, MessageType.Info);
            }
            catch (Exception ex)
            {
                Context.FeedbackService.AddStatusText(SR.IS_ImportFailed + " " + ex.Message, MessageType.Error);
            }
        }
    }
}
