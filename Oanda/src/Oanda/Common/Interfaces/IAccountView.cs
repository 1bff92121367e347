/*
 * Exposes an account's fixed identity plus a settable import flag and last transaction ID.
 */
namespace Oanda.Common.Interfaces
{
    public interface IAccountView
    {
        string Currency { get; }

        long Id { get; }

        bool Import { get; set; }

        long LastTransactionID { get; set; }

        string Name { get; }
    }
}
