namespace PriraTor.Common.Feedback
{
    /// <summary>The answer a user gave to a message shown through IFeedbackService.</summary>
    public enum DialogResultEx
    {
        None, OK, Cancel, Abort, Retry, Ignore, Yes, No
    }

    /// <summary>The buttons of a message shown through IFeedbackService.</summary>
    public enum MessageBoxButtonsEx
    {
        OK = 0, Ok = OK, OKCancel, AbortRetryIgnore, YesNoCancel, YesNo, RetryCancel, AbortRetyClosePrimaryButton
    }

    /// <summary>The icon of a message shown through IFeedbackService.</summary>
    public enum MessageBoxIconEx
    {
        None = 0, Hand = 16, Error = Hand, Question = 32, Exclamation = 48, Warning = Exclamation, Asterisk = 64, Information = Asterisk
    }
}
