/*
 * Turns order lists pasted from the clipboard into trades collected in a single Statement.
 * DoImport reads the clipboard text and hands it to ProcessData. ProcessData first normalises the
 * text in PreprocessData: separators become commas, lines starting with "==" are dropped, and each
 * "Orders from/vom" header is replaced by its bare date while its language is recorded. The CSV
 * reader receives the normalised text together with the set of header dates. ProcessDataTable then
 * parses each resulting table's name as the trading day and turns each filled order row into a
 * trade. Tickers are resolved against contract definitions loaded once into the shared _Contracts
 * dictionary.
 */
using ExcelBasedImporters.Multicharts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters.NanoTrader
{
    public class NanoTraderCQG : ExcelImporterBaseClassCQG
    {
        /// <summary>
        /// Matches the English header after PreprocessData has turned its spaces into commas; the
        /// date group captures the dd.dd.dd token, which is read month-first for this language.
        /// </summary>
        private readonly Regex _EnglishHeaderPattern = new Regex(@"Orders,from,(?<date>\d{2}\.\d{2}\.\d{2})");
        /// <summary>
        /// German counterpart of the header pattern; its captured date is read day-first in
        /// ProcessDataTable.
        /// </summary>
        private readonly Regex _GermanHeaderPattern = new Regex(@"Orders,vom,(?<date>\d{2}\.\d{2}\.\d{2})");

        /// <summary>
        /// Selects how table names are read as dates: English uses MM.dd.yy and German uses
        /// dd.MM.yy.
        /// </summary>
        private enum Language
        {
            English = 0,
            German = 1,
        }

        public NanoTraderCQG()
        {
            this._ShortDescription = "NanoTrader CQG Copy Paste";
            this._ID = "NanoTrader_CQG_CP_ID";
            this._FirstButtonText = "Paste NanoTrader CQG data from clipboard";
        }

        public override List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            // Clipboard access in Windows Forms needs the UI (STA) thread, so the read is
            // marshalled there and the text comes back as the lambda's result.
            string data = services.FeedbackService.MarhsallToUIThreadSync(() =>
            {
                return Clipboard.GetText();
            });

            // An empty or whitespace-only clipboard yields a list holding one empty Statement
            // rather than an empty list.
            if (string.IsNullOrWhiteSpace(data))
            {
                return new List<Statement>(new[] { new Statement() });
            }

            return this.ProcessData(data);
        }

        public List<PriraTor.Plugin.Model.Statement> ProcessData(string text)
        {
            Statement statement = new Statement();

            // Item1 is the normalised text, Item2 the set of header dates, and Item3 the language
            // of the last header seen, which then applies to every table.
            Tuple<string, HashSet<string>, Language> processText = this.PreprocessData(text);
            CSVReader csvReader = new CSVReader(processText.Item1);
            csvReader.ListSeparator = ",";

            DataSet tables = new DataSet();
            // All tables feed the same Statement, so trades from several pasted days end up in one
            // result.
            tables.Tables.AddRange(csvReader.GetDataTables(processText.Item2));

            foreach (DataTable table in tables.Tables)
            {
                this.ProcessDataTable(statement, table, processText.Item3);
            }

            return new List<Statement>(new[] { statement });
        }

        /// <summary>
        /// Column validation is bypassed, so every table is accepted.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        private void ProcessDataTable(Statement statement, DataTable table, Language language)
        {
            // Contracts are loaded once per importer instance. Grouping by Symbol and keeping the
            // first of each group stops ToDictionary from throwing on duplicate symbols.
            if (this._Contracts == null)
            {
                this._Contracts = ExtendedContractDefinition.LoadContracts().GroupBy(x => x.Symbol).ToDictionary(x => x.Key, y => y.ToArray().First());
            }

            DateTime startDate = DateTime.UtcNow;

            // The table name is the header date kept by PreprocessData. TryParseExact always
            // assigns its out value, so a name that fails to parse leaves startDate at
            // DateTime.MinValue rather than the UtcNow set above.
            if (language == Language.German)
            {
                DateTime.TryParseExact(table.TableName, "dd.MM.yy", this._Culture, DateTimeStyles.None, out startDate);
            }
            else if (language == Language.English)
            {
                DateTime.TryParseExact(table.TableName, "MM.dd.yy", this._Culture, DateTimeStyles.None, out startDate);
            }

            // The returned map is looked up by cleaned ticker further down; tickers absent from it
            // are reported as unknown instead of being imported.
            Dictionary<string, ContractDefinition> sawContracts = this.PrecheckContracts(table, ColumnNames.Symbol);

            foreach (DataRow row in table.Rows)
            {
                string scrap = PriraTor.Plugin.Utils.ExcelReader.RowToString(row, false);

                decimal price = 0;
                decimal priceStop = 0;
                decimal priceLimit = 0;
                decimal volume = 0;
                string direction = string.Empty;
                string ticker = string.Empty;
                string id = string.Empty;
                string status = string.Empty;
                string time = string.Empty;

                // Each parse below runs only while success is still true. After the first failure
                // the remaining fields are not read, and the row is dropped at the success check.
                bool success = true;

                // order identification data
                success = success && this.TryParseString(ColumnNames.Status, row, out status, false);
                
                if (status != "Filled")
                {
                    // skip the rest, as parsing it fails for orders that are "Cancelled", for example.
                    continue;
                }

                // order quantitative data
                success = success && this.TryParseDecimal(ColumnNames.Filled, row, out volume);
                success = success && this.TryParseDecimal(ColumnNames.AvgPrice, row, out price);
                // Price1 and Price2 must parse for the row to count, but the trade itself is built
                // from AvgPrice.
                success = success && this.TryParseDecimal(ColumnNames.Price1, row, out priceStop);
                success = success && this.TryParseDecimal(ColumnNames.Price2, row, out priceLimit);

                // order descriptive data
                success = success && this.TryParseString(ColumnNames.Symbol, row, out ticker, false);
                success = success && this.TryParseString(ColumnNames.OrderId, row, out id, false);
                success = success && this.TryParseString(ColumnNames.Dir, row, out direction, false);
                success = success && this.TryParseString(ColumnNames.Time, row, out time, false);

                // The cleaned ticker is the one used for the contract lookup, futures-code
                // matching and instrument creation.
                ticker = this.CleanupTicker(ticker);

                if (success)
                {
                    // Any direction starting with s or S makes the volume negative; every other
                    // direction stays positive.
                    if (direction.ToLower().StartsWith("s"))
                    {
                        volume = volume * (-1);
                    }

                    // The trade time joins the table date, with month and day padded to two digits
                    // (month 3 becomes 03), to the row's Time column; ParseExact throws if Time is
                    // not in HH:mm:ss form.
                    DateTime opentime = DateTime.ParseExact($"{startDate.Year}{startDate.Month.ToString("00")}{startDate.Day.ToString("00")} {time}", "yyyyMMdd HH:mm:ss", this._Culture);
    
                    if (sawContracts.TryGetValue(ticker, out ContractDefinition inputContract))
                    {
                        // A contract that is not an ExtendedContractDefinition, or an unrecognised
                        // instrument type string, falls back to Stock with an empty exchange.
                        InstrumentType type = InstrumentType.Stock;

                        string exchange = string.Empty;

                        if (inputContract is ExtendedContractDefinition ext)
                        {
                            exchange = ext.Exchange;
                            switch (ext.InstrumentType)
                            {
                                case "Equity":
                                    type = InstrumentType.Stock;
                                    break;
                                case "Cash spot":
                                    type = InstrumentType.Currency;
                                    break;
                                case "Futures":
                                    type = InstrumentType.Future;
                                    break;
                            }
                        }

                        // The year group is added to 2000 for the first pattern and to 2010 for
                        // the fallback pattern; for example, a year group of 5 matched by the
                        // fallback gives 2015. A ticker matching neither pattern gets no
                        // expiration date.
                        Match futuresMatch = FuturesPattern.Match(ticker);

                        int year = 2000;

                        if (!futuresMatch.Success)
                        {
                            year = 2010;
                            futuresMatch = FuturesPattern1.Match(ticker);
                        }

                        DateTime? expirationDate = null;
                        if (futuresMatch.Success)
                        {
                            // The first character of the month group is taken as the futures month
                            // code, and expiry is computed with the third-week method.
                            int month = FutureContracts.GetMonthByCode(futuresMatch.Groups["month"].Value[0]);
                            int opy = int.Parse(futuresMatch.Groups["year"].Value) + year;
                            expirationDate = FutureContracts.GetExpirationDate(ticker, month, opy, FutureContracts.ExpCalcMethod.ThirdWeek);
                        }

                        // The cleaned ticker becomes the instrument symbol, while the contract's
                        // own Symbol is passed separately; futures trades also reuse that Symbol
                        // as their underlying.
                        IHistoricalInstrument instrument = this._ImportContext.DatabaseService.EnsureInstrument(
                            ticker, inputContract.Description, inputContract.Currency, type, OptionType.NA, expirationDate,
                            inputContract.Multiplier.Value, 0, inputContract.Symbol, exchange);

                        Statement.Trade transaction = new Statement.Trade(instrument, opentime, volume, price, decimal.Zero, string.Empty, scrap);

                        if (type == InstrumentType.Future)
                        {
                            transaction.UnderlyingSymbol = inputContract.Symbol;
                        }

                        // Exchange rates are requested only for non-base-currency trades, keyed on
                        // the table's date rather than on the exact trade time.
                        if (instrument.Currency != this._ImportContext.DatabaseService.GetBaseCurrency())
                        {
                            statement.AddConversionRateDownloadCandidate(transaction.Currency, startDate);
                        }

                        statement.Add(transaction);
                    }
                    else
                    {
                        this._ImportContext.FeedbackService.AddStatusText($"Unknown ticker: {ticker}", MessageType.Error);
                    }
                }
            }
        }

        private Tuple<string, HashSet<string>, Language> PreprocessData(string data)
        {
            Language language = Language.English;
            HashSet<string> sawDates = new HashSet<string>();

            // collapse each run of spaces, tabs and commas into a single comma
            string revisedData1 = Regex.Replace(data, @"(.*?)[ ,\t]+", "$1,", RegexOptions.Multiline);

            StringBuilder revisedData2 = new StringBuilder();

            foreach (string line in revisedData1.Split('\n'))
            {
                if (!line.StartsWith("=="))
                {
                    Match match = this._EnglishHeaderPattern.Match(line);

                    if (match.Success)
                    {
                        language = Language.English;
                        sawDates.Add($"{match.Groups["date"].Value}");
                        revisedData2.Append($"{match.Groups["date"].Value}\n");
                        continue;
                    }

                    match = this._GermanHeaderPattern.Match(line);

                    if (match.Success)
                    {
                        language = Language.German;
                        sawDates.Add($"{match.Groups["date"].Value}");
                        revisedData2.Append($"{match.Groups["date"].Value}\n");
                        continue;
                    }

                    revisedData2.Append($"{line}\n");
                }
            }

            return Tuple.Create(revisedData2.ToString(), sawDates, language);
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            throw new NotImplementedException(); // this should never happen
        }

        /// <summary>
        /// Header texts expected in the pasted data; note the trailing dot in Dir.
        /// </summary>
        private class ColumnNames
        {
            public const string OrderId = "OrderId";
            public const string Symbol = "Symbol";
            public const string Status = "Status";

            public const string Volume = "Volume";
            public const string Filled = "Filled";

            public const string Dir = "Dir.";
            public const string Type = "Type";

            public const string AvgPrice = "AvgPrice";
            public const string Price1 = "Price1";
            public const string Price2 = "Price2";

            public const string Time = "Time";
        }
    }
}
