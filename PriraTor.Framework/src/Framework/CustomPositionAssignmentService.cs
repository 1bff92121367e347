/*
 * Builds candidate positions from tagged trades and then stores them as split positions.
 * GenerateCandidates loads every tag-to-trade link and keeps trades dated on or after the start
 * date. It walks them in date order per tag, instrument and account, opening a candidate when the
 * running share total is zero and closing it when the total returns to zero. Assign creates one
 * split position for each candidate, attaches its trades with their assigned shares, and then
 * repartitions every affected account. It relies on the trade order and AssignedShares that
 * GenerateCandidates set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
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
    internal sealed class CustomPositionAssignmentService : ICustomPositionAssignmentService
    {
        private readonly ITradeDatabaseService _tradeService;
        private readonly ITagDatabaseService _tagService;
        private readonly IInstrumentDatabaseService _instrumentService;
        private readonly ISplitEventDatabaseService _splitService;
        private readonly IAccountDatabaseService _accountService;
        private readonly IPositionAssignmentService _positionAssignment;
        

        public CustomPositionAssignmentService(ITradeDatabaseService tradeService, IInstrumentDatabaseService instrumentService, ISplitEventDatabaseService splitService, IAccountDatabaseService accountService, IPositionAssignmentService positionAssignment, ITagDatabaseService tagService)
        {
            this._tradeService = tradeService;
            this._instrumentService = instrumentService;
            this._splitService = splitService;
            this._accountService = accountService;
            this._tagService = tagService;
            this._positionAssignment = positionAssignment;
        }
        
        /// <summary>
        /// Only closed candidates are returned, meaning runs of trades whose assigned shares net to
        /// zero. Trades still open at the end of a group are left out.
        /// </summary>
        public AssignmentPositionCandidate[] GenerateCandidates(TagExt[] tags, DateTime fromDate)
        {
            List<AssignmentPositionCandidate> result = new List<AssignmentPositionCandidate>();
            ITag_X_Trade[] tagExts = this._tagService.GetAllTag_X_Trades();

            // Indexes the links by tag so each requested tag finds its trades in one lookup; tags
            // with no links are skipped.
            var tagged = tagExts.GroupBy(te => te.TagID).ToDictionary(tt => tt.Key, tt => tt.ToArray());
            // Shared across all tags, so a trade linked to several requested tags joins only the
            // candidate of the first tag in the array that reaches it.
            HashSet<long> assignedIds = new HashSet<long>();
            foreach (var tag in tags)
            {
                if (tagged.TryGetValue(tag.ID, out ITag_X_Trade[] trades))
                {
                    var assignmentTradeExt = trades.Select(tt => new AssignmentTrade(this._tradeService.GetTradeByID(tt.TradeID), this._splitService)).Where(tx => tx.Date >= fromDate);

                    // Sorting before grouping keeps each instrument and account group in date
                    // order, which the running total below depends on.
                    foreach (var instrumentGrouping in assignmentTradeExt.OrderBy(tx => tx.Date).GroupBy(tx => tx.Instrument))
                    {
                        foreach (var accountGroup in instrumentGrouping.GroupBy(tx => tx.Trade.AccountID))
                        {
                            AssignmentPositionCandidate candidate = null;
                            // Running total of assigned shares; zero means no position is open, so
                            // the next trade starts a new candidate.
                            decimal sum = 0m;
                            foreach (var trade in accountGroup.Where(tx => tx.SharesAvailable != 0m))
                            {
                                if (!assignedIds.Contains(trade.ID))
                                {
                                    AccountExt account = this._accountService.Load(accountGroup.Key);
                                    if (sum == 0)
                                    {
                                        // A candidate is only replaced when sum is back to zero,
                                        // so the one added here is always closed.
                                        if (candidate != null)
                                        {
                                            result.Add(candidate);
                                        }

                                        candidate = new AssignmentPositionCandidate()
                                        {
                                            Instrument = instrumentGrouping.Key,
                                            Tag = tag,
                                            Account = account
                                        };
                                        candidate.Trades.Add(trade);
                                        // The opening trade's sign sets the direction: positive
                                        // shares mean long, negative shares mean short.
                                        if (trade.SharesAvailable > 0)
                                        {
                                            candidate.Direction = PositionDirection.Long;
                                        }
                                        else
                                        {
                                            candidate.Direction = PositionDirection.Short;
                                        }
                                    }
                                    else
                                    {
                                        candidate.Trades.Add(trade);
                                        
                                        // Clamps a trade that would carry the total past zero so
                                        // that it only closes the position. Example: a long
                                        // candidate with sum 100 meets a trade of -150, which gets
                                        // AssignedShares -100, and sum becomes 0. The trade is
                                        // still marked assigned, so its remaining 50 shares are
                                        // not used again in this run.
                                        if ((candidate.Direction == PositionDirection.Long && sum + trade.SharesAvailable < 0m) ||
                                            (candidate.Direction == PositionDirection.Short && sum + trade.SharesAvailable > 0m))
                                        {
                                            trade.AssignedShares = -1 * sum;
                                        }
                                    }

                                    assignedIds.Add(trade.ID);
                                    sum += trade.AssignedShares;
                                }
                            }

                            if (candidate != null && sum == 0m)
                            {
                                result.Add(candidate);
                            }
                        }
                    }
                }
            }

            return result.ToArray();
        }

        public void Assign(AssignmentPositionCandidate[] candidates)
        {
            foreach (var candidate in candidates)
            {
                // Candidates are built in date order, so the first trade is the earliest and dates
                // the new split position.
                var position = this._splitService.CreateSplitPosition(candidate.Instrument.ID, candidate.Account.ID, candidate.Trades.First().Date);

                foreach (var trade in candidate.Trades)
                {
                    this._splitService.AssignTradeToSplitPosition(position, trade.Trade, trade.AssignedShares);
                }
            }

            // Repartitioning runs only after every candidate is stored, and once per distinct
            // account rather than once per candidate.
            foreach (var acc in candidates.Select(tx => tx.Account).Distinct())
            {
                this._positionAssignment.RepartitionPositionsAllByAccount(acc, true);
            }
        }
    }
}
