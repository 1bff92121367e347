/*
 * Describes a pending order on an account for an instrument: its price, order type, date, optional
 * expiration, and an optional link to an open trade or split position. Besides IEntityBase's
 * Update and Delete, it declares Reload, which reads the stored order back into the entity.
 */
using System;


using PriraTor.Common;

using PriraTor.ObjectModel;
namespace PriraTor.Database.Extensibility.Model
{
    public interface IOrder : IEntityBase
    { 
        /// <summary>
        /// Account Id (references to IEntity {Account}.ID)
        /// </summary>
        long AccountID { get; set; }

        /// <summary>
        /// The instrument id
        /// </summary>
        long InstrumentID { get; set; }

        /// <summary>
        /// The bound trade to the position
        /// </summary>
        long? BindOpenTradeID { set; get; }

        /// <summary>
        /// The bound split position if there is one
        /// </summary>
        long? BindSplitPositionID { set; get; }
        /// <summary>
        /// The {Open}-Date + {Open}-Time of the position
        /// </summary>
        DateTime Date { get; set; }

        /// <summary>
        /// The expiration date
        /// </summary>
        DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Reloads the order entity from the database.
        /// </summary>
        void Reload();
        /// <summary>
        /// The OrdrType type comes from PriraTor.Common, which the using directive at the top
        /// brings in.
        /// </summary>
        OrdrType OrderType { get; set; }

        /// <summary>
        /// The open price
        /// </summary>
        decimal Price { get; set; }
    }
}
