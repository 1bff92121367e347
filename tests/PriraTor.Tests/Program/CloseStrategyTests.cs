// The close-position job of the program (ClosePositionDialog): the strategy model writes a closing trade for each row marked Close
// and repartitions the account, over a journal joined as the framework tests join it.
using System;
using System.Linq;
using Autofac;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DomainControls.AddNewStrategy;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.PositionAssignment;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Program
{
    public class CloseStrategyTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _journal;

        public CloseStrategyTests(JournalFixture journal)
        {
            _journal = journal;
        }

        [Fact]
        public void SavingWritesTheRowsMarkedCloseAndClosesThePosition()
        {
            // Each test creates its own account and instrument with distinct tickers, because the
            // fixture's journal is shared by the class.
            var c = _journal.Container;
            var accounts = c.Resolve<IAccountDatabaseService>();
            var instruments = c.Resolve<IInstrumentDatabaseService>();
            var trades = c.Resolve<ITradeDatabaseService>();
            var account = accounts.Create("CLOSE", "", "CLOSE", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = instruments.Create("CLS", "CLS", "CLS", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            // An opening trade of 100 at 10, which the closing row of -100 exactly offsets.
            trades.Create(100, 10, new DateTime(2020, 3, 2), "o1", 0, "", instrument, 0, account, 1);

            // The model starts from the account and instrument IDs, and its Rows hold candidate
            // trades for saving.
            var model = new AddNewStrategyModel(instruments, trades, accounts) { AccountId = account.ID, InstrumentId = instrument.ID };
            model.Rows.Add(new TradeRow { Close = true, Instrument = instrument, Quantity = -100, Price = 15, Commission = 2, TradeDate = new DateTime(2020, 3, 5) });
            // Close is false, so this row is expected not to be written: afterwards only the
            // opening trade and the close remain.
            model.Rows.Add(new TradeRow { Close = false, Instrument = instrument, Quantity = -50, Price = 20, TradeDate = new DateTime(2020, 3, 6) });
            // SaveTrades is static and takes the model with every service it uses, including
            // position assignment and the update service, so writing and repartitioning both
            // happen in this one call.
            AddNewStrategyModel.SaveTrades(model, instruments, trades, c.Resolve<IPositionAssignmentService>(), accounts, c.Resolve<IUpdateService>());

            var written = trades.GetByInstrumentID(instrument.ID).OrderBy(t => t.Date).ToArray();
            Assert.Equal(2, written.Length);
            Assert.Equal(-100m, written[1].Shares);
            // The commission of 2 entered on the row is stored as a cost, -2.
            Assert.Equal(-2m, written[1].Commission);
            var position = Assert.Single(c.Resolve<IPositionDatabaseService>().GetByInstrumentID(instrument.ID));
            // 100 - 100 leaves no shares, so the single position is closed.
            Assert.True(position.IsClosed);
        }

        [Fact]
        public void ARowWithoutInstrumentIsSavedOnANewOptionOfTheUnderlying()
        {
            var c = _journal.Container;
            var accounts = c.Resolve<IAccountDatabaseService>();
            var instruments = c.Resolve<IInstrumentDatabaseService>();
            var trades = c.Resolve<ITradeDatabaseService>();
            var account = accounts.Create("LEG", "", "LEG", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var underlying = instruments.Create("LEGU", "LEGU", "LEGU", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);

            var model = new AddNewStrategyModel(instruments, trades, accounts) { AccountId = account.ID, InstrumentId = underlying.ID };
            // The row has no Instrument; the option's kind, expiry, strike and multiplier are
            // given instead.
            model.Rows.Add(new TradeRow { Close = true, CUP = OptionKind.Call, ExpirationDate = new DateTime(2020, 6, 19), Strike = 50, Multiplier = 100, Quantity = -1, Price = 2, TradeDate = new DateTime(2020, 3, 5) });
            AddNewStrategyModel.SaveTrades(model, instruments, trades, c.Resolve<IPositionAssignmentService>(), accounts, c.Resolve<IUpdateService>());

            // The new option's ticker joins the underlying's ticker, the expiry as yyMMdd, C for a
            // call and the strike: LEGU, 200619, C, 50.
            var option = instruments.GetAll().Single(i => i.Ticker == "LEGU 200619C50");
            Assert.Equal(InstrumentType.Option, option.Type);
            Assert.Equal(OptionType.Call, option.OptType);
            Assert.Equal(underlying.ID, option.UnderlyingInstrumentID);
            // The row's trade goes on the new option, not on the underlying.
            Assert.Single(trades.GetByInstrumentID(option.ID));
        }
    }
}
