/*
 * Runs a background consistency pass that deletes positions with no position trades and looks for
 * visible trades no position trade references. If either is found, all positions are repartitioned
 * through the assignment service. Status text goes to the UI feedback service, and a faulted run
 * reports its exception there.
 */
using System.Linq;
using System.Threading.Tasks;
using PriraTor.Common.Feedback;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.PositionAssignment;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.ServiceModel
{
    public class DatabaseConsistencyChecker : IDatabaseConsistencyChecker
    {
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly IPositionDatabaseService _positionDatabaseService;
        private readonly IUIFeedbackService _feedbackService;
        private readonly IPositionAssignmentService _positionAssignmentService;

        public DatabaseConsistencyChecker(ITradeDatabaseService tptctx,
                                          IPositionDatabaseService positionDatabaseService,
                                          IUIFeedbackService feedback,
                                          IPositionAssignmentService positionAssignmentService)
        {
            _tradeDatabaseService = tptctx;
            _feedbackService = feedback;
            _positionDatabaseService = positionDatabaseService;
            _positionAssignmentService = positionAssignmentService;
        }

        public void Run()
        {
            // Returns without waiting; the continuation fires only when Work throws.
            Task.Factory.StartNew(Work)
                .ContinueWith(Exception, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void Work()
        {
            _feedbackService.AddStatusText("Checking database consistency...", MessageType.Progress);

            bool changes = false;
            foreach (var position in _positionDatabaseService.GetAll())
            {
                var ptrades = _tradeDatabaseService.GetPTradesByPositionID(position.ID);
                if (!ptrades.Any())
                {
                    _positionDatabaseService.Delete(position);
                    changes = true;
                }
            }

            // Set of trade IDs that have at least one position trade, so each check below is a
            // hash lookup.
            var ptrades2 = new System.Collections.Generic.HashSet<long>(_tradeDatabaseService.GetAllPTrades().GroupBy(e => e.TradeID).Select(e => e.Key));
            
            // Hidden trades are skipped, so they never trigger repartitioning.
            foreach (var trade in _tradeDatabaseService.GetAll().Where(e => !e.Hidden))
            {
                if (!ptrades2.Contains(trade.ID))
                    changes = true;
            }

            // Runs only after a deletion or after finding an unreferenced visible trade.
            if (changes)
                _positionAssignmentService.RepartitionPositionsAll(true);

            _feedbackService.AddStatusText("Consistency check finished!", MessageType.Info);
        }

        private void Exception(Task e)
        {
            _feedbackService.ShowExceptionMessage(e.Exception);
        }
    }
}
