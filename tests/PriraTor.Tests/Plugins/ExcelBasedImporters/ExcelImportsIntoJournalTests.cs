// ExcelBasedImporters' importers run as the program runs them: the file is chosen in their own file dialog (answered as a user does),
// statements are written by the import steps after the licence check (JournalImport), and the price-history importer
// answers a download command on the quote feed service's channels, which store its bars.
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
    /// <summary>
    /// Shares one JournalFixture across every test in the class, so each import writes into the
    /// same journal container.
    /// </summary>
    public class ExcelImportsIntoJournalTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _Journal;

        public ExcelImportsIntoJournalTests(JournalFixture journal) => _Journal = journal;

        // Writes the file and answers the next Open dialog with it: its name typed in, Open pressed.
        private static string Pick(string content)
        {
            // A fresh GUID name in the temp folder keeps runs from reading one another's files.
            // UTF8Encoding(false) writes no byte-order mark, so the file's first text is the
            // header's first column name.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, content, new UTF8Encoding(false));
            // Mono's dialog opens on the desktop when the folder it remembers is gone, and stops on a message if that is missing.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Desktop"));
            // The answer is registered before Run opens the dialog. The combo box is matched on
            // its exact type and its empty text, which leaves out any ComboBox subclass on the
            // form.
            JournalImport.Answer<Form>(f => f.Text == "Open", form =>
            {
                Program.FormDriver.Find<ComboBox>(form, b => b.GetType() == typeof(ComboBox) && b.Text == "").Text = path;
                Program.FormDriver.Find<Button>(form, b => b.Text == "Open").PerformClick();
            });
            return path;
        }

        private JournalImport Import(IImportPlugin plugin, string content, params string[] settings)
        {
            // Fixes the importer culture to en-US, which the decimal points and month-first dates
            // in the test files are written for. Extra settings follow as name and value pairs,
            // for example RithmicCommission then 2.5.
            var import = new JournalImport(_Journal.Container, plugin.ID, "USD", new[] { "EXCEL_CSV_CULTURE", "en-US" }.Concat(settings).ToArray());
            var path = Pick(content);
            import.Run(plugin);
            // The file is deleted as soon as Run returns, so the importer is expected to have read
            // it by then.
            File.Delete(path);
            return import;
        }

        /// <summary>
        /// Ordering by Date makes the expected arrays chronological whatever the row order in the
        /// file. For example, Fidelity's newest-first rows still give the 03/01 buy first.
        /// </summary>
        private static decimal[] Commissions(JournalImport import) => import.Account.Trades.OrderBy(t => t.Date).Select(t => t.Commission).ToArray();

        [Fact]
        public void RithmicChargesTheCommissionItsSetupStoredInAnEarlierRun()
        {
            // Both orders are 2 contracts. With the stored commission of 2.5, the asserted charge
            // is -5 on each: 2.5 times 2, booked as a negative amount.
            var import = Import(new Rithmic(), "Completed Orders\r\nAccount,Status,Buy/Sell,Qty To Fill,Symbol,Avg Fill Price,Update Time (EST),Order Number\r\n" +
                "A1,Filled,B,2,CLN5,61.20,06/02/2025 09:30:00,1\r\nA1,Filled,S,2,CLN5,62.05,06/02/2025 10:00:00,2\r\n", "RithmicCommission", "2.5");

            Assert.Equal("CLN5:2 CLN5:-2", import.Trades);
            Assert.Equal(new[] { -5m, -5m }, Commissions(import));
        }

        [Fact]
        public void Stage5ChargesTheCommissionItsSetupStoredInAnEarlierRun()
        {
            // The account and contract come from the lines after the header rather than from a
            // column. The Bought and Sold columns give the sign, 2 bought then 2 sold, and the
            // fill times carry milliseconds.
            var import = Import(new Stage5Trading(), "Order,Bought,Sold,Price,Filled,Route,Status,Time\r\nAccount : A1\r\nContract: ESH1\r\n" +
                "1,2,,3840,,,,03/01/11 09:30:00.000\r\n2,,2,3850.25,,,,03/01/11 10:00:00.000\r\n", "Stage5Commission", "2.5");

            Assert.Equal("ESH1:2 ESH1:-2", import.Trades);
            Assert.Equal(new[] { -5m, -5m }, Commissions(import));
        }

        private const string FidelityHeader = "Run Date,Account,Action,Symbol,Security Description,Security Type,Quantity,Price ($),Commission ($),Fees ($),Accrued Interest ($),Amount ($),Settlement Date\r\n";

        [Fact]
        public void FidelityTradesOptionsAndDividendsLandWithTheirFeesInTheCommission()
        {
            // Rows are newest first, and commission and fees add up per trade: 1.30 + 0.03 gives
            // -1.33 for the call, and 0 + 0.02 gives -0.02 for the sale. The dividend row has no
            // quantity and is expected in Cash rather than among the trades.
            var import = Import(new Fidelity(), FidelityHeader +
                "03/05/2021,X1,DIVIDEND RECEIVED APPLE INC (AAPL) (Cash),AAPL,APPLE INC,Cash,,,,,,20.50,\r\n" +
                "03/04/2021,X1,YOU SOLD APPLE INC (AAPL) (Cash),AAPL,APPLE INC,Cash,-40,122.00,0,0.02,,4879.98,03/08/2021\r\n" +
                "03/02/2021,X1,YOU BOUGHT OPENING TRANSACTION CALL (AAPL) APPLE INC MAR 19 21 $130 (100 SHS) (Margin), -AAPL210319C130,CALL (AAPL) APPLE INC MAR 19 21 $130 (100 SHS),Margin,2,3.10,1.30,0.03,,-621.33,03/03/2021\r\n" +
                "03/01/2021,X1,YOU BOUGHT APPLE INC (AAPL) (Cash),AAPL,APPLE INC,Cash,100,120.50,0,0,,-12050.00,03/03/2021\r\n");

            // The option's Symbol cell starts with a space and a dash, yet its ticker is expected
            // without them.
            Assert.Equal("AAPL:100 AAPL210319C130:2 AAPL:-40", import.Trades);
            Assert.Equal(new[] { 0m, -1.33m, -0.02m }, Commissions(import));
            // The option fields are expected to match its description: underlying AAPL, CALL,
            // strike $130, 100 shares per contract and expiry MAR 19 21.
            var call = import.Account.Trades.Single(t => t.Instrument.Type == InstrumentType.Option).Instrument;
            Assert.Equal(("AAPL", OptionType.Call, 130m, 100m, new DateTime(2021, 3, 19)), (call.UnderlyingSymbol, call.OptionType, call.Strike, call.Multiplier, call.ExpirationDate));
            Assert.Equal(new[] { 20.50m }, import.Cash);
        }

        [Fact]
        public void FidelityReportsARowWithAnUnreadableDateAndImportsTheRest()
        {
            // The first data row has Pending where a date belongs. It is reported in the status
            // texts, while the next row is still imported.
            var import = Import(new Fidelity(), FidelityHeader + "Pending,X1,YOU BOUGHT MICROSOFT (MSFT) (Cash),MSFT,MICROSOFT,Cash,5,230,0,0,,-1150,\r\n" +
                "03/01/2021,X1,YOU BOUGHT APPLE INC (AAPL) (Cash),AAPL,APPLE INC,Cash,100,120.50,0,0,,-12050.00,03/03/2021\r\n");

            Assert.Equal("AAPL:100", import.Trades);
            Assert.Contains(import.StatusTexts, t => t.StartsWith("Unable to parse line: Pending") && t.EndsWith("message: unknown date pattern"));
        }

        [Fact]
        public void RobinHoodOrdersLandAsStockTradesWithTheirFees()
        {
            // Buying 10 and selling 4 leaves the asserted open position of 6. The sale's 0.02 fee
            // becomes a -0.02 commission, and the 15:00 time in its created cell is kept on the
            // trade date.
            var import = Import(new RobinHood(), "created,symbol,side,quantity,price,fees\r\n2021-03-01 09:30:00,AAPL,buy,10,120.50,0\r\n2021-03-02 15:00:00,AAPL,sell,4,121.00,0.02\r\n");

            Assert.Equal("AAPL:10 AAPL:-4", import.Trades);
            Assert.Equal("AAPL:6", import.OpenPositions);
            Assert.Equal(new[] { 0m, -0.02m }, Commissions(import));
            Assert.Equal(new DateTime(2021, 3, 2, 15, 0, 0), import.Account.Trades.Max(t => t.Date));
        }

        [Fact]
        public void RobinHoodNamesAMissingColumnAndImportsNothing()
        {
            // The header has no fees column, so no trade is written and the status names the
            // missing column.
            var import = Import(new RobinHood(), "created,symbol,side,quantity,price\r\n2021-03-01 09:30:00,AAPL,buy,10,120.50\r\n");

            Assert.Empty(import.Account.Trades);
            Assert.Contains("fees column is missing", import.StatusTexts);
        }

        [Fact]
        public void ExcelPriceHistoryOfTheInstrumentAskedIsStoredAndARowWithoutADateIsLeftOut()
        {
            // Unlike the other price-history tests, this one runs against the journal's database.
            // The instrument is created there and the plugin gets the quote feed service's
            // channels, so its bars go into price history storage.
            var c = _Journal.Container;
            var instrument = c.Resolve<IInstrumentDatabaseService>().Create("XLH", "XLH", "XLH", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var channels = (IDataFeedChannels)c.Resolve<IQuoteFeedService>();
            IDataFeedPlugin plugin = new ExcelHistoricalDataImporter();
            plugin.Initialize(new JournalImport(c, "Excel_Historical", "USD").ImportContext, channels);
            var path = Pick("Ticker,Date,Open,High,Low,Close,Volume\r\nXLH,12/01/2025,10,11,9,10.5,1000\r\nXLH,n/a,1,1,1,1,1\r\nXLH,12/02/2025,10.5,12,10,11.5,1500\r\nMSFT,12/02/2025,1,2,0.5,1.5,10\r\n");

            var written = new ManualResetEvent(false);
            // The handler is attached before the download command is sent, so the
            // InstrumentsChanged signal cannot fire unseen.
            c.Resolve<IUpdateService>().InstrumentsChanged += (s, e) => written.Set();
            // Sending the command on DownloadElements makes the plugin open its file dialog, which
            // Pick has already answered.
            channels.DownloadElements.OnNext(new DownloadCommand { Instrument = instrument, StartDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 12, 31), BarSize = BarSize.EndOfDay });
            // Deleting the file here relies on it having been read while OnNext ran.
            File.Delete(path);

            var prices = c.Resolve<IPriceHistoryDatabaseService>();
            // Waits up to 10 seconds for the write. The result is ignored, so on a timeout the
            // assertions below fail on missing bars instead.
            written.WaitOne(10000);
            var bars = prices.GetByInstrumentID(instrument.ID).OrderBy(p => p.Date).ToArray();
            // Only two of the four rows are stored: the n/a row has no date, and the MSFT row is
            // not the instrument asked for. A date with no time is stored at 18:00 of that day.
            Assert.Equal(new[] { new DateTime(2025, 12, 1, 18, 0, 0), new DateTime(2025, 12, 2, 18, 0, 0) }, bars.Select(p => p.Date));
            // The High and Low columns land in Max and Min. For example, the 12/02 row gives Max
            // 12, Min 10 and Volume 1500.
            Assert.Equal(new decimal?[] { 10.5m, 12m, 10m, 1500m }, new[] { bars[0].Close, bars[1].Max, bars[1].Min, bars[1].Volume });
        }

        [Fact]
        public void ExcelPriceHistoryWithoutVolumeIsPublishedAndABarAfterMidnightKeepsItsTime()
        {
            // PluginServices serves as both the plugin context and its channels, and what the
            // plugin publishes is read back from its Prices and StatusTexts, with no database
            // involved.
            var services = new PluginServices();
            IDataFeedPlugin plugin = new ExcelHistoricalDataImporter();
            plugin.Initialize(services.Context(), services);
            var path = Pick("Ticker,DateTime,Open,High,Low,Close\r\nXLH,12/01/2025 00:30:00,10,11,9,10.5\r\nXLH,12/02/2025,10.5,12,10,11.5\r\n");

            // The instrument exists only in memory, with ID 7 and ticker XLH, the ticker every row
            // of the file carries.
            services.DownloadElements.OnNext(new DownloadCommand { Instrument = new Instrument { ID = 7, Ticker = "XLH" }, BarSize = BarSize.EndOfDay });
            File.Delete(path);

            // A DateTime column's time of 00:30 is kept, while the date-only row still gets 18:00.
            // With no Volume column, each bar's volume is 0.
            Assert.Equal(new[] { new DateTime(2025, 12, 1, 0, 30, 0), new DateTime(2025, 12, 2, 18, 0, 0) }, services.Prices.Select(p => p.Date));
            Assert.Equal(new decimal?[] { 0m, 0m }, services.Prices.Select(p => p.Volume));
        }

        [Fact]
        public void ExcelPriceHistoryNamesAMissingColumnAndPublishesNothing()
        {
            var services = new PluginServices();
            IDataFeedPlugin plugin = new ExcelHistoricalDataImporter();
            plugin.Initialize(services.Context(), services);
            // The date column is named Day, so the plugin finds no Date column and reports that
            // instead of publishing.
            var path = Pick("Ticker,Day,Open,High,Low,Close,Volume\r\nXLH,12/01/2025,10,11,9,10.5,1000\r\n");

            services.DownloadElements.OnNext(new DownloadCommand { Instrument = new Instrument { ID = 7, Ticker = "XLH" }, BarSize = BarSize.EndOfDay });
            File.Delete(path);

            Assert.Contains("Date column is missing", services.StatusTexts);
            Assert.Empty(services.Prices);
        }
    }
}
