/*
 * Builds a time series of a position's total profit and loss in base currency. Calculate first
 * gathers the dates to sample: the start date, one market-close timestamp per daily price bar of
 * the position's instruments, and the end date if the position is closed. It then requests a
 * snapshot at each date and sums realized FIFO profit, unrealized FIFO profit and commission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;

using PriraTor.View;
namespace PriraTor.Framework.Calculation
{
    public class RunningPnL
    {
        private readonly IPriceHistoryWorkingContext _history;
        private readonly IPositionSnapshotService _positionSnapshotService;
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly ISettingsService _settingsService;

        public RunningPnL(IPriceHistoryWorkingContext phwc,
            IPositionSnapshotService positionSnapshotService,
            ITradeDatabaseService tradeDatabaseService,
            ISettingsService settingsService)
        {
            _history = phwc;
            _positionSnapshotService = positionSnapshotService;
            _tradeDatabaseService = tradeDatabaseService;
            _settingsService = settingsService;
        }

        public DateAndValue[] Calculate(PositionExt position, AccountExt account, IQuantityModifier quantityModifier)
        {
            List<DateTime> dateList;
            DateTime startDate = position.StartDate;
            // For an open position the sampling range ends at midnight today, the start of the
            // current date.
            DateTime endDate = position.EndDate.HasValue ? position.EndDate.Value : DateTime.Now.Date;

            {
                dateList = new List<DateTime>();
                dateList.Add(startDate);

                IPriceHistory[] priceHistory;
                // For a Multi instrument, bars are fetched for the instrument of every trade in
                // the position, and each instrument is found by looking up its trade by ID. Legs
                // with a bar on the same day produce the same close timestamp, and Distinct then
                // collapses them.
                if (position.Instrument.Type == InstrumentType.Multi)
                {
                    var legBars = new List<IPriceHistory>();
                    foreach (var trade in position.Trades)
                    {
                        legBars.AddRange(_history.GetDateRange(_tradeDatabaseService.GetTradeByID(trade.TradeID).Instrument.ID, BarSize.Day, startDate, endDate));
                    }
                    priceHistory = legBars.ToArray();
                }
                else
                {
                    priceHistory = _history.GetDateRange(position.Instrument.ID, BarSize.Day, startDate, endDate);
                }

                // Each bar is moved to the configured MarketCloseTime on its own date, so a bar
                // dated Mar 5 becomes Mar 5 at that time of day. Distinct applies only to these
                // timestamps and not to the start date added earlier.
                dateList.AddRange(priceHistory
                    .Where(h => h.BarSize == BarSize.Day || h.BarSize == BarSize.Attraction)
                    .Select(p => p.Date.Date + _settingsService.GeneralSettings.MarketCloseTime)
                    .Distinct()
                    );


                if (position.IsClosed)
                {
                    dateList.Add((DateTime)position.EndDate);
                }


                // Sorting moves the start and end dates into chronological place among the close
                // timestamps before the snapshots are requested.
                dateList.Sort();
                var ret = _positionSnapshotService
                            .GetSnapshots(account, position, dateList, true, quantityModifier)
                            .ToArray()
                            .Select(ps => new DateAndValue()
                            {
                                Date = ps.Date,
                                Value = ps.FifoProfitInBase + ps.FifoUnrealizedProfitInBase + ps.CommissionInBase,
                            })
                            .ToArray();
                return ret;
            }
        }
    }
}
