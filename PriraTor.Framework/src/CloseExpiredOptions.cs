/*
 * Finds open positions in expired options and books closing trades for the ones a user selects.
 * GetExpiredOptions walks all instruments and takes position snapshots as of the current time. For
 * option strategies it keeps snapshots whose leg is an expired option with open shares. For plain
 * option types it keeps every snapshot of an open position once the instrument has expired. Each
 * kept snapshot becomes an ExpiredOptions row. Close then books an offsetting trade for each
 * flagged row and repartitions positions afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;
using PriraTor;
using PriraTor.Calculations;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;

/// <summary>
/// Holds only the injected services, so no state is carried between calls.
/// </summary>
internal sealed class CloseExpiredOptions : ICloseExpiredOptions
{
  private readonly IAccountDatabaseService _accountDatabaseService;
  private readonly IPositionAssignmentService _positionAssignmentService;
  private readonly IInstrumentDatabaseService _instrumentDatabaseService;
  private readonly ITradeDatabaseService    _tradeDatabaseService;
  private readonly IPriceHistoryWorkingContext _priceHistoryWorkingContext;
  private readonly IPositionSnapshotService _positionSnapshotService;
  private readonly ICurrencyRateSeachService _currencyRateSeachService;

  public CloseExpiredOptions(IAccountDatabaseService accountDatabaseService,
                             IPositionAssignmentService positionAssignmentService,
                             IInstrumentDatabaseService instrumentDatabaseService,
                             IPriceHistoryWorkingContext priceHistoryWorkingContext,
                             IPositionSnapshotService positionSnapshotService,
                             ICurrencyRateSeachService currencyRateSeachService,
                             ITradeDatabaseService tradeDatabaseService)
  {
    _accountDatabaseService = accountDatabaseService;
    _positionAssignmentService = positionAssignmentService;
    _instrumentDatabaseService = instrumentDatabaseService;
    _tradeDatabaseService = tradeDatabaseService;
    _priceHistoryWorkingContext = priceHistoryWorkingContext;
    _positionSnapshotService = positionSnapshotService;
    this._currencyRateSeachService = currencyRateSeachService;
  }

  /// <summary>
  /// Returns rows for still-open expired option positions. The rows are meant to be flagged and
  /// then passed to Close.
  /// </summary>
  public BindingList<ExpiredOptions> GetExpiredOptions()
  {
    var now = DateTime.Now;
    // Only non-virtual accounts are indexed by ID for the snapshot lookups below.
    var allAccounts = _accountDatabaseService.GetAll().Where(e => !e.Virtual)
                                             .ToDictionary(e => e.ID);

    var expiredOptions = new BindingList<ExpiredOptions>();
    var lstPSnapshotClosed = new List<PositionSnapshot>();

    var instruments = _instrumentDatabaseService.GetAll();
    var allInstruments = instruments.ToDictionary(e => e.ID);

    // A single date is passed, so each snapshot call reports positions as of now.
    var dates = new[]{now};
    foreach (var instrument in instruments)
    {
      // Strategy snapshots can carry the InstrumentID of a leg. The type and expiry checked below
      // therefore belong to that leg, not to the strategy.
      if (instrument.Type == InstrumentType.OptionStrategy)
      {
        foreach (var position in instrument.Positions.Where(e => !e.IsClosed))
        {
          foreach (var positionSnapshot in _positionSnapshotService.GetSnapshots(allAccounts[position.AccountID], position, dates))
          {
            var instr = allInstruments[positionSnapshot.InstrumentID];

            //  posisjon som er åpen og ikkje stengd enda.
            if (positionSnapshot.OpenShares != 0)
            {
              if (instr.ExpirationDate != null)
              {
                // An expiry earlier today already counts as past, because it is compared with the
                // current time.
                if (instr.ExpirationDate < DateTime.Now)
                {
                  if (instr.Type == InstrumentType.Option ||
                      instr.Type == InstrumentType.StdOption ||
                      instr.Type == InstrumentType.UnListedOption)
                  {
                    lstPSnapshotClosed.Add(positionSnapshot);
                  }
                }
              }
            }
          }
        }
      }
      // A null ExpirationDate makes the lifted comparison false, so such instruments add no
      // snapshots.
      if (instrument.Type == InstrumentType.Option || instrument.Type == InstrumentType.StdOption || instrument.Type == InstrumentType.UnListedOption)
      {
        foreach (var position in instrument.Positions.Where(e => instrument.ExpirationDate < DateTime.Now && !e.IsClosed))
        {
          // Unlike the strategy branch, these snapshots are kept without checking OpenShares.
          lstPSnapshotClosed.AddRange(_positionSnapshotService.GetSnapshots(allAccounts[position.AccountID], position, dates, true));
        }
      }
    }

    foreach (var positionSnapshotClosed in lstPSnapshotClosed)
    {
      // Each row pairs the snapshot with the instrument it names, which for strategies is the leg.
      expiredOptions.Add(new ExpiredOptions(allInstruments[positionSnapshotClosed.InstrumentID], positionSnapshotClosed));
    }

    return expiredOptions;
  }

  /// <summary>
  /// Books one closing trade per row whose Close flag is set. Rows without an expiration date are
  /// skipped, and all positions are repartitioned once at the end.
  /// </summary>
  public void Close(IList<ExpiredOptions> list, IUIFeedbackService uiFeedbackService = null)
  {
    var accountDictionary = _accountDatabaseService.GetAll().Where(e=>!e.Virtual).ToDictionary(e => e.ID);

    foreach (var item in list)
    {
      if (!item.Close) continue;

      var instrument = item.Instrument;
      var account = accountDictionary[item.PositionSnapshot.AccountID];
      if (instrument.ExpirationDate == null) continue;

      // The rate lookup uses the expiry day at 17:00, moved back one day if that day is a
      // Saturday. The trade itself still uses the raw expiration date.
      var date = new DateTime(instrument.ExpirationDate.Value.Year,
                   instrument.ExpirationDate.Value.Month,
                   instrument.ExpirationDate.Value.Day, 17, 0, 0);

      if (date.DayOfWeek == DayOfWeek.Saturday)
        date = date.AddDays(-1);

      // The rate stays 1 when the instrument is in the account's base currency or when the search
      // finds no rate.
      var exchangeRate = 1.0M;

      if (instrument.ISOCurrencySymbol != account.BaseCurrency)
      {
        var currencyId = _currencyRateSeachService.BinarySearch(instrument.ISOCurrencySymbol, date, item.PositionSnapshot.AccountID);

        if (currencyId != null)
          exchangeRate = currencyId.Value;
      }

      // The quantity is the negated open contract count, so 5 open contracts give a trade of -5
      // and -3 give +3. The trade is priced at the row's ClosePrice and identified by a new GUID
      // string.
      if (item.Instrument.ExpirationDate != null) 
        _tradeDatabaseService.Create((-1*item.OpenContract), item.ClosePrice, item.Instrument.ExpirationDate.Value, Guid.NewGuid().ToString(), 0, "", instrument, 0, account, exchangeRate);
    }

    // Passes false when a feedback service is supplied and uses the default argument otherwise.
    // The service is not used in any other way.
    if (null != uiFeedbackService)
      _positionAssignmentService.RepartitionPositionsAll(false);
    else
      _positionAssignmentService.RepartitionPositionsAll();
  }
}
