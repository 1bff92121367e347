/*
 * Builds per-account summary values and publishes them through a subject. These values are base
 * currency, trade count, last import date and total equity when there is one. Requests arrive
 * through ForceRefresh or SetValueHolder and are throttled, so only the last request in a 750 ms
 * quiet period is calculated. The calculation runs on a background task. The latest request is
 * kept so Reset can rerun it at once, skipping the throttle, and results reach subscribers through
 * GetAccountSubject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Properties;
using PriraTor.ServiceModel;

public sealed class TradeSnapshotPublisher : IAccountDataSource
{
    private readonly IAccountDatabaseService accountDatabaseService;

    private readonly ITradeDatabaseService tradeDatabaseService;

    private readonly IDatabaseCalculationService calculationService;

    /// <summary>
    /// Feeds the throttled pipeline built in InitializeReactive.
    /// </summary>
    private ISubject<AccountValueHolder> refreshRequests = new Subject<AccountValueHolder>();

    private ISubject<Dictionary<AccountExt, Dictionary<string, object>>> calculationResults = new Subject<Dictionary<AccountExt, Dictionary<string, object>>>();

    private IDisposable refreshSubscription;

    /// <summary>
    /// Stays null until the first calculation, so an early Reset falls back to all non-virtual
    /// accounts.
    /// </summary>
    private AccountValueHolder lastRequest;

    private readonly TimeSpan throttleInterval = TimeSpan.FromMilliseconds(750);
    public TradeSnapshotPublisher(IAccountDatabaseService accountDatabaseService, ITradeDatabaseService tradeDatabaseService, IDatabaseCalculationService calculationService)
    {
        this.accountDatabaseService = accountDatabaseService;
        this.tradeDatabaseService = tradeDatabaseService;
        this.calculationService = calculationService;
        InitializeReactive();
    }
    public void InitializeReactive()
    {
        // Disposing the old subscription first stops repeated calls from stacking subscriptions,
        // which would calculate each request more than once.
        refreshSubscription?.Dispose();

        // Throttle waits for 750 ms with no new request. For example, requests at 0, 300 and 600
        // ms give one calculation, for the third, at about 1350 ms.
        refreshSubscription = refreshRequests
            .Throttle(throttleInterval)
            .Subscribe(q => LoadPageCalculations(q)); 
    }
    public void ForceRefresh(AccountValueHolder pageType)
    {
        refreshRequests.OnNext(pageType);
    }
    public void Initialize() => InitializeReactive();

    public void SetValueHolder(AccountValueHolder valueHolder) => ForceRefresh(valueHolder);

    public void Reset()
    {
        // Calls the calculation directly, so it is not throttled.
        LoadPageCalculations(lastRequest);
    }

    public ISubject<Dictionary<AccountExt, Dictionary<string, object>>> GetAccountSubject() => calculationResults;
 
    private void LoadPageCalculations(AccountValueHolder activeRichTradeNoteType)
    {
        lastRequest = activeRichTradeNoteType;

        PerformCalculation(activeRichTradeNoteType);
    }

    private void PerformCalculation(AccountValueHolder activeRichTradeNoteType)
    {
        // The caller does not wait, and calculations for close requests can run at the same time.
        Task.Factory.StartNew(() =>
        {
            try
            {
                // The calculation scope is disposed when the block exits, including on the early
                // returns below.
                using (calculationService.StartCalculation())
                {
                    Thread.CurrentThread.CurrentUICulture = Settings.Default.Language;

                    // These early returns publish nothing, so subscribers keep their previous
                    // results.
                    if (AppState.DBUnderClose || AppState.MainForm.isAutoStart)
                    {
                        return;
                    }

                    if(AppState.IsSessionLoading)
                        return;

                    // Get all results
                   Dictionary<AccountExt, Dictionary<string, object>> results = activeRichTradeNoteType?.GetValueFactory().Invoke();

                    // With no holder, or a factory that returns null, each non-virtual account
                    // gets an empty entry.
                    if (results == null)
                    {
                        results = new Dictionary<AccountExt, Dictionary<string, object>>();
                        foreach (var account in accountDatabaseService.GetAllNonVirtual())
                        {
                            results[account] = new Dictionary<string, object>();
                        }
                    }

                    // Calculate the data            
                    foreach (var account in results.Keys)
                    {
                        // Values are written into the existing inner dictionaries, overwriting any
                        // the factory gave under the same keys.
                        var currencyInfo = AppState.GetCulture(account.BaseCurrency);

                        results[account][StringResources.GetDbInfoBaseCurrency()] = new CurrencyItem(account.BaseCurrency, "Currency");
                        results[account][StringResources.GetDbInfoNumberOfTrades()] = new CurrencyItem(GetTradeCount(account).ToString());
                        results[account][StringResources.GetDbInfoLastImportDate()] = new CurrencyItem(account.LastImportDate.ToString());

                        // Total equity is added only when the equity list has an entry, using its
                        // last value formatted as currency in the account's culture.
                        var lastTrade = account.EquityList.LastOrDefault();
                        if (lastTrade != null)
                            results[account][StringResources.GetDbInfoTotalEquity()] = new CurrencyItem(lastTrade.Value.ToString("C", currencyInfo));
                    }
                    // Publishes on the background thread, not the caller's thread.
                    calculationResults.OnNext(results);

                }
            }
            catch (Exception ex)
            {
                // Failures are shown to the user instead of being lost inside the task.
                UiFeedbackHost.ShowExceptionReport(ex);
            }
        });
    }

    /// <summary>
    /// Scans every trade once per account, so cost grows with trades times accounts.
    /// </summary>
    private int GetTradeCount(AccountExt account) => tradeDatabaseService.GetAll().Count(a => a.AccountID == account.ID);
}
