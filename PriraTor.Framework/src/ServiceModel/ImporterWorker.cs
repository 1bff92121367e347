/*
 * Imports one parsed broker statement into the journal database for one account, either on the
 * thread created by Initialize or directly through AddStatement. AddStatement downloads missing
 * currency rates on a task while it handles security transfers and refreshes temporary trades. It
 * then waits for that task, strips already stored data from the statement in six parallel thread
 * pool items, and writes rates, trades, cash transactions, equity, orders and prices in a fixed
 * order. One ImportCacheWorkingContext per statement is shared by all steps, and the statement
 * object is changed in place. Further methods bind cash transactions, orders and option
 * combinations to positions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PriraTor;
using PriraTor.Common;
using PriraTor.Common.Import;
using PriraTor.Common.Feedback;
using PriraTor.Common.License;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Database.Extensibility.Services;
using PriraTor.StrategyRecognition;
using PriraTor.ObjectModel;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.StrategyRecognition;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace PriraTor.ServiceModel
{
    public partial class ImporterWorker : IImporterWorker {

      #region Members

      /// <summary>
      /// Account set by Initialize. DetermineAccountID, RequestConversionRates and AddOrders read
      /// this field, while most other steps use the account passed to AddStatement, so the two can
      /// differ.
      /// </summary>
      private AccountExt Account;
      private IImportPlugin ImportPlugin;
      private ImportContext Context;
      private ImportService.ImportButton ImportButton;
      /// <summary>
      /// Stays null before Initialize and when Initialize runs with test true; ImportRunning treats
      /// null as not running, and Start needs a non-null thread.
      /// </summary>
      private System.Threading.Thread _workerThread;
      private readonly IAccountDatabaseService accountDatabaseService;
      private readonly ICashTransactionDatabaseService cashTransactionDatabaseService;
      private readonly IEquityDatabaseService equityDatabaseService;
      private readonly IPositionCalculationService positionCalculationService;
      private readonly IStrategyAssigner strategyAssigner;
      private readonly IPositionAssignmentService positionAssignmentService;
      private readonly ITradeDatabaseService tradeDatabaseService;
      private readonly ILastAssignedCloseTradeDatabaseService lastAssignedCloseTradeDatabaseService;
      private readonly IHandledTranserDatabaseService handledTranserDatabaseService;
      private readonly IUIFeedbackService feedbackService;
      private readonly IOrderDatabaseService orderDatabaseService;
      private readonly IInstrumentDatabaseService instrumentDatabaseService;
      private readonly IPositionDatabaseService positionDatabaseService;
      private readonly IAutoMapperService autoMapperService;
      private readonly ITagDatabaseService tagDatabaseService;
      private readonly IPriceHistoryWorkingContext priceHistoryWorkingContext;
      private readonly ICurrencyRateSeachService currencyRateSeachService;
      private readonly ICurrencyRateDatabaseService currencyRateDatabaseService;
      private readonly ISettingsService settingsService;
      private readonly IQuoteFeedService quoteFeedService;
      private readonly ILicenseService licenseService;
      private readonly IPriceHistoryDatabaseService priceHistoryDatabase;
      #endregion //Members

      #region Methods

      /// <summary>
      /// Hauptklasse für den Import, benötigt die Datenbankservices, das Feedback,
      /// den StrategyAssigner etc...
      /// </summary>
      public ImporterWorker(IAccountDatabaseService accountDatabaseService,
                            ICashTransactionDatabaseService cashTransactionDatabaseService,
                            IEquityDatabaseService equityDatabaseService,
                            IPositionCalculationService positionCalculationService,
                            IUIFeedbackService feedbackService,
                            IStrategyAssigner strategyAssigner,
                            IPositionAssignmentService positionAssignmentService,
                            ITradeDatabaseService tradeDatabaseService,
                            IHandledTranserDatabaseService handledTranserDatabaseService,
                            IOrderDatabaseService orderDatabaseService,
                            ILastAssignedCloseTradeDatabaseService lastAssignedCloseTradeDatabaseService,
                            IPositionDatabaseService positionDatabaseService,
                            IAutoMapperService autoMapperService,
                            ITagDatabaseService tagDatabaseService,
                            IInstrumentDatabaseService instrumentDatabaseService,
                            ICurrencyRateSeachService currencyRateSeachService,
                            ICurrencyRateDatabaseService currencyRateDatabaseService,
                            IPriceHistoryWorkingContext priceHistoryWorkingContext,
                            IQuoteFeedService quoteFeedService,
                            ILicenseService licenseService,
                            ISettingsService settingsService,
                            IPriceHistoryDatabaseService priceHistoryDatabase) {

        // Only stores the services and calls none of them; nothing happens until Initialize and
        // then Start or AddStatement.
        this.accountDatabaseService = accountDatabaseService;
        this.cashTransactionDatabaseService = cashTransactionDatabaseService;
        this.equityDatabaseService = equityDatabaseService;
        this.positionCalculationService = positionCalculationService;
        this.strategyAssigner = strategyAssigner;
        this.positionAssignmentService = positionAssignmentService;
        this.tradeDatabaseService = tradeDatabaseService;
        this.lastAssignedCloseTradeDatabaseService = lastAssignedCloseTradeDatabaseService;
        this.handledTranserDatabaseService = handledTranserDatabaseService;
        this.feedbackService = feedbackService;
        this.orderDatabaseService = orderDatabaseService;
        this.instrumentDatabaseService = instrumentDatabaseService;
        this.positionDatabaseService = positionDatabaseService;
        this.autoMapperService = autoMapperService;
        this.tagDatabaseService = tagDatabaseService;
        this.priceHistoryWorkingContext = priceHistoryWorkingContext;
        this.currencyRateSeachService = currencyRateSeachService;
        this.currencyRateDatabaseService = currencyRateDatabaseService;
        this.settingsService = settingsService;
        this.quoteFeedService = quoteFeedService;
        this.licenseService = licenseService;
        this.priceHistoryDatabase = priceHistoryDatabase;
      }

      /// <summary>
      /// Must run before Start and AddStatement, because both read Account and Context set here.
      /// </summary>
      public void Initialize(IImportPlugin plugin, ImportContext context, ImportService.ImportButton button, AccountExt account, bool test = false) {
        Account = account;
        Context = context;
        ImportPlugin = plugin;
        ImportButton = button;
        // The thread is created but not started; Start starts it. With test true no thread exists,
        // so the import steps can be called directly on the caller's thread.
        if (test == false)        {
          _workerThread = new System.Threading.Thread(WorkerThread);
        }
      }

      /// <summary>
      /// Explicit interface member, reachable only through IImporterWorker. Thread.Start may run
      /// only once per thread object, so a second Start without a new Initialize throws
      /// ThreadStateException.
      /// </summary>
      void IImporterWorker.Start() {
        _workerThread.Start();
      }
      #endregion //Methods

    /// <summary>
    /// True only while the worker thread is executing; false before Initialize, in test mode and
    /// after the thread ends.
    /// </summary>
    public bool ImportRunning {
        get {
          if (_workerThread is null)
            return false;
          return _workerThread.IsAlive;
        }
}

    #region protected methods

    /// <summary>
    /// Klasse fürs das Konto Assignment
    /// </summary>
    public class ImportAccountAssignmentHelper {
        /// <summary>
        /// The statement is reached only through the internal GetStatement and SetStatement, so
        /// only code in the same assembly can set it.
        /// </summary>
        Plugin.Model.Statement statement;

        internal Plugin.Model.Statement GetStatement() {
            return statement;
        }

        internal void SetStatement(Plugin.Model.Statement value) {
            statement = value;
        }

        /// <summary>
        /// Konto-ID
        /// </summary>
        public string StatementAccountID {
            // Reads through GetStatement, so it throws NullReferenceException until SetStatement
            // has supplied a statement.
            get { return GetStatement().AccountID; }
        }

        private AccountExt dbAccount;
        /// <summary>
        /// zugeordnetes Konto
        /// </summary>
        public AccountExt DbAccount {
            get { return dbAccount; }
            set { dbAccount = value; }
        }
        bool copy;

        /// <summary>
        /// Kopie
        /// </summary>
        public bool Copy {
            get { return copy; }
            set { copy = value; }
        }
        AccountIDResult action;

        /// <summary>
        /// Vorgehen bei der Account-ID
        /// </summary>
        public AccountIDResult Action {
            get { return action; }
            set { action = value; }
        }
    }

    /// <summary>
    /// Entscheidungsfindung für die AccountID
    /// </summary>
    /// <param name="accountIDResult"></param>
    /// <param name="statement"></param>
    /// <param name="targetAccount"></param>
    private void DetermineAccountID(ref AccountIDResult accountIDResult, Plugin.Model.Statement statement, ref AccountExt targetAccount) {
      // Finds the stored account whose AccountID exactly equals the statement's. Both
      // accountIDResult and targetAccount are ref: the user's choice goes back to the caller, and
      // once it is Global no further prompt is shown. targetAccount changes only when an account
      // is found or created.
      AccountExt account = accountDatabaseService.GetAll().FirstOrDefault(e => e.AccountID == statement.AccountID);
      if (account is null) //kein Konto mit dieser ID gefunden
      {
        // Only an empty ID skips the decision, leaving targetAccount as it was.
        if (statement.AccountID != string.Empty) {
          if (accountIDResult != AccountIDResult.Global) {
            // Shows the Account field's ID and name next to the statement's, and the answer
            // replaces accountIDResult for this and later calls.
            accountIDResult = feedbackService.RequestAccountIDDiff($" {Account.AccountID} / {Account.Name} ", $" {statement.AccountID} / {statement.AccountName} ");
          }
          switch (accountIDResult) {
            // Keeps targetAccount unchanged, so the statement goes to the account the caller
            // passed in.
            case AccountIDResult.OriginalAccount:  //Abbruch
              break;
            // Stores false in AskForAccountIDDif and saves the settings at once; targetAccount
            // stays unchanged for this statement.
            case AccountIDResult.Deactivate:
              settingsService.GeneralSettings.AskForAccountIDDif = false;
              settingsService.Save();
              break;
            // Overwrites the ID of the Account field, not of targetAccount, and saves it;
            // targetAccount itself is not replaced.
            case AccountIDResult.CorrectID:  //falsche ID überschreiben
              Account.AccountID = statement.AccountID;
              accountDatabaseService.Update(Account);
              break;
            // Global falls through to NewAccount, so both create an account; only the prompt above
            // differs.
            case AccountIDResult.Global:
            case AccountIDResult.NewAccount: //neues Konto anlegen
              // A statement without a base currency takes the master account's, which makes the
              // check below always pass.
              string baseCurrency = statement.BaseCurrency;
              if (string.IsNullOrEmpty(baseCurrency))
                baseCurrency = accountDatabaseService.MasterAccount().BaseCurrency;
              // A new account is only created in the master account's currency. For example, a EUR
              // statement with a USD master account gets an error status, and targetAccount stays
              // unchanged.
              if (accountDatabaseService.MasterAccount().BaseCurrency == baseCurrency) {
                // Falls back to the account ID when the statement carries no account name.
                string newName = string.IsNullOrEmpty(statement.AccountName) ? statement.AccountID : statement.AccountName;
                // Copies ImporterModule and AssigningMethod from the Account field, so the new
                // account is imported and assigned the same way.
                targetAccount = accountDatabaseService.Create(newName, "", statement.AccountID, "", Account.ImporterModule, "", null, baseCurrency, Account.AssigningMethod, "");
                // ExcludeImport is set after Create and written by a separate Update.
                targetAccount.ExcludeImport = true;
                accountDatabaseService.Update(targetAccount);
              } else {
                feedbackService.AddStatusText(Texts.AccountCurrencyMismatch(), MessageType.Error);
              }
              break;
          }
        }
      } else //für das gefundene Konto wird importiert
{
        targetAccount = account;
      }
    }

    /// <summary>
    /// Main import path. In read-only mode only an error status is shown and nothing is stored.
    /// </summary>
    public void AddStatement(AccountExt account, Plugin.Model.Statement statement, bool setCommissionAlwaysNegative) {
      if (licenseService.ReadOnlyMode) {
        Context.FeedbackService.AddStatusText(Texts.ReadOnlyMode(), MessageType.Error);
        return;
      }

      // Returns silently when every imported list is empty and Margin is 0. ComplexPositions and
      // ConversionRates are not checked, so a statement holding only those is skipped.
      if (statement.Trades.Count == 0 && statement.OpenPositions.Count == 0 && statement.Orders.Count == 0 && statement.TotalEquity.Count == 0 &&
          statement.Margin == 0 && statement.InstrumentPrices.Count == 0 && statement.CashTransactions.Count == 0 && statement.Transfers.Count == 0 && statement.PriceHistory.Count == 0)
        return;
      Context.FeedbackService.AddStatusText(Texts.ImportingStatement(), MessageType.Status);
      // One cache for this account serves every later step. ImportData refreshes its trades after
      // AddTrades, so later steps see the new trades.
      var cache = new ImportCacheWorkingContext(account, tradeDatabaseService, positionDatabaseService, instrumentDatabaseService, accountDatabaseService, orderDatabaseService);

      // Rate download runs in parallel with AddTransfers and UpdateTemporaryTrades. Those two read
      // rates through currencyRateSeachService, and downloaded rates are only stored later by
      // AddConversionRates, so they cannot use the rates fetched here.
      var conversionRatesTask = Task.Factory.StartNew(() => RequestConversionRates(statement));

      AddTransfers(account, statement, cache);
      UpdateTemporaryTrades(account, statement, cache);

      // Must finish before RemoveKnownData, because RemoveKnownConversionRates filters the list
      // this task fills. RequestConversionRates catches its own exceptions, so Wait does not throw
      // for them.
      conversionRatesTask.Wait();

      // Known data is removed before anything is written, so re-importing an overlapping statement
      // adds only new records.
      RemoveKnownData(account, statement, cache);
      ImportData(account, statement, cache, setCommissionAlwaysNegative);
      AssignPositions(account, statement, cache);
      // DateTime.MinValue means the statement has no end date; LastImportDate is then left
      // unchanged.
      if (statement.EndDate != DateTime.MinValue) {
        account.LastImportDate = statement.EndDate;
        accountDatabaseService.Update(account);
      }
    }

    /// <summary>
    /// Only transfers whose TransferID and TransferID2 are both unknown are offered to the user.
    /// ToDictionary throws if two stored handled transfers share a TransferID.
    /// </summary>
    private void AddTransfers(AccountExt account, Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      if (statement.Transfers.Count > 0) {
        //bereits importierte laden
        Dictionary<string, IHandledTransfer> imported = handledTranserDatabaseService.GetAll().ToDictionary(e => e.TransferID);
        //neue Transfers raussuchen
        var newTransfers = from tr in statement.Transfers
                           where !imported.ContainsKey(tr.TransferID) && !imported.ContainsKey(tr.TransferID2)
                           select new Transfer(tr);

        // Materializes the query once, so the form edits the same Transfer objects that the
        // filters below read.
        var allImportedTransfers = new List<ITransfer>(newTransfers);

        if (allImportedTransfers.Count > 0) {
          // Unless the form returns OK, nothing is booked or recorded, so the same transfers are
          // offered again on the next import.
          if (feedbackService.RequestTransfersForm(allImportedTransfers) == DialogResultEx.OK) {
            // Incoming transfers are booked only with InAction None; outgoing ones only with an
            // OutAction other than None.
            ProcessIncomingTransfers(allImportedTransfers.Where(e => e.Direction == InOut.In && e.InAction == IAction.None), cache, account);
            ProcessOutgoingTransfers(allImportedTransfers.Where(e => e.Direction == InOut.Out && e.OutAction != OAction.None), cache, account);

            // Every new transfer is recorded under TransferID2, including ones left without an
            // action, so none is offered again. The check above tests both TransferID and
            // TransferID2 against these stored IDs.
            foreach (var transfer in allImportedTransfers) { // alle irgendwie behandelten Transfers eintragen
              handledTranserDatabaseService.Create(transfer.TransferID2, (transfer.Direction == InOut.In) ? TransferDirection.In : TransferDirection.Out, account.ID);
            }
          }
        }
      }
}

    /// <summary>
    /// For each candidate currency, dates are first moved to the configured market close time and
    /// deduplicated. For example, candidates at 09:30 and 15:00 on one day become one date at the
    /// close time, so only one request is made for that day.
    /// </summary>
    private void RequestConversionRates(Plugin.Model.Statement statement) {
      try {
        if (statement.ConversionRateDownloadCandidates.Count == 0)
          return;
        Context.FeedbackService.AddStatusText(Texts.RequestingConversionRates(), MessageType.Status);
        foreach (string currency in statement.ConversionRateDownloadCandidates.Keys) {
          var dates = statement.ConversionRateDownloadCandidates[currency].Select(e => ToMarketCloseTime(e)).Distinct();
          foreach (var date in dates) {
            // A stored rate on the same calendar day skips the download. A found rate from another
            // day still triggers a request.
            var dbrate = currencyRateSeachService.BinarySearch(currency, date, Account.ID);
            if (dbrate != null) {
              if (dbrate.Date.Date == date.Date)
                continue;
            }
            // Rates are requested against the Account field's base currency; only results with
            // CurrencyQueryResult.Ok are added.
            var rate = Context.CurrencyRateService.GetCurrencyRate(date, currency, Account.BaseCurrency);
            if (rate.Message == CurrencyQueryResult.Ok) {
              // Appends to the statement while the main thread is busy with transfers and
              // temporary trades. The main thread reads this list only after the task has been
              // awaited.
              statement.ConversionRates.Add(new Plugin.Model.Statement.ConversionRate(currency, date, rate.Value));
            }
          }
        }
      } catch (Exception e) {
        // Any exception is shown and ends the whole download; rates added before it stay in the
        // statement.
        Context.FeedbackService.ShowExceptionMessage(e);
      }
    }

    /// <summary>
    /// verarbeitet eingehende importierte Transfers
    /// </summary>
    /// <param name="transfers"></param>
    private void ProcessIncomingTransfers(IEnumerable<ITransfer> transfers, ImportCacheWorkingContext cache, AccountExt account) {
      // Each incoming transfer becomes an open trade with commission 0, the TransferID and flag
      // value 128, where normally imported trades pass 0.
      foreach (var transfer in transfers) {
        if (transfer.InAction == IAction.None) {
          // The cast holds because AddTransfers builds every item with new Transfer(tr); another
          // ITransfer type would throw InvalidCastException.
          var originalTransfer = ((Transfer)transfer).GetStatementTransfer();
          //neuen Trade eintragen
          InstrumentExt instrument = this.instrumentDatabaseService.Load(originalTransfer.Instrument.ID);
          this.tradeDatabaseService.Create(transfer.Quantity, transfer.Price, transfer.Date, transfer.TransferID, instrument, 0, string.Empty, account.ID, 128, originalTransfer.ExchangeRate, null, OpenCloseFlag.Open, "", null);
          // The last-assigned record for this account and instrument has its TradeID set to null
          // after the new trade is added.
          var lastAssignedPosition = this.lastAssignedCloseTradeDatabaseService.LoadByAccountAndInstrumentID(account.ID, originalTransfer.Instrument.ID);
          if (lastAssignedPosition != null) {
            lastAssignedPosition.TradeID = null;
            this.lastAssignedCloseTradeDatabaseService.Update(lastAssignedPosition);
          }
        }
      }
    }

    /// <summary>
    /// For every outgoing transfer, the last-assigned record is reset first; then Split adds a
    /// close trade and Withdrawal reduces stored trades.
    /// </summary>
    private void ProcessOutgoingTransfers(IEnumerable<ITransfer> originalTransfers, ImportCacheWorkingContext cache, AccountExt account) {
      foreach (var transfer in originalTransfers) {
        var originalTransfer = ((Transfer)transfer).GetStatementTransfer();
        InstrumentExt instrument = this.instrumentDatabaseService.Load(originalTransfer.Instrument.ID);
        var lastAssignedPosition = this.lastAssignedCloseTradeDatabaseService.LoadByAccountAndInstrumentID(account.ID, instrument.ID);
        if (lastAssignedPosition != null) {
          lastAssignedPosition.TradeID = null;
          this.lastAssignedCloseTradeDatabaseService.Update(lastAssignedPosition);
        }

        // Split books a close trade under TransferID2 with flag value 256.
        if (transfer.OutAction == OAction.Split) {
          // neuen Trade eintragen
          this.tradeDatabaseService.Create(transfer.Quantity, transfer.Price, transfer.Date, transfer.TransferID2, instrument, 0, string.Empty, account.ID, 256, originalTransfer.ExchangeRate, null, OpenCloseFlag.Close, "", null);
        }

        else if (transfer.OutAction == OAction.Withdrawal) {
          // Takes cached trades of the instrument whose shares have the same sign as the transfer
          // quantity, oldest first.
          var matchingTrades = cache.Trades.Where(e => e.Instrument.ID == instrument.ID && e.Shares * transfer.Quantity > 0).OrderBy(e => e.Date);
          // For example, a withdrawal of 150 with trades of 100 and 80: the 100 trade is deleted,
          // 50 remain, and the 80 trade is reduced to 30.
          decimal shares = transfer.Quantity;

          var tradeEnumerator = matchingTrades.GetEnumerator();
          bool hasTrade = tradeEnumerator.MoveNext();
          // The loop runs while shares is at least 0 and trades remain.
          while (shares >= 0 && hasTrade) {
            var t = tradeEnumerator.Current;
            if (t.Shares <= shares)  {
              this.tradeDatabaseService.Delete(t);
              shares -= t.Shares;
            } else {
              t.Shares -= shares;
              this.tradeDatabaseService.Update(t);
              break;
            }
            hasTrade = tradeEnumerator.MoveNext(); 
          }
        }
      }
    }

    /// <summary>
    /// aktualisiert temporäre Trades mit den Werten aus dem Statement
    /// </summary>
    private void UpdateTemporaryTrades(AccountExt account, Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      // ToArray takes a snapshot of the temporary trades, so updating them does not disturb the
      // enumeration.
      foreach (TradeExt trade in cache.Trades.Where(e => e.Temporary).ToArray()) {
        foreach (Plugin.Model.Statement.Trade originalTrade in statement.Trades) {
          // Compares the statement's TransactionID as given, without
          // ImportHelper.GetRealTransactionID.
          if (originalTrade.TransactionID == trade.TransactionID) {
            decimal exchangeRateToBase = 1;
            // The rate stays 1 when the instrument is in the account's base currency or when no
            // stored rate is found.
            if (account.BaseCurrency != trade.Instrument.ISOCurrencySymbol) {
              var rate = currencyRateSeachService.BinarySearch(trade.Instrument.ISOCurrencySymbol, originalTrade.Date, account.ID);
              if (rate != null) {
                exchangeRateToBase = rate.Value;
              }
            }
            trade.ExchangeRateToBase = exchangeRateToBase;
            trade.Price = originalTrade.OriginalPrice;
            trade.Shares = originalTrade.Quantity;
            // A Relative commission is divided by the rate and an Absolute one is kept. For
            // example, 2 at rate 0.5 gives 4 for Relative and 2 for Absolute.
            trade.Commission = originalTrade.CommissionType_ == Plugin.Model.Statement.Trade.CommissionType.Relative ? originalTrade.CommissionInBaseCurrency / exchangeRateToBase : originalTrade.CommissionInBaseCurrency;
            // Temporary is copied from the statement, so a trade no longer marked temporary
            // becomes permanent. Its TransactionID is stored, so RemoveKnownTrades later drops it
            // from the statement and it is not inserted twice.
            trade.Temporary = originalTrade.Temporary;
            tradeDatabaseService.Update(trade);
          }
        }
      }
    }

    /// <summary>
    /// entfernt parallel alle bereits vorhandenen Daten aus dem Statement
    /// </summary>
    private void RemoveKnownData(AccountExt account, Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      // The count of 6 must equal the number of RunOnThreadPoolWithResult calls below. With fewer
      // calls Wait would never return, and with more Signal would throw.
      var tasks = new CountdownEvent(6);

      // Each worker filters a different statement list, so they can run at the same time.
      // RunOnThreadPoolWithResult signals in finally, so one failing worker does not block Wait.
      RunOnThreadPoolWithResult(e => RemoveKnownConversionRates(statement, account), tasks);
      RunOnThreadPoolWithResult(e => RemoveKnownTrades(statement, cache), tasks);
      RunOnThreadPoolWithResult(e => RemoveKnownInstrumentPrices(statement, cache), tasks);
      RunOnThreadPoolWithResult(e => RemoveKnownCashTransactions(statement, cache), tasks);
      RunOnThreadPoolWithResult(e => RemoveKnownEquities(statement, cache), tasks);
      RunOnThreadPoolWithResult(e => RemoveKnownOrders(statement, cache), tasks);

      // Blocks until all six workers have signalled, so ImportData sees the filtered statement.
      tasks.Wait();
    }

    private void ImportData(AccountExt account, Plugin.Model.Statement statement, ImportCacheWorkingContext cache, bool setCommissionAlwaysNegative) {
      // Rates are stored first, so trades and cash transactions find them when they look rates up.
      AddConversionRates(account, statement);
      AddTrades(account, statement, cache, setCommissionAlwaysNegative);
      // Runs after AddTrades and before the steps that look trades up in the cache by transaction
      // ID.
      cache.UpdateTrades();
      AddCashTransactions(account, statement, cache);
      AddEquity(account, statement);
      AddOrders(statement, cache);
      AddInstrumentPrices(statement, cache);
      AddHistoricalPrices(statement, cache);
    }

    private void RemoveKnownConversionRates(Plugin.Model.Statement statement, AccountExt account) {
      // Stored rates of this account equal to exactly 1 are deleted and left out of matching. A
      // statement rate for such a date therefore stays in the statement and is stored again.
      ICurrencyRate[] accountRates = currencyRateDatabaseService.GetByAccountID(account.ID);
      var existingRates = new List<ICurrencyRate>();
      foreach (ICurrencyRate rate in accountRates) {
        if (rate.Value == 1) {
          currencyRateDatabaseService.Delete(rate);
        } else {
          existingRates.Add(rate);
        }
      }

      // Groups new and stored rates by currency; only currencies present in both are compared.
      var newRatesByCurrency = statement.ConversionRates.GroupBy(e => e.Currency).ToDictionary(e => e.Key, e => e.ToList());
      var existingRatesByCurrency = existingRates.GroupBy(e => e.ISOCurrencySymbol).ToDictionary(e => e.Key, e => e.ToList());
      foreach (string currency in newRatesByCurrency.Keys) {
        if (existingRatesByCurrency.ContainsKey(currency)) {
          // Walks both date-sorted lists in step. For example, with new days 1, 2, 3 and a stored
          // day 2: day 1 is earlier and skipped, day 2 matches and is removed, day 3 is later so
          // the stored list advances and ends, and day 3 stays.
          var newRates = newRatesByCurrency[currency].OrderBy(e => e.Date).GetEnumerator();
          bool hasNewRate = newRates.MoveNext();
          var knownRates = existingRatesByCurrency[currency].OrderBy(e => e.Date).GetEnumerator();
          bool hasKnownRate = knownRates.MoveNext();
          while (hasNewRate && hasKnownRate) {
            // Dates less than one second apart count as the same. Removing from
            // statement.ConversionRates here works because OrderBy enumerates its own sorted copy.
            if (Math.Abs((newRates.Current.Date - knownRates.Current.Date).TotalSeconds) < 1) {
              statement.ConversionRates.Remove(newRates.Current);
              hasNewRate = newRates.MoveNext();
            } else if (newRates.Current.Date < knownRates.Current.Date) {
              hasNewRate = newRates.MoveNext();
            } else if (newRates.Current.Date > knownRates.Current.Date) {
              hasKnownRate = knownRates.MoveNext();
            }
          }
        }
      }
    }

    private void RemoveKnownInstrumentPrices(Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      // Runs on a pool thread and may create instruments through the cache while it checks.
      statement.InstrumentPrices.RemoveAll(price => IsInstrumentPriceKnown(price, cache));
    }

    /// <summary>
    /// A price counts as known when the closest stored bar of the same size, daily or one-minute,
    /// is less than one second from its date.
    /// </summary>
    private bool IsInstrumentPriceKnown(Plugin.Model.Statement.InstrumentPrice price, ImportCacheWorkingContext cache) {
      DateTime? expDate = null;
      // DateTime.MinValue and DateTime.MaxValue both mean no expiration and become null.
      if (price.ExpirationDate != DateTime.MinValue && price.ExpirationDate != DateTime.MaxValue) {
        expDate = price.ExpirationDate;
      }

      var instrument = cache.EnsureInstrument(price.Ticker, price.Name, price.UnderlyingSymbol, price.Currency, price.Type, price.Multiplier, expDate, price.OptionType, price.Strike, null, "");
      // When no instrument can be ensured, the price counts as known and is removed from the
      // statement.
      if (instrument is null) {
        return true;
      }
      var closestPriceHistory = priceHistoryWorkingContext.GetClosestDate(instrument.ID, price.Daily ? BarSize.Daily : BarSize.Minute1, price.Date);
      if (closestPriceHistory != null) {
        if (Math.Abs((closestPriceHistory.Date - price.Date).TotalSeconds) < 1) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Known orders are collected first and removed after the loop, because removing from
    /// statement.Orders inside its own foreach would throw InvalidOperationException.
    /// </summary>
    private void RemoveKnownOrders(Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      var knownOrders = new List<Plugin.Model.Statement.Order>();
      foreach (Plugin.Model.Statement.Order order in statement.Orders) {
        DateTime? expDate = null;
        InstrumentExt underlyingInstrumentExt = null;
        if (order.ExpirationDate != DateTime.MinValue && order.ExpirationDate != DateTime.MaxValue) {
          expDate = order.ExpirationDate;
        }
        // Options get their underlying ensured as a CFD with multiplier 1, so the option
        // instrument can carry its ID.
        if (order.Type == InstrumentType.OPTION) {
          underlyingInstrumentExt = instrumentDatabaseService.Ensure(order.UnderlyingSymbol, order.UnderlyingSymbol, order.UnderlyingSymbol, order.Currency, InstrumentType.CFD, 1, null, 0, 0, null, "");
        }
        long? underlyingInstrumentID = null;
        if (underlyingInstrumentExt != null)
          underlyingInstrumentID = underlyingInstrumentExt.ID;
        var instrument = instrumentDatabaseService.Ensure(order.Ticker, order.Name, order.UnderlyingSymbol, order.Currency, order.Type, order.Multiplier, expDate, order.OptionType, order.Strike, underlyingInstrumentID, "");
        foreach (IOrder dbOrder in cache.Orders) {
          // An order is known when a cached order has the same instrument, the same whole second,
          // the same price and the same converted order type. Matching two cached orders adds it
          // twice, and the second Remove returns false.
          if (dbOrder.InstrumentID == instrument.ID && IsSameSecond(order.Date, dbOrder.Date) && order.Price == dbOrder.Price && ConvertOrderType(order.OrderType) == dbOrder.OrderType) {
            knownOrders.Add(order);
          }
        }
      }
      foreach (var order in knownOrders) {
        statement.Orders.Remove(order);
      }
    }

    /// <summary>
    /// Compares down to whole seconds and ignores fractions. For example, 10:00:05.1 and 10:00:05.9
    /// match, but 10:00:05.9 and 10:00:06.0 do not, though they are less than a second apart.
    /// </summary>
    private static bool IsSameSecond(DateTime first, DateTime second) {
      return first.Date == second.Date && first.Hour == second.Hour && first.Minute == second.Minute && first.Second == second.Second;
    }

    private void RemoveKnownTrades(Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      // Stored IDs were saved through ImportHelper.GetRealTransactionID, so statement IDs go
      // through it too before the comparison.
      var knownTransactionIDs = new List<string>();
      foreach (TradeExt trade in cache.Trades) {
        knownTransactionIDs.Add(trade.TransactionID);
      }
      statement.Trades.RemoveAll(trade => knownTransactionIDs.Contains(ImportHelper.GetRealTransactionID(trade.TransactionID)));
    }

    private void AddConversionRates(AccountExt account, Plugin.Model.Statement statement) {
      // Distinct with CurrencyRateSkeletonComparer keeps one entry per currency and exact date.
      // Values are ignored, so the first of two differing values wins.
      currencyRateDatabaseService.CreateBulk(account.ID, statement.ConversionRates.Select(e => new CurrencyRateSkeleton() { Currency = e.Currency, Date = e.Date, Value = e.Value }).Distinct(new CurrencyRateSkeletonComparer()));
    }

    private void RemoveKnownCashTransactions(Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      // After the statement is filtered against the cache, every stored temporary cash transaction
      // is deleted.
      statement.CashTransactions.RemoveAll(cashTransaction => IsCashTransactionKnown(cashTransaction, cache));
      cashTransactionDatabaseService.DeleteTemporaryAll();
    }

    /// <summary>
    /// A cash transaction is known when its shortened ID equals a stored ID, or when a stored one
    /// has the same date, currency and type. So once a USD dividend of a date is stored, every USD
    /// dividend of exactly that date in the statement counts as known.
    /// </summary>
    private bool IsCashTransactionKnown(Plugin.Model.Statement.CashTransaction cashTransaction, ImportCacheWorkingContext cache) {
      foreach (ICashTransaction dbCashTransaction in cache.CashTransactions) {
        if (cashTransaction.TransactionID != null) {
          if (cashTransactionDatabaseService.GetRealTransactionID(cashTransaction.TransactionID) == dbCashTransaction.TransactionID) {
            return true;
          }
        }
        if (dbCashTransaction.Date == cashTransaction.Date && dbCashTransaction.ISOCurrencySymbol == cashTransaction.Currency && dbCashTransaction.Type == cashTransaction.TransactionType) {
          return true;
        }
      }
      return false;
    }

    private void RemoveKnownEquities(Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      // An equity value counts as known when a cached value has exactly the same date; the value
      // itself is not compared.
      statement.TotalEquity.RemoveAll(equity => cache.Equities.Any(e => e.Date == equity.Date));
    }

    private void AddTrades(AccountExt account, Plugin.Model.Statement statement, ImportCacheWorkingContext cache, bool setCommissionAlwaysNegative) {
      int processedTrades = 0;
      // Progress is reported about every 5 percent. For example, 250 trades give a step of 12;
      // below 20 trades the step is 1 and every trade reports.
      int percentage = statement.Trades.Count / 20;
      if (percentage == 0) {
        percentage = 1;
      }
      List<TradeSkeleton> quickTrades = new List<TradeSkeleton>();
      // Trades are handled in date order, so earlier trades are written before later ones.
      foreach (var trade in statement.Trades.OrderBy(id => id.Date)) {
        // Trades with quantity 0 are skipped with a warning and not counted as processed, but the
        // final status still reports the full statement count.
        if (trade.Quantity == 0) {
          Context.FeedbackService.AddStatusText(string.Format(Texts.TradeWithoutQuantity(), trade.Ticker, trade.Date), MessageType.Warning);
          continue;
        }

        // AddTrade's parameter named convertToUSD receives setCommissionAlwaysNegative, and its
        // isTemporary parameter receives statement.HasFXTrades.
        TradeSkeleton quickImportTrade = AddTrade(trade, cache, account, setCommissionAlwaysNegative, statement.HasFXTrades);
        if (quickImportTrade != null)
          quickTrades.Add(quickImportTrade);

        processedTrades++;

        if (processedTrades % percentage == 0) {
          Context.FeedbackService.ReportProgress(Texts.ImportingTrades(), statement.Trades.Count, processedTrades);
        }
      }
      if (quickTrades.Count > 0) {
        // Trades returned as skeletons are inserted in one bulk call after the loop; the others
        // were already written by AddTrade.
        this.tradeDatabaseService.BulkInsert(quickTrades);
      }
      Context.FeedbackService.AddStatusText(string.Format(Texts.TradesImported(), statement.Trades.Count), MessageType.Info);
    }

      /// <summary>
      /// Returns null when it wrote the trade itself, or a TradeSkeleton for the caller's bulk
      /// insert. The open trade is looked up in the database, not the cache, by the shortened
      /// OpenTransactionID.
      /// </summary>
      private TradeSkeleton AddTrade(Plugin.Model.Statement.Trade originalTrade, ImportCacheWorkingContext cache, AccountExt account, bool convertToUSD, bool isTemporary) {
      InstrumentExt instrument = GetInstrument(originalTrade, cache);
      decimal exchangeRateToBase = 1;
      exchangeRateToBase = GetExchangeRateToBase(originalTrade, account, instrument, exchangeRateToBase);
      long? openTradeID = null;
      if (originalTrade.OpenTransactionID != null) {
        var postionsDbTrade = tradeDatabaseService.GetByTransactionID(ImportHelper.GetRealTransactionID(originalTrade.OpenTransactionID));
        if (postionsDbTrade != null)
          openTradeID = postionsDbTrade.ID;
      }

      // A non-Absolute commission is divided by the rate, and convertToUSD forces a negative
      // amount. For example, 3 at rate 1.5 gives 2, or -2 with the flag; an Absolute commission of
      // 3 stays 3 or becomes -3.
      decimal commission = convertToUSD ? (-1 * Math.Abs(originalTrade.CommissionInBaseCurrency) / exchangeRateToBase) : (originalTrade.CommissionInBaseCurrency / exchangeRateToBase);
      if (originalTrade.CommissionType_ == Plugin.Model.Statement.Trade.CommissionType.Absolute) {
        commission = convertToUSD ? (-1 * Math.Abs(originalTrade.CommissionInBaseCurrency)) : (originalTrade.CommissionInBaseCurrency);
      }

      // Temporary or tagged trades, and every trade when isTemporary is set, are created one by
      // one, because the created trade is needed for tags and the Temporary flag. The final Update
      // stores those changes.
      if (originalTrade.Temporary || originalTrade.Tags.Count > 0 || isTemporary) {
        var newTrade = this.tradeDatabaseService.Create(originalTrade.Quantity, originalTrade.OriginalPrice, originalTrade.Date, ImportHelper.GetRealTransactionID(originalTrade.TransactionID),
                                     instrument, commission, originalTrade.Exchange, account.ID, 0, exchangeRateToBase, openTradeID, ConvertOpenCloseFlag(originalTrade.OpenCloseIndicator), originalTrade.Note, originalTrade.SettlementDate);
        if (originalTrade.Temporary) {
          newTrade.Temporary = originalTrade.Temporary;
        }
        if (originalTrade.Tags.Count > 0) {
          foreach (string tag in originalTrade.Tags) {
            tagDatabaseService.AddTrade(newTrade, tag);
          }
        }
        tradeDatabaseService.Update(newTrade);
        return null;
      }
      // All other trades become skeletons with flag value 0 and the shortened transaction ID.
      TradeSkeleton newImportTrade = new TradeSkeleton() { Shares = originalTrade.Quantity, Price = originalTrade.OriginalPrice, Date = originalTrade.Date, TransactionID = ImportHelper.GetRealTransactionID(originalTrade.TransactionID),
                    Instrument = instrument, Commission = commission, Exchange = originalTrade.Exchange, AccountID = account.ID, Flags = 0, ExchangeRateToBase = exchangeRateToBase, OpenTradeID = openTradeID,
                    OpenClose = ConvertOpenCloseFlag(originalTrade.OpenCloseIndicator), Notes = originalTrade.Note, SettlementDate = originalTrade.SettlementDate};
      return newImportTrade;
    }

    /// <summary>
    /// Anything other than Close, including an unset indicator, maps to Open.
    /// </summary>
    private static Database.Extensibility.Enums.OpenCloseFlag ConvertOpenCloseFlag(Plugin.Model.Statement.Trade.OpenClose odlIndicator) {
      if (odlIndicator == Plugin.Model.Statement.Trade.OpenClose.Open)
        return Database.Extensibility.Enums.OpenCloseFlag.Open;
      else if (odlIndicator == Plugin.Model.Statement.Trade.OpenClose.Close)
        return Database.Extensibility.Enums.OpenCloseFlag.Close;
      return Database.Extensibility.Enums.OpenCloseFlag.Open;
    }

    /// <summary>
    /// The statement's own ConversionRate wins. Otherwise a stored rate is looked up only when the
    /// instrument currency differs from the account's base currency, and without a match the passed
    /// value is returned.
    /// </summary>
    private decimal GetExchangeRateToBase(Plugin.Model.Statement.Trade originalTrade, AccountExt account, InstrumentExt instrument, decimal exchangeRateToBase) {
      if (originalTrade.ConversionRate.HasValue) {
        exchangeRateToBase = originalTrade.ConversionRate.Value;
      } else if (account.BaseCurrency != instrument.Currency) {
        var rate = currencyRateSeachService.BinarySearch(instrument.Currency, originalTrade.Date, account.ID);
        if (rate != null) {
          exchangeRateToBase = rate.Value;
        }
      }

      return exchangeRateToBase;
    }

    private InstrumentExt GetInstrument(Plugin.Model.Statement.Trade originalTrade, ImportCacheWorkingContext cache) {
      InstrumentExt instrument;
      // A trade carrying a full instrument is mapped with autoMapperService and returned; the
      // lookup and underlying checks below run only otherwise.
      if (originalTrade.Instrument != null)
        instrument = autoMapperService.Map<IHistoricalInstrument, InstrumentExt>(originalTrade.Instrument);
      else {
        instrument = GetAndCreateInstrument(originalTrade, cache, originalTrade.Exchange);

        // Options and futures options get an underlying ensured as a CFD with multiplier 1. The
        // instrument is written back only when its stored underlying ID differs.
        if (instrument.Type == InstrumentType.OPTION || instrument.Type == InstrumentType.FOP) {
          InstrumentExt underlying = cache.EnsureInstrument(instrument.UnderlyingSymbol, instrument.UnderlyingSymbol, instrument.UnderlyingSymbol, instrument.ISOCurrencySymbol, InstrumentType.CFD, 1, null, 0, 0, null, "");
          if (instrument.UnderlyingInstrumentID != underlying.ID) {
            instrument.UnderlyingInstrumentID = underlying.ID;
            this.instrumentDatabaseService.Update(instrument);
          }
        }
      }

      return instrument;
    }

    private InstrumentExt GetAndCreateInstrument(Plugin.Model.Statement.Trade originalTrade, ImportCacheWorkingContext cache, string exchange) {
      DateTime? expDate = null;
      if (originalTrade.ExpirationDate != DateTime.MinValue && originalTrade.ExpirationDate != DateTime.MaxValue) {
        expDate = originalTrade.ExpirationDate;
      }
      string underlying = originalTrade.UnderlyingSymbol;
      // Without an underlying symbol the ticker is used, so plain stocks are their own underlying.
      if (string.IsNullOrEmpty(underlying))
        underlying = originalTrade.Ticker;
      bool needUpdate = false;
      InstrumentExt instrument = cache.EnsureInstrument(originalTrade.Ticker, originalTrade.Name, underlying, originalTrade.Currency, originalTrade.Type, originalTrade.Multiplier, expDate, originalTrade.OptionType, originalTrade.Strike, null, exchange);
      //Prüfung, ob sich das UnderlyingSymbol geändert hat
      if (string.IsNullOrEmpty(instrument.UnderlyingSymbol)) {
        instrument.UnderlyingSymbol = underlying;
        needUpdate = true;
      }
      // ConId is overwritten whenever the statement's value differs. The other fields are only
      // filled when they are empty.
      if (instrument.ConId != originalTrade.ConId) {
        instrument.ConId = originalTrade.ConId;
        needUpdate = true;
      }
      // Only an empty string counts as missing here; a null PrimaryExchange is left as it is.
      if (instrument.PrimaryExchange == string.Empty) {
        instrument.PrimaryExchange = exchange;
        needUpdate = true;
      }
      if (instrument.DownloadSymbol is null || instrument.DownloadSymbol == string.Empty) {
        if (originalTrade.DownloadSymbol != string.Empty) {
          instrument.DownloadSymbol = originalTrade.DownloadSymbol;
          needUpdate = true;
        }
      }
      // All changes are written in one Update, and only when at least one field changed.
      if (needUpdate)
        instrumentDatabaseService.Update(instrument);
      return instrument;
    }

      /// <summary>
      /// fügt die Cashtransactions des Statements in die DB ein
      /// </summary>
      /// <param name="account"></param>
      /// <param name="statement"></param>
      private void AddCashTransactions(AccountExt account, Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      int processedCashTransactions = 0;
      // Same progress step as AddTrades: the count divided by 20, at least 1.
      int percentage = statement.CashTransactions.Count / 20;
      if (percentage == 0) {
        percentage = 1;
      }

      List<CashTransactionSkeleton> skeletons = new List<CashTransactionSkeleton>();
      foreach (var cashTransaction in statement.CashTransactions) {
        decimal exchRate = 1;
        // The rate stays 1 in the base currency. Otherwise the statement's rate wins, then a
        // stored rate, and 1 again when neither exists.
        if (cashTransaction.Currency != account.BaseCurrency) {
          decimal? exchageRateField = cashTransaction.ConversionRate;
          if (exchageRateField.HasValue)
            exchRate = exchageRateField.Value;
          else {
            var importedCurRate = currencyRateSeachService.BinarySearch(cashTransaction.Currency, cashTransaction.Date, account.ID);
            if (importedCurRate != null) {
              exchRate = importedCurRate.Value;
            }
          }
        }

        var skeleton = new CashTransactionSkeleton() {Date = cashTransaction.Date, Value = cashTransaction.Value, Type = cashTransaction.TransactionType, AccountID = account.ID,
                                              Description = cashTransaction.Description, ISOCurrencySymbol = cashTransaction.Currency, BindOpenTradeID = null,
                                              Temporary = cashTransaction.Temporary, ExchangeRate = exchRate, TransactionID = GetRealTransactionID(cashTransaction.TransactionID), ReportDate = cashTransaction.ReportDate };
        processedCashTransactions++;

        if (processedCashTransactions % percentage == 0) {
          Context.FeedbackService.ReportProgress(Texts.ImportingCashTransactions(), statement.CashTransactions.Count, processedCashTransactions);
        }

        // Binding goes through the cache, which ImportData refreshed after AddTrades, so trades
        // from this statement can be found.
        if (cashTransaction.BindingOpenTransactionID != string.Empty) {
          var trade = cache.GetTradeByTransactionID(cashTransaction.BindingOpenTransactionID);
          if (trade != null)
            skeleton.BindOpenTradeID = trade.ID;
        }
        skeletons.Add(skeleton);
      }
      // All skeletons are saved in one call after the loop, even when the list is empty.
      cashTransactionDatabaseService.BulkSave(skeletons);
      Context.FeedbackService.AddStatusText(string.Format(Texts.CashTransactionsImported(), statement.CashTransactions.Count), MessageType.Info);
    }

    private void AddEquity(AccountExt account, Plugin.Model.Statement statement) {
      var dt = new DateTime(1973, 1, 1);
      // Only values above 0 and dated after the fixed cutoff are stored. The status text still
      // reports the full statement count.
      equityDatabaseService.CreateBulk(statement.TotalEquity.Where(e => e.Date > dt && e.Value > 0).Select(e => new EquitySkeleton() { AccountID = account.ID, Date = e.Date, Value = e.Value }));
      Context.FeedbackService.AddStatusText(string.Format(Texts.EquitiesImported(), statement.TotalEquity.Count), MessageType.Info);
    }

    /// <summary>
    /// Importiert ggf. noch offene Orders
    /// </summary>
    /// <param name="statement"></param>
    private void AddOrders(Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      List<OrderSkeleton> skeletons = new List<OrderSkeleton>();
      foreach (Plugin.Model.Statement.Order order in statement.Orders) {
        DateTime? expDate = null;
        if (order.ExpirationDate != DateTime.MinValue && order.ExpirationDate != DateTime.MaxValue) {
          expDate = order.ExpirationDate;
        }

        InstrumentExt underlyingInstrumentExt = null;
        // Options get their underlying ensured as a CFD with multiplier 1 before the option
        // instrument is ensured.
        if (order.Type == InstrumentType.OPTION) {
          underlyingInstrumentExt = instrumentDatabaseService.Ensure(order.UnderlyingSymbol, order.UnderlyingSymbol, order.UnderlyingSymbol, order.Currency, InstrumentType.CFD, 1, null, 0, 0, null, "");
        }
        long? underlyingInstrumentID = null;
        if (underlyingInstrumentExt != null)
          underlyingInstrumentID = underlyingInstrumentExt.ID;
        var instrument = cache.EnsureInstrument(order.Ticker, order.Name, order.UnderlyingSymbol, order.Currency, order.Type, order.Multiplier, expDate, order.OptionType, order.Strike, underlyingInstrumentID, "");
        // Binds to the cached trade with the order's OpenTradeTransactionID; without a match
        // BindOpenTradeID stays null.
        TradeExt postionsDbTrade = cache.GetTradeByTransactionID(order.OpenTradeTransactionID);
        long? tradeID = null;
        if (postionsDbTrade != null)
          tradeID = postionsDbTrade.ID;
        // ExpirationDate is always stored as null, and AccountID comes from the Account field
        // because this method gets no account parameter.
        var skeleton = new OrderSkeleton() { Price = order.Price, Date = order.Date, ExpirationDate = null, BindOpenTradeID = tradeID, OrderType = ConvertOrderType(order.OrderType), InstrumentID = instrument.ID, AccountID = Account.ID };

        skeletons.Add(skeleton);
      }
      orderDatabaseService.CreateBulk(skeletons);
      if (skeletons.Count > 0)
        Context.FeedbackService.AddStatusText(string.Format(Texts.OrdersImported(), statement.Orders.Count.ToString()), MessageType.Info);
    }

    private void AddInstrumentPrices(Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      List<IPriceHistory> quickPrices = new List<IPriceHistory>();
      foreach (var price in statement.InstrumentPrices) {
        DateTime? expDate = null;
        if (price.ExpirationDate != DateTime.MinValue && price.ExpirationDate != DateTime.MaxValue) {
          expDate = price.ExpirationDate;
        }

        // The instrument is ensured before the date check, so even a price with an invalid date
        // can create an instrument.
        var instrument = cache.EnsureInstrument(price.Ticker, price.Name, price.UnderlyingSymbol, price.Currency, price.Type, price.Multiplier, expDate, price.OptionType, price.Strike, null, "");
        // Dates before the year 1900 or equal to DateTime.MaxValue are reported and skipped.
        if (price.Date < new DateTime(1900, 1, 1) || price.Date == DateTime.MaxValue) {
          Context.FeedbackService.AddStatusText(string.Format(Texts.InvalidPriceDate(), price.Date.ToString()), MessageType.Warning);
        } else {
          var pricehistory = new HistoricalPrice(instrument.ID, price.Date, price.Daily ? BarSize.Daily : BarSize.Minute1, price.Open, price.Close, price.Low, price.High, 0);
          quickPrices.Add(pricehistory);
        }
      }
      // All valid prices go to the quote feed in one call.
      quoteFeedService.UpdatePriceHistory(quickPrices, false);
    }

    private void AddHistoricalPrices(Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      List<IPriceHistory> quickPrices = new List<IPriceHistory>();
      foreach (HistoricalInstrument price in statement.PriceHistory) {
        // The instrument is ensured before the emptiness check, so an entry without bars still
        // creates it.
        var instrument = cache.EnsureInstrument(price.Ticker, price.Description, price.UnderlyingSymbol, price.Currency, price.Type, price.Multiplier, price.ExpirationDate, price.OptionType, price.Strike, null, price.Exchange);
        if (price.HistoricalPrices.IsEmpty)
          continue;
        // The earliest and latest bar dates bound a single query for stored bars of this
        // instrument.
        DateTime start = price.HistoricalPrices.Min(e => e.Date);
        DateTime end = price.HistoricalPrices.Max(e => e.Date);
        //bereits vorhandene Historien vorab laden, um sie nicht doppelt einzutragen
        var existingHistory = priceHistoryDatabase.GetByInstrumentIDOnDateRange(instrument.ID, start, end).ToDictionary(id => new PriceHistoryKey(id.BarSize, id.Date));

        if (price.HistoricalPrices.Count() > 0) {
          // TryDequeue drains the statement's queue, so a second pass over the same statement adds
          // nothing.
          while (price.HistoricalPrices.TryDequeue(out var hp)) {
            if (existingHistory.ContainsKey(new PriceHistoryKey(hp.BarSize, hp.Date)) == false) {
              // Only bars not yet stored get the instrument ID and are passed on.
              hp.InstrumentID = instrument.ID;
              quickPrices.Add(hp);
            }
          }
        }
      }
      quoteFeedService.UpdatePriceHistory(quickPrices, true);
    }

    /// <summary>
    /// überträgt die Bindings von Dividenden auf die passenden Korrekturbuchungen und entfernt die Dividenden
    /// </summary>
    private void UpdateCashTransactionBindings() {
      // Stored dividends are grouped by date, currency and value. A dividend correction with the
      // same three values takes the dividend's trade and split position bindings, and the dividend
      // is deleted.
      var cashTransactions = cashTransactionDatabaseService.GetAll();
      var dividends = cashTransactions.Where(e => e.Type == CashTransactionType.Dividend).ToLookup(
                      e => Tuple.Create(e.Date, e.ISOCurrencySymbol, e.Value)
                );

      var corrections = from x in cashTransactions
                   where x.Type == CashTransactionType.DividendCorrection
                   select x;
      // ToList fixes the list of corrections before any update or delete runs.
      foreach (var correction in corrections.ToList()) {
        var t = Tuple.Create(correction.Date, correction.ISOCurrencySymbol, correction.Value);
        if (dividends.Contains(t)) {
          // With several matching dividends each is applied in turn, so the last non-null binding
          // wins, and all of them are deleted.
          foreach (var item in dividends[t]) {
            if (item.BindOpenTradeID != null) {
              correction.BindOpenTradeID = item.BindOpenTradeID;
              cashTransactionDatabaseService.Update((ICashTransaction)correction);
            }
            if (item.BindSplitPositionID != null) {//SplitBinding auch
              correction.BindSplitPositionID = item.BindSplitPositionID;
              cashTransactionDatabaseService.Update((ICashTransaction)correction);
            }
            cashTransactionDatabaseService.Delete((ICashTransaction)item);
          }
        }
      }
    }

    /// <summary>
    /// bindet Cashtransactions ohne Binding über das Produkt bzw. Split/Merge über die ConID an Positionen
    /// </summary>
    private void UpdateSplitBindings(Plugin.Model.Statement statement, ImportCacheWorkingContext cache) {
      // Two passes. First, cash transactions without a binding ID but with a BindgingProduct are
      // bound to a position of that ticker; then split and merge entries with a ConID are bound to
      // the position open on their date.
      var unboundTransactions = statement.CashTransactions.Where(e => string.IsNullOrWhiteSpace(e.BindingOpenTransactionID) && !string.IsNullOrWhiteSpace(e.BindgingProduct)).ToArray();
      ICashTransaction dbTrade;
      if (unboundTransactions.Any()) {
        foreach (var casht in unboundTransactions) {
          // Only dividends, bond interest, withholding tax, payment in lieu and split or merge
          // entries are rebound; other types are skipped.
          if (casht.TransactionType == CashTransactionType.BondInterest || casht.TransactionType == CashTransactionType.Dividend || casht.TransactionType == CashTransactionType.SplitMerge ||
              casht.TransactionType == CashTransactionType.FeeIncSplitMerge || casht.TransactionType == CashTransactionType.WithholdingTax || casht.TransactionType == CashTransactionType.PaymentInLieu) {
            // Loads the stored transaction by the shortened ID, the same way AddCashTransactions
            // saved it.
            dbTrade = cashTransactionDatabaseService.LoadByTransactionID(GetRealTransactionID(casht.TransactionID));
            if (dbTrade != null) {
              var candidatesForSplit = cache.GetByTicker(casht.BindgingProduct);
              PositionExt trdForSplit = null;
              double min = double.MaxValue;
              if (candidatesForSplit != null) {
                // A single candidate is used only when the stored transaction is not dated before
                // the position's start.
                if (candidatesForSplit.Count() == 1) {
                  if (dbTrade.Date >= candidatesForSplit.Single().StartDate)
                    trdForSplit = candidatesForSplit.Single();
                } else {
                  //sonst zeitlich nächste Position suchen
                  foreach (var pos in candidatesForSplit) {
                    // Otherwise the position whose EndDate is closest to BindingDate wins, and
                    // positions without an EndDate are never chosen. For example, ends 80 and 12
                    // days away from BindingDate pick the second.
                    if (pos.EndDate.HasValue) {
                      var delta = Math.Abs((pos.EndDate.Value - casht.BindingDate).TotalMilliseconds);
                      if (delta < min) {
                        min = delta;
                        trdForSplit = pos;
                      }
                    }
                  }
                }
                if (trdForSplit != null) {
                  dbTrade.BindOpenTradeID = trdForSplit.OpenTradeID;
                  cashTransactionDatabaseService.Update(dbTrade);
                  // The position is recalculated and saved after the binding changes.
                  positionCalculationService.RecalculateAll(trdForSplit);
                  positionDatabaseService.Update(trdForSplit);
                }
              }
            }
          }
        }
      }

      var splitTransactions = statement.CashTransactions.Where(e => e.ConID.HasValue).Where(e => e.TransactionType == CashTransactionType.SplitMerge || e.TransactionType == CashTransactionType.FeeIncSplitMerge);

      foreach (var ctrans in splitTransactions.ToArray()) {
        dbTrade = cashTransactionDatabaseService.LoadByTransactionID(GetRealTransactionID(ctrans.TransactionID));
        if (dbTrade != null && ctrans.ConID.HasValue) {
          var allPositions = cache.GetPositionsForConid(ctrans.ConID);
          if (allPositions != null && allPositions.Any()) {
            // Picks the first position of the ConID that started strictly before the transaction
            // and, if closed, ended after it.
            var p = allPositions.FirstOrDefault(e => e.StartDate < ctrans.Date && (e.IsClosed ? e.EndDate.Value > ctrans.Date : true));
            if (p != null) {
              dbTrade.BindOpenTradeID = p.OpenTradeID;
              cashTransactionDatabaseService.Update(dbTrade);
            }
          }
        }
      }
    }

    /// <summary>
    /// Order types other than Market and Limit map to NotDefined.
    /// </summary>
    private static PriraTor.Common.OrdrType ConvertOrderType(Plugin.Model.Statement.Order.OrdrType orderType) {
      if (orderType == Plugin.Model.Statement.Order.OrdrType.Market) {
        return PriraTor.Common.OrdrType.Market;
      } else if (orderType == Plugin.Model.Statement.Order.OrdrType.Limit) {
        return PriraTor.Common.OrdrType.Limit;
      }
      return PriraTor.Common.OrdrType.NotDefined;
    }

    private void UpdateOrderBindings(AccountExt account) {
      // Only orders that are not yet bound are processed.
      var orders= from x in account.Orders
                                              where x.BindOpenTradeID == null
                                              select x;
      var positions = account.Positions.Select(e => e).ToArray();

      foreach (IOrder o in orders.ToArray()) {
        foreach (PositionExt posexpext in positions.Where(e => e.Instrument.ID == o.InstrumentID)) {
          // Binds to a position of the same instrument that started at or before the order and has
          // no end or ends after it. For example, a position ending exactly at the order date is
          // not used.
          if ((posexpext.StartDate <= o.Date && posexpext.EndDate is null) ||
              (posexpext.StartDate <= o.Date && posexpext.EndDate.HasValue && posexpext.EndDate.Value > o.Date)) {
            o.BindOpenTradeID = posexpext.OpenTradeID;
            orderDatabaseService.Update(o);
            positionCalculationService.OrdersChanged(posexpext);
            positionDatabaseService.Update(posexpext);
            // break makes each order bind to the first matching position only, after that
            // position's orders were recalculated and saved.
            break;
          }
        }
      }
    }

    private void AssignStrategies(Plugin.Model.Statement statement, ImportCacheWorkingContext cache, AccountExt account) {
      foreach (var complexPosition in statement.ComplexPositions) {
        try {
          var comboPositions = new List<PositionExt>();
          // Collects the positions for every component open trade ID of the statement's
          // combination.
          foreach (string componentID in complexPosition.ComponentIDs) {
            var allIDs = cache.GetByOpenTradeID(componentID);
            if (allIDs != null)
              comboPositions.AddRange(allIDs);
          }

          // Only combinations with more than one position become complex positions.
          if (comboPositions.Count > 1) {
            // Candidates are kept only when their CUPS count equals the number of collected
            // positions.
            var allCandidates = strategyAssigner.GetStrategyCandidates(comboPositions.First().Instrument.UnderlyingSymbol, comboPositions, account.ID).Where(e => e.StrategyHelper.CUPS.Count() == comboPositions.Count).ToArray();
            if (allCandidates.Count() == 1) {
              // With exactly one candidate it is created as is, and the statement's Strategy and
              // Name are not applied.
              strategyAssigner.CreateComplexPosition(allCandidates.First());
            } else {  //Assignment durchführen 
              // Otherwise a custom assignment runs, and only the first helper is used. A statement
              // Strategy or Name, when not blank, then overrides the spread field and the
              // instrument description.
              List<ComplexPositionHelper> helpers = strategyAssigner.AssignCustomStrategy(comboPositions.ToArray());
              if (helpers.Any()) {
                var pos = strategyAssigner.CreateComplexPosition(helpers.First()); //Komplexposition aus den Positionen wird erstellt
                if (!String.IsNullOrWhiteSpace(complexPosition.Strategy)) {
                  pos.SpreadField = complexPosition.Strategy;
                }
                //für custom strategies wird der Name von Hand aktualisiert
                if (!String.IsNullOrWhiteSpace(complexPosition.Name)) {
                  pos.Instrument.Description = complexPosition.Name;
                  instrumentDatabaseService.Update(pos.Instrument);
                }
              }
            }
          }
        } catch (Exception e) {
          // An error is reported with message and stack trace, and the loop goes on with the next
          // combination.
          feedbackService.AddStatusText(e.Message, MessageType.Error);
          feedbackService.AddStatusText(e.StackTrace, MessageType.Error);
        }
      }
    }

    /// <summary>
    /// kürzt die Transaktions-ID auf die maximal speicherbare Länge
    /// </summary>
    /// <param name="transactionID"></param>
    /// <returns></returns>
    private string GetRealTransactionID(string transactionID) {
      // For example, a 120-character ID keeps its first 98 characters. A null ID stays null.
      if (transactionID != null && transactionID.Length > 98)
        return transactionID.Substring(0, 98);
      return transactionID;
    }

    private void UpdateLastAssigned(AccountExt account) {
      // Only cash transactions with a binding are checked.
      var resCtrans = account.CashTransactions.Where(x => x.BindOpenTradeID.HasValue).ToArray();
      if (resCtrans.Count() == 0)
        return;
      var allPositions = account.Positions.ToArray();
      var openPositionLookup = new Dictionary<long, PositionExt>();
      foreach (var position in allPositions) {
        // The indexer is used instead of ToDictionary, so a repeated OpenTradeID keeps the last
        // position rather than throwing.
        openPositionLookup[position.OpenTradeID] = position;
      }
      var positionLookup = allPositions.ToDictionary(e => e.ID);

      List<ICashTransaction> ctrLookup = new List<ICashTransaction>();
      // Keeps cash transactions whose bound trade is not the opening trade of any position of the
      // account.
      foreach (var item in resCtrans) {
        if (item.BindOpenTradeID.HasValue)
          if (!openPositionLookup.ContainsKey(item.BindOpenTradeID.Value))
            ctrLookup.Add(item);
      }
      foreach (var ptrade in tradeDatabaseService.GetAllPTrades()) {
        foreach (var item in ctrLookup) {
          if (ptrade.TradeID == item.BindOpenTradeID && positionLookup.ContainsKey(ptrade.PositionID)) {
            PositionExt pos = positionLookup[ptrade.PositionID];
            // A PTrade for the bound trade moves the binding to its position's OpenTradeID when
            // the entry is an option exercise or the PTrade's shares have the same sign as the
            // position's. For example, a position of 200 with a PTrade of 100 matches, but a
            // PTrade of -100 does not.
            if (item.Type == CashTransactionType.OptionExercise || Math.Sign(pos.Shares) == Math.Sign(ptrade.Shares)) {
              item.BindOpenTradeID = pos.OpenTradeID;
              cashTransactionDatabaseService.Update(item);
              // break leaves the inner loop after one cash transaction is rebound for this PTrade.
              break;
            }
          }
        }
      }
    }

    #endregion //protected methods

    #region private methods

    private bool RunOnThreadPoolWithResult(WaitCallback handler, CountdownEvent countdownEvent) {
      // Returns QueueUserWorkItem's result. Exceptions are shown instead of escaping the pool
      // thread, and Signal runs in finally so the countdown always reaches zero.
      return ThreadPool.QueueUserWorkItem(e => {
        try {
          handler(e);
        } catch (Exception exception) {
          this.Context.FeedbackService.ShowExceptionMessage(exception);
        } finally {
          countdownEvent.Signal();
        }
      });
    }

    private DateTime ToMarketCloseTime(DateTime date) {
      // For example, any time on a day with MarketCloseTime 22:00 becomes 22:00 on that same day.
      return date.Date + settingsService.GeneralSettings.MarketCloseTime;
    }

    #endregion //private methods

    private sealed class CurrencyRateSkeletonComparer : IEqualityComparer<CurrencyRateSkeleton> {
      /// <summary>
      /// Rates are equal when date and currency match; the value is ignored, which lets Distinct
      /// drop a second rate for the same day.
      /// </summary>
      public bool Equals(CurrencyRateSkeleton first, CurrencyRateSkeleton second) {
        if (first.Date != second.Date)
          return false;
        return first.Currency == second.Currency;
      }

      public int GetHashCode(CurrencyRateSkeleton rate) {
        // Hashes only the fields Equals compares, so equal skeletons always hash alike; a null
        // Currency throws NullReferenceException.
        return rate.Currency.GetHashCode() ^ rate.Date.GetHashCode();
      }
    }
  }
}
