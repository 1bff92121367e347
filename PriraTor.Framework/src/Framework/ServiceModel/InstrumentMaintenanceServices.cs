/*
 * Performs two maintenance operations on stored instruments, reporting progress and errors through
 * the feedback service. Merge reassigns every trade and order of one instrument to another and can
 * also copy its price history. It then repartitions the target's positions from a fresh load and
 * deletes the source. Split rescales prices, quantities and strikes dated before the split, for
 * the instrument and for every other instrument sharing its underlying symbol. It then marks the
 * event as fired, and always ends by repartitioning all positions.
 */
using System;
using System.Linq;
using DbPriceHistory = PriraTor.Database.Extensibility.Model.IDbPriceHistory;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.ServiceModel
{
    /// <summary>
    /// Keeps no state beyond the injected services, so separate calls share only what the database
    /// holds.
    /// </summary>
    public class InstrumentMaintenanceServices : IInstrumentMaintenanceServices
    {
        private readonly IInstrumentDatabaseService instrumentDatabaseService;
        private readonly IUIFeedbackService uiFeedbackService;
        private readonly ITradeDatabaseService tradeDatabaseService;
        private readonly IPositionAssignmentService positionAssignmentService;
        private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;
        private readonly IOrderDatabaseService orderDatabaseService;
        private readonly ISplitEventDatabaseService splitEventDatabaseService;

        public InstrumentMaintenanceServices(
            IInstrumentDatabaseService instrumentDatabaseService,
            ITradeDatabaseService tradeDatabaseService,
            IPositionAssignmentService positionAssignmentService,
            IPriceHistoryDatabaseService priceHistoryDatabaseService,
            IOrderDatabaseService orderDatabaseService,
            ISplitEventDatabaseService splitEventDatabaseService,
            IUIFeedbackService uiFeedbackService)
        {
            this.instrumentDatabaseService = instrumentDatabaseService;
            this.uiFeedbackService = uiFeedbackService;
            this.tradeDatabaseService = tradeDatabaseService;
            this.positionAssignmentService = positionAssignmentService;
            this.priceHistoryDatabaseService = priceHistoryDatabaseService;
            this.orderDatabaseService = orderDatabaseService;
            this.splitEventDatabaseService = splitEventDatabaseService;
        }

        /// <summary>
        /// copy and target are instrument IDs; copy is the source, which is deleted at the end. Any
        /// exception from loading to deletion is shown through the feedback service instead of
        /// reaching the caller.
        /// </summary>
        public void Merge(long copy, long target, bool copyPriceHistory)
        {
            try
            {
                uiFeedbackService.StartProgress();
                InstrumentExt copyInstrument = instrumentDatabaseService.Load(copy);
                InstrumentExt targetInstrument = instrumentDatabaseService.Load(target);
                uiFeedbackService.AddStatusText($"Merging {copyInstrument.Ticker} into {targetInstrument.Ticker} ...", MessageType.Info);
                foreach (TradeExt trade in copyInstrument.Trades)
                {
                    // Each trade is moved to the target through the trade service, one write per
                    // trade.
                    tradeDatabaseService.ReplaceInstrumentOfATrade(trade, targetInstrument);
                }

                foreach (IOrder order in copyInstrument.Orders)
                {
                    // Orders are reassigned by setting the target's ID and are saved one at a
                    // time.
                    order.InstrumentID = targetInstrument.ID;
                    orderDatabaseService.Update(order);
                }

                if (copyPriceHistory)
                {
                    priceHistoryDatabaseService.CopyPriceHistoryBetweenInstruments(copy, target);
                }

                // Reload both instruments
                targetInstrument = instrumentDatabaseService.Load(target);
                // Repartitioning runs on the freshly loaded target, so it works from the trades as
                // stored after the moves.
                positionAssignmentService.RepartitionPositions(true, targetInstrument);

                // The source is loaded again just before deletion, so the deleted instance
                // reflects its state after its trades and orders were moved away.
                copyInstrument = instrumentDatabaseService.Load(copy);
                instrumentDatabaseService.Delete(copyInstrument);
                uiFeedbackService.EndProgress();
            }
            catch (Exception ex)
            {
                uiFeedbackService.EndProgress();
                uiFeedbackService.ShowExceptionMessage(ex);
            }
        }

        public void Split(ISplitEvent splitEvent)
        {
            try
            {
                // A zero in either ratio term would make the divisions below throw, so such an
                // event is ignored and not marked fired, yet the finally block still repartitions
                // all positions.
                if (splitEvent.To == decimal.Zero || splitEvent.From == decimal.Zero)
                {
                    return; // If one of the numbers is 0 it is not a valid split info
                }

                InstrumentExt instrument = instrumentDatabaseService.Load(splitEvent.InstrumentID);
                uiFeedbackService.AddStatusText($"Splitting {instrument.Ticker} ...", MessageType.Info);
                SplitForOneInstrument(splitEvent, instrument);

                // try to find underlyings with same underlying symbol
                // don't base it on underlying type as it might have been changed by mistake
                if (!string.IsNullOrWhiteSpace(instrument.UnderlyingSymbol))
                {
                    InstrumentExt[] underlyings = instrumentDatabaseService.GetUnderlyingsForAnInstrument(instrument.UnderlyingSymbol);
                    for (int i = 0; i < underlyings.Length; i++)
                    {
                        InstrumentExt underlyingInstrument = underlyings[i];
                        // The original instrument is skipped by ID because it was already split
                        // above, and scaling it again would apply the ratio twice.
                        if (underlyingInstrument.ID != instrument.ID)
                        {
                            SplitForOneInstrument(splitEvent, underlyingInstrument);
                        }
                    }
                }

                uiFeedbackService.AddStatusText($"Splitting {instrument.Ticker} done", MessageType.Info);
                // Fired is set only after every matching instrument has been rescaled, so an
                // exception earlier leaves the event unfired.
                splitEvent.Fired = true;
                splitEventDatabaseService.Update(splitEvent); // write back that the split was fired
            }
            catch (Exception ex)
            {
                uiFeedbackService.ShowExceptionMessage(ex);
            }
            finally
            {
                // Runs on success, on the early return and after an exception, so positions are
                // rebuilt from whatever trade data was saved.
                positionAssignmentService.RepartitionPositionsAll(true);
            }
        }

        private void SplitForOneInstrument(ISplitEvent e, InstrumentExt t)
        {
            // Only these three types get their strike rescaled, and the instrument record is saved
            // only in that case.
            if (t.Type == InstrumentType.Option || t.Type == InstrumentType.Warrant || t.Type == InstrumentType.Certificate)
            {
                t.Strike = t.Strike * e.From / e.To; // need to convert the strike as well
                instrumentDatabaseService.Update(t);
            }

            // Trades
            foreach (TradeExt trade in t.Trades.Where(x => x.Date < e.Date))
            {
                //new Price = old Price * split.From/split.To
                trade.Price = trade.Price * e.From / e.To;
                // Shares scale by the inverse ratio, so the trade value is unchanged: with From 1
                // and To 2, a price of 100 becomes 50 and 10 shares become 20, still 1000 in
                // total.
                trade.Shares = trade.Shares * e.To / e.From;
                // Only trades dated strictly before the split date are rescaled and saved; trades
                // on that date keep their values.
                tradeDatabaseService.Update(trade);
            }

            // PriceHistory - today we don't have a quote here so there is no need to split us
            foreach (DbPriceHistory priceHistory in t.PriceHistory
                                                        .Where(x => ((ILastPrice)x).Date < e.Date))
            {
                // Open, Max, Min and Close use the same ratio as trade prices, so with From 1 and
                // To 2 a close of 80 becomes 40.
                priceHistory.Close = priceHistory.Close * e.From / e.To;
                priceHistory.Open = priceHistory.Open * e.From / e.To;
                priceHistory.Max = priceHistory.Max * e.From / e.To;
                priceHistory.Min = priceHistory.Min * e.From / e.To;
                // Volume uses the inverse ratio, so in that example 1000 becomes 2000.
                priceHistory.Volume = priceHistory.Volume * e.To / e.From;
                priceHistoryDatabaseService.Update(priceHistory);
            }
            // Orders
            foreach (IOrder order in t.Orders.Where(x => x.Date < e.Date))
            {
                // Order prices dated before the split use the same From/To ratio as trade prices.
                order.Price = order.Price * e.From / e.To;
                orderDatabaseService.Update(order);
            }
        }
    }
}
