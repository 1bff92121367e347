/*
 * Records one dated equity value for an account, referenced by its numeric AccountID; Update
 * writes the snapshot and Delete removes it.
 */
using System;

using PriraTor.ObjectModel;
namespace PriraTor.Database.Extensibility.Model
{
    public interface IEquity : IEntityBase
    {
        /// <summary>
        /// Account Id (references to IEntity {Account}.ID)
        /// </summary>
        long AccountID { get; set; }

        /// <summary>
        /// Date of the equity
        /// </summary>
        DateTime Date { get; set; }

        /// <summary>
        /// Current equity value of the account.
        /// </summary>
        decimal Value { get; set; }

    }
}
