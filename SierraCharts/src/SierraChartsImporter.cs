/*
 * Imports Sierra Chart trade exports as statements through the import plugin interface. Initialize
 * loads a per-unit commission from the secure container, ShowSetup lets the user change it, and
 * the Commission setter writes each change back there. DoImport asks for files on the UI thread
 * and ParseFile yields one statement per file. Parse reads the header into the column map shared
 * through _Header, and ParseLine turns each filled row into a trade. ParseLine detects futures
 * from the symbol and charges the commission per unit of quantity.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace SierraCharts
{
    public class SierraChartsImporter : IImportPlugin
    {
        /// <summary>
        /// A fixed culture, so dates and numbers in the file parse the same whatever the machine's
        /// culture is.
        /// </summary>
        CultureInfo _Culture = new CultureInfo("en-US");
        /// <summary>
        /// Tried first and needs a bracketed prefix. For "[Sim]ESZ5-X" the greedy underlying group
        /// backtracks to "ES" so that expDate can take "Z5".
        /// </summary>
        Regex _FuturesSimPattern = new Regex(@"\[.*\](?<underlying>\w+)(?<expDate>\w{1}\d{1})-.*");
        /// <summary>
        /// Unanchored fallback that matches any symbol containing word characters, then a word
        /// character and a digit, then a hyphen; every such symbol is treated as a future.
        /// </summary>
        Regex _FuturesLivePattern = new Regex(@"(?<underlying>\w+)(?<expDate>\w{1}\d{1})-.*");
        readonly PriraTor.Plugin.Import.FutureContracts _FuturesContracts = new PriraTor.Plugin.Import.FutureContracts();

        ImportContext _Services;
        /// <summary>
        /// Maps column name to index. It is rebuilt from each file's header row and read by
        /// ParseLine, where a missing column throws for that row.
        /// </summary>
        Dictionary<string, int> _Header;

        const string _CommissionKey = "SierraCommission";

        decimal _Commission;
        /// <summary>
        /// The setter stores only changed values and uses _Services, so _Services must be assigned
        /// first; assigning the current value writes nothing.
        /// </summary>
        decimal Commission
        {
            get { return _Commission; }
            set { if (_Commission != value)
                {
                    _Commission = value;
                    _Services.SecureContainer.AddData(_CommissionKey, value.ToString()); 
                }
            }
        }

        private bool _FirstButtonEnabled;

        public void Initialize(ImportContext services)
        {
            _Services = services;

            decimal commission = default(decimal);
            string comString = services.SecureContainer.GetData(_CommissionKey);
            // Both branches enable the button. A stored "2.5" differs from the initial zero and is
            // written back. A missing or unreadable value sets zero, which equals the field's
            // default, so nothing is stored.
            if (decimal.TryParse(comString, out commission))
            {
                Commission = commission;
                _FirstButtonEnabled = true;
            }
            else
            {
                _FirstButtonEnabled = true;
                Commission = decimal.Zero;
            }
        }

        public void Destruct()
        {

        }

        public string ShortDescription
        {
            get { return "Sierra Chart experimental"; }
        }

        public string ID
        {
            get { return "SierraCharts"; }
        }

        public string FirstButtonText
        {
            get { return "Sierra Charts"; }
        }

        public string SecondButtonText
        {
            get { return ""; }
        }

        public string ThirdButtonText
        {
            get { return ""; }
        }

        public bool FirstButtonEnabled
        {
            get { return _FirstButtonEnabled; }
        }

        public bool SecondButtonEnabled
        {
            get { return false; }
        }

        public bool ThirdButtonEnabled
        {
            get { return false; }
        }

        public bool Hidden
        {
            get { return false; }
        }

        public bool HasSetup
        {
            get { return true; }
        }

        public void ShowSetup()
        {
            // The form is disposed after use. On OK, the new value goes through the Commission
            // setter and is persisted.
            using (var form = new SetupXtraForm())
            {
                form.Commission = this.Commission;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    Commission = form.Commission;
                    _FirstButtonEnabled = true;
                }
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.IndexOf(System.String)")]
        public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            var returnValue = new List<Statement>();

            _Services = services;

            string[] fileNames = null;

            // The dialog runs on the UI thread. fileNames stays null if the user cancels, and then
            // an empty list is returned.
            services.FeedbackService.MarshallToUIThread(
            () =>
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.Multiselect = true;

                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        fileNames = ofd.FileNames;
                    }
                    return;
                }
            });

            if (fileNames != null)
                 foreach (string fileName in fileNames)
                {
                    // Each file contributes its statement, or nothing if it could not be opened.
                    returnValue.AddRange(ParseFile(fileName));
                }

            return returnValue;
        }

        List<Statement> ParseFile(string filename)
        {
            var returnValue = new List<Statement>();
            try
            {
                // Opening and closing at once only checks that the file can be read; a lock held
                // by another program raises here and lands in the catch below.
                var file = File.Open(filename, FileMode.Open, FileAccess.Read);
                file.Close();

                var statement = new Statement();

                statement.BaseCurrency = _Services.DatabaseService.GetBaseCurrency();

                // Row errors are handled inside Parse, so a statement is added even when some or
                // all of its rows failed.
                Parse(filename, statement);
                returnValue.Add(statement);
            }
            catch (Exception ex)
            {
                _Services.FeedbackService.AddStatusText("Error opening file. Please check that the file is not opened by another application.", MessageType.Error);
                _Services.FeedbackService.AddStatusText(ex.Message, MessageType.Error);

                return returnValue;
            }

            return returnValue;
        }


        private void Parse(string fileName, Statement statement)
        {
            var csv = new CSVReader(new FileInfo(fileName));

            var row = csv.ReadRow();

            int lineCount = 0;

            try
            {
                // A bad header ends this file early and leaves the statement with no trades.
                _Header = CSVReader.ParseHeader(row);
            }
            catch (Exception ex)
            {
                _Services.FeedbackService.AddStatusText("Parse error: " + ex.Message, MessageType.Error);
                _Services.FeedbackService.AddStatusText("Unable to parse header: " + CSVReader.PrintOutList(row), MessageType.Error);
                return;
            }

            row = csv.ReadRow();

            while (row != null)
            {
                // lineCount is 1 for the first data row.
                lineCount++;

                try
                {
                    var trade = ParseLine(row, lineCount);
                    if (trade != null)
                        statement.Trades.Add(trade);
                }
                catch (Exception ex)
                {
                    _Services.FeedbackService.AddStatusText("Parse error: " + ex.Message, MessageType.Error);
                    _Services.FeedbackService.AddStatusText("Row: " + CSVReader.PrintOutList(row), MessageType.Error);
                }
                finally
                {
                    // Advancing in finally ensures a failing row is skipped rather than read again
                    // forever.
                    row = csv.ReadRow();
                }
            }
        }

        private Statement.Trade ParseLine(List<string> row, int lineNumber)
        {
            var instrumentType = InstrumentType.Stock;
            var currencyRate = decimal.One;
            decimal? exchangeRate = null;

            string currency = _Services.DatabaseService.GetBaseCurrency();
            string spentCurrency = currency;

            string exchange = "";

            // Rows that are not filled give null, and Parse skips them.
            if (row[_Header["OrderStatus"]] != "Filled")
                return null;

            var timeStamp = DateTime.Parse(row[_Header["DateTime"]], _Culture);
            var firstSymbol = row[_Header["Symbol"]];
            var description = firstSymbol;
            var secondSymbol = firstSymbol;
            var underlying = firstSymbol;
            var m = _FuturesSimPattern.Match(firstSymbol);
            if (!m.Success)
                m = _FuturesLivePattern.Match(firstSymbol);

            // For futures, the symbol becomes underlying plus expiry code, and the contract
            // multiplier becomes currencyRate. Exchange and description come from the contract
            // table.
            if (m.Success)
            {
                firstSymbol = m.Groups["underlying"].Value + m.Groups["expDate"].Value;
                instrumentType = InstrumentType.Future;

                var contract = _FuturesContracts.GetContractInformation(m.Groups["underlying"].Value);
                if (contract == null)
                {
                    // Thrown so that Parse reports the row and moves on to the next one.
                    throw new Exception(string.Format("Unknwon contract: {0}", m.Groups["underlying"].Value));
                }
                underlying = m.Groups["underlying"].Value;

                var expirationDate = FutureContracts.GetExpirationDate(firstSymbol, contract.ExpirationMethod);


                currencyRate = contract.Multiplier;
                exchange = contract.Exchange;
                description = contract.Description;
                var tradeCurrency = contract.Currency;

                // Only a foreign contract currency sets currency and fetches a rate to the base
                // currency at the trade time. On a database error or an unknown currency, the
                // stored conversion rate is used. Stocks and base-currency futures keep
                // exchangeRate null.
                if (contract.Currency != _Services.DatabaseService.GetBaseCurrency())
                {
                    currency = contract.Currency;
                    _Services.FeedbackService.AddStatusText("Downloading exchange rate for: " + tradeCurrency + "@" + timeStamp.ToShortDateString(), MessageType.Information);

                    var result = _Services.CurrencyRateService.GetCurrencyRate(timeStamp, tradeCurrency, spentCurrency);

                    if (result.Message == CurrencyQueryResult.DatabaseError)
                    {
                        _Services.FeedbackService.AddStatusText("Unable to download rate for: " + tradeCurrency + ". Db Error", MessageType.Warning);

                        exchangeRate = _Services.DatabaseService.GetConversionRate(tradeCurrency);
                    }
                    else if (result.Message == CurrencyQueryResult.UnknownCurrency)
                    {
                        _Services.FeedbackService.AddStatusText("Unknown currency: " + tradeCurrency , MessageType.Warning);
                        exchangeRate = _Services.DatabaseService.GetConversionRate(tradeCurrency);
                    }
                    else
                    {
                        exchangeRate = result.Value;
                    }
                }
            }

            decimal qty = decimal.Parse(row[_Header["FilledQuantity"]], _Culture);

            // Sells become negative quantities.
            if (row[_Header["BuySell"]] == "Sell")
                qty *= decimal.MinusOne;

            decimal price = decimal.Parse(row[_Header["FillPrice"]], _Culture);

            // Commission is charged per unit and always booked as a cost: selling 3 with
            // Commission 2.5 gives -|-3 x 2.5| = -7.5.
            var trade = new Statement.Trade(timeStamp, firstSymbol, description, qty, currencyRate, price, currency,
                instrumentType, exchange, decimal.MinusOne*Math.Abs(qty*Commission), "", CSVReader.PrintOutList(row));
            trade.ConversionRate = exchangeRate;

            trade.UnderlyingSymbol = underlying;

            // Stays NA unless the column reads exactly "Open" or "Close".
            trade.OpenCloseIndicator = Statement.Trade.OpenClose.openClose_NA;

            if (row[_Header["OpenClose"]] == "Open")
                trade.OpenCloseIndicator = Statement.Trade.OpenClose.Open;
            if (row[_Header["OpenClose"]] == "Close")
                trade.OpenCloseIndicator = Statement.Trade.OpenClose.Close;

            return trade;
        }
    }
}
