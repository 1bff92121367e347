/*
 * Holds one position filter as eleven include/exclude criterion pairs, and decides which
 * positions, equity entries and cash transactions pass it. IsMatch first runs every enabled
 * exclude group and then every enabled include group. GetFilteredPositions and the statistics
 * builder rely on it. Stored filters keep their criteria as a BinaryFormatter byte array in a
 * filter record. FromFilter turns that array back into an object, and Init then restores the
 * services, which are never serialized. The static members build and cache a set of built-in
 * global filters, list them together with the stored ones, and create or delete tag and account
 * filters by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.DomainModel
{
    /// <summary>
    /// A filter is either global, built in code with no backing record and named through
    /// _GlobalFilterName, or stored, backed by an IFilter whose Name and Value hold its name and
    /// serialized criteria. Only the include/exclude pairs and _allFilter are serialized, because
    /// every other instance field is marked NonSerialized.
    /// </summary>
    [Serializable]
    public class FilterSettings : IEquatable<FilterSettings>, IOverwritable<FilterSettings>
    {
        /// <summary>
        /// The backing record of a stored filter, and null for a global one. SaveToDatabase,
        /// DeleteFromDatabase and ReloadFromDatabase all dereference it.
        /// </summary>
        [NonSerialized] private IFilter _Filter;
        /// <summary>
        /// Decides whether Name reads and writes _GlobalFilterName or _Filter.Name. It is not
        /// serialized, so it is false on every object that FromFilter produces.
        /// </summary>
        [NonSerialized] public bool IsGlobal;
        [NonSerialized] private string _GlobalFilterName;
        [NonSerialized] public string Text;
        /// <summary>
        /// Cache that GlobalFilters fills on first access and returns from then on.
        /// </summary>
        [NonSerialized] private static FilterSettings[] _globalFilters;
        /// <summary>
        /// Cache for AllFilter. It is built separately from the first entry of GlobalFilters, so
        /// the two are different objects.
        /// </summary>
        private static FilterSettings _allFilter;
        /// <summary>
        /// The injected services below are NonSerialized, so they are null right after
        /// deserialization until Init sets them again.
        /// </summary>
        [NonSerialized] private ITradeDatabaseService _TradeDatabaseService;
        [NonSerialized] private IViewFactory _ViewFactory;
        [NonSerialized] private IAccountDatabaseService _AccountDatabaseService;
        [NonSerialized] private IFilterDatabaseService _FilterDatabaseService;
        [NonSerialized] private IPositionDatabaseService _PositionDatabaseService;

        /// <summary>
        /// Each pair holds one Include and one Exclude instance of the same criterion type. The
        /// initializers only run on normal construction, so the matching properties further down
        /// create a pair again when it is null.
        /// </summary>
        private IncludExclude<TickerFilterSettings> _TickerSettings = new IncludExclude<TickerFilterSettings>();
        private IncludExclude<UnderlyingFilterSettings> _UnderlyingSettings = new IncludExclude<UnderlyingFilterSettings>();
        private IncludExclude<PositionTypeFilterSettings> _PositionTypeSettings = new IncludExclude<PositionTypeFilterSettings>();
        private IncludExclude<LongOrShortFilterSettings> _LongOrShortSettings = new IncludExclude<LongOrShortFilterSettings>();
        private IncludExclude<ProfitOrLossFilterSettings> _ProfitOrLossSettings = new IncludExclude<ProfitOrLossFilterSettings>();
        private IncludExclude<CurrencyFilterSettings> _CurrencySettings = new IncludExclude<CurrencyFilterSettings>();
        private IncludExclude<TagFilterSettings> _TagSettings = new IncludExclude<TagFilterSettings>();
        private IncludExclude<AccountIDFilterSettings> _AccountIDSettings = new IncludExclude<AccountIDFilterSettings>();
        private IncludExclude<DurationFilterSettings> _DurationSettings = new IncludExclude<DurationFilterSettings>();
        private IncludExclude<PortfolioFilterSettings> _PortfolioSettings = new IncludExclude<PortfolioFilterSettings>();
        private IncludExclude<TradingPlanFilterSettings> _TradingPlanSettings = new IncludExclude<TradingPlanFilterSettings>();

        /// <summary>
        /// Does not set the position service. GetFilteredPositions therefore falls back to the
        /// service locator for objects built here, unless Init is called later.
        /// </summary>
        public FilterSettings(IFilter filter, ITradeDatabaseService tradeDatabaseService,
            IAccountDatabaseService accountDatabaseService, IFilterDatabaseService filterDatabaseService,
            IViewFactory viewFactory)
        {
            _Filter = filter;
            _TradeDatabaseService = tradeDatabaseService;
            _ViewFactory = viewFactory;
            _FilterDatabaseService = filterDatabaseService;
            _AccountDatabaseService = accountDatabaseService;
        }

        /// <summary>
        /// Routes through IsGlobal. For a stored filter, a change here edits the record's Name
        /// directly, and that is the value FromFilter copies back on load.
        /// </summary>
        public string Name
        {
            get
            {
                if (IsGlobal)
                    return _GlobalFilterName;
                else
                    return _Filter.Name;
            }
            set
            {
                if (IsGlobal)
                    _GlobalFilterName = value;
                else
                    _Filter.Name = value;
            }
        }

        /// <summary>
        /// Restores the NonSerialized services after deserialization. FromFilter calls it right
        /// after Deserialize, and any member that touches _AccountDatabaseService, _ViewFactory or
        /// _FilterDatabaseService needs it to have run first.
        /// </summary>
        public void Init(ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService,
            IFilterDatabaseService filterDatabaseService, IViewFactory viewFactory,
            IPositionDatabaseService positionDatabaseService)
        {
            _TradeDatabaseService = tradeDatabaseService;
            _AccountDatabaseService = accountDatabaseService;
            _FilterDatabaseService = filterDatabaseService;
            _ViewFactory = viewFactory;
            _PositionDatabaseService = positionDatabaseService;
        }

        /// <summary>
        /// A lazy iterator, so nothing is read until the caller enumerates it. Each new enumeration
        /// calls GetAll again and tests every position against the current criteria.
        /// </summary>
        public IEnumerable<PositionExt> GetFilteredPositions()
        {
            // Uses the service given to Init if there is one, and otherwise resolves it at this
            // point.
            foreach (var current in (_PositionDatabaseService ?? ServiceLocator.Resolve<IPositionDatabaseService>()).GetAll())
            {
                if (!IsMatch(current))
                    continue;
                yield return current;
            }
        }

        /// <summary>
        /// Decides in two passes. First, any enabled exclude group that matches rejects the
        /// position at once. Then any enabled include group that matches accepts it, so the include
        /// groups are combined with OR. If no include group is enabled or none matches, the result
        /// is false. For example, with Ticker include enabled for one symbol and Currency exclude
        /// enabled for one currency, a position in that symbol and currency is rejected, because
        /// the exclude pass runs first.
        /// </summary>
        public bool IsMatch(PositionExt pos)
        {
            // An exclude group counts only while its flag is set, so cleared flags leave its items
            // in place but without effect.
            if (
                TickerSettings.Exclude.GetFlag() &&
                TickerSettings.Exclude.MatchesTicker(pos)
            )
                return false;
            if (
                UnderlyingSettings.Exclude.GetFlag() &&
                UnderlyingSettings.Exclude.MatchesUnderlying(pos)
            )
                return false;
            if (
                AccountIDSettings.Exclude.GetFlag() &&
                AccountIDSettings.Exclude.Matches(pos)
            )
                return false;
            if (
                PositionTypeSettings.Exclude.GetFlag() &&
                PositionTypeSettings.Exclude.MatchesPositionType(pos)
            )
                return false;
            if (
                LongOrShortSettings.Exclude.GetFlag() &&
                LongOrShortSettings.Exclude.MatchesLongOrShort(pos)
            )
                return false;
            if (
                ProfitOrLossSettings.Exclude.GetFlag() &&
                ProfitOrLossSettings.Exclude.MatchesProfitOrLoss(pos)
            )
                return false;
            if (
                CurrencySettings.Exclude.GetFlag() &&
                CurrencySettings.Exclude.MatchesCurrency(pos)
            )
                return false;
            if (
                TagSettings.Exclude.GetFlag() &&
                TagSettings.Exclude.MatchesTag(pos)
            )
                return false;
            if (
                DurationSettings.Exclude.GetFlag() &&
                DurationSettings.Exclude.MatchesDuration(pos)
            )
                return false;
            if (
                TradingPlanSettings.Exclude.GetFlag() &&
                TradingPlanSettings.Exclude.Matches(pos)
            )
                return false;

            // Include pass. It is reached only when no enabled exclude group matched, and the
            // first enabled group that matches ends the test with true.
            if (
                TickerSettings.Include.GetFlag() &&
                TickerSettings.Include.MatchesTicker(pos)
            )
                return true;
            if (
                UnderlyingSettings.Include.GetFlag() &&
                UnderlyingSettings.Include.MatchesUnderlying(pos)
            )
                return true;
            if (
                AccountIDSettings.Include.GetFlag() &&
                AccountIDSettings.Include.Matches(pos)
            )
                return true;
            if (
                PositionTypeSettings.Include.GetFlag() &&
                PositionTypeSettings.Include.MatchesPositionType(pos)
            )
                return true;
            if (
                LongOrShortSettings.Include.GetFlag() &&
                LongOrShortSettings.Include.MatchesLongOrShort(pos)
            )
                return true;
            if (
                ProfitOrLossSettings.Include.GetFlag() &&
                ProfitOrLossSettings.Include.MatchesProfitOrLoss(pos)
            )
                return true;
            if (
                CurrencySettings.Include.GetFlag() &&
                CurrencySettings.Include.MatchesCurrency(pos)
            )
                return true;
            if (TagSettings.Include.GetFlag() &&
                TagSettings.Include.MatchesTag(pos))
                return true;
            if (
                PortfolioSettings.Include.GetFlag() &&
                PortfolioSettings.Include.Matches(pos)
            )
                return true;
            if (
                DurationSettings.Include.GetFlag() &&
                DurationSettings.Include.MatchesDuration(pos)
            )
                return true;
            if (
                TradingPlanSettings.Include.GetFlag() &&
                TradingPlanSettings.Include.Matches(pos)
            )
                return true;

            // Reached when every enabled include group failed, or when none is enabled. A filter
            // with no include flag set therefore matches no position.
            return false;
        }

        /// <summary>
        /// Matches equity entries on account criteria only. An enabled portfolio include decides
        /// alone, before any account exclude is looked at. Otherwise an account exclude hit gives
        /// false and an account include hit gives true. When neither account group is enabled,
        /// everything passes.
        /// </summary>
        public bool IsMatch(IEquity equity)
        {
            // Uses the account-ID comparison overload of the portfolio settings, not the trade
            // cache that is used for positions.
            if (PortfolioSettings.Include.GetFlag())
                return PortfolioSettings.Include.Matches(equity);
            if (
                AccountIDSettings.Exclude.GetFlag() &&
                AccountIDSettings.Exclude.Matches(equity)
            )
                return false;
            if (
                AccountIDSettings.Include.GetFlag() &&
                AccountIDSettings.Include.Matches(equity)
            )
                return true;
            // Reached with no account hit. It is true only when both account groups are disabled,
            // so an enabled include that did not match gives false.
            return
                !AccountIDSettings.Exclude.GetFlag() &&
                !AccountIDSettings.Include.GetFlag();
        }

        /// <summary>
        /// The same account-only rule as the equity overload, but with no portfolio step.
        /// </summary>
        public bool IsMatch(ICashTransaction cashTransaction)
        {
            if (
                AccountIDSettings.Exclude.GetFlag() &&
                AccountIDSettings.Exclude.Matches(cashTransaction)
            )
                return false;
            if (
                AccountIDSettings.Include.GetFlag() &&
                AccountIDSettings.Include.Matches(cashTransaction)
            )
                return true;
            return
                !AccountIDSettings.Exclude.GetFlag() &&
                !AccountIDSettings.Include.GetFlag();
        }

        /// <summary>
        /// Builds one dictionary of labelled, display-formatted values for each non-virtual
        /// account, taken from the positions in source that belong to that account. openPosition
        /// suppresses the realized P/L and commission entries. endDate is passed on to the
        /// open-position snapshots. The labels come from UiStrings, and each value is a
        /// culture-formatted string wrapped in ValueWrapper.
        /// </summary>
        public Dictionary<AccountExt, Dictionary<string, object>> CreateGeneralStatistics(PositionExt[] source,
            bool openPosition, DateTime endDate)
        {
            var dictionary = new Dictionary<AccountExt, Dictionary<string, object>>();
            var allNonVirtual = _AccountDatabaseService.GetAllNonVirtual();
            for (var i = 0; i < allNonVirtual.Length; i++)
            {
                var account = allNonVirtual[i];
                // Net profits in base currency of this account's closed positions only. They feed
                // the largest win and loss figures.
                var positionExts = source
                    .Where(delegate(PositionExt a)
                    {
                        if (a.IsClosed)
                            return a.AccountID == account.ID;
                        return false;
                    })
                    .Select(a2 => a2.NetProfitInBase).ToArray();
                var dictionary2 = new Dictionary<string, object>();
                dictionary[account] = dictionary2;
                // Counts every position of the account in source, open and closed alike.
                var numberOfTrades = source.Where(a => a.AccountID == account.ID).Count();

                // With no closed positions both values stay zero. The clamps below then keep the
                // largest win at or above zero and the largest loss at or below zero. For example,
                // closed profits of -50 and -20 give a raw max of -20, which is clamped to 0,
                // while min stays -50.
                var max = 0.0m;
                var min = 0.0m;
                if (positionExts.Count() > 0)
                {
                    max = positionExts.Max();
                    min = positionExts.Min();
                }
                if (max < decimal.Zero)
                    max = decimal.Zero;
                if (min > decimal.Zero)
                    min = decimal.Zero;

                // Builds views only for open positions whose snapshot at endDate exists. These
                // views supply the unrealized P/L, open amount and exposure below.
                var openPositions =
                    CreateOpenPositionViews(
                        source.Where(a => !a.IsClosed && a.AccountID == account.ID),
                        endDate
                    );

                var realizedPnL =
                    source.Where(a => a.IsClosed && a.AccountID == account.ID)
                        .Select(a => a.NetProfitInBase).Sum();
                var commissions =
                    source.Where(a => a.AccountID == account.ID).Select(a => a.CommissionInBase).Sum();

                var unrealizedPnL =
                    openPositions.Where(a => a.AccountID == account.ID)
                        .Select(a => a.UnrealizedNetProfitInBase).Sum();
                var openAmount =
                    openPositions.Where(a => a.AccountID == account.ID)
                        .Sum(a => a.OpenAmountInBase);
                // Long open amount minus short open amount. The views come from this account's
                // positions alone, so both sums cover one account. For example, long 1,000 and
                // short 400 give a net exposure of 600.
                var netExposure =
                    openPositions.Where(a => a.AccountID == account.ID && a.LongOrShort == PositionDirection.Long)
                        .Sum(a => a.OpenAmountInBase) -
                    openPositions.Where(a => a.LongOrShort == PositionDirection.Short)
                        .Sum(a => a.OpenAmountInBase);

                var cultureInfo = ServiceLocator.GetCulture(account.BaseCurrency);
                // Realized P/L percent is only added when the account has equity entries and the
                // last one is non-zero, which also avoids dividing by zero.
                if (account.EquityList.Count() != 0)
                {
                    var num4 = account.EquityList.Last().Value;
                    if (num4 != decimal.Zero)
                    {
                        // Rounds the fraction to two places before percent formatting. Math.Round
                        // on a decimal rounds half to even by default, so 250 over 10,000 is
                        // 0.025, which becomes 0.02 and is shown as about 2%.
                        var val = Math.Round(realizedPnL / num4, 2);
                        dictionary2[UiStrings.RealizedPLPercent()] =
                            new ValueWrapper(val.ToString("P", cultureInfo));
                    }
                }

                dictionary2[UiStrings.LargestWin()] = new ValueWrapper(max.ToString("C", cultureInfo));
                dictionary2[UiStrings.LargestLoss()] = new ValueWrapper(min.ToString("C", cultureInfo));
                dictionary2[UiStrings.NumberOfTrades()] = new ValueWrapper(numberOfTrades.ToString());
                dictionary2[UiStrings.NumberOfOpenPositions()] = new ValueWrapper(openPositions.Count().ToString());
                // When the caller asks for the open-position view, the closed-position figures are
                // left out of the dictionary altogether rather than shown as zero.
                if (!openPosition)
                {
                    dictionary2[UiStrings.RealizedPL()] = new ValueWrapper(realizedPnL.ToString("C", cultureInfo));
                    dictionary2[UiStrings.Commissions()] = new ValueWrapper(commissions.ToString("C", cultureInfo));
                }
                // The unrealized, exposure and open-amount entries appear only when at least one
                // open-position view was built.
                if (openPositions.Count != 0)
                {
                    dictionary2[UiStrings.UnrealizedPL()] =
                        new ValueWrapper(unrealizedPnL.ToString("C", cultureInfo));
                    dictionary2[UiStrings.NetExposure()] =
                        new ValueWrapper(netExposure.ToString("C", cultureInfo));
                    dictionary2[UiStrings.OpenAmount()] =
                        new ValueWrapper(openAmount.ToString("C", cultureInfo));
                }
                // Margin is shown only when it is non-zero, so an account that GetMargin reduces
                // to zero gets no margin entry.
                var num7 = GetMargin(account);
                if (num7 != decimal.Zero)
                    dictionary2[UiStrings.Margin()] =
                        new ValueWrapper(num7.ToString("C", cultureInfo));
            }

            return dictionary;
        }

        /// <summary>
        /// Copies each criterion pair into this object's existing pairs, so the target keeps its
        /// own list instances. The name goes last and follows this object's IsGlobal, so a stored
        /// target writes it into its backing record.
        /// </summary>
        public void Overwrite(FilterSettings source)
        {
            TickerSettings.Overwrite(source.TickerSettings);
            UnderlyingSettings.Overwrite(source.UnderlyingSettings);
            AccountIDSettings.Overwrite(source.AccountIDSettings);
            PositionTypeSettings.Overwrite(source.PositionTypeSettings);
            LongOrShortSettings.Overwrite(source.LongOrShortSettings);
            ProfitOrLossSettings.Overwrite(source.ProfitOrLossSettings);
            CurrencySettings.Overwrite(source.CurrencySettings);
            TagSettings.Overwrite(source.TagSettings);
            PortfolioSettings.Overwrite(source.PortfolioSettings);
            TradingPlanSettings.Overwrite(source.TradingPlanSettings);
            DurationSettings.Overwrite(source.DurationSettings);
            // For a stored filter, this sets the record's name but does not save it.
            // SaveToDatabase must still be called to persist it.
            Name = source.Name;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Two filters are equal when the names match and each of the eleven pairs matches on both
        /// Include and Exclude. Matching is done by the groups' own Equals, which ignores item
        /// order.
        /// </summary>
        public bool Equals(FilterSettings other)
        {
            if (other.Name != Name)
                return false;
            if (!TickerSettings.Equals(other.TickerSettings))
                return false;
            if (!AccountIDSettings.Equals(other.AccountIDSettings))
                return false;
            if (!PositionTypeSettings.Equals(other.PositionTypeSettings))
                return false;
            if (!LongOrShortSettings.Equals(other.LongOrShortSettings))
                return false;
            if (!ProfitOrLossSettings.Equals(other.ProfitOrLossSettings))
                return false;
            if (!CurrencySettings.Equals(other.CurrencySettings))
                return false;
            if (!TagSettings.Equals(other.TagSettings))
                return false;
            if (!UnderlyingSettings.Equals(other.UnderlyingSettings))
                return false;
            if (!DurationSettings.Equals(other.DurationSettings))
                return false;
            if (!PortfolioSettings.Equals(other.PortfolioSettings))
                return false;
            return TradingPlanSettings.Equals(other.TradingPlanSettings);
        }

        /// <summary>
        /// Lazy getter. Deserialization does not run field initializers, so a stream with no value
        /// for this field leaves it null, and the first access then creates an empty pair. The
        /// other criterion properties below follow the same pattern.
        /// </summary>
        public IncludExclude<TickerFilterSettings> TickerSettings => _TickerSettings ??
                                                                     (_TickerSettings =
                                                                         new IncludExclude<TickerFilterSettings>());

        public IncludExclude<UnderlyingFilterSettings> UnderlyingSettings => _UnderlyingSettings ??
                                                                             (_UnderlyingSettings =
                                                                                 new IncludExclude
                                                                                     <UnderlyingFilterSettings>());

        public IncludExclude<PositionTypeFilterSettings> PositionTypeSettings => _PositionTypeSettings ??
                                                                                 (_PositionTypeSettings =
                                                                                     new IncludExclude
                                                                                         <PositionTypeFilterSettings>()
                                                                                 );

        public IncludExclude<LongOrShortFilterSettings> LongOrShortSettings => _LongOrShortSettings ??
                                                                               (_LongOrShortSettings =
                                                                                   new IncludExclude
                                                                                       <LongOrShortFilterSettings>()
                                                                               );

        public IncludExclude<ProfitOrLossFilterSettings> ProfitOrLossSettings => _ProfitOrLossSettings ??
                                                                                 (_ProfitOrLossSettings =
                                                                                     new IncludExclude
                                                                                         <ProfitOrLossFilterSettings>()
                                                                                 );

        public IncludExclude<CurrencyFilterSettings> CurrencySettings => _CurrencySettings ??
                                                                         (_CurrencySettings =
                                                                             new IncludExclude
                                                                                 <CurrencyFilterSettings>());

        public IncludExclude<TagFilterSettings> TagSettings => _TagSettings ??
                                                               (_TagSettings =
                                                                   new IncludExclude<TagFilterSettings>());

        public IncludExclude<AccountIDFilterSettings> AccountIDSettings => _AccountIDSettings ??
                                                                           (_AccountIDSettings =
                                                                               new IncludExclude
                                                                                   <AccountIDFilterSettings>());

        public IncludExclude<PortfolioFilterSettings> PortfolioSettings => _PortfolioSettings ??
                                                                           (_PortfolioSettings =
                                                                               new IncludExclude
                                                                                   <PortfolioFilterSettings>());

        public IncludExclude<DurationFilterSettings> DurationSettings => _DurationSettings ??
                                                                         (_DurationSettings =
                                                                             new IncludExclude
                                                                                 <DurationFilterSettings>());

        public IncludExclude<TradingPlanFilterSettings> TradingPlanSettings => _TradingPlanSettings ??
                                                                               (_TradingPlanSettings =
                                                                                   new IncludExclude
                                                                                       <TradingPlanFilterSettings>()
                                                                               );

        /// <summary>
        /// Sums CurrentRisk over the account's open positions, skipping those that have no risk
        /// value. If any open position has a risk of exactly zero, the whole result is zero. For
        /// example, risks 100, none and 50 give 150, but 100 and 0 give 0.
        /// </summary>
        private static decimal GetMargin(AccountExt accountExt)
        {
            decimal num;
            num = 0.0m;
            foreach (var current in accountExt.Positions)
            {
                if (current.IsClosed)
                    continue;
                if (!current.CurrentRisk.HasValue)
                    continue;
                // Stops at the first zero-risk position, so the result ignores any risk added
                // before it. CreateGeneralStatistics then omits the margin entry.
                if (current.CurrentRisk.Value == decimal.Zero)
                    return decimal.Zero;
                num += current.CurrentRisk.Value;
            }

            return num;
        }

        /// <summary>
        /// Turns each open position into an OpenPositionView using its snapshot at endDate.
        /// Positions that have no snapshot are left out. This needs _AccountDatabaseService and
        /// _ViewFactory, so Init or the constructor must have set them.
        /// </summary>
        private List<OpenPositionView> CreateOpenPositionViews(IEnumerable<PositionExt> source,
            DateTime endDate)
        {
            ServiceLocator.Resolve<IPriceHistoryWorkingContext>();
            ServiceLocator.Resolve<IPositionCalculationService>();
            var snapshotService = ServiceLocator.Resolve<IPositionSnapshotService>();
            var list = new List<OpenPositionView>();
            foreach (var current in source)
            {
                // Loads the position's account by ID, and loads it again for the view below. The
                // snapshot is requested with no extra argument.
                var snapshot = snapshotService.GetSnapshot(_AccountDatabaseService.Load(current.AccountID),
                    current, endDate, null);
                // The object cast compares the reference with null directly, so no equality
                // operator defined on the snapshot type is involved.
                if ((object)snapshot != null)
                {
                    list.Add(
                        _ViewFactory.CreateOpenPositionView(
                            current,
                            snapshot,
                            OneQuantityModifier.One,
                            _AccountDatabaseService.Load(current.AccountID),
                            null
                        )
                    );
                }
            }
            return list;
        }

        /// <summary>
        /// Restores a stored filter from its record. An empty Value gives null, which All relies on
        /// to drop records that have no criteria saved yet. Otherwise the bytes are deserialized
        /// through DBSerializationBinder, the record and its name are attached, and services are
        /// resolved from the locator and passed to Init.
        /// </summary>
        public static FilterSettings FromFilter(IFilter filter)
        {
            var binaryFormatter = new BinaryFormatter();
            using (var dBSerializationBinder = new DBSerializationBinder())
            {
                binaryFormatter.Binder = dBSerializationBinder;
                // Checked after the binder is assigned but before any stream is opened, so a
                // record that has no bytes costs only the formatter setup.
                if (filter.Value.Length == 0)
                {
                    return null;
                }
                using (var memoryStream = new MemoryStream(filter.Value))
                {
                    var fs = binaryFormatter.Deserialize(memoryStream) as FilterSettings;
                    // _Filter is NonSerialized, so the record has to be attached again before Name
                    // is set.
                    fs._Filter = filter;
                    // IsGlobal is false after deserialization, so this writes through the newly
                    // attached record and keeps the record's own name as the filter's name.
                    fs.Name = filter.Name;
                    // The position service is passed too, so GetFilteredPositions uses it directly
                    // instead of resolving it each time.
                    fs.Init(ServiceLocator.Resolve<ITradeDatabaseService>(),
                        ServiceLocator.Resolve<IAccountDatabaseService>(),
                        ServiceLocator.Resolve<IFilterDatabaseService>(), ServiceLocator.Resolve<IViewFactory>(),
                        ServiceLocator.Resolve<IPositionDatabaseService>());
                    return fs;
                }
            }
        }

        /// <summary>
        /// Built on every read. The cached global filters come first, then every stored record in
        /// name order, each deserialized again. Records that give null are removed, so a record
        /// that has no saved bytes is not listed.
        /// </summary>
        public static FilterSettings[] All
        {
            get
            {
                var globalFilters = GlobalFilters;
                var entities =
                    ServiceLocator.Resolve<IFilterDatabaseService>().GetAll();
                // The stored filters are new objects on each call, so changes made to one returned
                // instance do not appear in a later call unless they were saved.
                return globalFilters.Concat(
                    from a in entities
                    orderby a.Name
                    select FromFilter(a)
                ).Where(a => a != null).ToArray();
            }
        }

        /// <summary>
        /// A single cached global filter that matches every position. Its ticker include is set to
        /// All and enabled, and the include pass then accepts any position that no enabled exclude
        /// group rejects.
        /// </summary>
        public static FilterSettings AllFilter
        {
            get
            {
                if (_allFilter == null)
                {
                    var filterSettings = CreateNamedFilter(UiStrings.AllPositions(),
                        ServiceLocator.Resolve<ITradeDatabaseService>(),
                        ServiceLocator.Resolve<IAccountDatabaseService>(),
                        ServiceLocator.Resolve<IFilterDatabaseService>(),
                        ServiceLocator.Resolve<IViewFactory>());
                    filterSettings.TickerSettings.Include.SetAll(true);
                    filterSettings.TickerSettings.Include.SetFlag(true);
                    _allFilter = filterSettings;
                }
                return _allFilter;
            }
        }

        /// <summary>
        /// Built once and then cached. It holds five global filters in a fixed order: all
        /// positions, then stock, option, future and forex positions, the last four each being a
        /// position-type include with one instrument type.
        /// </summary>
        public static FilterSettings[] GlobalFilters
        {
            get
            {
                var tradeDatabaseService = ServiceLocator.Resolve<ITradeDatabaseService>();
                var viewFactory = ServiceLocator.Resolve<IViewFactory>();
                var accountDatabaseService = ServiceLocator.Resolve<IAccountDatabaseService>();
                var filterDatabaseService = ServiceLocator.Resolve<IFilterDatabaseService>();
                // The services above are resolved on every read, even when the cached array is
                // returned.
                if (_globalFilters != null)
                    return _globalFilters;
                var list = new List<FilterSettings>();
                // Set up the same way as AllFilter, but as a separate instance.
                var filterSettings = CreateNamedFilter(UiStrings.AllPositions(),
                    tradeDatabaseService, accountDatabaseService, filterDatabaseService, viewFactory);
                filterSettings.TickerSettings.Include.SetAll(true);
                filterSettings.TickerSettings.Include.SetFlag(true);
                list.Add(filterSettings);
                // Only the flag and one item are set, with All left false. MatchesPositionType
                // then compares the instrument type against that single entry.
                filterSettings = CreateNamedFilter(UiStrings.AllStockPositions(),
                    tradeDatabaseService, accountDatabaseService, filterDatabaseService, viewFactory);
                filterSettings.PositionTypeSettings.Include.SetFlag(true);
                filterSettings.PositionTypeSettings.Include.GetItems().Add(InstrumentType.Stock);
                list.Add(filterSettings);
                filterSettings = CreateNamedFilter(UiStrings.AllOptionPositions(),
                    tradeDatabaseService, accountDatabaseService, filterDatabaseService, viewFactory);
                filterSettings.PositionTypeSettings.Include.SetFlag(true);
                filterSettings.PositionTypeSettings.Include.GetItems().Add(InstrumentType.Option);
                list.Add(filterSettings);
                filterSettings =
                    CreateNamedFilter(UiStrings.AllFuturePositions(),
                        tradeDatabaseService, accountDatabaseService, filterDatabaseService, viewFactory);
                filterSettings.PositionTypeSettings.Include.SetFlag(true);
                filterSettings.PositionTypeSettings.Include.GetItems().Add(InstrumentType.Future);
                list.Add(filterSettings);
                filterSettings = CreateNamedFilter(UiStrings.AllForexPositions(),
                    tradeDatabaseService, accountDatabaseService, filterDatabaseService, viewFactory);
                filterSettings.PositionTypeSettings.Include.SetFlag(true);
                filterSettings.PositionTypeSettings.Include.GetItems().Add(InstrumentType.Forex);
                list.Add(filterSettings);
                return _globalFilters = list.ToArray();
            }
        }

        /// <summary>
        /// Serializes the whole object, so only the non-NonSerialized fields are written: the
        /// criterion pairs and the static cache field. The bytes become the record's Value, which
        /// is then sent to the filter service. It needs a backing record, so it applies to stored
        /// filters only.
        /// </summary>
        internal void SaveToDatabase(IFilterDatabaseService filterDatabaseService)
        {
            var binaryFormatter = new BinaryFormatter();
            using (var memoryStream = new MemoryStream())
            {
                // Writes this object's current criteria. Any edits made through the pair
                // properties are persisted here.
                binaryFormatter.Serialize(memoryStream, this);
                _Filter.Value = memoryStream.ToArray();
            }

            filterDatabaseService.Update(_Filter);
        }

        /// <summary>
        /// Creates a record under a name no existing record uses, wraps it and saves it at once.
        /// The saved Value is then non-empty, so FromFilter and All can read the new filter back.
        /// </summary>
        internal static FilterSettings CreateNewFilter(string text, IFilterDatabaseService filterDatabaseService,
            ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService,
            IViewFactory viewFactory)
        {
            var text2 = text;
            var num = 1;
            // Appends a counter until the name is free. For example, if "Swing" and "Swing_1" both
            // exist, the loop tries "Swing_1" and then "Swing_2" and stops there. The counter
            // always builds on the original text, never on an earlier attempt.
            while (filterDatabaseService.GetByName(text2) != null)
            {
                text2 = text + "_" + num;
                num++;
            }
            // The record starts with an empty byte array. The SaveToDatabase call right after
            // replaces it with serialized default criteria.
            var filterSettings = new FilterSettings(filterDatabaseService.Create(text2, 0, new byte[0]),
                tradeDatabaseService,
                accountDatabaseService, filterDatabaseService, viewFactory);
            // Without this save the record would keep an empty Value, and All would silently leave
            // it out.
            filterSettings.SaveToDatabase(filterDatabaseService);
            return filterSettings;
        }

        /// <summary>
        /// Builds a global filter with no record. The initializer sets IsGlobal before Name, so the
        /// Name setter writes _GlobalFilterName rather than going through the null _Filter.
        /// </summary>
        internal static FilterSettings CreateNamedFilter(string name, ITradeDatabaseService tradeDatabaseService,
            IAccountDatabaseService accountDatabaseService, IFilterDatabaseService filterDatabaseService,
            IViewFactory viewFactory)
        {
            // The position service is not passed, so GetFilteredPositions on these filters
            // resolves it through the service locator.
            return new FilterSettings(null, tradeDatabaseService, accountDatabaseService, filterDatabaseService,
                viewFactory)
            {
                IsGlobal = true,
                Name = name
            };
        }

        /// <summary>
        /// Uses the service given at construction or by Init, and passes the backing record, so the
        /// call needs a stored filter.
        /// </summary>
        internal void DeleteFromDatabase()
        {
            _FilterDatabaseService.Delete(_Filter);
        }

        /// <summary>
        /// Reloads the record by ID and swaps in the criterion pairs deserialized from it. The
        /// object identity, name routing and services stay as they were. If the record no longer
        /// loads, nothing changes.
        /// </summary>
        internal void ReloadFromDatabase(IFilterDatabaseService filterDatabaseService)
        {
            // The reload needs the existing record's ID, so it is only meaningful for stored
            // filters.
            var filter = filterDatabaseService.Load(_Filter.ID);
            if (filter != null)
            {
                _Filter = filter;
                var fromFilter = FromFilter(_Filter);
                // The pair references are taken over from the temporary object and not copied.
                // This object then owns them, and the temporary object is discarded.
                _AccountIDSettings = fromFilter._AccountIDSettings;
                _CurrencySettings = fromFilter._CurrencySettings;
                _LongOrShortSettings = fromFilter._LongOrShortSettings;
                _PositionTypeSettings = fromFilter._PositionTypeSettings;
                _ProfitOrLossSettings = fromFilter._ProfitOrLossSettings;
                _TagSettings = fromFilter._TagSettings;
                _TickerSettings = fromFilter._TickerSettings;
                _UnderlyingSettings = fromFilter._UnderlyingSettings;
                _DurationSettings = fromFilter._DurationSettings;
                _PortfolioSettings = fromFilter._PortfolioSettings;
                _TradingPlanSettings = fromFilter._TradingPlanSettings;
            }
        }

        /// <summary>
        /// Creates a stored filter that includes positions having the given tag, unless a global or
        /// stored filter already uses that name. The filter takes the tag as its name. Listeners
        /// are notified once the filter is saved.
        /// </summary>
        public static void CreateTagFilter(string tag)
        {
            // This check compares names across both global and stored filters, so a tag equal to a
            // global filter name creates nothing.
            if (FilterNameExists(tag))
                return;
            var filterSettings = CreateNewFilter(tag, ServiceLocator.Resolve<IFilterDatabaseService>(),
                ServiceLocator.Resolve<ITradeDatabaseService>(), ServiceLocator.Resolve<IAccountDatabaseService>(),
                ServiceLocator.Resolve<IViewFactory>());
            filterSettings.TagSettings.Include.GetItems().Add(tag);
            filterSettings.TagSettings.Include.SetFlag(true);
            // A second save, needed because CreateNewFilter already saved the empty criteria
            // before the tag was added.
            filterSettings.SaveToDatabase(ServiceLocator.Resolve<IFilterDatabaseService>());
            ServiceLocator.UpdateService.RaiseFilterChanged();
        }

        /// <summary>
        /// Creates a stored filter named after the account. A virtual account is matched through
        /// the portfolio criterion, by trades linked to the account. Any other account is matched
        /// through the account-ID criterion. It returns early if a filter with that name already
        /// exists.
        /// </summary>
        public static void CreateAccountFilter(AccountExt account)
        {
            if (AccountFilterExists(account))
                return;
            var filterSettings = CreateNewFilter(account.Name, ServiceLocator.Resolve<IFilterDatabaseService>(),
                ServiceLocator.Resolve<ITradeDatabaseService>(), ServiceLocator.Resolve<IAccountDatabaseService>(),
                ServiceLocator.Resolve<IViewFactory>());
            // Virtual accounts go in the portfolio group because its position match looks up the
            // account's linked trades, while account-ID matching compares the position's own
            // AccountID.
            if (account.Virtual)
            {
                filterSettings.PortfolioSettings.Include.GetItems().Add(account.ID);
                filterSettings.PortfolioSettings.Include.SetFlag(true);
            }
            else
            {
                filterSettings.AccountIDSettings.Include.GetItems().Add(account.ID);
                filterSettings.AccountIDSettings.Include.SetFlag(true);
            }
            filterSettings.SaveToDatabase(ServiceLocator.Resolve<IFilterDatabaseService>());
            ServiceLocator.UpdateService.RaiseFilterChanged();
        }

        /// <summary>
        /// Deletes every filter whose enabled account or portfolio group, include or exclude, lists
        /// this account's ID. A filter whose group holds the ID but has its flag off is kept.
        /// </summary>
        public static void DeleteAccountFilters(AccountExt account)
        {
            var list = new List<FilterSettings>();
            // Reads All, so each stored filter is a freshly deserialized object that still holds
            // its backing record for the delete.
            foreach (var filterSettings in All)
            {
                if (
                    filterSettings.AccountIDSettings.Include.GetFlag() &&
                    filterSettings.AccountIDSettings.Include.GetItems().Contains(account.ID)
                )
                    list.Add(filterSettings);
                if (
                    filterSettings.AccountIDSettings.Exclude.GetFlag() &&
                    filterSettings.AccountIDSettings.Exclude.GetItems().Contains(account.ID)
                )
                    list.Add(filterSettings);
                if (
                    filterSettings.PortfolioSettings.Include.GetFlag() &&
                    filterSettings.PortfolioSettings.Include.GetItems().Contains(account.ID)
                )
                    list.Add(filterSettings);
                if (
                    filterSettings.PortfolioSettings.Exclude.GetFlag() &&
                    filterSettings.PortfolioSettings.Exclude.GetItems().Contains(account.ID)
                )
                    list.Add(filterSettings);
            }
            // A filter that hits more than one of the four checks is added more than once.
            // Distinct collapses those repeated references, so each record is deleted only once.
            foreach (var filterSettings2 in list.Distinct())
                filterSettings2.DeleteFromDatabase();
        }

        /// <summary>
        /// A linear scan over All, which deserializes every stored filter each time it is called.
        /// </summary>
        private static bool FilterNameExists(string text)
        {
            return All.Any(filterSettings => filterSettings.Name == text);
        }

        /// <summary>
        /// Matches by the account's name only, the same name that CreateAccountFilter gives the new
        /// filter.
        /// </summary>
        private static bool AccountFilterExists(AccountExt account)
        {
            return All.Any(filterSettings => filterSettings.Name == account.Name);
        }

        /// <summary>
        /// Account-ID criterion. The item list holds account IDs, and All set to true makes every
        /// Matches overload return true. The flag is kept apart from All and the items, and only
        /// FilterSettings reads it to decide whether the group takes part.
        /// </summary>
        [Serializable]
        public sealed class AccountIDFilterSettings : IActivatable, IFilterGroup<long>, IFlagToggle,
            IEquatable<AccountIDFilterSettings>, IOverwritable<AccountIDFilterSettings>
        {
            private bool _All;
            private bool _Enabled;
            /// <summary>
            /// Readonly, so Overwrite and Activate change its contents in place. GetItems hands out
            /// this same list for callers to edit.
            /// </summary>
            private readonly List<long> _Items = new List<long>();

            /// <summary>
            /// Resets All and the items but leaves the enabled flag unchanged.
            /// </summary>
            public void Activate()
            {
                _All = false;
                _Items.Clear();
            }

            public bool IsAll()
            {
                return _All;
            }

            public void SetAll(bool value)
            {
                _All = value;
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public List<long> GetItems()
            {
                return _Items;
            }

            /// <summary>
            /// Returns true if All is set, or if any listed ID equals the position's AccountID. An
            /// empty list with All false gives false.
            /// </summary>
            public bool Matches(PositionExt pos)
            {
                var flag = _All;
                if (!flag)
                {
                    foreach (var current in GetItems())
                    {
                        if (current == pos.AccountID)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                return flag;
            }

            /// <summary>
            /// Same rule as the position overload, applied to the equity entry's AccountID.
            /// </summary>
            public bool Matches(IEquity equity)
            {
                var flag = _All;
                if (!flag)
                {
                    foreach (var current in GetItems())
                    {
                        if (current == equity.AccountID)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                return flag;
            }

            public bool Matches(ICashTransaction cashTransaction)
            {
                var flag = _All;
                if (!flag)
                {
                    foreach (var current in GetItems())
                    {
                        if (current == cashTransaction.AccountID)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                return flag;
            }

            /// <summary>
            /// Copies the items into this object's own list, so the two objects do not share a list
            /// afterwards.
            /// </summary>
            public void Overwrite(AccountIDFilterSettings source)
            {
                _All = source._All;
                _Enabled = source._Enabled;
                _Items.Clear();
                _Items.AddRange(source._Items);
            }

            /// <summary>
            /// Compares All, the flag and the item count, then checks that each of the other's
            /// items is in this list. The order of items does not matter, so IDs 3 and 5 equal IDs
            /// 5 and 3.
            /// </summary>
            public bool Equals(AccountIDFilterSettings other)
            {
                if (_All != other._All)
                    return false;
                if (_Enabled != other._Enabled)
                    return false;
                // The count check has to come first, because the membership loop below only tests
                // items in one direction.
                if (_Items.Count != other._Items.Count)
                    return false;
                // A dictionary keyed by item turns each membership test into a lookup instead of a
                // list scan.
                var dictionary = new Dictionary<long, long>();
                foreach (var key in _Items)
                    dictionary[key] = key;
                foreach (var key2 in other._Items)
                {
                    if (!dictionary.ContainsKey(key2))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Currency criterion. Its items are currency symbols compared with the instrument's
        /// ISOCurrencySymbol. It uses the same All, flag, Activate, Overwrite and order-insensitive
        /// Equals rules as the account criterion.
        /// </summary>
        [Serializable]
        public sealed class CurrencyFilterSettings : IActivatable, IFilterGroup<string>, IFlagToggle,
            IEquatable<CurrencyFilterSettings>, IOverwritable<CurrencyFilterSettings>
        {
            private bool _All;
            private bool _Enabled;
            private readonly List<string> _Items = new List<string>();

            public void Activate()
            {
                _All = false;
                _Items.Clear();
            }

            public bool IsAll()
            {
                return _All;
            }

            public void SetAll(bool value)
            {
                _All = value;
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public List<string> GetItems()
            {
                return _Items;
            }

            /// <summary>
            /// All gives true. Otherwise this is a plain list membership test, so the symbol must
            /// match an item exactly under default string equality.
            /// </summary>
            public bool MatchesCurrency(PositionExt pos)
            {
                var flag = _All;
                if (!flag)
                    return GetItems().Contains(pos.Instrument.ISOCurrencySymbol);
                return flag;
            }

            public void Overwrite(CurrencyFilterSettings source)
            {
                _All = source._All;
                _Enabled = source._Enabled;
                _Items.Clear();
                _Items.AddRange(source._Items);
            }

            public bool Equals(CurrencyFilterSettings other)
            {
                if (_All != other._All)
                    return false;
                if (_Enabled != other._Enabled)
                    return false;
                if (_Items.Count != other._Items.Count)
                    return false;
                var dictionary = new Dictionary<string, string>();
                foreach (var key in _Items)
                    dictionary[key] = key;
                foreach (var key2 in other._Items)
                {
                    if (!dictionary.ContainsKey(key2))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Date-range criterion with an enabled flag. Neither IncludExclude nor IsMatch uses it.
        /// Stored bounds are always whole days: the start at midnight and the stop at the last
        /// second of its day.
        /// </summary>
        [Serializable]
        public sealed class DateFilterSettings : IActivatable, IFlagToggle, IEquatable<DateFilterSettings>,
            IOverwritable<DateFilterSettings>
        {
            private DateTime _StartDate;
            private DateTime _StopDate;
            private bool _Enabled;

            /// <summary>
            /// Both values go through the setters, so any time of day passed in is replaced by the
            /// day bounds.
            /// </summary>
            public DateFilterSettings(DateTime startDate, DateTime stopDate)
            {
                SetStartDate(startDate);
                SetStopDate(stopDate);
            }

            /// <summary>
            /// The default covers the full DateTime range, so IsInDateRange accepts any position
            /// until the bounds are narrowed.
            /// </summary>
            public DateFilterSettings()
            {
                SetStartDate(DateTime.MinValue);
                SetStopDate(DateTime.MaxValue);
            }

            public DateTime GetStartDate()
            {
                return _StartDate;
            }

            public void SetStartDate(DateTime value)
            {
                // Drops the time of day. A value at 14:30 becomes 00:00:00 of the same day, so the
                // whole start day counts as in range.
                _StartDate = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0);
            }

            public DateTime GetStopDate()
            {
                return _StopDate;
            }

            public void SetStopDate(DateTime value)
            {
                // Sets the time to 23:59:59 on the same day, so positions that start late on the
                // stop day still fall inside. The seconds are whole, with no fraction.
                _StopDate = new DateTime(value.Year, value.Month, value.Day, 23, 59, 59);
            }

            /// <summary>
            /// Restores the full-range bounds but, as in the other criteria, leaves the flag
            /// unchanged.
            /// </summary>
            public void Activate()
            {
                SetStartDate(DateTime.MinValue);
                SetStopDate(DateTime.MaxValue);
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public bool Equals(DateFilterSettings other)
            {
                if (_Enabled != other._Enabled)
                    return false;
                if (_StartDate != other._StartDate)
                    return false;
                if (_StopDate != other._StopDate)
                    return false;
                return true;
            }

            /// <summary>
            /// Compares the position's StartDate with both bounds inclusively. The flag is not
            /// checked here, so that is up to the caller.
            /// </summary>
            public bool IsInDateRange(PositionExt pos)
            {
                return pos.StartDate >= GetStartDate() && pos.StartDate <= GetStopDate();
            }

            public void Overwrite(DateFilterSettings source)
            {
                _StartDate = source._StartDate;
                _StopDate = source._StopDate;
                _Enabled = source._Enabled;
            }
        }

        /// <summary>
        /// Duration criterion. Each item is a closed range from a minimum to a maximum TimeSpan,
        /// and a position matches when its Duration() falls inside any of the ranges. All and the
        /// flag work as in the other criteria.
        /// </summary>
        [Serializable]
        public sealed class DurationFilterSettings : IActivatable, IFilterGroup<DurationFilterSettings.Duration>,
            IFlagToggle, IEquatable<DurationFilterSettings>, IOverwritable<DurationFilterSettings>
        {
            private bool _All;
            private bool _Enabled;
            private readonly List<Duration> _Items = new List<Duration>();

            public void Activate()
            {
                _All = false;
                _Items.Clear();
            }

            public bool IsAll()
            {
                return _All;
            }

            public void SetAll(bool value)
            {
                _All = value;
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public List<Duration> GetItems()
            {
                return _Items;
            }

            /// <summary>
            /// All gives true. Otherwise the items are tried in order, and the first range that
            /// contains the duration ends the test. For example, a range of one day to seven days
            /// accepts a three-day position and rejects an eight-day one. An empty list gives
            /// false.
            /// </summary>
            public bool MatchesDuration(PositionExt pos)
            {
                var flag = _All;
                if (!flag)
                {
                    foreach (var current in GetItems())
                    {
                        // Both ends are inclusive: a duration exactly equal to the minimum or to
                        // the maximum is accepted.
                        if (pos.Duration() < current.GetMinDuration() || pos.Duration() > current.GetMaxDuration())
                            continue;
                        return true;
                    }
                    return false;
                }
                return flag;
            }

            public void Overwrite(DurationFilterSettings source)
            {
                _All = source._All;
                _Enabled = source._Enabled;
                _Items.Clear();
                _Items.AddRange(source._Items);
            }

            /// <summary>
            /// Compares ranges by their tick values, keyed by the maximum, with the minimum as the
            /// value. After the count check, each of the other's ranges must find the same maximum
            /// mapped to the same minimum.
            /// </summary>
            public bool Equals(DurationFilterSettings other)
            {
                if (_All != other._All)
                    return false;
                if (_Enabled != other._Enabled)
                    return false;
                if (_Items.Count != other._Items.Count)
                    return false;
                // TimeSpan ticks are used as keys because Duration has no equality of its own, so
                // two instances that hold the same range would otherwise differ.
                var dictionary = new Dictionary<long, long>();
                foreach (var current in _Items)
                    dictionary[current.GetMaxDuration().Ticks] = current.GetMinDuration().Ticks;
                foreach (var current2 in other._Items)
                {
                    if (!dictionary.ContainsKey(current2.GetMaxDuration().Ticks))
                        return false;
                    if (dictionary[current2.GetMaxDuration().Ticks] != current2.GetMinDuration().Ticks)
                        return false;
                }
                return true;
            }

            /// <summary>
            /// One duration range. The fields behind GetMaxDuration and GetMinDuration keep their
            /// names as stored, and nothing here checks that the minimum is not above the maximum.
            /// </summary>
            [Serializable]
            public sealed class Duration
            {
                // field names are part of the stored serialized form
                private TimeSpan inb;
                private TimeSpan inc;

                public TimeSpan GetMaxDuration()
                {
                    return inb;
                }

                public void SetMaxDuration(TimeSpan value)
                {
                    inb = value;
                }

                public TimeSpan GetMinDuration()
                {
                    return inc;
                }

                public void SetMinDuration(TimeSpan value)
                {
                    inc = value;
                }
            }
        }

        /// <summary>
        /// Pairs one include and one exclude instance of a criterion type. T must be a class with a
        /// parameterless constructor, so both halves exist as soon as the pair is built. Equality
        /// and overwrite are passed to each half.
        /// </summary>
        [Serializable]
        public sealed class IncludExclude<T> : IEquatable<IncludExclude<T>>, IOverwritable<IncludExclude<T>>
            where T : class, IOverwritable<T>, IEquatable<T>, new()
        {
            /// <summary>
            /// Readonly references. Overwrite changes the contents of both halves in place, so
            /// these objects keep their identity.
            /// </summary>
            public readonly T Include = new T();
            public readonly T Exclude = new T();

            public bool Equals(IncludExclude<T> other)
            {
                if (!Exclude.Equals(other.Exclude))
                    return false;
                return Include.Equals(other.Include);
            }

            public void Overwrite(IncludExclude<T> source)
            {
                Include.Overwrite(source.Include);
                Exclude.Overwrite(source.Exclude);
            }
        }

        /// <summary>
        /// Long/short criterion. Its items are position directions. Activate resets All and the
        /// items through the accessors, with the same result as in the other criteria.
        /// </summary>
        [Serializable]
        public sealed class LongOrShortFilterSettings : IActivatable, IFilterGroup<PositionDirection>, IFlagToggle,
            IEquatable<LongOrShortFilterSettings>, IOverwritable<LongOrShortFilterSettings>
        {
            private bool _All;
            private bool _Enabled;
            private readonly List<PositionDirection> _Items = new List<PositionDirection>();

            public void Activate()
            {
                SetAll(false);
                GetItems().Clear();
            }

            public bool IsAll()
            {
                return _All;
            }

            public void SetAll(bool value)
            {
                _All = value;
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public List<PositionDirection> GetItems()
            {
                return _Items;
            }

            public bool Equals(LongOrShortFilterSettings other)
            {
                if (_All != other._All)
                    return false;
                if (_Enabled != other._Enabled)
                    return false;
                if (_Items.Count != other._Items.Count)
                    return false;
                var dictionary = new Dictionary<PositionDirection, PositionDirection>();
                foreach (var key in _Items)
                    dictionary[key] = key;
                foreach (var key2 in other._Items)
                {
                    if (!dictionary.ContainsKey(key2))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Tests only whether the position's LongOrShort is in the list. All is not consulted
            /// here, so a group with All set and no items matches nothing.
            /// </summary>
            public bool MatchesLongOrShort(PositionExt pos)
            {
                return GetItems().Contains(pos.LongOrShort);
            }

            public void Overwrite(LongOrShortFilterSettings source)
            {
                _All = source._All;
                _Enabled = source._Enabled;
                _Items.Clear();
                _Items.AddRange(source._Items);
            }
        }

        /// <summary>
        /// Portfolio criterion. Its items are account IDs. Positions are matched by trade
        /// membership: the trades linked to the first listed account are looked up and kept in a
        /// transient cache. Equity entries and cash transactions are matched by AccountID, the same
        /// way as in the account criterion.
        /// </summary>
        [Serializable]
        public sealed class PortfolioFilterSettings : IActivatable, IFilterGroup<long>, IFlagToggle,
            IEquatable<PortfolioFilterSettings>, IOverwritable<PortfolioFilterSettings>
        {
            private bool _All;
            private bool _Enabled;
            /// <summary>
            /// Maps each OpenTradeID of the cached account to its link record. It is NonSerialized,
            /// so a deserialized filter starts without it and fills it on first use.
            /// </summary>
            [NonSerialized] private Dictionary<long, IVirtualAccount_X_Positions> _PositionCache;
            /// <summary>
            /// The account ID the cache was built for. It is serialized, but that has no effect on
            /// its own, because a null cache always triggers a reload.
            /// </summary>
            private long _CachedAccountId;
            private readonly List<long> _Items = new List<long>();

            /// <summary>
            /// Also drops the cache, so the next position match reloads from the account service.
            /// </summary>
            public void Activate()
            {
                _All = false;
                _Items.Clear();
                _PositionCache = null;
            }

            public bool IsAll()
            {
                return _All;
            }

            public void SetAll(bool value)
            {
                _All = value;
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public List<long> GetItems()
            {
                return _Items;
            }

            /// <summary>
            /// Uses only the first item, and All is not consulted. It returns true when the
            /// position's OpenTradeID is among that account's linked trades. An empty list gives
            /// false before any lookup is made.
            /// </summary>
            public bool Matches(PositionExt pos)
            {
                // This guard has to come first, because the cache check below reads GetItems()[0].
                if (!GetItems().Any())
                    return false;
                // Rebuilds the cache when it is empty or when the first item has changed since it
                // was built. For example, after the items are replaced with a different account
                // ID, the next call reloads for that account.
                if (_PositionCache == null || _CachedAccountId != GetItems()[0])
                {
                    _PositionCache = ServiceLocator.Resolve<IAccountDatabaseService>()
                        .LoadByAccountID(GetItems()[0])
                        .ToDictionary(x => x.OpenTradeID);
                    _CachedAccountId = GetItems()[0];
                }
                return _PositionCache.ContainsKey(pos.OpenTradeID);
            }

            /// <summary>
            /// Matches by the equity entry's AccountID against every item, not only the first, and
            /// here All does apply.
            /// </summary>
            public bool Matches(IEquity equity)
            {
                var flag = _All;
                if (!flag)
                {
                    foreach (var current in GetItems())
                    {
                        if (current == equity.AccountID)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                return flag;
            }

            public bool Matches(ICashTransaction cashTransaction)
            {
                var flag = _All;
                if (!flag)
                {
                    foreach (var current in GetItems())
                    {
                        if (current == cashTransaction.AccountID)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                return flag;
            }

            public void Overwrite(PortfolioFilterSettings source)
            {
                _All = source._All;
                _Enabled = source._Enabled;
                _Items.Clear();
                _Items.AddRange(source._Items);
            }

            /// <summary>
            /// Lets callers force a reload when the account's linked trades have changed but its ID
            /// has not, since the cache check alone would not notice that.
            /// </summary>
            public void ClearCache()
            {
                _PositionCache = null;
            }

            public bool Equals(PortfolioFilterSettings other)
            {
                if (_All != other._All)
                    return false;
                if (_Enabled != other._Enabled)
                    return false;
                if (_Items.Count != other._Items.Count)
                    return false;
                var dictionary = new Dictionary<long, long>();
                foreach (var key in _Items)
                    dictionary[key] = key;
                foreach (var key2 in other._Items)
                {
                    if (!dictionary.ContainsKey(key2))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Position-type criterion. Its items are instrument types compared with the position
        /// instrument's Type. The global stock, option, future and forex filters each put one type
        /// here.
        /// </summary>
        [Serializable]
        public sealed class PositionTypeFilterSettings : IActivatable, IFilterGroup<InstrumentType>, IFlagToggle,
            IEquatable<PositionTypeFilterSettings>, IOverwritable<PositionTypeFilterSettings>
        {
            private bool _All;
            private bool _Enabled;
            private readonly List<InstrumentType> _Items = new List<InstrumentType>();

            public void Activate()
            {
                SetAll(false);
                GetItems().Clear();
            }

            public bool IsAll()
            {
                return _All;
            }

            public void SetAll(bool value)
            {
                _All = value;
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public List<InstrumentType> GetItems()
            {
                return _Items;
            }

            public bool Equals(PositionTypeFilterSettings other)
            {
                if (_All != other._All)
                    return false;
                if (_Enabled != other._Enabled)
                    return false;
                if (_Items.Count != other._Items.Count)
                    return false;
                var dictionary = new Dictionary<InstrumentType, InstrumentType>();
                foreach (var key in _Items)
                    dictionary[key] = key;
                foreach (var key2 in other._Items)
                {
                    if (!dictionary.ContainsKey(key2))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// All gives true. Otherwise the first matching type ends the scan, and an empty list
            /// gives false.
            /// </summary>
            public bool MatchesPositionType(PositionExt pos)
            {
                var flag = _All;
                if (!flag)
                {
                    foreach (var current in GetItems())
                    {
                        if (current == pos.Instrument.Type)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                return flag;
            }

            public void Overwrite(PositionTypeFilterSettings source)
            {
                _All = source._All;
                _Enabled = source._Enabled;
                _Items.Clear();
                _Items.AddRange(source._Items);
            }
        }

        /// <summary>
        /// Profit/loss criterion. Its items choose among loss, profit and break-even, judged by the
        /// sign of the position's Profit.
        /// </summary>
        [Serializable]
        public sealed class ProfitOrLossFilterSettings : IActivatable, IFilterGroup<ProfitOrLoss>, IFlagToggle,
            IEquatable<ProfitOrLossFilterSettings>, IOverwritable<ProfitOrLossFilterSettings>
        {
            private bool _All;
            private bool _Enabled;
            private readonly List<ProfitOrLoss> _Items = new List<ProfitOrLoss>();

            public void Activate()
            {
                SetAll(false);
                GetItems().Clear();
            }

            public bool IsAll()
            {
                return _All;
            }

            public void SetAll(bool value)
            {
                _All = value;
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public List<ProfitOrLoss> GetItems()
            {
                return _Items;
            }

            public bool Equals(ProfitOrLossFilterSettings other)
            {
                if (_All != other._All)
                    return false;
                if (_Enabled != other._Enabled)
                    return false;
                if (_Items.Count != other._Items.Count)
                    return false;
                var dictionary = new Dictionary<ProfitOrLoss, ProfitOrLoss>();
                foreach (var key in _Items)
                    dictionary[key] = key;
                foreach (var key2 in other._Items)
                {
                    if (!dictionary.ContainsKey(key2))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Returns true when any selected item fits the sign of the position's Profit: below
            /// zero for Loss, above zero for Profit, exactly zero for BreakEven. All is not
            /// consulted. For example, with Profit and BreakEven selected, a profit of 0 matches
            /// and a profit of -10 does not.
            /// </summary>
            public bool MatchesProfitOrLoss(PositionExt pos)
            {
                foreach (var current in GetItems())
                {
                    if ((current == ProfitOrLoss.Loss && pos.Profit < decimal.Zero) ||
                        ((current == ProfitOrLoss.Profit && pos.Profit > decimal.Zero) ||
                         ((current == ProfitOrLoss.BreakEven && pos.Profit == decimal.Zero))))
                    {
                        return true;
                    }
                }
                return false;
            }

            public void Overwrite(ProfitOrLossFilterSettings source)
            {
                _All = source._All;
                _Enabled = source._Enabled;
                _Items.Clear();
                _Items.AddRange(source._Items);
            }
        }

        /// <summary>
        /// Tag criterion. Its items are tag names. CreateTagFilter puts one tag here and enables
        /// the include half.
        /// </summary>
        [Serializable]
        public sealed class TagFilterSettings : IActivatable, IFilterGroup<string>, IFlagToggle,
            IEquatable<TagFilterSettings>, IOverwritable<TagFilterSettings>
        {
            private bool _All;
            private bool _Enabled;
            private readonly List<string> _Items = new List<string>();

            public void Activate()
            {
                _All = false;
                _Items.Clear();
            }

            public bool IsAll()
            {
                return _All;
            }

            public void SetAll(bool value)
            {
                _All = value;
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public List<string> GetItems()
            {
                return _Items;
            }

            /// <summary>
            /// All gives true without looking at the tags. Otherwise it returns true as soon as any
            /// of the position's tag names is in the list. A position with no tags, or an empty
            /// list, gives false.
            /// </summary>
            public bool MatchesTag(PositionExt pos)
            {
                if (!_All)
                {
                    foreach (var current in pos.Tags)
                    {
                        if (GetItems().Contains(current.Name))
                            return true;
                    }
                }
                return _All;
            }

            public void Overwrite(TagFilterSettings source)
            {
                _All = source._All;
                _Enabled = source._Enabled;
                _Items.Clear();
                _Items.AddRange(source._Items);
            }

            public bool Equals(TagFilterSettings other)
            {
                if (_All != other._All)
                    return false;
                if (_Enabled != other._Enabled)
                    return false;
                if (_Items.Count != other._Items.Count)
                    return false;
                var dictionary = new Dictionary<string, string>();
                foreach (var key in _Items)
                    dictionary[key] = key;
                foreach (var key2 in other._Items)
                {
                    if (!dictionary.ContainsKey(key2))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Ticker criterion. Its items are symbols compared with the instrument's Ticker. AllFilter
        /// and the first global filter set All on the include half, which makes it match any
        /// position.
        /// </summary>
        [Serializable]
        public sealed class TickerFilterSettings : IActivatable, IFilterGroup<string>, IFlagToggle,
            IEquatable<TickerFilterSettings>, IOverwritable<TickerFilterSettings>
        {
            private bool _All;
            private bool _Enabled;
            private readonly List<string> _Items = new List<string>();

            public void Activate()
            {
                _All = false;
                _Items.Clear();
            }

            public bool IsAll()
            {
                return _All;
            }

            public void SetAll(bool value)
            {
                _All = value;
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public List<string> GetItems()
            {
                return _Items;
            }

            /// <summary>
            /// All gives true. Otherwise the first item equal to the position's Ticker ends the
            /// scan with true. The comparison is ordinal string equality.
            /// </summary>
            public bool MatchesTicker(PositionExt pos)
            {
                var flag = _All;
                if (!flag)
                {
                    foreach (var current in GetItems())
                    {
                        if (current == pos.Instrument.Ticker)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                return flag;
            }

            public void Overwrite(TickerFilterSettings source)
            {
                _All = source._All;
                _Enabled = source._Enabled;
                _Items.Clear();
                _Items.AddRange(source._Items);
            }

            public bool Equals(TickerFilterSettings other)
            {
                if (_All != other._All)
                    return false;
                if (_Enabled != other._Enabled)
                    return false;
                if (_Items.Count != other._Items.Count)
                    return false;
                var dictionary = new Dictionary<string, string>();
                foreach (var key in _Items)
                    dictionary[key] = key;
                foreach (var key2 in other._Items)
                {
                    if (!dictionary.ContainsKey(key2))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Trading-plan criterion. Its items are plan IDs, and a position matches when the plan
        /// linked to its opening trade is in the list.
        /// </summary>
        [Serializable]
        public sealed class TradingPlanFilterSettings : IActivatable, IFilterGroup<long>, IFlagToggle,
            IEquatable<TradingPlanFilterSettings>, IOverwritable<TradingPlanFilterSettings>
        {
            private bool _All;
            private bool _Enabled;
            private readonly List<long> _Items = new List<long>();

            public void Activate()
            {
                _All = false;
                _Items.Clear();
            }

            public bool IsAll()
            {
                return _All;
            }

            public void SetAll(bool value)
            {
                _All = value;
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public List<long> GetItems()
            {
                return _Items;
            }

            /// <summary>
            /// Looks up the plan through the service on every call, with no caching. A position
            /// that has no linked plan gives false. All is not consulted, so only listed plan IDs
            /// can match.
            /// </summary>
            public bool Matches(PositionExt pos)
            {
                var tradingPlanByOpenTradeId =
                    ServiceLocator.Resolve<ITradingPlanDatabaseService>().GeTradingPlanByOpenTradeId(pos.OpenTradeID);
                return tradingPlanByOpenTradeId != null && _Items.Contains(tradingPlanByOpenTradeId.ID);
            }

            public void Overwrite(TradingPlanFilterSettings source)
            {
                _All = source._All;
                _Enabled = source._Enabled;
                _Items.Clear();
                _Items.AddRange(source._Items);
            }

            public bool Equals(TradingPlanFilterSettings other)
            {
                if (_All != other._All)
                    return false;
                if (_Enabled != other._Enabled)
                    return false;
                if (_Items.Count != other._Items.Count)
                    return false;
                var dictionary = new Dictionary<long, long>();
                foreach (var key in _Items)
                    dictionary[key] = key;
                foreach (var key2 in other._Items)
                {
                    if (!dictionary.ContainsKey(key2))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Underlying criterion. Its items are symbols compared with the instrument's
        /// UnderlyingSymbol, with the same All, flag, Overwrite and order-insensitive Equals rules
        /// as the ticker criterion.
        /// </summary>
        [Serializable]
        public sealed class UnderlyingFilterSettings : IActivatable, IFilterGroup<string>, IFlagToggle,
            IEquatable<UnderlyingFilterSettings>, IOverwritable<UnderlyingFilterSettings>
        {
            private bool _All;
            private bool _Enabled;
            private readonly List<string> _Items = new List<string>();

            public void Activate()
            {
                _All = false;
                _Items.Clear();
            }

            public bool IsAll()
            {
                return _All;
            }

            public void SetAll(bool value)
            {
                _All = value;
            }

            public bool GetFlag()
            {
                return _Enabled;
            }

            public void SetFlag(bool value)
            {
                _Enabled = value;
            }

            public List<string> GetItems()
            {
                return _Items;
            }

            /// <summary>
            /// All gives true. Otherwise the position matches only when its UnderlyingSymbol equals
            /// a listed symbol exactly, and an empty list gives false.
            /// </summary>
            public bool MatchesUnderlying(PositionExt pos)
            {
                var flag = _All;
                if (!flag)
                {
                    foreach (var current in GetItems())
                    {
                        if (current == pos.Instrument.UnderlyingSymbol)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                return flag;
            }

            public void Overwrite(UnderlyingFilterSettings source)
            {
                _All = source._All;
                _Enabled = source._Enabled;
                _Items.Clear();
                _Items.AddRange(source._Items);
            }

            public bool Equals(UnderlyingFilterSettings other)
            {
                if (_All != other._All)
                    return false;
                if (_Enabled != other._Enabled)
                    return false;
                if (_Items.Count != other._Items.Count)
                    return false;
                var dictionary = new Dictionary<string, string>();
                foreach (var key in _Items)
                    dictionary[key] = key;
                foreach (var key2 in other._Items)
                {
                    if (!dictionary.ContainsKey(key2))
                        return false;
                }
                return true;
            }
        }
    }
}
