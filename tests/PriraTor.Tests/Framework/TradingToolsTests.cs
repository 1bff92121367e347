// The jobs of the trading tools whose rule lives in the framework, over a journal joined as the program joins it: Split
// instruments (MainForm's split worker: the split event, then the instrument maintenance's Split), Close expired options
// (what ExpiredOptionsForm lists and closes), the position sizer's size, and P/L converted into the base currency.
using System;
using System.Linq;
using Autofac;
using PriraTor.Calculation;
using PriraTor.Calculations;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using Xunit;

namespace PriraTor.Tests.Framework
{
    /// <summary>
    /// One container is shared by all tests in the class, so each test uses its own account and
    /// ticker names.
    /// </summary>
    public class TradingToolsTests : IClassFixture<JournalFixture>
    {
        private readonly IContainer _c;

        public TradingToolsTests(JournalFixture journal)
        {
            _c = journal.Container;
        }

        /// <summary>
        /// Every test account is in USD with FIFO forex sorting.
        /// </summary>
        private AccountExt Account(string name)
            => _c.Resolve<IAccountDatabaseService>().Create(name, "", name, "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");

        /// <summary>
        /// Only currency, type and expiry vary; the option type stays None even for an option, and
        /// the tick is 0.01.
        /// </summary>
        private InstrumentExt Instrument(string ticker, string currency = "USD", InstrumentType type = InstrumentType.Stock, DateTime? expiry = null)
            => _c.Resolve<IInstrumentDatabaseService>().Create(ticker, ticker, ticker, currency, type, 1, expiry, OptionType.None, 0, null, 0, "", 0.01m);

        [Fact]
        public void ASplitScalesTheTradesBeforeItsDate()
        {
            var instrument = Instrument("SPLT");
            var trades = _c.Resolve<ITradeDatabaseService>();
            // The trade of 4 January precedes the split of 15 January, so the split applies to it.
            trades.Create(100, 10, new DateTime(2021, 1, 4), "sp1", 0, "", instrument, 0, Account("SPLT"), 1);
            var split = _c.Resolve<ISplitEventDatabaseService>().CreateSplitEvent(instrument.ID, new DateTime(2021, 1, 15), 1, 2);
            _c.Resolve<IInstrumentMaintenanceServices>().Split(split);

            var trade = trades.GetByInstrumentID(instrument.ID).Single();
            // The 100 shares at 10 become 200 at 5; the trade's value of 1000 is unchanged.
            Assert.Equal(200m, trade.Shares);
            Assert.Equal(5m, trade.Price);
        }

        [Fact]
        public void AnExpiredOptionIsListedAndClosedAtItsExpiry()
        {
            var account = Account("EXPO");
            // The option expires 19 March 2021, the date the closing trade must carry.
            var option = Instrument("EXPO C50", type: InstrumentType.Option, expiry: new DateTime(2021, 3, 19));
            _c.Resolve<ITradeDatabaseService>().Create(2, 1.5m, new DateTime(2021, 1, 4), "eo1", 0, "", option, 0, account, 1);
            // Repartitioning builds the open position from the single buy of 2 contracts.
            _c.Resolve<IPositionAssignmentService>().RepartitionPositionsAllByAccount(account, true);

            var service = _c.Resolve<ICloseExpiredOptions>();
            // Single holds because no other test in this class creates an option.
            var row = Assert.Single(service.GetExpiredOptions());
            service.Close(new[] { row });

            // The closing trade is the only one with negative shares; it sells the 2 contracts
            // bought.
            var close = _c.Resolve<ITradeDatabaseService>().GetByInstrumentID(option.ID).Single(t => t.Shares < 0);
            Assert.Equal(-2m, close.Shares);
            Assert.Equal(new DateTime(2021, 3, 19), close.Date);
            Assert.True(_c.Resolve<IPositionDatabaseService>().GetByInstrumentID(option.ID).Single().IsClosed);
        }

        [Fact]
        public void ThePositionSizerSizesFromTheEquityAndThePercentRisked()
        {
            var account = Account("SIZE");
            var instrument = Instrument("SIZE");
            _c.Resolve<IEquityDatabaseService>().Create(new DateTime(2021, 1, 4), 10000, account.ID);
            // A bar closing at 50 on the equity's date gives the sizer its entry price.
            _c.Resolve<IPriceHistoryDatabaseService>().Add(instrument, new DateTime(2021, 1, 4), BarSize.OneDay, 50, 50, 50, 50, 0);

            var sizer = new PositionSizer(_c.Resolve<IEquityDatabaseService>(), _c.Resolve<IPriceHistoryDatabaseService>(), _c.Resolve<IInstrumentDatabaseService>());
            sizer.AccountId = account.ID;
            sizer.Direction = PositionDirection.Long;
            sizer.InstrumentId = instrument.ID;
            sizer.SizingMethod = PositionSizerTypes.PercentRisk;
            sizer.MaxRiskPercent = 1;

            // 1 % of 10000 is 100; the default stop 1 % under 50 risks 0.50 a share.
            Assert.Equal(49.5m, sizer.Stop);
            // 100 of risk / 0.50 a share = 200 shares.
            Assert.Equal(200m, sizer.ShareSize);
        }

        [Fact]
        public void ThePositionSizerResizesWhenTheDirectionIsChosenLast()
        {
            var account = Account("SIZD");
            var instrument = Instrument("SIZD");
            _c.Resolve<IEquityDatabaseService>().Create(new DateTime(2021, 1, 4), 10000, account.ID);
            _c.Resolve<IPriceHistoryDatabaseService>().Add(instrument, new DateTime(2021, 1, 4), BarSize.OneDay, 50, 50, 50, 50, 0);

            var sizer = new PositionSizer(_c.Resolve<IEquityDatabaseService>(), _c.Resolve<IPriceHistoryDatabaseService>(), _c.Resolve<IInstrumentDatabaseService>());
            sizer.AccountId = account.ID;
            sizer.InstrumentId = instrument.ID;
            sizer.SizingMethod = PositionSizerTypes.PercentRisk;
            sizer.MaxRiskPercent = 1;
            // Setting the direction last must still trigger a resize, giving the same 200 shares
            // as the previous test.
            sizer.Direction = PositionDirection.Long;

            Assert.Equal(200m, sizer.ShareSize);
        }

        [Fact]
        public void ThePositionSizerResizesWhenTheEquityChanges()
        {
            var account = Account("SIZQ");
            var instrument = Instrument("SIZQ");
            var equities = _c.Resolve<IEquityDatabaseService>();
            equities.Create(new DateTime(2021, 1, 4), 10000, account.ID);
            _c.Resolve<IPriceHistoryDatabaseService>().Add(instrument, new DateTime(2021, 1, 4), BarSize.OneDay, 50, 50, 50, 50, 0);

            var sizer = new PositionSizer(equities, _c.Resolve<IPriceHistoryDatabaseService>(), _c.Resolve<IInstrumentDatabaseService>());
            sizer.AccountId = account.ID;
            sizer.InstrumentId = instrument.ID;
            sizer.Direction = PositionDirection.Long;
            sizer.SizingMethod = PositionSizerTypes.PercentRisk;
            sizer.MaxRiskPercent = 1;

            // The newer equity of 20000 reaches the sizer only through the explicit LoadEquity
            // call.
            equities.Create(new DateTime(2021, 1, 5), 20000, account.ID);
            sizer.LoadEquity();

            // 1 % of 20000 = 200, and 200 / 0.50 = 400 shares.
            Assert.Equal(200m, sizer.MaxRisk);
            Assert.Equal(400m, sizer.ShareSize);
        }

        [Fact]
        public void TheProfitOfATradeInAnotherCurrencyIsConvertedAtTheStoredRate()
        {
            var account = Account("EURP");
            // The EUR rate of 1.2 is dated before both trades, so it applies to them.
            _c.Resolve<ICurrencyRateDatabaseService>().Create(new DateTime(2021, 1, 1), "EUR", account.ID, 1.2m);

            var instrument = Instrument("EURP", "EUR");
            var trades = _c.Resolve<ITradeDatabaseService>();
            trades.Create(100, 10, new DateTime(2021, 1, 4), "eu1", 0, "", instrument, 0, account, 1);
            trades.Create(-100, 12, new DateTime(2021, 2, 1), "eu2", 0, "", instrument, 0, account, 1);
            _c.Resolve<IPositionAssignmentService>().RepartitionPositionsAllByAccount(account, true);

            var position = _c.Resolve<IPositionDatabaseService>().GetByInstrumentID(instrument.ID).Single();

            // 100 × (12 − 10) = 200 in EUR, and 200 × 1.2 = 240 in the account's USD.
            Assert.Equal(200m, position.Profit);
            Assert.Equal(240m, position.ProfitInBase);
        }
    }
}
