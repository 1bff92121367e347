/*
 * Groups tagged trades into candidate positions and then writes the chosen candidates back as
 * split positions. GenerateCandidates reads every tag-to-trade link and keeps trades dated on or
 * after the given start. It buckets them by instrument and account in date order and walks a
 * running share sum. A candidate is opened when the sum is zero and kept only once the sum returns
 * to zero. Assign takes those candidates and creates one split position for each. It assigns each
 * trade's AssignedShares to that position, then repartitions every affected account once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;

namespace PriraTor.Framework
{
    sealed class CustomPositionAssignmentService : ICustomPositionAssignmentService
    {
        /// <summary>
        /// All six services are set only by the constructor. GenerateCandidates reads through them,
        /// and Assign writes through the split-event and position-assignment services.
        /// </summary>
        readonly ITradeDatabaseService tradeDatabaseService;
        readonly ITagDatabaseService tagDatabaseService;
        readonly IInstrumentDatabaseService instrumentDatabaseService;
        readonly ISplitEventDatabaseService splitEventDatabaseService;
        readonly IAccountDatabaseService accountDatabaseService;
        readonly IPositionAssignmentService positionAssignmentService;

        public CustomPositionAssignmentService(ITradeDatabaseService tradeDatabaseService, IInstrumentDatabaseService instrumentDatabaseService,
            ISplitEventDatabaseService splitEventDatabaseService, IAccountDatabaseService accountDatabaseService, IPositionAssignmentService positionAssignmentService,
            ITagDatabaseService tagDatabaseService)
        {
            this.tradeDatabaseService = tradeDatabaseService;
            this.instrumentDatabaseService = instrumentDatabaseService;
            this.splitEventDatabaseService = splitEventDatabaseService;
            this.accountDatabaseService = accountDatabaseService;
            this.tagDatabaseService = tagDatabaseService;
            this.positionAssignmentService = positionAssignmentService;
        }

        public AssignmentPositionCandidate[] GenerateCandidates(TagExt[] tags, DateTime from)
        {
            var candidates = new List<AssignmentPositionCandidate>();

            // Gathers the links for all tags at once. GroupBy makes each TagID key unique, so
            // ToDictionary cannot hit a duplicate key.
            var tdDict = tagDatabaseService.GetAllTag_X_Trades().GroupBy(_ => _.TagID).ToDictionary(_ => _.Key,
                _ => _.ToArray());
            // Shared across every tag in the loop. A trade linked to several tags lands only in
            // the candidate of the first tag, in the order of the tags array, that reaches it.
            var handled = new HashSet<long>();

            foreach (var tag in tags)
            {
                // A tag with no linked trades yields no candidates.
                if (!tdDict.TryGetValue(tag.ID, out ITag_X_Trade[] tdArray))
                    continue;

                // The query is lazy, so GetTradeByID runs only when the OrderBy below enumerates
                // it. The trade is wrapped before filtering because the date used by the filter
                // comes from AssignmentTrade.
                IEnumerable<AssignmentTrade> trades =
                    from _ in tdArray
                    let t = tradeDatabaseService.GetTradeByID(_.TradeID)
                    let at = new AssignmentTrade(t, splitEventDatabaseService)
                    where at.Date >= @from
                    select at;

                // Sorting happens before grouping because GroupBy keeps source order inside each
                // group. That makes every account group's trades chronological, which the running
                // sum relies on.
                foreach (var instrumentGrouping in trades.OrderBy(_ => _.Date).GroupBy(_ => _.Instrument))
                {
                    foreach (var accountGrouping in instrumentGrouping.GroupBy(_ => _.Trade.AccountID))
                    {
                        AssignmentPositionCandidate candidate = null;

                        decimal sharesSum = 0;
                        // Trades with nothing available never open, extend or close a candidate.
                        foreach (var trade in accountGrouping.Where(_ => _.SharesAvailable != 0))
                        {
                            if (handled.Contains(trade.ID))
                                continue;

                            // The key is the same for the whole account group, yet the account is
                            // loaded again for each trade.
                            var account = accountDatabaseService.Load(accountGrouping.Key);

                            // A zero sum means there is no candidate yet or the previous one has
                            // closed out. The previous one is saved and a new one is started with
                            // this trade.
                            if (sharesSum == 0)
                            {
                                if (candidate != null)
                                    candidates.Add(candidate);

                                candidate = new AssignmentPositionCandidate
                                {
                                    Instrument = instrumentGrouping.Key,
                                    Tag = tag,
                                    Account = account
                                };
                                candidate.Trades.Add(trade);
                                // The sign of the opening trade fixes the direction for the whole
                                // candidate.
                                if (trade.SharesAvailable > 0)
                                    candidate.Direction = PositionDirection.Long;
                                else
                                    candidate.Direction = PositionDirection.Short;
                            }
                            else
                            {
                                candidate.Trades.Add(trade);
                                // If a trade would push the sum past zero, its AssignedShares is
                                // cut back so that the candidate closes exactly. Example: a Long
                                // candidate at 100 meets a trade with SharesAvailable -150. Since
                                // 100 - 150 = -50 < 0, AssignedShares becomes -100, and the sum
                                // then drops to 0.
                                if ((candidate.Direction == PositionDirection.Long &&
                                     (sharesSum + trade.SharesAvailable) < 0)
                                    || (candidate.Direction == PositionDirection.Short &&
                                        (sharesSum + trade.SharesAvailable) > 0))
                                    trade.AssignedShares = -1 * sharesSum;
                            }

                            // The trade is marked even when it was cut back, so its leftover
                            // shares are not used again in this run.
                            handled.Add(trade.ID);

                            sharesSum += trade.AssignedShares;
                        }

                        // A candidate whose sum is still non-zero when the group runs out is
                        // dropped.
                        if (candidate != null && sharesSum == 0)
                            candidates.Add(candidate);
                    }
                }
            }

            return candidates.ToArray();
        }

        public void Assign(AssignmentPositionCandidate[] candidates)
        {
            foreach (var candidate in candidates)
            {
                // Because trades were added in date order, First() gives the earliest date. It
                // would throw on a candidate with no trades.
                ISplitPosition splitPosition = splitEventDatabaseService.CreateSplitPosition(
                    candidate.Instrument.ID, candidate.Account.ID, candidate.Trades.First().Date);
                foreach (var trade in candidate.Trades)
                    splitEventDatabaseService.AssignTradeToSplitPosition(splitPosition, trade.Trade,
                        trade.AssignedShares);
            }

            // Repartitioning waits until every candidate has been written and runs once per
            // distinct account, using the account type's own equality.
            foreach (var accountExt in candidates.Select(_ => _.Account).Distinct())
                positionAssignmentService.RepartitionPositionsAllByAccount(accountExt, true);
        }
    }
}
