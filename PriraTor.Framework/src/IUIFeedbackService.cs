/*
 * UI-facing feedback service that adds three prompts: a choice on an account ID mismatch, an
 * answer to a free question, and a transfers form.
 */
using System.Collections.Generic;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.ServiceModel;

namespace PriraTor
{
    public interface IUIFeedbackService : IFeedbackService
    {
        AccountIDResult RequestAccountIDDiff(string currentAccountID, string statementAccountID);

        DialogResultEx RequestAnswer(string question);
        DialogResultEx RequestTransfersForm(List<PriraTor.Common.Import.ITransfer> transfer);
    }
}
