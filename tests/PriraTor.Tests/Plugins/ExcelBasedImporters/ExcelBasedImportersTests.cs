/*
 * Runs the importers of the ExcelBasedImporters assembly, and a few others, on CSV, XLSX,
 * SpreadsheetML and pasted text built by the tests. Parse writes the file to a temp path,
 * initialises the importer with a fresh PluginServices context, and switches the thread to en-US.
 * It then calls the importer's non-public parser by reflection, ParseFile unless another name is
 * given. Text and Xlsx produce the file contents, and Lines turns each trade into one string of
 * ticker, type, quantity, price, commission, time and expiry, preferring the trade's instrument
 * when it has one. Tests then compare those strings or read statement fields directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using ExcelBasedImporters;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    /// <summary>
    /// xUnit runs the test classes of one named collection one after the other, so these tests
    /// never run in parallel with another class placed in "Import plugins".
    /// </summary>
    [Collection("Import plugins")]
    public class ExcelBasedImportersTests
    {
        // The importer as the host joins it (Initialize), then its file parser on a file the test writes.
        private static List<Statement> Parse(IImportPlugin importer, string extension, Action<string> write, string method = "ParseFile", params object[] more)
        {
            // The GUID keeps file names distinct. The test chooses the extension, since the same
            // importer, such as Excel, is fed .csv, .xlsx and .xml files.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            write(path);
            var culture = Thread.CurrentThread.CurrentCulture;
            // en-US is set after the file is written and before Initialize and the parse.
            // Month-first dates such as 03/01/2021 therefore read as March 1, and prices use a
            // decimal point; the saved culture is restored in finally.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var services = new PluginServices();
                importer.Initialize(services.Context());
                // The path is always the first argument and any extra arguments follow it;
                // Takion's ParseFile, for example, takes the trade day after the path. An
                // exception thrown by the parser reaches the test wrapped in
                // TargetInvocationException.
                var result = importer.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(importer, new object[] { path }.Concat(more).ToArray());
                // Parsers return either a list of statements or one statement. A single statement
                // is wrapped so every caller gets a list, and a null result becomes a list holding
                // one null.
                return result as List<Statement> ?? new List<Statement> { (Statement)result };
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                // The file is deleted in finally, whether the parser returned or threw.
                File.Delete(path);
            }
        }

        // One line a trade: ticker, type, quantity, price, commission, date and time, expiry.
        private static string[] Lines(Statement statement) => statement.Trades.Select(t => string.Join(" ", t.Instrument?.Ticker ?? t.Ticker, T(t.Instrument?.Type ?? t.Type),
            N(t.Quantity), N(t.OriginalPrice), N(t.CommissionInBaseCurrency), t.Date.ToString("yyyy-MM-dd HH:mm"), (t.Instrument?.ExpirationDate ?? t.ExpirationDate) is DateTime e && e > DateTime.MinValue && e.Year < 9999 ? e.ToString("yyyy-MM-dd") : "").Trim()).ToArray();

        /// <summary>
        /// These are the seven instrument types Lines prints by name. T maps each of them to its
        /// fixed name by index, and any other type to its integer value.
        /// </summary>
        private static readonly InstrumentType[] Types = { InstrumentType.None, InstrumentType.Stock, InstrumentType.Option, InstrumentType.Future, InstrumentType.FOP, InstrumentType.Forex, InstrumentType.CFD };

        private static string T(InstrumentType t) => Array.IndexOf(Types, t) >= 0 ? new[] { "None", "Stock", "Option", "Future", "FOP", "Forex", "CFD" }[Array.IndexOf(Types, t)] : ((int)t).ToString();

        /// <summary>
        /// Formats up to five decimals with trailing zeros dropped and '.' as separator: 120.50m
        /// gives 120.5, 1000m gives 1000, and 1.25m gives 1.25.
        /// </summary>
        private static string N(decimal d) => d.ToString("0.#####", CultureInfo.InvariantCulture);

        /// <summary>
        /// Parses text written with the given extension, requires exactly one statement, and
        /// returns that statement's trades as Lines strings.
        /// </summary>
        private static string[] Csv(IImportPlugin importer, string content, string extension = ".csv") => Lines(Assert.Single(Parse(importer, extension, Text(content))));

        /// <summary>
        /// Writes UTF-8 without a byte order mark, so the first header name starts with its own
        /// text.
        /// </summary>
        private static Action<string> Text(string content) => path => File.WriteAllText(path, content, new UTF8Encoding(false));

        // A workbook with one sheet per (name, rows); text cells inline, numbers as numbers.
        private static Action<string> Xlsx(params (string Name, object[][] Rows)[] sheets) => path =>
        {
            // The SpreadsheetML main namespace and the relationships namespace; r:id attributes
            // and relationship types are built from the second.
            const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            // FileMode.Create makes a new package; disposing it at the end of the block writes the
            // parts and content types to the file.
            using (var package = Package.Open(path, FileMode.Create))
            {
                // The package-level officeDocument relationship is how a reader finds
                // /xl/workbook.xml as the main part.
                var workbook = package.CreatePart(new Uri("/xl/workbook.xml", UriKind.Relative), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml");
                package.CreateRelationship(workbook.Uri, TargetMode.Internal, rel + "/officeDocument");
                var names = new StringBuilder();
                for (int s = 0; s < sheets.Length; s++)
                {
                    var sheet = package.CreatePart(new Uri($"/xl/worksheets/sheet{s + 1}.xml", UriKind.Relative), "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml");
                    // Sheet s is part sheet{s+1}.xml with relationship id rId{s+1}. The sheet
                    // entry appended to names uses the same id, which ties each sheet name to its
                    // part, so importers can look a sheet up by name.
                    workbook.CreateRelationship(sheet.Uri, TargetMode.Internal, rel + "/worksheet", "rId" + (s + 1));
                    names.Append($"<sheet name=\"{sheets[s].Name}\" sheetId=\"{s + 1}\" r:id=\"rId{s + 1}\"/>");
                    var data = new StringBuilder();
                    var rows = sheets[s].Rows;
                    // Rows are numbered from 1, and each cell reference is a column letter, 'A' +
                    // i, plus the row number. A row therefore stays within columns A to Z only up
                    // to 26 cells.
                    for (int r = 0; r < rows.Length; r++)
                        data.Append($"<row r=\"{r + 1}\">" + string.Concat(rows[r].Select((c, i) => $"<c r=\"{(char)('A' + i)}{r + 1}\"" +
                            (c is string t ? $" t=\"inlineStr\"><is><t>{t}</t></is></c>" : c is DateTime d ? $" s=\"1\"><v>{d.ToOADate().ToString(CultureInfo.InvariantCulture)}</v></c>" : $"><v>{Convert.ToString(c, CultureInfo.InvariantCulture)}</v></c>"))) + "</row>");
                    Write(sheet, $"<worksheet xmlns=\"{main}\"><sheetData>{data}</sheetData></worksheet>");
                }
                // Two cell formats: index 0 is general, and index 1 is the built-in date-and-time
                // format 22, which lets readers see the s="1" cells as dates.
                var styles = package.CreatePart(new Uri("/xl/styles.xml", UriKind.Relative), "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml");
                // The styles relationship id rIdS cannot clash with the sheets' rId1, rId2 and so
                // on.
                workbook.CreateRelationship(styles.Uri, TargetMode.Internal, rel + "/styles", "rIdS");
                Write(styles, $"<styleSheet xmlns=\"{main}\"><cellXfs count=\"2\"><xf numFmtId=\"0\"/><xf numFmtId=\"22\" applyNumberFormat=\"1\"/></cellXfs></styleSheet>");
                // The workbook part is written last, once names holds every sheet entry.
                Write(workbook, $"<workbook xmlns=\"{main}\" xmlns:r=\"{rel}\"><sheets>{names}</sheets></workbook>");
            }
        };

        /// <summary>
        /// Writes the XML into the part as UTF-8 without a byte order mark; disposing the writer
        /// flushes it into the part's stream.
        /// </summary>
        private static void Write(PackagePart part, string xml)
        {
            using (var writer = new StreamWriter(part.GetStream(FileMode.Create), new UTF8Encoding(false)))
                writer.Write(xml);
        }

        [Fact]
        public void ExcelTemplateCsvTradesKeepAssetCategoryOptionFieldsAndTags()
        {
            // Columns are found by header name. The two rows give a stock with the tags swing and
            // tech, and a sold call with strike, multiplier, expiry and underlying.
            var statement = Assert.Single(Parse(new ExcelBasedImporters.Excel(), ".csv", Text(
                "TransactionID,DateTime,Ticker,Description,Quantity,Price,Commission,Asset Category,Multiplier,Currency,Conversion Rate,Expiration Date,Call or Put,Strike,Note,Exchange,Tags,Underlying Symbol\r\n" +
                "T1,03/01/2021 09:30,AAPL,Apple,100,120.50,-1.00,Stock,1,USD,1,,,,,NASDAQ,swing;tech,\r\n" +
                "T2,03/02/2021 10:00,AAPL 210319C130,Apple call,-2,3.10,-1.30,Option,100,USD,1,03/19/2021,Call,130,,CBOE,,AAPL\r\n")));

            Assert.Equal(2, statement.Trades.Count);
            var stock = statement.Trades[0];
            Assert.Equal("T1", stock.TransactionID);
            Assert.Equal(new DateTime(2021, 3, 1, 9, 30, 0), stock.Date);
            Assert.Equal(120.50m, stock.OriginalPrice);
            Assert.Equal(InstrumentType.Stock, stock.Type);
            Assert.Equal(new[] { "swing", "tech" }, stock.Tags);
            var option = statement.Trades[1];
            Assert.Equal(InstrumentType.Option, option.Type);
            Assert.Equal(OptionType.Call, option.OptionType);
            Assert.Equal(130m, option.Strike);
            Assert.Equal(100m, option.Multiplier);
            Assert.Equal(-2m, option.Quantity);
            Assert.Equal(new DateTime(2021, 3, 19), option.ExpirationDate);
            Assert.Equal("AAPL", option.UnderlyingSymbol);
        }

        [Fact]
        public void ExcelTemplateXlsxSheetsAreReadByTheirNames()
        {
            // Two sheets, named Transactions and Cash Transactions, give two statements: trades
            // first and cash second, here in sheet order.
            var statements = Parse(new ExcelBasedImporters.Excel(), ".xlsx", Xlsx(
                ("Transactions", new[]
                {
                    new object[] { "TransactionID", "DateTime", "Ticker", "Quantity", "Price", "Commission", "Multiplier", "Exchange" },
                    new object[] { "T1", "03/01/2021 09:30", "MSFT", 10, 230.5, -1, 1, "NASDAQ" },
                }),
                ("Cash Transactions", new[]
                {
                    new object[] { "Date", "Value", "Transaction Type", "Description", "Currency", "Conversion Rate" },
                    new object[] { "03/01/2021", 1000, "Deposit", "Wire in", "USD", 1 },
                    new object[] { "03/05/2021", 12.5, "Dividend", "MSFT dividend", "USD", 1 },
                })));

            Assert.Equal(2, statements.Count);
            var trade = Assert.Single(statements[0].Trades);
            Assert.Equal("MSFT", trade.Ticker);
            Assert.Equal(230.5m, trade.OriginalPrice);
            Assert.Equal(10m, trade.Quantity);
            // Deposit and Dividend in the Transaction Type column map onto the enum values of the
            // same names.
            Assert.Equal(new[] { CashTransactionType.Deposit, CashTransactionType.Dividend }, statements[1].CashTransactions.Select(c => c.TransactionType).ToArray());
            Assert.Equal(12.5m, statements[1].CashTransactions[1].Value);
        }

        [Fact]
        public void ExcelTemplateCashRowWithoutTypeIsOtherAndBlankRowsAreSkipped()
        {
            // Transaction Type is the last column here, so cash columns are found by name. The
            // second row stops after four cells, and the third row has none.
            var statement = Assert.Single(Parse(new ExcelBasedImporters.Excel(), ".xlsx", Xlsx(("Cash Transactions", new[]
            {
                new object[] { "Date", "Value", "Description", "Currency", "Conversion Rate", "Transaction Type" },
                new object[] { "03/01/2021", 1000, "Wire in", "USD", 2, "Deposit" },
                new object[] { "03/02/2021", -5, "Fee", "USD" },
                new object[] { },
            }))));
            // The second row has no rate and no type: rate 1 and type Other.
            Assert.Equal(new[] { $"{CashTransactionType.Deposit} 1000 2", $"{CashTransactionType.Other} -5 1" }, statement.CashTransactions.Select(c => $"{c.TransactionType} {N(c.Value)} {N(c.ConversionRate.Value)}"));
        }

        [Fact]
        public void ExcelTemplateSpreadsheetXmlEquitySheetGivesTotalEquity()
        {
            // A SpreadsheetML 2003 workbook in a .xml file, with a worksheet named Equity whose
            // rows hold date and value pairs.
            var statement = Assert.Single(Parse(new ExcelBasedImporters.Excel(), ".xml", Text(
                "<?xml version=\"1.0\"?><Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">" +
                "<Worksheet ss:Name=\"Equity\"><Table>" +
                "<Row><Cell><Data ss:Type=\"String\">Date</Data></Cell><Cell><Data ss:Type=\"String\">Value</Data></Cell></Row>" +
                "<Row><Cell><Data ss:Type=\"String\">03/01/2021</Data></Cell><Cell><Data ss:Type=\"Number\">10500.25</Data></Cell></Row>" +
                "<Row><Cell><Data ss:Type=\"String\">03/02/2021</Data></Cell><Cell><Data ss:Type=\"Number\">10750</Data></Cell></Row>" +
                "</Table></Worksheet></Workbook>")));

            // Each data row gives one equity entry in row order: 10500.25 on March 1 and 10750 on
            // March 2.
            Assert.Equal(new[] { 10500.25m, 10750m }, statement.TotalEquity.Select(e => e.Value));
            Assert.Equal(new DateTime(2021, 3, 2), statement.TotalEquity[1].Date);
        }

        // The online contract base as an importer derives it. Its service host does not answer here.
        private class OnlineContracts : OnlineFuturesContractSupportedExcelImporterBase
        {
            /// <summary>
            /// Only the abstract members are filled in, with no processing, so the base class can
            /// be created and its GetContract called on its own.
            /// </summary>
            protected override string ImportModuleName() => "Test";
            protected override List<Statement> ProcessDataTable(System.Data.DataTable table, bool xlsx) => new List<Statement>();
            protected override bool ColumnsAreOK(System.Data.DataTable table) => true;
            /// <summary>
            /// Exposes the protected GetContract with a code and fixed remaining arguments.
            /// </summary>
            public RequestsResponses.FuturesMultiplierService.FuturesContractResponse Contract(string code) => GetContract(code, "E-mini", "USD", 2021, 3);
        }

        [Fact]
        public void OnlineContractLookupThatCannotReachItsServiceTakesTheLocalContractList()
        {
            var contract = new OnlineContracts().Contract("ESH1");
            // The local list answers ESH1 with underlying ES, multiplier 50 and an expiry of 18
            // March 2011: a 2011 contract, not one of 2021.
            Assert.Equal(("ES", 50f, new DateTime(2011, 3, 18)), (contract.Ticker, contract.Multiplier, contract.ExpirationDate));
        }

        [Fact]
        public void SchwabReadsTheTransactionsTableOldestFirst()
        {
            var statement = Assert.Single(Parse(new Schwab(), ".csv", Text(
                "\"Transactions  for account XXXX-1234 as of 03/05/2021\"\r\n" +
                "\"Date\",\"Action\",\"Symbol\",\"Description\",\"Quantity\",\"Price\",\"Fees & Comm\",\"Amount\"\r\n" +
                "\"03/04/2021\",\"Qualified Dividend\",\"AAPL\",\"APPLE INC\",\"\",\"\",\"\",\"$20.50\"\r\n" +
                "\"03/03/2021\",\"Sell\",\"AAPL 03/19/2021 130.00 C\",\"CALL APPLE INC\",\"1\",\"$3.10\",\"$0.65\",\"$309.35\"\r\n" +
                "\"03/02/2021\",\"Buy\",\"AAPL\",\"APPLE INC\",\"100\",\"$120.50\",\"$4.95\",\"-$12054.95\"\r\n" +
                "\"03/02/2021\",\"Buy\",\"AAPL\",\"APPLE INC\",\"50\",\"$121.00\",\"$0\",\"-$6050.00\"\r\n")));

            // The title line before the header is passed over and the dividend row is not a trade,
            // which leaves three trades, read from the bottom of the file upward.
            Assert.Equal(3, statement.Trades.Count);
            // The file lists the 50 at 121.00 last, so read bottom up it becomes the first trade,
            // at 10:00; the 100 at 120.50 comes second, at 10:01.
            Assert.Equal(new DateTime(2021, 3, 2, 10, 0, 0), statement.Trades[0].Date);
            // A second trade of the ticker that day follows the first by a minute.
            Assert.Equal(new DateTime(2021, 3, 2, 10, 1, 0), statement.Trades[1].Date);
            Assert.Equal(120.50m, statement.Trades[1].OriginalPrice);
            // Dollar signs are dropped: $4.95 gives 4.95.
            Assert.Equal(4.95m, statement.Trades[1].CommissionInBaseCurrency);
            var option = statement.Trades[2];
            Assert.Equal(InstrumentType.Option, option.Type);
            // The Sell row's symbol AAPL 03/19/2021 130.00 C gives a call on AAPL with a negative
            // quantity.
            Assert.Equal(-1m, option.Quantity);
            Assert.Equal(OptionType.Call, option.OptionType);
            Assert.Equal("AAPL", option.UnderlyingSymbol);
            var dividend = Assert.Single(statement.CashTransactions);
            Assert.Equal(CashTransactionType.Dividend, dividend.TransactionType);
            Assert.Equal(20.50m, dividend.Value);
        }

        [Fact]
        public void TDAmeritradeSortsTradesFromCashByDescriptionAndStopsAtEndOfFile()
        {
            var statement = Assert.Single(Parse(new TDAmeritrade(), ".csv", Text(
                "DATE,TRANSACTION ID,DESCRIPTION,QUANTITY,SYMBOL,PRICE,COMMISSION,AMOUNT,REG FEE,NET CASH BALANCE\r\n" +
                "03/01/2021,1001,Bought 100 AAPL @ 120.5,100,AAPL,120.5,0.00,-12050.00,0,1000\r\n" +
                "03/02/2021,1002,Sold 1 AAPL Mar 19 2021 130.0 Call @ 3.1,1,AAPL Mar 19 2021 130.0 Call,3.1,0.65,309.35,0,1309\r\n" +
                "03/04/2021,1003,ORDINARY DIVIDEND (AAPL),,AAPL,,,20.50,,1330\r\n" +
                "***END OF FILE***,,,,,,,,,\r\n" +
                "03/05/2021,1004,Bought 1 MSFT @ 230,1,MSFT,230,0,-230,0,1100\r\n")));

            // Two trades: the MSFT row after the end-of-file marker is never read, and the
            // dividend row goes to cash.
            Assert.Equal(2, statement.Trades.Count);
            Assert.Equal(1m, statement.Trades[0].Multiplier);
            var option = statement.Trades[1];
            // The option description gives AAPL as ticker, a call, and expiry March 19, 2021; Sold
            // makes the quantity −1.
            Assert.Equal("AAPL", option.Ticker);
            Assert.Equal(InstrumentType.Option, option.Type);
            Assert.Equal(OptionType.Call, option.OptionType);
            Assert.Equal(-1m, option.Quantity);
            Assert.Equal(new DateTime(2021, 3, 19), option.ExpirationDate);
            Assert.Equal(CashTransactionType.Dividend, Assert.Single(statement.CashTransactions).TransactionType);
        }

        [Fact]
        public void TDAmeritradeReadsThousandsInTheQuantityAndSpacesSameDayOptionTradesByAMinute()
        {
            var statement = Assert.Single(Parse(new TDAmeritrade(), ".csv", Text(
                "DATE,TRANSACTION ID,DESCRIPTION,QUANTITY,SYMBOL,PRICE,COMMISSION,AMOUNT,REG FEE,NET CASH BALANCE\r\n" +
                "03/01/2021,1001,Bought 1000 AAPL @ 120.5,\"1,000\",AAPL,120.5,0.00,-120500.00,0,1000\r\n" +
                "03/02/2021,1002,Sold 1 AAPL Mar 19 2021 130.0 Call @ 3.1,1,AAPL Mar 19 2021 130.0 Call,3.1,0.65,309.35,0,1309\r\n" +
                "03/02/2021,1003,Sold 1 AAPL Mar 19 2021 130.0 Call @ 3.2,1,AAPL Mar 19 2021 130.0 Call,3.2,0.65,319.35,0,1628\r\n")));

            // The quoted 1,000 is one field and reads as 1000.
            Assert.Equal(new[] { 1000m, -1m, -1m }, statement.Trades.Select(t => t.Quantity));
            // The two option sales of March 2 are placed at 10:00 and 10:01.
            Assert.Equal(new[] { new DateTime(2021, 3, 2, 10, 0, 0), new DateTime(2021, 3, 2, 10, 1, 0) }, statement.Trades.Skip(1).Select(t => t.Date));
        }

        [Fact]
        public void NinjaTraderTradeListGivesEntryAndExitPerRowAndOneStatementPerAccount()
        {
            var statements = Parse(new ExcelBasedImporters.NinjaTrader(), ".csv", Text(
                "Trade number,Instrument,Account,Strategy,Market pos.,Qty,Entry price,Exit price,Entry time,Exit time,Entry name,Exit name,Profit,Cum. net profit,Commission\r\n" +
                "1,AAPL,Sim101,Breakout,Long,100,120.50,121.00,3/1/2021 9:30:00 AM,3/1/2021 10:00:00 AM,Entry,Target,50.00,50.00,2.00\r\n" +
                "2,MSFT,Live1,Fade,Short,10,230.00,228.00,3/2/2021 9:45:00 AM,3/2/2021 11:15:00 AM,Sell,Cover,20.00,70.00,1.00\r\n"));

            // Each account, Sim101 and Live1, gets its own statement.
            Assert.Equal(2, statements.Count);
            var trades = statements[0].Trades;
            Assert.Equal(2, trades.Count);
            Assert.Equal("AAPL", trades[0].Instrument.Ticker);
            Assert.Equal(100m, trades[0].Quantity);
            // The row's commission of 2.00 is split between entry and exit, 1.00 each.
            Assert.Equal(1.00m, trades[0].CommissionInBaseCurrency);
            // The tags are the strategy and the entry name.
            Assert.Equal(new[] { "Breakout", "Entry" }, trades[0].Tags);
            Assert.Equal(-100m, trades[1].Quantity);
            Assert.Equal(121.00m, trades[1].OriginalPrice);
            // The exit trade points at its entry through OpenTransactionID, and its price is the
            // exit price, 121.00.
            Assert.Equal(trades[0].TransactionID, trades[1].OpenTransactionID);
            // The short MSFT row opens at −10 and closes at +10.
            Assert.Equal(new[] { -10m, 10m }, statements[1].Trades.Select(t => t.Quantity));
        }

        [Fact]
        public void TradeStationPasteTakesFilledOrdersAndFuturesFromItsContractTable()
        {
            // The table as DoImport builds it from the clipboard text (tabs read as ';').
            var table = new PriraTor.Plugin.Utils.CSVReader((
                "Filled/Canceled\tSymbol\tType\tQty Filled\tFilled Price\tOrder Status\tOrder#\tCommission\tSpread\tContract Exp Date\r\n" +
                "3/2/2021 10:15:00 AM\tESH21\tSell\t1\t3850.25\tFilled\t1002\t2.50\t\t19-Mar-21\r\n" +
                "3/2/2021 9:45:00 AM\tESH21\tBuy\t1\t3840.00\tFilled\t1001\t2.50\t\t19-Mar-21\r\n" +
                "3/1/2021 9:31:00 AM\tAAPL\tBuy\t100\t120.50\tFilled\t1000\t1.00\t\t\r\n" +
                "3/1/2021 9:30:00 AM\tMSFT\tBuy\t5\t230\tCancelled\t999\t\t\t\r\n").Replace('\t', ';')) { ListSeparator = ";" }.GetDataTables(null).Single();
            // ProcessDataTable is called directly with the prepared table and false. Initialize
            // and the call both run under en-US, so 3/2/2021 reads as March 2.
            var importer = new TradeStation();
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            List<Statement> statements;
            try
            {
                ((IImportPlugin)importer).Initialize(new PluginServices().Context());
                statements = (List<Statement>)typeof(TradeStation).GetMethod("ProcessDataTable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(importer, new object[] { table, false });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            var trades = Assert.Single(statements).Trades;
            // The cancelled MSFT order 999 is dropped, and the filled ones come oldest first, 1000
            // to 1002, although the paste lists them newest first.
            Assert.Equal(new[] { "1000", "1001", "1002" }, trades.Select(t => t.TransactionID).ToArray());
            Assert.Equal(InstrumentType.Stock, trades[0].Instrument.Type);
            var future = trades[2].Instrument;
            Assert.Equal(InstrumentType.Future, future.Type);
            // ESH21 resolves to a future on ES with multiplier 50, expiring on 19 March 2021 as
            // its Contract Exp Date says; the sell makes −1.
            Assert.Equal(50m, future.Multiplier);
            Assert.Equal("ES", future.UnderlyingSymbol);
            Assert.Equal(new DateTime(2021, 3, 19), future.ExpirationDate);
            Assert.Equal(-1m, trades[2].Quantity);
            Assert.Equal(3850.25m, trades[2].OriginalPrice);
        }

        [Fact]
        public void FCStoneFutureTakesTheExpiryRuleOfItsContract()
        {
            var statement = Assert.Single(Parse(new FCStone(), ".csv", Text(
                "PRECID,PFIRM,POFFIC,PACCT,PCTYM,PCURSY,PSTYPE,PSUBTY,PSTRIK,PEXPDT,PTDATE,PQTY,PTPRIC,PBS,PSDSC1,PMULTF,PFC,PCOMM,PFEE1,PFEE2,PFEE3,PRECNO,PCLRID\r\n" +
                "T,F1,O2,1234,201512,USD,F,,0,20151230,20151201,2,1070.5,1,GOLD,100,GC,2.5,0.3,1.2,0.05,123,45\r\n")));

            var trade = Assert.Single(statement.Trades);
            // PCTYM 201512 with futures code GC gives GCZ15; Z is the standard futures month code
            // for December.
            Assert.Equal("GCZ15", trade.Instrument.Ticker);
            // Gold (GC) expires three business days before the month's end, not on the file's date.
            Assert.Equal(new DateTime(2015, 12, 29), trade.Instrument.ExpirationDate);
        }

        [Fact]
        public void AdvantageFuturesRowsTakeExpiryAndDescriptionFromTheContractService()
        {
            // BUY/SELL 1 buys and 2 sells. The commission in Lines is 2.5 + 0.5 = 3, the
            // commission plus the clearing fee, and date-only rows are placed at 10:00.
            var statement = Assert.Single(Parse(new AdvantageFutures(), ".csv", Text(
                "TRADE DATE,ACCOUNT,BUY/SELL,QTY,FUTURES CODE,YYYY/MM,TRADE PRICE,COMMISSION,FEE 1 (CLEARING),CURRENCY CODE,CONTRACT NAME,MULTIPLIER\r\n" +
                "20241105,A1,1,2,ES,202412,5750.25,2.5,0.5,USD,E-MINI S&P,50\r\n20241106,A1,2,2,ES,202412,5760.5,2.5,0.5,USD,E-MINI S&P,50\r\n")));

            // The service's third Friday of December 2024, not the first of the month the file names.
            Assert.Equal(new[] { "ES Future 2 5750.25 3 2024-11-05 10:00 2024-12-20", "ES Future -2 5760.5 3 2024-11-06 10:00 2024-12-20" }, Lines(statement));
            Assert.Equal(50m, statement.Trades[1].Instrument.Multiplier);
            // The description differs from the file's CONTRACT NAME, which reads E-MINI S&P.
            Assert.Equal("E-mini S&P 500", statement.Trades[1].Instrument.Description);
        }

        [Fact]
        public void NanoTraderXmlPairsOpeningAndClosingRowsAndBooksDeposits()
        {
            var statement = Assert.Single(Parse(new ExcelBasedImporters.NanoTrader.NanoTraderImporter(), ".xml", Text(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><Kontoauszug ReportDate=\"05/03/2021\">" +
                "<Transaction><Schlussdatum>02/03/2021 15:00:00</Schlussdatum><Details>CFD DAX</Details><SchließendeSeriennr>C1</SchließendeSeriennr><EröffnendeSeriennr>O1</EröffnendeSeriennr>" +
                "<Aktion>Verkauf</Aktion><Menge>2</Menge><OpenPreis>14000</OpenPreis><SchließenSiePreis>14050</SchließenSiePreis><AccountCcy>EUR</AccountCcy><GewinnVerlust>100</GewinnVerlust></Transaction>" +
                "<Transaction><Schlussdatum>01/03/2021 09:00:00</Schlussdatum><Details>money in</Details><SchließendeSeriennr/><EröffnendeSeriennr/><AccountCcy>EUR</AccountCcy><GewinnVerlust>5000</GewinnVerlust></Transaction>" +
                "</Kontoauszug>")));

            // The row with empty serial numbers becomes a deposit of 5000; the CFD row gives an
            // opening trade O1_O and a closing trade C1_C from its two serial numbers.
            var deposit = Assert.Single(statement.CashTransactions);
            Assert.Equal(CashTransactionType.Deposit, deposit.TransactionType);
            Assert.Equal(5000m, deposit.Value);
            Assert.Equal(2, statement.Trades.Count);
            var open = statement.Trades.Single(t => t.TransactionID == "O1_O");
            var close = statement.Trades.Single(t => t.TransactionID == "C1_C");
            Assert.Equal(2m, open.Quantity);
            Assert.Equal(14000m, open.OriginalPrice);
            Assert.Equal(-2m, close.Quantity);
            // The details CFD DAX give the ticker DAX. The multiplier works out as 100 / ((14050 −
            // 14000) × 2) = 1.
            Assert.Equal("DAX", close.Instrument.Ticker);
            // 100 profit over 50 points on 2 contracts.
            Assert.Equal(1m, close.Instrument.Multiplier);
        }
            /// <summary>
            /// Column OA holds B or S. The file lists the buy first, yet Lines starts with the
            /// sale. Commission 1.5 is Comm. 1.00 plus NASD 0.5, and the $ signs are dropped.
            /// </summary>
            [Fact]
        public void HoldBrothersSellsOfColumnOAAreNegative() => Assert.Equal(new[] { "AAPL Stock -100 121 1.5 2021-03-01 10:00", "AAPL Stock 100 120.5 1.5 2021-03-01 09:30" }, Csv(new HoldBrothers(),
            "Date,Time,Stock,OA,Price,Qty,MMID,SEC,NASD,NYSE,Comm.\r\n03/01/2021,09:30:00,AAPL,B,$120.50,100,ARCA,0,0.5,0,1.00\r\n03/01/2021,10:00:00,AAPL,S,$121.00,100,ARCA,0,0.5,0,1.00\r\n"));

        /// <summary>
        /// The file lists the sale first; Lines are oldest first, the buy on March 1 and the sale
        /// on March 2, both at midnight since the file has no times. Brokerage+GST gives 19.95.
        /// </summary>
        [Fact]
        public void WestpacSellsAreNegativeAndOldestFirst() => Assert.Equal(new[] { "BHP Stock 100 40.5 19.95 2021-03-01 00:00", "BHP Stock -100 42 19.95 2021-03-02 00:00" }, Csv(new Westpac(),
            "Code,Company,Date,Type,Quantity,Unit Price ($),Trade Value ($),Brokerage+GST ($),GST ($),Contract Note,Total Value ($)\r\n" +
            "BHP,BHP GROUP,03/02/2021,Sell,100,42.00,4200.00,19.95,1.81,C2,4180.05\r\nBHP,BHP GROUP,03/01/2021,Buy,100,40.50,4050.00,19.95,1.81,C1,4069.95\r\n"));

        [Fact]
        public void ZerodhaTradebookXlsxJoinsDateAndTime()
        {
            // The title row and the empty first column put the header at B2. The time cell is a
            // DateTime on 30 December 1899, day zero of OA dates, so only its time of day is
            // joined to the trade date.
            var statement = Assert.Single(Parse(new Zerodha(), ".xlsx", Xlsx(("Tradebook", new[]
            {
                new object[] { "Tradebook for 2021" },
                new object[] { "", "Trade date", "Trade time", "Exchange", "Symbol", "Type", "Qty", "Rate", "Order no", "Trade no" },
                new object[] { "", "01-03-2021", new DateTime(1899, 12, 30, 9, 15, 0), "NSE", "INFY", "B", 10, 1300.5, "O1", "T1" },
                new object[] { "", "02-03-2021", new DateTime(1899, 12, 30, 14, 5, 0), "NSE", "INFY", "S", 10, 1320, "O2", "T2" },
            }))));
            // Trade dates are day first: 01-03-2021 is March 1 and 02-03-2021 is March 2. S makes
            // the second quantity −10.
            Assert.Equal(new[] { "INFY Stock 10 1300.5 0 2021-03-01 09:15", "INFY Stock -10 1320 0 2021-03-02 14:05" }, Lines(statement));
        }

        /// <summary>
        /// The Total row has 10 in its second cell, the Trade date column, and adds no trade.
        /// </summary>
        [Fact]
        public void ZerodhaSkipsATotalsRowWithANumberInTheSecondCell() => Assert.Equal(new[] { "INFY Stock 10 1300.5 0 2021-03-01 09:15" }, Lines(Assert.Single(Parse(new Zerodha(), ".xlsx", Xlsx(("Tradebook", new[]
        {
            new object[] { "Tradebook for 2021" },
            new object[] { "", "Trade date", "Trade time", "Exchange", "Symbol", "Type", "Qty", "Rate", "Order no", "Trade no" },
            new object[] { "", "01-03-2021", new DateTime(1899, 12, 30, 9, 15, 0), "NSE", "INFY", "B", 10, 1300.5, "O1", "T1" },
            new object[] { "Total", 10 },
        }))))));

        [Fact]
        public void AgenaTraderRowGivesOpenAndCloseTradesWithHalfTheCommission()
        {
            // Each row gives an opening and a closing trade. The ES row is Short, so it opens at
            // −1 at 3850 and closes at +1 at 3840.
            var statement = Assert.Single(Parse(new AgenaTrader(), ".csv", Text(
                "Account,Exchange,Type,Symbol,Instrument Name,Direction,Entry Time,Entry Price,Exit Time,Exit Price,Volume,Exit Currency,P&L,Commissions,Entry Reason,Exit Reason\r\n" +
                "A1,CME,Future,ES,E-mini,Short,03/01/2021 09:30,3850,03/01/2021 10:00,3840,1,USD,500,4,Breakout,Target\r\n" +
                "A1,NASDAQ,Stock,AAPL,Apple,Long,03/02/2021 09:30,120,03/02/2021 15:00,121,10,USD,10,2,,\r\n")));
            // Each trade gets half the row's commission: 4 gives 2 and 2, and 2 gives 1 and 1.
            Assert.Equal(new[] { "ES Future -1 3850 2 2021-03-01 09:30", "ES Future 1 3840 2 2021-03-01 10:00", "AAPL Stock 10 120 1 2021-03-02 09:30", "AAPL Stock -10 121 1 2021-03-02 15:00" }, Lines(statement));
            // The row's figures agree: a P&L of 500 on a 10-point move of one contract is 50 per
            // point.
            Assert.Equal(50m, statement.Trades[0].Multiplier);
            // Only the entry reason becomes a tag; Target does not.
            Assert.Equal(new[] { "Breakout" }, statement.Trades[0].Tags);
        }

        [Fact]
        public void AgenaTraderCfdCurrencyIsDecidedByTheSymbolsFirstRowThatParses()
        {
            // The first row's entry time cannot be read: it is reported, and the next row's P&L (12 against 10 from the prices) decides USD.
            var statement = Assert.Single(Parse(new AgenaTrader(), ".csv", Text(
                "Account,Exchange,Type,Symbol,Instrument Name,Direction,Entry Time,Entry Price,Exit Time,Exit Price,Volume,Exit Currency,P&L,Commissions,Entry Reason,Exit Reason\r\n" +
                "A1,OTC,CFD,DAX,Germany 30,Long,pending,14000,03/01/2021 10:00,14010,1,EUR,12,0,,\r\n" +
                "A1,OTC,CFD,DAX,Germany 30,Long,03/02/2021 09:30,14000,03/02/2021 10:00,14010,1,EUR,12,0,,\r\n")));
            // Both trades are the open and close of the second row. The first row, whose entry
            // time is pending, gives none.
            Assert.Equal(new[] { "USD", "USD" }, statement.Trades.Select(t => t.Currency));
        }

        /// <summary>
        /// Commission is 1 + 0.25 = 1.25 and 1 + 0.30 = 1.3, and 093000 gives 09:30. The option's
        /// principal 620 over 2 × 3.10 gives a multiplier of 100. Mar '21 names no day, yet the
        /// option expires on 19 March 2021, that month's third Friday.
        /// </summary>
        [Fact]
        public void ApexClearingTradesTakeMultiplierFromPrincipalAndOptionsFromTheSymbol() => Assert.Equal(new[] { "AAPL Stock 100 120.5 1.25 2021-03-01 09:30", "AAPL210319C00130000 Option -2 3.1 1.3 2021-03-02 10:05 2021-03-19" }, Csv(new ApexClearing(),
            "AccountNumber,OfficeCode,TradeDate,ExecutionTime,TradeNumber,BuySellCode,Symbol,Quantity,Price,PrincipalAmount,CommissionGrossCalculated,OtherCommission,NetAmount,Currencycode\r\n" +
            "A1,O1,03/01/2021,093000,T1,B,AAPL - APPLE INC,100,120.50,12050,1,0.25,12051.25,USD\r\nA1,O1,03/02/2021,100500,T2,S,- AAPL Mar '21 @ 130 CALL,-2,3.10,-620,1,0.30,618.70,USD\r\n"));

        [Fact]
        public void BellDirectTakesCompletedOrdersOldestFirstAndGstAsCommission()
        {
            // The cancelled CBA order, with nothing filled, is left out. Completed orders come
            // oldest first with Brokerage 15 as their commission, and each one's GST of 1.5
            // becomes a cash transaction.
            var statement = Assert.Single(Parse(new BellDirect(), ".csv", Text(
                "Date Created,Date Transacted,Order ID,Description,Buy/Sell,Code,Qty,Qty Filled,Brokerage,GST,Average Transacted Price,Status,Contract Details\r\n" +
                "03/02/2021,03/02/2021,O3,BHP,Sell,BHP,100,100,15,1.5,42.00,Completed,C3\r\n03/02/2021,03/02/2021,O2,CBA,Buy,CBA,5,0,15,1.5,90.00,Cancelled,C2\r\n" +
                "03/01/2021,03/01/2021,O1,BHP,Buy,BHP,100,100,15,1.5,40.50,Completed,C1\r\n")));
            Assert.Equal(new[] { "BHP Stock 100 40.5 15 2021-03-01 00:00", "BHP Stock -100 42 15 2021-03-02 00:00" }, Lines(statement));
            Assert.Equal(new[] { 1.5m, 1.5m }, statement.CashTransactions.Select(c => c.Value));
        }

        /// <summary>
        /// Dates are read day first even under en-US: 15/03/2021 is March 15.
        /// </summary>
        [Fact]
        public void CommSecCsvSellsAreNegativeWithDatesDayFirst() => Assert.Equal(new[] { "CBA Stock 100 90 19.95 2021-03-01 00:00", "CBA Stock -100 95 19.95 2021-03-15 00:00" }, Csv(new ExcelBasedImporters.CommSec(),
            "Confirmation Number,Order Number,Trade Date,Buy/ Sell,Security,Units,Average Price ($),Brokerage (inc GST.),Net Proceeds ($),Settlement Date,Confirmation Status\r\n" +
            "C1,O1,01/03/2021,B,CBA,100,90.00,19.95,9019.95,03/03/2021,Confirmed\r\nC2,O2,15/03/2021,S,CBA,100,95.00,19.95,9480.05,17/03/2021,Confirmed\r\n"));

        /// <summary>
        /// The forex order quantity of 1 becomes 10000 units, while the CFD's −2 stays as given.
        /// 02:30:00 PM gives 14:30, and the commissions keep their negative sign.
        /// </summary>
        [Fact]
        public void LmaxForexQuantityIsInUnitsAndCfdKeepsItsMultiplier() => Assert.Equal(new[] { "EUR/USD Forex 10000 1.2 -0.25 2021-03-01 14:30", "UK 100 Cash CFD -2 6500 -1 2021-03-02 09:05" }, Csv(new LMAX(),
            "Order date,Order ID,Instrument,Currency,Order direction,Order type,Order quantity,Average fill price,Traded value,Commission (full precision),Status\r\n" +
            "03/01/2021 02:30:00 PM,1,EUR/USD,USD,Buy,Market,1,1.2,12000,-0.25,Filled\r\n03/02/2021 09:05:00 AM,2,UK 100 Cash,GBP,Sell,Market,-2,6500,13000,-1,Filled\r\n"));

        /// <summary>
        /// Commission adds both fees, 1 + 0.01 + 0.01 = 1.02; the 20210319 in the option symbol
        /// gives the expiry.
        /// </summary>
        [Fact]
        public void LightSpeedTradeRowsGiveStocksAndOptionsWithExpiryFromTheSymbol() => Assert.Equal(new[] { "AAPL Stock 100 120.5 1.02 2021-03-01 09:30", "AAPL 20210319C130 Option -2 3.1 1.3 2021-03-02 10:05 2021-03-19" }, Csv(new LightSpeed2(),
            "Account Number,Trade Date,Execution Time,Buy/Sell,Symbol,Security Type,Currency Code,Trade Number,Price,Qty,Principal Amount,Commission Amount,FeeSEC,FeeTAF,Raw Exec. Time,Transtype\r\n" +
            "A1,03/01/2021,09:30,B,AAPL,Equity,USD,T1,120.50,100,12050,1,0.01,0.01,03/01/2021 09:30:00,Trade\r\nA1,03/02/2021,10:05,S,AAPL 20210319C130,Call,USD,T2,3.10,-2,-620,1.3,0,0,03/02/2021 10:05:00,Trade\r\n"));
            /// <summary>
            /// The Account: row sets the statement's account id. The leg rows under the trade row
            /// become the trades, Sell at −2 and Buy at +2, and both legs form one complex position
            /// of two components.
            /// </summary>
            [Fact]
        public void OptionNetExplorerTradeRowsJoinTheirPositionPerAccount()
        {
            var statement = Assert.Single(Parse(new OptionNetExplorer(), ".csv", Text(
                ",Trade Id,Trade Name,Underlying,Status,Expiration,Trade Type,Open Date,Close Date,DTE,DIT,Max Margin\r\nAccount:ACC1,,,,,,,,,,,\r\n" +
                ",1,IC 1,SPX,Closed,03/19/2021,Iron Condor,03/01/2021,03/10/2021,18,9,5000\r\n,,Date,Action,Quantity,Symbol,Expiration,Description,,Price,Commission,\r\n" +
                ",,3/1/2021 9:45:00 AM,Sell,2,SPXW210319C3900,03/19/2021,SPX Mar 19 21 3900 Call,,3.5,1.3,\r\n,,3/10/2021 2:00:00 PM,Buy,2,SPXW210319C3900,03/19/2021,SPX Mar 19 21 3900 Call,,1.25,1.3,\r\n")));
            Assert.Equal("ACC1", statement.AccountID);
            Assert.Equal(new[] { "SPXW210319C3900 Option -2 3.5 1.3 2021-03-01 09:45 2021-03-19", "SPXW210319C3900 Option 2 1.25 1.3 2021-03-10 14:00 2021-03-19" }, Lines(statement));
            Assert.Equal(2, statement.ComplexPositions.Single().ComponentIDs.Count());
        }

        /// <summary>
        /// Commission adds Reg Fees: 8.95 + 0 = 8.95 and 9.95 + 0.02 = 9.97. Mar21 130 Call expires
        /// on 19 March 2021, and Sell to Open makes −2.
        /// </summary>
        [Fact]
        public void OptionsXpressSellsAreNegativeAndOptionsTakeTheirExpiry() => Assert.Equal(new[] { "AAPL Stock 100 120.5 8.95 2021-03-01 09:30", "AAPL210319C00130000 Option -2 3.1 9.97 2021-03-02 10:05 2021-03-19" }, Csv(new OptionsExpress(),
            "Execution Date,Order Number,Action Description,Quantity,Description,Price,Commission,Reg Fees,Total Cost\r\n" +
            "03/01/2021 09:30,1,Buy,100,AAPL - APPLE INC,120.50,8.95,0,12058.95\r\n03/02/2021 10:05,2,Sell to Open,2,AAPL Mar21 130 Call,3.10,9.95,0.02,610.03\r\n"));

        /// <summary>
        /// The file lists the option first, but Lines are oldest first. Amount plus commission,
        /// 618.70 + 1.30 = 620, over 2 contracts at 3.10 gives 100 per contract.
        /// </summary>
        [Fact]
        public void OptionsHouseRowsOldestFirstWithOptionMultiplierFromTheAmount() => Assert.Equal(new[] { "AAPL Stock 100 120.5 4.95 2021-03-01 09:30", "AAPL210319C00130000 Option -2 3.1 1.3 2021-03-02 10:05 2021-03-19" }, Csv(new OptionsHouse(),
            "Date,Time,TransactionID,Description,Symbol,Type,Side,Quantity,Price per unit,Amount,Commission,Fee,Type,Expiration Date,Strike,Underlier Symbol\r\n" +
            "2-Mar-21,10:05:00,T2,Sell to open,AAPL,Option,Sell,2,3.10,618.70,1.30,0,Call,19-Mar-21,130,AAPL\r\n1-Mar-21,9:30:00,T1,Buy,AAPL,Stock,Buy,100,120.50,-12054.95,4.95,0,,,,\r\n"));

        [Fact]
        public void QuestTradeTradesPerAccountWithOptionsFromTheSymbol()
        {
            // QuestTrade is not public in its assembly, so it is created by reflection with
            // nonPublic true, from the assembly that holds Westpac.
            var importer = (IImportPlugin)Activator.CreateInstance(typeof(Westpac).Assembly.GetType("ExcelBasedImporters.QuestTrade"), true);
            // Commissions keep their negative sign. SHOP.TO gives SHOP, and AAPL19Mar21C130.00
            // gives an AAPL option expiring 19 March 2021.
            Assert.Equal(new[] { "SHOP Stock 10 1500 -4.95 2021-03-01 00:00", "AAPL Option -2 3.1 -1.3 2021-03-02 00:00 2021-03-19" }, Csv(importer,
                "TransactionDate,Action,Symbol,Description,Quantity,Price,GrossAmount,Commission,NetAmount,CurrencyDisplay,AccountNumber,ActivityType\r\n" +
                "2021-03-01,Buy,SHOP.TO,SHOPIFY,10,1500,-15000,-4.95,-15004.95,USD,A1,Trades\r\n2021-03-02,Sell,AAPL19Mar21C130.00,AAPL CALL,-2,3.10,620,-1.30,618.70,USD,A1,Trades\r\n"));
        }
            /// <summary>
            /// The Completed Orders line comes before the header, and the cancelled order 2 is
            /// dropped. ESH1's single year digit is taken in the trade's decade, giving expiry 19
            /// March 2021, where the local contract list above gave 2011.
            /// </summary>
            [Fact]
        public void RithmicFilledOrdersGiveFuturesExpiringInTheDecadeOfTheTrade() => Assert.Equal(new[] { "ESH1 Future 1 3840 0 2021-03-01 09:30 2021-03-19", "ESH1 Future -1 3850.25 0 2021-03-01 10:00 2021-03-19" }, Csv(new Rithmic(),
            "Completed Orders\r\nAccount,Status,Buy/Sell,Qty To Fill,Symbol,Avg Fill Price,Update Time (EST),Order Number\r\n" +
            "A1,Filled,B,1,ESH1,3840,03/01/2021 09:30:00,1\r\nA1,Cancelled,S,1,ESH1,3860,03/01/2021 09:45:00,2\r\nA1,Filled,S,1,ESH1,3850.25,03/01/2021 10:00:00,3\r\n"));

        /// <summary>
        /// Shares gives Stock and CfdOnIndex gives CFD. Bought and Sold set the sign of Amount, and
        /// the empty expiry leaves none in Lines.
        /// </summary>
        [Fact]
        public void SaxoSharesWithoutExpiryLandAndSoldAmountsAreNegative() => Assert.Equal(new[] { "AAPL:xnas Stock 100 120.5 0 2021-03-01 09:30", "GER30 CFD -2 14000 0 2021-03-02 10:00" }, Csv(new SaxoTrader(),
            "Account,Product,Instrument,B/S,Amount,Instrument currency,[VenueDetail],Trade ID,Trade Time,Price,Strike,Expiry Date,Figure Size\r\n" +
            "A1,Shares,AAPL:xnas,Bought,100,USD,XNAS,T1,03/01/2021 09:30,120.50,0,,1\r\nA1,CfdOnIndex,GER30,Sold,2,EUR,OTC,T2,03/02/2021 10:00,14000,0,,1\r\n"));

        /// <summary>
        /// Trades are read oldest first. The first trade of a day is placed at 10:00 and the next a
        /// minute later. Fees are added, 8.00 + 0.50 = 8.5, and 210319C130000 in the description
        /// gives the call of March 19, 2021.
        /// </summary>
        [Fact]
        public void ScottradeTradesOldestFirstAtTenAndOptionsFromTheDescription() => Assert.Equal(new[] { "AAPL Stock 100 120.5 7 2021-03-01 10:00", "AAPL Stock -100 121 7 2021-03-01 10:01", "AAPL Option -2 3.1 8.5 2021-03-02 10:00 2021-03-19" }, Csv(new Scottrade(),
            "RecordType,TradeDate,ActionNameUS,Symbol,Description,Quantity,Price,Commission,Fees,Interest,Amount\r\n" +
            "Trade,03/02/2021,Sell,AAPL,CALL OPTION AAPL 210319C130000 APPLE,-2,3.10,8.00,0.50,0,611.50\r\nTrade,03/01/2021,Sell,AAPL,APPLE INC,-100,121.00,7.00,0,0,12093\r\n" +
            "Trade,03/01/2021,Buy,AAPL,APPLE INC,100,120.50,7.00,0,0,-12057\r\n"));
            /// <summary>
            /// Only Fill rows make trades: the canceled Order row is skipped, and ESH1 resolves to
            /// 2021 as with Rithmic.
            /// </summary>
            [Fact]
        public void SierraChartFillsGiveFuturesExpiringInTheDecadeOfTheTrade()
        {
            var statement = Assert.Single(Parse(new SierraChart(), ".csv", Text(
                "ActivityType,DateTime,Symbol,ServiceOrderID,BuySell,OrderStatus,FilledQuantity,FillPrice\r\n" +
                "Fill,2021-03-01 09:30:00,ESH1,1,Buy,Filled,2,3840\r\nOrder,2021-03-01 09:40:00,ESH1,2,Sell,Canceled,2,\r\nFill,2021-03-01 10:00:00,ESH1,3,Sell,Filled,2,3850.25\r\n")));
            Assert.Equal(new[] { "ESH1 Future 2 3840 0 2021-03-01 09:30 2021-03-19", "ESH1 Future -2 3850.25 0 2021-03-01 10:00 2021-03-19" }, Lines(statement));
        }

        /// <summary>
        /// The ECN fee is the commission, and Sell makes −100.
        /// </summary>
        [Fact]
        public void SpeedTraderSellsAreNegative() => Assert.Equal(new[] { "AAPL Stock 100 120.5 0.3 2021-03-01 09:30", "AAPL Stock -100 121 0.3 2021-03-01 10:00" }, Csv(new SpeedTrader(),
            "Account,Side,Order ID,Size,Price,Symbol,Exchange,ECN Fee,Execution Time\r\nA1,Buy,1,100,120.50,AAPL,ARCA,0.30,03/01/2021 09:30:00\r\nA1,Sell,2,100,121.00,AAPL,ARCA,0.30,03/01/2021 10:00:00\r\n"));

        /// <summary>
        /// Commission adds fees: 1 + 0.01 = 1.01 and 1 + 0.30 = 1.3. EQUITY AAPL gives AAPL, and
        /// OPTION AAPL031921C130 expires on its 031921; same-day trades again step from 10:00 by a
        /// minute.
        /// </summary>
        [Fact]
        public void SpeedTraderNewTradesOfADayFollowByAMinuteAndOptionsTakeTheirExpiry() => Assert.Equal(new[] { "AAPL Stock 100 120.5 1.01 2021-03-01 10:00", "AAPL Stock -100 121 1.01 2021-03-01 10:01", "AAPL031921C130 Option -2 3.1 1.3 2021-03-02 10:00 2021-03-19" }, Csv(new SpeedTraderNew(),
            "action,amount,commission,customer,description,fees,held_currency_code,price,quantity,security_type,Symbol,transaction_date,principal\r\n" +
            "buy,-12051.01,1,C1,APPLE,0.01,USD,120.50,100,E,EQUITY AAPL,03/01/2021 ET,-12050\r\nsell,12098.99,1,C1,APPLE,0.01,USD,121.00,-100,E,EQUITY AAPL,03/01/2021 ET,12100\r\n" +
            "sell,618.70,1,C1,AAPL CALL,0.30,USD,3.10,-2,O,OPTION AAPL031921C130,03/02/2021 ET,620\r\n"));

        /// <summary>
        /// A journal row with no quantity and no price becomes a Transfer of its amount, 500.
        /// </summary>
        [Fact]
        public void SpeedTraderNewJournalRowWithoutQuantityOrPriceIsATransfer()
        {
            var statement = Assert.Single(Parse(new SpeedTraderNew(), ".csv", Text(
                "action,amount,commission,customer,description,fees,held_currency_code,price,quantity,security_type,Symbol,transaction_date,principal\r\n" +
                "journal,500.00,0,C1,TRANSFER FROM A2,0,USD,,,J,JOURNAL,03/01/2021 ET,0\r\n")));
            Assert.Equal(new[] { $"{CashTransactionType.Transfer} 500" }, statement.CashTransactions.Select(c => $"{c.TransactionType} {N(c.Value)}"));
        }
            /// <summary>
            /// The Account : A1 line sits between the header and the rows. 03/01/11 is in 2011, so
            /// ESH1 expires on 18 March 2011, and the negative commission is kept.
            /// </summary>
            [Fact]
        public void Stage5StatementRowsGiveFuturesOfTheirContract() => Assert.Equal(new[] { "ESH1 Future 1 1300 -2.5 2011-03-01 09:30 2011-03-18", "ESH1 Future -1 1310.25 -2.5 2011-03-01 10:00 2011-03-18" }, Csv(new Stage5Trading(),
            "Date,Time,Side,Type,Symbol,Qty,Price,Commission,Order\r\nAccount : A1\r\n03/01/11,09:30:00,Buy,F,ESH1,1,1300,-2.5,1\r\n03/01/11,10:00:00,Sell,F,ESH1,1,1310.25,-2.5,2\r\n"));

        /// <summary>
        /// Exec Time is joined to the trade date, and commission adds the fees: 1 + 0.1 + 0 + 0 =
        /// 1.1.
        /// </summary>
        [Fact]
        public void SureTraderTradesPerAccountAtTheirExecutionTime() => Assert.Equal(new[] { "AAPL Stock 100 120.5 1.1 2021-03-01 09:30", "AAPL Stock -100 121 1.1 2021-03-01 10:00" }, Csv(new SureTrader(),
            "Account,Trade Date,B/S,Symbol,Quantity,Price,Exec Time,Commission,Trade Fee 1,Trade Fee 2,Trade Fee 3,Currency\r\n" +
            "A1,03/01/2021,Buy,AAPL,100,120.50,09:30:00,1,0.1,0,0,USD\r\nA1,03/01/2021,Sell,AAPL,100,121.00,10:00:00,1,0.1,0,0,USD\r\n"));

        /// <summary>
        /// The A1 Total row adds no trade.
        /// </summary>
        [Fact]
        public void SureTraderLeavesOutASummaryRowOfTheAccount() => Assert.Equal(new[] { "AAPL Stock 100 120.5 1.1 2021-03-01 09:30" }, Csv(new SureTrader(),
            "Account,Trade Date,B/S,Symbol,Quantity,Price,Exec Time,Commission,Trade Fee 1,Trade Fee 2,Trade Fee 3,Currency\r\n" +
            "A1,03/01/2021,Buy,AAPL,100,120.50,09:30:00,1,0.1,0,0,USD\r\nA1,Total,,,100,,,1,0.1,0,0,\r\n"));
            /// <summary>
            /// The file has times only; the day comes as ParseFile's second argument, through
            /// Parse's extra parameters. B buys, and T, a short sale, gives −100.
            /// </summary>
            [Fact]
        public void TakionFillsTakeTheDayChosenInTheDialogAndShortSalesAreNegative() => Assert.Equal(new[] { "AAPL Stock 100 120.5 0 2021-03-01 09:30", "AAPL Stock -100 121 0 2021-03-01 10:00" },
            Lines(Assert.Single(Parse(new Takion(), ".csv", Text("Symbol,Side,Size,OrdSize,Price,Sent,ExecMM,OrderId\r\nAAPL,B,100,100,120.50,09:30:00,ARCA,1\r\nAAPL,T,100,100,121.00,10:00:00,ARCA,2\r\n"), "ParseFile", new DateTime(2021, 3, 1)))));

        /// <summary>
        /// The n/a price drops only the second fill; the first still gives its trade.
        /// </summary>
        [Fact]
        public void TakionFillWhosePriceCannotBeReadAddsNoTrade() => Assert.Equal(new[] { "AAPL Stock 100 120.5 0 2021-03-01 09:30" },
            Lines(Assert.Single(Parse(new Takion(), ".csv", Text("Symbol,Side,Size,OrdSize,Price,Sent,ExecMM,OrderId\r\nAAPL,B,100,100,120.50,09:30:00,ARCA,1\r\nAAPL,T,100,100,n/a,10:00:00,ARCA,2\r\n"), "ParseFile", new DateTime(2021, 3, 1)))));

        /// <summary>
        /// Trades are read oldest first. The equity's −120.50 average price gives 120.5. The
        /// option's price is Value over quantity and multiplier, 620 / (2 × 100) = 3.1, and its
        /// commission adds fees, −1.00 + −0.30 = −1.3.
        /// </summary>
        [Fact]
        public void TastyworksEquitiesAreStocksAndOptionsTakePriceFromTheValue() => Assert.Equal(new[] { "AAPL Stock 100 120.5 -1 2021-03-01 09:30", "AAPL  210319C00130000 Option -2 3.1 -1.3 2021-03-02 10:05 2021-03-19" }, Csv(new Tastyworks(),
            "Date,Type,Action,Symbol,Instrument Type,Description,Value,Quantity,Average Price,Commissions,Fees,Multiplier,Underlying Symbol,Expiration Date,Strike Price,Call or Put\r\n" +
            "2021-03-02T10:05:00,Trade,SELL_TO_OPEN,AAPL  210319C00130000,Equity Option,Sold 2 AAPL,620.00,2,310.00,-1.00,-0.30,100,AAPL,03/19/2021,130,CALL\r\n" +
            "2021-03-01T09:30:00,Trade,BUY_TO_OPEN,AAPL,Equity,Bought 100 AAPL,-12050.00,100,-120.50,-1.00,0,1,AAPL,,,\r\n"));

        /// <summary>
        /// Both rows list a positive 100. BUY_TO_OPEN makes +100 at 130, and SELL_TO_CLOSE makes
        /// −100 at 135.
        /// </summary>
        [Fact]
        public void TastyworksReceiveDeliverTakesTheSignOfItsAction() => Assert.Equal(new[] { "AAPL Stock 100 130 0 2021-03-19 16:00", "AAPL Stock -100 135 0 2021-03-22 16:00" }, Csv(new Tastyworks(),
            "Date,Type,Action,Symbol,Instrument Type,Description,Value,Quantity,Average Price,Commissions,Fees,Multiplier,Underlying Symbol,Expiration Date,Strike Price,Call or Put\r\n" +
            "2021-03-22T16:00:00,Receive Deliver,SELL_TO_CLOSE,AAPL,Equity,Sell 100 AAPL @ 135.00,13500.00,100,135.00,0,0,1,AAPL,,,\r\n" +
            "2021-03-19T16:00:00,Receive Deliver,BUY_TO_OPEN,AAPL,Equity,Buy 100 AAPL @ 130.00,-13000.00,100,-130.00,0,0,1,AAPL,,,\r\n"));
            /// <summary>
            /// A Short row opens at −100 at the entry price 121 and closes at +100 at the exit
            /// price 120.5; the fee of 2 gives 1 to each trade.
            /// </summary>
            [Fact]
        public void TjsRowGivesEntryAndExitWithHalfTheFeesEach() => Assert.Equal(new[] { "AAPL Stock -100 121 1 2021-03-01 09:30", "AAPL Stock 100 120.5 1 2021-03-01 10:00" }, Lines(Assert.Single(Parse(new TJS(), ".csv", Text(
            "Account,Class,Symbol,Long / Short,Entry Date,Entry Time (Optional),ENTRY QTY,ENTRY Price,EXIT Price,Exit Date,Exit Time (Optional),Fees (-),Tag(s) (optional)\r\n" +
            "A1,Stock,AAPL,Short,03/01/2021,09:30:00,100,121.00,120.50,03/01/2021,10:00:00,2,scalp\r\n")))));

        [Fact]
        public void TradeKingOptionsExpireOnTheDayOfTheirDescriptionWithMultiplier100()
        {
            // Date-only rows are placed at 10:00. The option's commission adds fees, 1.30 + 0.02 =
            // 1.32, and its description gives the expiry 19 March 2021.
            var statement = Assert.Single(Parse(new TradeKing(), ".csv", Text(
                "Date,Activity,Quantity,Symbol,Description,Price,Comm.,Fees,Amount\r\n03/02/2021,Sold To Open,-2,AAPL Call,AAPL Mar 19 2021 130.00 Call,3.10,1.30,0.02,618.68\r\n" +
                "03/01/2021,Bought,100,AAPL,APPLE INC,120.50,4.95,0,-12054.95\r\n")));
            Assert.Equal(new[] { "AAPL Stock 100 120.5 4.95 2021-03-01 10:00", "AAPL210319C00130000 Option -2 3.1 1.32 2021-03-02 10:00 2021-03-19" }, Lines(statement));
            Assert.Equal(100m, statement.Trades[1].Instrument.Multiplier);
        }
            /// <summary>
            /// Long Qty buys and Short Qty sells; Code ES with the Expiry date gives ESH21 expiring
            /// 19 March 2021.
            /// </summary>
            [Fact]
        public void VelocitySoldQuantitiesAreNegativeAndFuturesKeepTheirExpiry() => Assert.Equal(new[] { "ESH21 Future 1 3840 0 2021-03-01 09:30 2021-03-19", "ESH21 Future -1 3850.25 0 2021-03-01 10:00 2021-03-19" }, Lines(Assert.Single(Parse(new VelocityTrading(), ".csv", Text(
            "Account Code,Execution Time (CST),Code,Product Name,Expiry,Long Qty,Short Qty,PRICE,Currency,TradeIdentifier\r\n" +
            "A1,03/01/2021 09:30:00,ES,E-mini S&P,03/19/2021,1,0,3840,USD,1\r\nA1,03/01/2021 10:00:00,ES,E-mini S&P,03/19/2021,0,1,3850.25,USD,2\r\n")))));

        /// <summary>
        /// The option row's 200 is read as 2 contracts of 100, and Sell makes it −2. The file lists
        /// it first, but Lines are oldest first.
        /// </summary>
        [Fact]
        public void TradeStationOldFormatSellsAreNegativeAndOptionsAreContractsOf100() => Assert.Equal(new[] { "AAPL Stock 100 120.5 1 2021-03-01 09:30", "AAPL210319C130 Option -2 3.1 1.3 2021-03-02 10:05 2021-03-19" }, Csv(new TradeStationOldFormat(),
            "Account Number,Transaction,Quantity,Symbol,UnderlyingSymbol,CallPut,ExpireDate,StrikePrice,Activity Time,Price,Amount,CurrencyCode,Commission,Description,Order ID\r\n" +
            "A1,Sell,200,AAPL210319C130,AAPL,Call,03/19/2021,130,03/02/2021 10:05,3.10,620,USD,1.3,AAPL CALL,2\r\nA1,Buy,100,AAPL,,,,,03/01/2021 09:30,120.50,-12050,USD,1,APPLE,1\r\n"));

        /// <summary>
        /// ContractName ES with ContractDate H5. gives ESH5. with expiry 18 March 2005; the 2.14
        /// commission is not a column of the file.
        /// </summary>
        [Fact]
        public void VisionFuturesKeepTheExpiryOfTheirContractDate() => Assert.Equal(new[] { "ESH5. Future 1 1200 2.14 2005-03-01 09:30 2005-03-18", "ESH5. Future -1 1210.25 2.14 2005-03-01 10:00 2005-03-18" }, Csv(new VisionFinancial(),
            "Time,OrderID,State,TradeType,OrderType,ContractName,ContractDate,ExchangeName,nFilled,FillPrice\r\n" +
            "03/01/2005 09:30:00,1,Filled,Long,Market,ES,H5.,CME,1,1200\r\n03/01/2005 10:00:00,2,Filled,Short,Limit,ES,H5.,CME,1,1210.25\r\n"));

        /// <summary>
        /// 01Mar21 with the time 09:30:00:000 gives 09:30, and the contract ES Mar21 gives ESH21
        /// expiring 19 March 2021.
        /// </summary>
        [Fact]
        public void TTTraderSellsAreNegativeAndFuturesExpireByTheirContract() => Assert.Equal(new[] { "ESH21 Future 1 3840 0 2021-03-01 09:30 2021-03-19", "ESH21 Future -1 3850.25 0 2021-03-01 10:00 2021-03-19" }, Csv(new ExcelBasedImporters.TT_Trader.TT_Trader(),
            "Product,Product Type,B/S,Order Date,Order Time,Order GW,Contract,Price,Qty\r\nES,Future,B,01Mar21,09:30:00:000,CME,ES Mar21,3840,1\r\nES,Future,S,01Mar21,10:00:00:000,CME,ES Mar21,3850.25,1\r\n"));

        /// <summary>
        /// The date-only rows are placed at 09:30, the second a minute later; Commissions * gives
        /// 9.99.
        /// </summary>
        [Fact]
        public void ScotiaSummaryTradesAtHalfPastNineWithFeesInTheAccountCurrency() => Assert.Equal(new[] { "BNS Stock 100 70 9.99 2021-03-01 09:30", "BNS Stock -100 72 9.99 2021-03-01 09:31" }, Csv(new ExcelBasedImporters.Scotia.Scotia(),
            "Description,Symbol,Transaction Date,Settlement Date,Type,Quantity,Currency of Price,Price,Settlement Amount *,Commissions *,Gross Amount *,F/X Rate\r\n" +
            "BANK OF NS,BNS,01-Mar-21,03-Mar-21,Buy,100,CAD,70,-7009.99,9.99,-7000,1\r\nBANK OF NS,BNS,01-Mar-21,03-Mar-21,Sell,-100,CAD,72,7190.01,9.99,7200,1\r\n"));

        /// <summary>
        /// Trades are read oldest first and placed at 10:00; CALL 100 AAPL 03/19/21 130 gives the
        /// AAPL call expiring 19 March 2021.
        /// </summary>
        [Fact]
        public void QTradeRowsOldestFirstAtTenAndOptionsFromTheDescription() => Assert.Equal(new[] { "RY Stock 100 120.5 6.95 2021-03-01 10:00", "AAPL Option -2 3.1 9.95 2021-03-02 10:00 2021-03-19" }, Csv(new ExcelBasedImporters.QTrade.QTradeImporter(),
            "Entry Date,Sett. Date,Action,Quantity,Symbol,Description,Price,Commission,Net Amount\r\n" +
            "03/02/2021,03/04/2021,SELL,-2,AAPL,CALL 100 AAPL 03/19/21 130,3.10,9.95,610.05\r\n03/01/2021,03/03/2021,BUY,100,RY,ROYAL BANK,120.50,6.95,-12056.95\r\n"));

        [Fact]
        public void QTradeFourDigitExpiryYearAndInterestReceivedByItsSign()
        {
            // The interest row has no quantity or symbol and adds no trade; its positive 1.25
            // makes it InterestReceived. 03/19/2021, with a four-digit year, gives the same expiry
            // as the two-digit form.
            var statement = Assert.Single(Parse(new ExcelBasedImporters.QTrade.QTradeImporter(), ".csv", Text(
                "Entry Date,Sett. Date,Action,Quantity,Symbol,Description,Price,Commission,Net Amount\r\n" +
                "03/05/2021,03/05/2021,INTEREST,,,CREDIT INTEREST,,,1.25\r\n03/02/2021,03/04/2021,SELL,-2,AAPL,CALL 100 AAPL 03/19/2021 130,3.10,9.95,610.05\r\n")));
            Assert.Equal(new[] { "AAPL Option -2 3.1 9.95 2021-03-02 10:00 2021-03-19" }, Lines(statement));
            Assert.Equal(CashTransactionType.InterestReceived, Assert.Single(statement.CashTransactions).TransactionType);
        }

        /// <summary>
        /// Generated holds the date and Filled\Canceled the time. The cancelled order is dropped,
        /// and EPH21 expires on 19 March 2021.
        /// </summary>
        [Fact]
        public void MultiChartsFilledOrdersGiveFuturesOfTheCqgTable() => Assert.Equal(new[] { "EPH21 Future 1 3840 0 2021-03-01 09:30 2021-03-19", "EPH21 Future -1 3850.25 0 2021-03-01 10:00 2021-03-19" }, Csv(new ExcelBasedImporters.Multicharts.MultiChartsImporter(),
            "Generated,Filled\\Canceled,Instrument,Action,Qty Filled,State,Filled,Account,Broker Order ID\r\n" +
            "03/01/2021,09:30:00,EPH21,Buy,1,Filled,3840,A1,1\r\n03/01/2021,09:45:00,EPH21,Sell,1,Cancelled,3860,A1,2\r\n03/01/2021,10:00:00,EPH21,Sell,1,Filled,3850.25,A1,3\r\n"));

        /// <summary>
        /// In the xlsx the Instrument column comes last, and the cancelled row has only eight
        /// cells; that row adds nothing, and the filled one is still imported.
        /// </summary>
        [Fact]
        public void MultiChartsXlsxRowWithoutInstrumentDoesNotStopTheImport() => Assert.Equal(new[] { "EPH21 Future 1 3840 0 2021-03-01 09:30 2021-03-19" }, Lines(Assert.Single(Parse(new ExcelBasedImporters.Multicharts.MultiChartsImporter(), ".xlsx", Xlsx(("Orders", new[]
        {
            new object[] { "Generated", "Filled\\Canceled", "Action", "Qty Filled", "State", "Filled", "Account", "Broker Order ID", "Instrument" },
            new object[] { "03/01/2021", "09:30:00", "Buy", 1, "Filled", 3840, "A1", "1", "EPH21" },
            new object[] { "03/01/2021", "09:45:00", "Sell", 0, "Cancelled", 0, "A1", "2" },
        }))))));

        /// <summary>
        /// F.US.EPH21 gives EPH21, and the canceled Order row is skipped.
        /// </summary>
        [Fact]
        public void SierraCqgFillsGiveFuturesOfTheCqgTable() => Assert.Equal(new[] { "EPH21 Future 2 3840 0 2021-03-01 09:30 2021-03-19", "EPH21 Future -2 3850.25 0 2021-03-01 10:00 2021-03-19" }, Csv(new ExcelBasedImporters.Multicharts.SierraCQG(),
            "ActivityType,DateTime,Symbol,ServiceOrderID,BuySell,OrderStatus,FilledQuantity,FillPrice\r\n" +
            "Fill,2021-03-01 09:30:00,F.US.EPH21,1,Buy,Filled,2,3840\r\nOrder,2021-03-01 09:40:00,F.US.EPH21,2,Sell,Canceled,2,\r\nFill,2021-03-01 10:00:00,F.US.EPH21,3,Sell,Filled,2,3850.25\r\n"));

        [Fact]
        public void NanoTraderCqgPastedFilledOrdersTakeTheDayOfTheirHeader()
        {
            // ProcessData takes pasted text directly, so the importer is initialised here without
            // Parse and without the en-US switch.
            var importer = new ExcelBasedImporters.NanoTrader.NanoTraderCQG();
            ((IImportPlugin)importer).Initialize(new PluginServices().Context());
            // The header date 03.01.21 gives March 1, 2021 to every time below it. Columns are
            // space separated, and cancelled order 2 is dropped.
            Assert.Equal(new[] { "EPH21 Future 1 3840 0 2021-03-01 09:30 2021-03-19", "EPH21 Future -1 3850.25 0 2021-03-01 10:00 2021-03-19" }, Lines(Assert.Single(importer.ProcessData(
                "Orders from 03.01.21\nOrderId Symbol Status Volume Filled Dir. Type AvgPrice Price1 Price2 Time\n1 F.US.EPH21 Filled 1 1 Buy Market 3840 0 0 09:30:00\n" +
                "2 F.US.EPH21 Cancelled 1 0 Sell Limit 0 3860 0 09:45:00\n3 F.US.EPH21 Filled 1 1 Sell Market 3850.25 0 0 10:00:00\n"))));
        }

        /// <summary>
        /// The Account A1 line comes before the date header. The trades carry no expiry, and Comm
        /// keeps its −2.5.
        /// </summary>
        [Fact]
        public void ZanerV2ReadsTheTableFromItsDateHeaderAndSellsAreNegative() => Assert.Equal(new[] { "ESH1 Future 1 3840 -2.5 2021-03-01 09:30", "ESH1 Future -1 3850.25 -2.5 2021-03-01 10:00" }, Csv(new ZanerInfinity(),
            "Account A1,,,,,,,,\r\nDate,Time,Buy/Sell,Long/Short,Ticker,Shares,Price,Comm,Amount\r\n03/01/21,09:30:00,Buy,Long,ESH1,1,3840,-2.5,0\r\n03/01/21,10:00:00,Sell,Long,ESH1,1,3850.25,-2.5,0\r\n"));

        [Fact]
        public void GftUserActivityLogStopOrdersBecomeOrdersOfTheirInstrument()
        {
            // The first table row is a header. Each Placed row's text gives the ticker, the price
            // after @ and a Stop order at the row's time, while the Login row gives no order.
            var statement = new GFTForex.GFTForexParser(new PluginServices().Context()).ParseUserActivityLog("<html><body><div id=\"user-reports\"><div id=\"reports\"><div class=\"report-table\"><table>" +
                "<tr><td>Date</td></tr><tr><td>03/01/2021 10:00</td><td>Placed</td><td></td><td></td><td>Sell STOP 10 AAPL.OQ @ 118.50</td></tr>" +
                "<tr><td>03/01/2021 10:05</td><td>Login</td><td></td><td></td><td>User logged in</td></tr><tr><td>03/02/2021 09:30</td><td>Placed</td><td></td><td></td><td>Buy STOP 5 MSFT.OQ @ 235.00</td></tr></table></div></div></div></body></html>");
            Assert.Equal(new[] { "AAPL.OQ 2021-03-01 10:00 118.5 Stop", "MSFT.OQ 2021-03-02 09:30 235 Stop" }, statement.Orders.Select(o => $"{o.Ticker} {o.Date:yyyy-MM-dd HH:mm} {N(o.Price)} {o.OrderType}"));
        }
    }
}
