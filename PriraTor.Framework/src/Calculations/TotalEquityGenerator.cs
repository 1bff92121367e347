/*
 * Rebuilds an account's daily total-equity history and stores it. Generate checks the initial
 * deposit and builds a map of weekday market-close times running from that deposit up to EndDate.
 * For non-virtual accounts it then fetches missing currency rates. Next it fills each day with the
 * change from position P/L snapshots and cash transactions. A running sum over those daily changes
 * becomes the equity rows, which replace the account's stored ones. AutoGenerate calls Generate
 * only when the equity found for the latest weekday is dated another day, and turns failures into
 * status messages.
 */
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.Common;

using PriraTor.Properties;
using PriraTor.View;
namespace PriraTor.Calculations
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;

  using Common.Feedback;
  using Common.Services;
  using Database.Extensibility.Extensions;
  using Database.Extensibility.Model;
  using Database.Extensibility.Skeletons;
  using Framework.ModelExtension;
  using Framework.Utils;
  using Plugin.Import;

  public class TotalEquityGenerator : ITotalEquityGenerator
  {

    private readonly IUIFeedbackService               _feedbackService;
    private readonly IAccountDatabaseService          _accountDatabaseService;
    private readonly IEquityDatabaseService           _equityDatabaseService;
    private readonly IPositionCalculationService      _positionCalculationService;
    private readonly IPositionDatabaseService         _positionDatabaseService;
    private readonly IPriceHistoryWorkingContext      _priceHistoryWorkingContext;
    private readonly IPositionSnapshotService         _positionSnapshotService;
    private readonly ICurrencyRateSeachService        _currencyRateSeachService;
    private readonly ICurrencyRateDatabaseService     _currencyRateDatabaseService;
    private readonly ISettingsService                 _settingsService;
    private readonly IQuoteFeedService                _quoteFeedService;
    private readonly ICurrencyRateDownloader          _currencyRateDownloader;
    /// <summary>
    /// Upper bound for generated days. It defaults to the moment the generator was constructed, so
    /// a long-lived instance keeps that moment unless EndDate is set.
    /// </summary>
    DateTime                                          _endDate                   = DateTime.Now;

    public DateTime                               EndDate                  { get { return _endDate; } set { _endDate = value; } }

    public TotalEquityGenerator(IUIFeedbackService                    feedbackService, 
                                IAccountDatabaseService               accountDatabaseService,
                                IEquityDatabaseService                equityDatabaseService,
                                IPositionCalculationService           positionCalculationService,
                                IPriceHistoryWorkingContext           priceHistoryWorkingContext,
                                IPositionSnapshotService              positionSnapshotService,
                                ICurrencyRateSeachService             currencyRateSeachService,
                                ICurrencyRateDatabaseService          currencyRateDatabaseService,
                                IPositionDatabaseService              positionDatabaseService,
                                IQuoteFeedService                     quoteFeedService,
                                ICurrencyRateDownloader               currencyRateDownloader,
                                ISettingsService                      settingsService)
    {
      _feedbackService = feedbackService;
      _accountDatabaseService = accountDatabaseService;
      _equityDatabaseService = equityDatabaseService;
      _positionCalculationService = positionCalculationService;
      _positionDatabaseService = positionDatabaseService;
      _priceHistoryWorkingContext = priceHistoryWorkingContext;
      _positionSnapshotService = positionSnapshotService;
      _currencyRateSeachService = currencyRateSeachService;
      _currencyRateDatabaseService = currencyRateDatabaseService;
      _settingsService = settingsService;
      _quoteFeedService = quoteFeedService;
      _currencyRateDownloader = currencyRateDownloader;
    }

    public void AutoGenerate(AccountExt account)
    {
      // When the flag is off, nothing is checked or generated.
      if (account.AutoGenerateTotalEquity)
      {
        try
        {
          var atm = DateTime.Now;

          // Weekends are mapped back to Friday. Saturday minus 24h is Friday, which then fails the
          // Sunday test; Sunday minus 48h is also Friday.
          if(atm.DayOfWeek == System.DayOfWeek.Saturday)
          {
            atm = atm - new TimeSpan(24,0,0);
          }

          if(atm.DayOfWeek == DayOfWeek.Sunday)
          {
            atm = atm - new TimeSpan(48,0,0);
          }

          var lastAvailableEquity = _equityDatabaseService.GetByDate(atm, account.ID);
          // If GetByDate finds no equity at all, no regeneration happens.
          if(lastAvailableEquity != null)
          {
            // Only the calendar day is compared, so a stored row from earlier that same day counts
            // as up to date.
            if(lastAvailableEquity.Date.Date != atm.Date)
            {
              this.Generate(account);
            }
          }
        
        }
        catch (TEGException ex)
        {
          string message = string.Empty;
          // Because of the enum aliases, ResultTotalEquityIsNaN and PreviousDayIsNaN also match
          // these branches; any other value leaves the message empty.
          if (ex.ExType == TEGException.ExceptionType.NoInitialDeposit)
          {
            message = Resources.TotalEquityGenerator_NoInitialDeposit;
          }
          else if (ex.ExType == TEGException.ExceptionType.InitialDepositMustBeEarlier)
          {
            message = Resources.TotalEquityGenerator_InitialDepositMustBeEarlier;
          }

          if (_feedbackService != null)
          {
            _feedbackService.AddStatusText(Resources.TotalEquityGenerator_EquityGenerationFailed, MessageType.Error);
            _feedbackService.AddStatusText(message, MessageType.Error);
          }

        }
        catch (Exception ex)
        {
          // Any non-TEG failure, including database or download errors raised inside Generate, is
          // reported with its own message.
          if (_feedbackService != null)
          {
            _feedbackService.AddStatusText(Resources.TotalEquityGenerator_EquityGenerationFailed, MessageType.Error);
            _feedbackService.AddStatusText(ex.Message, MessageType.Error);
          }
        }

      }
    }

    public class TEGException : Exception
    {
      private ExceptionType _type;

      public TEGException(ExceptionType type)
      {
        SetExType(type);
      }

      /// <summary>
      /// ResultTotalEquityIsNaN has the value 1 and PreviousDayIsNaN has 2, so ExType cannot tell
      /// them apart from NoInitialDeposit and InitialDepositMustBeEarlier.
      /// </summary>
      public enum ExceptionType
      {
        NoInitialDeposit=1,
        InitialDepositMustBeEarlier=2,
        ResultTotalEquityIsNaN=NoInitialDeposit,
        PreviousDayIsNaN=InitialDepositMustBeEarlier
      }

      public ExceptionType ExType { get { return _type; } }

      private void SetExType(ExceptionType e)
      { 
        _type = e;
      }
    }

    /// <summary>
    /// Throws TEGException when the account has no initial deposit, or when a non-virtual account
    /// traded before that deposit; nothing is deleted in either case.
    /// </summary>
    public void Generate(AccountExt account)
    {

      // Find the first Initial deposit
      var initialDeposits = account.CashTransactions.Where(e => e.Type == CashTransactionType.InitialDeposit).OrderBy(e => e.Date);
      if (initialDeposits.Count() == 0) { throw new TEGException(TEGException.ExceptionType.NoInitialDeposit); }

      var firstDeposit = initialDeposits.First();

      // If account is not virutal check if initial deposit is earlier than first trade.
      if (!account.Virtual)
      {
        DateTime tfirst = firstDeposit.Date;
        // Find earliest trade
        if (account.Positions.Count() > 0)
        {
          // The earliest trade is looked up only when the account has positions; otherwise tfirst
          // stays at the deposit date and the check below passes.
          tfirst = account.Trades.Min(e => e.Date);
        }

        // Equal dates are allowed; only a deposit strictly later than the first trade fails.
        if (firstDeposit.Date > tfirst) { throw new TEGException(TEGException.ExceptionType.InitialDepositMustBeEarlier); }
      }
      // Each workday key starts at zero and will hold that day's change in equity, not the total.
      var dict = FillWorkdaysInTimeSpan<decimal>(firstDeposit.Date);


      if (!account.Virtual)
      {
        // Get historical data if needed. Historical data will be fetched up until the latest date for all symbols.
        DownloadConversionRatesIfNecessary(firstDeposit.Date, account);
      }

      // Go trough all positions.
      AddPositionsToEquity(account, dict);

      // Go trough all cash transactions.
      AddCashTransaction(account, dict);

      // First, remove all equity for selected account.
      _equityDatabaseService.DeleteByAccountID(account.ID);

      // Now create new list in order to add equity skeletons in bulk.
      var ret = new List<EquitySkeleton>();

      // First add the initial deposits as total equity. We add 1 hour in order to make sure that the initial deposit transaction 
      // is treated as equity the very first day.
      ret.Add(new EquitySkeleton
              {
                Date = firstDeposit.Date.AddHours(1),
                Value = firstDeposit.ValueInBase,
                AccountID = account.ID
              });

      // Go trough all the dates and update total equity.
      decimal currentEquity = 0;
      decimal newEquity;
      // Turns daily changes into cumulative equity. This relies on dict.Keys yielding dates in the
      // ascending order FillWorkdaysInTimeSpan added them.
      foreach (var date in dict.Keys)
      {
        // Example: daily changes of 1000 (deposit), 50 and -20 produce equity of 1000, 1050 and
        // 1030.
        newEquity = currentEquity + dict[date];
        ret.Add(new EquitySkeleton
        {
          Date = date,
          Value = newEquity,
          AccountID = account.ID
        });
        currentEquity = newEquity;
      }
      // All rows go in one bulk call after the old rows for this account were deleted.
      _equityDatabaseService.CreateBulk(ret);

      // Update all positions with net P/L calculated along the way.
      if (!account.Virtual)
      {
        // Realized P/L
        foreach (var p in account.Positions)
        {
          // Net P/L is recalculated per position and saved once the equity rows exist.
          _positionCalculationService.CalculateNetPLToEquity(p);
          _positionDatabaseService.Update(p);
        }
      }

      _feedbackService.AddStatusText(Resources.TotalEquityGenerator_Finished, MessageType.Information);
    }

    /// <summary>
    /// Collects, for each workday, the non-base currencies of positions open that day. It stores
    /// any rate not already held for that exact day.
    /// </summary>
    private void DownloadConversionRatesIfNecessary(DateTime startDate, AccountExt account)
    {
      _feedbackService.AddStatusText(Resources.TotalEquityGenerator_EstablishingHistoricalData, MessageType.Information);
      _feedbackService.AddStatusText(Resources.TotalEquityGenerator_StartDownloads, MessageType.Information);

      // A quote download is started first unless no historical module is set or the module is
      // Excel_Historical.
      if (!String.IsNullOrEmpty(_accountDatabaseService.MasterAccount().HistoricalDataModule) &&
        _accountDatabaseService.MasterAccount().HistoricalDataModule != "Excel_Historical")
      {
        _quoteFeedService.StartDownload(false, false);
      }

      // new T() gives every day its own list, so adding a currency to one day does not affect
      // another.
      var readiness = FillWorkdaysInTimeSpan<List<string>>(startDate);
      List<DateTime> dates = readiness.Keys.ToList();
      // Order to be sure...
      dates.Sort();
      var currencyRateService = new CurrencyRateService(account, _currencyRateSeachService, _settingsService, _currencyRateDownloader);
      // Positions are filtered against the master account's base currency, while rates below are
      // requested against this account's BaseCurrency.
      var baseCurrency = _accountDatabaseService.MasterAccount().BaseCurrency;

      // Go trough all positions and add all the symbols to the readiness list.
      if (_settingsService.GeneralSettings.DownloadConversionRate)
      {
        foreach (PositionExt p in account.Positions)
        {
          // Cash positions in the base currency are ignored.
          if (p.Instrument.ISOCurrencySymbol == baseCurrency)
          {
            continue;
          }

          // A date is kept only if, after FixDate, it falls strictly after the position start and,
          // for closed positions, strictly before the end.
          foreach (DateTime date in dates)
          {
            // First check if date is within the range of position.
            if (PMPTExtension.FixDate(p.StartDate , 
              _settingsService.GeneralSettings.MarketCloseTime) 
              >= PMPTExtension.FixDate(date , _settingsService.GeneralSettings.MarketCloseTime))
            {
              continue;
            }

            // If the position is closed, check the date range.
            if (p.IsClosed)
            {
              if (PMPTExtension.FixDate(p.StartDate , _settingsService.GeneralSettings.MarketCloseTime) 
                >= PMPTExtension.FixDate(date , _settingsService.GeneralSettings.MarketCloseTime))
              {
                continue;
              }
              // A closed position without an end date adds no currency on any day.
              if (p.EndDate == null)
              {
                continue;
              }
              else if (PMPTExtension.FixDate(p.EndDate.Value , _settingsService.GeneralSettings.MarketCloseTime) 
                <= PMPTExtension.FixDate(date , _settingsService.GeneralSettings.MarketCloseTime))
              {
                continue;
              }
            }

            // The Contains check keeps each currency once per day even when several positions
            // share it.
            if (!readiness[date].Contains(p.Instrument.ISOCurrencySymbol))
            {
              readiness[date].Add(p.Instrument.ISOCurrencySymbol);
            }
          }
        }
      }

      _feedbackService.AddStatusText(Resources.TotalEquityGenerator_EstablishingCurrencyRates, 
        MessageType.Information);
	    _feedbackService.StartProgress();
      // Go through all the dates and check if quotes are in history. If not download them.
      {
        // Count stuff to display a counter
        int i = 0;

        foreach (DateTime date in dates)
        {
          // The maximum passed is dates.Count - 1 because i is zero-based and is reported before
          // being incremented.
          _feedbackService.ReportProgress(Resources.TotalEquityGenerator_EstablishingCurrencyRates , (dates.Count -1) , i);
          i++;
          foreach (string currency in readiness[date])
          {
            var storedRate = _currencyRateSeachService.BinarySearch(currency, date, account.ID);
            // A stored rate is reused only if the nearest match lands on the same FixDate day.
            // Otherwise a fresh rate is requested.
            if (storedRate == null || PMPTExtension.FixDate(storedRate.Date, _settingsService.GeneralSettings.MarketCloseTime) !=
                PMPTExtension.FixDate(date, _settingsService.GeneralSettings.MarketCloseTime))
            {
              var downloadedRate = currencyRateService.GetCurrencyRate(date, currency, account.BaseCurrency);
              // Unsuccessful queries are skipped silently, leaving that day without a stored rate.
              if (downloadedRate.Message == CurrencyQueryResult.Success)
              {
                _currencyRateDatabaseService.Ensure(downloadedRate.Date, currency, account.ID, downloadedRate.Value);
              }
            }
          }
        }
	      _feedbackService.EndProgress();
      }
    }

    /// <summary>
    /// Returns one entry per Monday–Friday at the settings' market close time, from the first such
    /// time at or after startDate, to the last one before EndDate.
    /// </summary>
    private Dictionary<DateTime, T> FillWorkdaysInTimeSpan<T>(DateTime startDate) where T : new()
    {
      DateTime currentDate = new DateTime(startDate.Year, startDate.Month, startDate.Day) + 
        _settingsService.GeneralSettings.MarketCloseTime;
      // Go through all the work days.

      var ret = new Dictionary<DateTime, T>();
      do
      {
        // Example: with startDate Monday 18:00 and close 17:00, Monday 17:00 is earlier than the
        // start and is skipped, so Tuesday 17:00 is the first key.
        if (currentDate.DayOfWeek != DayOfWeek.Sunday && currentDate.DayOfWeek != System.DayOfWeek.Saturday && currentDate >= startDate)
        {
          ret.Add(currentDate, new T());
        }
        // With do-while the first candidate is always tested, even when startDate is already past
        // EndDate.
        currentDate = currentDate.AddDays(1.0);
      }
      while (currentDate < EndDate);

      return ret;
    }


    /// <summary>
    /// Adds each position's daily P/L change to dict. Virtual accounts use their virtualized
    /// positions scaled by a quantity modifier; other accounts use their own positions with a
    /// modifier of one.
    /// </summary>
    private void AddPositionsToEquity(AccountExt account, Dictionary<DateTime, decimal> dict)
    {
      List<DateTime> dates  = new List<DateTime>(dict.Keys);
      var currentPnl        = new Dictionary<DateTime, decimal>();

      PositionExt[] positions = null;

      if (account.Virtual)
      {
        positions = _positionDatabaseService.GetAllVirtualizedPositionsForAnAccount(account.ID).ToArray();
      }
      else
      {
        positions = account.Positions.ToArray();
      }

      foreach (var p in positions)
      {
        // set a default mod
        IQuantityModifier mod = QuantityModifier.One;

        if (account.Virtual)
        {
          // if virtual find the mod with the VirtualAccountXOpenTradeID of the position.
          mod = _accountDatabaseService.GetQuantityModifier(account.ID, p.OpenTradeID);
        }
        // Snapshots are requested only for the dates DateTimesFor yields, but are matched against
        // the full date list below.
        var snapHelper = _positionSnapshotService.GetSnapshots(account, p, DateTimesFor(p, dates), true, mod);

        // Modify each 'day' of current P/L
        AddPnlSnapshotsToEquity(dict, snapHelper, dates);
      }
    }

    /// <summary>
    /// Yields dates at or after the start. For a closed position it stops after yielding the first
    /// date past EndDate. Example: start Monday 10:00, end Tuesday 12:00, close 17:00 yields Monday
    /// 17:00 and Tuesday 17:00, so the closing day is included.
    /// </summary>
    private IEnumerable<DateTime> DateTimesFor(PositionExt p, IEnumerable<DateTime> dates)
    {
      foreach (var date in dates)
      {
        if (date >= p.StartDate) { yield return date; }
        // Handle non-closed positions
        if (!p.IsClosed) { continue; }
        // A closed position must have EndDate set here, or reading Value throws.
        if (p.EndDate.Value < date) { break; }
      }
    }

    /// <summary>
    /// Walks the snapshots and the ascending dates together. It books each snapshot's change in
    /// total profit on the matching date. Example: totals 50 on Monday and 80 on Tuesday add 50 to
    /// Monday and 30 to Tuesday.
    /// </summary>
    private void AddPnlSnapshotsToEquity(Dictionary<DateTime, decimal> totalPnlEquity,
                                         IEnumerable<PriraTor.ObjectModel.PositionSnapshot> snapshots,
                                         List<DateTime> dates)
    {
      decimal currentPnl = 0;
      int currentIndex = 0;
      // Used to clamp the index so that snapshots beyond the last date read the last date instead
      // of indexing past the list.
      int datesCount = dates.Count - 1;

      // Previous point in time profit.
      decimal previousProfit = 0;
      foreach (var snapshot in snapshots)
      {
        // With no dates there is nothing to book, so every snapshot is skipped.
        if (dates.Count <= 0)
        {
          continue;
        }
        do
        {
          // This ensures that if a trade is closed (and no longer active in our position) we do not overflow the dict.
          var currentDate = dates[currentIndex > datesCount ? datesCount : currentIndex];

          // A snapshot later than the current date advances to the next date and is compared
          // again.
          if (snapshot.Date > currentDate)
          {
            currentIndex++;
            continue;
          }
          // This little trick makes sure that the single date is updated fast way before
          // relevant dates is iterated. 
          if (snapshot.CommissionInBase != 0 || snapshot.FifoProfitInBase != 0 || snapshot.FifoUnrealizedProfitInBase != 0)
          {
            // Only the change since the previous snapshot is added. Snapshots with no commission
            // or profit leave the running amount untouched.
            currentPnl += snapshot.TotalProfit(_settingsService.GeneralSettings.AccountingMethod) - previousProfit;
            previousProfit = snapshot.TotalProfit(_settingsService.GeneralSettings.AccountingMethod);
          }

          // Once the position is flat, the next profit is counted from zero again.
          if (snapshot.OpenShares == 0)
          {
            previousProfit = 0;
          }

          // A snapshot earlier than currentDate keeps its change in currentPnl, which is booked on
          // the next snapshot that matches a date exactly.
          if (snapshot.Date == currentDate)
          {
            // Found the correct snaphot.
            totalPnlEquity[currentDate] += currentPnl;
            currentPnl = 0;
            currentIndex++;
          }
          // Each snapshot is handled once; the loop above only repeats while dates are being
          // skipped.
          break;
        } while (true);
      }

    }

    /// <summary>
    /// Adds each cash transaction, including the initial deposit, to the first workday key at or
    /// after its date. A transaction after the last key is not added to any day.
    /// </summary>
    private void AddCashTransaction(AccountExt account, Dictionary<DateTime, decimal> dict)
    {
      var currentCashTrans  = new List<CashTransactionExt>(account.CashTransactions);
      var dates             = new List<DateTime>(dict.Keys);

      foreach (var cT in currentCashTrans)
      {
        foreach (var date in dates)
        {
          // Example: with close 17:00, a transaction on Saturday lands on Monday 17:00, and one on
          // Monday at 18:00 lands on Tuesday 17:00.
          if (date >= cT.Date)
          {
            dict[date] += cT.ValueInBase;
            break;
          }
        }
      }
    }
  }

}
