// Position assignment as the container joins it: the trades of an account become positions by the account's
// assigning method (FIFO lots, or the links from closing trades to the trades they close); the custom assignment
// service makes tagged trades one candidate and one position; the dialog lists the candidates of its latest settings
// and closes with OK only when the assignment has run.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autofac;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;
using Xunit;

namespace PriraTor.Tests.Framework
{
    /// <summary>
    /// Each helper call makes a fresh account and instrument named after its ticker, so tests in
    /// this class never see each other's trades in the shared journal.
    /// </summary>
    public class PositionAssignmentTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _journal;

        public PositionAssignmentTests(JournalFixture journal)
        {
            _journal = journal;
        }

        /// <summary>
        /// The caller adds trades to a new account that uses the given assigning method. Positions
        /// are then rebuilt for the whole account and read back by instrument, ordered by start
        /// date so the earliest-opened position comes first.
        /// </summary>
        private PositionExt[] Assign(ForexPositionSortingMethod method, string ticker, Func<AccountExt, InstrumentExt, ITradeDatabaseService, int> addTrades)
        {
            var c = _journal.Container;
            var account = c.Resolve<IAccountDatabaseService>().Create(ticker, "", ticker, "", "", "", null, "USD", method, "");
            var instrument = c.Resolve<IInstrumentDatabaseService>().Create(ticker, ticker, ticker, "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            addTrades(account, instrument, c.Resolve<ITradeDatabaseService>());
            // Positions exist only after this call. The helper depends on every trade having been
            // written first.
            c.Resolve<IPositionAssignmentService>().RepartitionPositionsAllByAccount(account, true);
            return c.Resolve<IPositionDatabaseService>().GetByInstrumentID(instrument.ID).OrderBy(p => p.StartDate).ToArray();
        }

        [Fact]
        public void FifoMatchesASaleAgainstTheOldestLots()
        {
            var positions = Assign(ForexPositionSortingMethod.FirstInFirstOut, "FIFO", (account, instrument, trades) =>
            {
                trades.Create(100, 10, new DateTime(2020, 1, 2), "f1", 0, "", instrument, 0, account, 1);
                trades.Create(100, 12, new DateTime(2020, 1, 3), "f2", 0, "", instrument, 0, account, 1);
                trades.Create(-150, 15, new DateTime(2020, 1, 6), "f3", 0, "", instrument, 0, account, 1);
                return 0;
            });

            var position = Assert.Single(positions);
            Assert.False(position.IsClosed);
            Assert.Equal(50m, position.ActualShares);
            // 100 shares from 10 and 50 from 12, sold at 15.
            Assert.Equal(650m, position.Profit);
        }

        [Fact]
        public void FifoClosesThePositionWhenTheLotsAreSold()
        {
            var positions = Assign(ForexPositionSortingMethod.FirstInFirstOut, "FLAT", (account, instrument, trades) =>
            {
                trades.Create(100, 10, new DateTime(2020, 2, 3), "c1", 0, "", instrument, 0, account, 1);
                trades.Create(-100, 11, new DateTime(2020, 2, 4), "c2", 0, "", instrument, 0, account, 1);
                trades.Create(-50, 20, new DateTime(2020, 2, 5), "c3", 0, "", instrument, 0, account, 1);
                trades.Create(50, 18, new DateTime(2020, 2, 6), "c4", 0, "", instrument, 0, account, 1);
                return 0;
            });

            // Two positions are expected. Buying 100 at 10 and selling 100 at 11 gives 100 × (11 −
            // 10) = 100. Selling 50 short at 20 and buying them back at 18 gives 50 × (20 − 18) =
            // 100.
            Assert.Equal(2, positions.Length);
            Assert.All(positions, p => Assert.True(p.IsClosed));
            Assert.Equal(100m, positions[0].Profit);
            Assert.Equal(100m, positions[1].Profit);
        }

        [Fact]
        public void ASaleSmallerThanAnOpenSplitPositionOnlyReducesIt()
        {
            // The split service is resolved outside the lambda so that it can tie the opening buy
            // to a split position before the sale is written.
            var splits = _journal.Container.Resolve<ISplitEventDatabaseService>();
            var positions = Assign(ForexPositionSortingMethod.FirstInFirstOut, "SPLT", (account, instrument, trades) =>
            {
                var buy = trades.Create(100, 10, new DateTime(2020, 4, 1), "s1", 0, "", instrument, 0, account, 1);
                var split = splits.CreateSplitPosition(instrument.ID, account.ID, buy.Date);
                // The split position holds the whole buy of 100 shares. The later sale of 30
                // leaves 100 − 30 = 70 in the same position rather than opening a new one.
                splits.CreateSplitPTrade(split.ID, buy.ID, 100);
                trades.Create(-30, 12, new DateTime(2020, 4, 2), "s2", 0, "", instrument, 0, account, 1);
                return 0;
            });

            var position = Assert.Single(positions);
            Assert.Equal(70m, position.ActualShares);
        }

        [Fact]
        public void OpenTradeLinksTieEachCloseToItsOpeningTrade()
        {
            var positions = Assign(ForexPositionSortingMethod.SingleInstrumentSorting, "LINK", (account, instrument, trades) =>
            {
                trades.Create(100, 10, new DateTime(2020, 3, 2), "l1", 0, "", instrument, 0, account, 1);
                var second = trades.Create(100, 12, new DateTime(2020, 3, 3), "l2", 0, "", instrument, 0, account, 1);
                // This Create overload takes the account ID and the ID of the trade being closed.
                // It ties the sale to the second buy, not to the first, as FIFO would.
                trades.Create(-100, 15, new DateTime(2020, 3, 4), "l3", 0, "", instrument, account.ID, 0, 1, second.ID);
                return 0;
            });

            // The first buy is never closed, so the earliest position stays open. The second is
            // closed by the linked sale: 100 × (15 − 12) = 300.
            Assert.Equal(2, positions.Length);
            Assert.False(positions[0].IsClosed);
            Assert.True(positions[1].IsClosed);
            Assert.Equal(300m, positions[1].Profit);
        }

        [Fact]
        public void StrategiesAreAssignedInAnAccountHoldingAnInstrumentWithoutUnderlying()
        {
            // The trade grid's new row books on an instrument with no underlying symbol, as this one.
            var c = _journal.Container;
            var account = c.Resolve<IAccountDatabaseService>().Create("NOUL", "", "NOUL", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            // The third argument is null here, where every other instrument repeats its ticker.
            var instrument = c.Resolve<IInstrumentDatabaseService>().Create("NOUL", "NOUL", null, "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            c.Resolve<ITradeDatabaseService>().Create(100, 10, new DateTime(2020, 5, 4), "nu1", 0, "", instrument, 0, account, 1);
            c.Resolve<IPositionAssignmentService>().RepartitionPositionsAllByAccount(account, true);

            // The call must return an empty result, without throwing, for an account whose only
            // instrument has no underlying symbol.
            Assert.Empty(c.Resolve<IStrategyAssigner>().AssignStrategies(account));
        }

        [Fact]
        public void TaggedTradesBecomeOneCandidateThatIsAssignedAsOnePosition()
        {
            var c = _journal.Container;
            var account = c.Resolve<IAccountDatabaseService>().Create("TAGD", "", "TAGD", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = c.Resolve<IInstrumentDatabaseService>().Create("TAGD", "TAGD", "TAGD", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var trades = c.Resolve<ITradeDatabaseService>();
            var tags = c.Resolve<ITagDatabaseService>();
            var tag = tags.Create("tagged swing");
            tags.AddTrade(trades.Create(100, 10, new DateTime(2020, 8, 3), "t1", 0, "", instrument, 0, account, 1), tag);
            tags.AddTrade(trades.Create(-100, 12, new DateTime(2020, 8, 4), "t2", 0, "", instrument, 0, account, 1), tag);
            var service = c.Resolve<ICustomPositionAssignmentService>();

            // A start date before both trades lets the tag's buy and sale fall inside the search,
            // and both must form the single candidate.
            var candidate = Assert.Single(service.GenerateCandidates(new[] { tag }, new DateTime(2020, 8, 1)));
            // Only candidates flagged with Assign are expected to be assigned; the flag is set
            // before the candidate is passed on.
            candidate.Assign = true;
            service.Assign(new[] { candidate });

            var position = Assert.Single(c.Resolve<IPositionDatabaseService>().GetByInstrumentID(instrument.ID));
            Assert.True(position.IsClosed);
            // The two tagged trades make one closed position: 100 × (12 − 10) = 200.
            Assert.Equal(200m, position.Profit);
        }

        // Finds one candidate from the slow date, once the gate opens, and another from the day after it; assigning fails.
        private sealed class CandidateSource : ICustomPositionAssignmentService
        {
            /// <summary>
            /// Holds the query for the slow date until the test releases it, so that query finishes
            /// after a later one.
            /// </summary>
            public readonly ManualResetEventSlim Gate = new ManualResetEventSlim();
            /// <summary>
            /// Both flags are written on the query's thread and polled on the test thread, so they
            /// are volatile and each read sees the latest write.
            /// </summary>
            public volatile bool SlowReturned, Assigned;
            public DateTime Slow;
            public AssignmentPositionCandidate Old, New;

            public AssignmentPositionCandidate[] GenerateCandidates(TagExt[] tags, DateTime from)
            {
                if (from == Slow)
                {
                    Gate.Wait();
                    SlowReturned = true;
                    return new[] { Old };
                }
                // Any date other than the slow one or the day after it yields no candidates.
                return from == Slow.AddDays(1) ? new[] { New } : new AssignmentPositionCandidate[0];
            }

            public void Assign(AssignmentPositionCandidate[] candidates)
            {
                Assigned = true;
                // Assigned is set before the throw, so the test can wait for the call and then
                // check how the dialog handled the failure.
                throw new InvalidOperationException("The journal is read-only.");
            }
        }

        [Fact]
        public void TheAssignmentDialogListsTheCandidatesOfItsLatestDateWhenAnEarlierQueryEndsLast()
        {
            var c = _journal.Container;
            var account = c.Resolve<IAccountDatabaseService>().Create("CPA", "", "CPA", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = c.Resolve<IInstrumentDatabaseService>().Create("CPA", "CPA", "CPA", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            // Only the object identity of Old and New matters. The grid check compares references,
            // not contents.
            var source = new CandidateSource { Slow = new DateTime(2020, 6, 1),
                Old = new AssignmentPositionCandidate { Account = account, Instrument = instrument }, New = new AssignmentPositionCandidate { Account = account, Instrument = instrument } };
            // The previous context is saved so the finally block can restore it for other tests
            // run on this thread.
            var previous = SynchronizationContext.Current;
            // The queries' results come back to the dialog's thread, as in the program.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                using (var dialog = new CustomPositionAssignmentForm(source, c.Resolve<ITradeDatabaseService>(), c.Resolve<ITagDatabaseService>(), c.Resolve<ISettingsService>(), c.Resolve<IUpdateService>()))
                {
                    // The grid and date editor are private fields of the dialog, so they are read
                    // by reflection.
                    var grid = (DevExpress.XtraGrid.GridControl)typeof(CustomPositionAssignmentForm).GetField("gridControl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                    var date = (DevExpress.XtraEditors.DateEdit)typeof(CustomPositionAssignmentForm).GetField("dateEditStartDate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                    Func<bool> waitForms = () => Application.OpenForms.OfType<DevExpress.XtraSplashScreen.WaitForm>().Any();
                    date.EditValue = source.Slow;
                    // Two quick date changes start two queries. The first blocks on the gate; the
                    // second returns New at once.
                    date.EditValue = source.Slow.AddDays(1);
                    // Messages are pumped until the grid shows only New, giving up after 10
                    // seconds.
                    Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return (grid.DataSource as AssignmentPositionCandidate[])?.SingleOrDefault() == source.New; }, 10000));
                    // The earlier query still runs, and the wait form with it.
                    Assert.True(waitForms());

                    // Releasing the gate lets the slow query return Old after the newer result is
                    // already shown.
                    source.Gate.Set();
                    Assert.True(SpinWait.SpinUntil(() => source.SlowReturned, 10000));
                    // This pumps messages for about 500 ms so that any result posted by the slow
                    // query gets the chance to run.
                    SpinWait.SpinUntil(() => { Application.DoEvents(); return false; }, 500);
                    Assert.False(waitForms());
                    // The grid must still show New, meaning the slow query's late Old result was
                    // not applied.
                    Assert.Same(source.New, Assert.Single((AssignmentPositionCandidate[])grid.DataSource));
                }
            }
            finally
            {
                // The gate is set again in case an assertion failed before the release, so the
                // blocked query thread is not left waiting.
                source.Gate.Set();
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void TheAssignmentDialogDoesNotCloseWithOkWhenTheAssignmentThrows()
        {
            var c = _journal.Container;
            var account = c.Resolve<IAccountDatabaseService>().Create("CPF", "", "CPF", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = c.Resolve<IInstrumentDatabaseService>().Create("CPF", "CPF", "CPF", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            // Only New is set. With no slow-date change, Old is never returned.
            var source = new CandidateSource { Slow = new DateTime(2020, 7, 1), New = new AssignmentPositionCandidate { Account = account, Instrument = instrument } };
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                using (var dialog = new CustomPositionAssignmentForm(source, c.Resolve<ITradeDatabaseService>(), c.Resolve<ITagDatabaseService>(), c.Resolve<ISettingsService>(), c.Resolve<IUpdateService>()))
                {
                    var create = (Button)typeof(CustomPositionAssignmentForm).GetField("simpleButtonCreate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                    var date = (DevExpress.XtraEditors.DateEdit)typeof(CustomPositionAssignmentForm).GetField("dateEditStartDate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                    // The form is shown so that its controls are live and its DialogResult
                    // reflects what the Create button does.
                    dialog.Show();
                    date.EditValue = source.Slow.AddDays(1);
                    // The test waits for the Create button to become enabled, which it expects
                    // once the New candidate has loaded.
                    Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return create.Enabled; }, 10000));

                    create.PerformClick();
                    // This waits until Assign has been called and has thrown, then pumps messages
                    // briefly so the dialog's handling can run.
                    Assert.True(SpinWait.SpinUntil(() => source.Assigned, 10000));
                    SpinWait.SpinUntil(() => { Application.DoEvents(); return false; }, 500);
                    // The dialog must not report OK after Assign has thrown.
                    Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }
    }
}
