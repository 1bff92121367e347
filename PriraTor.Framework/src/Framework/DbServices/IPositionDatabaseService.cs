/*
 * Position repository contract built on IEntityDatabaseServiceExt<PositionExt>. It creates
 * positions from an opening trade and lists them by account, instrument, complex position, date or
 * asset group. It also assigns orders to positions and counts them.
 */
using System;
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public interface IPositionDatabaseService : IEntityDatabaseServiceExt<PositionExt>
    {
        PositionExt Create(
            long instrumentID,
            DateTime startDate,
            long accountID,
            Common.PositionDirection longorShort,
            long openTradeID);
        
        PositionExt Load(long id);
        
        /// <summary>
        /// Takes an ObjectModel Instrument rather than an InstrumentExt or an ID.
        /// </summary>
        void DeleteByInstrument(Instrument instrument);

        IEnumerable<PositionExt> GetAll();
        IEnumerable<PositionExt> GetByInstrumentID(long instrumentID);
        IEnumerable<PositionExt> GetByComplexPositionID(long complexPositionID);
        IEnumerable<PositionExt> GetAllVirtualizedPositionsForAnAccount(long accountID);
        IEnumerable<PositionExt> GetAllPositionsAfterADate(DateTime date);
        /// <summary>
        /// Despite the name, takes both a start and an end date.
        /// </summary>
        IEnumerable<PositionExt> GetAllPositionsAfterDateForAnUnderlyingSymbol(DateTime startDate, DateTime endDate, string underlyingSymbol);
        IEnumerable<PositionExt> GetAllStockAndOptionsPositions(long accountID);
        IEnumerable<PositionExt> GetByAccountID(long accountID);
        IEnumerable<PositionExt> GetFuturesAccountID(long accountID);

        /// <summary>
        /// Pairs an existing order with a position; both objects are passed whole, not by ID.
        /// </summary>
        void AssignOrder(PositionExt position, IOrder order);
        
        int GetCount();
    }
}
