// A report and the capital gains of closed positions, computed by the framework's services as the container joins
// them, over positions that position assignment built from trades.
using System;
using System.Linq;
using Autofac;
using PriraTor.Calculations;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Tax;
using Xunit;

namespace PriraTor.Tests.Framework
{
    /// <summary>
    /// Every test in this class shares one JournalFixture, so each test creates its accounts and
    /// instruments under its own ticker to keep their trades, positions and equity apart.
    /// </summary>
    public class ReportAndTaxTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _journal;

        public ReportAndTaxTests(JournalFixture journal)
        {
            _journal = journal;
        }

        // Three round trips: +100, -200 and +300.
        private PositionExt[] ClosedPositions(string ticker)
        {
            var c = _journal.Container;
            // The account and instrument are both named after the ticker, so each caller must pass
            // a ticker no other test uses, or its trades would join another test's positions.
            var account = c.Resolve<IAccountDatabaseService>().Create(ticker, "", ticker, "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = c.Resolve<IInstrumentDatabaseService>().Create(ticker, ticker, ticker, "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var trades = c.Resolve<ITradeDatabaseService>();
            // Buys fall on 1, 8 and 15 March 2021 and each sale one day later: 100 × (11 − 10) =
            // 100, 100 × (18 − 20) = −200, 100 × (33 − 30) = 300.
            var day = new DateTime(2021, 3, 1);
            foreach (var (buy, sell) in new[] { (10m, 11m), (20m, 18m), (30m, 33m) })
            {
                // The trade key is the ticker plus the day of the month, with "s" for the sale, so
                // all six keys differ within one ticker.
                trades.Create(100, buy, day, ticker + day.Day, 0, "", instrument, 0, account, 1);
                trades.Create(-100, sell, day.AddDays(1), ticker + day.Day + "s", 0, "", instrument, 0, account, 1);
                day = day.AddDays(7);
            }
            // Positions exist only after repartitioning, so it runs once all six trades are
            // written and before the positions are read.
            c.Resolve<IPositionAssignmentService>().RepartitionPositionsAllByAccount(account, true);
            // Ordering by StartDate puts the +100 trip first, which other tests rely on when they
            // take element 0.
            return c.Resolve<IPositionDatabaseService>().GetByInstrumentID(instrument.ID).OrderBy(p => p.StartDate).ToArray();
        }

        [Fact]
        public void PerformanceFiguresOfClosedPositions()
        {
            var positions = ClosedPositions("PERF");
            // Empty equity and cash lists isolate the figures to the positions themselves; the
            // range covers all of 2021.
            var result = _journal.Container.Resolve<IPerformanceMetricsEngine>().Calculate(positions, new IEquity[0], new CashTransactionExt[0],
                null, new DateTime(2021, 1, 1), new DateTime(2021, 12, 31), true);

            // 100 − 200 + 300 = 200.
            Assert.Equal(200m, result.PositionSummary.RealizedProfit);
            Assert.Equal(200m, result.PositionSummary.RealizedNetProfit);
            // No equity was recorded, so there is nothing to relate the profit to.
            Assert.Null(result.PositionSummary.RealizedProfitPercentage);
        }

        [Fact]
        public void TheCumulativeSeriesInPipsCountsAPositionsOffsetInPips()
        {
            var c = _journal.Container;
            var account = c.Resolve<IAccountDatabaseService>().Create("PIPS", "", "PIPS", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            // A tick of 0.05 makes the pip cost of 100 shares 5.
            var instrument = c.Resolve<IInstrumentDatabaseService>().Create("PIPS", "PIPS", "PIPS", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.05m);
            var trades = c.Resolve<ITradeDatabaseService>();
            trades.Create(100, 10, new DateTime(2021, 4, 5), "pips1", 0, "", instrument, 0, account, 1);
            trades.Create(-100, 11, new DateTime(2021, 4, 6), "pips2", 0, "", instrument, 0, account, 1);
            c.Resolve<IPositionAssignmentService>().RepartitionPositionsAllByAccount(account, true);
            var position = c.Resolve<IPositionDatabaseService>().GetByInstrumentID(instrument.ID).Single();
            // The offset is set only on this in-memory position, which is the object passed to the
            // series below.
            position.OffsetInBase = 10;

            var series = c.Resolve<IPnLCumulative>().CreateTradeNumberSeries(new[] { position }, false, true, true, null);

            // The profit of 100 and the offset of 10, each over the pip cost of 5.
            Assert.Equal(22m, series.Sum(p => p.Value));
        }

        [Fact]
        public void APortfolioWhoseEquityIsZeroKeepsTheStoredEquityRatio()
        {
            // Half of a position booked on a portfolio whose equity stands at 0, as the pivot report shows it.
            var c = _journal.Container;
            // Element 0 is the first round trip, bought 1 March with a profit of 100.
            var position = ClosedPositions("ZEQ")[0];
            var accounts = c.Resolve<IAccountDatabaseService>();
            var portfolio = accounts.Create("ZEQ Portfolio", "", "ZEQP", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            // The Virtual flag is persisted through Update before any position is booked onto the
            // portfolio.
            portfolio.Virtual = true;
            accounts.Update(portfolio);
            // Books half of the position's opening trade onto the portfolio.
            accounts.CreateVirtualPosition(position.OpenTradeID, portfolio.ID, 0.5m);
            c.Resolve<IEquityDatabaseService>().Create(new DateTime(2021, 1, 4), 0, portfolio.ID);

            var view = c.Resolve<PriraTor.View.IViewFactory>().CreatePositionView(new[] { position }, new DateTime(2021, 12, 31), false, portfolio.ID).Single();
            // With an equity of 0 there is nothing to divide by, so the view has to show the ratio
            // the position already carries.
            Assert.Equal(position.NetPLToEquity, view.NetPLToEquity);
        }

        [Fact]
        public void AnAccountWithPositionsButNoEquityIsLeftOutOfTheEquityResults()
        {
            var positions = ClosedPositions("NOEQ");
            var c = _journal.Container;
            // NOEQ holds all the positions but gets no equity; only NOEQ2 gets an equity row.
            var other = c.Resolve<IAccountDatabaseService>().Create("NOEQ2", "", "NOEQ2", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var equity = c.Resolve<IEquityDatabaseService>().Create(new DateTime(2021, 3, 1), 10000, other.ID);

            var result = c.Resolve<IPerformanceMetricsEngine>().Calculate(positions, new[] { equity }, new CashTransactionExt[0],
                null, new DateTime(2021, 1, 1), new DateTime(2021, 12, 31), true);

            // NOEQ, with positions but no equity, does not appear among the keys.
            Assert.Equal(new[] { "NOEQ2" }, result.EquityResult.Keys);
        }

        [Fact]
        public void ADepositMadeAfterTheFirstEquityIsCounted()
        {
            var c = _journal.Container;
            var account = c.Resolve<IAccountDatabaseService>().Create("DEPA", "", "DEPA", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var equity = c.Resolve<IEquityDatabaseService>().Create(new DateTime(2021, 3, 1), 10000, account.ID);
            // The deposit falls one day after the 1 March equity, so it counts in full.
            var deposit = c.Resolve<ICashTransactionDatabaseService>().Create(new DateTime(2021, 3, 2), 10000, CashTransactionType.Deposit, account.ID, "", "USD", null, false, 1, "depa1");

            Assert.Equal(10000m, c.Resolve<IPerformanceMetricsEngine>().GetDeposits(new[] { deposit }, equity));
        }

        [Fact]
        public void TheTimeWeightedReturnLeavesOutTheDeposits()
        {
            var c = _journal.Container;
            var account = c.Resolve<IAccountDatabaseService>().Create("TWR", "", "TWR", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var equities = c.Resolve<IEquityDatabaseService>();
            var cash = c.Resolve<ICashTransactionDatabaseService>();
            // Worked through: 100 → 110 is +10 %; 110 → 160 less the deposit of 50 on 20 March is
            // 110 → 110, 0 %; 1.10 × 1.00 − 1 = 0.1. The deposit of 1 February precedes the first
            // equity and does not enter.
            var equity = new[]
            {
                equities.Create(new DateTime(2021, 3, 1), 100, account.ID),
                equities.Create(new DateTime(2021, 3, 10), 110, account.ID),
                equities.Create(new DateTime(2021, 3, 20), 160, account.ID)
            };
            // One deposit before the first equity, one of 50 on the day of the last.
            var deposits = new ICashTransaction[]
            {
                cash.Create(new DateTime(2021, 2, 1), 50, CashTransactionType.Deposit, account.ID, "", "USD", null, false, 1, "twr1"),
                cash.Create(new DateTime(2021, 3, 20), 50, CashTransactionType.Deposit, account.ID, "", "USD", null, false, 1, "twr2")
            };

            Assert.Equal(0.1m, new TimeWeightedRateOfReturn(equity, deposits).Calculate());
        }

        [Fact]
        public void AWashSaleMovesTheLossToTheReplacementLot()
        {
            var positions = ClosedPositions("WASH");
            var service = _journal.Container.Resolve<ICapitalGainGeneratorService>();
            // Ordering by acquisition date gives the lots of 1, 8 and 15 March in that order.
            var gains = service.CalculateForPositions(new ShortTermOnly(), positions, new DateTime(2021, 1, 1), new DateTime(2021, 12, 31))
                .OrderBy(g => g.DateAcquired).ToArray();

            // The loss of 200 (bought 8 March) is bought back within 30 days (15 March).
            service.WashSaleAdjustment(gains);

            // The −200 of the 8 March lot moves onto the 15 March lot: 300 − 200 = 100, leaving 0
            // on the washed lot.
            Assert.Equal(new[] { 100m, 0m, 100m }, gains.Select(g => g.GainOrLoss));
        }

        [Fact]
        public void CapitalGainsOfClosedPositions()
        {
            var positions = ClosedPositions("TAX");
            var gains = _journal.Container.Resolve<ICapitalGainGeneratorService>()
                .CalculateForPositions(new ShortTermOnly(), positions, new DateTime(2021, 1, 1), new DateTime(2021, 12, 31)).ToArray();

            Assert.Equal(new[] { 100m, -200m, 300m }, gains.OrderBy(g => g.DateAcquired).Select(g => g.GainOrLoss));
            // The first lot's cost is 100 shares × 10 = 1000.
            Assert.Equal(1000m, gains.OrderBy(g => g.DateAcquired).First().CostBasis);
        }

        [Fact]
        public void CapitalGainsOpenedOnEitherBoundaryOfTheRangeAreKept()
        {
            var positions = ClosedPositions("EDGE");
            var gains = _journal.Container.Resolve<ICapitalGainGeneratorService>()
                .CalculateForPositions(new ShortTermOnly(), positions, positions.First().StartDate, positions.Last().StartDate);

            Assert.Equal(new[] { 100m, -200m, 300m }, gains.OrderBy(g => g.DateAcquired).Select(g => g.GainOrLoss));
        }

        /// <summary>
        /// Treats every gain as short-term, applies no time offset and matches lots first in, first
        /// out.
        /// </summary>
        private sealed class ShortTermOnly : ICapitalGainsConfiguration
        {
            public bool LongTerm(DateTime entryDate, DateTime exitDate) { return false; }
            public TimeSpan Offset(DateTime date) { return TimeSpan.Zero; }
            public CalculationMethod Method { get { return CalculationMethod.Fifo; } }
        }
    }
}
