// 011 importers run as the program runs them: the file is chosen in their own file dialog (answered as a user does),
// statements are written by the import steps after the licence check (JournalImport).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Autofac;
using ExcelBasedImporters;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class ExcelImportsIntoJournalTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _Journal;

        public ExcelImportsIntoJournalTests(JournalFixture journal) => _Journal = journal;

        // Writes the file and answers the next Open dialog with it: its name typed in, Open pressed.
        private static string Pick(string content)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, content, new UTF8Encoding(false));
            EventHandler fill = null;
            fill = (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Open");
                if (form == null)
                    return;
                Application.Idle -= fill;
                Program.FormDriver.Find<ComboBox>(form, b => b.GetType() == typeof(ComboBox) && b.Text == "").Text = path;
                Program.FormDriver.Find<Button>(form, b => b.Text == "Open").PerformClick();
            };
            Application.Idle += fill;
            return path;
        }

        private JournalImport Import(IImportPlugin plugin, string content, params string[] settings)
        {
            var import = new JournalImport(_Journal.Container, plugin.ID, "USD", new[] { "EXCEL_CSV_CULTURE", "en-US" }.Concat(settings).ToArray());
            var path = Pick(content);
            import.Run(plugin);
            File.Delete(path);
            return import;
        }

        private static decimal[] Commissions(JournalImport import) => import.Account.Trades.OrderBy(t => t.Date).Select(t => t.Commission).ToArray();

        [Fact]
        public void RithmicChargesTheCommissionItsSetupStoredInAnEarlierRun()
        {
            var import = Import(new Rithmic(), "Completed Orders\r\nAccount,Status,Buy/Sell,Qty To Fill,Symbol,Avg Fill Price,Update Time (EST),Order Number\r\n" +
                "A1,Filled,B,2,CLN5,61.20,06/02/2025 09:30:00,1\r\nA1,Filled,S,2,CLN5,62.05,06/02/2025 10:00:00,2\r\n", "RithmicCommission", "2.5");

            Assert.Equal("CLN5:2 CLN5:-2", import.Trades);
            Assert.Equal(new[] { -5m, -5m }, Commissions(import));
        }
    }
}
