/*
 * Checks positions and trades in the background and rebuilds all positions when they don't match.
 * Run starts the work on a task and returns at once. If the work throws, the error goes to the
 * feedback service. The work deletes positions that have no position-trade links. It also looks
 * for visible trades that have no link at all. If either case turns up, one full repartition runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriraTor.Common.Feedback;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.PositionAssignment;

namespace PriraTor.Framework.ServiceModel
{
	public class DatabaseConsistencyChecker : IDatabaseConsistencyChecker
	{
		private readonly ITradeDatabaseService tradeDatabaseService;

		private readonly IPositionDatabaseService positionDatabaseService;
		private readonly IUIFeedbackService feedback;
		private readonly IPositionAssignmentService positionAssignmentService;

		public DatabaseConsistencyChecker(ITradeDatabaseService tradeDatabaseService, IPositionDatabaseService positionDatabaseService,
			IUIFeedbackService feedback, IPositionAssignmentService positionAssignmentService)
		{
			this.tradeDatabaseService = tradeDatabaseService;
			this.feedback = feedback;
			this.positionDatabaseService = positionDatabaseService;
			this.positionAssignmentService = positionAssignmentService;
		}

		public void Run()
		{
			Task.Factory.StartNew(this.DoWork)
				.ContinueWith(t => this.feedback.ShowExceptionMessage(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
		}

		private void DoWork()
		{
			this.feedback.AddStatusText("Checking database consistency...", MessageType.Progress);
			var recalculated = false;

			foreach (var pos in this.positionDatabaseService.GetAll())
			{
				// A position with at least one position-trade link is kept; an empty one is
				// deleted and forces a rebuild.
				if (this.tradeDatabaseService.GetPTradesByPositionID(pos.ID).Any()) continue;
				this.positionDatabaseService.Delete(pos);
				recalculated = true;
			}
			// Collects each trade ID that appears in any position-trade link once, for the lookups
			// below.
			var existingTradeIDs = new HashSet<long>(this.tradeDatabaseService.GetAllPTrades().GroupBy(tpt => tpt.TradeID).Select(g => g.Key));
			// Hidden trades are skipped, so an unlinked hidden trade never triggers a rebuild.
			foreach (var t in this.tradeDatabaseService.GetAll().Where(t => !t.Hidden))
			{
				if (!existingTradeIDs.Contains(t.ID))
				{
					recalculated = true;
				}
			}

			if (recalculated)
			{
				// Runs at most once per check, however many positions were deleted or trades found
				// unlinked.
				this.positionAssignmentService.RepartitionPositionsAll(true);
			}
			this.feedback.AddStatusText("Consistency check finished!", MessageType.Info);
		}
	}
}
