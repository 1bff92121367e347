/*
 * Holds the account, underlying instrument and bindable leg rows for a new option strategy, and
 * turns them into trades. CreateFromComplexPosition fills a model that closes an existing
 * position. It locks the account and instrument, makes sure the position has an underlying, and
 * adds one row per leg with the quantity negated. SaveTrades loads the underlying and the account,
 * creates one trade for each row marked Close, then repartitions the account's positions and
 * raises PositionsChanged. The two private helpers map a row's option kind and build tickers for
 * legs that have no instrument yet.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.PositionAssignment;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.DomainControls.AddNewStrategy
{
  public class AddNewStrategyModel
  {
    private long accountId;
    private bool accountEnabled;
    private long instrumentId;
    private bool instrumentEnabled;
    private BindingList<StrategyLegRow> rows;
    private readonly IInstrumentDatabaseService instrumentDatabaseService;
    private readonly Framework.DbServices.ITradeDatabaseService tradeDatabaseService;
    private readonly IAccountDatabaseService accountDatabaseService;

    public AddNewStrategyModel(IInstrumentDatabaseService instrumentDatabaseService, Framework.DbServices.ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService)
    {
      this.instrumentDatabaseService = instrumentDatabaseService;
      this.tradeDatabaseService = tradeDatabaseService;
      this.accountDatabaseService = accountDatabaseService;
      // A new model starts with account and instrument editable; only CreateFromComplexPosition
      // turns them off, since the setters are private.
      this.AccountEnabled = true;
      this.InstrumentEnabled = true;
      this.Rows = new BindingList<StrategyLegRow>();
    }

    public long AccountId
    {
      get
      {
        return this.accountId;
      }
      set
      {
        this.accountId = value;
      }
    }

    public bool AccountEnabled
    {
      get
      {
        return this.accountEnabled;
      }
      private set
      {
        this.accountEnabled = value;
      }
    }

    public long InstrumentId
    {
      get
      {
        return this.instrumentId;
      }
      set
      {
        this.instrumentId = value;
      }
    }

    public bool InstrumentEnabled
    {
      get
      {
        return this.instrumentEnabled;
      }
      private set
      {
        this.instrumentEnabled = value;
      }
    }

    public BindingList<StrategyLegRow> Rows
    {
      get
      {
        return this.rows;
      }
      private set
      {
        this.rows = value;
      }
    }

    public static AddNewStrategyModel CreateFromComplexPosition(IPositionView positionView, IInstrumentDatabaseService instrumentDatabaseService, Framework.DbServices.ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService)
    {
      AddNewStrategyModel addNewStrategyModel = new AddNewStrategyModel(instrumentDatabaseService, tradeDatabaseService, accountDatabaseService);
      addNewStrategyModel.AccountId = positionView.AccountID;
      addNewStrategyModel.AccountEnabled = false;
      // If the position's instrument has no underlying ID, the first leg's instrument is given one
      // through EnsureUnderlying. That ID is copied onto the position's instrument, which is then
      // saved. Legs must not be empty here, or First throws.
      long? underlyingInstrumentId1 = positionView.Instrument.UnderlyingInstrumentID;
      if (!underlyingInstrumentId1.HasValue)
      {
        instrumentDatabaseService.EnsureUnderlying(positionView.Legs.First<LegsView>().Instrument);
        positionView.Instrument.UnderlyingInstrumentID = positionView.Legs.First<LegsView>().Instrument.UnderlyingInstrumentID;
        instrumentDatabaseService.Update(positionView.Instrument);
      }
      AddNewStrategyModel model = addNewStrategyModel;
      long? underlyingInstrumentId2 = positionView.Instrument.UnderlyingInstrumentID;
      // Value throws InvalidOperationException if the ID is still null after the step above.
      model.InstrumentId = underlyingInstrumentId2.Value;
      addNewStrategyModel.InstrumentEnabled = false;
      // Each leg becomes a closing row: a leg quantity of 3 gives -3 and -2 gives 2. Close is true
      // so SaveTrades will use the row. The row reuses the leg's instrument, so SaveTrades skips
      // Ensure for it. TradeDate is local now; Price, Strike and Commission are not set here.
      foreach (LegsView leg in positionView.Legs)
        addNewStrategyModel.Rows.Add(new StrategyLegRow()
        {
          ExpirationDate = leg.ExpirationDate,
          Multiplier = leg.Multiplier,
          CUP = leg.OptionType == OptionType.None ? OptionKind.Underlying : (leg.OptionType == OptionType.Call ? OptionKind.Call : OptionKind.Put),
          Quantity = (decimal) -1 * leg.Quantity,
          Close = true,
          TradeDate = DateTime.Now,
          Instrument = leg.Instrument
        });
      return addNewStrategyModel;
    }

    public static void SaveTrades(AddNewStrategyModel model, IInstrumentDatabaseService instrumentDatabaseService, Framework.DbServices.ITradeDatabaseService tradeDatabaseService, IPositionAssignmentService positionAssignmentService, IAccountDatabaseService accountDatabaseService, IUpdateService updateService)
    {
      // The underlying is loaded once and feeds ticker, currency and parent ID for any leg
      // instrument that must be created.
      Framework.ModelExtension.InstrumentExt instrumentExt1 = instrumentDatabaseService.Load(model.InstrumentId);
      Framework.ModelExtension.AccountExt account = accountDatabaseService.Load(model.AccountId);
      foreach (StrategyLegRow row in model.Rows)
      {
        // Rows with Close false create no trade at all.
        if (row.Close)
        {
          // A row that has no instrument gets one from Ensure. Its ticker comes from
          // CreateShortLegTicker, and it takes the row's multiplier, expiry, option type and
          // strike. The model's InstrumentId is passed as the underlying ID.
          Framework.ModelExtension.InstrumentExt instrumentExt2 = row.Instrument ?? instrumentDatabaseService.Ensure(AddNewStrategyModel.CreateShortLegTicker(row, instrumentExt1.Ticker), instrumentExt1.Ticker, instrumentExt1.Ticker, instrumentExt1.ISOCurrencySymbol, instrumentExt1.Type == InstrumentType.None ? InstrumentType.CryptoCurrency : InstrumentType.SpotCurrency, row.Multiplier, row.ExpirationDate, AddNewStrategyModel.getOptionType(row.CUP), row.Strike, new long?(model.InstrumentId), "");
          // The commission is always stored as negative: both 2.5 and -2.5 become -2.5. Each trade
          // gets a fresh GUID string.
          tradeDatabaseService.Create(row.Quantity, row.Price, row.TradeDate, Guid.NewGuid().ToString(), Math.Abs(row.Commission) * -1M, "", instrumentExt2, 0, account, 1M);
        }
      }
      // Repartitioning runs once, after every trade exists. The notification then lets
      // PositionsChanged handlers, such as the one in XtraReportDockContent that calls
      // UpdateContent, redraw.
      positionAssignmentService.RepartitionPositionsAllByAccount(account, false);
      updateService.RaisePositionsChanged();
    }

    private static OptionType getOptionType(OptionKind cup)
    {
      switch (cup)
      {
        case OptionKind.Underlying:
          return OptionType.None;
        case OptionKind.Call:
          return OptionType.Call;
        case OptionKind.Put:
          return OptionType.Put;
        // Any unlisted kind maps to None, the same as Underlying.
        default:
          return OptionType.None;
      }
    }

    /// <summary>
    /// Underlying rows reuse the underlying ticker. Options get: underlying ticker, a space, the
    /// expiry as yyMMdd, C or P, then the strike in G29. For example, a strike of 105.50 prints as
    /// "105.5". ExpirationDate must have a value for option rows, or Value throws.
    /// </summary>
    private static string CreateShortLegTicker(StrategyLegRow row, string underlyingTicker)
    {
      if (row.CUP == OptionKind.Underlying)
        return underlyingTicker;
      return new StringBuilder().Append(underlyingTicker).Append(' ').Append(row.ExpirationDate.Value.ToString("yyMMdd")).Append(row.CUP == OptionKind.Call ? "C" : "P").Append(row.Strike.ToString("G29")).ToString();
    }
  }
}
