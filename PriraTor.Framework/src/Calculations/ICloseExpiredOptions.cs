/*
 * Lists expired options as a bindable list and closes a given list of them, with optional UI
 * feedback.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace PriraTor.Calculations
{
    public interface ICloseExpiredOptions
    {
        void Close(IList<ExpiredOptions> expiredOptions, IUIFeedbackService feedbackService = null );
        BindingList<ExpiredOptions> GetExpiredOptions();
    }
}
