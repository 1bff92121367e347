/*
 * Finds historical-data plugins in a Plugins folder beside the executable and runs daily-bar
 * downloads through a single shared QuoteDownload. Initialize must run first, because it stores
 * the feedback service and fills the plugin list. A download start builds an import context,
 * initializes the plugin and then the downloader with it, and hands over a list of DownloadElement
 * ranges. That list is built per instrument from settings-based year ranges or from position
 * lifetimes. Each range starts at the last stored bar, and overlapping ranges of the same
 * instrument are merged before fetching.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PriraTor.Calculations;
using PriraTor.Configuration.AppSettings;
using PriraTor.Framework;
using PriraTor.ObjectModel;
using PriraTor.Plugin.HistoricalData;
using PriraTor.Plugin.Import;

#endregion

namespace PriraTor.ServiceModel {
  public class QuoteDownloadService : ServiceBase {

    /// <summary>
    /// Wraps a plugin that may be null, so "no plugin" can be shown as an entry named "None" with
    /// no setup.
    /// </summary>
    public class HistoricalDataPluginView {
      private readonly IHistoricalDataPlugin _plugin;

      public HistoricalDataPluginView(IHistoricalDataPlugin plugin) {
        _plugin = plugin;
      }

      /// <summary>
      /// List controls that call ToString show the plugin's short description, or "None" for the
      /// Empty view.
      /// </summary>
      public override string ToString() {
        return (ShortDescription);
      }

      public void ShowSetup() {
        _plugin.ShowSetup();
      }
      public bool IsNull
      {
        get
        {
          return _plugin == null;
        }
      }


      public String ShortDescription {
        get {
          if (_plugin != null) {
            return _plugin.ShortDescription;
          }
          else {
            return "None";
          }
        }
      }
      public String ID {
        get {
          if (_plugin != null) {
            return _plugin.ID;
          }
          else {
            return "None";
          }
        }
      }
      public bool HasSetup {
        get {
          if (_plugin != null) {
            return _plugin.HasSetup;
          }
          else {
            return false;
          }
        }
      }

      public IHistoricalDataPlugin Plugin {
        get {
          return _plugin;
        }
      }

      /// <summary>
      /// Each call returns a new view around a null plugin, so IsNull is true, ID is "None" and
      /// HasSetup is false.
      /// </summary>
      public static HistoricalDataPluginView Empty {
        get {
          return new HistoricalDataPluginView(null);
        }
      }
    }

    /// <summary>
    /// Stays null until Initialize runs, and every import context is created with this value.
    /// </summary>
    private IUIFeedbackService _uiFeedbackService;

    /// <summary>
    /// Filled once by LoadPlugins, and only with instances that were successfully created.
    /// </summary>
    private readonly List<IHistoricalDataPlugin> _plugins
      = new List<IHistoricalDataPlugin>();

    /// <summary>
    /// Used by the timeline ranges to read stored prices; the plugin-based StartDownload replaces
    /// it with a new instance each time.
    /// </summary>
    private PriceHistoryWorkingContext _phwc = new PriceHistoryWorkingContext(true);

    /// <summary>
    /// One downloader is reused for every start and re-initialized with the new context and plugin
    /// each time.
    /// </summary>
    private QuoteDownload _download;

    internal QuoteDownloadService(PriraTorFramework root)
      : base(root) {

      _download = new QuoteDownload();
    }

    internal void Initialize(IUIFeedbackService uiFeedbackService) {
      _uiFeedbackService = uiFeedbackService;

      LoadPlugins();
    }

    /// <summary>
    /// The entry assembly's CodeBase is a URI, so it is converted to a local path before taking its
    /// directory.
    /// </summary>
    private void LoadPlugins() {
      string executableLocation = Assembly.GetEntryAssembly().CodeBase;
      Uri executableURI = new Uri(executableLocation);
      FileInfo executableFileInfo = new FileInfo(executableURI.LocalPath);
      DirectoryInfo pluginfDirectory = new DirectoryInfo(executableFileInfo.DirectoryName + @"\Plugins");
      if (!pluginfDirectory.Exists) {
        pluginfDirectory.Create();
      }

      // Every type assignable to the plugin interface is created with its parameterless
      // constructor. An abstract type, an interface, or a type without that constructor throws and
      // is skipped by the inner catch. A DLL that fails to load or list its types is skipped whole
      // by the outer catch.
      foreach (FileInfo fileinfo in pluginfDirectory.GetFiles("*.dll")) {
        try {
          Assembly pluginClassAssembly = Assembly.LoadFile(fileinfo.FullName);
          // Achtung! GetCustomAttributes kann bei Assemblies die für privaten Gebrauch kompiliert wurden u.U. Private Assemblies zu finden suchen. Wenn das der Fall ist wird der folgende Aufruf eine Exception schmeißen.
          object[] attrs = pluginClassAssembly.GetCustomAttributes(false);
          foreach (Type pluginClassType in pluginClassAssembly.GetTypes()) {
            try {
              if (typeof(IHistoricalDataPlugin).IsAssignableFrom(pluginClassType)) {
                // hit
                IHistoricalDataPlugin currentPlugin = (IHistoricalDataPlugin)Activator.CreateInstance(pluginClassType);
                _plugins.Add(currentPlugin);
              }
            }
            catch (Exception) {
            }
          }
        }
        catch (Exception) {
          // Nothing to do
        }
      }
    }

    /// <summary>
    /// Builds new view objects on every call, so views from two calls are never the same
    /// references; GetImportPlugins and ImportPlugins produce the same list.
    /// </summary>
    public List<HistoricalDataPluginView> Plugins {
      get {
        List<HistoricalDataPluginView> result = new List<HistoricalDataPluginView>();
        foreach (IHistoricalDataPlugin plugin in _plugins) {
          HistoricalDataPluginView view = new HistoricalDataPluginView(plugin);
          result.Add(view);
        }

        return result;
      }
    }

    /// <summary>
    /// Returns the first view whose ID matches, or null when no loaded plugin has that ID.
    /// </summary>
    public HistoricalDataPluginView GetByID(String id) {
      HistoricalDataPluginView plugin = null;

      foreach (HistoricalDataPluginView pluginView in Plugins) {
        if (pluginView.ID == id) {
          plugin = pluginView;
          break;
        }
      }

      return plugin;
    }

    public void StartDownload(IHistoricalDataPlugin plugin) {
      StartDownload(plugin, true);
    }

    /// <summary>
    /// The order matters: the plugin is initialized with the context before the downloader receives
    /// both, and the list is set before Start (asynchronous) or StartSync runs.
    /// </summary>
    public void StartDownload(IHistoricalDataPlugin plugin, bool async) {
      _phwc = new PriceHistoryWorkingContext(true);
      ImportContext context = ImportService.CreateImportContext(FW.ObjectModelService.MasterAccount, _uiFeedbackService);
      plugin.Initialize(context);
      _download.Initialize(context, plugin);
      _download.SetList(CreateDownloadList());

      if (async) {
        _download.Start();
      }
      else {
        _download.StartSync();
      }
    }

    public void StartDownload(Instrument instrument) {
      StartDownload(new[] { instrument });
    }

    /// <summary>
    /// Uses the plugin whose ID matches the master account's HistoricalDataModule and always starts
    /// asynchronously; if no loaded plugin matches, nothing is downloaded and no error is raised.
    /// </summary>
    public void StartDownload(IEnumerable<Instrument> instruments) {
      HistoricalDataPluginView view = GetByID(FW.ObjectModelService.MasterAccount.HistoricalDataModule);
      if (view != null) {
        ImportContext context = ImportService.CreateImportContext(FW.ObjectModelService.MasterAccount, _uiFeedbackService);
        view.Plugin.Initialize(context);
        _download.Initialize(context, view.Plugin);
        _download.SetList(CreateDownloadList(instruments.ToArray()));
        _download.Start();
      }
    }

    /// <summary>
    /// The plugin is initialized with a fresh import context before its setup is shown.
    /// </summary>
    public void ShowSetup(HistoricalDataPluginView historicalDataPluginView) {
      historicalDataPluginView.Plugin.Initialize(ImportService.CreateImportContext(FW.ObjectModelService.MasterAccount, _uiFeedbackService));

      historicalDataPluginView.Plugin.ShowSetup();
    }

    public List<HistoricalDataPluginView> GetImportPlugins() {
      List<HistoricalDataPluginView> result = new List<HistoricalDataPluginView>();
      foreach (IHistoricalDataPlugin plugin in _plugins) {
        HistoricalDataPluginView view = new HistoricalDataPluginView(plugin);
        result.Add(view);
      }

      return result;
    }

    public List<HistoricalDataPluginView> ImportPlugins {
      get {
        List<HistoricalDataPluginView> result = new List<HistoricalDataPluginView>();
        foreach (IHistoricalDataPlugin plugin in _plugins) {
          HistoricalDataPluginView view = new HistoricalDataPluginView(plugin);
          result.Add(view);
        }

        return result;
      }
    }

    public bool ImportRunning
    {
      get
      {
        return _download.IsRunning();
      }
    }

    /// <summary>
    /// Also drops instruments whose UpdateHistory is false.
    /// </summary>
    private List<DownloadElement> CreateDownloadList() {
      Instrument[] instruments = Instrument.GetAll();
      // Nicht positionsgebundene Instrumente rausfiltern
      return CreateDownloadList(instruments.Where(p => (p.Ticker != Instrument.DummyTicker) && p.UpdateHistory).ToArray());
    }

    /// <summary>
    /// Ranges are grouped by instrument ID, so an instrument listed twice adds to the same group
    /// and its ranges get merged. Benchmarks and watchlist items always use the benchmark year
    /// setting. Positions use their timeline when the setting is Timeline, which keeps that value
    /// from reaching GetYearsForPos, where it would throw.
    /// </summary>
    private List<DownloadElement> CreateDownloadList(Instrument[] instruments) {
      BarSize size = BarSize.EOD;
      Dictionary<long, List<DownloadElement>> downloads = new Dictionary<long, List<DownloadElement>>();
      List<DownloadElement> downloadList1 = new List<DownloadElement>();
      foreach (Instrument instrument in instruments) {
        if (!downloads.ContainsKey(instrument.ID)) {
          downloads[instrument.ID] = new List<DownloadElement>();
        }

        if (instrument.Benchmark || instrument.WatchList) {
          // Benchmark/Watchlist instrument
          CreateDownloadListPrepareInstrument(
            downloads[instrument.ID], instrument, size, null, GetYearsForBAW(FW.SettingsService.HistoricalData.BenchmarksAndWatchlist));
        }
        else {
          // Position instrument
          if (FW.SettingsService.HistoricalData.Positions == HistoricalDataSettings.DownloadRangePosI.Timeline) {
            CreateDownloadListPrepareInstrumentPositionTimeline(downloads[instrument.ID], instrument, size, null);
          }
          else {
            CreateDownloadListPrepareInstrument(
              downloads[instrument.ID], instrument, size, null, GetYearsForPos(FW.SettingsService.HistoricalData.Positions));
          }
        }
      }

      foreach (long instrumentID in downloads.Keys) {
        downloadList1.AddRange(CreateDownloadListOptimize(downloads[instrumentID]));
      }

      return downloadList1;
    }

    /// <summary>
    /// Sorts by start and merges a range into the current one when it starts strictly before the
    /// current end. For example, ranges day1–day60, day30–day90 and day90–day120 give day1–day90
    /// and day90–day120, because a start equal to the current end is not an overlap. A range lying
    /// fully inside the current one is dropped, and empty input gives an empty list.
    /// </summary>
    private static List<DownloadElement> CreateDownloadListOptimize(
      List<DownloadElement> downloadList) {
      List<DownloadElement> downloadListResult = new List<DownloadElement>();
      DownloadElement currentElement = null;
      foreach (DownloadElement element in downloadList.OrderBy(p => p.StartDate)) {
        if (currentElement == null) {
          currentElement = element;
          continue;
        }

        if (element.StartDate < currentElement.EndDate) {
          if (element.EndDate >= currentElement.EndDate) {
            currentElement = new DownloadElement(currentElement.Instrument, currentElement.StartDate,
                                                 element.EndDate, currentElement.Size);
          }
        }
        else {
          // no overlapping
          downloadListResult.Add(currentElement);
          currentElement = element;
        }
      }

      // The last current range is still pending after the loop and is added here.
      if ((currentElement != null) && !downloadListResult.Contains(currentElement)) {
        downloadListResult.Add(currentElement);
      }

      return downloadListResult;
    }

    private void CreateDownloadListPrepareInstrument(List<DownloadElement> targetList, Instrument instrument, BarSize size, Instrument target, int years) {

      // Before today's market close the end is moved back one day, since today's daily bar is not
      // final yet. An expiration date replaces the end whether it is earlier or later.
      DateTime close = DateTime.Now.Date + ServiceContext.Current.SettingsService.GeneralSettings.MarketCloseTime;
      DateTime startDate = DateTime.Now.AddYears(-years);
      DateTime endDate = DateTime.Now;
      if (endDate < close) {
        endDate = endDate.AddDays(-1);
      }
      if (instrument.ExpirationDate != null) {
        endDate = instrument.ExpirationDate.Value;
      }

      // Let's sort our price
      IEnumerable<PriceHistory> prices = instrument.PriceHistory.OrderBy(p => p.Date);
      // Walks the bars oldest first and moves the start to each bar's date until the first
      // Snapshot bar. The download therefore resumes at the last stored daily bar, and the year
      // range only applies when no bars are stored. For example, with two years set and daily bars
      // up to five days ago, the start becomes five days ago.
      foreach (PriceHistory ph in prices) {
        // Ignore realtime data
        if (ph.BSize == PriceHistory.BarSize.Snapshot) {
          break;
        }

        startDate = ph.Date;
      }
      // A range whose start and end fall on the same day is not queued.
      if (!(CreateDownloadListIgnorePeriod(startDate, endDate, BarSize.EOD))) {
        targetList.Add(new DownloadElement(instrument.ToHistoricalDataInstrument(), startDate, endDate, BarSize.EOD));
      }
    }

    /// <summary>
    /// Reads positions from target when one is given, otherwise from the instrument itself. Ranges
    /// of overlapping positions are merged later by CreateDownloadListOptimize.
    /// </summary>
    private void CreateDownloadListPrepareInstrumentPositionTimeline(List<DownloadElement> targetList, Instrument instrument, BarSize size, Instrument target) {

      IEnumerable<Position> positions;
      if (target == null) {
        positions = instrument.Positions.OrderBy(p => p.StartDate);
      }
      else {
        positions = target.Positions.OrderBy(p => p.StartDate);
      }

      foreach (Position position in positions) {
        DownloadElement element = CreateDownloadListPreparePositionFromTimeline(position);
        if (element != null) {
          targetList.Add(element);
        }
      }
    }

    /// <summary>
    /// An open position runs until now. Bars are read from _phwc in the order it returns them, and
    /// the start moves to each bar's date. The first Snapshot bar returns a range starting at that
    /// bar's date right away, without the same-day check below.
    /// </summary>
    private DownloadElement CreateDownloadListPreparePositionFromTimeline(Position position) {
      DateTime startDate;
      DateTime endDate = DateTime.Now;
      startDate = position.StartDate;
      if (position.EndDate != null) {
        endDate = position.EndDate.Value;
      }
      PriceHistory[] prices = _phwc.GetDateRange(position.Instrument.ID, position.StartDate, endDate);
      foreach (var priceHistory in prices) {
        if (priceHistory.BSize == PriceHistory.BarSize.Snapshot) {
          return new DownloadElement(position.Instrument.ToHistoricalDataInstrument(),
                                                    priceHistory.Date, endDate, BarSize.EOD);
        }
        startDate = priceHistory.Date;
      }

      if (CreateDownloadListIgnorePeriod(startDate, endDate, BarSize.EOD)) {
        return null;
      }

      return new DownloadElement(position.Instrument.ToHistoricalDataInstrument(),
                                                startDate, endDate, BarSize.EOD);
    }

    /// <summary>
    /// Only EOD ranges can be skipped, when both ends give the same date after FixDate; Snapshot
    /// and any other size are never skipped.
    /// </summary>
    private static bool CreateDownloadListIgnorePeriod(DateTime start, DateTime end, BarSize size) {
      bool ignore = false;
      switch (size) {
        case BarSize.Snapshot:
          ignore = false; // We do not support this
          break;
        case BarSize.EOD:
          ignore = start.Date.FixDate() == end.Date.FixDate(); // Ignore same dates
          break;
      }

      return ignore;
    }

    /// <summary>
    /// Maps the five range options to 1 to 5 years; any other value throws NotSupportedException.
    /// </summary>
    public static int GetYearsForBAW(HistoricalDataSettings.DownloadRangeBenchmarks range) {
      switch (range) {
        case HistoricalDataSettings.DownloadRangeBenchmarks.OneYear:
          return 1;
        case HistoricalDataSettings.DownloadRangeBenchmarks.TwoYears:
          return 2;
        case HistoricalDataSettings.DownloadRangeBenchmarks.ThreeYears:
          return 3;
        case HistoricalDataSettings.DownloadRangeBenchmarks.FourYears:
          return 4;
        case HistoricalDataSettings.DownloadRangeBenchmarks.FiveYears:
          return 5;
      }
      throw new NotSupportedException("Not supported range");
    }

    /// <summary>
    /// Called only for non-Timeline settings, because Timeline has no year count and would reach
    /// the throw.
    /// </summary>
    public static int GetYearsForPos(HistoricalDataSettings.DownloadRangePosI range) {
      switch (range) {
        case HistoricalDataSettings.DownloadRangePosI.OneYear:
          return 1;
        case HistoricalDataSettings.DownloadRangePosI.TwoYears:
          return 2;
        case HistoricalDataSettings.DownloadRangePosI.ThreeYears:
          return 3;
        case HistoricalDataSettings.DownloadRangePosI.FourYears:
          return 4;
        case HistoricalDataSettings.DownloadRangePosI.FiveYears:
          return 5;
      }
      throw new NotSupportedException("Not supported range");
    }
  }
}
