/*
 * Tests the MT4 HTML statement importer. Most tests write a hand-built statement page to a temp
 * file with WithFile and run ParseFile on it, checking trades, cash, equity, orders, tags and the
 * end date. One test takes the parsed statement through StatementImport into a journal account to
 * check instrument types. The last checks that CFD settings serialised under an older type name
 * still deserialise through DBSerializationBinder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.MetaTrader4;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    /// <summary>
    /// The import steps ImporterWorker.AddStatement takes after its licence check (as Import/StatementImportTests runs
    /// them): a statement the plugin's parser reads, written into a new account of the journal.
    /// </summary>
    internal static class StatementImport
    {
        /// <summary>
        /// Creates a fresh account and a context for it, initialises the plugin, lets parse read
        /// the statement with that context, and writes it with JournalImport.Store, returning the
        /// filled account.
        /// </summary>
        public static AccountExt Run(IContainer c, IImportPlugin plugin, Func<ImportContext, Statement> parse, bool rolloverFutures = false)
        {
            var id = Guid.NewGuid().ToString("N");
            // A new GUID names the account, so tests sharing the one journal fixture never
            // collide.
            var account = c.Resolve<IAccountDatabaseService>().Create(id, "", id, "", plugin.ID, "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            // RolloverFutures is set on the account before the context is built and the import
            // runs.
            account.RolloverFutures = rolloverFutures;
            // Dialog answers come from the container's IUIFeedbackService, not from a
            // JournalImport instance.
            var context = JournalImport.ContextFor(c, account, c.Resolve<IUIFeedbackService>());
            plugin.Initialize(context);
            var statement = parse(context);
            JournalImport.Store(c, account, plugin, context, statement);
            return account;
        }
    }

    public class MetaTrader4Tests : IClassFixture<JournalFixture>
    {
        private readonly IContainer _c;

        public MetaTrader4Tests(JournalFixture journal)
        {
            _c = journal.Container;
        }

        /// <summary>
        /// Wraps each cell in td and the whole in tr plus a newline; for example, Row("a","b")
        /// gives "&lt;tr&gt;&lt;td&gt;a&lt;/td&gt;&lt;td&gt;b&lt;/td&gt;&lt;/tr&gt;\n".
        /// </summary>
        private static string Row(params string[] cells) => "<tr>" + string.Concat(cells.Select(c => "<td>" + c + "</td>")) + "</tr>\n";

        /// <summary>
        /// A detailed statement with one deposit row and one closed eurusd buy; amounts use a space
        /// as thousands separator, as in "5 000.00".
        /// </summary>
        private static readonly string Html = "<!DOCTYPE html>\n<html><head><title>Statement: 123456</title></head><link rel=\"icon\"><body><div align=\"center\">" +
                "<div><b>Test Broker Ltd</b></div><br><table>\n" +
                Row("Account: 123456", "Name: Test", "", "", "", "Currency: USD", "", "", "", "2021-03-31 23:59") +
                Row("Closed Transactions:") +
                Row("Ticket", "Open Time", "Type", "Size", "Item", "Price", "S / L", "T / P", "Close Time", "Price", "Commission", "Taxes", "Swap", "Profit") +
                Row("1000", "2021.03.01 10:00:00", "balance", "Deposit", "5 000.00") +
                Row("1001", "2021.03.02 10:00:00", "buy", "0.10", "eurusd", "1.2000", "1.1900", "0.0000", "2021.03.03 12:00:00", "1.2100", "-1.00", "0.00", "-0.50", "100.00") +
                Row("Open Trades:") +
                Row("Summary:") +
                Row("") + Row("") + Row("") +
                Row("Deposit/Withdrawal:", "", "5 000.00", "", "Credit Facility:", "", "0.00", "5 098.50", "", "", "", "5 098.50") +
                "</table></div></body></html>";

        /// <summary>
        /// A GER30 CFD statement: one closed sell, and one open buy whose S / L and T / P are
        /// filled in.
        /// </summary>
        private static readonly string CfdHtml = "<!DOCTYPE html>\n<html><head><title>Statement: 123456</title></head><link rel=\"icon\"><body><div align=\"center\">" +
                "<div><b>Test Broker Ltd</b></div><br><table>\n" +
                Row("Account: 123456", "Name: Test", "", "", "", "Currency: USD", "", "", "", "2021-03-31 23:59") +
                Row("Closed Transactions:") +
                Row("Ticket", "Open Time", "Type", "Size", "Item", "Price", "S / L", "T / P", "Close Time", "Price", "Commission", "Taxes", "Swap", "Profit") +
                Row("1002", "2021.03.04 10:00:00", "sell", "1.00", "GER30", "14 000.0", "0.0", "0.0", "2021.03.05 12:00:00", "13 900.0", "0.00", "0.00", "0.00", "100.00") +
                Row("Open Trades:") +
                Row("Ticket", "Open Time", "Type", "Size", "Item", "Price", "S / L", "T / P", "", "Price", "Commission", "Taxes", "Swap", "Profit") +
                Row("1003", "2021.03.30 10:00:00", "buy", "2.00", "GER30", "15 000.0", "14 900.0", "15 200.0", "", "15 010.0", "0.00", "0.00", "0.00", "20.00") +
                Row("Summary:") +
                "</table></div></body></html>";

        /// <summary>
        /// Writes the page (Html by default) to a unique temp .htm file, runs read on its path, and
        /// deletes the file even if read throws.
        /// </summary>
        private static T WithFile<T>(Func<string, T> read, string html = null)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".htm");
            File.WriteAllText(path, html ?? Html);
            try
            {
                return read(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DetailedStatementGivesRoundTripTradesDepositAndEquity()
        {
            WithFile(path =>
            {
                var importer = new MetaTrader4Importer();
                importer.Initialize(new PluginServices().Context());

                var statement = importer.ParseFile(path);

                Assert.Equal(new DateTime(2021, 3, 31, 23, 59, 0), statement.EndDate);
                Assert.Collection(statement.Trades,
                    open =>
                    {
                        Assert.Equal("eurusd", open.Ticker);
                        Assert.Equal(new DateTime(2021, 3, 2, 10, 0, 0), open.Date);
                        // Size 0.10 becomes 10000 units, so one lot counts as 100 000 here.
                        Assert.Equal(10000m, open.Quantity);
                        Assert.Equal(1.2m, open.OriginalPrice);
                        // TransactionID joins ticket and type, "1001" + "_" + "buy"; the closing
                        // trade points back to it through OpenTransactionID.
                        Assert.Equal("1001_buy", open.TransactionID);
                    },
                    exit =>
                    {
                        Assert.Equal(-10000m, exit.Quantity);
                        Assert.Equal(1.21m, exit.OriginalPrice);
                        Assert.Equal("1001_buy", exit.OpenTransactionID);
                    });
                // The balance row gives the Deposit, and the closed trade's swap of −0.50 becomes
                // a second cash transaction.
                Assert.Equal(new[] { CashTransactionType.Deposit, CashTransactionType.Swap }, statement.CashTransactions.Select(c => c.TransactionType).ToArray());
                Assert.Equal(5000m, statement.CashTransactions[0].Value);
                // Equity 5098.50 matches 5000 deposited + 100 profit − 1 commission − 0.50 swap.
                Assert.Equal(5098.50m, Assert.Single(statement.TotalEquity).Value);
                return statement;
            });
        }

        [Fact]
        public void CfdTradesWithoutADefinitionKeepTheirSideAndTakeTheSizeTheProfitGives()
        {
            var statement = WithFile(path =>
            {
                var importer = new MetaTrader4Importer();
                importer.Initialize(new PluginServices().Context());
                return importer.ParseFile(path);
            }, CfdHtml);

            // With no CFD definition, the size comes from profit: a 100-point move (14 000 to 13
            // 900) earning 100 gives 1. The sell keeps its side as −1, its close is +1, and the
            // open 2.00 buy stays 2.
            Assert.Equal(new[] { -1m, 1m, 2m }, statement.Trades.Select(t => t.Quantity).ToArray());
            // The closing leg of the sell gets ticket 1002 with the opposite side, "_buy".
            Assert.Equal(new[] { "1002_sell", "1002_buy", "1003_buy" }, statement.Trades.Select(t => t.TransactionID).ToArray());
            Assert.Equal(1m, statement.Trades[0].ConversionRate);
        }

        /// <summary>
        /// Shared shortcut: a fresh importer with a blank context parses the given page through
        /// WithFile.
        /// </summary>
        private static Statement Parse(string html) => WithFile(path =>
        {
            var importer = new MetaTrader4Importer();
            importer.Initialize(new PluginServices().Context());
            return importer.ParseFile(path);
        }, html);

        [Fact]
        public void TheStopAndTheTargetOfAnOpenTradeGetTheirOwnIDs()
        {
            // Open trade 1003's S / L of 14 900 and T / P of 15 200 become two orders, with ids
            // ticket + "_stop" and ticket + "_target".
            Assert.Equal(new[] { "1003_stop", "1003_target" }, Parse(CfdHtml).Orders.Select(o => o.TransactionID).ToArray());
        }

        [Fact]
        public void AQuotedBracketedTitleOfTheTicketCellGivesTagsAndNoNote()
        {
            // The ticket cell gets the title "[swing;breakout]" and nowrap; the bracketed,
            // semicolon-separated title splits into two tags and leaves the note empty.
            var trade = Parse(CfdHtml.Replace("<td>1003", "<td title=\"[swing;breakout]\" nowrap>1003")).Trades.Last();
            Assert.Equal(new[] { "swing", "breakout" }, trade.Tags);
            Assert.Equal("", trade.Note);
        }

        [Fact]
        public void AnEndDateWithAnEnglishMonthNameReadsWhateverTheBaseCurrency()
        {
            // A SAR base currency and the end date "2021 March 31, 23:59" still give the same
            // EndDate as the numeric form used elsewhere.
            var statement = Parse(CfdHtml.Replace("Currency: USD", "Currency: SAR").Replace("2021-03-31 23:59", "2021 March 31, 23:59"));
            Assert.Equal(new DateTime(2021, 3, 31, 23, 59, 0), statement.EndDate);
        }

        [Fact]
        public void ACurrencyPairOfTheStatementLandsAsForex()
        {
            // MetaTrader4FileImporterPlugin supplies the plugin id and initialisation, while
            // MetaTrader4Importer parses with that same context. The account ends up with the
            // eurusd open and close, both Forex.
            var account = WithFile(path => StatementImport.Run(_c, new MetaTrader4FileImporterPlugin(), context =>
            {
                var importer = new MetaTrader4Importer();
                importer.Initialize(context);
                return importer.ParseFile(path);
            }));

            Assert.Equal(new[] { InstrumentType.Forex, InstrumentType.Forex }, account.Trades.Select(t => t.Instrument.Type).ToArray());
        }

        /// <summary>Writes the CFD list as the importer stored it when CFD was its nested type.</summary>
        private class OldCfdNames : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Only BindToName matters: this binder is used for writing, and the test switches to
            /// DBSerializationBinder for reading.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName) => null;

            public override void BindToName(Type type, out string assemblyName, out string typeName)
            {
                // Rewrites both assembly and type names so the bytes name the nested
                // MetaTrader4Importer+CFD. The first Replace covers the assembly-qualified generic
                // argument inside BindingList's full name; the second covers the bare name.
                assemblyName = type == typeof(MT4_Connector.CFD) ? "MetaTrader4, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" : type.Assembly.FullName;
                typeName = type.FullName.Replace("MT4_Connector.CFD, MT4Connector", "PriraTor.MetaTrader4.MetaTrader4Importer+CFD, MetaTrader4")
                    .Replace("MT4_Connector.CFD", "PriraTor.MetaTrader4.MetaTrader4Importer+CFD");
            }
        }

        [Fact]
        public void CfdSettingsStoredUnderTheImportersOldTypeLoad()
        {
            var stream = new MemoryStream();
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new OldCfdNames() };
            formatter.Serialize(stream, new System.ComponentModel.BindingList<MT4_Connector.CFD> { new MT4_Connector.CFD { Ticker = "GER30", Multiplier = 25m } });
            // Rewinds the stream so Deserialize reads from the start.
            stream.Position = 0;
            using (var binder = new PriraTor.Plugin.Utils.DBSerializationBinder())
            {
                // The same formatter now reads with DBSerializationBinder, which must map the old
                // nested name back to MT4_Connector.CFD for the cast to succeed. The binder is
                // disposed after use.
                formatter.Binder = binder;
                var cfds = (System.ComponentModel.BindingList<MT4_Connector.CFD>)formatter.Deserialize(stream);
                // The multiplier of 25 survives the round trip.
                Assert.Equal(25m, Assert.Single(cfds).Multiplier);
            }
        }
    }
}
