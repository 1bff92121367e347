/*
 * Reads MetaTrader 4 HTML account statements picked by the user and turns each one into a
 * Statement holding trades, stop and limit orders, cash transactions, open-position prices and
 * equity. Initialize restores the user's CFD definitions and a saved broker choice from the secure
 * container, and SaveData writes both back. DoImport asks for files on the UI thread and calls
 * ParseFile for each one. ParseDOM finds each section's header row and walks the rows below it,
 * sending each row to a line parser chosen by its cell count. _Services must be set, by Initialize
 * or DoImport, before ParseFile runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using DevExpress.XtraEditors;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using HtmlAgilityPack;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using System.Windows.Forms;
using MT4_Connector;
using System.Linq;
using MetaTrader4;

namespace PriraTor.MetaTrader4
{
    /// <summary>
    /// Parse state lives in fields that each file rewrites, so one instance parses one file at a
    /// time.
    /// </summary>
    public class MetaTrader4Importer
    {
        /// <summary>
        /// Shared document that ParseFile refills for every file; ParseDOM and every row walker
        /// navigate it, so the previous file's nodes are gone once the next file is loaded.
        /// </summary>
        HtmlAgilityPack.HtmlDocument _WebBrowser = new HtmlAgilityPack.HtmlDocument();

        /// <summary>
        /// Dialog filter made of description|pattern pairs: the first entry lists .htm and .html
        /// files, the second any file.
        /// </summary>
        private const string _HtmlDialogFilter = "Htm files (*.htm;*.html)|*.htm;*.html|All files (*.*)|*.*";
        /// <summary>
        /// All dates and numbers in the statement are parsed with this culture, so '.' is the
        /// decimal separator and month names are English, whatever the machine's culture is.
        /// </summary>
        CultureInfo _CultureUS = new CultureInfo("en-US");

        /// <summary>
        /// Host services, set by Initialize and replaced on each DoImport call; used for settings
        /// storage, feedback messages and database lookups.
        /// </summary>
        protected ImportContext _Services;

        /// <summary>
        /// User-entered CFD definitions, which GetCFDDefinitionByTicker consults only while SBroker
        /// is Unknown; SaveData stores the list and DeserializeCFDs replaces it during Initialize.
        /// </summary>
        public BindingList<CFD> CFDConfig = new BindingList<CFD>();
        /// <summary>
        /// Unknown selects the CFDConfig lookup and the trimming of a trailing '.' or '#' from
        /// open-trade tickers. Any other value selects _BrokerDefinitions, plus the broker's ticker
        /// formatter when one is registered.
        /// </summary>
        public SupportedBroker SBroker = SupportedBroker.Unknown;

        /// <summary>
        /// Text of the statement's heading cell, read by ParseDOM; ParseBalanceLine compares it
        /// with one company name to decide whether comments starting with "np" count as deposits.
        /// </summary>
        string _Company = "";

        /// <summary>
        /// Stays empty unless Initialize reads back a broker name. GetSupportedBrokerCFDDefinition
        /// indexes it by SBroker, so a broker with no entry makes the lookup throw, and the
        /// trade-line catch blocks then report that row as unparsable.
        /// </summary>
        Dictionary<SupportedBroker, List<CFD>> _BrokerDefinitions = new Dictionary<SupportedBroker, List<CFD>>();

        /// <summary>
        /// Stores the services, restores CFDConfig, then restores SBroker from its stored name. An
        /// empty or missing name leaves SBroker as it was. A name that does not parse leaves
        /// SBroker at the enum's default value, which is what Enum.TryParse does on failure. Any
        /// exception, whether from reading the setting or from loading definitions, sets SBroker
        /// back to Unknown.
        /// </summary>
        public void Initialize(ImportContext services)
        {
            _Services = services;

            DeserializeCFDs();

            try
            {
                string stringSupportedBroker = _Services.SecureContainer.GetData(SupportedBrokerName);
                if (!string.IsNullOrEmpty(stringSupportedBroker) && Enum.TryParse(stringSupportedBroker, out SBroker))
                {
                    // Definitions are loaded only after a successful parse, so without a saved
                    // broker _BrokerDefinitions stays empty.
                    _BrokerDefinitions = MetaTrader4ConnectorImporter.LoadBrokerDefinitions();
                }
            }
            catch
            {
                SBroker = SupportedBroker.Unknown;
            }

        }

        /// <summary>
        /// Writes CFDConfig as BinaryFormatter output encoded in Base64 under SettingName, and the
        /// broker under SupportedBrokerName; these are the two keys Initialize reads back.
        /// </summary>
        public void SaveData()
        {
            BinaryFormatter formatter = new BinaryFormatter();

            string result;
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, CFDConfig);
                result = Convert.ToBase64String(stream.GetBuffer());
            }

            _Services.SecureContainer.AddData(SettingName, result);

            // The enum is stored by its name, which Enum.TryParse in Initialize turns back into
            // the value.
            _Services.SecureContainer.AddData(SupportedBrokerName, SBroker.ToString());
        }

        /// <summary>
        /// Replaces CFDConfig with the list stored under SettingName. A missing or empty setting
        /// skips the read. Bad Base64 or a failed deserialization ends in the empty catch, so
        /// CFDConfig keeps its previous list.
        /// </summary>
        private void DeserializeCFDs()
        {
            BinaryFormatter formatter = new BinaryFormatter();

            try
            {
                string savedMT4CFDs = _Services.SecureContainer.GetData(SettingName);

                if (!string.IsNullOrEmpty(savedMT4CFDs))
                {
                    using (var stream = new MemoryStream(Convert.FromBase64String(savedMT4CFDs)))
                    using (var binder = new DBSerializationBinder())
                    {
                        // The binder is set before Deserialize so that it takes part in resolving
                        // the types named in the stored data.
                        formatter.Binder = binder;
                        CFDConfig = (BindingList<CFD>)formatter.Deserialize(stream);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns one Statement per chosen file, in the order the dialog gives them. A cancelled
        /// dialog leaves fileNames null and gives an empty list. Exceptions from ParseFile are not
        /// caught here.
        /// </summary>
        public virtual List<Statement> DoImport(ImportContext services)
        {
            _Services = services;
            List<Statement> result = new List<Statement>();
            string[] fileNames = null;

            // The dialog is a Windows Forms control, so it is created and shown through the
            // feedback service's UI-thread marshalling; the lambda hands the selection back
            // through the captured fileNames variable.
            services.FeedbackService.MarshallToUIThread(() =>
            {
                using (var dlg = new OpenFileDialog())
                {
                    dlg.Multiselect = true;
                    dlg.Filter = _HtmlDialogFilter;

                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        fileNames = dlg.FileNames;
                    }
                }
            });

            if (fileNames != null)
                foreach (string fileName in fileNames)
                    result.Add(ParseFile(fileName));

            return result;
        }

        /// <summary>
        /// Loads one statement file into _WebBrowser and parses it. _Services must already be set,
        /// because ParseDOM reads the base currency from the database service.
        /// </summary>
        public Statement ParseFile(string fileName)
        {
            using (StreamReader streamReader = new StreamReader(fileName))
            {
                string html = streamReader.ReadToEnd();

                // Line breaks are removed before loading so they do not become text nodes between
                // elements; the fixed ChildNodes indexes and the NextSibling steps in the parsers
                // expect every sibling to be an element.
                _WebBrowser.LoadHtml(html.Replace("\n", "").Replace("\r", ""));
            }

            // now WebBrowser is loaded with HTML, so I can get values from 
            return ParseDOM();
        }

        private Statement ParseDOM()
        {
            var result = new Statement();

            result.HasFXTrades = true;
            // This database currency is only a starting value; ParseBaseValues replaces it with
            // the statement's own currency when that code is recognised.
            result.BaseCurrency = _Services.DatabaseService.GetBaseCurrency();

            // Fixed path from the document root to the first row of the statement table. A file
            // with a different layout throws here, and nothing in this class catches it.
            HtmlNode position = _WebBrowser.DocumentNode.ChildNodes[1].ChildNodes[2].ChildNodes[0].ChildNodes[2].FirstChild;

            // base values statement date & base currency
            ParseBaseValues(result, position);

            // The company text is the first child of the same parent whose third child holds the
            // table.
            _Company = _WebBrowser.DocumentNode.ChildNodes[1].ChildNodes[2].ChildNodes[0].ChildNodes[0].InnerText;

            // closed trades
            HtmlNode start = GetPositionOfHeader("Closed Transactions:", position);
            // Every section is searched from the first table row, so sections are found whatever
            // their order in the file, and a missing header simply skips that section.
            if (start != null)
            {
                ParseClosedTransactions(result, start);
            }

            // open trades
            start = GetPositionOfHeader("Open Trades:", position);
            if (start != null)
            {
                ParseOpenTrades(result, start);
            }

            // summary - balance (beginning, ending)
            start = GetPositionOfHeader("Summary:", position);
            // The summary stamps equity with EndDate, so ParseBaseValues must have run first, as
            // it does above.
            if (start != null)
            {
                ParseSummary(result, start);
            }
            return result;
        }

        /// <summary>
        /// Reads the base currency from the sixth cell of the first row and the end date from its
        /// tenth cell. For example, a cell text ending in "EUR" gives "EUR", which replaces the
        /// database currency only when a culture is found for it. Any failure becomes a warning and
        /// keeps whatever was set before it; a text shorter than three characters throws in
        /// Substring.
        /// </summary>
        private void ParseBaseValues(Statement statement, HtmlNode firstRow)
        {
            try
            {
                string baseCurrency = firstRow.ChildNodes[5].InnerText;
                // currency is last three chars in string
                baseCurrency = baseCurrency.Substring(baseCurrency.Length - 3, 3);

                // The culture found here is kept in a field; it only tells whether the currency
                // code is known. The statement end date is written with English month names, so it
                // is parsed with the US culture like the other dates of the statement.
                _CultureInfoCurrency = PriraTor.Plugin.Import.Services.GetCultureInfoByISOCurrencySymbol(baseCurrency);
                if (_CultureInfoCurrency != null)
                {
                    statement.BaseCurrency = baseCurrency;
                }

                statement.EndDate = DateTime.Parse(firstRow.ChildNodes[9].InnerText, _CultureUS);
            }
            catch (Exception ex)
            {
                _Services.FeedbackService.AddStatusText(ex.Message, MessageType.Warning);
            }
        }

        /// <summary>
        /// Set by each ParseBaseValues call; it is null when no culture was found for the currency
        /// code.
        /// </summary>
        CultureInfo _CultureInfoCurrency = null;

        /// <summary>
        /// Starts two rows below the section header and walks rows while their cell count is known.
        /// Rows with 14 cells are closed trades and rows with 5 are balance entries. Rows with 6, 3
        /// or 11 cells are passed over. Any other count ends the walk, including -1 for a row whose
        /// first cell contains "Ticket". A row with no child nodes throws inside
        /// TransactionLineLength, which is not caught here.
        /// </summary>
        private void ParseClosedTransactions(Statement statement, HtmlNode firstRow)
        {
            HtmlNode position = firstRow.NextSibling.NextSibling; // skipping header

            do
            {
                int length = TransactionLineLength(position);

                if (length == 14)
                {
                    ParseClosedTradeLine(statement, position);
                }
                else if (length == 5)
                {
                    ParseBalanceLine(statement, position);
                }
                // below is nothing what I want to extract from these lines
                else if (length == 6 || length == 3 ||
                        length == 11)
                {

                }
                else
                    break;

                position = position.NextSibling;

            } while (position != null);
        }

        /// <summary>
        /// Turns one 14-cell row into an open leg and an exit leg, plus swap and tax cash
        /// transactions and stop and target orders when those values are non-zero. Cells are read
        /// by stepping NextSibling in this order: ticket, open time, buy or sell, size, symbol,
        /// open price, stop, target, close time, close price, commission, tax, swap, profit. Any
        /// exception drops the whole row and reports its text and the message.
        /// </summary>
        private void ParseClosedTradeLine(Statement statement, HtmlNode position)
        {
            try
            {
                decimal multiplier = 1M;

                List<string> tags = new List<string>();

                // <tr align="right"><td nowrap x:num="33378585">33378585</td><td nowrap>2002.10.08 12:02:02</td><td>sell</td><td>0.10</td><td>us30cash</td><td>8861.52</td><td>8735.8</td><td nowrap>2002.10.08 12:38:03</td><td>8700.96</td><td>0.00</td><td>-4.29</td><td x:num="64.26">64.26</td><td x:num="11285.4">11285.4</td><td x:num="11349.75">11349.75</td></tr>
                HtmlNode tableRow = position.FirstChild;
                
                string ticketNumber = tableRow.InnerText;

                // The title comes from the ticket cell's title attribute; for example
                // "[swing;news]" yields the tags "swing" and "news" and an empty title.
                string title = GetTitle(tableRow.OuterHtml);
                // A cell title wrapped in brackets is treated as a tag list and split on ';' without
                // its brackets, and the title itself is cleared.
                if (title != string.Empty && title.StartsWith("[") && title.EndsWith("]"))
                {
                    tags.AddRange(title.Trim('[', ']').Split(';'));
                    title = string.Empty;
                }

                tableRow = tableRow.NextSibling;
                DateTime openTime = DateTime.Parse(tableRow.InnerText, _CultureUS);
                tableRow = tableRow.NextSibling;

                string buySell = tableRow.InnerText;

                tableRow = tableRow.NextSibling;

                // Sizes are in lots by default and become units through this factor, so 0.10 lots
                // is 10,000 units unless the factor is replaced below. A size ending in "K" is in
                // thousands of units: "10K" parses as 10, becomes 10,000, and the factor drops to
                // 1.
                decimal factor = 100000M;
                string tmpStringQuantity = tableRow.InnerText.Replace(" ", "");
                decimal quantity = 0;

                if (tmpStringQuantity.EndsWith("K"))
                {
                    // The 'K' becomes a trailing space, which decimal.Parse accepts under its
                    // default number style.
                    quantity = decimal.Parse(tmpStringQuantity.Replace('K', ' '), _CultureUS);
                    quantity *= 1000;
                    factor = 1M;
                }
                else
                {
                    quantity = decimal.Parse(tmpStringQuantity, _CultureUS);
                }

                // if it's a sell, then it's short also
                if (buySell == "sell")
                {
                    // From here on the sign carries the direction: sells are negative, and every
                    // later size, trade ID suffix and order keeps that sign.
                    quantity = -quantity;
                }

                tableRow = tableRow.NextSibling;
                string ticker = tableRow.InnerText;

                // so remove that . from it
                if (ticker.EndsWith("."))
                    ticker = ticker.Remove(ticker.Length - 1);
                // The '#' check runs after the '.' trim, so "abc#." ends as "abc" but "abc.#" ends
                // as "abc."; unlike ParseOpenTradeLine, this trimming runs for every broker.
                if (ticker.EndsWith("#"))
                    ticker = ticker.Remove(ticker.Length - 1);

                Func<string, string> formatter = null;
                // A formatter registered for SBroker rewrites the trimmed ticker before any
                // definition lookup, so definitions must match the formatted form.
                if (BrokerDefinitionHandler.TickerFormatter.TryGetValue(SBroker, out formatter))
                {
                    ticker = formatter(ticker);
                }

                string currency = statement.BaseCurrency;
                InstrumentType type = InstrumentType.EqCash;

                // first try get a definition of the instrument
                CFD cfd;
                // A matching definition fixes the currency and multiplier, marks the trade as a
                // CFD and sets the factor to 1. Without one, the currency is guessed from the
                // ticker's letters, and the type depends on whether the ticker starts with a
                // currency code.
                if (GetCFDDefinitionByTicker(ticker, out cfd))
                {
                    currency = cfd.Currency;
                    multiplier = cfd.Multiplier;
                    type = InstrumentType.CFD;
                    factor = 1M;
                }
                else
                {
                    // now we can try to guess the currency from the instrument name
                    currency = GetCurrency(ticker, statement);
                    type = GetTradeType(ticker);
                    multiplier = 1M;
                }

                // (continuing with closed trades details)
                tableRow = tableRow.NextSibling;
                decimal openPrice = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal openInitialStop = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal openInitialTarget = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                DateTime closeTime = DateTime.Parse(tableRow.InnerText, _CultureUS);

                if (openTime == closeTime)
                {
                    closeTime.AddMilliseconds(1);
                }

                tableRow = tableRow.NextSibling;
                decimal closePrice = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal commission = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal tax = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal swap = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal profit = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                decimal closeDiff = closePrice - openPrice;

                // we can try to get conversion rate where profit is known
                if (closeDiff != 0 && type != InstrumentType.EqCash)
                {
                    // A non-currency instrument without a definition whose price moved gets its
                    // size from profit and price move. Factor = |profit / closeDiff| / |quantity|,
                    // so quantity * factor = ±|profit / closeDiff|. For a buy of 0.10 with open
                    // 100, close 110 and profit 50, factor = (50 / 10) / 0.10 = 50 and the size
                    // becomes 5. An input size of zero throws, and the row is reported.
                    if (!GetCFDDefinitionByTicker(ticker, out cfd))
                    {
                        factor = Math.Abs(profit / closeDiff) / Math.Abs(quantity);
                    }
                }


                // Currency pairs without a definition keep the factor of 100000, so 1.00 lot
                // becomes 100,000 units.
                quantity = quantity * factor;

                // GetTicker runs after the currency and type lookups, which need the untrimmed
                // ticker; it can shorten a nine-character ticker to its first six characters.
                ticker = GetTicker(ticker);

                // For the derived-size example above, the rate comes out as 50 / (10 * 5 * 1) = 1.
                decimal conversionRate = CalculateConversionRate(openPrice, closePrice, profit, quantity, currency, multiplier);

                // A rate is recorded only for a foreign instrument currency: here at the open
                // time, and again at the close time below.
                if (currency != statement.BaseCurrency)
                {
                    statement.SetCurrencyRate(openTime, currency, conversionRate);
                }

                // Each leg carries half the commission. The ID is the ticket plus "_buy" or
                // "_sell" from the leg's sign, so ticket 123 bought gives "123_buy" for the open
                // leg and "123_sell" for the exit.
                PriraTor.Plugin.Model.Statement.Trade processedTrade = new PriraTor.Plugin.Model.Statement.Trade(openTime, ticker, ticker, quantity,
                    multiplier, openPrice, currency, type, "OTC", commission / 2, title, ticketNumber + (quantity > 0 ? "_buy" : "_sell"));

                processedTrade.InitialStop = openInitialStop;
                processedTrade.InitialTarget = openInitialTarget;

                processedTrade.Tags.AddRange(tags);

                processedTrade.OpenCloseIndicator = PriraTor.Plugin.Model.Statement.Trade.OpenClose.Open;
                processedTrade.Temporary = false;
                processedTrade.ConversionRate = conversionRate;
                // An exit in the same second as its open is moved one second later, so its date
                // follows the open's.
                if (openTime == closeTime)
                {
                    closeTime = closeTime.AddSeconds(1);
                }

                if (currency != statement.BaseCurrency)
                {
                    statement.SetCurrencyRate(closeTime, currency, conversionRate);
                }


                // The exit negates the size, and OpenTransactionID ties it to the open leg.
                PriraTor.Plugin.Model.Statement.Trade processedExit = new PriraTor.Plugin.Model.Statement.Trade(closeTime, ticker, ticker, quantity * -1,
    multiplier, closePrice, currency, type, "OTC", commission / 2, title, ticketNumber + (quantity * -1 > 0 ? "_buy" : "_sell"));

                processedExit.Tags.AddRange(tags);

                processedExit.OpenTransactionID = processedTrade.TransactionID;

                // now swaps, because we need store them
                processedExit.OpenCloseIndicator = PriraTor.Plugin.Model.Statement.Trade.OpenClose.Exit;
                processedExit.Temporary = false;
                processedExit.ConversionRate = conversionRate;
                statement.Trades.Add(processedTrade);
                statement.Trades.Add(processedExit);

                // Swap and tax are divided by the conversion rate and stored with that rate and
                // the instrument currency. They are dated at close time, tied to the open leg's
                // ticker and transaction, and given a second date one tick after the open. The
                // boolean argument is false here and true in ParseOpenTradeLine, matching each
                // path's Temporary value.
                if (swap != 0)
                {
                    Statement.CashTransaction swapTransaction = new Statement.CashTransaction(closeTime, swap / conversionRate, CashTransactionType.Swap, "Swap: " + ticker, currency, conversionRate, false,
                        processedTrade.UniqueTickerID, processedTrade.Date.AddTicks(1), processedTrade.TransactionID);
                    statement.CashTransactions.Add(swapTransaction);
                }

                if (tax != 0)
                {
                    Statement.CashTransaction taxTransaction = new Statement.CashTransaction(closeTime, tax / conversionRate, CashTransactionType.Tax, "Tax: " + ticker, currency, conversionRate, false,
                        processedTrade.UniqueTickerID, processedTrade.Date.AddTicks(1), processedTrade.TransactionID);
                    statement.CashTransactions.Add(taxTransaction);
                }

                // A zero stop or target means none was set. Otherwise a stop order and a limit
                // order are added at those prices with the open leg's size, valid from the open
                // time until the close time and linked to the open leg.
                if (openInitialStop != 0)
                {
                    var stop = new PriraTor.Plugin.Model.Statement.Order(openTime, ticker, ticker, quantity,
                        multiplier, currency, type, "OTC", DateTime.MinValue, OptionType.Unknown, 0, ticketNumber + "_stop",
                        PriraTor.Plugin.Model.Statement.Order.OrdrType.Stop, openInitialStop, closeTime, processedTrade.TransactionID);
                    statement.Orders.Add(stop);
                }

                if (openInitialTarget != 0)
                {
                    var target = new PriraTor.Plugin.Model.Statement.Order(openTime, ticker, ticker, quantity,
                        multiplier, currency, type, "OTC", DateTime.MinValue, OptionType.Unknown, 0, ticketNumber + "_target",
                        PriraTor.Plugin.Model.Statement.Order.OrdrType.Limit, openInitialTarget, closeTime, processedTrade.TransactionID);
                    statement.Orders.Add(target);
                }
            }
            catch (Exception e)
            {
                // The row text is reported first, then the exception message.
                _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseLine, position.InnerText), MessageType.Warning);
                _Services.FeedbackService.AddStatusText(string.Format(SR.Message, e.Message), MessageType.Warning);
            }
        }

        /// <summary>
        /// Reads the ticket and time, skips the third cell, then takes the fourth cell as the
        /// comment and the fifth as the amount. The amount is stored signed as given, in the base
        /// currency, with the constant 1 as its rate argument.
        /// </summary>
        private void ParseBalanceLine(Statement statement, HtmlNode position)
        {
            int multiplier = 1;

            try
            {
                // <tr align="right"><td nowrap x:num="33379199">33379199</td><td nowrap>2002.10.09 02:44:39</td><td>balance</td><td nowrap></td><td></td><td></td><td></td><td nowrap></td><td></td><td></td><td></td><td x:num="0"></td><td x:num="12611.84">12611.84</td><td x:str="12 611.84"></td></tr>
                HtmlNode tableRow = position.FirstChild;
                
                string ticketNumber = tableRow.InnerText;

                tableRow = tableRow.NextSibling;
                DateTime transactionTime = DateTime.Parse(tableRow.InnerText, _CultureUS);

                tableRow = tableRow.NextSibling.NextSibling;
                string transactionType = tableRow.InnerText;

                tableRow = tableRow.NextSibling;
                decimal cashTransaction = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                // The tests run in this order on the lower-cased comment, so a comment containing
                // both "bonus" and "deposit" is a promotion, and one that matches none of them
                // falls through to Dividend.
                if (transactionType.ToLower().Contains("bonus"))
                {
                    CashTransactionType cashTransactionType = CashTransactionType.Promotion;
                    Statement.CashTransaction transaction = new Statement.CashTransaction(transactionTime, cashTransaction, cashTransactionType, transactionType, statement.BaseCurrency, multiplier);
                    statement.CashTransactions.Add(transaction);
                }
                else if (transactionType.ToLower().Contains("deposit") ||
                            (_Company == "HF Markets Ltd" && transactionType.ToLower().StartsWith("np")))
                {
                    // For the one company named in the condition, comments starting with "np" also
                    // count as deposits; this relies on ParseDOM having read _Company first.
                    CashTransactionType cashTransactionType = CashTransactionType.Deposit;
                    Statement.CashTransaction transaction = new Statement.CashTransaction(transactionTime, cashTransaction, cashTransactionType, transactionType, statement.BaseCurrency, multiplier);
                    statement.CashTransactions.Add(transaction);
                }
                // withdrawals
                else if (transactionType.ToLower().Contains("withdraw"))
                {
                    CashTransactionType cashTransactionType = CashTransactionType.Withdrawal;
                    Statement.CashTransaction transaction = new Statement.CashTransaction(transactionTime, cashTransaction, cashTransactionType, transactionType, statement.BaseCurrency, multiplier);
                    statement.CashTransactions.Add(transaction);
                }
                else
                {
                    CashTransactionType cashTransactionType = CashTransactionType.Dividend;
                    Statement.CashTransaction transaction = new Statement.CashTransaction(transactionTime, cashTransaction, cashTransactionType, transactionType, statement.BaseCurrency, multiplier);
                    statement.CashTransactions.Add(transaction);
                }
            }
            catch
            {
                // Unlike the trade parsers, only the row text is reported here, not the exception
                // message.
                _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseLine, position.InnerText), MessageType.Warning);
            }
        }

        /// <summary>
        /// Same walk as ParseClosedTransactions, but only 14-cell rows are parsed. Rows with 5, 3
        /// or 11 cells are passed over, so balance rows in this section are never read. A 6-cell
        /// row ends the walk here.
        /// </summary>
        private void ParseOpenTrades(Statement statement, HtmlNode firstRow)
        {
            HtmlNode position = firstRow.NextSibling.NextSibling; // skipping header

            do
            {
                int length = TransactionLineLength(position);

                if (length == 14)
                {
                    ParseOpenTradeLine(statement, position);
                }
                else if (length == 5 ||
                        length == 3 ||
                        length == 11)
                {
                    // nothing what I want to extract from this lines
                }
                else
                    break;

                position = position.NextSibling;
            } while (position != null);
        }

        /// <summary>
        /// Turns one 14-cell open-position row into a single temporary trade, a price at the
        /// statement end date, swap and tax entries, and stop and target orders with no end. Size,
        /// definition and rate handling follow ParseClosedTradeLine.
        /// </summary>
        private void ParseOpenTradeLine(Statement statement, HtmlNode position)
        {
            try
            {
                decimal multiplier = 1M;

                List<string> tags = new List<string>();

                // <tr align="right"><td nowrap x:num="33817483">33817483</td><td nowrap>2002.12.10 09:56:29</td><td>sell</td><td>0.10</td><td>au40cash</td><td>11149.33</td><td>10000</td><td>9000</td><td align="right">185</td><td align="right">9000</td><td align="right">-3.16</td><td align="right">3.16</td><td align="right"></td><td align="right">0.46</td><td align="right">22 737.98</td><td></td><td></td><td align="right">27 483.10</td><td align="right"><b>4 745.12</b></td></tr>
                HtmlNode tableRow = position.FirstChild;
                
                string ticketNumber = tableRow.InnerText;
                string title = GetTitle(tableRow.OuterHtml);

                if (title != string.Empty && title.StartsWith("[") && title.EndsWith("]"))
                {
                    tags.AddRange(title.Trim('[', ']').Split(';'));
                    title = string.Empty;
                }

                tableRow = tableRow.NextSibling;
                DateTime openTime = DateTime.Parse(tableRow.InnerText, _CultureUS);

                tableRow = tableRow.NextSibling;
                string buySell = tableRow.InnerText;

                tableRow = tableRow.NextSibling;
                decimal factor = 100000M;
                string tmpStringQuantity = tableRow.InnerText.Replace(" ", "");
                decimal quantity = 0;
                if (tmpStringQuantity.EndsWith("K"))
                {
                    quantity = decimal.Parse(tmpStringQuantity.Replace('K', ' '), _CultureUS);
                    quantity *= 1000;
                    factor = 1M;
                }
                else
                {
                    quantity = decimal.Parse(tmpStringQuantity, _CultureUS);
                }

                // if it's a sell, then it's short also
                if (buySell == "sell")
                {
                    quantity = -quantity;
                }

                tableRow = tableRow.NextSibling;
                string ticker = tableRow.InnerText;
                // Here trimming applies only to Unknown brokers, so a supported broker's formatter
                // receives the ticker exactly as printed.
                if (SBroker == SupportedBroker.Unknown)
                {
                    // so remove that . from it
                    if (ticker.EndsWith("."))
                        ticker = ticker.Remove(ticker.Length - 1);
                    if (ticker.EndsWith("#"))
                        ticker = ticker.Remove(ticker.Length - 1);
                }

                Func<string, string> formatter = null;
                if (BrokerDefinitionHandler.TickerFormatter.TryGetValue(SBroker, out formatter))
                {
                    ticker = formatter(ticker);
                }


                string currency = statement.BaseCurrency;
                InstrumentType type = InstrumentType.EqCash;

                // first try get a definition of the instrument
                CFD cfd = null;
                if (GetCFDDefinitionByTicker(ticker, out cfd))
                {
                    currency = cfd.Currency;
                    multiplier = cfd.Multiplier;
                    type = InstrumentType.CFD;
                    factor = 1M;
                }
                else
                {
                    // now we can try to guess the currency from the instrument name
                    currency = GetCurrency(ticker, statement);
                    type = GetTradeType(ticker);
                    multiplier = 1M;
                }

                // (continuing with open trades details)
                tableRow = tableRow.NextSibling;
                decimal openPrice = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal openInitialStop = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal openInitialTarget = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                // The cell after the target is skipped; the next cell is the market price, which
                // stands in for the close price in the rate and the price entry.
                tableRow = tableRow.NextSibling;
                tableRow = tableRow.NextSibling;
                decimal closePrice = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal commission = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal tax = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal swap = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                tableRow = tableRow.NextSibling;
                decimal profit = decimal.Parse(tableRow.InnerText.Replace(" ", ""), _CultureUS);

                decimal closeDiff = closePrice - openPrice;

                // we can try to get conversion rate where profit is known
                if (closeDiff != 0 && type != InstrumentType.EqCash)
                {
                    if (!GetCFDDefinitionByTicker(ticker, out cfd))
                    {
                        // As in the closed-trades path, the quantity keeps its sign and takes the
                        // size that the profit and the price move give.
                        factor = Math.Abs(profit / closeDiff) / Math.Abs(quantity);
                    }
                }

                quantity = quantity * factor;

                ticker = GetTicker(ticker);


                decimal conversionRate = CalculateConversionRate(openPrice, closePrice, profit, quantity, currency, multiplier);

                if (currency != statement.BaseCurrency)
                {
                    statement.SetCurrencyRate(openTime, currency, conversionRate);
                }

                // No exit leg is created, so this single leg carries the whole commission and is
                // marked Temporary.
                PriraTor.Plugin.Model.Statement.Trade processedTrade = new PriraTor.Plugin.Model.Statement.Trade(openTime, ticker, ticker, quantity,
                    multiplier, openPrice, currency, type, "OTC", commission, title, ticketNumber + (quantity > 0 ? "_buy" : "_sell"));

                processedTrade.InitialStop = openInitialStop;
                processedTrade.InitialTarget = openInitialTarget;

                processedTrade.Tags.AddRange(tags);

                processedTrade.Temporary = true;
                processedTrade.ConversionRate = conversionRate;
                statement.Trades.Add(processedTrade);

                // for open trade, we need to add price as well
                Statement.InstrumentPrice priceDetail = new Statement.InstrumentPrice(statement.EndDate, ticker, ticker, multiplier, currency, type,
                    DateTime.MinValue, OptionType.Unknown, 0, ticketNumber, closePrice, conversionRate, ticker);
                // The price entry uses the EndDate set by ParseBaseValues and the rate computed
                // above, and is keyed by the ticket number.
                statement.InstrumentPrices.Add(priceDetail);



                // now swaps, because we need store them
                if (swap != 0)
                {
                    // With no close time, swap and tax are dated at the statement end date.
                    Statement.CashTransaction swapTransaction = new Statement.CashTransaction(statement.EndDate, swap / conversionRate, CashTransactionType.Swap, "Swap: " + ticker, currency, conversionRate, true,
                        processedTrade.UniqueTickerID, processedTrade.Date.AddTicks(1), processedTrade.TransactionID);
                    statement.CashTransactions.Add(swapTransaction);
                }

                if (tax != 0)
                {
                    Statement.CashTransaction taxTransaction = new Statement.CashTransaction(statement.EndDate, tax / conversionRate, CashTransactionType.Tax, "Tax: " + ticker, currency, conversionRate, true,
                        processedTrade.UniqueTickerID, processedTrade.Date.AddTicks(1), processedTrade.TransactionID);
                    statement.CashTransactions.Add(taxTransaction);
                }

                // Stop and target orders stay valid until DateTime.MaxValue, because the position
                // has not closed.
                if (openInitialStop != 0)
                {
                    var stop = new PriraTor.Plugin.Model.Statement.Order(openTime, ticker, ticker, quantity,
                        multiplier, currency, type, "OTC", DateTime.MinValue, OptionType.Unknown, 0, ticketNumber + "_stop",
                        PriraTor.Plugin.Model.Statement.Order.OrdrType.Stop, openInitialStop, DateTime.MaxValue, processedTrade.TransactionID);
                    statement.Orders.Add(stop);
                }

                if (openInitialTarget != 0)
                {
                    var target = new PriraTor.Plugin.Model.Statement.Order(openTime, ticker, ticker, quantity,
                        multiplier, currency, type, "OTC", DateTime.MinValue, OptionType.Unknown, 0, ticketNumber + "_target",
                        PriraTor.Plugin.Model.Statement.Order.OrdrType.Limit, openInitialTarget, DateTime.MaxValue, processedTrade.TransactionID);
                    statement.Orders.Add(target);
                }
            }
            catch
            {
                // Only the row text is reported.
                _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseLine, position.InnerText), MessageType.Warning);
            }

        }

        /// <summary>
        /// The values row is four siblings below the "Summary:" header. Equity is its eighth cell
        /// and the closed-trade balance its twelfth. Equity is stored at EndDate, and margin is
        /// equity minus that balance; for example 10,500 - 10,000 gives 500. A failure stops at the
        /// failing value and gives one warning.
        /// </summary>
        private void ParseSummary(Statement statement, HtmlNode position)
        {
            try
            {
                HtmlNode tableRow = position.NextSibling.NextSibling.NextSibling.NextSibling;


                decimal equity = decimal.Parse(tableRow.ChildNodes[7].InnerText.Replace(" ", ""), _CultureUS);
                statement.TotalEquity.Add(new Statement.DateAndValue(statement.EndDate, equity));

                decimal closedTradeBalance = decimal.Parse(tableRow.ChildNodes[11].InnerText.Replace(" ", ""), _CultureUS);
                statement.Margin = equity - closedTradeBalance;
            }
            catch
            {
                _Services.FeedbackService.AddStatusText(SR.ErrorDuringParsingSummary, MessageType.Warning);
            }
        }

        /// <summary>
        /// Guesses the quote currency from the ticker's letters. Six characters give the last three
        /// ("eurusd" gives "USD"), and nine give the middle three ("abcgbpxyz" gives "GBP"). Any
        /// other length, or letters with no culture, give the base currency.
        /// </summary>
        private string GetCurrency(string ticker, Statement statement)
        {
            if (ticker.Length == 6)
            {
                // base currency is the second one in curency pair
                string currency = ticker.Substring(3).ToUpper();
                if (PriraTor.Plugin.Import.Services.GetCultureInfoByISOCurrencySymbol(currency) != null)
                {
                    return currency;
                }
                return statement.BaseCurrency;
            }
            else if (ticker.Length == 9)
            {
                // base currency is in the middle in the received string
                string currency = ticker.Substring(3, 3).ToUpper();
                if (PriraTor.Plugin.Import.Services.GetCultureInfoByISOCurrencySymbol(currency) != null)
                {
                    return currency;
                }
                return statement.BaseCurrency;
            }

            return statement.BaseCurrency;
        }

        /// <summary>
        /// For a nine-character ticker, removes the last three characters when they equal the ISO
        /// currency symbol of the RegionInfo built from the database base currency; "abcgbpusd"
        /// becomes "abcgbp" when that symbol is USD. Any exception, including one from the
        /// RegionInfo constructor, returns the ticker unchanged.
        /// </summary>
        private string GetTicker(string ticker)
        {
            try
            {
                if (ticker.Length == 9)
                {
                    // conversion pair is in the middle in the received string
                    string currency = ticker.Substring(6, 3).ToUpper();
                    RegionInfo regionInfo = new RegionInfo(_Services.DatabaseService.GetBaseCurrency());
                    if (regionInfo != null && regionInfo.ISOCurrencySymbol.ToUpper() == currency)
                    {
                        return ticker.Substring(0, 6);
                    }
                }
            }
            catch { }
            return ticker;
        }

        /// <summary>
        /// Reads CFD definitions from a comma-separated embedded resource of this assembly,
        /// skipping the header line and empty lines, and returns null when the resource does not
        /// exist. It reads the ticker, multiplier and currency, and a fourth field equal to
        /// "startswith" in any case selects prefix matching. A line with fewer than four fields
        /// throws, and nothing here catches it.
        /// </summary>
        private List<CFD> LoadBrokerDefinition(string fileName)
        {
            TickerHandling tickerHandling = TickerHandling.Full;
            var result = new List<CFD>();
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(fileName);
            if (stream == null)
            {
                return null;
            }
            using (var streamReader = new StreamReader(stream))
            {
                // Skip first header line
                streamReader.ReadLine();
                string line;
                while ((line = streamReader.ReadLine()) != null)
                {
                    //Ticker,Multiplier,Currency,Type,Exchange

                    if (line != string.Empty)
                    {
                        string[] split = line.Split(',');

                        if (split[3].ToLower() == "startswith")
                            tickerHandling = TickerHandling.StartsWith;
                        result.Add(new CFD()
                        {
                            Ticker = split[0],
                            Multiplier = decimal.Parse(split[1]),
                            Currency = split[2],
                            TickerIdentification = tickerHandling,
                        });
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// A ticker whose first three characters form a known currency code counts as EqCash, and
        /// any other ticker as a CFD. A ticker shorter than three characters throws in Substring
        /// and falls back to EqCash.
        /// </summary>
        private InstrumentType GetTradeType(string ticker)
        {
            try
            {
                if (PriraTor.Plugin.Import.Services.GetCultureInfoByISOCurrencySymbol(ticker.Substring(0, 3)) == null)
                {
                    return InstrumentType.CFD;
                }
                else
                {
                    return InstrumentType.EqCash;
                }
            }
            catch
            {
                return InstrumentType.EqCash;
            }
        }

        /// <summary>
        /// Divides the profit by price move times size times multiplier. A buy of 100,000 units
        /// from 1.1000 to 1.1050 with a profit of 450 gives 450 / (0.0050 * 100000 * 1) = 0.9. Zero
        /// profit uses the database rate for the currency instead. Non-zero profit with no price
        /// move or zero size throws DivideByZeroException, which the calling line parser catches.
        /// </summary>
        private decimal CalculateConversionRate(decimal openPrice, decimal closePrice, decimal profit, decimal quantity, string currency, decimal multiplier)
        {
            if (profit == 0)
            {
                return _Services.DatabaseService.GetConversionRate(currency);
            }
            return (profit / ((closePrice - openPrice) * quantity * multiplier));
        }

        /// <summary>
        /// Takes the value after the first "title=" in the given HTML, or an empty string when
        /// there is none. For example, a title written as "[a;b]" in quotes gives [a;b] without the
        /// quotes, and an unquoted title=x&gt; gives x. A quoted value with no closing quote throws
        /// in Substring.
        /// </summary>
        private string GetTitle(string outHtml)
        {
            string toFind = "title=";
            string result = string.Empty;
            if (outHtml.Contains(toFind))
            {
                // A quoted title value ends at its closing quote, an unquoted one at the next
                // space or '>', so neither the quotes nor the attributes after it are kept.
                int startIndex = outHtml.IndexOf(toFind)+ toFind.Length;
                char quote = outHtml[startIndex];
                int endIndex = quote == '"' || quote == '\'' ? outHtml.IndexOf(quote, ++startIndex) : outHtml.IndexOfAny(new[] { ' ', '>' }, startIndex);
                result = outHtml.Substring(startIndex, endIndex - startIndex);
            }

            return result;
        }

        /// <summary>
        /// A row with exactly one child node counts as a section header; GetPositionOfHeader then
        /// compares that child's text.
        /// </summary>
        private bool IsHeader(HtmlNode element)
        {
            if (element.HasChildNodes && element.FirstChild.NextSibling == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the row's child nodes: the loop steps once per node, so a 14-cell row returns 14.
        /// A row whose first cell contains "Ticket" returns -1, which ends any section walk, and a
        /// row with no children throws.
        /// </summary>
        private int TransactionLineLength(HtmlNode element)
        {
            // first find if is not a header line with columns names
            if (element.FirstChild.InnerText.Contains("Ticket"))
            {
                return -1;
            }

            int length = 0;
            HtmlNode tableRow = element.FirstChild;
            do
            {
                tableRow = tableRow.NextSibling;
                length++;
            } while (tableRow != null);

            return length;
        }

        /// <summary>
        /// Checks startPosition itself and then each later sibling, returning the first
        /// single-child row whose text equals the header exactly, case and spacing included;
        /// returns null if the rows run out first.
        /// </summary>
        private HtmlNode GetPositionOfHeader(string text, HtmlNode startPosition)
        {
            HtmlNode result = startPosition;
            do
            {
                if (IsHeader(result) && result.FirstChild.InnerText == text)
                {
                    // position is on a correct table row
                    return result;
                }
                result = result.NextSibling;
            } while (result != null);

            return null;   // start of here created table was not found
        }

        /// <summary>
        /// With an Unknown broker, the first user definition whose ticker matches ignoring case
        /// wins; otherwise the broker definitions are searched. With no match, cfd is null and the
        /// result is false.
        /// </summary>
        private bool GetCFDDefinitionByTicker(string ticker, out CFD cfd)
        {
            if (SBroker == SupportedBroker.Unknown)
            {
                foreach (var tmpCfd in CFDConfig)
                {
                    if (tmpCfd.Ticker.ToLower() == ticker.ToLower())
                    {
                        cfd = tmpCfd;
                        return true;
                    }
                }
            }
            else
            {
                return GetSupportedBrokerCFDDefinition(SBroker, ticker, out cfd);
            }
            cfd = null;
            return false;
        }

        /// <summary>
        /// Definitions are tried in list order and the first match wins. A match is either equal
        /// ignoring case or, for StartsWith definitions, a prefix: "us30" matches "us30cash".
        /// </summary>
        private bool GetSupportedBrokerCFDDefinition(SupportedBroker supportedBroker, string ticker, out CFD cfd)
        {
            foreach (CFD def in _BrokerDefinitions[supportedBroker])
            {
                if (def.TickerIdentification == TickerHandling.Full &&
                    ticker.ToLower().Equals(def.Ticker.ToLower()))
                {
                    cfd = def;
                    return true;
                }
                if (def.TickerIdentification == TickerHandling.StartsWith &&
                    ticker.ToLower().StartsWith(def.Ticker.ToLower()))
                {
                    cfd = def;
                    return true;
                }
            }
            cfd = null;
            return false;
        }

        /// <summary>
        /// Every branch returns the instrument's ticker in upper case. EqCash instruments return
        /// straight away, and the one special-cased broker goes through
        /// GetActiveTradesDownloadSymbol, which also upper-cases the ticker.
        /// </summary>
        private string GetDownloadSymbol(SupportedBroker supportedBroker, InstrumentBase instrument, CFD cfd)
        {
            if (instrument.Type == InstrumentType.EqCash)
            {
                return instrument.Ticker.ToUpper();

            }
            else if (supportedBroker == SupportedBroker.ActiveTrades)
            {
                return GetActiveTradesDownloadSymbol(instrument.Ticker, cfd);
            }

            return instrument.Ticker.ToUpper();

        }

        private string GetActiveTradesDownloadSymbol(string ticker, CFD cfd)
        {
            return ticker.ToUpper();
        }

        /// <summary>
        /// Storage key for the serialized CFD list; a derived importer can override it to keep its
        /// own settings apart.
        /// </summary>
        protected virtual string SettingName
        {
            get { return "CDFS"; }
        }

        /// <summary>
        /// Storage key for the broker name that SaveData writes and Initialize reads; it can be
        /// overridden like SettingName.
        /// </summary>
        protected virtual string SupportedBrokerName
        {
            get { return "MT4_Supported_Broker"; }
        }
    }
}
