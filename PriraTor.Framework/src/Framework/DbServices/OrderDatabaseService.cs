/*
 * Passes order creation, updates, lookups, bulk inserts and deletes through to the static Order
 * entity. The class holds no state and converts nothing. Lookups return arrays. An order can be
 * tied to an open trade and to a split position, and lookups exist for each of those links.
 */
using System;
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Entities;
using PriraTor.Database.Extensibility.Skeletons;

namespace PriraTor.Framework.DbServices
{
    public class OrderDatabaseService : IOrderDatabaseService
    {
        #region ICreateOperationDatabaseService Members

        /// <summary>
        /// No split-position link is accepted here; it can only be set later through Update.
        /// </summary>
        public IOrder Create(decimal price, DateTime date, DateTime? expirationDate, long? bindOpenTradeID, OrdrType type, long instrumentID, long accountID)
        {
            return Order.Create(price, date, expirationDate, bindOpenTradeID, type, instrumentID, accountID);
        }

        #endregion

        #region IUpdateOperationDatabaseService Members

        public void Update(long id, decimal price, DateTime date, DateTime? expirationDate, long? bindOpenTradeID, OrdrType type, long instrumentID, long accountID, long? bindSplitPositionID)
        {
            Order.Update(id, price, date, expirationDate, bindOpenTradeID, type, instrumentID, accountID, bindSplitPositionID);
        }

        /// <summary>
        /// Copies every field of the entity, including BindSplitPositionID, so all stored values
        /// are replaced by whatever the entity holds.
        /// </summary>
        public void Update(IOrder entity)
        {
            Order.Update(entity.ID, entity.Price, entity.Date, entity.ExpirationDate, entity.BindOpenTradeID, entity.OrderType, entity.InstrumentID, entity.AccountID, entity.BindSplitPositionID);
        }

        #endregion

        #region IOrderDatabaseService Members

        public IOrder[] GetByInstrumentID(long instrumentID)
        {
            return Order.GetByInstrumentID(instrumentID);
        }

        /// <summary>
        /// The split-position ID is handed to Order's bind-adjust-position lookup.
        /// </summary>
        public IOrder[] GetByBindSplitPositionID(long bindSplitPositionID)
        {
            return Order.GetByBindAdjustPositionID(bindSplitPositionID);
        }

        public IOrder[] GetByPositionID(long positionID)
        {
            // The position ID is matched against each order's bound open trade, so this returns
            // the orders bound to that trade ID.
            return Order.GetByBindOpenTradeID(positionID);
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
            Order.CreateBulk(source);
        }

        #endregion

        #region IEntityDatabaseService Members

        public void Delete(IOrder entity)
        {
            // A null entity is ignored instead of being forwarded.
            if (entity != null)
                Order.Delete(entity);
        }

        #endregion
    }
}
