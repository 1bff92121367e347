/*
 * Passes document operations straight through to dv and holds no state of its own. A document
 * belongs to a trade, a split position, or both, as given by its nullable IDs and its
 * DocumentType. The reads return the sequences from dv unchanged.
 */
namespace PriraTor.Framework.DbServices
{
    using System;
    using System.Collections.Generic;
    using PriraTor.Database.Extensibility.Enums;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Services;

    public class DocumentDatabaseService : IDocumentDatabaseService
    {
        public IDocument CreateByTradeID(byte[] content, long tradeID)
        {
            return dv.ass(content, tradeID);
        }

        public IDocument CreateBySplitPositionID(byte[] content, long splitPositionID)
        {
            // Unlike CreateByTradeID, which goes through dv.ass, this path uses the general dv.ast
            // with no trade ID, the given split position ID and the type fixed to
            // DocumentType.Split.
            return dv.ast(content, new Nullable<Int64>(), new Nullable<Int64>(splitPositionID), DocumentType.Split);
        }

        public IDocument Create(byte[] content, Nullable<long> tradeID, Nullable<long> splitPositionID, DocumentType type)
        {
            return dv.ast(content, tradeID, splitPositionID, type);
        }

        public void Update(IDocument document)
        {
            DateTime date;
            // The date returned through the out parameter is dropped, so callers cannot get it
            // from Update.
            dv.asu(document.ID, document.Content, document.TradeID, out date, document.Type, document.SplitPositionID);
        }

        public IEnumerable<IDocument> GetByTradeID(long tradeID)
        {
            return dv.asy(tradeID);
        }

        public IEnumerable<IDocument> GetBySplitPositionID(long splitPositionID)
        {
            return dv.asz(splitPositionID);
        }

        public IEnumerable<IDocument> GetByType(DocumentType type)
        {
            return dv.ata(type);
        }

        public IEnumerable<IDocument> GetAll()
        {
            return dv.atb();
        }

        public IDocument Load(long id)
        {
            return dv.asv(id);
        }
    }
}
