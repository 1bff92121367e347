/*
 * Wraps the static persistence methods of the Position object model behind
 * IPositionDatabaseService, converting each Position record it returns into a PositionExt through
 * the injected auto-mapper. Single records go through Map and lists through MapEnumerable. Writes
 * (Update, Delete, AssignOrder) pass PositionExt data back to the static Position methods. Delete
 * is the one method that also uses the trade service: it removes the position's trades before the
 * position itself. Apart from the two injected services, the class keeps no state.
 */
using System;
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ObjectModel;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.DbServices
{
    public class PositionDatabaseService : IPositionDatabaseService
    {

        /// <summary>
        /// Used only by Delete, to remove the trades that belong to a position, keyed by the
        /// position's ID.
        /// </summary>
        private readonly ITradeDatabaseService _TradeDatabaseService;
        /// <summary>
        /// Converts Position records into PositionExt for every method that returns positions.
        /// </summary>
        private readonly PriraTor.Framework.ServiceModel.IAutoMapperService _AutoMapper;

        /// <summary>
        /// Both services are stored without null checks. A null mapper fails only when a mapping
        /// method runs, and a null trade service fails only when Delete runs.
        /// </summary>
        public PositionDatabaseService(ITradeDatabaseService tradeDatabaseService, PriraTor.Framework.ServiceModel.IAutoMapperService autoMapperService)
        {
            this._TradeDatabaseService = tradeDatabaseService;
            this._AutoMapper = autoMapperService;
        }
        /// <summary>
        /// Forwards straight to Position.Assign, without mapping and without a return value.
        /// </summary>
        public void AssignOrder(PriraTor.Framework.ModelExtension.PositionExt position, PriraTor.Database.Extensibility.Model.IOrder order)
        {
            PriraTor.ObjectModel.Position.Assign(position, order);
        }

        /// <summary>
        /// The row is created by Position.Create. The caller gets the mapped PositionExt rather
        /// than the Position object that Create returned.
        /// </summary>
        public PriraTor.Framework.ModelExtension.PositionExt Create(long instrumentID, DateTime startDate, long accountID, PositionDirection longorShort, long openTradeID)
        {
            return this._AutoMapper.Map<PriraTor.ObjectModel.Position, PriraTor.Framework.ModelExtension.PositionExt>(PriraTor.ObjectModel.Position.Create(instrumentID, startDate, accountID, longorShort, openTradeID));
        }

        /// <summary>
        /// This overload and the InstrumentExt overload below both use only the instrument's ID.
        /// Passing a null instrument throws NullReferenceException before anything is deleted.
        /// </summary>
        public void DeleteByInstrument(PriraTor.ObjectModel.Instrument instrument)
        { PriraTor.ObjectModel.Position.DeleteByInstrument(instrument.ID); }

        /// <summary>
        /// A null entity is silently ignored. Otherwise the trades tied to entity.ID are deleted
        /// through the trade service first, and then the position record.
        /// </summary>
        public void Delete(PriraTor.Framework.ModelExtension.PositionExt entity)
        {
            if (entity != null)
            {
                this._TradeDatabaseService.DeletePTradesForAPosition(entity.ID);
                PriraTor.ObjectModel.Position.Delete(entity);
            }
        }

        public void DeleteByInstrument(PriraTor.Framework.ModelExtension.InstrumentExt instrument)
        {
            PriraTor.ObjectModel.Position.DeleteByInstrument(instrument.ID);
        }

        /// <summary>
        /// This and the list queries below share one pattern: the static query runs, and its result
        /// is passed whole to the mapper's MapEnumerable.
        /// </summary>
        public IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> GetAll()
        {
            return this._AutoMapper.MapEnumerable<PriraTor.ObjectModel.Position, PriraTor.Framework.ModelExtension.PositionExt>(PriraTor.ObjectModel.Position.GetAll());
        }

        public IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> GetAllPositionsAfterADate(DateTime date)
        {
            return this._AutoMapper.MapEnumerable<PriraTor.ObjectModel.Position, PriraTor.Framework.ModelExtension.PositionExt>(PriraTor.ObjectModel.Position.GetAllPositionsAfterADate(date));
        }

        /// <summary>
        /// Both startDate and endDate are forwarded, together with the symbol, to the static query
        /// of the same name.
        /// </summary>
        public IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> GetAllPositionsAfterDateForAnUnderlyingSymbol(System.DateTime startDate, System.DateTime endDate, string underlyingSymbol)
        {
            return this._AutoMapper.MapEnumerable<PriraTor.ObjectModel.Position, PriraTor.Framework.ModelExtension.PositionExt>(PriraTor.ObjectModel.Position.GetAllPositionsAfterDateForAnUnderlyingSymbol(startDate, endDate, underlyingSymbol));
        }

        public IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> GetAllStockAndOptionsPositions(long accountID)
        {
            return this._AutoMapper.MapEnumerable<PriraTor.ObjectModel.Position, PriraTor.Framework.ModelExtension.PositionExt>(PriraTor.ObjectModel.Position.GetAllStockAndOptionsPositions(accountID));
        }

        public IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> GetAllVirtualizedPositionsForAnAccount(long accountID)
        {
            return this._AutoMapper.MapEnumerable<PriraTor.ObjectModel.Position, PriraTor.Framework.ModelExtension.PositionExt>(PriraTor.ObjectModel.Position.GetAllVirtualizedPositionsForAnAccount(accountID));
        }

        public IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> GetByAccountID(long accountID)
        {
            return this._AutoMapper.MapEnumerable<PriraTor.ObjectModel.Position, PriraTor.Framework.ModelExtension.PositionExt>(PriraTor.ObjectModel.Position.GetByAccountID(accountID));
        }

        public IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> GetByComplexPositionID(long complexPositionID)
        {
            return this._AutoMapper.MapEnumerable<PriraTor.ObjectModel.Position, PriraTor.Framework.ModelExtension.PositionExt>(PriraTor.ObjectModel.Position.GetByComplexPositionID(complexPositionID));
        }

        public IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> GetByInstrumentID(long instrumentID)
        {
            return this._AutoMapper.MapEnumerable<PriraTor.ObjectModel.Position, PriraTor.Framework.ModelExtension.PositionExt>(PriraTor.ObjectModel.Position.GetByInstrumentID(instrumentID));
        }

        /// <summary>
        /// Returns the static count directly; no mapping is involved.
        /// </summary>
        public int GetCount()
        {
            return PriraTor.ObjectModel.Position.GetCount();
        }

        /// <summary>
        /// Despite the name, it returns a list of positions for the given account ID.
        /// </summary>
        public IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> GetFuturesAccountID(long accountID)
        {
            return this._AutoMapper.MapEnumerable<PriraTor.ObjectModel.Position, PriraTor.Framework.ModelExtension.PositionExt>(PriraTor.ObjectModel.Position.GetFuturesAccountID(accountID));
        }

        /// <summary>
        /// Whatever Position.Load returns for the id is handed to Map as it is.
        /// </summary>
        public PriraTor.Framework.ModelExtension.PositionExt Load(long id)
        {
            return this._AutoMapper.Map<PriraTor.ObjectModel.Position, PriraTor.Framework.ModelExtension.PositionExt>(PriraTor.ObjectModel.Position.Load(id));
        }

        /// <summary>
        /// Flattens the entity into the long positional argument list of Position.Update.
        /// LongOrShort is cast to int. entity.Instrument must not be null, because its ID is read.
        /// Many arguments share a type, so a swap in this order would still compile; keep the order
        /// in step with Position.Update.
        /// </summary>
        public void Update(PriraTor.Framework.ModelExtension.PositionExt entity)
        {
            PriraTor.ObjectModel.Position.Update(entity.ID, entity.StartDate, entity.EndDate, entity.Instrument.ID, (int)entity.LongOrShort, entity.Commission, entity.CommissionInBase, entity.Shares, entity.ActualShares, entity.LastTradeDate, entity.AverageOpenPrice, entity.AverageClosePrice, entity.Profit, entity.ProfitInBase, entity.InitialRisk, entity.InitialRiskPercent, entity.CurrentRisk, entity.CurrentRiskPercent, entity.MAE, entity.MFE, entity.MAETradeCcy, entity.MFETradeCcy, entity.Offset, entity.OffsetInBase, entity.Stop, entity.Target, entity.AccountID, entity.OpenTradeID, entity.Points, entity.RiskReward, entity.SpecialType, entity.NetPLToEquity, entity.SplitPositionID, entity.Flags);
        }
    }
}
