/*
 * Recognises option strategies by matching an account's positions, grouped by underlying, against
 * strategy templates read from an embedded XML resource and keyed by priority. It turns each match
 * into one combined position. Matching runs through assignStrategy, which either only reports
 * candidates or also removes matched legs from the caller's list. CreateComplexPosition then
 * ensures a complex instrument, records the complex position, and merges the legs' trades, cash
 * transactions and totals into one new position that replaces them. The restore, adjust and
 * break-up paths rework existing groupings and hand the affected instruments back to
 * repartitioning. The priority table is static and shared, and the setter-injected services must
 * be assigned before most public methods run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.StrategyRecognition;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;

namespace PriraTor.StrategyRecognition
{
    public class StrategyAssigner : IStrategyAssigner
    {
        /// <summary>
        /// Holds the deserialized template set. It is an instance field, so it is still null in
        /// every new instance's constructor, and the templates are reloaded each time an assigner
        /// is built.
        /// </summary>
        private Strategies _strategies;
        /// <summary>
        /// Templates keyed by their priority value and shared by all instances; each construction
        /// replaces it. assignStrategies walks the keys from highest to lowest, while
        /// GetStrategyCandidates and assignUnrelatedStrategies walk them from lowest to highest.
        /// </summary>
        private static Dictionary<long, List<Strategy>> _strategiesDictionary = new Dictionary<long, List<Strategy>>();
        private readonly IUIFeedbackService _feedbackService;
        private readonly IPositionCalculationService _positionCalculationService;
        private readonly IAccountDatabaseService _accountDatabaseService;
        private readonly ICashTransactionDatabaseService _cashTransactionDatabaseService;
        private readonly IEquityDatabaseService _equityDatabaseService;
        private readonly IComplexPositionDatabaseService _complexPositionDatabaseService;
        private readonly IDatabaseTransactionService _databaseTransactionService;
        private IPositionAssignmentService _positionAssignmentService;
        private IInstrumentDatabaseService _instrumentDatabaseService;
        private IPositionDatabaseService _positionDatabaseService;
        private ILastAssignedCloseTradeDatabaseService _lastAssignedCloseTradeDatabaseService;
        private ITradeDatabaseService _tradeDatabaseService;

        /// <summary>
        /// Twelve hours. In assignStrategy, a leg that starts more than this after the partial
        /// group's StrategyStartDate discards the group and starts a new one, unless the candidate
        /// set holds non-option positions.
        /// </summary>
        private TimeSpan MonthThreshold = new TimeSpan(12, 0, 0);

        #region "Properties"

        /// <summary>
        /// The constructor does not set these five services, yet the break-up, adjust, create,
        /// assign and restore paths read them, so they must be assigned first.
        /// </summary>
        public IPositionAssignmentService _PositionAssignmentService { get { return this._positionAssignmentService; } set { this._positionAssignmentService = value; } }
        public IInstrumentDatabaseService _InstrumentDatabaseService { get { return this._instrumentDatabaseService; } set { this._instrumentDatabaseService = value; } }
        public IPositionDatabaseService _PositionDatabaseService { get { return this._positionDatabaseService; } set { this._positionDatabaseService = value; } }
        public ILastAssignedCloseTradeDatabaseService _LastAssignedCloseTradeDatabaseService { get { return this._lastAssignedCloseTradeDatabaseService; } set { this._lastAssignedCloseTradeDatabaseService = value; } }
        public ITradeDatabaseService _TradeDatabaseService { get { return this._tradeDatabaseService; } set { this._tradeDatabaseService = value; } }

        #endregion

        /// <summary>
        /// mapping of StrategyName <-> StrategyTypeID
        /// </summary>
        private readonly Map<SpreadType, string> strategyNames = new Map<SpreadType, string>();

        /// <summary>
        /// Stores the injected services. Because _strategies is always null here, it loads the
        /// templates and fills the name map on every construction.
        /// </summary>
        public StrategyAssigner(
            IUIFeedbackService feedbackService,
            IPositionCalculationService positionCalculationService,
            IAccountDatabaseService accountDatabaseService,
            ICashTransactionDatabaseService cashTransactionDatabaseService,
            IEquityDatabaseService equityDatabaseService,
            IComplexPositionDatabaseService complexPositionDatabaseService,
            IDatabaseTransactionService databaseTransactionService
            )
        {
            _feedbackService = feedbackService;
            _positionCalculationService = positionCalculationService;
            _accountDatabaseService = accountDatabaseService;
            _cashTransactionDatabaseService = cashTransactionDatabaseService;
            _equityDatabaseService = equityDatabaseService;
            _complexPositionDatabaseService = complexPositionDatabaseService;
            _databaseTransactionService = databaseTransactionService;

            if (_strategies == null)
            {
                loadStrategies();
                initializeStrategyNames();
            }
        }

        /// <summary>
        /// Fills the two-way name map. getSpreadType looks a template's name up here, so a template
        /// whose name differs from these strings maps to NotAssigned. Every name here is distinct,
        /// which the reverse lookup relies on.
        /// </summary>
        private void initializeStrategyNames()
        {
            strategyNames.Add(SpreadType.CalendarSpread, "Calendar Spread");
            strategyNames.Add(SpreadType.BearCallSpread, "Bear Call Spread");
            strategyNames.Add(SpreadType.BearPutSpread, "Bear Put Spread");
            strategyNames.Add(SpreadType.DiagonalBearPutSpread, "Diagonal Bear Put Spread");
            strategyNames.Add(SpreadType.BullCallSpread, "Bull Call Spread");
            strategyNames.Add(SpreadType.DiagonalBullCallSpread, "Diagonal Bull Call Spread");
            strategyNames.Add(SpreadType.BullPutSpread, "Bull Put Spread");
            strategyNames.Add(SpreadType.LongStraddle, "Long Straddle");
            strategyNames.Add(SpreadType.LongStrangle, "Long Strangle");

            strategyNames.Add(SpreadType.LongCallButterfly, "Long Call Butterfly");
            strategyNames.Add(SpreadType.Collar, "Collar");
            strategyNames.Add(SpreadType.LongPutButterfly, "Long Put Butterfly");
            strategyNames.Add(SpreadType.IronCondor, "Iron Condor");
            strategyNames.Add(SpreadType.ReverseIronCondor, "Reverse Iron Condor");
            strategyNames.Add(SpreadType.BoxSpread, "Box Spread");

            strategyNames.Add(SpreadType.HorizontalBullCallSpread, "Horizontal Bull Call Spread");
            strategyNames.Add(SpreadType.HorizontalBearCallSpread, "Horizontal Bear Call Spread");
            strategyNames.Add(SpreadType.HorizontalBullPutSpread, "Horizontal Bull Put Spread");
            strategyNames.Add(SpreadType.HorizontalBearPutSpread, "Horizontal Bear Put Spread");

            strategyNames.Add(SpreadType.DiagonalBearCallSpread, "Diagonal Bear Call Spread");
            strategyNames.Add(SpreadType.DiagonalBullPutSpread, "Diagonal Bull Put Spread");
            strategyNames.Add(SpreadType.CoveredCall, "Covered Call");
            strategyNames.Add(SpreadType.ShortStraddle, "Short Straddle");
            strategyNames.Add(SpreadType.ShortStrangle, "Short Strangle");

            strategyNames.Add(SpreadType.LongPutCondor, "Long Put Condor");
            strategyNames.Add(SpreadType.LongCallCondor, "Long Call Condor");
        }

        /// <summary>
        /// Dissolves the grouping that holds pos. It removes the last-assigned close-trade records
        /// for its complex instrument and deletes every complex position linked to its open trade.
        /// It then repartitions the account for the instruments of all its trades plus the complex
        /// instrument, so the legs become separate positions again. Failures are shown through the
        /// feedback service and not rethrown.
        /// </summary>
        public void BreakUpComplexPosition(PositionExt pos)
        {
            try
            {
                IEnumerable<IComplexPosition_X_OpenTradeID> complexPositionXIDs = _complexPositionDatabaseService.LoadByOpenTradeID(pos.OpenTradeID);
                _LastAssignedCloseTradeDatabaseService.DeleteByComplexInstrument(pos.Instrument);

                foreach (IComplexPosition_X_OpenTradeID complexPositionXID in complexPositionXIDs)
                    _complexPositionDatabaseService.DeleteByComplexPositionID(complexPositionXID.ComplexPositionID);

                // reassign
                long[] tradeIDs = pos.Trades.Select(e => e.TradeID).Distinct().ToArray();
                // Makes one trade lookup per distinct trade ID and deduplicates the instruments by
                // ID, keeping the first. The complex instrument itself is then added so its
                // positions are repartitioned too.
                InstrumentExt[] instruments = tradeIDs.Select(e => _TradeDatabaseService.GetTradeByID(e).Instrument).GroupBy(e => e.ID).Select(e => e.First()).Union(new[] { pos.Instrument }).ToArray();
                _PositionAssignmentService.RepartitionPositionsAllByAccountAndInstruments(
                    _accountDatabaseService.Load(pos.AccountID),
                    instruments);
            }
            catch (Exception e)
            {
                _feedbackService.ShowExceptionMessage(e);
            }
        }

        /// <summary>
        /// Folds extra positions into an existing grouping. It links each adjustment's open trade
        /// to the complex position found through pos, moves their cash transactions and trades onto
        /// pos, deletes them, and then repartitions the instruments of both pos's and the
        /// adjustments' trades. If pos has no link, nothing changes; errors go to the feedback
        /// service.
        /// </summary>
        public void AdjustComplexPosition(PositionExt pos, PositionExt[] adjustments)
        {
            try
            {
                IComplexPosition_X_OpenTradeID complexPositionXID = _complexPositionDatabaseService.LoadByOpenTradeID(pos.OpenTradeID).FirstOrDefault();

                if (complexPositionXID != null)
                {
                    IComplexPosition complexPosition = _complexPositionDatabaseService.Load(complexPositionXID.ComplexPositionID);

                    foreach (PositionExt adjustment in adjustments)
                        _complexPositionDatabaseService.Create_X_OpenTradeIDCreate(adjustment.OpenTradeID, complexPosition.ID);

                    // The adjustments' trade IDs below are read from the in-memory objects, after
                    // their database positions have been deleted here.
                    adjustPosition(pos, adjustments);

                    // reassign
                    long[] tradeIDs = pos.Trades.Select(e => e.TradeID).Union(adjustments.SelectMany(f => f.Trades.Select(g => g.TradeID))).Distinct().ToArray();
                    InstrumentExt[] instruments = tradeIDs.Select(e => _TradeDatabaseService.GetTradeByID(e).Instrument).GroupBy(e => e.ID).Select(e => e.First()).Union(new[] { pos.Instrument }).ToArray();
                    _PositionAssignmentService.RepartitionPositionsAllByAccountAndInstruments(
                        _accountDatabaseService.Load(pos.AccountID),
                        instruments);
                }
            }
            catch (Exception e)
            {
                _feedbackService.ShowExceptionMessage(e);
            }
        }

        /// <summary>
        /// Reports every template match without changing the positions. Each template, taken from
        /// lowest priority to highest, sees the full list, so one position can appear in several
        /// candidates.
        /// </summary>
        public IEnumerable<ComplexPositionHelper> GetStrategyCandidates(string underlyingSymbol, List<PositionExt> positions, long accountID)
        {
            List<ComplexPositionHelper> complexPositions = new List<ComplexPositionHelper>();

            foreach (long type in _strategiesDictionary.Keys.OrderBy(e => e))
            {
                foreach (Strategy strategy in _strategiesDictionary[type])
                    complexPositions.AddRange(assignNoConvertStrategy(strategy, positions, underlyingSymbol, accountID));
            }

            return complexPositions;
        }

        /// <summary>
        /// Converts each candidate in turn; CreateComplexPosition skips those whose Convert flag is
        /// off.
        /// </summary>
        public void CreateComplexPositions(List<ComplexPositionHelper> complexPositions)
        {
            foreach (ComplexPositionHelper cpHelper in complexPositions)
                CreateComplexPosition(cpHelper);
        }

        /// <summary>
        /// Convert pos to complex one if needed
        /// </summary>
        /// <param name="cpHelper"></param>
        public PositionExt CreateComplexPosition(ComplexPositionHelper cpHelper)
        {
            // A candidate not flagged for conversion produces nothing and touches no data.
            if (!cpHelper.Convert)
                return null;

            PositionExt position;

            // The instrument, the complex position record and the merged position are all written
            // inside one database transaction scope.
            using (_databaseTransactionService.Transaction())
            {
                // Hedge candidates get a generic instrument with no underlying; all others get one
                // tied to the candidate's underlying symbol.
                InstrumentExt complexInstrument = cpHelper.Type == ComplexPositionHelper.StrategyType.Hedge ?
                    createComplexHedgeInstrument(cpHelper.StrategyHelper) :
                    createComplexInstrument(cpHelper.StrategyHelper, cpHelper.UnderlyingSymbol);

                IComplexPosition complexPosition = _complexPositionDatabaseService.Create(cpHelper.UnderlyingSymbol, cpHelper.EndDate != null, cpHelper.AccountID, complexInstrument.ID);

                // The merged position's aggregated values are set in memory there, and the risk
                // calculation and Update below persist them.
                position = createComplexPosition(cpHelper.StrategyHelper.GetPositions(), complexPosition);
                _positionCalculationService.CalculateInitialRisk(position);
                _PositionDatabaseService.Update(position);
            }

            return position;
        }

        /// <summary>
        /// Custom spread strategy assigned to all given positions,
        /// no different accounts allowed
        /// </summary>
        /// <param name="positions"></param>
        /// <returns></returns>
        public List<ComplexPositionHelper> AssignCustomStrategy(PositionExt[] positions)
        {
            List<ComplexPositionHelper> complexCandidates = new List<ComplexPositionHelper>();

            // Positions from two or more distinct accounts throw NotSupportedException. An empty
            // array passes this check, but First below then throws.
            if (positions.GroupBy(e => e.AccountID).Count() > 1)
                throw new NotSupportedException("Custom strategy, different account Id's given");

            CustomStrategyHelper strategy = new CustomStrategyHelper(positions);
            ComplexPositionHelper cpHelperCandidate;

            // The underlying is the distinct underlying symbols joined by spaces; for example,
            // legs on AAA, AAA and BBB give "AAA BBB". No template matching is done: all given
            // positions form one custom strategy.
            complexCandidates.Add(cpHelperCandidate = new ComplexPositionHelper(strategy, String.Join(" ", positions.Select(e => e.Instrument.UnderlyingSymbol).Distinct().ToArray()), positions.First().AccountID));
            cpHelperCandidate.Type = ComplexPositionHelper.StrategyType.OptionsSpread;

            return complexCandidates;
        }

        /// <summary>
        /// Works like AssignCustomStrategy but builds a hedge helper with an empty underlying. The
        /// Hedge type later routes CreateComplexPosition to createComplexHedgeInstrument.
        /// </summary>
        public List<ComplexPositionHelper> AssignHedgeStrategy(PositionExt[] positions)
        {
            List<ComplexPositionHelper> complexCandidates = new List<ComplexPositionHelper>();
            if (positions.GroupBy(e => e.AccountID).Count() > 1)
                throw new NotSupportedException("Custom strategy, different account Id's given");

            HedgeStrategyHelper strategy = new HedgeStrategyHelper(positions);
            ComplexPositionHelper cpHelperCandidate;
            complexCandidates.Add(cpHelperCandidate = new ComplexPositionHelper(strategy, string.Empty, positions.First().AccountID));
            cpHelperCandidate.Type = ComplexPositionHelper.StrategyType.Hedge;
            return complexCandidates;
        }

        /// <summary>
        /// Collects candidates for every account. Legs are consumed per account, because
        /// assignStrategies runs in convert mode.
        /// </summary>
        public List<ComplexPositionHelper> AssignStrategies()
        {
            List<ComplexPositionHelper> complexPositions = new List<ComplexPositionHelper>();

            foreach (AccountExt rAccount in _accountDatabaseService.GetAll())
                complexPositions.AddRange(AssignStrategies(rAccount));

            return complexPositions;
        }

        /// <summary>
        /// Groups the account's stock and option positions by underlying and skips blank
        /// underlyings. Matching runs only for groups containing at least one position of type
        /// Option, so a group of only future options and stock is not examined.
        /// </summary>
        public List<ComplexPositionHelper> AssignStrategies(AccountExt account)
        {
            List<ComplexPositionHelper> complexPositions = new List<ComplexPositionHelper>();

            IEnumerable<PositionExt> positions = _PositionDatabaseService.GetAllStockAndOptionsPositions(account.ID);

            Dictionary<string, List<PositionExt>> positionsByUnderlying = positions.GroupBy(e => e.Instrument.UnderlyingSymbol ?? string.Empty).ToDictionary(e => e.Key, e => e.ToList());

            foreach (string underlying in positionsByUnderlying.Keys)
            {
                if (!string.IsNullOrWhiteSpace(underlying))
                {
                    List<PositionExt> positionsByUnderlyingList = positionsByUnderlying[underlying];

                    if (positionsByUnderlyingList.Count(e => e.Instrument.Type == InstrumentType.Option) > 0)
                        complexPositions.AddRange(assignStrategies(underlying, positionsByUnderlyingList, account.ID));
                }
            }

            return complexPositions;
        }

        /// <summary>
        /// Rebuilds the stored groupings of every account in turn.
        /// </summary>
        public void RestoreAssignedStrategies()
        {
            foreach (AccountExt rAccount in _accountDatabaseService.GetAll())
                RestoreAssignedStrategies(rAccount);
        }

        /// <summary>
        /// Allows a custom grouping only for one account and one currency, and only when no leg
        /// starts after another leg's end. That means all legs share a common moment in time, so a
        /// leg closed before another leg opened fails the check. An empty set passes.
        /// </summary>
        public static bool CheckCustomStrategyEligibility(IEnumerable<PositionExt> positions)
        {
            if (positions.GroupBy(e => e.AccountID).Count() > 1)
                return false;

            if (positions.GroupBy(e => e.Instrument.ISOCurrencySymbol).Count() > 1)
                return false;

            DateTime[] startDates = positions.Select(e => e.StartDate).ToArray();

            foreach (PositionExt position in positions)
            {
                if (position.EndDate.HasValue && startDates.Any(e => e > position.EndDate.Value))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// For each stored complex position, re-runs matching on its former member positions and
        /// decides whether to rebuild the merged position. Rebuilt positions are collected and
        /// saved at the end.
        /// </summary>
        public void RestoreAssignedStrategies(AccountExt account)
        {
            List<PositionExt> positionsFormerlyComplexPositions = new List<PositionExt>();

            foreach (IComplexPosition complexPositionTmp in _complexPositionDatabaseService.GetByAccountID(account.ID))
            {
                IComplexPosition complexPosition = complexPositionTmp;
                PositionExt[] positionsFormerlyComplex = _PositionDatabaseService.GetByComplexPositionID(complexPosition.ID).ToArray();

                // Zero or one member positions leave nothing to merge, so the record is left as it
                // is.
                if (positionsFormerlyComplex.Count() <= 1)
                    continue;

                // ToList gives matching its own list, so the legs it consumes are still present in
                // positionsFormerlyComplex for the rebuild below.
                List<ComplexPositionHelper> complexPositionHelpers = assignStrategies(complexPosition.UnderlyingSymbol, positionsFormerlyComplex.ToList(), account.ID);
                InstrumentExt instrument = _InstrumentDatabaseService.Load(complexPosition.InstrumentID);
                // Counts the candidates whose template name maps, through the name table, to the
                // spread type stored on the complex instrument.
                int singleConvertableCandidate = complexPositionHelpers.Count(e => getSpreadType(e.StrategyHelper.StrategyName) == instrument.SpreadType_);

                // A reproduced match rebuilds the merged position from all former members, not
                // only the matched ones, using this complex position's ID, instrument and account.
                if (complexPositionHelpers.AreAnyAssigned() && singleConvertableCandidate > 0)
                {
                    _complexPositionDatabaseService.DeleteByComplexPositionID(complexPosition.ID);
                    positionsFormerlyComplexPositions.Add(createComplexPosition(positionsFormerlyComplex, complexPosition));
                    continue;
                }

                // Groupings whose instrument type is NotAssigned or Hedge are rebuilt even when no
                // template reproduces them. Any other unmatched grouping is not rebuilt, and
                // deleteComplexPosition removes its record only when nothing is loaded for its ID.
                if (instrument.SpreadType_ == SpreadType.NotAssigned)
                {
                    _complexPositionDatabaseService.DeleteByComplexPositionID(complexPosition.ID);
                    positionsFormerlyComplexPositions.Add(createComplexPosition(positionsFormerlyComplex, complexPosition));
                }
                else if (instrument.SpreadType_ == SpreadType.Hedge)
                {
                    _complexPositionDatabaseService.DeleteByComplexPositionID(complexPosition.ID);
                    positionsFormerlyComplexPositions.Add(createComplexPosition(positionsFormerlyComplex, complexPosition));
                }
                else
                    deleteComplexPosition(complexPosition);
            }

            // Risk calculation and persistence come last, after all groupings of the account have
            // been rebuilt.
            foreach (PositionExt pos in positionsFormerlyComplexPositions)
            {
                _positionCalculationService.CalculateInitialRisk(pos);
                _PositionDatabaseService.Update(pos);
            }
        }

        /// <summary>
        /// At the conversion to a complex position calculate and assign all the
        /// necessary attributes invariant of the strategies
        /// </summary>
        /// <param name="complexPosition"></param>
        /// <param name="positions"></param>
        private void calculateAttributesOfComplexPosAggregate(PositionExt complexPosition, PositionExt[] positions)
        {
            // Starts as closed and turns open as soon as any leg is open.
            bool closed = true;

            // These are sentinels: the earliest leg start replaces MaxValue, and the latest end
            // among closed legs replaces MinValue. If any leg is open, EndDate is cleared after
            // the loop.
            complexPosition.StartDate = DateTime.MaxValue;
            complexPosition.EndDate = DateTime.MinValue;

            foreach (PositionExt pos in positions)
            {
                if (complexPosition.StartDate > pos.StartDate)
                    complexPosition.StartDate = pos.StartDate;

                if (!pos.IsClosed)
                    closed = false;
                else
                {
                    if (complexPosition.EndDate < pos.EndDate)
                        complexPosition.EndDate = pos.EndDate;
                }
            }

            // Commission and profit, in trade and base currency, are plain sums over the legs;
            // LastTradeDate is the latest of the legs' values.
            complexPosition.Commission = positions.Sum(e => e.Commission);
            complexPosition.CommissionInBase = positions.Sum(e => e.CommissionInBase);
            complexPosition.Profit = positions.Sum(e => e.Profit);
            complexPosition.ProfitInBase = positions.Sum(e => e.ProfitInBase);
            complexPosition.LastTradeDate = positions.Max(e => e.LastTradeDate);

            if (!closed)
                complexPosition.EndDate = null;

            {
                complexPosition.AverageOpenPrice = decimal.Zero;

                if (closed)
                {
                    complexPosition.AverageClosePrice = decimal.Zero;

                    // When closed, EndDate was set from the legs. The account equity at that date
                    // scales net base profit into NetPLToEquity, which is left unchanged when no
                    // equity or zero equity is found.
                    IEquity equity = _equityDatabaseService.GetByDate((DateTime)complexPosition.EndDate, complexPosition.AccountID);

                    if (equity != null && equity.Value != 0)
                        complexPosition.NetPLToEquity = complexPosition.NetProfitInBase / equity.Value;
                }

                // This is the common unit of the legs' absolute exposures (shares times
                // multiplier), from GreatestCommonDivisor. For example, +2 calls and -4 calls,
                // both with multiplier 100, give exposures 200 and 400, a unit of 200, and Shares
                // = 200 / 100 = 2 combined units.
                decimal sharesMult = positions.Select(e => Math.Abs(e.Shares * e.Instrument.Multiplier)).ToArray().GreatestCommonDivisor();

                complexPosition.Shares = sharesMult / positions.Max(e => e.Instrument.Multiplier);

                if (sharesMult != decimal.Zero)
                {
                    // Computes the signed open cost per common unit. With open prices 5 and 2 for
                    // the legs above, (5×2×100 + 2×(−4)×100) / 200 = 200 / 200 = 1. A zero unit
                    // leaves both averages at zero.
                    complexPosition.AverageOpenPrice = positions.Sum(e => e.AverageOpenPrice * e.Shares * e.Instrument.Multiplier) / sharesMult;

                    if (closed)
                        complexPosition.AverageClosePrice = positions.Sum(e => e.AverageClosePrice * e.Shares * e.Instrument.Multiplier) / sharesMult;
                }
            }
        }

        /// <summary>
        /// Removes the complex position record only when LoadByComplexPositionID returns nothing
        /// for it.
        /// </summary>
        private void deleteComplexPosition(IComplexPosition e)
        {
            if (this._complexPositionDatabaseService.LoadByComplexPositionID(e.ID).Count() == 0)
                this._complexPositionDatabaseService.DeleteByComplexPositionID(e.ID);
        }

        /// <summary>
        /// Matches in convert mode, running templates from highest priority to lowest. Each match
        /// removes its legs from corePositions, so a leg is claimed by at most one match and lower
        /// priorities only see what remains. AddRange enumerates the lazy matcher fully, which is
        /// what triggers the removals.
        /// </summary>
        private List<ComplexPositionHelper> assignStrategies(string underlyingSymbol, List<PositionExt> corePositions, long accountID)
        {
            List<ComplexPositionHelper> complexPositions = new List<ComplexPositionHelper>();

            foreach (long type in _strategiesDictionary.Keys.OrderByDescending(e => e))
            {
                foreach (Strategy strategy in _strategiesDictionary[type])
                    complexPositions.AddRange(assignStrategy(strategy, corePositions, underlyingSymbol, accountID, true));
            }

            return complexPositions;
        }

        /// <summary>
        /// For each candidate, fills SimilarStrategies with every other template that also matches
        /// that candidate's own legs, without consuming them. Templates whose name equals the
        /// candidate's are skipped.
        /// </summary>
        private void assignUnrelatedStrategies(IEnumerable<ComplexPositionHelper> cPositionHelpers)
        {
            foreach (ComplexPositionHelper cPositionHelperTmp in cPositionHelpers)
            {
                ComplexPositionHelper cPositionHelper = cPositionHelperTmp;
                foreach (long type in _strategiesDictionary.Keys.OrderBy(e => e))
                {
                    foreach (Strategy strategy in _strategiesDictionary[type])
                    {
                        if (strategy.name != cPositionHelper.StrategyHelper.StrategyName)
                            cPositionHelper.SimilarStrategies.AddRange(assignNoConvertStrategy(strategy, cPositionHelper.StrategyHelper.GetPositions().ToList(), cPositionHelper.UnderlyingSymbol, cPositionHelper.AccountID));
                    }
                }
            }
        }

        /// <summary>
        /// Reads the embedded template XML and rebuilds the shared priority table from it.
        /// Templates with equal priority share one list, in their deserialized order.
        /// </summary>
        private void loadStrategies()
        {
            using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("PriraTor.Framework.StrategyRecognition.Strategies.xml")))
                EntityBase<Strategies>.Deserialize(reader.ReadToEnd(), out _strategies);

            _strategiesDictionary = _strategies.Strategy.GroupBy(e => e.priority).ToDictionary(e => e.Key, e => e.ToList());
        }

        /// <summary>
        /// The matcher is lazy: nothing runs, and no legs are removed, until the result is
        /// enumerated. Candidate legs are sorted by instrument type, then start date, and fed one
        /// at a time into a StrategyHelper. Whenever DoesFitAll reports a full match, the helper is
        /// yielded and a new one begins with the next leg; a partial group left at the end is
        /// dropped.
        /// </summary>
        private IEnumerable<ComplexPositionHelper> assignStrategy(Strategy strategy, List<PositionExt> positions, string underlyingSymbol, long accountID, bool convert)
        {
            string name = underlyingSymbol;

            List<PositionExt> resultSet;

            // A template with a CUP of type 0 considers every position, stock included; all others
            // only look at options and future options.
            if (hasCalendarSpread(strategy))
                resultSet = new List<PositionExt>(positions).OrderBy(e => e.Instrument.Type).ThenBy(e => e.StartDate).ToList();
            else
                resultSet = new List<PositionExt>(positions).Where(e => e.Instrument.Type == InstrumentType.FutureOption || e.Instrument.Type == InstrumentType.Option).OrderBy(e => e.Instrument.Type).ThenBy(e => e.StartDate).ToList();

            IStrategyHelper helper = null;
            // This can be true only in the first branch above, because the second keeps options
            // alone.
            bool hasNonOptions = resultSet.Count(e => e.Instrument.Type != InstrumentType.Option && e.Instrument.Type != InstrumentType.FutureOption) > 0;

            foreach (PositionExt position in resultSet)
            {
                if (helper == null)
                    helper = new StrategyHelper(strategy);
                else
                {
                    DateTime startDate = position.StartDate;
                    // The gap between this leg's start and the group's start; it is null while the
                    // helper has no StrategyStartDate yet.
                    TimeSpan? dateThreshold = helper.StrategyStartDate != null ? (TimeSpan?)(startDate - (DateTime)helper.StrategyStartDate) : null;

                    TimeSpan monthThreshold = this.MonthThreshold;

                    // For example, a group that started at 09:30 and a leg starting at 10:00 the
                    // next day are 24.5 hours apart, over the twelve-hour threshold. The partial
                    // group is abandoned and this leg starts a fresh one. With any non-option leg
                    // in the set, the group is kept regardless of the gap.
                    if (dateThreshold != null && (TimeSpan)dateThreshold > monthThreshold && !hasNonOptions)
                        helper = new StrategyHelper(strategy);
                }

                helper.FitPosition(position);

                if (helper.DoesFitAll())
                {
                    foreach (PositionExt posToConvert in helper.GetPositions())
                    {
                        // Removal hits the caller's list, not resultSet, so the loop continues
                        // over its snapshot. Only convert mode consumes legs.
                        if (convert)
                            positions.Remove(posToConvert);
                    }

                    yield return new ComplexPositionHelper(helper, name, accountID);
                    helper = null;
                }
            }
        }

        /// <summary>
        /// Strategy cannot be asigned. Leaving positions and instruments in
        /// their state.
        /// </summary>
        /// <param name="strategy"></param>
        /// <param name="positions"></param>
        /// <returns></returns>
        private IEnumerable<ComplexPositionHelper> assignNoConvertStrategy(Strategy strategy, List<PositionExt> positions, string underlyingSymbol, long accountID)
        {
            // Runs the same matching with removal off, leaving the caller's list intact.
            return assignStrategy(strategy, positions, underlyingSymbol, accountID, false);
        }

        /// <summary>
        /// Returns true when any of the template's CUPs has type 0.
        /// </summary>
        private bool hasCalendarSpread(Strategy strategy)
        {
            foreach (CUP cup in strategy.CUPS)
            {
                if (cup.type == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Performs the actual reference update in the database
        /// </summary>
        /// <param name="fromPositions"></param>
        /// <param name="toComplexPosition"></param>
        private PositionExt createComplexPosition(PositionExt[] fromPositions, IComplexPosition toComplexPosition)
        {
            // Links every leg's open trade to the complex position before the legs are deleted
            // below.
            foreach (PositionExt position in fromPositions)
                _complexPositionDatabaseService.Create_X_OpenTradeIDCreate(position.OpenTradeID, toComplexPosition.ID);

            // The merged position takes the open trade and start of the earliest-starting leg. On
            // equal starts, the first such leg in the array wins, because the comparison is
            // strict.
            long openTradeID = -1;
            DateTime startDate = DateTime.MaxValue;

            foreach (PositionExt position in fromPositions)
            {
                if (startDate > position.StartDate)
                {
                    startDate = position.StartDate;
                    openTradeID = position.OpenTradeID;
                }
            }

            // The position is created with direction ComplexPosition. The aggregated attributes
            // are then set in memory only, and the callers persist them.
            PositionExt complexPosition = _PositionDatabaseService.Create(toComplexPosition.InstrumentID, startDate, toComplexPosition.AccountID, PositionDirection.ComplexPosition, openTradeID);

            calculateAttributesOfComplexPosAggregate(complexPosition, fromPositions);

            complexPosition.SpecialType = PriraTor.Database.Extensibility.Enums.Special.COMPLEXPOSITION;

            // update related objets
            foreach (PositionExt p in fromPositions)
            {
                // link each position to the complex position instead of individual positions
                ICashTransaction[] cashTransactions = _cashTransactionDatabaseService.GetByPositionID(p.ID).ToArray();

                // Rebinds each cash transaction to the merged position's open trade ID.
                for (int i = 0; i < cashTransactions.Length; i++)
                {
                    ICashTransaction cashTransaction = cashTransactions[i];

                    cashTransaction.BindOpenTradeID = complexPosition.OpenTradeID;
                    _cashTransactionDatabaseService.Update(cashTransaction);
                }

                // Repoints each trade assignment to the merged position's ID before the leg itself
                // is deleted.
                foreach (IPTrade pTrade in _tradeDatabaseService.GetPTradesByPositionID(p.ID))
                {
                    pTrade.PositionID = complexPosition.ID;

                    _tradeDatabaseService.UpdatePTrade(pTrade);
                }

                _PositionDatabaseService.Delete(p);
            }

            return complexPosition;
        }

        /// <summary>
        /// Performs the update of the position references in the database
        /// </summary>
        /// <param name="toComplexPosition"></param>
        /// <param name="fromPositions"></param>
        private void adjustPosition(PositionExt toComplexPosition, IEnumerable<PositionExt> fromPositions)
        {
            // Moves each adjustment's cash transactions and trade assignments onto the existing
            // complex position, then deletes the adjustment. It creates no link rows and does not
            // recompute aggregated totals.
            foreach (PositionExt ap in fromPositions)
            {
                CashTransactionExt[] cash = _cashTransactionDatabaseService.GetByPositionID(ap.ID);

                foreach (ICashTransaction ct in cash)
                {
                    ct.BindOpenTradeID = toComplexPosition.OpenTradeID;
                    _cashTransactionDatabaseService.Update(ct);
                }

                foreach (IPTrade pTrade in _tradeDatabaseService.GetPTradesByPositionID(ap.ID))
                {
                    pTrade.PositionID = toComplexPosition.ID;

                    _tradeDatabaseService.UpdatePTrade(pTrade);
                }

                _PositionDatabaseService.Delete(ap);
            }
        }

        /// <summary>
        /// ensures complex instrument
        /// </summary>
        /// <param name="whc"></param>
        /// <param name="underlyingSymbol"></param>
        /// <returns></returns>
        private InstrumentExt createComplexInstrument(IStrategyHelper whc, string underlyingSymbol)
        {
            // The first leg serves as the template for the instrument's currency, multiplier and
            // underlying.
            InstrumentExt firstInstrument = whc.GetPositions()[0].Instrument;
            InstrumentExt complexInstrument;

            string ticker = whc.CreateTicker(underlyingSymbol);
            // The ticker is passed to Ensure for both of its first two arguments. The spread type
            // comes from the template name and is NotAssigned when that name is not in the table.
            complexInstrument = _InstrumentDatabaseService.Ensure(ticker, ticker, underlyingSymbol, firstInstrument.ISOCurrencySymbol, InstrumentType.ComplexInstrument, firstInstrument.Multiplier, null, default(OptionType), decimal.Zero, null, "", getSpreadType(whc.StrategyName));

            // An instrument ensured without an underlying inherits the first leg's underlying,
            // creating it first if the leg lacks one too.
            if (complexInstrument.UnderlyingInstrumentID == null)
            {
                if (firstInstrument.UnderlyingInstrumentID == null)
                    _InstrumentDatabaseService.EnsureUnderlying(firstInstrument);

                complexInstrument.UnderlyingInstrumentID = firstInstrument.UnderlyingInstrumentID;
                _InstrumentDatabaseService.Update(complexInstrument);
            }

            return complexInstrument;
        }

        /// <summary>
        /// create a Generic instrument to represent a heterogenous hedge position
        /// </summary>
        /// <param name="whc"></param>
        /// <returns></returns>
        private InstrumentExt createComplexHedgeInstrument(IStrategyHelper whc)
        {
            // Defaults to the master account's base currency; when all legs share one currency,
            // that currency is used instead.
            string currency = _accountDatabaseService.MasterAccount().BaseCurrency;

            if (whc.GetPositions().Select(e => e.Instrument.Currency).Distinct().Count() == 1)
                currency = whc.GetPositions()[0].Instrument.Currency;

            string ticker = whc.CreateTicker(string.Empty);
            // Uses a fixed multiplier of 1, no underlying and spread type Hedge, which
            // RestoreAssignedStrategies later rebuilds unconditionally.
            return _InstrumentDatabaseService.Ensure(ticker, ticker, string.Empty, currency, InstrumentType.ComplexInstrument, 1, null, default(OptionType), 0, null, string.Empty, SpreadType.Hedge);
        }

        /// <summary>
        /// Returns an empty string for spread types not in the name table, such as NotAssigned and
        /// Hedge.
        /// </summary>
        public string GetStrategyName(SpreadType spreadType)
        {
            return this.strategyNames.Forward.ContainsKey(spreadType) ? this.strategyNames.Forward[spreadType] : string.Empty;
        }

        /// <summary>
        /// Performs the inverse lookup, where unknown names yield NotAssigned;
        /// RestoreAssignedStrategies and createComplexInstrument both depend on that fallback.
        /// </summary>
        private SpreadType getSpreadType(string strategyName)
        {
            return this.strategyNames.Reverse.ContainsKey(strategyName) ? this.strategyNames.Reverse[strategyName] : SpreadType.NotAssigned;
        }

        /// <summary>
        /// Builds the underlying followed by one token per option or future-option leg. Each token
        /// holds a sign, a count with a closing parenthesis when the ratio exceeds one, the expiry
        /// as yyMMdd, C or P, and the strike without trailing zeros. Stock legs add nothing.
        /// </summary>
        public static string CreateTicker(string underlyingSymbol, PositionExt[] positions)
        {
            StringBuilder tickerBuilder = new StringBuilder();
            // For example, +2 calls and -1 call, both with multiplier 100, give exposures 200 and
            // 100 and a unit of 100. The first leg's ratio 2 appends "2)", and the second's ratio
            // −1 appends no count.
            decimal sharesUnit = positions.Select(e => Math.Abs(e.Shares * e.Instrument.Multiplier)).ToArray().GreatestCommonDivisor();

            tickerBuilder.Append(underlyingSymbol);
            tickerBuilder.Append(' ');

            foreach (PositionExt pos in positions)
            {
                if (pos.Instrument.Type == InstrumentType.Option || pos.Instrument.Type == InstrumentType.FutureOption)
                {
                    if (pos.Shares > decimal.Zero)
                        tickerBuilder.Append("+");
                    else
                        tickerBuilder.Append("-");

                    decimal multDiff = (pos.Shares * pos.Instrument.Multiplier) / sharesUnit;

                    if (Math.Abs(multDiff) > decimal.One)
                        tickerBuilder.Append(string.Format("{0})", Math.Abs(multDiff)));

                    tickerBuilder.Append(pos.Instrument.ExpirationDate.Value.ToString("yyMMdd"));
                    tickerBuilder.Append(pos.Instrument.OptType == OptionType.Call ? "C" : "P");
                    tickerBuilder.Append(pos.Instrument.Strike.ToString("G29"));
                    tickerBuilder.Append(' ');
                }
            }

            // Drops the space after the last token, or after the underlying when there are no
            // option legs.
            return tickerBuilder.ToString().TrimEnd(new[] { ' ' });
        }
    }
}
