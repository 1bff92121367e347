/*
 * Connects a single selected data-feed plugin to a quote cache and the price-history database.
 * Downloads are requested by pushing DownloadCommand items onto a subject, and results come back
 * through PublishHistorical and PublishStatus. Online bars from those calls are batched, stored,
 * and stamped as each instrument's last update time. When an instrument's final bar arrives, the
 * closed positions of that instrument get their MaeMfe figures recalculated. A set of pending
 * instrument IDs and a wait handle let a synchronous download block until every queued instrument
 * has sent a final bar or a status message. The active plugin is picked from the master account's
 * HistoricalDataModule and is initialised and connected lazily before the next download after a
 * change.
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
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace PriraTor.ServiceModel
{
    public class QuoteFeedService : IDataFeedChannels, IStockChartDataProvider, IQuoteFeedService
    {
        /// <summary>
        /// Outbound requests: DownloadHistory pushes one command per instrument whose cached data
        /// ends before the wanted end date.
        /// </summary>
        private readonly ISubject<DownloadCommand> _downloadElements = new Subject<DownloadCommand>();
        private readonly ISubject<SubscriptionChange> _realTimeSubscriptions = new Subject<SubscriptionChange>();
        /// <summary>
        /// Every published historical bar passes through here, both cached replays marked Offline
        /// and plugin data; Initialize subscribes to all but the Offline ones.
        /// </summary>
        private readonly ISubject<IPriceHistory> _chartDataStream = new Subject<IPriceHistory>();

        private readonly ISubject<DataFeedStatusMessage> _downloadStatusMessages = new Subject<DataFeedStatusMessage>();
        private readonly ISubject<IQuoteUpdateElement> _realTimeDataStream = new Subject<IQuoteUpdateElement>();

        private readonly IUIFeedbackService _uiFeedbackService;
        private readonly IQuoteFeedCache _quoteFeedCache;
        /// <summary>
        /// The plugin currently initialised and connected; null means the next
        /// PerformDownloadPluginInitialization will set one up again.
        /// </summary>
        private IDataFeedPlugin _dataFeedPlugin;
        private readonly IPriceHistoryWorkingContext _priceContext;
        private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;
        private readonly IPositionDatabaseService _positionDatabaseService;
        private readonly IAccountDatabaseService _accountDatabaseService;
        private readonly IInstrumentDatabaseService _instrumentDatabaseService;
        private readonly List<IDataFeedPlugin> _plugins = new List<IDataFeedPlugin>();

        private readonly IMaeMfeCalculator _maeMfeCalculator;
        private readonly ICurrencyRateSeachService _currencyRateSeachService;
        private readonly ISettingsService _settingsService;
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly IUpdateService _updateService;
        private readonly ICurrencyRateDownloader _currencyRateDownloader;
        private readonly IOrderDatabaseService _orderDatabaseService;

        /// <summary>
        /// IDs of instruments with a queued download not yet answered; guarded by locking the set
        /// itself.
        /// </summary>
        private readonly HashSet<long> _downloadInstrumentIds = new HashSet<long>();
        /// <summary>
        /// Starts unsignalled and is set whenever the pending set becomes empty; only the
        /// synchronous import path waits on it.
        /// </summary>
        private readonly ManualResetEvent _historicalDataDownloadFinishedWaitHandle = new ManualResetEvent(false);

        public event EventHandler QuoteDownloadModuleChanged;

        public QuoteFeedService(
            IPositionDatabaseService positionDatabaseService,
            IAccountDatabaseService accountDatabaseService,
            IInstrumentDatabaseService instrumentDatabaseService,
            IMaeMfeCalculator maeMfeCalculator,
            ICurrencyRateSeachService currencyRateSeachService,
            IQuoteFeedCache quoteFeedCache,
            IPriceHistoryDatabaseService priceHistoryDatabaseService,
            ISettingsService settingsService,
            IPriceHistoryWorkingContext priceHistoryWorkingContext,
            IUIFeedbackService uIFeedbackService,
            ITradeDatabaseService tradeDatabaseService,
            IUpdateService updateService,
            ICurrencyRateDownloader currencyRateDownloader,
            IOrderDatabaseService orderDatabaseService,
            IEnumerable<IDataFeedPlugin> plugins)
        {
            _positionDatabaseService = positionDatabaseService;
            _accountDatabaseService = accountDatabaseService;
            _instrumentDatabaseService = instrumentDatabaseService;
            _maeMfeCalculator = maeMfeCalculator;
            _currencyRateSeachService = currencyRateSeachService;
            _quoteFeedCache = quoteFeedCache;
            _priceHistoryDatabaseService = priceHistoryDatabaseService;
            _settingsService = settingsService;
            _priceContext = priceHistoryWorkingContext;
            _uiFeedbackService = uIFeedbackService;
            _tradeDatabaseService = tradeDatabaseService;
            _updateService = updateService;
            _currencyRateDownloader = currencyRateDownloader;
            _orderDatabaseService = orderDatabaseService;

            _plugins.AddRange(plugins);
            // The list is kept ordered by ShortDescription, so ImportPlugins always lists views in
            // that order.
            _plugins.Sort((e, t) => e.ShortDescription.CompareTo(t.ShortDescription));

            // The subscriptions must exist before any plugin publishes, so they are wired here
            // during construction.
            Initialize();
        }

        /// <summary>
        /// Gives back the plugin selected on the master account only when it differs from the
        /// active one. It gives null both when nothing matches and when that plugin is already
        /// active.
        /// </summary>
        private IDataFeedPlugin GetDataFeedPlugin()
        {
            var pluginView = ImportPlugins.FirstOrDefault(e => e.ID == _accountDatabaseService.MasterAccount().HistoricalDataModule);
            if (pluginView != null)
            {
                if (_dataFeedPlugin == null || _dataFeedPlugin.ID != pluginView.Plugin.ID)
                {
                    return pluginView.Plugin;
                }
            }

            return null;
        }

        /// <summary>
        /// Makes the selected plugin the active one and, on a switch, builds a fresh import context
        /// and calls Initialize and then Connect. Returns true whenever the account names a known
        /// plugin, even when nothing had to change, so callers use it as a guard before
        /// downloading.
        /// </summary>
        private bool PerformDownloadPluginInitialization()
        {
            var pluginView = ImportPlugins.FirstOrDefault(e => e.ID == _accountDatabaseService.MasterAccount().HistoricalDataModule);
            if (pluginView != null)
            {
                if (_dataFeedPlugin == null || _dataFeedPlugin.ID != pluginView.Plugin.ID)
                {
                    _dataFeedPlugin = pluginView.Plugin;

                    var importContext =
                      ImportService.GetImportContext(_accountDatabaseService.MasterAccount(), _uiFeedbackService, _currencyRateSeachService,
                        _settingsService, _tradeDatabaseService, _instrumentDatabaseService, _positionDatabaseService,
                        _currencyRateDownloader, _accountDatabaseService, _orderDatabaseService);
                    _dataFeedPlugin.Initialize(importContext, this);
                    _dataFeedPlugin.Connect();
                }
                return true;
            }
            return false;
        }

        public void Initialize()
        {
            // Bars are grouped into batches that close after five seconds or at 5000 items,
            // whichever comes first, and empty windows are dropped, so each database write is bulk
            // rather than per bar. Filtering out Offline keeps cached replays from being written
            // back.
            this._chartDataStream.Where(e => e.Source != DataSource.Offline).Buffer(TimeSpan.FromSeconds(5), 5000).Where(e => e.Any()).Subscribe(OnNextImportHistory);
            // Status messages are handled on the publisher's thread as they arrive.
            this._downloadStatusMessages.Subscribe(OnNextStatus);
        }

        public void Destruct()
        {
            _quoteFeedCache.ClearAll();
            // Dropping the reference forces the next download to initialise and connect a plugin
            // again.
            _dataFeedPlugin = null;
        }

        /// <summary>
        /// Builds a new list of wrapper views on every read, so callers should not rely on the
        /// identity of the views.
        /// </summary>
        public List<HistoricalDataPluginView> ImportPlugins
        {
            get
            {
                HistoricalDataPluginView view;
                var results = new List<HistoricalDataPluginView>();
                foreach (var plugin in _plugins)
                {
                    view = new HistoricalDataPluginView(plugin);
                    results.Add(view);
                }
                return results;
            }
        }

        public bool SelectedPluginSupportsIntraday
        {
            get
            {
                var view = ImportPlugins.FirstOrDefault(e => e.ID == _accountDatabaseService.MasterAccount().HistoricalDataModule);
                if (view != null)
                {
                    if (view.Plugin != null)
                    {
                        // A plugin counts as intraday-capable if it lists any bar size other than
                        // EndOfDay.
                        return view.Plugin.SupportedMethods.Any(s => s != BarSize.EndOfDay);
                    }
                }
                return false;
            }
        }

        public bool ImportRunning
        {
            // A non-zero count means some queued instrument has not yet sent a final bar or a
            // status message.
            get { return _downloadInstrumentIds.Count != 0; }
        }

        public IPriceHistoryWorkingContext PriceContext
        {
            get { return _priceContext; }
        }

        /// <summary>
        /// Whatever the cache's AddBulk returns for the batch is what gets written to the database.
        /// With updateLastUpdated set, each instrument's PriceHistoryLastUpdated becomes the latest
        /// bar date in the batch, so bars for instrument 7 on day 2 and day 3 stamp it with day 3.
        /// One InstrumentsChanged event then covers every instrument in the batch.
        /// </summary>
        public void UpdatePriceHistory(IList<IPriceHistory> elements, bool updateLastUpdated = true)
        {
            _priceHistoryDatabaseService.CreateBulk(_quoteFeedCache.AddBulk(elements));

            if (updateLastUpdated)
            {
                var grouped = elements.GroupBy(e => e.InstrumentID);

                foreach (var selectedGroup in grouped)
                {
                    var instrument = _instrumentDatabaseService.Load(selectedGroup.Key);
                    instrument.PriceHistoryLastUpdated = selectedGroup.Max(e => e.Date);
                    _instrumentDatabaseService.Update(instrument);
                }

                _updateService.RaiseInstrumentsChanged(grouped.Select(e => e.Key).ToArray(), null);
            }
        }

        public void StartDownload()
        {
            StartDownload(false, true);
        }

        /// <summary>
        /// Downloads every instrument with a real ticker and UpdateHistory set whose asset type the
        /// plugin supports. An information line is then posted for each instrument of any kind
        /// whose type the plugin does not cover.
        /// </summary>
        public void StartDownload(bool intraday, bool async)
        {
            if (PerformDownloadPluginInitialization())
            {
                var allInstruments = _instrumentDatabaseService.GetAll();
                var downloadable = allInstruments.Where(e => e.Ticker != InstrumentExt.DummyTicker).Where(e => e.UpdateHistory);

                var assetCategoryFilteredInstruments = downloadable.Where(e => this._dataFeedPlugin.SupportedAssetCategories.Contains(e.Type)).ToArray();

                StartDownload(assetCategoryFilteredInstruments, intraday, async);

                foreach (var instrumentExt in allInstruments.Where(e => !_dataFeedPlugin.SupportedAssetCategories.Contains(e.Type)))
                {
                    _uiFeedbackService.AddStatusText(string.Format(Properties.Resources.HistoricalDataAssetClassNotSupportedByQuoteModule, instrumentExt.Ticker), MessageType.Information);
                }
            }

        }

        public void StartDownload(IEnumerable<IHistoricalInstrument> instruments, bool intraday = false, bool async = true)
        {
            // Intraday downloads use the single bar size configured in settings; otherwise
            // end-of-day bars are requested.
            BarSize barSize = BarSize.EndOfDay;
            if (intraday)
            {
                barSize = _settingsService.HistoricalData.Intraday.BarSize;
            }
            InitiateImport(instruments, barSize, async);
        }

        public bool QuoteModuleIsSet
        {
            // Reading this property can initialise and connect a plugin as a side effect.
            get { return PerformDownloadPluginInitialization(); }
        }

        private void InitiateImport(IEnumerable<IHistoricalInstrument> instruments, BarSize barSize, bool async)
        {
            if (PerformDownloadPluginInitialization())
            {
                // The synchronous path starts from an empty pending set and an unsignalled handle,
                // so the wait below only covers this call's instruments.
                if (!async)
                {
                    lock (_downloadInstrumentIds)
                    {
                        _downloadInstrumentIds.Clear();
                        _historicalDataDownloadFinishedWaitHandle.Reset();
                    }
                }

                if (async)
                {
                    Task.Factory.StartNew(() => DownloadHistory(instruments, barSize));
                }
                else
                {
                    this.DownloadHistory(instruments, barSize);
                }

                if (!async)
                {
                    // Blocks the caller until RemoveTickerIdFromCurrentStatus empties the pending
                    // set, or until DownloadHistory finds nothing to queue.
                    _historicalDataDownloadFinishedWaitHandle.WaitOne();
                }
            }
        }

        private HistoricalDataPluginView InternalGetHistoricalPlugin(string identifier)
        {
            foreach (var plugin in ImportPlugins)
            {
                if (plugin.ID == identifier)
                {
                    return plugin;
                }
            }

            return null;
        }

        public HistoricalDataPluginView GetHistoricalPlugin()
        {
            return InternalGetHistoricalPlugin(_accountDatabaseService.MasterAccount().HistoricalDataModule);
        }

        public void SetHistoricalPlugin(IDataFeedPlugin plugin)
        {
            SetHistoricalPlugin(plugin?.ID);
        }

        /// <summary>
        /// Stores the choice on the master account and disconnects and drops the active plugin only
        /// when the ID actually changes, so setting the same module again does nothing.
        /// </summary>
        public void SetHistoricalPlugin(string pluginId)
        {
            var account = _accountDatabaseService.MasterAccount();
            if (account.HistoricalDataModule != pluginId)
            {
                account.HistoricalDataModule = pluginId;
                _accountDatabaseService.Update(account);
                _dataFeedPlugin?.Disconnect();
                _dataFeedPlugin = null;
                QuoteDownloadModuleChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Removes the instrument's stored price rows and its cached bars, so the next download
        /// starts again from the full backfill window.
        /// </summary>
        public void ClearHistoricalData(InstrumentExt instrument)
        {
            _priceHistoryDatabaseService.Delete(instrument.ID);
            _quoteFeedCache.Clear(instrument.ID);
        }

        /// <summary>
        /// Initialises the chosen plugin with its own import context before opening its setup, even
        /// if it is not the active plugin; it is not connected here.
        /// </summary>
        public void ShowSetup(HistoricalDataPluginView historicalDataPluginView)
        {
            var plugin = historicalDataPluginView.Plugin;
            var account = _accountDatabaseService.MasterAccount();

            plugin.Initialize(
              ImportService.GetImportContext(account, _uiFeedbackService, _currencyRateSeachService, _settingsService, _tradeDatabaseService,
                _instrumentDatabaseService, _positionDatabaseService, _currencyRateDownloader, _accountDatabaseService, _orderDatabaseService),
              this);

            historicalDataPluginView.Plugin.ShowSetup();
        }

        private void OnNextImportHistory(IList<IPriceHistory> elements)
        {
            // The batch is stored before pending IDs are released, so a synchronous waiter wakes
            // only after its data is written.
            UpdatePriceHistory(elements, true);

            foreach (var element in elements)
            {
                // Only the bar a plugin flags as an instrument's last one ends that instrument's
                // pending state and triggers the closed-position check.
                if (element.LastElement)
                {
                    RemoveTickerIdFromCurrentStatus(element.InstrumentID);
                    CheckForClosedPosition(element);
                }
            }
        }

        public void OnNextStatus(DataFeedStatusMessage ex)
        {
            // Any status message ends the wait for its instrument, so an error cannot leave a
            // synchronous download blocked.
            RemoveTickerIdFromCurrentStatus(ex.InstrumentId);
            if (ex is DataFeedStatusMessage)
            {
                // On this status the instrument's UpdateHistory flag is turned off and saved, so
                // later downloads skip it until that flag is set again.
                if (ex.Status == ErrorStatus.ErrorPermId)
                {
                    var instrument = _instrumentDatabaseService.Load(ex.InstrumentId);
                    instrument.UpdateHistory = false;
                    _instrumentDatabaseService.Update(instrument);
                    _updateService.RaiseInstrumentsChanged(new[] { ex.InstrumentId }, null);
                }
            }
        }

        public void DropCache()
        {
            this._quoteFeedCache.ClearAll();
        }

        /// <summary>
        /// For each instrument with UpdateHistory set, works out the request window, replays its
        /// cached bars, and queues a command only if the cache ends before the window's end. For
        /// example, with a two-year positions backfill on a Saturday, the end is Friday at market
        /// close and the start is two years before that. If the cache already reaches last
        /// Wednesday, the start moves to Wednesday; since Wednesday is before Friday, a command is
        /// queued.
        /// </summary>
        private void DownloadHistory(IEnumerable<IHistoricalInstrument> instruments, BarSize barSize)
        {
            foreach (var instrument in instruments)
            {
                if (instrument.UpdateHistory)
                {
                    DateTime today = GetClosureDateTime(DateTime.Now);

                    DateTime start;
                    if (barSize == BarSize.EndOfDay)
                    {
                        // Benchmarks and watchlist instruments use their own backfill length in
                        // years; all others use the positions setting.
                        var backfillYears = (instrument.Benchmark || ((InstrumentExt)instrument).WatchList)
                            ? _settingsService.HistoricalData.BenchmarksAndWatchlist
                            : _settingsService.HistoricalData.Positions;
                        start = today.AddYears(-backfillYears);
                    }
                    else
                    {
                        start = today.AddDays(-_settingsService.HistoricalData.Intraday.IntradayBackfillDays);
                    }

                    var end = today;

                    //  expire in the past, set end date to be expiration
                    if (instrument.ExpirationDate.HasValue && instrument.ExpirationDate.Value < end)
                    {
                        // Only an expiration date that lies before today replaces the end date.
                        end = instrument.ExpirationDate.Value;
                    }


                    var dbMax = _quoteFeedCache.Max(instrument.ID, barSize);
                    // A default date is taken to mean the cache holds nothing, and then the full
                    // backfill window is kept; otherwise the request resumes from the latest
                    // cached bar.
                    if (dbMax != default(DateTime) && dbMax > start)
                    {
                        start = dbMax;
                    }

                    LoadOfflineData(instrument, barSize);

                    var tickerMax = _quoteFeedCache.Max(instrument.ID, barSize);
                    if (tickerMax < end)
                    {
                        // The ID goes into the pending set before the command is published, so a
                        // reply that arrives at once cannot try to remove it before it was added.
                        lock (_downloadInstrumentIds)
                        {
                            _downloadInstrumentIds.Add(instrument.ID);
                        }
                        _downloadElements.OnNext(new DownloadCommand()
                        {
                            BarSize = barSize,
                            Instrument = instrument,
                            StartDate = start,
                            EndDate = end,
                        });
                    }
                }

            }

            // If nothing was queued, no reply will ever signal the handle, so it is set here to
            // release a synchronous caller.
            lock (_downloadInstrumentIds)
            {
                if (!_downloadInstrumentIds.Any())
                {
                    _historicalDataDownloadFinishedWaitHandle.Set();
                }
            }
        }

        /// <summary>
        /// Maps a weekend time to the previous Friday's configured market close: Saturday goes back
        /// one day and Sunday two. Weekday times are returned unchanged, including their time of
        /// day.
        /// </summary>
        private DateTime GetClosureDateTime(DateTime currentDate)
        {
            if (currentDate.DayOfWeek == DayOfWeek.Saturday)
            {
                return currentDate.AddDays(-1).Date + _settingsService.GeneralSettings.MarketCloseTime;
            }

            if (currentDate.DayOfWeek == DayOfWeek.Sunday)
            {
                return currentDate.AddDays(-2).Date + _settingsService.GeneralSettings.MarketCloseTime;
            }

            return currentDate;
        }

        private void RemoveTickerIdFromCurrentStatus(long tickerId)
        {
            lock (_downloadInstrumentIds)
            {
                _downloadInstrumentIds.Remove(tickerId);
                // The handle is set every time the set is empty after a removal, including when
                // the ID was not pending.
                if (_downloadInstrumentIds.Count == 0)
                {
                    _historicalDataDownloadFinishedWaitHandle.Set();
                }
            }
        }

        /// <summary>
        /// Runs only with an active plugin and a bar present. It recalculates only for bars of the
        /// finest size the plugin offers: intraday bars when the plugin supports intraday,
        /// end-of-day bars otherwise. Every closed position of the bar's instrument is
        /// recalculated, and the changed IDs are announced in one event with reason MaeMfe.
        /// </summary>
        private void CheckForClosedPosition(IPriceHistory element)
        {
            if (_dataFeedPlugin == null)
            {
                return;
            }
            if (element == null)
            {
                return;
            }

            var supportsIntraday = HistoricalDataPluginView.CheckSupportsIntraday(_dataFeedPlugin.SupportedMethods.ToArray());

            if ((element.BarSize != BarSize.EndOfDay && supportsIntraday) ||
              (!supportsIntraday && element.BarSize == BarSize.EndOfDay))
            {
                var instrument = _instrumentDatabaseService.Load(element.InstrumentID);
                var closed = new List<long>();
                foreach (var position in instrument.Positions)
                {
                    if (position.IsClosed)
                    {
                        _maeMfeCalculator.Calculate(position, true, false);
                        closed.Add(position.ID);
                    }
                }
                if (closed.Any())
                {
                    _updateService.RaisePositionChangedMultiple(PositionChangeReason.MaeMfe, closed.ToArray());
                }
            }
        }

        /// <summary>
        /// Entry point for plugins and for the cache replay; bars reach storage only through the
        /// Offline filter and the five-second buffer.
        /// </summary>
        public void PublishHistorical(IPriceHistory element)
        {
            _chartDataStream.OnNext(element);
        }

        public void PublishStatus(DataFeedStatusMessage message)
        {
            _downloadStatusMessages.OnNext(message);
        }

        /// <summary>
        /// Real-time quotes are only forwarded to the subject; nothing in this class subscribes to
        /// them.
        /// </summary>
        public void PublishRealTime(IQuoteUpdateElement element)
        {
            _realTimeDataStream.OnNext(element);
        }

        public ISubject<DownloadCommand> DownloadElements
        {
            get { return _downloadElements; }
        }

        public ISubject<SubscriptionChange> RealTimeSubscriptions
        {
            get { return _realTimeSubscriptions; }
        }

        public IObservable<IPriceHistory> HistoricalDataStream
        {
            get { return _chartDataStream; }
        }

        public IObservable<IQuoteUpdateElement> RealTimeDataStream
        {
            get { return _realTimeDataStream; }
        }

        /// <summary>
        /// Always starts with EndOfDay and adds at most the one configured intraday bar size, and
        /// only if the plugin selected on the master account lists it.
        /// </summary>
        public BarSize[] SupportedBarSizes
        {
            get
            {
                var barSizes = new List<BarSize>();
                barSizes.Add(BarSize.EndOfDay);

                var plugin = GetHistoricalPlugin()?.Plugin;

                if (plugin != null)
                {
                    if (this._settingsService != null && this._settingsService.HistoricalData != null)
                    {
                        var intradayBarSize = this._settingsService.HistoricalData.Intraday.BarSize;
                        foreach (var barSize in plugin.SupportedMethods)
                        {
                            if (barSize == intradayBarSize)
                            {
                                barSizes.Add(barSize);
                                break;
                            }
                        }
                    }
                }

                return barSizes.ToArray();
            }
        }

        /// <summary>
        /// Replays every cached bar for the instrument and bar size to the historical stream,
        /// marking each as Offline so the storage subscription ignores it. After the bars, a copy
        /// of the last bar flagged LastElement is published. Returns false and publishes nothing
        /// when the cache is empty.
        /// </summary>
        public bool LoadOfflineData(IHistoricalInstrument instrument, BarSize barSize)
        {
            var prices = this._quoteFeedCache.GetAll(instrument.ID, barSize);

            if (prices != null && prices.Length > 0)
            {
                for (var i = 0; i < prices.Count(); i++)
                {
                    var priceHistory = prices[i];
                    // This sets Source on the objects the cache handed back rather than on copies
                    // made here.
                    if (priceHistory is IDbPriceHistory dbPriceHistory) dbPriceHistory.Source = DataSource.Offline;
                    PublishHistorical(priceHistory);
                }

                // The closing marker is Offline too, so it never releases a pending ID or triggers
                // a position check.
                PublishHistorical(LastPriceHistory.FromPriceHistory(prices[prices.Count() - 1]));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows what is cached at once, then starts a background import for the same instrument
        /// and bar size.
        /// </summary>
        public void LoadOnDemand(IHistoricalInstrument instrument, BarSize barSize)
        {
            if (instrument != null)
            {
                this.LoadOfflineData(instrument, barSize);
                this.InitiateImport(new IHistoricalInstrument[] { instrument }, barSize, true);
            }
        }

        public void BackfillMore(IHistoricalInstrument instrument, BarSize barSize)
        {
            this._quoteFeedCache.Min(instrument.ID, barSize);
        }

        public DateTime OffsetDateTime(DateTime date)
        {
            return DateUtil.OffsetDateTime(date, _settingsService.GeneralSettings);
        }

        /// <summary>
        /// Copy of a cached bar that also implements ILastPrice, used as the end-of-replay marker;
        /// Date and InstrumentID can only be set through FromPriceHistory.
        /// </summary>
        private sealed class LastPriceHistory : IPriceHistory, ILastPrice
        {
            public static IPriceHistory FromPriceHistory(IPriceHistory source)
            {
                var result = new LastPriceHistory();
                result.BarSize = source.BarSize;
                result.Close = source.Close;
                result.Date = source.Date;
                result.InstrumentID = source.InstrumentID;
                // Always flagged as the last element and Offline, whatever the source bar held.
                result.LastElement = true;
                result.Max = source.Max;
                result.Min = source.Min;
                result.Open = source.Open;
                result.Source = DataSource.Offline;
                result.Volume = source.Volume;
                return result;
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

    }
}
