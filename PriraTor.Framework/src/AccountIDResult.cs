/*
 * Answers to an account ID mismatch prompt, as returned by RequestAccountIDDiff; Ignore is zero.
 */
namespace PriraTor
{
    public enum AccountIDResult
    {
        Ignore,
        None,
        Update,
        CreateNewAccount,
        CreateNewForAll,
        Deactivate = Ignore, OriginalAccount = None, CorrectID = Update, NewAccount = CreateNewAccount, Global = CreateNewForAll,
    }
}
