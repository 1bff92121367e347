/*
 * Order storage contract; orders carry a price, dates, a type, an instrument, an account and
 * optional bindings to an open trade or a split position.
 */
using System;
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Framework.DbServices
{
    public interface IOrderDatabaseService
    {
        /// <summary>
        /// Create has no bindSplitPositionID, so that binding can only be set through Update;
        /// expirationDate and bindOpenTradeID may be null.
        /// </summary>
        IOrder Create(decimal price, DateTime date, DateTime? expirationDate, long? bindOpenTradeID, OrdrType type, long instrumentID, long accountID);
        void CreateBulk(IEnumerable<OrderSkeleton> source);

        IOrder[] GetAll();

        IOrder[] GetByAccountID(long accountID);
        IOrder[] GetByBindSplitPositionID(long bindSplitPositionID);
        IOrder[] GetByInstrumentID(long instrumentID);
        IOrder[] GetByPositionID(long positionID); 

        void Update(
            long id,
            decimal price,
            DateTime date,
            DateTime? expirationDate,
            long? bindOpenTradeID,
            OrdrType type,
            long instrumentID,
            long accountID,
            long? bindSplitPositionID);
        void Update(IOrder entity);
        void Delete(IOrder entity);
    }
}
