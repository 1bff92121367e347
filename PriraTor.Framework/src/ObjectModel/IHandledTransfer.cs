/*
 * Marks a transfer as already processed for an account and direction. TransferID has only a
 * getter, so callers cannot reassign it through this interface.
 */
using PriraTor.ObjectModel;
using PriraTor.Database.Extensibility.Enums;
namespace PriraTor.Database.Extensibility.Model
{
    public interface IHandledTransfer : IEntityBase
    {
        /// <summary>
        /// The account id
        /// </summary>
        long AccountID { get; set; }

        /// <summary>
        /// The direction of the transfer
        /// </summary>
        TransferDirection Dir { get; set; }

        /// <summary>
        /// The transfer id of the handled transfer.
        /// </summary>
        string TransferID { get; }
    }
}
