/*
 * Merges one instrument into another and applies stock split events, working through database
 * services and reporting progress and errors in the UI. A merge moves the source instrument's
 * trades and orders, and optionally its price history, to the target. It then reloads the target
 * to reassign positions and deletes the source. A split scales prices, strikes, volumes and share
 * counts dated before the split, both on the split instrument and on other instruments sharing its
 * underlying symbol. It then marks the event as fired and reassigns positions for all instruments.
 */
namespace PriraTor.Framework.ServiceModel
{
    using System;
    using System.Linq;
    using ObjectModel;
    using PriraTor.Common.Feedback;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Framework.DbServices;
    using PriraTor.Framework.ModelExtension;
    using PriraTor.Framework.PositionAssignment;
    using static Common.GlobalVariables;

    public class InstrumentMaintenanceServices : IInstrumentMaintenanceServices
    {
        #region Fields

        private readonly IInstrumentDatabaseService instrumentDatabaseService;
        private readonly IUIFeedbackService uiFeedbackService;
        private readonly ITradeDatabaseService tradeDatabaseService;
        private readonly IPositionAssignmentService positionAssignmentService;
        private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;
        private readonly IOrderDatabaseService orderDatabaseService;
        private readonly ISplitEventDatabaseService splitEventDatabaseService;

        #endregion Fields

        #region Constructors and Destructor

        public InstrumentMaintenanceServices(IInstrumentDatabaseService instrumentDatabaseService, ITradeDatabaseService tradeDatabaseService, IPositionAssignmentService positionAssignmentService, IPriceHistoryDatabaseService priceHistoryDatabaseService, IOrderDatabaseService orderDatabaseService, ISplitEventDatabaseService splitEventDatabaseService, IUIFeedbackService uIFeedbackService)
        {
            this.instrumentDatabaseService = instrumentDatabaseService;
            this.uiFeedbackService = uIFeedbackService;
            this.tradeDatabaseService = tradeDatabaseService;
            this.positionAssignmentService = positionAssignmentService;
            this.priceHistoryDatabaseService = priceHistoryDatabaseService;
            this.orderDatabaseService = orderDatabaseService;
            this.splitEventDatabaseService = splitEventDatabaseService;
        }

        #endregion Constructors and Destructor

        #region Methods

        /// <summary>
        /// Moves trades and orders, and optionally price history, from the copy instrument onto the
        /// target, then deletes the copy. Any exception ends the progress and is shown to the user.
        /// </summary>
        public void Merge(long copy, long target, bool copyPriceHistory)
        {
            InstrumentExt instrumentCopy, instrumentTarget;
            try
            {
                // EndProgress is also called in the catch block, so the progress indicator is
                // closed whether the merge succeeds or fails.
                uiFeedbackService.StartProgress();
                instrumentCopy = instrumentDatabaseService.Load(copy);
                instrumentTarget = instrumentDatabaseService.Load(target);

                uiFeedbackService.AddStatusText(string.Format(responses.GetString("IDS_STATUS_UPDATING_TRADES_AND_ORDERS", currentCulture), instrumentCopy.Ticker, instrumentTarget.Ticker), MessageType.Information);

                foreach (var t in instrumentCopy.Trades)
                    tradeDatabaseService.ReplaceInstrumentOfATrade(t, instrumentTarget);
                foreach (var o in instrumentCopy.Orders)
                {
                    o.InstrumentID = instrumentTarget.ID;
                    orderDatabaseService.Update(o);
                }

                if (copyPriceHistory)
                    priceHistoryDatabaseService.CopyPriceHistoryBetweenInstruments(copy, target);

                // The target is reloaded after the moves, so the instance given to repartitioning
                // is read after the trades, orders and price history above were written, not the
                // one loaded at the start.
                instrumentTarget = instrumentDatabaseService.Load(target);
                positionAssignmentService.RepartitionPositions(true, instrumentTarget);

                // The copy is reloaded just before deletion, so the deleted instance is the one
                // read after its trades and orders were reassigned.
                instrumentCopy = instrumentDatabaseService.Load(copy);
                instrumentDatabaseService.Delete(instrumentCopy);

                uiFeedbackService.EndProgress();
            }
            catch (Exception ex)
            {
                uiFeedbackService.EndProgress();
                uiFeedbackService.ShowExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Applies a split to one instrument and its related derivatives, records the event as
        /// fired, and always repartitions every position at the end.
        /// </summary>
        public void Split(ISplitEvent splitEvent)
        {
            try
            {
                // A zero ratio side would divide by zero in AdjustPricesForSplitEvent, so the
                // event is skipped. The finally block still repartitions all positions after this
                // return.
                if (splitEvent.To == decimal.Zero || splitEvent.From == decimal.Zero)
                    return;

                var instrument = instrumentDatabaseService.Load(splitEvent.InstrumentID);

                uiFeedbackService.AddStatusText(string.Format(responses.GetString("IDS_STATUS_HANDLING_SPLIT", currentCulture), instrument.Ticker), MessageType.Information);
                AdjustPricesForSplitEvent(splitEvent, instrument);

                // Instruments sharing the same underlying symbol are adjusted too. The split
                // instrument itself is skipped in the loop so its records are not scaled twice.
                if (!string.IsNullOrWhiteSpace(instrument.UnderlyingSymbol))
                {
                    var derivatives = instrumentDatabaseService.GetUnderlyingsForAnInstrument(instrument.UnderlyingSymbol);
                    for (int i = 0; i < derivatives.Length; i++)
                    {
                        var d = derivatives[i];
                        if (d.ID != instrument.ID)
                            AdjustPricesForSplitEvent(splitEvent, d);
                    }
                }

                uiFeedbackService.AddStatusText(string.Format(responses.GetString("IDS_STATUS_UPDATED_INSTRUMENT", currentCulture), instrument.Ticker), MessageType.Information);

                // Fired is set and stored only after every adjustment succeeds. An exception
                // earlier leaves the stored event unmarked.
                splitEvent.Fired = true;
                splitEventDatabaseService.Update(splitEvent);
            }
            catch (Exception ex)
            {
                uiFeedbackService.ShowExceptionMessage(ex);
            }
            finally
            {
                // Runs on success, on the early zero-ratio return and after an exception.
                positionAssignmentService.RepartitionPositionsAll(true);
            }
        }

        /// <summary>
        /// Scales every record dated strictly before the split date by the ratio From/To. Prices
        /// are multiplied by it and quantities by its inverse, and each record is saved as it is
        /// changed. Records on or after the split date are left unchanged. For a 2-for-1 split
        /// (From 1, To 2), a trade of 10 shares at 100 becomes 20 shares at 50, keeping the value
        /// at 1000.
        /// </summary>
        private void AdjustPricesForSplitEvent(ISplitEvent e, InstrumentExt t)
        {
            // Only options and expectations carry a strike that needs scaling, for example a
            // strike of 40 becomes 20 in a 2-for-1 split.
            if (t.Type == InstrumentType.CallOption || t.Type == InstrumentType.PutOption || t.Type == InstrumentType.Expectation)
            {
                t.Strike = t.Strike * e.From / e.To;
                instrumentDatabaseService.Update(t);
            }

            foreach (var trade in t.Trades.Where(z => z.Date < e.Date))
            {
                trade.Price = trade.Price * e.From / e.To;
                trade.Shares = trade.Shares * e.To / e.From;
                tradeDatabaseService.Update(trade);
            }
            foreach (var pricebar in t.PriceHistory.Where(z => z.Date < e.Date))
            {
                pricebar.Close = pricebar.Close * e.From / e.To;
                pricebar.Open = pricebar.Open * e.From / e.To;
                pricebar.Max = pricebar.Max * e.From / e.To;
                pricebar.Min = pricebar.Min * e.From / e.To;
                // Volume is scaled like share counts, so 1000 becomes 2000 in a 2-for-1 split.
                pricebar.Volume = pricebar.Volume * e.To / e.From;
                priceHistoryDatabaseService.Update(pricebar);
            }
            // Orders get only their price scaled here. No quantity is changed for them.
            foreach (var order in t.Orders.Where(z => z.Date < e.Date))
            {
                order.Price = order.Price * e.From / e.To;
                orderDatabaseService.Update(order);
            }
        }

        #endregion Methods
    }
}
