/*
 * Holds one saved or built-in position filter and decides which positions, equity records and cash
 * transactions pass it. Eleven include/exclude criterion pairs are the only serialized state: Save
 * writes them as BinaryFormatter bytes into the filter record, FromFilter reads them back, then
 * Init restores the services that serialization skips. IsMatch applies enabled exclusions first
 * and then enabled inclusions, and GetFilteredPositions streams every stored position through it.
 * Static members cache the built-in global filters, list every filter, create tag and account
 * filters, and delete filters that refer to a removed account. CreateGeneralStatistics builds
 * per-account display statistics from a position array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using PriraTor.View;
using PriraTor.Common;
using PriraTor.ServiceModel;

using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;

using PriraTor.Common.Interfaces;

namespace PriraTor.DomainModel
{
    [Serializable]
    public partial class FilterSettings : IEquatable<FilterSettings>, IOverwritable<FilterSettings>
    {

        #region Fields

        /// <summary>
        /// The stored filter record. It supplies Name when the filter is not global, and it
        /// receives the serialized bytes in Save. It is null for filters built by
        /// CreateNamedFilter, so Save, Delete and Reload need a non-global instance.
        /// </summary>
        [NonSerialized]
        IFilter m_filter;

        /// <summary>
        /// Chooses where Name is stored: m_Name when true, the filter record when false. It is not
        /// serialized, so an instance produced by FromFilter always starts with false.
        /// </summary>
        [NonSerialized]
        public bool IsGlobal;

        /// <summary>
        /// Name storage used only while IsGlobal is true. Built-in filters have no filter record to
        /// hold their name.
        /// </summary>
        [NonSerialized]
        string m_Name;

        [NonSerialized]
        public string Text;

        #endregion Fields

        #region Static Members

        /// <summary>
        /// Lazily built array of the built-in filters. It is shared by every caller for the life of
        /// the process and is never rebuilt.
        /// </summary>
        [NonSerialized]
        static FilterSettings[] __globalFilters;

        /// <summary>
        /// Cached "all" filter. It is built separately from GlobalFilters, so it is a different
        /// instance from the first global filter even though both have the same name and criteria.
        /// </summary>
        static FilterSettings __allFilter;

        #endregion Static Members

        #region Internal Members

        /// <summary>
        /// None of the service references are serialized. After deserialization they are null until
        /// Init runs, which FromFilter does before returning.
        /// </summary>
        [NonSerialized]
        private ITradeDatabaseService m_tradeDatabaseService;

        [NonSerialized]
        private IViewFactory m_viewFactory;

        [NonSerialized]
        private IAccountDatabaseService m_accountDatabaseService;

        [NonSerialized]
        private IFilterDatabaseService m_filterDatabaseService;

        /// <summary>
        /// Set only through Init, not by the constructor. GetFilteredPositions therefore falls back
        /// to requesting the service from AppState when this is still null.
        /// </summary>
        [NonSerialized]
        private IPositionDatabaseService m_positionDatabaseService;

        #endregion Internal Members

        #region Filter Settings backing fields.

        /// <summary>
        /// These eleven criterion pairs are the only instance fields without NonSerialized, so they
        /// are all that Save writes and FromFilter restores. Reload replaces them as a group.
        /// </summary>
        IncludExclude<TickerFilterSettings> _TickerSettings = new IncludExclude<TickerFilterSettings>();
        IncludExclude<UnderlyingFilterSettings> _UnderlyingSettings = new IncludExclude<UnderlyingFilterSettings>();
        IncludExclude<PositionTypeFilterSettings> _PositionTypeSettings = new IncludExclude<PositionTypeFilterSettings>();
        IncludExclude<LongOrShortFilterSettings> _LongOrShortSettings = new IncludExclude<LongOrShortFilterSettings>();

        IncludExclude<ProfitOrLossFilterSettings> _ProfitOrLossSettings = new IncludExclude<ProfitOrLossFilterSettings>();
        IncludExclude<CurrencyFilterSettings> _CurrencySettings = new IncludExclude<CurrencyFilterSettings>();
        IncludExclude<TagFilterSettings> _TagSettings = new IncludExclude<TagFilterSettings>();
        IncludExclude<AccountIDFilterSettings> _AccountIDSettings = new IncludExclude<AccountIDFilterSettings>();
        IncludExclude<DurationFilterSettings> _DurationSettings = new IncludExclude<DurationFilterSettings>();
        IncludExclude<PortfolioFilterSettings> _PortfolioSettings = new IncludExclude<PortfolioFilterSettings>();
        IncludExclude<TradingPlanFilterSettings> _TradingPlanSettings = new IncludExclude<TradingPlanFilterSettings>();

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the position service unset. Code that later needs it either calls Init or relies
        /// on the AppState fallback.
        /// </summary>
        public FilterSettings(IFilter filter, ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService, IFilterDatabaseService filterDatabaseService, IViewFactory viewFactory)
        {
            this.m_filter = filter;
            this.m_tradeDatabaseService = tradeDatabaseService;
            this.m_viewFactory = viewFactory;
            this.m_filterDatabaseService = filterDatabaseService;
            this.m_accountDatabaseService = accountDatabaseService;
        }

        #endregion Constructors

        #region Properties

        #region Name Property

        /// <summary>
        /// For a non-global instance both the getter and setter go through m_filter, so reading or
        /// writing Name throws if no filter record has been attached yet.
        /// </summary>
        public string Name
        {
            get
            {
                if (this.IsGlobal)
                    return this.m_Name;
                else
                    return this.m_filter.Name;
            }
            set
            {
                if (this.IsGlobal)
                    this.m_Name = value;
                else
                    this.m_filter.Name = value;
            }
        }

        #endregion Name Property

        #endregion Properties

        #region Functions

        #region Init

        /// <summary>
        /// Restores every service reference, including the position service, after deserialization.
        /// FromFilter calls it as the last step before handing the instance out.
        /// </summary>
        public void Init(ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService, IFilterDatabaseService filterDatabaseService, IViewFactory viewFactory, IPositionDatabaseService positionDatabaseService)
        {
            this.m_tradeDatabaseService = tradeDatabaseService;
            this.m_accountDatabaseService = accountDatabaseService;
            this.m_filterDatabaseService = filterDatabaseService;
            this.m_viewFactory = viewFactory;
            this.m_positionDatabaseService = positionDatabaseService;
        }

        #endregion

        #region GetFilteredPositions()

        // returns an "IEnumerable", because otherwise I would potentionally to load all positions into a "List<>" in memory ... this could be a problem.
        public IEnumerable<PositionExt> GetFilteredPositions()
        {
            // Runs lazily: nothing is loaded until the caller enumerates, and each position is
            // tested with IsMatch as it is reached, so a caller that stops early never tests the
            // rest.
            foreach (var pos in (this.m_positionDatabaseService ?? AppState.requestService<IPositionDatabaseService>()).GetAll())
                if (this.IsMatch(pos))
                    yield return pos;
        }

        #endregion

        #region IsMatch

        /// <summary>
        /// Every enabled exclusion is checked first and any hit rejects the position. After that,
        /// the first enabled inclusion that matches accepts it. Example: with ticker exclude {"X"}
        /// and currency include {"USD"} enabled, a USD position in X is rejected and a USD position
        /// in Y is accepted. A position that no enabled inclusion matches is rejected, and so is
        /// every position when nothing is enabled.
        /// </summary>
        public bool IsMatch(PositionExt pos)
        {
            #region exclusion filters

            if (this.TickerSettings.Exclude.IsEnabled())
                if (this.TickerSettings.Exclude.MatchesTicker(pos))
                    return false;

            if (this.UnderlyingSettings.Exclude.IsEnabled())
                if (this.UnderlyingSettings.Exclude.MatchesUnderlying(pos))
                    return false;

            if (this.AccountIDSettings.Exclude.IsEnabled())
                if (this.AccountIDSettings.Exclude.IsMatch(pos))
                    return false;

            if (this.PositionTypeSettings.Exclude.IsEnabled())
                if (this.PositionTypeSettings.Exclude.MatchesPositionType(pos))
                    return false;

            if (this.LongOrShortSettings.Exclude.IsEnabled())
                if (this.LongOrShortSettings.Exclude.MatchesLongOrShort(pos))
                    return false;

            if (this.ProfitOrLossSettings.Exclude.IsEnabled())
                if (this.ProfitOrLossSettings.Exclude.MatchesProfitOrLoss(pos))
                    return false;

            if (this.CurrencySettings.Exclude.IsEnabled())
                if (this.CurrencySettings.Exclude.MatchesCurrency(pos))
                    return false;

            if (this.TagSettings.Exclude.IsEnabled())
                if (this.TagSettings.Exclude.MatchesTag(pos))
                    return false;

            if (this.DurationSettings.Exclude.IsEnabled())
                if (this.DurationSettings.Exclude.MatchesDuration(pos))
                    return false;

            if (this.TradingPlanSettings.Exclude.IsEnabled())
                if (this.TradingPlanSettings.Exclude.MatchesTradingPlan(pos))
                    return false;

            #endregion

            #region inclusion filters

            // inclusion - filters are dominant ... even if one "inclusion"-filter is a match, then "true" is returned. and all other filters are skipped (dynamically)

            if (this.TickerSettings.Include.IsEnabled())
                if (this.TickerSettings.Include.MatchesTicker(pos))
                    return true;

            if (this.UnderlyingSettings.Include.IsEnabled())
                if (this.UnderlyingSettings.Include.MatchesUnderlying(pos))
                    return true;

            if (this.AccountIDSettings.Include.IsEnabled())
                if (this.AccountIDSettings.Include.IsMatch(pos))
                    return true;

            if (this.PositionTypeSettings.Include.IsEnabled())
                if (this.PositionTypeSettings.Include.MatchesPositionType(pos))
                    return true;

            if (this.LongOrShortSettings.Include.IsEnabled())
                if (this.LongOrShortSettings.Include.MatchesLongOrShort(pos))
                    return true;

            if (this.ProfitOrLossSettings.Include.IsEnabled())
                if (this.ProfitOrLossSettings.Include.MatchesProfitOrLoss(pos))
                    return true;

            if (this.CurrencySettings.Include.IsEnabled())
                if (this.CurrencySettings.Include.MatchesCurrency(pos))
                    return true;

            if (this.TagSettings.Include.IsEnabled())
                if (this.TagSettings.Include.MatchesTag(pos))
                    return true;

            // Portfolio settings take part here only as an inclusion. Its exclusion side is not
            // consulted for positions.
            if (this.PortfolioSettings.Include.IsEnabled())
                if (this.PortfolioSettings.Include.IsMatch(pos))
                    return true;

            if (this.DurationSettings.Include.IsEnabled())
                if (this.DurationSettings.Include.MatchesDuration(pos))
                    return true;

            if (this.TradingPlanSettings.Include.IsEnabled())
                if (this.TradingPlanSettings.Include.MatchesTradingPlan(pos))
                    return true;

            #endregion

            // Reached when no enabled inclusion matched. A filter therefore needs at least one
            // enabled inclusion, such as the "all" ticker inclusion, to let any position through.
            return false;
        }

        /// <summary>
        /// Equity records are judged only by portfolio and account criteria. The other nine pairs
        /// do not apply to them.
        /// </summary>
        public bool IsMatch(IEquity equity)
        {
            #region inclusion filters

            // An enabled portfolio inclusion decides on its own and skips the account checks
            // entirely, whether or not it matches.
            if (PortfolioSettings.Include.IsEnabled())
                return PortfolioSettings.Include.IsMatch(equity);

            #endregion

            #region exclusion filters

            if (AccountIDSettings.Exclude.IsEnabled())
                if (AccountIDSettings.Exclude.IsMatch(equity))
                    return false;

            #endregion

            // should be included, checking positive inclusion filters.
            if (AccountIDSettings.Include.IsEnabled())
                if (AccountIDSettings.Include.IsMatch(equity))
                    return true;

            // if no inclusion filter is set, then include this position.
            if (!(AccountIDSettings.Exclude.IsEnabled() || AccountIDSettings.Include.IsEnabled()))
                return true;

            // Reached when an account filter side is enabled but the equity's account is not in an
            // enabled inclusion. That includes the case where only an exclusion is enabled and did
            // not hit.
            return false;
        }

        /// <summary>
        /// Follows the same account-only logic as the equity overload but without the portfolio
        /// step. Example: with only the account exclusion {7} enabled, account 7 is rejected, and
        /// so is account 8, because the final check returns false.
        /// </summary>
        public bool IsMatch(ICashTransaction cashTransaction)
        {
            #region exclusion filters

            if (AccountIDSettings.Exclude.IsEnabled())
                if (AccountIDSettings.Exclude.IsMatch(cashTransaction))
                    return false;

            #endregion

            // should be included, checking positive inclusion filters.
            if (AccountIDSettings.Include.IsEnabled())
                if (AccountIDSettings.Include.IsMatch(cashTransaction))
                    return true;

            // if no inclusion filter is set, then include this position.
            if (!(AccountIDSettings.Exclude.IsEnabled() || AccountIDSettings.Include.IsEnabled()))
                return true;

            return false;//filtered this cash transaction
        }

        #endregion

        #region CreateGeneralStatistics

        /// <summary>
        /// Builds one dictionary of display-ready values per non-virtual account from the given
        /// positions. Keys come from StringResources and values are formatted with the account's
        /// base-currency culture. Some keys appear only when their condition holds: leverage, open
        /// P/L, exposures and risk may be absent.
        /// </summary>
        public Dictionary<AccountExt, Dictionary<string, object>> CreateGeneralStatistics(PositionExt[] source, bool openPosition, DateTime endDate)
        {
            var statistics = new Dictionary<AccountExt, Dictionary<string, object>>();

            // Virtual accounts get no entry. An account with no positions in source still gets an
            // entry, with zero counts and amounts.
            var accounts = this.m_accountDatabaseService.GetAllNonVirtual();
            for (int i = 0; i < accounts.Length; i++)
            {
                var account = accounts[i];

                // Realized net profit of each closed position of this account. These values give
                // the biggest win and biggest loss.
                var dailyResults = source
                    .Where(a => a.IsClosed && a.AccountID == account.ID)
                    .Select(a => a.NetProfitInBase)
                    .ToArray();

                var statsCollection = new Dictionary<string, object>();
                // The statistics are keyed by the account object itself, and the entry is
                // registered before it is filled.
                statistics[account] = statsCollection;

                // Counts both open and closed positions of this account, unlike dailyResults,
                // which covers closed ones only.
                var numPositions = source.Where(p => p.AccountID == account.ID).Count();

                decimal biggestWin = 0;
                decimal biggestLose = 0;

                // Max and Min would throw on an empty array, so with no closed positions both
                // values stay 0.
                if (dailyResults.Count() > 0)
                {
                    biggestWin = dailyResults.Max();
                    biggestLose = dailyResults.Min();
                }

                // mathematical correction
                if (biggestWin < 0) biggestWin = 0;
                // Example: results {-50, -20}: Max gives -20, which the line above clamps to 0,
                // and Min gives -50, which is kept. With {30, 80}, Min gives 30 and is clamped
                // here to 0, so a loss is never shown as positive.
                if (biggestLose > 0) biggestLose = 0;

                // Only this account's open positions are passed in, and any position without a
                // snapshot is dropped. openPositions can therefore be shorter than the account's
                // open positions in source.
                var openPositions = this.CreateOpenPositions(source.Where(p => !p.IsClosed && p.AccountID == account.ID), endDate);

                var netProfit = source
                    .Where(p => p.IsClosed && p.AccountID == account.ID)
                    .Select(p => p.NetProfitInBase)
                    .Sum();

                // Commission is summed over open and closed positions, while netProfit covers
                // closed positions only.
                var commission = source
                    .Where(p => p.AccountID == account.ID)
                    .Select(p => p.CommissionInBase)
                    .Sum();

                var openProfit = openPositions
                    .Where(a => a.AccountID == account.ID)
                    .Select(a => a.UnrealizedNetProfitInBase)
                    .Sum();

                var netExposure = openPositions
                    .Where(a => a.AccountID == account.ID)
                    .Sum(a => a.OpenAmountInBase);

                // Long open amounts minus short open amounts. openPositions already holds only
                // this account's positions, so the short sum also covers this account alone.
                // Example: long amounts 1000 and 500 with short amounts -300 give 1500 - (-300) =
                // 1800.
                var grossExposure = openPositions
                    .Where(a => a.AccountID == account.ID && a.LongOrShort == PositionDirection.Long)
                    .Sum(a => a.OpenAmountInBase) -
                    openPositions
                        .Where(a => a.LongOrShort == PositionDirection.Short)
                        .Sum(a => a.OpenAmountInBase);

                #region total leverage

                // This culture formats every currency ("C") and percentage ("P") value for the
                // account.
                var currentCulture = AppState.GetCulture(account.BaseCurrency);

                if (account.EquityList.Count() > 0)
                {
                    // The last equity entry is used as the account size. A zero size is skipped
                    // because decimal division by zero throws. Example: gross exposure 15000 and
                    // size 10000 give 1.5, shown with "P" as about 150%.
                    var accountSize = account.EquityList.Last().Value;

                    if (accountSize != 0)
                    {
                        var totalLeverage = Math.Round((grossExposure / accountSize), 2);
                        statsCollection[StringResources.GetGsTotalLeverage()] = new ValueHolder(totalLeverage.ToString("P", currentCulture));
                    }
                }

                #endregion

                statsCollection[StringResources.GetGsBiggestProfit()] = new ValueHolder(biggestWin.ToString("C", currentCulture));

                statsCollection[StringResources.GetGsBiggestLoss()] = new ValueHolder(biggestLose.ToString("C", currentCulture));

                statsCollection[StringResources.GetGsPositions()] = new ValueHolder(numPositions.ToString());

                statsCollection[StringResources.GetGsOpenPositions()] = new ValueHolder(openPositions.Count().ToString());

                // The realized P/L and commission entries are added only when the caller passes
                // false.
                if (openPosition == false)
                {
                    statsCollection[StringResources.GetGsNetPlInBase()] = new ValueHolder(netProfit.ToString("C", currentCulture));

                    statsCollection[StringResources.GetGsNetCommissionInBase()] = new ValueHolder(commission.ToString("C", currentCulture));
                }

                // Open P/L and exposure entries appear only when at least one open position
                // produced a snapshot.
                if (openPositions.Count > 0)
                {
                    statsCollection[StringResources.GetGsNetOpenPlInBase()] = new ValueHolder(openProfit.ToString("C", currentCulture));

                    statsCollection[StringResources.GetGsGrossExposure()] =
                        new ValueHolder(grossExposure.ToString("C", currentCulture));

                    statsCollection[StringResources.GetGsNetExposure()] = new ValueHolder(netExposure.ToString("C", currentCulture));
                }

                // Risk is read from account.Positions rather than from source, so the filter does
                // not affect it. A zero result leaves the entry out.
                var portfolioRisk = CalculateCurrentRisk(account);
                if (portfolioRisk != 0)
                    statsCollection[StringResources.GetGsTotalRisk()] = new ValueHolder(portfolioRisk.ToString("C", currentCulture));
            }

            return statistics;
        }

        #endregion

        #region Overwrite

        /// <summary>
        /// Copies each criterion into this instance's existing objects instead of swapping
        /// references, then copies the name last. For a non-global instance the name goes into the
        /// filter record. Nothing is persisted until Save is called.
        /// </summary>
        public void Overwrite(FilterSettings source)
        {
            this.TickerSettings.Overwrite(source.TickerSettings);
            this.UnderlyingSettings.Overwrite(source.UnderlyingSettings);
            this.AccountIDSettings.Overwrite(source.AccountIDSettings);
            this.PositionTypeSettings.Overwrite(source.PositionTypeSettings);
            this.LongOrShortSettings.Overwrite(source.LongOrShortSettings);
            this.ProfitOrLossSettings.Overwrite(source.ProfitOrLossSettings);
            this.CurrencySettings.Overwrite(source.CurrencySettings);
            this.TagSettings.Overwrite(source.TagSettings);
            this.PortfolioSettings.Overwrite(source.PortfolioSettings);
            this.TradingPlanSettings.Overwrite(source.TradingPlanSettings);
            this.DurationSettings.Overwrite(source.DurationSettings);
            this.Name = source.Name;
        }

        #endregion Overwrite

        #region ToString

        public override string ToString()
        {
            return this.Name;
        }

        #endregion ToString

        #region CreateOpenPositions

        /// <summary>
        /// Turns each position into an open-position view as of endDate. The first two service
        /// requests keep their results unused; only the snapshot service is used afterwards.
        /// </summary>
        private List<OpenPositionView> CreateOpenPositions(IEnumerable<PositionExt> positions, DateTime endDate)
        {
            AppState.requestService<IPriceHistoryWorkingContext>();

            AppState.requestService<IPositionCalculationService>();

            var positionSnapshotService = AppState.requestService<IPositionSnapshotService>();

            var list = new List<OpenPositionView>();

            foreach (var openPosition in positions)
            {
                // The account is loaded again for every position, and once more for the view
                // below. A null snapshot means no view is created for that position.
                var snapshot = positionSnapshotService.GetSnapshot(this.m_accountDatabaseService.Load(openPosition.AccountID), openPosition, endDate, null);

                if (snapshot != null)
                {
                    list.Add(this.m_viewFactory.CreateOpenPositionView(openPosition, snapshot, OneQuantityModifier.One, this.m_accountDatabaseService.Load(openPosition.AccountID), null));
                }
            }

            return list;
        }

        #endregion

        #region FromFilter

        /// <summary>
        /// Rebuilds a FilterSettings from the bytes stored in a filter record. Returns null when
        /// the record holds no bytes yet.
        /// </summary>
        public static FilterSettings FromFilter(IFilter filter)
        {
            BinaryFormatter formatter = new BinaryFormatter();

            using (DBSerializationBinder binder = new DBSerializationBinder())
            {
                formatter.Binder = binder;

                // A record created by CreateNewFilter holds empty bytes until its first Save. All
                // drops the null result from here.
                if (filter.Value.Length == 0)
                    return null;

                using (MemoryStream ms = new MemoryStream(filter.Value))
                {
                    var filterSettings = formatter.Deserialize(ms) as FilterSettings;

                    // m_filter must be set before Name, because IsGlobal is false after
                    // deserialization and the Name setter writes through m_filter.
                    filterSettings.m_filter = filter;
                    filterSettings.Name = filter.Name;

                    // The deserialized object has null service references, so Init fills them from
                    // AppState before the instance is returned.
                    filterSettings.Init(AppState.requestService<ITradeDatabaseService>(), AppState.requestService<IAccountDatabaseService>(), AppState.requestService<IFilterDatabaseService>(),
                        AppState.requestService<IViewFactory>(), AppState.requestService<IPositionDatabaseService>());

                    return filterSettings;
                }
            }
        }

        #endregion

        #region All

        /// <summary>
        /// Each read deserializes every stored filter again, so stored filters come back as fresh
        /// instances every time. The global filters are the shared cached ones.
        /// </summary>
        public static FilterSettings[] All
        {
            get
            {
                var globalFilters = FilterSettings.GlobalFilters;
                var filterEntities = AppState.requestService<IFilterDatabaseService>().GetAll();

                // Global filters come first, followed by stored filters sorted by name. Records
                // that hold no bytes yield null and are removed.
                var set = globalFilters
                    .Concat(filterEntities.OrderBy(f => f.Name).Select(f => FilterSettings.FromFilter(f)))
                    .Where(f => f != null);

                return set.ToArray();
            }
        }

        #endregion

        #region AllFilter
        /// <summary>
        /// Lazily created and cached. Its ticker inclusion with All set makes IsMatch accept every
        /// position, because no exclusion is enabled.
        /// </summary>
        public static FilterSettings AllFilter
        {
            get
            {
                if (__allFilter == null)
                {
                    var filter = FilterSettings.CreateNamedFilter(StringResources.GetFsAll(),
                        AppState.requestService<ITradeDatabaseService>(), AppState.requestService<IAccountDatabaseService>(),
                        AppState.requestService<IFilterDatabaseService>(), AppState.requestService<IViewFactory>());

                    // Both calls are needed: IsMatch consults a criterion only when it is enabled,
                    // and MatchesTicker returns true for every position only when All is set.
                    filter.TickerSettings.Include.SetAll(true);
                    filter.TickerSettings.Include.SetEnabled(true);

                    __allFilter = filter;
                }

                return __allFilter;
            }
        }

        #endregion AllFilter

        #region GlobalFilters

        /// <summary>
        /// Builds the built-in filters on first access: "all", then one per instrument type (stock,
        /// option, futures, forex). Later calls return the same array and its shared instances, so
        /// a change made to one of them is seen by every caller.
        /// </summary>
        public static FilterSettings[] GlobalFilters
        {
            get
            {
                // The services are requested on every read but are used only when the cache is
                // empty.
                var tradeDatabaseService = AppState.requestService<ITradeDatabaseService>();
                var viewFactory = AppState.requestService<IViewFactory>();

                var accountDatabaseService = AppState.requestService<IAccountDatabaseService>();
                var filterDatabaseService = AppState.requestService<IFilterDatabaseService>();

                if (__globalFilters == null)
                {
                    var list = new List<FilterSettings>();

                    // Built the same way as AllFilter, but this is a separate instance.
                    var filter = FilterSettings.CreateNamedFilter(StringResources.GetFsAll(), tradeDatabaseService, accountDatabaseService, filterDatabaseService, viewFactory);
                    filter.TickerSettings.Include.SetAll(true);
                    filter.TickerSettings.Include.SetEnabled(true);

                    list.Add(filter);

                    filter = FilterSettings.CreateNamedFilter(StringResources.GetFsStock(), tradeDatabaseService, accountDatabaseService, filterDatabaseService, viewFactory);
                    // Only a position-type inclusion holding one type is enabled, so IsMatch
                    // accepts positions of that type and rejects every other position.
                    filter.PositionTypeSettings.Include.SetEnabled(true);
                    filter.PositionTypeSettings.Include.GetItems().Add(InstrumentType.Stock);
                    list.Add(filter);

                    filter = FilterSettings.CreateNamedFilter(StringResources.GetFsOption(), tradeDatabaseService, accountDatabaseService, filterDatabaseService, viewFactory);
                    filter.PositionTypeSettings.Include.SetEnabled(true);
                    filter.PositionTypeSettings.Include.GetItems().Add(InstrumentType.Option);
                    list.Add(filter);

                    filter = FilterSettings.CreateNamedFilter(StringResources.GetFsFutures(), tradeDatabaseService, accountDatabaseService, filterDatabaseService, viewFactory);
                    filter.PositionTypeSettings.Include.SetEnabled(true);
                    filter.PositionTypeSettings.Include.GetItems().Add(InstrumentType.Future);
                    list.Add(filter);

                    filter = FilterSettings.CreateNamedFilter(StringResources.GetFsForex(), tradeDatabaseService, accountDatabaseService, filterDatabaseService, viewFactory);
                    filter.PositionTypeSettings.Include.SetEnabled(true);
                    filter.PositionTypeSettings.Include.GetItems().Add(InstrumentType.Forex);
                    list.Add(filter);

                    // The static field is assigned only after the whole list is built.
                    __globalFilters = list.ToArray();
                }

                return __globalFilters;
            }
        }

        #endregion

        #region Transaction related methods.

        /// <summary>
        /// Serializes this instance into the filter record and updates it. Only the criterion
        /// fields end up in the bytes. A global filter has no record, so Save applies only to
        /// stored filters.
        /// </summary>
        internal void Save(IFilterDatabaseService filterDatabaseService)
        {
            var formatter = new BinaryFormatter();

            using (var ms = new System.IO.MemoryStream())
            {
                formatter.Serialize(ms, this);

                this.m_filter.Value = ms.ToArray();
            }

            filterDatabaseService.Update(this.m_filter);
        }

        /// <summary>
        /// Creates and persists a new stored filter under a name that is still free, and returns it
        /// with default, all-disabled criteria.
        /// </summary>
        internal static FilterSettings CreateNewFilter(string name, IFilterDatabaseService m_filterDbService,
            ITradeDatabaseService m_tradeDatabaseService, IAccountDatabaseService m_accountDatabaseService, IViewFactory m_viewFactory)
        {

            var caption = name;

            int suffix = 1;
            IFilter filter = m_filterDbService.GetByName(caption);
            // Example: if "Tag" and "Tag_1" exist, the loop tries "Tag", then "Tag_1", and settles
            // on "Tag_2". The suffix starts at 1 for every call.
            while (filter != null)
            {
                caption = name + "_" + suffix.ToString();
                suffix++;
                filter = m_filterDbService.GetByName(caption);
            }

            // The record starts with empty bytes, which FromFilter treats as no filter. The
            // immediate Save writes the serialized default criteria so the record can be read
            // back.
            var settings = new FilterSettings(m_filterDbService.Create(caption, 0, new byte[0]),
                                               m_tradeDatabaseService, m_accountDatabaseService, m_filterDbService, m_viewFactory);
            settings.Save(m_filterDbService);

            return settings;
        }

        /// <summary>
        /// Creates a global, unpersisted filter that keeps its name in memory.
        /// </summary>
        internal static FilterSettings CreateNamedFilter(string name, ITradeDatabaseService m_tradeDatabaseService,
            IAccountDatabaseService m_accountDatabaseService, IFilterDatabaseService m_filterDbService, IViewFactory m_viewFactory)
        {
            // Object initializers assign in written order, so IsGlobal is true before Name is set.
            // Otherwise the Name setter would write through the null filter record.
            return new FilterSettings(null, m_tradeDatabaseService, m_accountDatabaseService, m_filterDbService, m_viewFactory) { IsGlobal = true, Name = name };
        }

        /// <summary>
        /// Removes only the stored record; this object is left as it is. It needs the filter
        /// database service, which is set by the constructor or by Init.
        /// </summary>
        internal void Delete()
        {
            this.m_filterDatabaseService.Delete(this.m_filter);
        }

        /// <summary>
        /// Reloads this filter's record by ID and replaces the criteria with the stored ones. If
        /// the record is gone, nothing changes.
        /// </summary>
        internal void Reload(IFilterDatabaseService m_filterDatabaseService)
        {
            var reloaded = m_filterDatabaseService.Load(this.m_filter.ID);
            if (reloaded != null)
            {
                this.m_filter = reloaded;

                // FromFilter returns a separate instance, and only its criterion fields are taken
                // over. This object's Name storage, services and identity stay the same.
                var changed = FilterSettings.FromFilter(this.m_filter);

                this._AccountIDSettings = changed._AccountIDSettings;
                this._CurrencySettings = changed._CurrencySettings;
                this._LongOrShortSettings = changed._LongOrShortSettings;

                this._PositionTypeSettings = changed._PositionTypeSettings;
                this._ProfitOrLossSettings = changed._ProfitOrLossSettings;
                this._TagSettings = changed._TagSettings;
                this._TickerSettings = changed._TickerSettings;
                this._UnderlyingSettings = changed._UnderlyingSettings;
                this._DurationSettings = changed._DurationSettings;
                this._PortfolioSettings = changed._PortfolioSettings;
                this._TradingPlanSettings = changed._TradingPlanSettings;
            }
        }

        #endregion

        #region Static helper functions, to create dynamic filters of type "OrGroupFilter".

        /// <summary>
        /// Creates and persists a filter named after the tag that includes positions carrying that
        /// tag. It does nothing when any filter, built-in or stored, already has that name.
        /// </summary>
        public static void CreateTagFilter(string tag)
        {
            if (tagFilterExists(tag))
                return;

            var filterSettings = FilterSettings.CreateNewFilter(tag,
                AppState.requestService<IFilterDatabaseService>(),
                AppState.requestService<ITradeDatabaseService>(),
                AppState.requestService<IAccountDatabaseService>(),
                AppState.requestService<IViewFactory>());

            // CreateNewFilter has already saved the default criteria. The tag inclusion is
            // configured here and saved a second time below.
            filterSettings.TagSettings.Include.GetItems().Add(tag);
            filterSettings.TagSettings.Include.SetEnabled(true);

            // persist "FilterSettings"
            filterSettings.Save(AppState.requestService<IFilterDatabaseService>());
            // Listeners are notified only after the second Save, so they read the configured
            // criteria.
            AppState.UpdateService.RaiseFilterChanged();
        }

        /// <summary>
        /// Creates and persists a filter named after the account that includes that account's
        /// positions. It does nothing when a filter with that name already exists.
        /// </summary>
        public static void CreateAccountFilter(AccountExt account)
        {
            if (accountFilterExists(account))
                return;

            var filterSettings = FilterSettings.CreateNewFilter(account.Name,
                AppState.requestService<IFilterDatabaseService>(),
                AppState.requestService<ITradeDatabaseService>(), 
                AppState.requestService<IAccountDatabaseService>(), 
                AppState.requestService<IViewFactory>());

            // A virtual account is matched through the portfolio criterion, which resolves
            // positions by open trade ID. A real account is matched directly by account ID.
            if (account.Virtual)
            {
                // if account is a virtual one, then it is a "portfolio".

                filterSettings.PortfolioSettings.Include.GetItems().Add(account.ID);
                filterSettings.PortfolioSettings.Include.SetEnabled(true);
            }
            else
            {
                // otherwise, it is a "real" account.

                filterSettings.AccountIDSettings.Include.GetItems().Add(account.ID);
                filterSettings.AccountIDSettings.Include.SetEnabled(true);
            }

            // persist "FilterSettings"
            filterSettings.Save(AppState.requestService<IFilterDatabaseService>());
            AppState.UpdateService.RaiseFilterChanged();
        }

        /// <summary>
        /// The user has deleted an account. therefore, all account filters are also deleted.
        /// </summary>
        /// <param name="account"></param>
        public static void DeleteAccountFilters(AccountExt account)
        {
            // Marks every filter that lists the account ID on either side of the account or
            // portfolio criteria, then deletes the marked filters. The global filters use neither
            // criterion, so they are never marked.
            var settingsToDelete = new List<FilterSettings>();

            foreach (var settings in FilterSettings.All)
            {
                if (settings.AccountIDSettings.Include.IsEnabled())
                    if (settings.AccountIDSettings.Include.GetItems().Contains(account.ID))
                        settingsToDelete.Add(settings);

                // List.Contains compares through FilterSettings.Equals, by name and criteria, so a
                // filter that matched an earlier check is not added twice.
                if (settings.AccountIDSettings.Exclude.IsEnabled() && !settingsToDelete.Contains(settings))
                    if (settings.AccountIDSettings.Exclude.GetItems().Contains(account.ID))
                        settingsToDelete.Add(settings);

                if (settings.PortfolioSettings.Include.IsEnabled() && !settingsToDelete.Contains(settings))
                    if (settings.PortfolioSettings.Include.GetItems().Contains(account.ID))
                        settingsToDelete.Add(settings);

                if (settings.PortfolioSettings.Exclude.IsEnabled() && !settingsToDelete.Contains(settings))
                    if (settings.PortfolioSettings.Exclude.GetItems().Contains(account.ID))
                        settingsToDelete.Add(settings);
            }

            // Deletion happens after the scan, so the loop over All is finished before any record
            // is removed.
            foreach (var settings in settingsToDelete)
                settings.Delete();
        }

        /// <summary>
        /// Compares against every filter name, including the built-in ones. A tag whose text equals
        /// a built-in name therefore never gets its own filter.
        /// </summary>
        private static bool tagFilterExists(string tag)
        {
            foreach (var filter in FilterSettings.All)
                if (filter.Name == tag)
                    return true;

            return false;
        }

        /// <summary>
        /// Same name check as tagFilterExists, using the account's name.
        /// </summary>
        private static bool accountFilterExists(AccountExt account)
        {
            foreach (var filter in FilterSettings.All)
                if (filter.Name == account.Name)
                    return true;

            return false;
        }

        #endregion

        #region CalculateCurrentRisk

        /// <summary>
        /// Sums the current risk of the account's open positions, skipping closed positions and
        /// positions with no risk value. Example: risks 100, null and 50 give 150, while 100, 0 and
        /// 50 give 0.
        /// </summary>
        private static decimal CalculateCurrentRisk(AccountExt account)
        {
            decimal curRisk = 0;

            foreach (var pos in account.Positions)
            {
                if (pos.IsClosed) continue;

                if (pos.CurrentRisk == null)
                    continue;

                // A single open position with zero risk ends the loop and makes the total 0, so
                // CreateGeneralStatistics leaves the risk entry out.
                if (pos.CurrentRisk.Value == 0m)
                    return 0m;

                curRisk += pos.CurrentRisk.Value;
            }

            return curRisk;
        }

        #endregion

        #endregion

        #region IEquatable<FilterSettings>

        /// <summary>
        /// Equal means the same name and equal criteria in all eleven pairs. other must not be
        /// null. Services, IsGlobal and the filter record are not compared.
        /// </summary>
        public bool Equals(FilterSettings other)
        {
            if (other.Name != this.Name)
                return false;

            if (!this.TickerSettings.Equals(other.TickerSettings))
                return false;

            if (!this.AccountIDSettings.Equals(other.AccountIDSettings))
                return false;

            if (!this.PositionTypeSettings.Equals(other.PositionTypeSettings))
                return false;

            if (!this.LongOrShortSettings.Equals(other.LongOrShortSettings))
                return false;

            if (!this.ProfitOrLossSettings.Equals(other.ProfitOrLossSettings))
                return false;

            if (!this.CurrencySettings.Equals(other.CurrencySettings))
                return false;

            if (!this.TagSettings.Equals(other.TagSettings))
                return false;

            if (!this.UnderlyingSettings.Equals(other.UnderlyingSettings))
                return false;

            if (!this.PortfolioSettings.Equals(other.PortfolioSettings))
                return false;

            if (!this.DurationSettings.Equals(other.DurationSettings))
                return false;

            if (!this.TradingPlanSettings.Equals(other.TradingPlanSettings))
                return false;

            return true;
        }
        #endregion IEquatable<FilterSettings>

        #region Filter Settings
        // I decided to implement the "Include" / "Exclude" approach with a redundant type. Because sure, the "Include" and "Exclude" have equal members, which causes a lot of 
        // redundancy in the code....

        public IncludExclude<TickerFilterSettings> TickerSettings { get { return WinFormsExtensions.GetOrCreate(ref this._TickerSettings, () => new IncludExclude<TickerFilterSettings>()); } }

        /// <summary>
        /// Reload writes the criterion backing fields directly, while all other code in this class
        /// reads and changes them only through these properties.
        /// </summary>
        public IncludExclude<UnderlyingFilterSettings> UnderlyingSettings { get { return WinFormsExtensions.GetOrCreate(ref this._UnderlyingSettings, () => new IncludExclude<UnderlyingFilterSettings>()); } }

        public IncludExclude<PositionTypeFilterSettings> PositionTypeSettings { get { return WinFormsExtensions.GetOrCreate(ref this._PositionTypeSettings, () => new IncludExclude<PositionTypeFilterSettings>()); } }

        public IncludExclude<LongOrShortFilterSettings> LongOrShortSettings { get { return WinFormsExtensions.GetOrCreate(ref this._LongOrShortSettings, () => new IncludExclude<LongOrShortFilterSettings>()); } }

        public IncludExclude<ProfitOrLossFilterSettings> ProfitOrLossSettings { get { return WinFormsExtensions.GetOrCreate(ref this._ProfitOrLossSettings, () => new IncludExclude<ProfitOrLossFilterSettings>()); } }

        public IncludExclude<CurrencyFilterSettings> CurrencySettings { get { return WinFormsExtensions.GetOrCreate(ref this._CurrencySettings, () => new IncludExclude<CurrencyFilterSettings>()); } }

        public IncludExclude<TagFilterSettings> TagSettings { get { return WinFormsExtensions.GetOrCreate(ref this._TagSettings, () => new IncludExclude<TagFilterSettings>()); } }

        public IncludExclude<AccountIDFilterSettings> AccountIDSettings { get { return WinFormsExtensions.GetOrCreate(ref this._AccountIDSettings, () => new IncludExclude<AccountIDFilterSettings>()); } }

        public IncludExclude<PortfolioFilterSettings> PortfolioSettings { get { return WinFormsExtensions.GetOrCreate(ref this._PortfolioSettings, () => new IncludExclude<PortfolioFilterSettings>()); } }

        public IncludExclude<DurationFilterSettings> DurationSettings { get { return WinFormsExtensions.GetOrCreate(ref this._DurationSettings, () => new IncludExclude<DurationFilterSettings>()); } }

        public IncludExclude<TradingPlanFilterSettings> TradingPlanSettings { get { return WinFormsExtensions.GetOrCreate(ref this._TradingPlanSettings, () => new IncludExclude<TradingPlanFilterSettings>()); } }

        #region IncludExclude

        /// <summary>
        /// Pairs two independent criteria of one kind. In FilterSettings.IsMatch an enabled Exclude
        /// that matches rejects, and an enabled Include that matches accepts.
        /// </summary>
        [Serializable]
        public sealed class IncludExclude<T> : IEquatable<IncludExclude<T>>, IOverwritable<IncludExclude<T>> where T : class, IOverwritable<T>, IEquatable<T>, new()
        {
            /// <summary>
            /// Both sides are readonly and created with the pair, so code holding a reference to
            /// Include or Exclude keeps seeing the live settings. Overwrite changes their contents
            /// rather than replacing them.
            /// </summary>
            public readonly T Include = new T();
            public readonly T Exclude = new T();

            #region IEquatable<IncludExclude<T>> Members

            /// <summary>
            /// Both sides must be equal, and each side is compared with the criterion's own Equals.
            /// </summary>
            public bool Equals(IncludExclude<T> other)
            {
                if (!this.Exclude.Equals(other.Exclude))
                    return false;

                if (!this.Include.Equals(other.Include))
                    return false;

                return true;
            }

            #endregion

            /// <summary>
            /// Copies both sides into the existing objects, so no reference to Include or Exclude
            /// is replaced.
            /// </summary>
            public void Overwrite(IncludExclude<T> source)
            {
                this.Include.Overwrite(source.Include);
                this.Exclude.Overwrite(source.Exclude);
            }
        }

        #endregion IncludExclude

        #endregion Filter Settings
    }
}
