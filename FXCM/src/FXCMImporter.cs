/*
 * Converts broker account statements saved as HTML into Statement objects. DoImport pulls each
 * stream from the loader, ParseStream flattens its whitespace and loads it into one shared
 * HtmlDocument, and ParseDOM walks that document. ParseDOM picks a set of language labels by
 * finding a title in the page text, then locates each section by scanning sibling nodes for a
 * heading with that language's text. It hands each section node to a parser that reads table rows
 * by fixed cell positions and adds trades, cash transactions, prices, orders and equity to the
 * Statement. Period dates and base currency are read first because later parsers use EndDate and
 * BaseCurrency. Row failures are reported through the feedback service and skipped, while an error
 * outside those handlers, such as unreadable account information, aborts the whole import.
 */
namespace FXCM
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Web;

    using HtmlAgilityPack;

    using PriraTor.Common;
    using PriraTor.Common.Feedback;
    using PriraTor.Plugin.Import;
    using PriraTor.Plugin.Model;

    using Trade = PriraTor.Plugin.Model.Statement.Trade;
    using CashTransaction = PriraTor.Plugin.Model.Statement.CashTransaction;
    using InstrumentPrice = PriraTor.Plugin.Model.Statement.InstrumentPrice;

    /// <summary>
    /// Keeps per-import state in fields rather than arguments: the loaded document, the services
    /// and the culture override. DoImport overwrites these fields on each call, and every parse
    /// method reads them.
    /// </summary>
    public class FXCMImporter
    {
        /// <summary>
        /// Dialog filter handed to the stream loader, written as label|pattern pairs: HTML files
        /// first, then all files.
        /// </summary>
        private const string _HtmlDialogFilter = "Htm files (*.htm;*.html)|*.htm;*.html|All files (*.*)|*.*";
        /// <summary>
        /// One HtmlDocument reused for every stream; LoadHtml in ParseStream replaces its content,
        /// and ParseDOM reads whatever was loaded last.
        /// </summary>
        private HtmlDocument _WebBrowser = new HtmlDocument();
        /// <summary>
        /// Candidate label sets. GetLanguage returns the first set whose Title occurs in the
        /// document text, and otherwise falls back to the English entry.
        /// </summary>
        private Dictionary<Languages, IConstants> _LanguageContants =
            new Dictionary<Languages, IConstants>
                {
                    { Languages.English, new EnglishConstants() },
                    { Languages.Italian, new ItalianConstants() },
                    { Languages.French, new FrenchConstants() },
                    { Languages.German, new GermanConstants() }
                };

        /// <summary>
        /// Keys for the language table; only the table and the English fallback in GetLanguage use
        /// them.
        /// </summary>
        private enum Languages
        {
            English,
            Italian,
            French,
            German
        }

        /// <summary>
        /// Set by DoImport. The row parsers use it for feedback messages, and
        /// CalculateConversionRate uses its DatabaseService, so those parsers need DoImport to have
        /// run first; ParseStatementDates is the one user that checks it for null.
        /// </summary>
        private ImportContext _Services;
        /// <summary>
        /// When non-null, this replaces the language culture for number parsing and for the
        /// statement period dates. Dates inside table rows are still parsed with the language
        /// culture.
        /// </summary>
        private CultureInfo _CultureOverride;
        /// <summary>
        /// Fallback culture that ParseDate uses when the first culture fails.
        /// </summary>
        private static CultureInfo _USCulture = new CultureInfo("en-US");

        

        /// <summary>
        /// Parses every stream the loader yields into one Statement each, in loader order. The
        /// override is stored before the try and the services inside it, both ahead of any parsing.
        /// Any exception from loading or parsing is reported with its own message as an error
        /// status. It is then replaced by an ImportException with a generic text, so nothing is
        /// returned once any stream fails.
        /// </summary>
        public List<Statement> DoImport(ImportContext services, CultureInfo cultureOverride, IStreamLoader fileLoader)
        {
            _CultureOverride = cultureOverride;
            List<Statement> statements = new List<Statement>();
            try
            {
                _Services = services;
                foreach (string streamData in fileLoader.GetStreams(services, _HtmlDialogFilter))
                {
                    statements.Add(ParseStream(streamData));
                }
                return statements;
            }
            catch (Exception ex)
            {
                // Don't want to expose internal errors
                services.FeedbackService.AddStatusText(ex.Message, MessageType.Error);
                throw new ImportException("Unable to parse html file. Please contact support", "Parse error");
            }
        }

        /// <summary>
        /// Flattens the markup before loading: newlines are removed and every whitespace run
        /// becomes one space. For example "&lt;/tr&gt;\n   &lt;tr&gt;" first becomes "&lt;/tr&gt;
        /// &lt;tr&gt;" and then "&lt;/tr&gt;&lt;tr&gt;".
        /// </summary>
        private Statement ParseStream(string data)
        {
            data = data.Replace("\n", "").Replace("\r", "");
            data = Regex.Replace(data, @"\s+", " ", RegexOptions.Singleline);
            // After the collapse, a gap between tags is a single space; removing it keeps
            // whitespace-only text nodes out of sibling chains, which the fixed
            // FirstChild/NextSibling paths in the parsers rely on.
            data = Regex.Replace(data, @"\>\s+\<", "><", RegexOptions.Singleline);
            _WebBrowser.LoadHtml(data);
            return ParseDOM();
        }

        /// <summary>
        /// Builds one Statement from the loaded document. Every section lookup scans again from the
        /// same first node, so sections are found whatever their order on the page, and a missing
        /// section is skipped. Dates come first and account information second because the summary,
        /// trades, orders and activity read statement.EndDate or statement.BaseCurrency set by
        /// those two steps.
        /// </summary>
        private Statement ParseDOM()
        {
            Statement statement = new Statement();
            // Every statement is marked as having FX trades, whatever sections follow.
            statement.HasFXTrades = true;
            string statementPeriodText;
            IConstants language = GetLanguage(_WebBrowser.DocumentNode);
            // Sections are searched among the children of the last child of the document's last
            // child, starting from its first child.
            HtmlNode tableEntries = _WebBrowser.DocumentNode.LastChild.LastChild;
            HtmlNode statementPeriodTag = GetPositionOfHeader(language.StatementPeriod, tableEntries.FirstChild, language);
            // If no sibling starts with the period heading, the period text is read from one of
            // two fixed paths near the top of the document. The path depends on whether the
            // document's first node has a child of its own.
            if (statementPeriodTag != null)
                statementPeriodText = statementPeriodTag.InnerText;
            else if (_WebBrowser.DocumentNode.FirstChild.FirstChild == null)
                statementPeriodText = _WebBrowser.DocumentNode.FirstChild.NextSibling.FirstChild.NextSibling.FirstChild.NextSibling.NextSibling.InnerText;
            else
                statementPeriodText = _WebBrowser.DocumentNode.FirstChild.FirstChild.NextSibling.FirstChild.NextSibling.NextSibling.InnerText;
            ParseStatementDates(statementPeriodText, statement, language);

            HtmlNode accountPositionTag = GetPositionOfHeader(language.TradeAccount, tableEntries.FirstChild, language);
            if (accountPositionTag != null)
            {
                // Decoded first so that an entity such as &nbsp; reaches the regex as a character
                // that \s can match.
                string accountText = GetRealString(accountPositionTag.InnerText);
                ParseAccountInformation(accountText, statement, language);
            }
            
            HtmlNode startOfClosedTradeListTag = GetPositionOfHeader(language.ClosedTradeList, tableEntries.FirstChild, language);
            if (startOfClosedTradeListTag != null)
                ParseClosedTradeList(startOfClosedTradeListTag, statement, language);

            HtmlNode openTradeTag = GetPositionOfHeader(language.OpenTrade, tableEntries.FirstChild, language);
            if (openTradeTag != null)
                ParseOpenTradeList(openTradeTag, statement, language);

            HtmlNode accountSummaryTag = GetPositionOfHeader(language.AccountSummary, tableEntries.FirstChild, language);
            if (accountSummaryTag != null)
                ParseAccountSummary(accountSummaryTag, statement, language);

            HtmlNode accountActivityTag = GetPositionOfHeader(language.AccountActivity, tableEntries.FirstChild, language);
            if (accountActivityTag != null)
                ParseAccountActivity(accountActivityTag, statement, language);

            HtmlNode outstandingOrderTag = GetPositionOfHeader(language.OutstandingOrders, tableEntries.FirstChild, language);
            if (outstandingOrderTag != null)
                ParseOutstandingOrders(outstandingOrderTag, statement, language);
            return statement;
        }

        /// <summary>
        /// Returns the first label set whose Title is a case-sensitive substring of the document's
        /// whole text. A document that matches none is read with the English set.
        /// </summary>
        private IConstants GetLanguage(HtmlNode document)
        {
            foreach (var item in _LanguageContants)
            {
                if (document.InnerText.Contains(item.Value.Title))
                {
                    return item.Value;
                }
            };
            return _LanguageContants[Languages.English];
        }        

        /// <summary>
        /// Cuts the two dates out of the period text by keyword positions. The start date lies
        /// between PeriodStart and PeriodEnd, and the end date between PeriodEnd and UserName. With
        /// the English labels, the text "from X through Y User Name Z" sends " X " and " Y " to
        /// ParseDate.
        /// </summary>
        private void ParseStatementDates(string text, Statement statement, IConstants language)
        {
            CultureInfo culture;
            if (_CultureOverride == null)
                culture = language.Culture;
            else
                culture = _CultureOverride;
            try
            {
                text = text.TrimEnd();

                int fromDateIndex = text.IndexOf(language.PeriodStart);
                // PeriodEnd is searched only after the end of PeriodStart, so an occurrence before
                // or inside the start keyword is ignored; UserName is searched from the beginning
                // of the text.
                int toDateIndex = text.IndexOf(language.PeriodEnd, fromDateIndex + language.PeriodStart.Length);
                int userNameIndex = text.IndexOf(language.UserName);

                string startDateStr = text.Substring(fromDateIndex + language.PeriodStart.Length, toDateIndex - (fromDateIndex + language.PeriodStart.Length));
                statement.StartDate = ParseDate(startDateStr, culture);

                string endDateStr = text.Substring(toDateIndex + language.PeriodEnd.Length, userNameIndex - (toDateIndex + language.PeriodEnd.Length));
                statement.EndDate = ParseDate(endDateStr, culture);
            }
            catch
            {
                // A missing keyword gives index -1 and a negative length, so Substring throws.
                // That, or an unreadable date, only produces a warning here. If just the end date
                // fails, StartDate has already been set.
                if (_Services != null)
                    _Services.FeedbackService.AddStatusText("Unable to parse end date of the statement period. Inner text: " + text, MessageType.Warning);
            }
        }

        /// <summary>
        /// Reads the account number and base currency with one regex built from the language
        /// labels. The account id is the first run of digits after TradeAccount. Because the .*
        /// before the currency label is greedy, the currency is the word after the last
        /// BaseCurrency label followed by a colon and whitespace. "Trade account: 12345 ... Base
        /// currency: USD" yields "12345" and "USD".
        /// </summary>
        private void ParseAccountInformation(string text, Statement statement, IConstants language)
        {
            // Extract account number
            try
            {
                Regex r = new Regex(language.TradeAccount + @".*?(?<accountid>\d+).*" + language.BaseCurrency + @":\s+(?<currency>\w+)");
                Match m = r.Match(text);
                if (m.Success)
                {
                    statement.AccountID = m.Groups["accountid"].Value;
                    statement.BaseCurrency = m.Groups["currency"].Value;
                }
                else
                {
                    // A failed match is turned into an exception so both cases leave through the
                    // same ImportException. Nothing here catches it, so DoImport reports it and
                    // stops the import.
                    throw new Exception();
                }
                
            }
            catch (Exception e)
            {
                throw new ImportException("Unable to parse account information. Inner text: " + text, "Import error", e);
            }
        }

        /// <summary>
        /// Walks the section's rows from the first child of its first child. The first row whose
        /// text contains the Equity label supplies total equity: its third cell, decoded and parsed
        /// with the active culture. The value is stored against statement.EndDate, so the period
        /// must be parsed before this runs.
        /// </summary>
        private void ParseAccountSummary(HtmlNode startNode, Statement statement, IConstants language)
        {
            CultureInfo culture;
            if (_CultureOverride == null)
                culture = language.Culture;
            else
                culture = _CultureOverride;
            HtmlNode currentNode = startNode.FirstChild.FirstChild;
            do
            {
                try
                {
                    if (currentNode.InnerText.Contains(language.Equity))
                    {
                        // Total equity
                        decimal equity = decimal.Parse(GetRealString(currentNode.ChildNodes[2].InnerText), culture);
                        statement.TotalEquity.Add(new Statement.DateAndValue(statement.EndDate, equity));
                        // Leaving after the first success means only one equity value is added per
                        // statement; a failing row is warned about and the walk goes on.
                        break;
                    }
                }
                catch
                {
                    _Services.FeedbackService.AddStatusText("Error during parsing Summary. InnerText: " + currentNode.InnerText, MessageType.Warning);
                }


                currentNode = currentNode.NextSibling;
            }
            while (currentNode != null);
        }

        /// <summary>
        /// Walks the siblings from startPosition, which must not be null because the loop reads it
        /// before any check. It returns the first sibling whose decoded text, after leading ASCII
        /// spaces are trimmed, starts with the heading, or null when the chain ends. Because this
        /// is a prefix test, the short English "OPEN" matches the first sibling whose text begins
        /// with those letters.
        /// </summary>
        private HtmlNode GetPositionOfHeader(string text, HtmlNode startPosition, IConstants language)
        {
            HtmlNode currentNode = startPosition;
            do
            {
                if (GetRealString(currentNode.InnerText).TrimStart(' ').StartsWith(text))
                    break;

                currentNode = currentNode.NextSibling;
            }
            while (currentNode != null);
            return currentNode;
        }

        /// <summary>
        /// Each closed position occupies two rows, an opening row and a closing row. Together they
        /// become an opening Trade, a closing Trade linked to it and, for non-zero rollover, a cash
        /// transaction. Reading starts at the fourth child of the section's first child. It stops
        /// at a row whose first cell starts with Total or the NoData text, or when rows run out.
        /// Numbers use the active culture, but dates always use the language culture.
        /// </summary>
        private void ParseClosedTradeList(HtmlNode startNode, Statement statement, IConstants language)
        {
            CultureInfo culture;
            if (_CultureOverride == null)
                culture = language.Culture;
            else
                culture = _CultureOverride;
            HtmlNode currentNode = startNode.FirstChild.FirstChild.NextSibling.NextSibling.NextSibling;
            do
            {
                try
                {

                    string openTicker = currentNode.ChildNodes[0].InnerText;
                    if (openTicker.StartsWith(language.Total) || openTicker.StartsWith(language.NoData))
                    {
                        break;
                    }
                    string symbol = currentNode.ChildNodes[1].InnerText;
                    decimal quantity = decimal.Parse(GetRealString(currentNode.ChildNodes[2].InnerText), culture);
                    string openDateStr = currentNode.ChildNodes[3].InnerText;
                    DateTime openDate = ParseDate(openDateStr, language.Culture);
                    string openPriceStr = GetRealString(currentNode.ChildNodes[4].InnerText);
                    string conversionRate = GetRealString(currentNode.ChildNodes[5].InnerText);
                    string profitBaseCurrency = GetRealString(currentNode.ChildNodes[11].InnerText);
                    // A row with an empty ticker or symbol is passed over on its own, without
                    // consuming a closing row.
                    if (symbol != string.Empty && openTicker != string.Empty)
                    {
                        // Steps onto the closing row; the NextSibling at the bottom of the loop
                        // then moves past it, so each pair is consumed as a unit.
                        currentNode = currentNode.NextSibling;
                        string closeDateStr = currentNode.ChildNodes[3].InnerText;
                        DateTime closeDate = ParseDate(closeDateStr, language.Culture);
                        string closePriceStr = GetRealString(currentNode.ChildNodes[4].InnerText);
                        string closeConversionStr = GetRealString(currentNode.ChildNodes[5].InnerText);
                        
                        // Cell 6 of the closing row is used only as the profit argument of
                        // CalculateConversionRate.
                        decimal closePrice = decimal.Parse(GetRealString(currentNode.ChildNodes[6].InnerText), culture);
                        string marketValueBaseCurrency = currentNode.ChildNodes[7].InnerText;
                        decimal marketValueBaseCurrencyFormated = decimal.Parse(GetRealString(marketValueBaseCurrency), culture);
                        decimal rollover = decimal.Parse(GetRealString(currentNode.ChildNodes[8].InnerText), culture);
                        // Unlike the opening row's profit note, this one is kept raw, without HTML
                        // decoding.
                        string profitBaseCurrency2 = currentNode.ChildNodes[11].InnerText;
                        decimal openConversion;
                        decimal openPrice;
                        decimal closeConversion;
                        // Cells 4 and 5 hold the price in one column or the other. When cell 5 of
                        // the opening row is not a number, the quantity is negated, the opening
                        // price comes from cell 4, and the closing price comes from cell 5 of the
                        // closing row. Otherwise the opening price is cell 5 and the closing price
                        // is cell 4 of the closing row.
                        if (!decimal.TryParse(conversionRate, NumberStyles.Any, culture, out openConversion))
                        {
                            quantity *= -1;
                            openPrice = decimal.Parse(openPriceStr, culture);
                            closeConversion = decimal.Parse(closeConversionStr, culture);
                        }
                        else
                        {
                            openPrice = decimal.Parse(conversionRate, culture);
                            closeConversion = decimal.Parse(closePriceStr, culture);
                        }
                        string currency;
                        decimal multiplier;
                        GetStaticData(symbol, statement, out multiplier, out currency);
                        // The factor stays 1 for instruments in the base currency. Otherwise it is
                        // derived from the pair itself: opening 1.1000, closing 1.1050, quantity
                        // 10000, multiplier 1 and cell 6 of 40 give 40 / (0.0050 × 10000 × 1) =
                        // 0.8.
                        decimal conversionRateFactor = 1;
                        if (currency != statement.BaseCurrency)
                        {
                            conversionRateFactor = CalculateConversionRate(openPrice, closeConversion, closePrice, quantity, currency, multiplier);
                        }
                        InstrumentType type = GetTradeType(symbol);
                        Trade openTrade = new Trade(openDate,
                                                symbol,
                                                symbol,
                                                quantity,
                                                multiplier,
                                                openPrice,
                                                currency,
                                                type,
                                                "FXCM",
                                                comissionInBaseCurrency: 0,
                                                note: profitBaseCurrency,
                                                transactionID: string.Format("{0}_Open", openTicker));
                        openTrade.ConversionRate = conversionRateFactor;
                        // When both dates are equal, the closing trade is moved one second later
                        // so it never shares the opening trade's timestamp.
                        if (openDate == closeDate)
                            closeDate = closeDate.AddSeconds(1);
                        // Mirror of the opening trade with opposite quantity at the closing price,
                        // linked through OpenTransactionID to "<ticker>_Open" and flagged as a
                        // close.
                        Trade closeTrade = new Trade(closeDate,
                                                symbol,
                                                symbol,
                                                quantity * -1,
                                                multiplier,
                                                closeConversion,
                                                currency,
                                                type,
                                                "FXCM",
                                                comissionInBaseCurrency: 0,
                                                note: profitBaseCurrency2,
                                                transactionID: string.Format("{0}_Close", openTicker));
                        closeTrade.ConversionRate = conversionRateFactor;
                        closeTrade.OpenTransactionID = openTrade.TransactionID;
                        closeTrade.OpenCloseIndicator = Statement.Trade.OpenClose.Close;
                        // The same factor is registered as the currency rate at both dates, each
                        // before its trade is added.
                        statement.SetCurrencyRate(openDate, currency, conversionRateFactor);
                        statement.Trades.Add(openTrade);
                        statement.SetCurrencyRate(closeDate, currency, conversionRateFactor);
                        statement.Trades.Add(closeTrade);
                        // Rollover is divided by the factor, booked as a Dividend at the close
                        // date, and tied to the opening trade's ticker id and transaction id. With
                        // rollover -2 and factor 0.8 the booked amount is -2.5.
                        if (rollover != 0)
                        {
                            CashTransaction tr = new CashTransaction(closeDate,
                                                                        rollover / conversionRateFactor,
                                                                        CashTransactionType.Dividend,
                                                                        "Rollover: " + symbol,
                                                                        currency,
                                                                        conversionRateFactor,
                                                                        false,
                                                                        openTrade.UniqueTickerID,
                                                                        openTrade.Date.AddTicks(1),
                                                                        openTrade.TransactionID);
                            statement.CashTransactions.Add(tr);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failing pair is reported twice as errors, once with the exception message
                    // and once with the current row's HTML, and the walk continues. If the failure
                    // comes before the step to the closing row, the next pass starts on that
                    // closing row.
                    string msg = "Unable to parse closed positions line. Exception: " + e.Message;
                    _Services.FeedbackService.AddStatusText(msg, MessageType.Error);
                    msg = "Inner text: " + currentNode.InnerHtml;
                    _Services.FeedbackService.AddStatusText(msg, MessageType.Error);
                }
                currentNode = currentNode.NextSibling;

            }
            while (currentNode != null);
        }

        /// <summary>
        /// Uses the same two-row layout as the closed list, starting at the fourth child of the
        /// section's first child. Each open position becomes a temporary opening Trade and an
        /// InstrumentPrice at statement.EndDate, plus a swap cash transaction when rollover is not
        /// zero. The walk stops on a row whose text contains NoData anywhere or whose first cell
        /// starts with Total.
        /// </summary>
        private void ParseOpenTradeList(HtmlNode startNode, Statement statement, IConstants language)
        {
            CultureInfo culture;
            if (_CultureOverride == null)
                culture = language.Culture;
            else
                culture = _CultureOverride;
            HtmlNode currentNode = startNode.FirstChild.FirstChild.NextSibling.NextSibling.NextSibling;
            do
            {
                try
                {
                    if (currentNode.InnerText.Contains(language.NoData))
                    { 
                        break;
                    }
                    string ticker = currentNode.ChildNodes[0].InnerText;
                    if (ticker.StartsWith(language.Total))
                    {
                        break;
                    }
                    string symbol = currentNode.ChildNodes[1].InnerText;
                    decimal quantity = decimal.Parse(GetRealString(currentNode.ChildNodes[2].InnerText), culture);
                    string openDateStr = GetRealString(currentNode.ChildNodes[3].InnerText);
                    DateTime openDate = ParseDate(openDateStr, language.Culture);
                    string openPriceStr = GetRealString(currentNode.ChildNodes[4].InnerText);
                    string conversionRateStr = GetRealString(currentNode.ChildNodes[5].InnerText);
                    decimal marketPriceStr = decimal.Parse(GetRealString(currentNode.ChildNodes[6].InnerText), culture);
                    decimal marketValueBaseCurrency = decimal.Parse(GetRealString(currentNode.ChildNodes[7].InnerText), culture);
                    decimal rollover = decimal.Parse(GetRealString(currentNode.ChildNodes[8].InnerText), culture);
                    string profitBaseCurrency2 = currentNode.ChildNodes[10].InnerText;
                    if (symbol != string.Empty && ticker != string.Empty)
                    {
                        // The second row of the pair supplies the current price. Its date cell is
                        // still parsed, so an unreadable date there fails the pair.
                        currentNode = currentNode.NextSibling;
                        string closeDateStr = GetRealString(currentNode.ChildNodes[3].InnerText);
                        DateTime closeDate = ParseDate(closeDateStr, language.Culture);

                        string closePriceStr = GetRealString(currentNode.ChildNodes[5].InnerText);
                        string openPriceStr2 = GetRealString(currentNode.ChildNodes[4].InnerText);
                        string rolloverStr2 = GetRealString(currentNode.ChildNodes[10].InnerText);
                        decimal openConversion;
                        decimal openPrice;
                        decimal closeConversion;
                        // Same column rule as closed trades. A non-numeric cell 5 negates the
                        // quantity and takes the price from cell 4, with cell 5 of the second row
                        // as the current price. Otherwise cell 5 gives the price and cell 4 of the
                        // second row gives the current price.
                        if (!decimal.TryParse(conversionRateStr, NumberStyles.Any, culture, out openConversion))
                        {
                            quantity *= -1;
                            openPrice = decimal.Parse(openPriceStr, culture);
                            closeConversion = decimal.Parse(closePriceStr, culture);
                        }
                        else
                        {
                            openPrice = decimal.Parse(conversionRateStr, culture);
                            closeConversion = decimal.Parse(openPriceStr2, culture);
                        }
                        string currency;
                        decimal multiplier;
                        GetStaticData(symbol, statement, out multiplier, out currency);
                        InstrumentType type = GetTradeType(symbol);
                        // Unlike closed trades, the factor is computed even for base-currency
                        // instruments, with cell 6 of the first row as the profit argument. When
                        // that cell is zero, CalculateConversionRate asks DatabaseService for the
                        // currency's rate instead.
                        decimal conversionRateFactor = CalculateConversionRate(openPrice, closeConversion, marketPriceStr, quantity, currency, multiplier);
                        statement.SetCurrencyRate(openDate, currency, conversionRateFactor);
                        Trade openTrade = new Trade(openDate, symbol, symbol, quantity, multiplier, openPrice, currency, type, "FXCM", comissionInBaseCurrency: 0, note: profitBaseCurrency2, transactionID: string.Format("{0}_Open", ticker));
                        openTrade.ConversionRate = conversionRateFactor;
                        // Needed because of temporary trades are filters out from Unrealized P/L statement/html element
                        openTrade.Temporary = true;
                        statement.Trades.Add(openTrade);
                        // Values the open position at the statement end date, using
                        // closeConversion as the price and the same factor as the trade.
                        InstrumentPrice iPrice = new InstrumentPrice(statement.EndDate, symbol, symbol, multiplier, currency, type, DateTime.MinValue, OptionType.NONE, 0, ticker, closeConversion, conversionRateFactor, symbol);
                        statement.InstrumentPrices.Add(iPrice);
                        // Swap on an open position is dated statement.EndDate rather than a close
                        // date, and passes true where the closed-trade rollover passes false.
                        if (rollover != 0)
                        {
                            CashTransaction tr = new CashTransaction(statement.EndDate,
                                                                        rollover / conversionRateFactor,
                                                                        CashTransactionType.Dividend,
                                                                        "Swap: " + symbol,
                                                                        currency,
                                                                        conversionRateFactor,
                                                                        true,
                                                                        openTrade.UniqueTickerID,
                                                                        openTrade.Date.AddTicks(1),
                                                                        openTrade.TransactionID);
                            statement.CashTransactions.Add(tr);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Reported like closed-trade failures; the walk then moves on from whichever
                    // row was current.
                    string msg = "Unable to parse open positions line. Exception: " + e.Message;
                    _Services.FeedbackService.AddStatusText(msg, MessageType.Error);
                    msg = "Inner text: " + currentNode.InnerHtml;
                    _Services.FeedbackService.AddStatusText(msg, MessageType.Error);
                }
                currentNode = currentNode.NextSibling;

            }
            while (currentNode != null);
        }

        /// <summary>
        /// Turns rows of the outstanding orders table, from the fourth child on, into orders. Cell
        /// 2 of exactly "S" gives a Stop order and exactly "L" gives a Limit order; any other value
        /// adds nothing. Rows are single, not paired, and the walk stops at a row containing
        /// NoData. The cell 8 price goes into stopPrice for both types, and the transaction id is
        /// built from the raw text of cell 3.
        /// </summary>
        private void ParseOutstandingOrders(HtmlNode startNode, Statement statement, IConstants language)
        {
            CultureInfo culture;
            if (_CultureOverride == null)
                culture = language.Culture;
            else
                culture = _CultureOverride;
            HtmlNode currentNode = startNode.FirstChild.FirstChild.NextSibling.NextSibling.NextSibling;
            do
            {
                try
                {
                    if (currentNode.InnerText.Contains(language.NoData))
                    {
                        break;
                    }
                    string orderId = currentNode.ChildNodes[0].InnerText;
                    string direction = currentNode.ChildNodes[2].InnerText;
                    string date = currentNode.ChildNodes[3].InnerText;
                    string symbol = currentNode.ChildNodes[4].InnerText;
                    decimal volume = decimal.Parse(GetRealString(currentNode.ChildNodes[5].InnerText), culture);
                    DateTime orderDate = ParseDate(currentNode.ChildNodes[6].InnerText, language.Culture);
                    decimal price = decimal.Parse(GetRealString(currentNode.ChildNodes[8].InnerText), culture);
                    string currency;
                    decimal multiplier;
                    // The orders pass a literal 1 where trades pass the multiplier, so only the
                    // currency from this lookup is used.
                    GetStaticData(symbol, statement, out multiplier, out currency); 
                    if (direction == "S")
                    {
                        Statement.Order order = new Statement.Order(
                            orderDate,
                            symbol,
                            symbol,
                            volume,
                            1,
                            currency,
                            GetTradeType(symbol),
                            "FXCM",
                            DateTime.MinValue,
                            OptionType.NONE,
                            strike: 0,
                            brokerId: orderId,
                            ordrType: Statement.Order.OrdrType.Stop,
                            stopPrice: price,
                            transactionId: string.Format("{0}_Open", date));
                        statement.Orders.Add(order);
                    }
                    if (direction == "L")
                    {
                        Statement.Order order = new Statement.Order(
                            orderDate,
                            symbol,
                            symbol,
                            volume,
                            1,
                            currency,
                            GetTradeType(symbol),
                            "FXCM",
                            DateTime.MinValue,
                            OptionType.NONE,
                            strike: 0,
                            brokerId: orderId,
                            ordrType: Statement.Order.OrdrType.Limit,
                            stopPrice: price,
                            transactionId: string.Format("{0}_Open", date));
                        statement.Orders.Add(order);
                    }
                }
                catch
                {
                    _Services.FeedbackService.AddStatusText(string.Format("Error during parsing Outstanding Orders. InnerText: {0}", currentNode.InnerText), MessageType.Warning);
                }


                currentNode = currentNode.NextSibling;
            }
            while (currentNode != null);
        }

        /// <summary>
        /// Scans every row of the activity table from its first child and books deposits,
        /// withdrawals and adjustments in the base currency at rate 1. Each test is a
        /// case-sensitive substring check on the whole row text, so short keys like "Depos" or
        /// "Adj" match wherever they occur. The tests are independent, so a row matching two keys
        /// adds two transactions. The date comes from cell 0, and the amount from cell 5 parsed
        /// without HTML decoding, sign kept as printed.
        /// </summary>
        private void ParseAccountActivity(HtmlNode startNode, Statement statement, IConstants language)
        {
            const decimal conversionRate = 1;
            CultureInfo culture;
            if (_CultureOverride == null)
                culture = language.Culture;
            else
                culture = _CultureOverride;
            HtmlNode currentNode = startNode.FirstChild.FirstChild;
            do
            {                
                try
                {
                    if (currentNode.InnerText.Contains(language.Deposit))
                    {
                        DateTime parameterDate = ParseDate(currentNode.ChildNodes[0].InnerText, language.Culture);
                        decimal value = decimal.Parse(currentNode.ChildNodes[5].InnerText, culture);
                        Statement.CashTransaction transaction = new Statement.CashTransaction(parameterDate, value, CashTransactionType.Deposit, "", statement.BaseCurrency, conversionRate);
                        statement.CashTransactions.Add(transaction);
                    }
                    // When Withdraw and WithD hold the same word, as in the German set, a match
                    // still adds only one withdrawal because both checks share one condition.
                    if (currentNode.InnerText.Contains(language.Withdraw) || currentNode.InnerText.Contains(language.WithD))
                    {
                        DateTime parameterDate = ParseDate(currentNode.ChildNodes[0].InnerText, language.Culture);
                        decimal value = decimal.Parse(currentNode.ChildNodes[5].InnerText, culture);
                        Statement.CashTransaction transaction = new Statement.CashTransaction(parameterDate, value, CashTransactionType.Withdrawal, "", statement.BaseCurrency, conversionRate);
                        statement.CashTransactions.Add(transaction);
                    }
                    if (currentNode.InnerText.Contains(language.Adj))
                    {
                        DateTime parameterDate = ParseDate(currentNode.ChildNodes[0].InnerText, language.Culture);
                        decimal value = decimal.Parse(currentNode.ChildNodes[5].InnerText, culture);
                        Statement.CashTransaction transaction = new Statement.CashTransaction(parameterDate, value, CashTransactionType.Adjustment, "", statement.BaseCurrency, conversionRate);
                        statement.CashTransactions.Add(transaction);
                    }
                }
                catch
                {
                    _Services.FeedbackService.AddStatusText(string.Format("Error during parsing Account activity. InnerText: {0}", currentNode.InnerText), MessageType.Warning);
                }
                currentNode = currentNode.NextSibling;
            }
            while (currentNode != null);
        }

        /// <summary>
        /// Derives the factor as the profit divided by the price move times quantity and
        /// multiplier. For open 100, close 110, quantity -2, multiplier 0.1 and profit -1.6, it
        /// gives -1.6 / (10 × -2 × 0.1) = 0.8. Zero profit carries no rate information, so the
        /// stored rate for the currency is fetched instead.
        /// </summary>
        private decimal CalculateConversionRate(decimal openPrice, decimal closePrice, decimal profit, decimal quantity, string currency, decimal multiplier)
        {
            if (profit == 0)
            {
                return _Services.DatabaseService.GetConversionRate(currency);
            }
            decimal conversionRate = profit / ((closePrice - openPrice) * quantity * multiplier);
            return conversionRate;
        }

        /// <summary>
        /// Classifies by the shape of the symbol. Without a slash it is CFD. With a slash it is FX
        /// only when the lookup returns a culture for the part before the slash. "EUR/USD" is FX
        /// when "EUR" is known, and "GER30" is CFD.
        /// </summary>
        private InstrumentType GetTradeType(string ticker)
        {
            InstrumentType tradeType = InstrumentType.FX;
            var index = ticker.IndexOf("/");
            if (index == -1)
            {
                tradeType = InstrumentType.CFD;
            }
            else
            {
                if (Services.GetCultureInfoByISOCurrencySymbol(ticker.Substring(0, index)) == null)
                {
                    tradeType = InstrumentType.CFD;
                }
            }
            return tradeType;
        }

        /// <summary>
        /// Takes the quote currency from a seven-character pair: "EUR/JPY" from index 4 gives
        /// "JPY", upper-cased, returned only if the ISO lookup knows it. Any other length, an
        /// unknown code or an exception falls back to statement.BaseCurrency.
        /// </summary>
        private string GetCurrency(string ticker, Statement statement)
        {
            try
            {
                if (ticker.Length == 7)
                {
                    var currency = ticker.Substring(4).ToUpper();
                    if (Services.GetCultureInfoByISOCurrencySymbol(currency) != null)
                    {
                        return currency;
                    }
                    else
                    {
                        return statement.BaseCurrency;
                    }
                }
                else
                {
                    return statement.BaseCurrency;

                }
            }
            catch
            {
                return statement.BaseCurrency;
            }
        }

        /// <summary>
        /// Gives multiplier and currency by exact, case-sensitive symbol. Listed symbols have fixed
        /// values, e.g. "UK100" gives 0.1 and GBP. Anything else gets multiplier 1 and the currency
        /// from GetCurrency. Every branch, default included, assigns both outputs, so the values
        /// set before the switch are always replaced.
        /// </summary>
        private void GetStaticData(string ticker, Statement statement, out decimal multiplier, out string currency)
        {
            multiplier = 1;
            currency = "USD";
            switch (ticker)
            {
                case "Copper":
                    multiplier = 100;
                    currency = "USD";
                    break;
                case "USOil":
                case "UKOil":
                    multiplier = 10;
                    currency = "USD";
                    break;
                case "USDOLLAR":
                case "XAG/USD":
                case "SPX500":
                case "XPD/USD":
                case "XPT/USD":
                    multiplier = 1;
                    currency = "USD";
                    break;
                case "NAS100":
                case "US30":
                    multiplier = 0.1m;
                    currency = "USD";
                    break;
                case "UK100":
                    multiplier = 0.1m;
                    currency = "GBP";
                    break;
                case "GER30":
                case "FRA40":
                case "EUSTX50":
                case "ESP35":
                case "ITA40":
                    multiplier = 0.1m;
                    currency = "EUR";
                    break;
                case "JPN225":
                    multiplier = 1;
                    currency = "JPY";
                    break;
                case "Bund":
                    multiplier = 10;
                    currency = "EUR";
                    break;
                case "HKG33":
                    multiplier = 1;
                    currency = "HKD";
                    break;
                default:
                    multiplier = 1;
                    currency = GetCurrency(ticker, statement);
                    break;
            }
        }

        /// <summary>
        /// Only HTML-decodes the text, turning entities like &amp;amp; into their characters;
        /// nothing is trimmed.
        /// </summary>
        private string GetRealString(string text)
        {
            text = HttpUtility.HtmlDecode(text);
            return text;
        }

        /// <summary>
        /// Tries the given culture first and then en-US. A string neither accepts throws from
        /// DateTime.Parse, and every caller wraps its calls in a catch.
        /// </summary>
        private DateTime ParseDate(string dateStr, CultureInfo culture)
        {
            DateTime result;
            bool isParsed = DateTime.TryParse(dateStr, culture, DateTimeStyles.None, out result);
            if (isParsed)
                return result;
            else
                return DateTime.Parse(dateStr, _USCulture);
        }

        /// <summary>
        /// Labels for English statements and the default set when no title matches. Row keys such
        /// as Deposit "Depos" and WithD "Withd" are prefixes matched as substrings. Its en-US
        /// culture parses dates and, without an override, numbers.
        /// </summary>
        public class EnglishConstants : IConstants
        {
            public string StatementPeriod => "Statement Period";

            public string Title => "Combined Account Statement";

            public string PeriodStart => "from";

            public string PeriodEnd => "through";

            public string UserName => "User Name";

            public string ClosedTradeList => "CLOSED TRADE LIST";

            public string Total => "Total";

            public string TradeAccount => "Trade account";

            public string BaseCurrency => "Base currency";

            public string OpenTrade => "OPEN";

            public string AccountSummary => "ACCOUNT SUMMARY";

            public string AccountActivity => "ACCOUNT ACTIVITY";

            public string Deposit => "Depos";

            public string Withdraw => "Withdraw";

            public string WithD => "Withd";

            public string Adj => "Adj";

            public string Equity => "Equity";

            public string OutstandingOrders => "OUTSTANDING ORDERS";

            public string NoData => "No data";

            public CultureInfo Culture { get; set; } = new CultureInfo("en-US");
        }

        /// <summary>
        /// Labels for Italian statements; StatementPeriod, UserName, Total, Withdraw, Equity,
        /// OutstandingOrders and NoData reuse the English text, so those are matched against the
        /// English words. Uses it-IT.
        /// </summary>
        public class ItalianConstants : IConstants
        {
            public string StatementPeriod => "Statement Period";

            public string Title => "Estratto conto";

            public string PeriodStart => "dal";

            public string PeriodEnd => "al";

            public string UserName => "User Name";

            public string ClosedTradeList => "Elenco delle operazioni chiuse";

            public string Total => "Total";

            public string TradeAccount => "Conto di trading";

            public string BaseCurrency => "Valuta base";

            public string OpenTrade => "Posizioni aperte";

            public string AccountSummary => "Riepilogo del Conto";

            public string AccountActivity => "Attività del Conto";

            public string Deposit => "Deposito";

            public string Withdraw => "Withdraw";

            public string WithD => "Withd";

            public string Adj => "Adj";

            public string Equity => "Equity";

            public string OutstandingOrders => "OUTSTANDING ORDERS";

            public string NoData => "No data";

            public CultureInfo Culture { get; set; } = new CultureInfo("it-IT");
        }

        /// <summary>
        /// Labels for French statements; StatementPeriod, BaseCurrency and WithD keep the English
        /// text, while NoData is a phrase that ends the open and order tables when found in a row.
        /// Uses fr-FR.
        /// </summary>
        public class FrenchConstants : IConstants
        {
            public string StatementPeriod => "Statement Period";

            public string Title => "Releve de Compte Global";

            public string PeriodStart => "Periode du releve";

            public string PeriodEnd => "jusqu'au";

            public string UserName => "Nom de l'utilisateur";

            public string ClosedTradeList => "LISTE DES TRADES FERMEES";

            public string Total => "Total";

            public string TradeAccount => "Compte de trading №";

            public string BaseCurrency => "Base currency";

            public string OpenTrade => "POSITIONS OUVERTES";

            public string AccountSummary => "RESUME DE L'ACTIVITE DU COMPTE";

            public string AccountActivity => "ACTIVITEE DU COMPTE";

            public string Deposit => "Depot";

            public string Withdraw => "Retrait";

            public string WithD => "Withd";

            public string Adj => "Adu";

            public string Equity => "Capital";

            public string OutstandingOrders => "ORDRES EN ATTENTE";

            public string NoData => "Pas de donnes trouves pour";

            public CultureInfo Culture { get; set; } = new CultureInfo("fr-FR");
        }

        /// <summary>
        /// Labels for German statements; Withdraw and WithD hold the same word, and Total is
        /// "Gesamt", which ends the trade tables. Uses de-DE.
        /// </summary>
        public class GermanConstants : IConstants
        {
            public string StatementPeriod => "Berichtsperiode";

            public string Title => "Kontoauszug";

            public string PeriodStart => "von";

            public string PeriodEnd => "bis";

            public string UserName => "Benutzername";

            public string ClosedTradeList => "GESCHLOSSENE POSITIONEN";

            public string Total => "Gesamt";

            public string TradeAccount => "Handelskonto";

            public string BaseCurrency => "Kontowährung";

            public string OpenTrade => "OFFENE POSITIONEN";

            public string AccountSummary => "KONTO ZUSAMMENFASSUNG";

            public string AccountActivity => "KONTOAKTIVITÄT";

            public string Deposit => "Einzahlung";

            public string Withdraw => "Auszahlung";

            public string WithD => "Auszahlung";

            public string Adj => "Adj";

            public string Equity => "Eigenkapital";

            public string OutstandingOrders => "OFFENE ORDERS";

            public string NoData => "No data";

            public CultureInfo Culture { get; set; } = new CultureInfo("de-DE");
        }
    }
}
