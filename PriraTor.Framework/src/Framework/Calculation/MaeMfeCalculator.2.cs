/*
 * Computes a position's maximum adverse and maximum favorable excursion (MAE and MFE), in base and
 * trade currency, from stored price bars. The account overload loads the bars for the position's
 * life and groups them by date. It then asks the snapshot service for one snapshot series priced
 * at daily highs and one priced at daily lows, and assigns them to the favorable or adverse side
 * by direction. The extremes of realized plus unrealized FIFO profit are clamped at zero, written
 * onto the position and saved unless update is false.
 */
using System;
using System.Linq;
using PriraTor.Common;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;

namespace PriraTor.Framework.Calculation
{
    public class MaeMfeCalculator : IMaeMfeCalculator
    {
        private readonly IPositionDatabaseService positionDatabaseService;
        private readonly PriraTor.Database.Extensibility.Services.IAccountDatabaseService accountDatabaseService;
        private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;
        private readonly IPriceHistoryWorkingContext priceHistoryWorkingContext;
        private readonly IPositionSnapshotService positionSnapshotService;
        private readonly ISettingsService settingsService;

        public MaeMfeCalculator(
            IPositionDatabaseService positionDatabaseService,
            PriraTor.Database.Extensibility.Services.IAccountDatabaseService accountDatabaseService,
            IPriceHistoryDatabaseService priceHistoryDatabaseService,
            IPositionSnapshotService positionSnapshotService,
            IPriceHistoryWorkingContext priceHistoryWorkingContext,
            ISettingsService settingsService
        )
        {
            this.positionDatabaseService = positionDatabaseService;
            this.accountDatabaseService = accountDatabaseService;
            this.priceHistoryDatabaseService = priceHistoryDatabaseService;
            this.priceHistoryWorkingContext = priceHistoryWorkingContext;
            this.positionSnapshotService = positionSnapshotService;
            this.settingsService = settingsService;
        }

        /// <summary>
        /// Overload for callers without the account: it loads the account by the position's
        /// AccountID and delegates, at the cost of one extra lookup.
        /// </summary>
        public void Calculate(PositionExt position, bool update = true, bool forceRecalculation = false)
        {
            Calculate(accountDatabaseService.Load(position.AccountID), position, update, forceRecalculation);
        }

        public void Calculate(AccountExt account, PositionExt position, bool update = true, bool forceRecalculation = false)
        {
            // Straddle positions are skipped and keep whatever MAE/MFE values they already hold.
            if (position.LongOrShort == PriraTor.Common.PositionDirection.Straddle)
            {
                return;
            }
            // A closed, already finalized position is recomputed only when forceRecalculation is
            // true. Open positions are always recomputed because their end moves with
            // DateTime.Now.
            if (!forceRecalculation && position.IsClosed && position.MAE_MFE_Finished)
            {
                return;
            }

            DateTime startDate = position.StartDate;
            //end date
            DateTime endDate = position.IsClosed ? position.EndDate.Value : DateTime.Now;

            //select price histories for each position date
            PriraTor.Common.IPriceHistory[] priceHistories = priceHistoryDatabaseService.GetByInstrumentIDOnDateRange(position.Instrument.ID, startDate, endDate)
                .Where(e => e.StartDate() >= startDate)
                .Where(e => e.EndDate(settingsService.GeneralSettings.MarketCloseTime) < endDate)
                .ToArray();

            // Bars are kept only if they start on or after the position start and end, at the
            // configured market close time, strictly before endDate. If none remain, the position
            // is left unchanged and unsaved.
            if (priceHistories.Count() == 0)
            {
                return;
            }

            //group price histories by date
            var valuesByDateTime = priceHistories.GroupBy(e => e.Date).ToDictionary(e => e.Key, e => e.ToArray());
            // Returns 0 when there is no trade info for the day; otherwise the highest bar high,
            // falling back to the close for bars without a high.
            Func<DateTime, TradeInfo, decimal> getMaxValueOnDay = (e, t) =>
            {
                if (t == null)
                {
                    return 0.0M;
                }
                // A bar without a high contributes its close instead.
                return valuesByDateTime[e].Max(e2 => e2.Max.HasValue ? e2.Max.Value : e2.Close.Value);
            };
            // Mirror of getMaxValueOnDay: the lowest bar low of the day, with the close used for
            // bars without a low.
            Func<DateTime, TradeInfo, decimal> getMinValueOnDay = (e, t) =>
            {
                if (t == null)
                {
                    return 0.0M;
                }
                return valuesByDateTime[e].Min(e2 => e2.Min.HasValue ? e2.Min.Value : e2.Close.Value);
            };

            // Dates are passed one per bar in date order, so a date with several bars appears more
            // than once. A long profits from rising prices, so its favorable side uses daily
            // highs. A short uses daily lows.
            PositionSnapshot[] fifoSnapshotsMfe = positionSnapshotService.GetSnapshots(account, position, priceHistories.OrderBy(e => e.Date).Select(e => e.Date), true, null, position.LongOrShort == PositionDirection.Long ? getMaxValueOnDay : getMinValueOnDay
            ).ToArray();
            PositionSnapshot[] fifoSnapshotsMae = positionSnapshotService.GetSnapshots(account, position, priceHistories.OrderBy(e => e.Date).Select(e => e.Date), true, null, position.LongOrShort == PositionDirection.Long ? getMinValueOnDay : getMaxValueOnDay
            ).ToArray();

            //take the most favorable market price for remaining open quantity, optimistic
            decimal mfe = fifoSnapshotsMfe.Max(e => e.FifoProfitInBase + e.FifoUnrealizedProfitInBase);
            // These are the worst points over the adverse snapshots; the trade-currency pair below
            // uses the original-currency profit fields.
            decimal mae = fifoSnapshotsMae.Min(e => e.FifoProfitInBase + e.FifoUnrealizedProfitInBase);
            decimal mfeTradeCcy = fifoSnapshotsMfe.Max(e => e.FifoProfitOriginal + e.FifoUnrealizedProfit);
            decimal maeTradeCcy = fifoSnapshotsMae.Min(e => e.FifoProfitOriginal + e.FifoUnrealizedProfit);

            //MAE & MFE are both relative to entry
            if (mfe < 0)
            {
                // Clamping keeps MFE non-negative and MAE non-positive. For example, if the best
                // snapshot total is -50, MFE becomes 0; if the worst is +20, MAE becomes 0.
                mfe = 0;
            }
            if (mae > 0)
            {
                mae = 0;
            }
            if (mfeTradeCcy < 0)
            {
                mfeTradeCcy = 0;
            }
            if (maeTradeCcy > 0)
            {
                maeTradeCcy = 0;
            }

            position.MAE = mae;
            position.MFE = mfe;
            position.MAETradeCcy = maeTradeCcy;
            position.MFETradeCcy = mfeTradeCcy;
            // Only closed positions are marked finished, which lets later calls return early at
            // the check above.
            if (position.IsClosed)
            {
                position.MAE_MFE_Finished = true;
            }

            if (update)
            {
                // With update false, the values exist only on the in-memory position and the
                // caller must persist them.
                positionDatabaseService.Update(position);
            }
        }
    }
}
