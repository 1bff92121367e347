using System;
using PriraTor.Common.Feedback;
using PriraTor.Framework;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.ServiceModel
{
    public partial class ImporterWorker {

      /// <summary>
      /// Runs on the thread created by Initialize. The plugin reads its statements for the clicked
      /// button, and each statement is added to its account, asking about a differing account ID
      /// when the settings say so. The progress ends in any case, which makes the main window
      /// refresh.
      /// </summary>
      private void WorkerThread() {
        Context.FeedbackService.StartProgress();
        try {
          var statements = ImportPlugin.DoImport(Context, (PriraTor.Plugin.Import.ImportButton)ImportButton);
          if (statements == null)
            return;

          var accountIDResult = AccountIDResult.None;
          foreach (var statement in statements) {
            var targetAccount = Account;
            if (settingsService.GeneralSettings.AskForAccountIDDif)
              DetermineAccountID(ref accountIDResult, statement, ref targetAccount);
            // The journal stores commissions negative, whatever sign the statement gives them.
            AddStatement(targetAccount, statement, true);
          }
          Context.FeedbackService.AddStatusText(SR.IW_ImportFinished, MessageType.Info);
        } catch (Exception ex) {
          Context.FeedbackService.AddStatusText(SR.IS_ImportFailed + " " + ex.Message, MessageType.Error);
        } finally {
          Context.FeedbackService.EndProgress();
        }
      }

      /// <summary>
      /// Ends AddStatement: positions are built from the new trades and the bindings moved onto
      /// them.
      /// </summary>
      private void AssignPositions(AccountExt account, PriraTor.Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
        positionAssignmentService.RepartitionPositionsAllByAccount(account, false);
        UpdateLastAssigned(account);
        UpdateCashTransactionBindings();
        UpdateSplitBindings(statement, cache);
        UpdateOrderBindings(account);
        AssignStrategies(statement, cache, account);
      }
    }
}
