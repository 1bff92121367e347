/*
 * Stores price bars per instrument and bar size. It supports single and bulk inserts and queries
 * by bar size, by date range and by daily or intraday bars, plus the latest price. It also copies
 * history between instruments and cleans up daily bars.
 */
using System;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Database.Extensibility.Model;
using System.Collections.Generic;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.DbServices
{ 
    public interface IPriceHistoryDatabaseService
    {
        void Delete(long instrumentID);

        /// <summary>
        /// Price arguments run open, close, min, max, volume rather than open-high-low-close order,
        /// and each may be null.
        /// </summary>
        IDbPriceHistory Add(InstrumentExt instrument, DateTime date, BarSize barSize, decimal? open, decimal? close, decimal? min, decimal? max, decimal? volume);
        
        IDbPriceHistory[] GetByInstrumentID(long instrumentID);
        IDbPriceHistory[] GetByInstrumentIDAndBarSize(long instrumentID, BarSize barSize);

        IDbPriceHistory[] GetByInstrumentIDDailyBarsOnly(long instrumentID);

        IDbPriceHistory[] GetByInstrumentIDOnDateRange(long instrumentID, DateTime startDate, DateTime endDate);

        IDbPriceHistory[] GetByInstrumentIDOnDateRangeDailyOnly(long instrumentID, DateTime startDate, DateTime endDate);

        IDbPriceHistory[] GetByInstrumentIDOnDateRangeIntradayOnly(long instrumentID, DateTime startDate, DateTime endDate);

        IDbPriceHistory GetLastPrice(long instrumentID);
        IDbPriceHistory GetLastPrice(long instrumentID, DateTime date);

        /// <summary>
        /// The bulk insert takes plain IPriceHistory items, while Update takes the IDbPriceHistory
        /// returned by the queries.
        /// </summary>
        void CreateBulk(IEnumerable<IPriceHistory> source);

        /// <summary>
        /// Source instrument ID first, target second.
        /// </summary>
        void CopyPriceHistoryBetweenInstruments(long from, long to);

        void CleanUpDailyBars(long instrumentId);

        void Update(Database.Extensibility.Model.IDbPriceHistory entity);
    }
}
