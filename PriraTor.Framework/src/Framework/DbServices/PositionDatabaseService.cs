/*
 * Stores and loads trading positions by turning stored _Position records into PositionExt domain
 * objects through the injected AutoMapper service. Single records go through Map, and sequences go
 * through MapEnumerable. Writes travel the other way: Update breaks a PositionExt into its
 * separate fields for _Position.Update. Deleting one position first removes its trades through the
 * trade database service. Only then is the position record itself removed.
 */
using System;
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Entities;
using PriraTor.Common.Data;
using PriraTor.ObjectModel;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.DbServices
{
    public class PositionDatabaseService : IPositionDatabaseService, IEntityDatabaseServiceExt<PositionExt>
    {
        /// <summary>
        /// Used only by Delete, to remove the trades of a position before the position itself.
        /// </summary>
        private readonly ITradeDatabaseService _tradeDatabaseService;
        /// <summary>
        /// Maps every _Position result to PositionExt, so callers never see the stored record type.
        /// </summary>
        private readonly IAutoMapperService _autoMapper;

        public PositionDatabaseService(ITradeDatabaseService tradeDatabaseService, IAutoMapperService autoMapperService)
        {
            this._tradeDatabaseService = tradeDatabaseService;
            this._autoMapper = autoMapperService;
        }

        public void AssignOrder(PositionExt position, IOrder order)
        {
            _Position.AssignOrder(position, order);
        }

        #region ICreateOperationDatabaseService Members

        /// <summary>
        /// The record is created first and the new _Position is then mapped, so the PositionExt
        /// that is returned reflects what was stored.
        /// </summary>
        public PositionExt Create(long instrumentID, DateTime startDate, long accountID, PositionDirection longorShort, long openTradeID)
        {
            return _autoMapper.Map<_Position, PositionExt>(_Position.Create(instrumentID, startDate, accountID, longorShort, openTradeID));
        }

        #endregion

        #region IEntityDatabaseService Members

        /// <summary>
        /// A null entity is ignored.
        /// </summary>
        public void Delete(PositionExt entity)
        {
            if (entity != null)
            {
                // Trades are removed before the position, so none are left pointing at a position
                // ID that no longer exists.
                _tradeDatabaseService.DeletePTradesForAPosition(entity.ID);
                _Position.Delete(entity);
            }
        }

        public void DeleteByInstrument(Instrument instrument)
        {
            // Only _Position.DeleteByInstrument runs here; the trade service is not called on this
            // path.
            _Position.DeleteByInstrument(instrument);
        }

        public IEnumerable<PositionExt> GetAll()
        {
            return _autoMapper.MapEnumerable<_Position, PositionExt>(_Position.GetAll());
        }

        public IEnumerable<PositionExt> GetAllPositionsAfterADate(DateTime date)
        {
            return _autoMapper.MapEnumerable<_Position, PositionExt>(_Position.GetAllPositionsAfterADate(date));
        }

        public IEnumerable<PositionExt> GetAllPositionsAfterDateForAnUnderlyingSymbol(DateTime startDate, DateTime endDate, string underlyingSymbol)
        {
            return _autoMapper.MapEnumerable<_Position, PositionExt>(_Position.GetAllPositionsAfterDateForAnUnderlyingSymbol(startDate, endDate, underlyingSymbol));
        }

        public IEnumerable<PositionExt> GetAllStockAndOptionsPositions(long accountID)
        {
            return _autoMapper.MapEnumerable<_Position, PositionExt>(_Position.GetAllStockAndOptionsPositions(accountID));            
        }

        public IEnumerable<PositionExt> GetAllVirtualizedPositionsForAnAccount(long accountID)
        {
            return _autoMapper.MapEnumerable<_Position, PositionExt>(_Position.GetAllVirtualizedPositionsForAnAccount(accountID));            
        }

        #endregion

        #region IGetByAccountDatabaseService Members

        public IEnumerable<PositionExt> GetByAccountID(long accountID)
        {
            return _autoMapper.MapEnumerable<_Position, PositionExt>(_Position.GetByAccountID(accountID));
        }

        #endregion

        public IEnumerable<PositionExt> GetByComplexPositionID(long complexPositionID)
        {
            return _autoMapper.MapEnumerable<_Position, PositionExt>(_Position.GetByComplexPositionID(complexPositionID));
        }

        #region IGetByInstrumentDatabaseService Members

        public IEnumerable<PositionExt> GetByInstrumentID(long instrumentID)
        {
            return _autoMapper.MapEnumerable<_Position, PositionExt>(_Position.GetByInstrumentID(instrumentID));
        }

        #endregion

        /// <summary>
        /// Returns the count directly, with no records loaded or mapped.
        /// </summary>
        public int GetCount()
        {
            return _Position.GetCount();
        }

        public IEnumerable<PositionExt> GetFuturesAccountID(long accountID)
        {
            return _autoMapper.MapEnumerable<_Position, PositionExt>(_Position.GetFuturesAccountID(accountID));
        }

        public PositionExt Load(long id)
        {
            return _autoMapper.Map<_Position, PositionExt>(_Position.Load(id));
        }

        #region IUpdateOperationDatabaseService Members

        public void Update(PositionExt entity)
        {
            // Every stored column is rewritten from the entity, so a field left unset on the
            // entity is written as-is. Instrument must be non-null because its ID is read.
            // LongOrShort is passed as its integer value.
            _Position.Update(entity.ID, entity.StartDate, entity.EndDate, entity.Instrument.ID, (int)entity.LongOrShort, entity.Commission, entity.CommissionInBase, entity.Shares, entity.ActualShares, entity.LastTradeDate, entity.AverageOpenPrice, entity.AverageClosePrice, entity.Profit, entity.ProfitInBase, entity.InitialRisk, entity.InitialRiskPercent, entity.CurrentRisk, entity.CurrentRiskPercent, entity.MAE, entity.MFE, entity.MAETradeCcy, entity.MFETradeCcy, entity.Offset, entity.OffsetInBase, entity.Stop, entity.Target, entity.AccountID, entity.OpenTradeID, entity.Points, entity.RiskReward, entity.SpecialType, entity.NetPLToEquity, entity.SplitPositionID, entity.Flags);
        }

        #endregion
    }
}
