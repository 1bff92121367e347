/*
 * Marks a transfer as already processed for an account and direction. TransferID has only a
 * getter, so callers cannot reassign it through this interface.
 */
namespace PriraTor.ObjectModel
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
        HandledTransfer.Direction Dir { get; set; }

        /// <summary>
        /// The transfer id of the handled transfer.
        /// </summary>
        string TransferID { get; }
    }
}
