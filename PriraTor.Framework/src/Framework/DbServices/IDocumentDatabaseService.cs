/*
 * Stores binary documents attached to a trade or a split position and typed by DocumentType.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Framework.DbServices
{
    public interface IDocumentDatabaseService
    {
        /// <summary>
        /// General form in which both owner IDs are nullable; the ByTradeID and BySplitPositionID
        /// variants below take one required owner and no type.
        /// </summary>
        IDocument Create(byte[] content, long? tradeID, long? splitPositionID, DocumentType type);

        IDocument CreateByTradeID(byte[] content, long tradeID);
        IDocument CreateBySplitPositionID(byte[] content, long splitPositionID);

        IEnumerable<IDocument> GetAll();
        IEnumerable<IDocument> GetByTradeID(long tradeID);
        IEnumerable<IDocument> GetBySplitPositionID(long splitPositionID);
        IEnumerable<IDocument> GetByType(DocumentType type);

        void Update(IDocument document);

        IDocument Load(long id);
    }
}
