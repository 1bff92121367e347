// The merge instruments job (Trading tools > Merge instruments: MergeSource picks the two, MainForm merges them): the
// trades and daily prices of the one merged go to the other, which gets its positions anew, and the merged one is deleted;
// a view reading its positions while the merge's thread clears their cache gets them, never null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using DevExpress.XtraEditors;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockSuite;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using PriraTor.View;
using Xunit;

namespace PriraTor.Tests.Program
{
    public class MergeInstrumentsTests : IClassFixture<JournalFixture>
    {
        private readonly Autofac.IContainer _c;

        public MergeInstrumentsTests(JournalFixture journal)
        {
            _c = journal.Container;
        }

        [Fact]
        public void MergingMovesTheTradesAndDeletesTheMergedInstrument()
        {
            var instruments = _c.Resolve<IInstrumentDatabaseService>();
            var trades = _c.Resolve<ITradeDatabaseService>();
            var account = _c.Resolve<IAccountDatabaseService>().Create("MRG", "", "MRG", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var source = instruments.Create("MRG.OLD", "Merge", "MRG.OLD", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var target = instruments.Create("MRG", "Merge", "MRG", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            // A buy of 100 on the source and a sell of 100 on the target: once both are on the
            // target they add up to zero, which is why its single position is expected to be
            // closed.
            trades.Create(100, 10, new DateTime(2021, 6, 1), "m1", 0, "", source, 0, account, 1);
            trades.Create(-100, 12, new DateTime(2021, 6, 2), "m2", 0, "", target, 0, account, 1);
            var prices = _c.Resolve<IPriceHistoryDatabaseService>();
            // One daily bar on the source; after the merge the target is expected to hold this bar
            // with a Close of 11.
            prices.Add(source, new DateTime(2021, 6, 1), BarSize.OneDay, 10, 11, 9, 12, 1000);

            long sourceId, targetId;
            // The dialog type is found by name in the program assembly and built with the
            // instrument service.
            using (var dialog = (Form)Activator.CreateInstance(typeof(SettingsForm).Assembly.GetType("MergeSource"), instruments))
            {
                // FindAll walks the controls depth first, in the order of each Controls
                // collection; the first list picks the instrument merged away and the second the
                // one it goes into.
                var lists = FormDriver.FindAll<ListBoxControl>(dialog, l => true);
                lists[0].SelectedItem = lists[0].Items.Cast<InstrumentExt>().Single(i => i.ID == source.ID);
                lists[1].SelectedItem = lists[1].Items.Cast<InstrumentExt>().Single(i => i.ID == target.ID);
                FormDriver.Click(dialog, "Merge");
                // The dialog only reports the two IDs; the merge itself runs through the
                // instrument maintenance service with them.
                sourceId = (long)dialog.GetType().GetMethod("GetSource").Invoke(dialog, null);
                targetId = (long)dialog.GetType().GetMethod("GetTarget").Invoke(dialog, null);
            }
            _c.Resolve<IInstrumentMaintenanceServices>().Merge(sourceId, targetId, true);

            Assert.DoesNotContain(instruments.GetAll(), i => i.ID == source.ID);
            Assert.Equal(2, trades.GetByInstrumentID(target.ID).Count());
            Assert.Equal(11, Assert.Single(prices.GetByInstrumentIDDailyBarsOnly(target.ID)).Close);
            Assert.True(Assert.Single(_c.Resolve<IPositionDatabaseService>().GetByInstrumentID(target.ID)).IsClosed);
        }

        [Fact]
        public void PositionsReadWhileTheMergeThreadClearsTheirCacheAreNeverNull()
        {
            // The dock content resolves some services through AppState, so its static state is
            // pointed at this fixture's container first.
            FormDriver.UseContainer(_c);
            var updates = _c.Resolve<IUpdateService>();
            using (var view = new EquityListDockContent(_c.Resolve<IEquityDatabaseService>(), _c.Resolve<ICashTransactionDatabaseService>(), _c.Resolve<ITradeDatabaseService>(),
                _c.Resolve<IAccountDatabaseService>(), _c.Resolve<IFilterDatabaseService>(), _c.Resolve<IPositionDatabaseService>(), _c.Resolve<ISettingsService>(), updates, _c.Resolve<IViewFactory>()))
            {
                // FilterPositions is picked by its two bool parameters.
                var read = typeof(FilterBarBaseDockContent).GetMethod("FilterPositions", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool), typeof(bool) }, null);
                var done = false;
                // This task plays the merge's thread: it raises PositionsChanged without pause
                // until done is set, so the position cache keeps being cleared while the loop
                // below reads.
                var merge = Task.Run(() => { while (!Volatile.Read(ref done)) updates.RaisePositionsChanged(); });
                try
                {
                    // Count forces each result to be enumerated; a null result would throw
                    // ArgumentNullException and fail the test.
                    for (var i = 0; i < 2000; i++)
                        ((IEnumerable<PositionExt>)read.Invoke(view, new object[] { false, false })).Count();
                }
                finally
                {
                    // The volatile write is seen by the task's volatile read, and Wait lets the
                    // task end, and any exception it threw surface, before the view is disposed.
                    Volatile.Write(ref done, true);
                    merge.Wait();
                }
            }
        }
    }
}
