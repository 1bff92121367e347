/*
 * Runs a portfolio risk calculation on a background task and hands its results to chart code.
 * ReCalculate raises a generation counter, clears a reset event, and builds a new PMPT instance
 * under a lock from the database services. Only the run that is still the latest when it ends sets
 * the event again. The result properties and Wait block on that event, then read the shared PMPT
 * under the same lock and return copies. Legend check changes are tracked as a set of hidden
 * series names and passed on to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XtraCharts;
using PriraTor.Calculations;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class RiskAnalysisProvider
    {
        /// <summary>
        /// Starts unset, so any reader that calls before the first ReCalculate blocks until some
        /// run finishes.
        /// </summary>
        readonly ManualResetEventSlim _ResetEvent = new ManualResetEventSlim(false);
        readonly object _PmptLock = new object();
        /// <summary>
        /// Incremented once per ReCalculate call; each run compares its own number with this one to
        /// tell whether a newer run was started after it.
        /// </summary>
        int _Generation;

        readonly IAccountDatabaseService _AccountDatabaseService;
        readonly ICashTransactionDatabaseService _CashTransactionDatabaseService;
        readonly IEquityDatabaseService _EquityDatabaseService;
        readonly IInstrumentDatabaseService _InstrumentDatabaseService;
        readonly IPriceHistoryDatabaseService _PriceHistoryDatabaseService;
        readonly ISettingsService _SettingsService;

        public delegate void LegendChangedEventHandler(object sender, LegendItemCheckedEventArgs args);

        public event LegendChangedEventHandler LegendCheckChanged;

        /// <summary>
        /// Holds the names of the series the user has unchecked in the legend; as a set, it keeps
        /// each name at most once.
        /// </summary>
        public HashSet<string> TemporaryNonVisibleItems = new HashSet<string>();

        /// <summary>
        /// Replaced by each run and read by the properties, always under _PmptLock.
        /// </summary>
        PMPT _Pmpt;

        public RiskAnalysisProvider(
            IAccountDatabaseService accountDatabaseService,
            ICashTransactionDatabaseService cashTransactionDatabaseService,
            IInstrumentDatabaseService instrumentDatabaseService,
            IPriceHistoryDatabaseService priceHistoryDatabaseService,
            IEquityDatabaseService equityDatabaseService,
            ISettingsService settingsService)
        {
            _AccountDatabaseService = accountDatabaseService;
            _CashTransactionDatabaseService = cashTransactionDatabaseService;
            _EquityDatabaseService = equityDatabaseService;
            _InstrumentDatabaseService = instrumentDatabaseService;
            _PriceHistoryDatabaseService = priceHistoryDatabaseService;
            _SettingsService = settingsService;
        }

        /// <summary>
        /// Returns at once, while the work runs on a task. Calling again before a run finishes
        /// makes readers wait for the newer run: if two calls take generations 1 and 2, run 1 ends,
        /// sees 2, and leaves the event unset; run 2 ends and sets it.
        /// </summary>
        public void ReCalculate(
            IEquity[] equities,
            decimal rfr,
            decimal mar,
            DateTime startDate,
            DateTime endDate,
            PMPT.CalculationPeriod calculationPeriod)
        {
            var generation = Interlocked.Increment(ref _Generation);
            // The reset comes after the increment, so readers block from here until the run
            // holding the newest generation ends.
            _ResetEvent.Reset();

            Task.Factory.StartNew(
                () =>
                {
                    try
                    {
                        // Stops runs from overlapping each other and stops readers from reading
                        // _Pmpt while it is being replaced.
                        lock (_PmptLock)
                        {
                            var accountLookup = _AccountDatabaseService.GetAll().ToDictionary(a => a.ID);
                            // Lazy: the account lookup happens when ToArray runs below, and an
                            // AccountID missing from accountLookup throws, which faults the task.
                            var accounts = equities
                                .Select(eq => eq.AccountID)
                                .Distinct()
                                .Select(acID => accountLookup[acID]);
                            var benchmarks = _InstrumentDatabaseService
                                .GetAll()
                                .Where(instrument => instrument.Benchmark)
                                .ToArray();

                            _Pmpt = new PMPT(
                                _CashTransactionDatabaseService,
                                _EquityDatabaseService,
                                _PriceHistoryDatabaseService,
                                _SettingsService,
                                startDate,
                                endDate,
                                benchmarks,
                                rfr,
                                mar,
                                calculationPeriod);

                            _Pmpt.CheckMeasurementValues();
                            _Pmpt.Calculate(accounts.ToArray());
                        }
                    }
                    finally
                    {
                        // Set even on failure by the latest run, so waiting readers are always released.
                        if (generation == Thread.VolatileRead(ref _Generation))
                            _ResetEvent.Set();
                    }
                })
                .ContinueWith(
                    result =>
                    {
                        // Runs only when the task faulted, passing its AggregateException to the
                        // report.
                        UiFeedbackHost.ShowExceptionReport(result.Exception);
                    },
                    CancellationToken.None,
                    TaskContinuationOptions.OnlyOnFaulted,
                    TaskScheduler.Current);
        }

        /// <summary>
        /// Keeps TemporaryNonVisibleItems in step with the legend before notifying subscribers;
        /// CheckedElement must be a Series, or the cast throws.
        /// </summary>
        public void RaiseLegendCheckChanged(object sender, LegendItemCheckedEventArgs args)
        {
            var seriesName = ((Series)args.CheckedElement).Name;
            if (args.NewCheckState)
            {
                TemporaryNonVisibleItems.Remove(seriesName);
            }
            else
            {
                TemporaryNonVisibleItems.Add(seriesName);
            }

            var handler = LegendCheckChanged;
            handler?.Invoke(sender, args);
        }

        public Dictionary<AccountExt, PortfolioSpecificCalculations> TotalEquityPortfolio
        {
            get
            {
                _ResetEvent.Wait();

                lock (_PmptLock)
                {
                    // _Pmpt stays null if no run got as far as assigning it, which gives an empty
                    // result; otherwise a copy is returned, so later changes to the PMPT
                    // dictionary do not affect what the caller holds.
                    return _Pmpt == null
                        ? new Dictionary<AccountExt, PortfolioSpecificCalculations>()
                        : new Dictionary<AccountExt, PortfolioSpecificCalculations>(_Pmpt.TotalEquityPortfolio);
                }
            }
        }

        public Dictionary<InstrumentExt, PortfolioSpecificCalculations> BenchmarkPortfolios
        {
            get
            {
                _ResetEvent.Wait();

                lock (_PmptLock)
                {
                    return _Pmpt == null
                        ? new Dictionary<InstrumentExt, PortfolioSpecificCalculations>()
                        : new Dictionary<InstrumentExt, PortfolioSpecificCalculations>(_Pmpt.BenchmarkPortfolios);
                }
            }
        }

        public void Wait()
        {
            _ResetEvent.Wait();
        }
    }
}
