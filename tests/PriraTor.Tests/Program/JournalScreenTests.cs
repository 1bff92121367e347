// The journal screen (JournalDockContent with its JournalControl): the text written in it is stored as the journal's
// one master document when the screen closes, and the next opening shows it.
using System.Linq;
using System.Windows.Forms;
using Autofac;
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
    }
}
