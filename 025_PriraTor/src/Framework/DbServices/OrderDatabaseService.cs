/*
 * Forwards order persistence for IOrderDatabaseService to static Order members. Orders are read by
 * instrument, split position, position, account or all at once, and are created singly or in bulk
 * from skeletons. An order is bound either to an open trade or to a split position.
 */
using System;
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
  public class OrderDatabaseService : IOrderDatabaseService
  {
    public IOrder Create(decimal price, DateTime date, DateTime? expirationDate, long? bindOpenTradeID, OrdrType type, long instrumentID, long accountID)
    {
      // Create takes no split-position binding, so an order that needs one must be created and
      // then passed to Update with bindSplitPositionID set.
      return Order.Create(price, date, expirationDate, bindOpenTradeID, type, instrumentID, accountID);
    }

    public void Update(long id, decimal price, DateTime date, DateTime? expirationDate, long? bindOpenTradeID, OrdrType type, long instrumentID, long accountID, long? bindSplitPositionID)
    {
      Order.Update(id, price, date, expirationDate, bindOpenTradeID, type, instrumentID, accountID, bindSplitPositionID);
    }

    public void Update(IOrder entity)
    {
      // The entity's OrderType property supplies the type argument; all nine fields are written
      // back.
      Order.Update(entity.ID, entity.Price, entity.Date, entity.ExpirationDate, entity.BindOpenTradeID, entity.OrderType, entity.InstrumentID, entity.AccountID,entity.BindSplitPositionID);
    }

    public IOrder[] GetByInstrumentID(long instrumentID)
    {
      return Order.GetByInstrumentID(instrumentID);
    }

    public IOrder[] GetByBindSplitPositionID(long bindSplitPositionID)
    {
      return Order.GetByBindSplitPositionID(bindSplitPositionID);
    }

    public IOrder[] GetByPositionID(long positionID)
    {
      return Order.GetByPositionID(positionID);
    }

    public IOrder[] GetAll()
    {
      return Order.GetAll();
    }

    public IOrder[] GetByAccountID(long accountID)
    {
      return Order.GetByAccountID(accountID);
    }


    public void CreateBulk(IEnumerable<OrderSkeleton> source)
    {
      // Skeletons are forwarded as one batch to Order.CreateBulk rather than created one at a
      // time.
      Order.CreateBulk(source);
    }

    public void Delete(IOrder entity)
    {
      // A null entity is ignored; otherwise the whole order object, not just its ID, goes to
      // Order.Delete.
      if(entity!=null)
        Order.Delete(entity);
    }
  }
}
