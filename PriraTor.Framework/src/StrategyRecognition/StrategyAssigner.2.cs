/*
 * Finds multi-leg option strategies among an account's stock and option positions and merges each
 * matched set of legs into one complex position. Strategy templates are read from an embedded XML
 * resource and grouped by priority into a shared static dictionary. GetHelpersForStrategies walks
 * positions sorted by type and start date, feeding them to a strategy helper until every leg fits,
 * and yields a ComplexPositionHelper per match. CreateComplexPosition then ensures an
 * option-structure instrument, creates the complex-position record, links the leg open trades,
 * builds one combined position, moves trades and cash transactions onto it and deletes the legs.
 * Restore, break-up and adjust paths rebuild, dissolve or extend existing complex positions, using
 * services set through properties rather than the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using PriraTor.Common.Feedback;
using PriraTor.Common.Utils;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.StrategyRecognition;
using static PriraTor.Framework.DbServices.AccountDatabaseServiceExtensions;
using PriraTor.ObjectModel;
using PriraTor.Common;

namespace PriraTor.StrategyRecognition
{
    public class StrategyAssigner : IStrategyAssigner
    {
        /// <summary>
        /// Strategy templates keyed by their priority value; shared by every instance and replaced
        /// wholesale by LoadStrategiesFromXml.
        /// </summary>
        private static Dictionary<long, List<Strategy>> _StrategyDictionary = new Dictionary<long, List<Strategy>>();
        private Strategies _Strategies;
        /// <summary>
        /// Legs of one non-custom strategy must start within 12 hours of the helper's
        /// StrategyStartDate; a later leg starts a new match attempt.
        /// </summary>
        private TimeSpan timeDiffBetweenStrategyStartAndOptionLeg = new TimeSpan(12, 0, 0);
        private readonly IUIFeedbackService _FeedbackService;
        private readonly IPositionCalculationService _PositionCalculationService;
        private readonly IAccountDatabaseService _AccountDatabaseService;
        private readonly ICashTransactionDatabaseService _CashTransactionDatabaseService;
        private readonly IEquityDatabaseService _EquityDatabaseService;
        private readonly IComplexPositionDatabaseService _ComplexPositionDatabaseService;
        private readonly IDatabaseTransactionService _DatabaseTransactionService;

        /// <summary>
        /// Two-way map: GetStrategyName(SpreadType) reads Forward and GetStrategyName(string) reads
        /// Reverse, so each display name must also be unique.
        /// </summary>
        private readonly Map<SpreadType, string> _SpreadTypeToStrategyName = new Map<SpreadType, string>();

        public StrategyAssigner(IUIFeedbackService feedbackService, IPositionCalculationService positionCalculationService,
            IAccountDatabaseService accountDatabaseService, ICashTransactionDatabaseService cashTransactionDatabaseService,
            IEquityDatabaseService equityDatabaseService, IComplexPositionDatabaseService complexPositionDatabaseService,
            IDatabaseTransactionService databaseTransactionService)
        {
            _FeedbackService = feedbackService;
            _PositionCalculationService = positionCalculationService;
            _AccountDatabaseService = accountDatabaseService;
            _CashTransactionDatabaseService = cashTransactionDatabaseService;
            _EquityDatabaseService = equityDatabaseService;
            _ComplexPositionDatabaseService = complexPositionDatabaseService;
            _DatabaseTransactionService = databaseTransactionService;
            // _Strategies is an instance field and is still null here, so every new instance
            // reloads the XML, replaces the shared dictionary and fills its own map.
            if (_Strategies == null)
            {
                LoadStrategiesFromXml();
                InitSpreadTypeMap(); 
            }
        }

        /// <summary>
        /// These services are not assigned by the constructor and stay null until set; most public
        /// methods below call at least one of them.
        /// </summary>
        public IPositionAssignmentService _PositionAssignmentService { get; set; }
        public IInstrumentDatabaseService _InstrumentDatabaseService { get; set; }
        public IPositionDatabaseService _PositionDatabaseService { get; set; }
        public ILastAssignedCloseTradeDatabaseService _LastAssignedCloseTradeDatabaseService { get; set; }
        public ITradeDatabaseService _TradeDatabaseService { get; set; }

        /// <summary>
        /// The reverse lookup compares these texts with StrategyHelper.StrategyName exactly, so a
        /// strategy whose name is not listed here maps to SpreadType.Unknown.
        /// </summary>
        private void InitSpreadTypeMap()
        {
            _SpreadTypeToStrategyName.Add(SpreadType.CalendarSpread, "Calendar Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.BearCallSpread, "Bear Call Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.BearPutSpread, "Bear Put Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.DiagonalBearPutSpread, "Diagonal Bear Put Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.BullCallSpread, "Bull Call Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.DiagonalBullCallSpread, "Diagonal Bull Call Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.BullPutSpread, "Bull Put Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.LongStraddle, "Long Straddle");
            _SpreadTypeToStrategyName.Add(SpreadType.LongStrangle, "Long Strangle");
            _SpreadTypeToStrategyName.Add(SpreadType.LongCallButterfly, "Long Call Butterfly");
            _SpreadTypeToStrategyName.Add(SpreadType.Collar, "Collar");
            _SpreadTypeToStrategyName.Add(SpreadType.LongPutButterfly, "Long Put Butterfly");
            _SpreadTypeToStrategyName.Add(SpreadType.IronCondor, "Iron Condor");
            _SpreadTypeToStrategyName.Add(SpreadType.ReverseIronCondor, "Reverse Iron Condor");
            _SpreadTypeToStrategyName.Add(SpreadType.BoxSpread, "Box Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.HorizontalBullCallSpread, "Horizontal Bull Call Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.HorizontalBearCallSpread, "Horizontal Bear Call Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.HorizontalBullPutSpread, "Horizontal Bull Put Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.HorizontalBearPutSpread, "Horizontal Bear Put Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.DiagonalBearCallSpread, "Diagonal Bear Call Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.DiagonalBullPutSpread, "Diagonal Bull Put Spread");
            _SpreadTypeToStrategyName.Add(SpreadType.CoveredCall, "Covered Call");
            _SpreadTypeToStrategyName.Add(SpreadType.ShortStraddle, "Short Straddle");
            _SpreadTypeToStrategyName.Add(SpreadType.ShortStrangle, "Short Strangle");
            _SpreadTypeToStrategyName.Add(SpreadType.LongPutCondor, "Long Put Condor");
            _SpreadTypeToStrategyName.Add(SpreadType.LongCallCondor, "Long Call Condor");
        }

        /// <summary>
        /// Dissolves a complex position: removes its link rows and last-assigned close-trade
        /// records, then repartitions every instrument its trades touched so the legs come back as
        /// ordinary positions. Any exception is shown through the feedback service and not
        /// rethrown.
        /// </summary>
        public void BreakUpComplexPosition(PositionExt pos)
        {
            try
            {
                IEnumerable<IComplexPosition_X_OpenTradeID> complexPosition_X_OpenTradeID = _ComplexPositionDatabaseService.LoadByOpenTradeID(pos.OpenTradeID);

                // Removed before repartitioning so that no stored close-trade assignment for the
                // complex instrument survives into the new partitioning.
                _LastAssignedCloseTradeDatabaseService.DeleteByComplexInstrument(pos.Instrument);

                foreach (var dep in complexPosition_X_OpenTradeID)
                {
                    _ComplexPositionDatabaseService.DeleteByComplexPositionID(dep.ComplexPositionID);
                }

                // One database load per distinct trade ID; the instrument of each trade is
                // collected, possibly with duplicates across trades.
                InstrumentExt[] trades = pos.Trades.Select(e => e.TradeID).Distinct().Select(e => _TradeDatabaseService.GetTradeByID(e).Instrument).ToArray();

                // Grouping by ID keeps one instrument per ID, and the complex instrument itself is
                // added so its own positions are repartitioned as well.
                _PositionAssignmentService.RepartitionPositionsAllByAccountAndInstruments(_AccountDatabaseService.Load(pos.AccountID),  trades
                                                                                        .GroupBy(e => e.ID).Select(e => e.First())
                                                                                        .Union(new InstrumentExt[] { pos.Instrument })
                                                                                        .ToArray());

            }
            catch (Exception e)
            {
                _FeedbackService.ShowExceptionMessage(e);
            }
        }

        /// <summary>
        /// Adds further positions to an existing complex position. Only the first link row for the
        /// position's open trade is used; if there is none, nothing changes and no error is shown.
        /// </summary>
        public void AdjustComplexPosition(PositionExt pos, PositionExt[] adjustments)
        {
            try
            {
                IComplexPosition_X_OpenTradeID rel = _ComplexPositionDatabaseService.LoadByOpenTradeID(pos.OpenTradeID).FirstOrDefault();

                if (rel != null)
                {
                    IComplexPosition rootPos = _ComplexPositionDatabaseService.Load(rel.ComplexPositionID);
                    foreach (PositionExt node in adjustments)
                    {
                        // Each adjustment's open trade is linked to the root complex position
                        // before its trades and cash transactions are moved onto pos.
                        _ComplexPositionDatabaseService.Create_X_OpenTradeIDCreate(node.OpenTradeID, rootPos.ID);
                    }

                    AdjustItems(pos, adjustments);

                    // Built from the in-memory Trades of pos and of every adjustment, so it still
                    // sees the adjustment trades after AdjustItems has deleted those positions.
                    InstrumentExt[] instruments = pos.Trades.Select(e => e.TradeID).Union(adjustments.SelectMany(e => e.Trades.Select(p => p.TradeID))).Distinct().ToArray().Select(TradeIDToInstrument).GroupBy(e => e.ID)
                        .Select(e => e.First()).Union(new InstrumentExt[] { pos.Instrument }).ToArray();

                    _PositionAssignmentService.RepartitionPositionsAllByAccountAndInstruments(_AccountDatabaseService.Load(pos.AccountID), instruments);
                }
            }
            catch (Exception e)
            {
                _FeedbackService.ShowExceptionMessage(e);
            }
        }

        /// <summary>
        /// Runs every template in ascending priority order with ignoreClosedDiffDates false, so the
        /// list is never consumed and one position can appear in several candidates.
        /// </summary>
        public IEnumerable<ComplexPositionHelper> GetStrategyCandidates(string underlyingSymbol, List<PositionExt> positions, long accountID)
        {
            var candidates = new List<ComplexPositionHelper>();
            foreach (int k in _StrategyDictionary.Keys.OrderBy(e => e))
            {
                foreach (Strategy s in _StrategyDictionary[k])
                {
                    candidates.AddRange(GetHelpersForStrategies(s, positions, underlyingSymbol, accountID,false));
                }
            }

            return candidates;
        }

        public void CreateComplexPositions(List<ComplexPositionHelper> complexPositions)
        {
            foreach (ComplexPositionHelper cpHelper in complexPositions)
            {
                CreateComplexPosition(cpHelper);
            }
        }

        /// <summary>
        /// Returns null without touching the database when the helper is not marked Convert.
        /// Otherwise all writes, including the initial risk and the final update, run inside one
        /// transaction scope that is disposed before the method returns.
        /// </summary>
        public PositionExt CreateComplexPosition(ComplexPositionHelper cpHelper)
        {
            if (cpHelper.Convert)
            {
                using (IDisposable d = _DatabaseTransactionService.Transaction())
                {
                    InstrumentExt optStructure;
                    // Hedge helpers get a generic structure instrument with SpreadType.Custom;
                    // every other type gets one derived from its legs and underlying symbol.
                    if (cpHelper.Type == ComplexPositionHelper.StrategyType.Hedge)
                    {
                        optStructure = EnsureHedgeStrategyInstrument(cpHelper.StrategyHelper);
                    }
                    else
                    {
                        optStructure = EnsureCustomStrategyInstrument(cpHelper.StrategyHelper, cpHelper.UnderlyingSymbol);
                    }
                    // EndDate.HasValue is passed as a flag, so a helper with an end date creates a
                    // record marked accordingly.
                    IComplexPosition complexPos = _ComplexPositionDatabaseService.Create(cpHelper.UnderlyingSymbol, cpHelper.EndDate.HasValue, cpHelper.AccountID, optStructure.ID);
                    PositionExt pos = CreateComplexPositionPosition(cpHelper.StrategyHelper.GetPositions(), complexPos);

                    _PositionCalculationService.CalculateInitialRisk(pos);

                    _PositionDatabaseService.Update(pos);
                    return pos;
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps the given positions, whatever their shape, into one custom strategy candidate of
        /// type OptionsSpread. Throws when positions come from more than one account; an empty
        /// array makes First() throw.
        /// </summary>
        public List<ComplexPositionHelper> AssignCustomStrategy(PositionExt[] positions)
        {
            if (positions.Select(e => e.AccountID).GroupBy(e => e).Count() > 1) throw new NotSupportedException("Custom strategy, different account Id's given");


            List<ComplexPositionHelper> list = new List<ComplexPositionHelper>();
            IStrategyHelper customStrategyHelper = new CustomStrategyHelper(positions);
            // The underlying label joins the distinct underlying symbols with spaces, for example
            // legs on two symbols yield "ABC XYZ".
            ComplexPositionHelper customStrategyResult = new ComplexPositionHelper(customStrategyHelper, string.Join(" ", positions.Select(e => e.Instrument.UnderlyingSymbol).Distinct().ToArray()), positions.First().AccountID);
            list.Add(customStrategyResult);
            customStrategyResult.Type = ComplexPositionHelper.StrategyType.OptionsSpread;

            return list;
        }

        /// <summary>
        /// Same as AssignCustomStrategy but typed Hedge with an empty underlying symbol, which
        /// later selects EnsureHedgeStrategyInstrument.
        /// </summary>
        public List<ComplexPositionHelper> AssignHedgeStrategy(PositionExt[] positions)
        {
            if (positions.Select(e => e.AccountID).GroupBy(e => e).Count() > 1) throw new NotSupportedException("Custom strategy, different account Id's given");

            List<ComplexPositionHelper> list = new List<ComplexPositionHelper>();
            ComplexPositionHelper hedgeStrategyResult = new ComplexPositionHelper(new HedgeStrategyHelper(positions), string.Empty, positions.First().AccountID);
            hedgeStrategyResult.Type = ComplexPositionHelper.StrategyType.Hedge;
            list.Add(hedgeStrategyResult);
            return list;
        }

        /// <summary>
        /// Assigns positions to its complex strategies
        /// </summary>
        public List<ComplexPositionHelper> AssignStrategies()
        {
            var strategiesForAllAccounts = new List<ComplexPositionHelper>();

            foreach (AccountExt account in _AccountDatabaseService.GetAll())
            {
                strategiesForAllAccounts.AddRange(AssignStrategies(account));
            }

            return strategiesForAllAccounts;
        }

        /// <summary>
        /// Assigns positions to its complex strategies
        /// </summary>
        public List<ComplexPositionHelper> AssignStrategies(AccountExt account)
        {
            var list = new List<ComplexPositionHelper>();
            IEnumerable<PositionExt> accountPositions = _PositionDatabaseService.GetAllStockAndOptionsPositions(account.ID);
            //Seperate positions by their underlying symbol and iteratre through the different lists
            Dictionary<string, List<PositionExt>> dict = accountPositions.GroupBy(e => e.Instrument.UnderlyingSymbol ?? string.Empty).ToDictionary(e => e.Key, e => e.ToList());

            foreach (string s in dict.Keys)
            {
                //We can skip empty string which consists only of stock positions

                if (string.IsNullOrWhiteSpace(s)) continue;

                List<PositionExt> l = dict[s];
                // Groups holding only stock can never form an option strategy, so they are
                // skipped.
                if (l.Count(e => e.Instrument.Type == InstrumentType.Option) == 0) continue;
                // Matched legs are removed from l as they are found, so a leg used by a
                // higher-priority template is not offered to lower ones.
                list.AddRange(GetComplexPositionHelpers(s, l, account.ID));
            }
            return list;
        }

        public void RestoreAssignedStrategies()
        {
            foreach (AccountExt account in _AccountDatabaseService.GetAll())
            {
                RestoreAssignedStrategies(account);
            }
        }

        /// <summary>
        /// Legs qualify only if they share one account and one currency and all overlap in time.
        /// For example, a leg closed on day 10 fails the check when another leg starts on day 12,
        /// because that start date is later than its end date.
        /// </summary>
        public static bool CheckCustomStrategyEligibility(IEnumerable<PositionExt> positions)
        {
            if (positions.GroupBy(e => e.AccountID).Count() > 1) return false;
            if (positions.GroupBy(e => e.Instrument.ISOCurrencySymbol).Count() > 1) return false;
            DateTime[] startDates = positions.Select(e => e.StartDate).ToArray();
            foreach (PositionExt p in positions)
            {
                if (p.EndDate.HasValue && startDates.Any(e => e > p.EndDate)) return false;
            }
            return true;
        }

        /// <summary>
        /// Re-validates each stored complex position of the account. Its legs are matched again; if
        /// a match has the same spread type as the stored structure instrument, or that type is
        /// Unknown or Custom, the link rows are dropped and the combined position is rebuilt.
        /// Otherwise the record is deleted only when no link rows remain.
        /// </summary>
        public void RestoreAssignedStrategies(AccountExt account)
        {

            List<PositionExt> restored = new List<PositionExt>();

            foreach (IComplexPosition cpos in _ComplexPositionDatabaseService.GetByAccountID(account.ID))
            {
                PositionExt[] poss = _PositionDatabaseService.GetByComplexPositionID(cpos.ID).ToArray();
                // A complex position needs at least two legs; with one or none it is left
                // unchanged.
                if (poss.Count() <= 1)
                    continue;
                // Matching runs on a copy from ToList, so the removals done during matching do not
                // alter poss.
                List<ComplexPositionHelper> match = GetComplexPositionHelpers(cpos.UnderlyingSymbol, poss.ToList(), account.ID);

                InstrumentExt optStrInst = _InstrumentDatabaseService.Load(cpos.InstrumentID);
                // Converts each match's strategy name back to a SpreadType and counts those equal
                // to the stored instrument's type.
                int matchCount = match.Count(e => GetStrategyName(e.StrategyHelper.StrategyName) == optStrInst.SpreadType_);

                if (match.AnyAndNotNull() && matchCount > 0)
                {
                    _ComplexPositionDatabaseService.DeleteByComplexPositionID(cpos.ID);
                    restored.Add(CreateComplexPositionPosition(poss, cpos));
                }
                else 
                {
                    if (optStrInst.SpreadType_ == SpreadType.Unknown)
                    {
                        _ComplexPositionDatabaseService.DeleteByComplexPositionID(cpos.ID);
                        restored.Add(CreateComplexPositionPosition(poss, cpos));
                    }
                    else if (optStrInst.SpreadType_ == SpreadType.Custom)
                    {
                        _ComplexPositionDatabaseService.DeleteByComplexPositionID(cpos.ID);
                        restored.Add(CreateComplexPositionPosition(poss, cpos));
                    }
                    else
                    {
                        DeleteComplexPositionIfNotCreated(cpos);
                    }
                }
            }

            // Risk and persistence run only after every complex position of the account has been
            // rebuilt.
            foreach (PositionExt pos in restored)
            {
                _PositionCalculationService.CalculateInitialRisk(pos);
                _PositionDatabaseService.Update(pos);
            }
        }

        /// <summary>
        /// Derives the combined position's dates, totals and prices from its legs. StartDate is the
        /// earliest leg start; EndDate is the latest leg end when every leg is closed and null
        /// otherwise. Profit and commission fields are plain sums of the legs.
        /// </summary>
        private void CalculateComplexPositionValues(PositionExt pos, PositionExt[] positions)
        {
            bool allClosed = true;
            // Sentinels so the first leg always replaces both values.
            pos.StartDate = DateTime.MaxValue;
            pos.EndDate = DateTime.MinValue;

            foreach (PositionExt p in positions)
            {
                if (pos.StartDate > p.StartDate)
                {
                    pos.StartDate = p.StartDate;
                }

                if (p.IsClosed == false) allClosed = false;
                else if (pos.EndDate < p.EndDate) pos.EndDate = p.EndDate;
            }

            pos.Commission = positions.Sum(e => e.Commission);
            pos.CommissionInBase = positions.Sum(e => e.CommissionInBase);
            pos.Profit = positions.Sum(e => e.Profit);
            pos.ProfitInBase = positions.Sum(e => e.ProfitInBase);
            pos.LastTradeDate = positions.Max(e => e.LastTradeDate);
            if (allClosed == false) pos.EndDate = null;
            // Reset before recomputation so a zero divisor below leaves a price of 0 rather than a
            // stale value.
            pos.AverageOpenPrice = 0.0M;

            if (allClosed)
            {
                pos.AverageClosePrice = 0.0M;

                // NetPLToEquity is set only for a fully closed position with a nonzero equity
                // value on its end date; otherwise it is left as it was.
                if (pos.EndDate != null)
                {
                    IEquity eq = _EquityDatabaseService.GetByDate(pos.EndDate.Value, pos.AccountID);
                    if (eq != null && eq.Value != decimal.Zero)
                    {
                        pos.NetPLToEquity = pos.NetProfitInBase / eq.Value;
                    }
                }
            }

            // Units are the greatest common divisor of each leg's absolute share count times
            // multiplier, divided by the largest multiplier. For a covered call of +200 stock
            // (multiplier 1) and -2 calls (multiplier 100), both give 200, so GCD is 200 and
            // Shares is 200 / 100 = 2.
            decimal unsigned = Utils.GreatestCommonDivisor(positions.Select(e => Math.Abs(e.Shares * e.Instrument.Multiplier)).ToArray());
            pos.Shares = unsigned / positions.Max(e => e.Instrument.Multiplier);
            if (unsigned != decimal.Zero)
            {
                // Signed notional per unit: with stock at 50 and calls sold at 3, (50 × 200 × 1 +
                // 3 × -2 × 100) / 200 = 9400 / 200 = 47.
                pos.AverageOpenPrice = (positions.Sum(e => e.AverageOpenPrice * e.Shares * e.Instrument.Multiplier) / unsigned);
                if (allClosed)
                {
                    pos.AverageClosePrice = (positions.Sum(e => e.AverageClosePrice * e.Shares * e.Instrument.Multiplier)) / unsigned;
                }
            }
        }

        /// <summary>
        /// Deletes the complex-position record only when no link rows point to it any more.
        /// </summary>
        private void DeleteComplexPositionIfNotCreated(IComplexPosition e)
        {
            if (_ComplexPositionDatabaseService.LoadByComplexPositionID(e.ID).Count() == 0)
                _ComplexPositionDatabaseService.DeleteByComplexPositionID(e.ID);
        }

        /// <summary>
        /// Matches templates from highest to lowest priority key with ignoreClosedDiffDates true,
        /// so every match removes its legs from positions and later templates see only the rest.
        /// </summary>
        private List<ComplexPositionHelper> GetComplexPositionHelpers(string underlyingSymbol, List<PositionExt> positions, long accountId)
        {
            var list = new List<ComplexPositionHelper>();
            foreach (int pos in _StrategyDictionary.Keys.OrderByDescending(e => e))
            {
                foreach (Strategy strategy in _StrategyDictionary[pos])
                {
                    // AddRange fully enumerates the lazy iterator here, so each template's
                    // removals finish before the next template starts.
                    list.AddRange(GetHelpersForStrategies(strategy, positions, underlyingSymbol, accountId, true));
                }
            }
            return list;
        }

        /// <summary>
        /// For each found helper, runs every differently named template over that helper's own legs
        /// without consuming them and stores the results as similar strategies.
        /// </summary>
        private void AssignAdditionalStrategies(IEnumerable<ComplexPositionHelper> list)
        {
            foreach (ComplexPositionHelper item in list)
            {
                foreach (int pos in _StrategyDictionary.Keys.OrderBy(e => e))
                {
                    foreach (Strategy strategy in _StrategyDictionary[pos])
                    {
                        if (strategy.name != item.StrategyHelper.StrategyName)
                            item.SimilarStrategies.AddRange(GetHelpersForStrategies(strategy, item.StrategyHelper.GetPositions().ToList(), item.UnderlyingSymbol, item.AccountID, false));
                    }
                }
            }
        }

        /// <summary>
        /// Reads the embedded Strategies.xml by its manifest resource name; if the name does not
        /// match, GetManifestResourceStream returns null and the StreamReader constructor throws.
        /// </summary>
        private void LoadStrategiesFromXml()
        {
            StreamReader f = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("PriraTor.Framework.StrategyRecognition.Strategies.xml"));
            string xml = f.ReadToEnd();
            f.Dispose();

            EntityBase<Strategies>.Deserialize(xml, out _Strategies);

            // Templates are grouped by their priority value, which the matching loops use as the
            // dictionary key.
            var dict = _Strategies.Strategy.GroupBy(e => e.priority);

            _StrategyDictionary = dict.ToDictionary(e => e.Key, e => e.ToList());
        }

        /// <summary>
        /// Lazy iterator: nothing runs until it is enumerated. Positions are sorted by instrument
        /// type, then start date, and fed one by one to a helper; whenever the helper reports every
        /// leg filled, the match is yielded and a fresh helper starts. A partly filled helper left
        /// at the end yields nothing.
        /// </summary>
        private IEnumerable<ComplexPositionHelper> GetHelpersForStrategies(Strategy strategy, List<PositionExt> positions, string underlyingSymbol, long accountId, bool ignoreClosedDiffDates)
        {
            IStrategyHelper sh = null;

            List<PositionExt> sortDateAsc;

            // Custom templates accept every instrument type; all other templates see only stock
            // and option positions.
            if (IsCustomOrHedge(strategy))
            {
                sortDateAsc = new List<PositionExt>(positions);
                sortDateAsc = sortDateAsc.OrderBy(e => e.Instrument.Type).ThenBy(e => e.StartDate).ToList();
            }
            else
            {
                sortDateAsc = new List<PositionExt>(positions);
                sortDateAsc = sortDateAsc.Where(e => e.Instrument.Type == InstrumentType.Stock || e.Instrument.Type == InstrumentType.Option).OrderBy(e => e.Instrument.Type)
                                .ThenBy(e => e.StartDate)
                                .ToList();
            }

            // Can only be true on the custom path, because the other path has already filtered to
            // stock and options; when true the 12-hour restart is disabled.
            bool OtherTypePositionsExists = sortDateAsc.Where(e => e.Instrument.Type != InstrumentType.Option && e.Instrument.Type != InstrumentType.Stock).Count() > 0;


            foreach (PositionExt position in sortDateAsc)
            {
                if (sh == null)
                {
                    sh = new StrategyHelper(strategy);
                }
                else
                {
                    // Example: with the helper's start at 09:00, a leg starting at 22:00 is 13
                    // hours later, exceeds the 12-hour limit and replaces the partial match with a
                    // new helper.
                    if ((position.StartDate - sh.StrategyStartDate) > timeDiffBetweenStrategyStartAndOptionLeg && OtherTypePositionsExists == false)
                    {
                        sh = new StrategyHelper(strategy);
                    }
                }

                sh.FitPosition(position);
                if (sh.DoesFitAll())
                {
                    foreach (PositionExt pos in sh.GetPositions())
                    {
                        // Removal hits the caller's list, not sortDateAsc, so the running loop is
                        // unaffected while later templates no longer see these legs.
                        if (ignoreClosedDiffDates)
                        {
                            positions.Remove(pos);
                        }
                    }

                    yield return new ComplexPositionHelper(sh, underlyingSymbol, accountId);
                    sh = null;
                }
            }
        }

        /// <summary>
        /// A template counts as custom or hedge when any of its CUPS entries has type
        /// PosType_CustomPosition.
        /// </summary>
        private bool IsCustomOrHedge(Strategy strategy)
        {
            bool custom = false;
            foreach (var cups in strategy.CUPS)
            {
                if (cups.type == CUP.Type.PosType_CustomPosition)
                {
                    custom = true;
                }
            }
            return custom;
        }

        /// <summary>
        /// Links each leg's open trade to complexPos, creates one position on the structure
        /// instrument, moves every leg's trades and cash-transaction bindings onto it and deletes
        /// the legs. The caller still has to compute initial risk and update the returned position.
        /// </summary>
        private PositionExt CreateComplexPositionPosition(PositionExt[] positions, IComplexPosition complexPos)
        {
            foreach (PositionExt leg in positions)
            {
                _ComplexPositionDatabaseService.Create_X_OpenTradeIDCreate(leg.OpenTradeID, complexPos.ID);
            }

            { //Create a position which relates to untis of ComplexPosition
                // The new position's open trade is that of the earliest-starting leg; on equal
                // start dates the first such leg wins because the comparison is strict. With no
                // legs it stays -1.
                long openTrade = -1;
                DateTime st = DateTime.MaxValue;
                foreach (var pos in positions)
                {
                    if (st > pos.StartDate)
                    {
                        st = pos.StartDate;
                        openTrade = pos.OpenTradeID;
                    }
                }
                {
                    PositionExt pos = _PositionDatabaseService.Create(complexPos.InstrumentID, st, complexPos.AccountID, PositionDirection.Both, openTrade);
                    // Values are computed from the leg objects before the legs are deleted below.
                    CalculateComplexPositionValues(pos, positions);
                    pos.SpecialType = Special.Complex;
                    foreach (PositionExt leg in positions)
                    {
                        var cashTransactions = _CashTransactionDatabaseService.GetByPositionID(leg.ID);
                        foreach (var tr in cashTransactions)
                        {
                            tr.BindOpenTradeID = pos.OpenTradeID;
                            _CashTransactionDatabaseService.Update(tr);
                        }

                        foreach (var trd in _TradeDatabaseService.GetPTradesByPositionID(leg.ID))
                        {
                            trd.PositionID = pos.ID;
                            _TradeDatabaseService.UpdatePTrade(trd);
                        }

                        _PositionDatabaseService.Delete(leg);
                    }
                    return pos;
                }
            }
        }

        /// <summary>
        /// Moves each leg's cash-transaction bindings and trades onto the existing complex
        /// position, then deletes the leg, mirroring the loop in CreateComplexPositionPosition.
        /// </summary>
        private void AdjustItems(PositionExt pos, IEnumerable<PositionExt> complexLegs)
        {
            foreach (PositionExt posExt in complexLegs)
            {
                CashTransactionExt[] cashTransactions = _CashTransactionDatabaseService.GetByPositionID(posExt.ID);

                for (int i = 0; i < cashTransactions.Length; i++)
                {
                    CashTransactionExt tr = cashTransactions[i];
                    tr.BindOpenTradeID = pos.OpenTradeID;
                    _CashTransactionDatabaseService.Update(tr);
                }

                foreach (var trd in _TradeDatabaseService.GetPTradesByPositionID(posExt.ID))
                {
                    trd.PositionID = pos.ID;
                    _TradeDatabaseService.UpdatePTrade(trd);
                }

                _PositionDatabaseService.Delete(posExt);
            }
        }

        /// <summary>
        /// Uses the first leg's currency and multiplier for the structure instrument and stores the
        /// spread type matching the helper's name, or Unknown if the name is not mapped.
        /// </summary>
        private InstrumentExt EnsureCustomStrategyInstrument(IStrategyHelper sh, string underlyingSymbol)
        {
            InstrumentExt instr = sh.GetPositions()[0].Instrument;

            InstrumentExt optStructure;

            string ticker = sh.CreateTicker(underlyingSymbol);

            optStructure = _InstrumentDatabaseService.Ensure(ticker, ticker, underlyingSymbol, instr.ISOCurrencySymbol, InstrumentType.OptionStructure, instr.Multiplier, null, OptionType.Unknown, decimal.Zero, null, "", GetStrategyName(sh.StrategyName));

            // When the structure instrument has no underlying yet, the first leg gets
            // EnsureUnderlying if it has none, and the leg's UnderlyingInstrumentID is then copied
            // and saved.
            if (optStructure.UnderlyingInstrumentID == null)
            {
                if (instr.UnderlyingInstrumentID == null) _InstrumentDatabaseService.EnsureUnderlying(instr);

                optStructure.UnderlyingInstrumentID = instr.UnderlyingInstrumentID;
                _InstrumentDatabaseService.Update(optStructure);
            }

            return optStructure;
        }

        private InstrumentExt EnsureHedgeStrategyInstrument(IStrategyHelper sh)
        {
            // Defaults to the master account's base currency and switches to the legs' own
            // currency only when every leg uses the same one.
            string instrCurrency = _AccountDatabaseService.MasterAccount().BaseCurrency;
            PositionExt[] positions = sh.GetPositions();
            if (positions.Select(e => e.Instrument.Currency).Distinct().Count() == 1)
                instrCurrency = sh.GetPositions()[0].Instrument.Currency;
            string ticker = sh.CreateTicker(string.Empty);
            InstrumentExt optStructure = _InstrumentDatabaseService.Ensure(ticker, ticker, string.Empty, instrCurrency, InstrumentType.OptionStructure, decimal.One, null, OptionType.Unknown, decimal.Zero, null, "", SpreadType.Custom);
            return optStructure;
        }

        /// <summary>
        /// Returns the display name for a spread type, or an empty string when the type is not in
        /// the map.
        /// </summary>
        public string GetStrategyName(SpreadType spreadType)
        {
            if (_SpreadTypeToStrategyName.Forward.ContainsKey(spreadType))
            {
                return _SpreadTypeToStrategyName.Forward[spreadType];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reverse lookup by exact display text; any other text yields SpreadType.Unknown.
        /// </summary>
        private SpreadType GetStrategyName(string strategyName)
        {
            if (_SpreadTypeToStrategyName.Reverse.ContainsKey(strategyName))
            {
                return _SpreadTypeToStrategyName.Reverse[strategyName];
            }
            else
            {
                return SpreadType.Unknown;
            }
        }

        /// <summary>
        /// Builds "UNDERLYING" followed by one token per stock or option leg: a sign, an optional
        /// ratio and, for options, expiry as yyMMdd, C or P and the strike. For the covered call
        /// above it yields "XYZ + -&lt;expiry&gt;C55"; a ratio above 1 is written as, for example,
        /// "+2)". Legs of other types add no token but still count in the divisor.
        /// </summary>
        public static string CreateTicker(string underlyingSymbol, PositionExt[] positions)
        {
            StringBuilder sb = new StringBuilder();
            // Same greatest-common-divisor unit as in CalculateComplexPositionValues, so each
            // ratio is the leg's size in units.
            decimal mult = Utils.GreatestCommonDivisor(positions.Select(e => Math.Abs(e.Shares * e.Instrument.Multiplier)).ToArray());
            sb.Append(underlyingSymbol);
            sb.Append(' ');
            decimal ratio;

            foreach (PositionExt pos in positions)
            {
                if (pos.Instrument.Type == InstrumentType.Option || pos.Instrument.Type == InstrumentType.Stock)
                {
                    
                    if (pos.Shares > 0) sb.Append('+');
                    else sb.Append('-');
                    
                    ratio = pos.Shares * pos.Instrument.Multiplier / mult;

                    if (Math.Abs(ratio) > 1)
                        sb.Append(string.Format("{0})", Math.Abs(ratio)));

                    if (pos.Instrument.Type == InstrumentType.Option)
                    {
                        sb.Append(pos.Instrument.ExpirationDate.Value.ToString("yyMMdd"));
                        sb.Append(pos.Instrument.OptType == OptionType.Call ? "C" : "P");
                        // G29 writes the strike without trailing zeros, so 55.00 becomes "55".
                        sb.Append(pos.Instrument.Strike.ToString("G29"));
                    }
                    sb.Append(' ');
                }
            }

            return sb.ToString().TrimEnd(' ');
        }

        /// <summary>
        /// One database load per trade ID; used to map trade IDs to instruments in
        /// AdjustComplexPosition.
        /// </summary>
        private InstrumentExt TradeIDToInstrument(long e)
        {
            return _TradeDatabaseService.GetTradeByID(e).Instrument;
        }
    }
}
