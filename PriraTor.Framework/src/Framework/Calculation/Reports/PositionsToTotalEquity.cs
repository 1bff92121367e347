/*
 * Builds a report comparing open positions with account equity as of a date. Calculate runs inside
 * a database calculation scope. It turns each position into a view through a snapshot, groups the
 * views by account, and looks up each account's equity for that date. It then groups each
 * account's views by ticker to get signed value, value over equity, and absolute value over the
 * account's absolute total. With combineAccounts and no virtual account, all accounts are merged
 * into one result whose equity is the sum of their equities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.Framework.Calculation.Reports
{
  public class PositionsToTotalEquity : IPositionsToTotalEquity
  {
    private readonly IPositionCalculationService positionCalculationService;
    private readonly IAccountDatabaseService      accountDatabaseService;
    private readonly IEquityDatabaseService       equityDatabaseService;
    private readonly ITradeDatabaseService        tradeDatabaseService;
    private readonly IPositionSnapshotService     positionSnapshotService;
    private readonly IDatabaseCalculationService  databaseCalculationService;
    private readonly IViewFactory                 viewFactory;

    public PositionsToTotalEquity(IAccountDatabaseService accountDatabaseService, IPositionCalculationService positionCalculationService, IEquityDatabaseService equityDatabaseService, ITradeDatabaseService tradeDatabaseService, IPositionSnapshotService positionSnapshotService, IDatabaseCalculationService databaseCalculationService, IViewFactory viewFactory)
    {
      this.positionCalculationService = positionCalculationService;
      this.accountDatabaseService = accountDatabaseService;
      this.equityDatabaseService = equityDatabaseService;
      this.tradeDatabaseService = tradeDatabaseService;
      this.databaseCalculationService = databaseCalculationService;
      this.viewFactory = viewFactory;
      this.positionSnapshotService = positionSnapshotService;
    }

    public PositionsToTotalEquity.Result[] Calculate(PositionExt[] openPositions, DateTime endDate, AccountExt virtualAccount, bool combineAccounts = false)
    {
      // The ToArray calls below force every deferred query to run before this scope is disposed;
      // returning a lazy sequence would run the queries after the scope has ended.
      using (databaseCalculationService.StartCalculation())
      {
        // Without a virtual account, the name lookup holds only non-virtual accounts keyed by ID;
        // with one, it holds just that account.
        Dictionary<long, AccountExt> accountMapper = virtualAccount == null ? accountDatabaseService.GetAll().Where(e => !e.Virtual).ToDictionary(e => e.ID, e => e) : new Dictionary<long, AccountExt> { { virtualAccount.ID, virtualAccount } };

        // Both the view creation and the grouping are deferred, so each enumeration of views takes
        // the snapshots again. With a virtual account, every view is grouped under its ID whatever
        // the view's own AccountID. Without one, -1 is passed as the quantity-modifier account.
        IEnumerable<IGrouping<long, OpenPositionView>> views = virtualAccount == null ? CreateOpenPositionViews(openPositions, endDate, -1).GroupBy(e => e.AccountID) : CreateOpenPositionViews(openPositions, endDate, virtualAccount.ID).GroupBy(e => virtualAccount.ID);
        if (combineAccounts && virtualAccount == null)
        {
          // A missing equity record counts as zero, so accounts with equity 1000, 500 and none sum
          // to 1500.
          decimal sum = views.Sum(e => GetEquity(endDate, e.Key));

          IEnumerable<OpenPositionView> result = views.SelectMany(e => e);

          // The merged result has an empty account name, and its absolute total spans the
          // positions of every account.
          return new[] { new PositionsToTotalEquity.Result { AccountName = string.Empty, Equity = sum, Elements = CalculatePositionNumbers(result, sum, result.Sum(e => Math.Abs(e.OpenAmountInBase))).ToArray() } };
        }

        // For each account group, this takes the equity for endDate and the sum of absolute
        // position values, then builds the ticker figures and takes the name from the account
        // lookup.
        return views.Select(e => new { Group = e, Equity = GetEquity(endDate, e.Key) }).Select(e => new { Group = e, Sum = e.Group.Sum(a => Math.Abs(a.OpenAmountInBase)) }).Select(e => new Result { AccountName = accountMapper[e.Group.Group.Key].Name, Equity = e.Group.Equity, Elements = CalculatePositionNumbers(e.Group.Group, e.Group.Equity, e.Sum).ToArray() }).ToArray();
      }
    }

    /// <summary>
    /// Returns the stored equity value for the account on that date, or zero when no record exists.
    /// </summary>
    private decimal GetEquity(DateTime date, long accountId)
    {
      IEquity equity = equityDatabaseService.GetByDate(date, accountId);
      if (equity != null)
        return equity.Value;
      return decimal.Zero;
    }

    private IEnumerable<PositionsToTotalEquity.PositionNumbers> CalculatePositionNumbers(IEnumerable<OpenPositionView> views, decimal equity, decimal totalAbsolute)
    {
      foreach (IGrouping<string, OpenPositionView> group in views.GroupBy(p => p.Ticker))
      {
        // If either the equity or the absolute total is zero, no rows are produced and Elements
        // ends up empty. For example, a ticker with positions of +300 and -100, equity 1000 and an
        // absolute total of 800 gives ValueInBase 200, PercentageToEquity 0.2 and
        // PercentageToEachOther 400/800 = 0.5; these are fractions, not values multiplied by 100.
        if (equity != decimal.Zero && totalAbsolute != decimal.Zero)
          yield return new PositionsToTotalEquity.PositionNumbers()
          {
            Ticker = group.Key,
            PercentageToEquity = group.Sum(p => p.OpenAmountInBase) / equity,
            ValueInBase = group.Sum(p => p.OpenAmountInBase),
            PercentageToEachOther = group.Sum(p => Math.Abs(p.OpenAmountInBase)) / totalAbsolute
          };
      }
    }

    private IEnumerable<OpenPositionView> CreateOpenPositionViews(PositionExt[] positions, DateTime date, long accountId)
    {
      foreach (PositionExt position in positions)
      {
        // The quantity modifier is looked up for the given account and the position's opening
        // trade, then applied when taking the snapshot.
        PositionSnapshot snapshot = positionSnapshotService.GetSnapshot(this.accountDatabaseService.Load(position.AccountID), position, date, this.accountDatabaseService.GetQuantityModifier(accountId, position.OpenTradeID));
        // Positions without a snapshot on the date are left out; the view itself is built with
        // QuantityModifier.One.
        if (snapshot != null)
          yield return this.viewFactory.CreateOpenPositionView(position, snapshot, QuantityModifier.One, this.accountDatabaseService.Load(position.AccountID), null);
      }
    }

    /// <summary>
    /// Holds the figures for one ticker within one result, as filled in by
    /// CalculatePositionNumbers.
    /// </summary>
    public class PositionNumbers
    {
      private string  ticker;
      private decimal valueInBase;
      private decimal percentageToEquity;
      private decimal percentageToEachOther;

      public string Ticker
      {
        get
        {
          return ticker;
        }
        set
        {
          ticker = value;
        }
      }

      public decimal ValueInBase
      {
        get
        {
          return valueInBase;
        }
        set
        {
          valueInBase = value;
        }
      }

      /// <summary>
      /// Derived from ValueInBase rather than stored, so it always matches the signed value.
      /// </summary>
      public decimal ValueInBaseAbs
      {
        get
        {
          return Math.Abs(ValueInBase);
        }
      }

      public decimal PercentageToEquity
      {
        get
        {
          return percentageToEquity;
        }
        set
        {
          percentageToEquity = value;
        }
      }

      public decimal PercentageToEachOther
      {
        get
        {
          return percentageToEachOther;
        }
        set
        {
          percentageToEachOther = value;
        }
      }
    }

    /// <summary>
    /// Holds one account's name, its equity for the date, and its per-ticker figures.
    /// </summary>
    public class Result
    {
      private string                  accountName;
      private decimal                 equity;
      private PositionsToTotalEquity.PositionNumbers[] elements;

      public string AccountName
      {
        get
        {
          return accountName;
        }
        set
        {
          accountName = value;
        }
      }

      public decimal Equity
      {
        get
        {
          return equity;
        }
        set
        {
          equity = value;
        }
      }

      public PositionsToTotalEquity.PositionNumbers[] Elements
      {
        get
        {
          return elements;
        }
        set
        {
          elements = value;
        }
      }
    }
  }
}
