/*
 * Calculates the maximum adverse and favourable excursion of a position by replaying its FIFO
 * profit over each day of stored price history. The account-less overload loads the account and
 * delegates. Price bars inside the position's open window are grouped by date. The snapshot
 * service is called twice, once priced at each day's favourable extreme and once at its adverse
 * extreme. The best and worst realised plus unrealised profit, in base and trade currency, are
 * clamped, stored on the position and optionally saved. Closed positions are flagged finished so
 * later calls skip them unless recalculation is forced.
 */
using System;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;

namespace PriraTor.Framework.Calculation
{
  /// <summary>
  /// MAE and MFE calculator. 
  /// </summary>
  public class MaeMfeCalculator : IMaeMfeCalculator
  {
    private readonly IPositionDatabaseService _positionDatabaseService;
    private readonly IAccountDatabaseService _accountDatabaseService;
    private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;
    private readonly IPriceHistoryWorkingContext _priceHistoryWorkingContext;
    private readonly IPositionSnapshotService _positionSnapshotService;
    private readonly ISettingsService _settingsService;

    public MaeMfeCalculator(IPositionDatabaseService positionDatabaseService, IAccountDatabaseService accountDatabaseService,
      IPriceHistoryDatabaseService priceHistoryDatabaseService, IPositionSnapshotService positionSnapshotService,
      IPriceHistoryWorkingContext priceHistoryWorkingContext, ISettingsService settingsService)
    {
      _positionDatabaseService = positionDatabaseService;
      _accountDatabaseService = accountDatabaseService;
      _priceHistoryDatabaseService = priceHistoryDatabaseService;
      _priceHistoryWorkingContext = priceHistoryWorkingContext;
      _positionSnapshotService = positionSnapshotService;
      _settingsService = settingsService;
    }

    /// <summary>
    /// Calculates <see cref="PositionExt.MAE"/> and <see cref="PositionExt.MFE"/> properties.
    /// </summary>
    /// <param name="position">The position.</param>
    /// <param name="update">Indicate whether to write values in database.</param>
    /// <param name="forceRecalculation">Indicate whether MAE and MFE values of closed position will be recalculated.</param>
    public void Calculate(PositionExt position, bool update = true, bool forceRecalculation = false)
    {
      Calculate(_accountDatabaseService.Load(position.AccountID), position, update, forceRecalculation);
    }

    /// <summary>
    /// Calculates <see cref="PositionExt.MAE"/> and <see cref="PositionExt.MFE"/> properties.
    /// </summary>
    /// <param name="account">The <see cref="AccountExt"/> instance that represents account on which position was traded.</param>
    /// <param name="position">The position.</param>
    /// <param name="update">Indicate whether to write values in database.</param>
    /// <param name="forceRecalculation">Indicate whether MAE and MFE values of closed position will be recalculated.</param>
    public void Calculate(AccountExt account, PositionExt position, bool update = true, bool forceRecalculation = false)
    {
      // A position with no direction gets no values; nothing is changed or saved.
      if (position.LongOrShort == PositionDirection.Undefined)
        return;

      // A finished closed position keeps its stored values unless forceRecalculation is set.
      if (!forceRecalculation && position.IsClosed &&  position.MAE_MFE_Finished)
        return;

      var startDate = position.StartDate;
      // An open position is measured up to the current moment.
      var endDate = position.IsClosed ? position.EndDate.Value : DateTime.Now;

      // Only bars that start on or after the start date and end, at the configured market close
      // time, before endDate are kept.
      IPriceHistory[] priceHistories = _priceHistoryDatabaseService.GetByInstrumentIDOnDateRange(position.Instrument.ID, startDate, endDate)
        .Where(e => e.StartDate() >= startDate).Where(e => e.EndDate(_settingsService.GeneralSettings.MarketCloseTime) < endDate).ToArray();

      // With no usable bars the position's existing values are left untouched.
      if (priceHistories.Count() == 0)
        return;

      // Several bars can share a date, so they are grouped and the getters take the extreme across
      // all bars of that day.
      var tempPriceHistory = priceHistories.GroupBy(e => e.Date).ToDictionary(e => e.Key, e => e.ToArray());

      decimal mfe = 0m, mae = 0m, mfet = 0m, maet = 0m;

      // Uses each bar's Max, or its Close when Max is missing, and returns 0 when no trade info is
      // passed. Every date handed to the snapshot service comes from priceHistories, so the
      // dictionary lookup finds a key.
      Func<DateTime, TradeInfo, decimal> tradeExtremeGetter = (DateTime d, TradeInfo t) => { return t != null ? tempPriceHistory[d].Max(e => e.Max.HasValue ? e.Max.Value : e.Close.Value) ?? 0 : 0; };
      Func<DateTime, TradeInfo, decimal> tradeMinGetter = (DateTime d, TradeInfo t) => { return t != null ? tempPriceHistory[d].Min(e => e.Min.HasValue ? e.Min.Value : e.Close.Value) ?? 0 : 0; };

      // First pass: longs are valued at the daily high and shorts at the daily low, the favourable
      // side. The second pass swaps the getters to value the adverse side.
      var favourableSnapshots = _positionSnapshotService.GetSnapshots(account, position,
        priceHistories.OrderBy(e => e.Date).Select(e => e.Date), true, null,
        position.LongOrShort == PositionDirection.Long ? tradeExtremeGetter : tradeMinGetter).ToArray();
      var adverseSnapshots = _positionSnapshotService.GetSnapshots(account, position,
        priceHistories.OrderBy(e => e.Date).Select(e => e.Date), true, null,
        position.LongOrShort == PositionDirection.Long ? tradeMinGetter : tradeExtremeGetter).ToArray();

      // Example: daily totals of 120, -50 and 30 in the first pass give an mfe of 120.
      mfe = favourableSnapshots.Max(e => e.FifoProfitInBase + e.FifoUnrealizedProfitInBase) ?? 0;
      mae = adverseSnapshots.Min(e => e.FifoProfitInBase + e.FifoUnrealizedProfitInBase) ?? 0;
      mfet = favourableSnapshots.Max(e => e.FifoProfitOriginal + e.FifoUnrealizedProfit) ?? 0;
      maet = adverseSnapshots.Min(e => e.FifoProfitOriginal + e.FifoUnrealizedProfit) ?? 0;


      // MFE is never negative and MAE never positive. If every day shows a loss, mfe becomes 0.
      if (mfe < 0)
        mfe = 0;
      if (mae > 0)
        mae = 0;
      if (mfet < 0)
        mfet = 0;
      if (maet > 0)
        maet = 0;



      position.MAE = mae;
      position.MFE = mfe;
      position.MAETradeCcy = maet;
      position.MFETradeCcy = mfet;

      // Only closed positions are flagged finished, so open positions are recalculated on every
      // call.
      if (position.IsClosed)
        position.MAE_MFE_Finished = true;

      if (update)
        _positionDatabaseService.Update(position);
    }
  }


}
