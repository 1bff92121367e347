/*
 * Produces a dated series of a position's running profit, with one point per trading day it was
 * held plus its start and end. Calculate first collects the evaluation times: the start date, the
 * market-close time of each daily bar between start and end, and the end date for closed
 * positions. It then asks the snapshot service for a snapshot at each time. Each point's value is
 * realized profit plus unrealized profit plus commission, all in base currency.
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
namespace PriraTor.Framework.Calculation
{
    public class RunningPnL
    {
        private readonly IPriceHistoryWorkingContext _priceHistoryWorkingContext;
        private readonly IPositionSnapshotService _positionSnapshotService;
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly ISettingsService _settingsService;
        public RunningPnL(IPriceHistoryWorkingContext phwc, IPositionSnapshotService positionSnapshotService, ITradeDatabaseService tradeDatabaseService, ISettingsService settingsService)
        {
            this._priceHistoryWorkingContext = phwc;
            this._positionSnapshotService = positionSnapshotService;
            this._tradeDatabaseService = tradeDatabaseService;
            this._settingsService = settingsService;
        }
        public DateAndValue[] Calculate(PositionExt position, AccountExt account, IQuantityModifier quantityModifier)
        {
            IPriceHistory[] history;
            DateTime startDate = position.StartDate;
            // Open positions are evaluated up to today's local date at midnight.
            DateTime now = (position.EndDate == null) ? DateTime.Now.Date : position.EndDate.Value;
            List<DateTime> list2 = new List<DateTime>();
            list2.Add(startDate);
            // For options, bars are gathered for every trade's instrument, looked up by trade ID,
            // so the same day can appear once for each trade.
            if (position.Instrument.Type == InstrumentType.OptionContract)
            {
                List<IPriceHistory> list3 = new List<IPriceHistory>();
                foreach (IPTrade trade in position.Trades)
                {
                    list3.AddRange(this._priceHistoryWorkingContext.GetDateRange(this._tradeDatabaseService.GetTradeByID(trade.TradeID).Instrument.ID, BarSize.OneDay, startDate, now));
                }
                history = list3.ToArray();
            }
            else
            {
                history = this._priceHistoryWorkingContext.GetDateRange(position.Instrument.ID, BarSize.OneDay, startDate, now);
            }
            // Distinct collapses repeats among bar dates only. The start and end dates are added
            // outside it, so either can coincide with a bar time.
            list2.AddRange((from s in history
                            where s.BarSize == BarSize.OneDay || s.BarSize == BarSize.EndOfDay
                            select this.GetMarketCloseDate(s)).Distinct<DateTime>());
            if (position.IsClosed)
            {
                list2.Add(position.EndDate.Value);
            }
            // Sorting puts the start date, bar closes and end date in time order before they are
            // passed to the snapshot service.
            list2.Sort();
            return (from t in this._positionSnapshotService.GetSnapshots(account, position, list2, true, quantityModifier, null).ToArray<PositionSnapshot>()
            select new DateAndValue { Date = t.Date, Value = (t.FifoProfitInBase + t.FifoUnrealizedProfitInBase) + t.CommissionInBase }).ToArray<DateAndValue>();
        }
        /// <summary>
        /// Replaces the bar's time of day with the configured market close. For example, a close
        /// time of 16:00 turns a bar stamped at midnight into 16:00 on that day.
        /// </summary>
        private DateTime GetMarketCloseDate(IPriceHistory ph)
        {
            return (ph.Date.Date + this._settingsService.GeneralSettings.MarketCloseTime);
        }
    }
}
