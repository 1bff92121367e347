/*
 * Describes a stored attachment: raw byte content, a creation time, an optional modification time,
 * and an optional link to a trade or a split position. CreatedOn, ModifiedOn and Type have only
 * getters, so through this interface callers cannot change them.
 */
using System;

using PriraTor.ObjectModel;
using PriraTor.Database.Extensibility.Enums;
namespace PriraTor.Database.Extensibility.Model
{
    public interface IDocument : IEntityBase
    {
        /// <summary>
        /// The content of the document
        /// </summary>
        byte[] Content { get; set; }

        /// <summary>
        /// Created on date
        /// </summary>
        DateTime CreatedOn { get; }

        /// <summary>
        /// Modified on
        /// </summary>
        DateTime? ModifiedOn { get; }

        /// <summary>
        /// The position the document is bound to.
        /// </summary>
        long? SplitPositionID { get; set; }

        /// <summary>
        /// The trade the document is bound to.
        /// </summary>
        long? TradeID { get; set; }

        /// <summary>
        /// The type of the document (trade, position, other).
        /// </summary>
        DocumentType Type { get; }
    }
}
