/*
 * Coordinates historical and real-time quote downloads between the application and a set of
 * data-feed plugins, using Rx subjects as the channels between them. The plugin named by the
 * master account's historical data module is resolved, initialized with an import context and
 * connected when a download or check needs it, and download requests are then pushed as commands
 * onto a subject. Historical bars published back are buffered, written to the cache and the price
 * history database, and last-element markers or status messages remove instruments from a pending
 * set. A synchronous download blocks on a reset event until that pending set empties, and
 * completed instruments trigger a MaeMfe recalculation for closed positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Common.Interfaces;
using PriraTor.Common.Services;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace PriraTor.ServiceModel
{
    public class QuoteFeedService : IDataFeedChannels, IStockChartDataProvider, IQuoteFeedService
    {
        /// <summary>
        /// Channels shared with plugins and other consumers; each is a plain Subject, so items
        /// pushed before a subscriber attaches are not replayed to it.
        /// </summary>
        private readonly ISubject<DownloadCommand> _downloadElements = new Subject<DownloadCommand>();
        private readonly ISubject<SubscriptionChange> _realTimeSubscriptions = new Subject<SubscriptionChange>();
        private readonly ISubject<IPriceHistory> _historicalDataStream = new Subject<IPriceHistory>();
        private readonly ISubject<DataFeedStatusMessage> _statusMessages = new Subject<DataFeedStatusMessage>();
        private readonly ISubject<IQuoteUpdateElement> _realTimeDataStream = new Subject<IQuoteUpdateElement>();

        /// <summary>
        /// Sorted by ShortDescription in the constructor, so ImportPlugins and every plugin lookup
        /// see them in that order.
        /// </summary>
        private readonly List<IDataFeedPlugin> _plugins = new List<IDataFeedPlugin>();
        private readonly IUIFeedbackService _uiFeedbackService;
        private readonly IQuoteFeedCache _cache;
        /// <summary>
        /// Plugin already initialized and connected by RegisterPlugin; null means the next
        /// RegisterPlugin call will initialize and connect whichever plugin the master account
        /// names.
        /// </summary>
        private IDataFeedPlugin _selectedPlugin;

        /// <summary>
        /// Backing delegate for QuoteDownloadModuleChanged, updated lock-free by the event
        /// accessors.
        /// </summary>
        private EventHandler _downloadChanged;
        private readonly IPriceHistoryWorkingContext _priceHistoryWorkingContext;
        private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;
        private readonly IPositionDatabaseService _positionDatabaseService;
        private readonly IAccountDatabaseService _accountDatabaseService;
        private readonly IInstrumentDatabaseService _instrumentDatabaseService;
        private readonly IMaeMfeCalculator _maeMfeCalculator;
        private readonly ICurrencyRateSeachService _currencyRateSeachService;
        private readonly ISettingsService _settingsService;
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly IUpdateService _updateService;
        private readonly ICurrencyRateDownloader _currencyRateDownloader;
        private readonly IOrderDatabaseService _orderDatabaseService;
        /// <summary>
        /// IDs of instruments with an outstanding download command; changes are made under a lock
        /// on this set itself. An instrument leaves it when a last historical element or a status
        /// message for it arrives.
        /// </summary>
        private readonly HashSet<long> _instrumentsCount = new HashSet<long>();
        /// <summary>
        /// Signalled whenever the pending set becomes empty; a synchronous download resets it and
        /// then waits on it.
        /// </summary>
        private readonly ManualResetEvent _pendingCompleted = new ManualResetEvent(false);

        public QuoteFeedService(IPositionDatabaseService positionDatabaseService, 
            IAccountDatabaseService accountDatabaseService, IInstrumentDatabaseService instrumentDatabaseService, IMaeMfeCalculator maeMfeCalculator, ICurrencyRateSeachService currencyRateSeachService, IQuoteFeedCache quoteFeedCache, IPriceHistoryDatabaseService priceHistoryDatabaseService, ISettingsService settingsService, IPriceHistoryWorkingContext priceHistoryWorkingContext, IUIFeedbackService uIFeedbackService, ITradeDatabaseService tradeDatabaseService, IUpdateService updateService, ICurrencyRateDownloader currencyRateDownloader, IOrderDatabaseService orderDatabaseService, IEnumerable<IDataFeedPlugin> plugins)
        {
            _positionDatabaseService = positionDatabaseService;
            _accountDatabaseService = accountDatabaseService;
            _instrumentDatabaseService = instrumentDatabaseService;
            _maeMfeCalculator = maeMfeCalculator;
            _currencyRateSeachService = currencyRateSeachService;
            _cache = quoteFeedCache;
            _priceHistoryDatabaseService = priceHistoryDatabaseService;
            _settingsService = settingsService;
            _priceHistoryWorkingContext = priceHistoryWorkingContext;
            _uiFeedbackService = uIFeedbackService;
            _tradeDatabaseService = tradeDatabaseService;
            _updateService = updateService;
            _currencyRateDownloader = currencyRateDownloader;
            _orderDatabaseService = orderDatabaseService;
            // The sort fixes the order returned by ImportPlugins, and Initialize runs last so the
            // stream subscriptions exist before any plugin is handed this service.
            _plugins.AddRange(plugins);
            _plugins.Sort((e, t) => e.ShortDescription.CompareTo(t.ShortDescription));
            Initialize();
        }

        public event EventHandler QuoteDownloadModuleChanged
        {
            add
            {
                // Compare-and-swap loop: combines the handler with the value read, and retries if
                // another thread replaced the delegate between the read and the exchange, so
                // concurrent subscriptions are not lost.
                EventHandler originalValue;
                EventHandler customerValue2 = _downloadChanged;
                do
                {
                    originalValue = customerValue2;
                    EventHandler newValue = (EventHandler) Delegate.Combine(originalValue, value);
                    customerValue2 = Interlocked.CompareExchange(ref _downloadChanged, newValue, originalValue);
                } while (customerValue2 != originalValue);
            }
            remove
            {
                // Same loop for removal; Delegate.Remove returns the delegate unchanged when the
                // handler is not in it, so the exchange still succeeds and nothing changes.
                EventHandler originalValue;
                EventHandler customerValue2 = _downloadChanged;
                do
                {
                    originalValue = customerValue2;
                    var newValue = (EventHandler) Delegate.Remove(originalValue, value);
                    customerValue2 = Interlocked.CompareExchange(ref _downloadChanged, newValue, originalValue);
                } while (customerValue2 != originalValue);
            }
        }

        /// <summary>
        /// Returns the configured plugin only when it differs from the one already connected, or
        /// when none is, and null otherwise; unlike RegisterPlugin it changes no state.
        /// </summary>
        private IDataFeedPlugin EmitPluginIfChanged()
        {
            var view = GetPluginView(this._accountDatabaseService.MasterAccount().HistoricalDataModule);
            if (view != null && (_selectedPlugin == null || _selectedPlugin.ID != view.Plugin.ID))
            {
                return view.Plugin;
            }

            return null;
        }

        /// <summary>
        /// Resolves the master account's configured module to a plugin and, if it is not the one
        /// already selected, builds an import context, initializes the plugin with it and this
        /// service, then connects. Returns true whenever the configured module resolves, even if
        /// nothing had to be done, and false when it does not, in which case downloads are skipped.
        /// </summary>
        private bool RegisterPlugin()
        {
            var view = GetPluginView(this._accountDatabaseService.MasterAccount().HistoricalDataModule);
            if (view != null)
            {
                // Comparing by ID means selecting the same plugin again does not reconnect it;
                // SetHistoricalPlugin and Destruct null the selection to force this branch.
                if (this._selectedPlugin == null || this._selectedPlugin.ID != view.Plugin.ID)
                {
                    this._selectedPlugin = view.Plugin;
                    var context = ImportService.GetActiveContext(this._accountDatabaseService.MasterAccount(), this._uiFeedbackService, this._currencyRateSeachService, this._settingsService, this._tradeDatabaseService, this._instrumentDatabaseService, this._positionDatabaseService, this._currencyRateDownloader, this._accountDatabaseService, _orderDatabaseService);
                    this._selectedPlugin.Initialize(context, this);
                    this._selectedPlugin.Connect();
                }
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Wires the internal streams; each call adds another set of subscriptions, so the
        /// constructor's single call is what keeps each batch processed once.
        /// </summary>
        public void Initialize()
        {
            // Only bars with Source Historical are persisted, so cached bars republished by
            // LoadOfflineData, which are marked Cache, reach other subscribers without being
            // written again. Bars are collected for up to five seconds or 5000 items, whichever
            // comes first, and empty windows are dropped.
            _historicalDataStream.Where(e => e.Source == DataSource.Historical).Buffer(TimeSpan.FromSeconds(5), 5000).Where(e => e.Any()).Subscribe(e =>
            {
                IPriceHistory lastHistory = null;
                // The whole batch is stored before any instrument in it is marked complete, so a
                // synchronous caller woken by that completion finds the data already saved.
                UpdatePriceHistory(e);
                foreach (IPriceHistory element in e)
                {
                    lastHistory = element;
                    // Only the element flagged as the last of its series completes the instrument
                    // and triggers the MaeMfe pass.
                    if (!lastHistory.LastElement)
                    {
                        continue;
                    }
                    this.OnCompleteInstrument(lastHistory.InstrumentID);
                    this.OnCompleteMaeMfe(lastHistory);
                }
            });
            // Status messages are handled by OnNextStatus on the thread that publishes them.
            _statusMessages.Subscribe(OnNextStatus);
        }

        /// <summary>
        /// Drops all cached bars and forgets the selected plugin, so the next download initializes
        /// and connects the configured one again.
        /// </summary>
        public void Destruct()
        {
            _cache.ClearAll();
            _selectedPlugin = null;
        }

        /// <summary>
        /// Builds a new view list on every read, so views are not shared between calls and each
        /// GetPluginView lookup allocates afresh.
        /// </summary>
        public List<HistoricalDataPluginView> ImportPlugins
        {
            get
            {
                HistoricalDataPluginView result;
                var list = new List<HistoricalDataPluginView>();
                foreach (IDataFeedPlugin plugin in _plugins)
                {
                    var plugView = new HistoricalDataPluginView(plugin);
                    result = plugView;
                    list.Add(result);
                }

                return list;
            }
        }

        public bool SelectedPluginSupportsIntraday
        {
            get
            {
                // Looks at the configured module rather than the connected plugin, so it reflects
                // a selection made before any download ran.
                HistoricalDataPluginView view = GetPluginView(this._accountDatabaseService.MasterAccount().HistoricalDataModule);
                if (view != null && view.Plugin != null)
                {
                    // Any supported bar size other than Daily counts as intraday support.
                    return view.Plugin.SupportedMethods.Any(e => e != BarSize.Daily);
                }
                return false;
            }
        }

        /// <summary>
        /// True while any instrument still awaits completion; the set is read here without taking
        /// its lock.
        /// </summary>
        public bool ImportRunning => this._instrumentsCount.Count != 0;

        public IPriceHistoryWorkingContext PriceContext => this._priceHistoryWorkingContext;

        /// <summary>
        /// Hands the elements to the cache's AddBulk and writes whatever that returns to the
        /// database in bulk. With updateLastUpdated, each instrument in the batch gets
        /// PriceHistoryLastUpdated overwritten with the latest bar date in this batch, and one
        /// change notification lists them all; e.g. bars for instrument 7 dated Monday and Tuesday
        /// set its value to Tuesday.
        /// </summary>
        public void UpdatePriceHistory(IList<IPriceHistory> elements, bool updateLastUpdated = true)
        {
            this._priceHistoryDatabaseService.CreateBulk(this._cache.AddBulk(elements));
            if (updateLastUpdated)
            {
                IEnumerable<IGrouping<long, IPriceHistory>> instruments = elements.GroupBy(e => e.InstrumentID);
                foreach (IGrouping<long, IPriceHistory> grouping in instruments)
                {
                    InstrumentExt instrument = this._instrumentDatabaseService.Load(grouping.Key);
                    instrument.PriceHistoryLastUpdated = grouping.Max(e => e.Date);
                    this._instrumentDatabaseService.Update(instrument);
                }
                // Reuses the grouping to collect the distinct instrument IDs for the single
                // notification.
                this._updateService.RaiseInstrumentsChanged(instruments.Select(e => e.Key).ToArray(), null);
            }
        }

        /// <summary>
        /// Default entry point: daily bars for all eligible instruments, without blocking.
        /// </summary>
        public void StartDownload()
        {
            StartDownload(false, true);
        }

        public void StartDownload(bool intraday, bool async)
        {
            if (RegisterPlugin())
            {
                // Eligible instruments are those not using the dummy ticker, flagged for history
                // updates and of an asset type the connected plugin supports; SupportsDataFeed
                // relies on RegisterPlugin having just set _selectedPlugin.
                InstrumentExt[] instruments = _instrumentDatabaseService.GetAll().Where(instr => instr.Ticker != InstrumentExt.DummyTicker).Where(instr => instr.UpdateHistory).Where(this.SupportsDataFeed).ToArray();
                StartDownload(instruments, intraday, async); 
                // Every instrument whose type the plugin does not support, whatever its other
                // flags, gets an info status line with its ticker.
                foreach (var instrument in _instrumentDatabaseService.GetAll().Where(this.NotSupportedByDataFeed))
                {
                    _uiFeedbackService.AddStatusText(String.Format(Strings.CpcDataFeedStarted, instrument.Ticker), MessageType.Info);
                }
            }
        }

        /// <summary>
        /// Daily unless intraday is asked for, in which case the bar size comes from the intraday
        /// settings.
        /// </summary>
        public void StartDownload(IEnumerable<IHistoricalInstrument> instruments, bool intraday = false, bool async = true)
        {
            var barSize = BarSize.Daily;
            if (intraday)
            {
                barSize = _settingsService.HistoricalData.Intraday.BarSize;
            }
            DownloadHistoricalData(instruments, barSize, async);
        }

        public bool QuoteModuleIsSet => RegisterPlugin();

        /// <summary>
        /// Synchronous mode clears the pending set and resets the event before queuing, runs the
        /// request loop on the calling thread and then blocks until every queued instrument is
        /// completed; the wait has no timeout. Async mode starts the loop on a task and returns at
        /// once, leaving any earlier pending IDs in the set.
        /// </summary>
        private void DownloadHistoricalData(IEnumerable<IHistoricalInstrument> instruments, BarSize barSize, bool async)
        {
            if (RegisterPlugin())
            {
                if (!async)
                {
                    lock (_instrumentsCount)
                    {
                        _instrumentsCount.Clear();
                        _pendingCompleted.Reset();
                    }
                }

                if (async)
                {
                    Task.Factory.StartNew(() => DownloadHistoricalDataInternal(instruments, barSize));
                }
                else
                {
                    DownloadHistoricalDataInternal(instruments, barSize);
                }

                if (!async)
                {
                    _pendingCompleted.WaitOne();
                }
            }
        }

        /// <summary>
        /// Linear search by ID over freshly built views; returns null when no plugin matches.
        /// </summary>
        private HistoricalDataPluginView GetPluginView(string pluginId)
        {
            foreach (var plugin in ImportPlugins)
            {
                if (plugin.ID == pluginId)
                {
                    return plugin;
                }
            }

            return null;
        }

        public HistoricalDataPluginView GetHistoricalPlugin() => this.GetPluginView(this._accountDatabaseService.MasterAccount().HistoricalDataModule);

        /// <summary>
        /// A null plugin passes a null ID, which becomes the configured module.
        /// </summary>
        public void SetHistoricalPlugin(IDataFeedPlugin plugin) => this.SetHistoricalPlugin(plugin?.ID);

        /// <summary>
        /// Persists a changed module ID on the master account, drops the selected plugin so the
        /// next RegisterPlugin connects the new one, and raises QuoteDownloadModuleChanged; setting
        /// the same ID does nothing.
        /// </summary>
        public void SetHistoricalPlugin(string pluginId)
        {
            var account = this._accountDatabaseService.MasterAccount();
            if (account.HistoricalDataModule != pluginId)
            {
                account.HistoricalDataModule = pluginId;
                this._accountDatabaseService.Update(account);
                this._selectedPlugin = null;
                this._downloadChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Removes the instrument's bars from the database first and then from the cache.
        /// </summary>
        public void ClearHistoricalData(InstrumentExt instrument)
        {
            this._priceHistoryDatabaseService.Delete(instrument.ID);
            this._cache.Clear(instrument.ID);
        }

        /// <summary>
        /// Initializes the chosen plugin with a fresh import context before opening its setup, even
        /// if it is not the selected plugin; _selectedPlugin is left unchanged.
        /// </summary>
        public void ShowSetup(HistoricalDataPluginView historicalDataPluginView)
        {
            var plugin = historicalDataPluginView.Plugin;

            var account = _accountDatabaseService.MasterAccount();
            var context = ImportService.GetActiveContext(account, this._uiFeedbackService, this._currencyRateSeachService, this._settingsService, this._tradeDatabaseService, this._instrumentDatabaseService, this._positionDatabaseService, this._currencyRateDownloader, this._accountDatabaseService, _orderDatabaseService);
            plugin.Initialize(context, this);

            historicalDataPluginView.Plugin.ShowSetup();
        }

        /// <summary>
        /// Every status message completes its instrument, so an error reply still releases a
        /// synchronous waiter; CONTRACT_NOT_FOUND also turns off UpdateHistory for that instrument
        /// so later downloads skip it, and announces the change.
        /// </summary>
        public void OnNextStatus(DataFeedStatusMessage message)
        {
            OnCompleteInstrument(message.InstrumentId);
            if (message != null)
            {
                if (message.Status == ErrorStatus.CONTRACT_NOT_FOUND)
                {
                    var instrument = _instrumentDatabaseService.Load(message.InstrumentId);
                    instrument.UpdateHistory = false;
                    _instrumentDatabaseService.Update(instrument);
                    _updateService.RaiseInstrumentsChanged(new[] { message.InstrumentId }, null);
                }
            }
        }

        public void DropCache() => this._cache.ClearAll();

        /// <summary>
        /// Builds one DownloadCommand per instrument that still needs data and records its ID as
        /// pending before publishing, so a reply sent during OnNext cannot complete it before it
        /// was added. Instruments with UpdateHistory false are skipped.
        /// </summary>
        private void DownloadHistoricalDataInternal(IEnumerable<IHistoricalInstrument> instruments, BarSize barSize)
        {
            foreach (var testInstrument in instruments)
            {
                if (!testInstrument.UpdateHistory)
                {
                    continue;
                }

                // On Saturday or Sunday this becomes Friday at market close, so the request ends
                // on the last trading day.
                var today = SkipWeekend(DateTime.Now);
                // Today's date at market close; used to tell whether today's bar is complete yet.
                var lastDay = today.Date + _settingsService.GeneralSettings.MarketCloseTime;
                int years;
                // Benchmarks and watchlist instruments use their own history depth in years, all
                // others the positions depth.
                if ((testInstrument.Benchmark || testInstrument.WatchList))
                {
                    years = _settingsService.HistoricalData.BenchmarksAndWatchlist;
                }
                else
                {
                    years = _settingsService.HistoricalData.Positions;
                }

                var firstDay = today.AddYears(-years);
                // Intraday requests instead reach back a fixed number of backfill days.
                if (barSize != BarSize.Daily)
                {
                    firstDay = today.AddDays(-_settingsService.HistoricalData.Intraday.IntradayBackfillDays);
                }
                var secondDay = today;
                // Before today's close today's bar is not final, so the end moves back one day;
                // e.g. Wednesday 10:00 with a 17:30 close gives Tuesday 10:00. On weekends today
                // is already Friday at close, equal to lastDay, so it stays.
                if (secondDay < lastDay)
                {
                    secondDay = secondDay.AddDays(-1);
                }
                // Instruments that expired before the end date are requested up to their expiry.
                if (testInstrument.ExpirationDate != null && testInstrument.ExpirationDate.Value < secondDay)
                {
                    secondDay = testInstrument.ExpirationDate.Value;
                }

                // If the cache already holds bars later than the history start, the request starts
                // at the newest cached bar, so only the missing tail is fetched; a default value
                // means nothing is cached.
                var max = _cache.Max(testInstrument.ID, barSize);
                if (max != default(DateTime) && max > firstDay)
                {
                    firstDay = max;
                }
                // Cached bars are republished first, and the cache maximum is read again
                // afterwards for the end-date check.
                this.LoadOfflineData(testInstrument, barSize);
                // A command goes out only when the newest cached bar is older than the end date;
                // e.g. cache up to Monday with an end of Tuesday requests Monday onward.
                if (_cache.Max(testInstrument.ID, barSize) < secondDay)
                {
                    lock (_instrumentsCount)
                    {
                        _instrumentsCount.Add(testInstrument.ID);
                    }
                    _downloadElements.OnNext(new DownloadCommand
                    {
                        BarSize = barSize,
                        Instrument = testInstrument,
                        StartDate = firstDay,
                        EndDate = secondDay
                    });
                }
            }
            // If nothing was queued, or every reply already arrived, the event is set here so a
            // synchronous caller is released.
            lock (_instrumentsCount)
            {
                if (!_instrumentsCount.Any())
                {
                    _pendingCompleted.Set();
                }
            }
        }

        /// <summary>
        /// Saturday maps back one day and Sunday back two, both to market close; weekdays are
        /// returned with their time unchanged.
        /// </summary>
        private DateTime SkipWeekend(DateTime date)
        {
            if (date.DayOfWeek == DayOfWeek.Saturday)
            {
                return date.AddDays(-1).Date + _settingsService.GeneralSettings.MarketCloseTime;
            }
            if (date.DayOfWeek == DayOfWeek.Sunday)
            {
                return date.AddDays(-2).Date + _settingsService.GeneralSettings.MarketCloseTime;
            }
            return date;
        }

        public DateTime OffsetDateTime(DateTime date) => DateUtil.OffsetDateTime(date, this._settingsService.GeneralSettings);

        /// <summary>
        /// Removing an ID that is not pending is allowed; the event is set whenever the set ends up
        /// empty, whichever instrument completes last.
        /// </summary>
        private void OnCompleteInstrument(long id)
        {
            lock (_instrumentsCount)
            {
                _instrumentsCount.Remove(id);
                if (!_instrumentsCount.Any())
                {
                    _pendingCompleted.Set();
                }
            }
        }

        /// <summary>
        /// Does nothing without a connected plugin. A plugin with intraday support triggers the
        /// pass only on non-daily series, one without it only on daily series. For each closed
        /// position of the instrument the calculator runs, open positions are left alone, and all
        /// affected IDs go out in one MaeMfe change notification.
        /// </summary>
        private void OnCompleteMaeMfe(IPriceHistory element)
        {
            if (_selectedPlugin == null || element == null)
            {
                return;
            }
            var intraday = HistoricalDataPluginView.CheckSupportsIntraday(_selectedPlugin.SupportedMethods.ToArray());
            if (((element.BarSize != BarSize.Daily) & intraday) || (!intraday && (element.BarSize == BarSize.Daily)))
            {
                InstrumentExt instrument = _instrumentDatabaseService.Load(element.InstrumentID);
                List<long> positionIfChanged = new List<long>();
                foreach (PositionExt position in instrument.Positions)
                {
                    if (position.IsClosed)
                    {
                        _maeMfeCalculator.Calculate(position, true, false);
                        positionIfChanged.Add(position.ID);
                    }
                }
                if (positionIfChanged.Any())
                {
                    _updateService.RaisePositionChangedMultiple(PositionChangeReason.MaeMfe, positionIfChanged.ToArray());
                }
            }
        }

        /// <summary>
        /// Push entry points: historical bars go to the buffered store pipeline, status messages to
        /// OnNextStatus, and real-time quotes only to outside subscribers of RealTimeDataStream.
        /// </summary>
        public void PublishHistorical(IPriceHistory element) => this._historicalDataStream.OnNext(element);

        public void PublishStatus(DataFeedStatusMessage message) => this._statusMessages.OnNext(message);

        public void PublishRealTime(IQuoteUpdateElement element) => this._realTimeDataStream.OnNext(element);

        /// <summary>
        /// Exposed as subjects, so holders can both subscribe to and push onto these channels.
        /// </summary>
        public ISubject<DownloadCommand> DownloadElements => this._downloadElements;

        public ISubject<SubscriptionChange> RealTimeSubscriptions => this._realTimeSubscriptions;

        public ISubject<IPriceHistory> HistoricalDataStream => this._historicalDataStream;

        public ISubject<IQuoteUpdateElement> RealTimeDataStream => this._realTimeDataStream;

        /// <summary>
        /// Daily is always offered. The configured intraday size is added only when
        /// the configured plugin resolves and that plugin lists the size.
        /// </summary>
        public BarSize[] SupportedBarSizes
        {
            get
            {
                var sizes = new List<BarSize> { BarSize.Daily };
                var plugin = this.GetPluginView(this._accountDatabaseService.MasterAccount().HistoricalDataModule)?.Plugin;
                if (plugin != null)
                {
                    if (this._settingsService != null && this._settingsService.HistoricalData != null)
                    {
                        // Only the configured intraday size is checked and the loop stops at the
                        // first match, so at most one size is added; if that setting is Daily and
                        // the plugin lists Daily, Daily appears twice.
                        var selected = this._settingsService.HistoricalData.Intraday.BarSize;
                        foreach (var item in plugin.SupportedMethods)
                        {
                            if (item == selected)
                            {
                                sizes.Add(item);
                                break;
                            }
                        }
                    }
                }

                return sizes.ToArray();
            }
        }

        /// <summary>
        /// Republishes every cached bar for the instrument and size, marking each as Cache so the
        /// store pipeline ignores it, then publishes a copy of the last bar flagged as the last
        /// element. Returns false and publishes nothing when the cache is empty.
        /// </summary>
        public bool LoadOfflineData(IHistoricalInstrument instrument, BarSize barSize)
        {
            var cached = _cache.GetAll(instrument.ID, barSize);

            if (cached.Any())
            {
                for (var i=0; i<cached.Count(); i++)
                {
                    var element = cached[i];
                    element.Source = DataSource.Cache;
                    this.PublishHistorical(element);
                };
                this.PublishHistorical(new StaticEndOfFile(cached[cached.Count() - 1]));
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null instrument is ignored; otherwise cached bars are published at once and the
        /// download runs in the background.
        /// </summary>
        public void LoadOnDemand(IHistoricalInstrument instrument, BarSize barSize)
        {
            if (instrument != null)
            {
                this.LoadOfflineData(instrument, barSize);
                DownloadHistoricalData(new[] { instrument }, barSize, true);
            }
        }

        public void BackfillMore(IHistoricalInstrument instrument, BarSize barSize)
        {
            this._cache.Min(instrument.ID, barSize);
        }


        /// <summary>
        /// End marker built from a real bar: same values and date, LastElement true and Source
        /// Cache, so subscribers can tell the cached series has ended while the store pipeline
        /// still filters it out.
        /// </summary>
        private sealed class StaticEndOfFile : IPriceHistory, ILastPrice
        {
            public StaticEndOfFile(IPriceHistory element)
            {
                BarSize = element.BarSize;
                Close = element.Close;
                Date = element.Date;
                InstrumentID = element.InstrumentID;
                LastElement = true;
                Max = element.Max;
                Min = element.Min;
                Open = element.Open;
                Source = DataSource.Cache;
                Volume = element.Volume;
            }

            public BarSize BarSize { get; set; }

            public decimal? Close { get; set; }

            public DateTime Date { get; private set; }

            public long InstrumentID { get; private set; }

            public bool LastElement { get; set; }

            public decimal? Max { get; set; }

            public decimal? Min { get; set; }

            public decimal? Open { get; set; }

            public DataSource Source { get; set; }

            public decimal? Volume { get; set; }
        }

        /// <summary>
        /// Both assume _selectedPlugin is set, which holds once RegisterPlugin has returned true
        /// and until the selection is cleared.
        /// </summary>
        private bool SupportsDataFeed(InstrumentExt e) => this._selectedPlugin.SupportedAssetCategories.Contains(e.Type);
        private bool NotSupportedByDataFeed(InstrumentExt e) => !this._selectedPlugin.SupportedAssetCategories.Contains(e.Type);

    }
}
