/*
 * Exposes document storage behind IDocumentDatabaseService by handing each call to a static member
 * of the Document class. The service keeps no state, so every create, update, lookup and load goes
 * straight to Document. The split-position create and the whole-entity update are the only members
 * that reshape their arguments before forwarding them.
 */
using System;
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
  public class DocumentDatabaseService : IDocumentDatabaseService
  {
    public IDocument CreateByTradeID(byte[] content, long tradeID)
    {
      return Document.CreateByTradeID(content, tradeID);
    }

    public IDocument CreateBySplitPositionID(byte[] content, long splitPositionID)
    {
      // Unlike CreateByTradeID, which has its own Document entry point, this passes a null trade
      // ID and fixes the type to DocumentType.SplitPosition.
      return Document.Create(content, null, splitPositionID, DocumentType.SplitPosition);
    }

    public IDocument Create(byte[] content, long? tradeID, long? splitPositionID, DocumentType type)
    {
      return Document.Create(content, tradeID, splitPositionID, type);
    }

    public void Update(IDocument document)
    {
      // Document.Update demands an out value for the modification time; it is received here and
      // discarded, so the caller's document object is not given the new time.
      DateTime lastModified; 

      // Document.Update takes Type before SplitPositionID, the reverse of the order Create uses.
      Document.Update(document.ID, document.Content, document.TradeID, out lastModified, document.Type, document.SplitPositionID);
    }

    public IEnumerable<IDocument> GetByTradeID(long tradeID)
    {
      return Document.GetByTradeID(tradeID);
    }

    public IEnumerable<IDocument> GetBySplitPositionID(long splitPositionID)
    {
      return Document.GetBySplitPositionID(splitPositionID);
    }

    public IEnumerable<IDocument> GetByType(DocumentType type)
    {
      return Document.GetByType(type);
    }

    public IEnumerable<IDocument> GetAll()
    {
      return Document.GetAll();
    }

    public IDocument Load(long id)
    {
      return Document.Load(id);
    }
  }
}
