// The journal screen (JournalDockContent with its JournalControl): the text written in it is stored as the journal's
// one master document when the screen closes, and the next opening shows it. The watch list screen reloads its
// instruments when Delete takes rows off it, and on no other key, and the journal keeps them off it.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autofac;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockSuite;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using PriraTor.View;
using Xunit;

namespace PriraTor.Tests.Program
{
    public class JournalScreenTests : IClassFixture<JournalFixture>
    {
        private readonly Autofac.IContainer _c;

        public JournalScreenTests(JournalFixture journal)
        {
            _c = journal.Container;
        }

        // Opens the screen, checks what it shows, writes new text and closes it.
        private void OpenWriteAndClose(string expected, string text)
        {
            using (var host = new Form())
            {
                var screen = new JournalDockContent(_c.Resolve<IDocumentDatabaseService>(), _c.Resolve<IUpdateService>()) { Dock = DockStyle.Fill };
                host.Controls.Add(screen);
                host.Show();
                var editor = FormDriver.Find<RichTextBox>(screen, e => true);
                Assert.Equal(expected, editor.Text.TrimEnd());
                editor.Text = text;
                editor.Modified = true;
                screen.CleanUp();
            }
        }

        [Fact]
        public void TheWrittenTextIsKeptInOneMasterDocument()
        {
            OpenWriteAndClose("", "Entry one");
            OpenWriteAndClose("Entry one", "Entry two");
            OpenWriteAndClose("Entry two", "Entry two");

            Assert.Single(_c.Resolve<IDocumentDatabaseService>().GetByType(DocumentType.MasterDocument));
        }

        // The journal's trade grid list: a new row is stored at once, and a cancelled one takes its trade with it.
        [Fact]
        public void ACancelledNewTradeRowLeavesNoTrade()
        {
            _c.Resolve<IAccountDatabaseService>().Create("TRADES", "", "TRADES", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var trades = _c.Resolve<ITradeDatabaseService>();
            var before = trades.GetAll().Count();
            var list = _c.Resolve<IViewFactory>().CreateTradeViewBindingList(new TradeExt[0]);
            list.AddNew();
            list.EndNew(0);
            list.AddNew();
            list.CancelNew(0);
            list.CancelNew(1);

            Assert.Single(list);
            Assert.Equal(before + 1, trades.GetAll().Count());
        }

        [Fact]
        public void TheWatchListReloadsOnDeleteAndOnNoOtherKeyAndKeepsTheDeletedRowOff()
        {
            const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;
            // The screen's chart asks the master account for its price feed.
            var accounts = _c.Resolve<IAccountDatabaseService>();
            var master = accounts.Create("WATCH", "", "WATCH", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            master.Master = true;
            accounts.Update(master);
            var instruments = _c.Resolve<IInstrumentDatabaseService>();
            var watched = instruments.Create("WL1", "WL1", "WL1", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var other = instruments.Create("WL2", "WL2", "WL2", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            watched.WatchList = true;
            instruments.Update(watched);
            var program = typeof(SettingsForm).Assembly;
            var mainForm = program.GetType("AppState").GetProperty("MainForm");
            // The chart of the screen takes the WPF stand-ins from beside the program.
            ResolveEventHandler wpf = (s, e) =>
            {
                var file = System.IO.Path.Combine(JournalFixture.RepositoryRoot(), "bin", "Debug", new AssemblyName(e.Name).Name + ".dll");
                return System.IO.File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            AppDomain.CurrentDomain.AssemblyResolve += wpf;
            try
            {
                using (var container = ContainerTests.ProgramModules().Build())
                using (var main = (Form)Activator.CreateInstance(program.GetType("MainForm"), Hidden | BindingFlags.Public, null, new object[] { container }, null))
                using (var screen = container.Resolve<WatchListDockContent>())
                {
                    // The loaded list reaches the screen on the main window's thread, as in the program.
                    Assert.NotEqual(IntPtr.Zero, main.Handle);
                    mainForm.SetValue(null, main);
                    var source = (BindingSource)typeof(InstrumentListDockContent).GetField("instrumentViewBindingSource", Hidden).GetValue(screen);
                    var view = typeof(InstrumentListDockContent).GetField("gridViewInstruments", Hidden).GetValue(screen);
                    Action<Keys> press = key => typeof(WatchListDockContent).GetMethod("gridViewInstruments_KeyDown", Hidden).Invoke(screen, new[] { view, new KeyEventArgs(key) });
                    // Loaded as a change of the instruments loads it before the screen is first shown, so that no chart is drawn.
                    typeof(WatchListDockContent).GetMethod("UpdateData", Hidden).Invoke(screen, null);
                    Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return source.DataSource is System.Collections.IList l && l.Count == 1; }, 10000));
                    var shown = source.DataSource;

                    press(Keys.A);
                    SpinWait.SpinUntil(() => { Application.DoEvents(); return false; }, 500);
                    Assert.Same(shown, source.DataSource);

                    press(Keys.Delete);
                    Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return source.DataSource != shown; }, 10000));
                }
                // Storing another instrument has the journal read its instruments again.
                instruments.Update(other);
                Assert.False(instruments.GetAll().Single(i => i.ID == watched.ID).WatchList);
            }
            finally
            {
                mainForm.SetValue(null, null);
                AppDomain.CurrentDomain.AssemblyResolve -= wpf;
            }
        }
    }
}
