/*
 * Marks objects that expose the ID of their account.
 */
namespace PriraTor.View
{
    public interface ISupportsAccountID
    {
        long AccountID { get; }
    }
}
