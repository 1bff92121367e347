/*
 * Parses a broker statement, delivered as flex XML in a MemoryStream, into a list of Statement
 * objects. It picks one of two layouts from the type attribute of the FlexQueryResponse root. The
 * default layout is read in several passes over the same stream: conversion rates and security
 * details first, then account, equity, trade, position, cash, transfer, corporate-action and tax
 * elements in document order, and prior-period prices last. The "TCF" layout yields only trade
 * confirmations. Every pass rewinds the stream, and _SecuritiesInfo and _ConversionRateCache must
 * be filled before the handlers that read them; IBExceptions reaching Read become ImportException,
 * while most handlers report a bad element and skip it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Common;
using System.Text.RegularExpressions;

namespace InteractiveBrokers
{
    public class InteractiveBrokersXMLReader
    {
        /// <summary>
        /// Security details gathered from SecurityInfo elements by ReadSecuritiesInfo and keyed by
        /// symbol. The handlers for trades, transfers and prior-period positions take expiry,
        /// strike and option type from here before falling back to parsing the description text.
        /// </summary>
        public struct SecurityInfo
        {
            public InstrumentType assetCategory;
            public string symbol;
            public string description;
            public string id;
            /// <summary>
            /// Already divided by 100 when assetCategory is Metals, so readers of the struct use it
            /// as it is.
            /// </summary>
            public decimal multiplier;
            /// <summary>
            /// DateTime.MinValue when the expiry attribute is empty.
            /// </summary>
            public DateTime expirationDate;
            /// <summary>
            /// Call for "C", Put for "P", otherwise None; taken from the type attribute, or from
            /// putCall when type is empty.
            /// </summary>
            public OptionType optType;
            public decimal strike;
            public string underlyingSymbol;
            /// <summary>
            /// Stays null when the conid attribute is absent or not a whole number.
            /// </summary>
            public Nullable<long> ConId;
        }

        /// <summary>
        /// Exact type labels of CashTransaction elements, compared case-sensitively in
        /// ProcessCashTransactions; both deposit spellings lead to the same deposit/withdrawal
        /// handling.
        /// </summary>
        private const string _DepositAndWithdraw = "Deposits & Withdrawals";
        private const string _DepositAndWithdrawN = "Deposits/Withdrawals";
        private const string _Dividens = "Dividends";
        private const string _PaymentInLiuedividends = "Payment In Lieu Of Dividends";
        private const string _BrokerInterestPaid = "Broker Interest Paid";
        private const string _BrokerInterestReceived = "Broker Interest Received";
        private const string _OtherFees = "Other Fees";
        private const string _BondInterestPaid = "Bond Interest Paid";
        private const string _BondInterestReceived = "Bond Interest Received";
        /// <summary>
        /// Has to be tested before the generic "tax" substring check in ProcessCashTransactions, or
        /// withholding entries would be classed as plain Tax.
        /// </summary>
        private const string _WithholdingTax = "Withholding Tax";
        private const string _AdvisorFees = "Advisor Fees";


        /// <summary>
        /// Supplies the feedback service for progress and status messages, the database service
        /// used by EnsureInstrument and the secure container read by ConvertTicker.
        /// </summary>
        private ImportContext _Services;
        /// <summary>
        /// Replaced by ReadSecuritiesInfo at the start of every default-layout read; the TCF path
        /// leaves it untouched.
        /// </summary>
        private Dictionary<String, SecurityInfo> _SecuritiesInfo = new Dictionary<string, SecurityInfo>();

        /// <summary>
        /// Per-currency rate lists, sorted once by GetConversionRate; null means the lists are
        /// built on the next lookup, and Read sets it back to null so rates from an earlier stream
        /// are not reused.
        /// </summary>
        private Dictionary<string, List<Statement.ConversionRate>> _ConversionRateCache = null;
        /// <summary>
        /// A fixed en-US culture makes '.' the decimal separator for every number and date parse,
        /// whatever culture the machine runs under.
        /// </summary>
        private CultureInfo _Culture = new CultureInfo("en-US");

        /// <summary>
        /// Matches a ticker that ends in one lowercase letter and captures everything before it,
        /// e.g. "ABCx" gives "ABC"; a ticker ending in an uppercase letter or a digit does not
        /// match.
        /// </summary>
        Regex xetraLastChartPattern = new Regex(@"(?<ticker>\w+)[a-z]$");

        public InteractiveBrokersXMLReader(ImportContext services)
        {
            _Services = services;
        }

        /// <summary>
        /// Shorthand overload: open-position sync on, no tags from order type, order reference or
        /// trader id, no account filter, and test mode off, so missing sections raise an error.
        /// </summary>
        public List<Statement> Read(MemoryStream stream, IImportDatabaseService dbServices)
        {
            return Read(stream, true, dbServices, false, string.Empty, false, false, false);
        }

        /// <summary>
        /// Scans the stream only as far as the FlexQueryResponse root to learn its type and
        /// queryName, then hands off to a reader; each reader rewinds the stream again itself.
        /// </summary>
        public List<Statement> Read(MemoryStream memStream, bool openPositionsSync, IImportDatabaseService dbServices, bool orderTypeAsTag, 
            string accountID, bool orderReferenceAsTag, bool traderIDAsTag, bool testMode = false)
        {
            // Clearing the cache forces GetConversionRate to rebuild it from this stream's rates.
            _ConversionRateCache = null;
            List<Statement> statements = new List<Statement>();

            string queryName = string.Empty;
            try
            {
                // Runs first because an error reply has no FlexQueryResponse root; it throws
                // IBException for a known error text and otherwise leaves the stream wherever it
                // stopped, hence the Seek that follows.
                IBErrorHandling(memStream); //if IB responds with Error. Open it as TXT file to see explanations
                memStream.Seek(0, SeekOrigin.Begin);
                XmlTextReader xmlReader = new XmlTextReader(memStream);

                string type = string.Empty;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if (xmlReader.Name == "FlexQueryResponse")
                        {
                            type = xmlReader.GetAttribute("type");
                            queryName = xmlReader.GetAttribute("queryName");
                            break;
                        }
                    }
                }

                // Only the exact value "TCF" selects the trade-confirmation reader; a missing type
                // attribute or any other value takes the default path.
                if (type == "TCF")
                {
                    statements.AddRange(ReadTCFStatement(memStream, dbServices, accountID, orderReferenceAsTag, testMode));
                }
                else
                {
                    statements.AddRange(ReadAFStatement(memStream, openPositionsSync,
                        orderTypeAsTag, dbServices, accountID, orderReferenceAsTag, traderIDAsTag, testMode));
                }

            }
            catch (IBException ex)
            {
                // queryName is still empty when the failure happens before the root element is
                // reached, as with the error replies found by IBErrorHandling.
                string title = "Statement import failure. Query name: " + queryName;
                string message = string.Empty;
                // Turns the IBException kind into a user message; kinds not listed here, such as
                // StatementNotReady or ParseError, use the exception text as both title and
                // message. Exceptions of any other type are not caught and leave Read unchanged.
                switch (ex.Code)
                {                    
                    case IBException.Type.MissingField:
                        message += "Missing field:\n";
                        message += ex.Message;
                        break;
                    case IBException.Type.MissingBlock:
                        message += ex.Message;
                        break;
                    case IBException.Type.MissingConversionRates:
                        message += "Missing conversion rates:\n";
                        message += "Please add them in the account managament.";
                        break;
                    case IBException.Type.LevelOfDetail:
                        message += ex.Message;
                        break;
                    default:
                        title = ex.Message;
                        message += ex.Message;
                        break;
                }
                throw new ImportException(message, title);
            }
            return statements;         
        }

        /// <summary>
        /// Builds statements for the default layout. Conversion rates are read into the first
        /// Statement only; each later statement receives a copy when it is created, so all of them
        /// carry the same list that GetConversionRate caches.
        /// </summary>
        private List<Statement> ReadAFStatement(MemoryStream memStream, bool openPositionsSync, bool orderTypeAsTag, IImportDatabaseService dbServices,
            string accountID, bool orderReferenceAsTag, bool traderIDAsTag, bool testMode = false)
        {
            string sectionName = string.Empty;
            List<Statement> statements = new List<Statement>();
            
            Statement currentStatement = new Statement();

            // Each required section starts as true and is set to false when its container element
            // appears; any still true at the end produce a MissingBlock error unless testMode is
            // set.
            Dictionary<string, bool> validSections = new Dictionary<string, bool>();
            validSections.Add("Trades", true);
            validSections.Add("AccountInformation", true);
            validSections.Add("OpenPositions", true);
            validSections.Add("EquitySummaryInBase", true);
            validSections.Add("CashTransactions", true);
            validSections.Add("PriorPeriodPositions", true);

            // Must run before the main pass: the handlers call GetConversionRate, which builds its
            // cache from this statement's rates on first use.
            ReadConversionRates(currentStatement, memStream);

            _Services.FeedbackService.ReportProgress("Read securities info", 100, 15);
            // Also needed before the main pass, because ProcessTransaction, ProcessTransfer and
            // ProcessPriorPeriodPositions look up instrument details here.
            _SecuritiesInfo = ReadSecuritiesInfo(memStream);

            // Rewound because the two preceding reads ran through the stream.
            memStream.Seek(0, SeekOrigin.Begin);
            XmlTextReader xmlReader = new XmlTextReader(memStream);
            
            // First pass, in document order: a FlexStatement must precede the elements that belong
            // to it, and AccountInformation sets the BaseCurrency that the later rate lookups
            // compare against.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    sectionName = xmlReader.Name;
                    switch (sectionName)
                    {
                        case "FlexQueryResponse":
                            string queryName = xmlReader.GetAttribute("queryName");
                            break;

                        case "AccountInformation":
                            _Services.FeedbackService.ReportProgress(SR.ReadingAccountInformation, 100, 30);
                            validSections["AccountInformation"] = false;
                            string baseCurrency = xmlReader.GetAttribute("currency");
                            // Without a currency attribute the base currency comes from the
                            // database service; CheckField then fails only if that also returns
                            // null.
                            if (baseCurrency != null)
                            {
                                currentStatement.BaseCurrency = baseCurrency.ToUpper();
                            }
                            else
                            {
                                currentStatement.BaseCurrency = dbServices.GetBaseCurrency();
                            }                            
                            CheckField(currentStatement.BaseCurrency, sectionName, "currency");
                            break;

                        case "FlexStatement":
                            // A further FlexStatement closes the current one: cancelled trades are
                            // removed, the statement is stored, and a fresh Statement inherits the
                            // conversion rates. The first FlexStatement skips this while the
                            // current statement's account id is still empty.
                            if (currentStatement.AccountID != string.Empty)
                            {
                                _Services.FeedbackService.ReportProgress(SR.ReadingCoversionRates, 100, 45);
                                RemoveCancelledTrades(currentStatement);
                                statements.Add(currentStatement);
                                Statement s = new Statement();
                                s.ConversionRates.AddRange(currentStatement.ConversionRates);                                                                
                                currentStatement = s;
                            }
                            // When requested, every statement gets open-position sync for
                            // equities, options, futures and futures options.
                            if (openPositionsSync)
                            {
                                currentStatement.OpenPositionsSync.Add(InstrumentType.Equity, true);
                                currentStatement.OpenPositionsSync.Add(InstrumentType.OptionT1, true);
                                currentStatement.OpenPositionsSync.Add(InstrumentType.Futures, true);
                                currentStatement.OpenPositionsSync.Add(InstrumentType.FOP, true);
                            }
                            currentStatement.StartDate = ParseIBDate(xmlReader.GetAttribute("fromDate"));
                            CheckField(currentStatement.StartDate, sectionName, "fromDate");
                            // The period end is set to 17:00 on the toDate day, the same hour used
                            // for equity totals and prior-period prices.
                            currentStatement.EndDate = ParseIBDate(xmlReader.GetAttribute("toDate")).AddHours(17);
                            CheckField(currentStatement.EndDate, sectionName, "toDate");
                            currentStatement.AccountID = xmlReader.GetAttribute("accountId");
                            CheckField(currentStatement.AccountID, sectionName, "accountId");
                            break;

                        case "EquitySummaryInBase":
                            validSections["EquitySummaryInBase"] = false;
                            break;

                        case "EquitySummaryByReportDateInBase":
                            // Each daily total becomes a TotalEquity point at 17:00 of its report
                            // date. A missing total stops the whole read with MissingField, while
                            // an unparsable date only logs an error and skips that point.
                            string totalS = xmlReader.GetAttribute("total");
                            CheckField(totalS, "EquitySummaryByReportDateInBase", "total");
                            Decimal total = Decimal.Parse(totalS, _Culture);
                            string reportDateS = xmlReader.GetAttribute("reportDate");
                            try
                            {
                                DateTime reportDate = ParseIBDate(reportDateS);
                                currentStatement.TotalEquity.Add(new Statement.DateAndValue(reportDate.AddHours(17), total));
                            }
                            catch
                            {
                                this._Services.FeedbackService.AddStatusText("Unable to parse date field of EquitySummaryByReportDateInBase", MessageType.Error);
                                continue;
                            }
                            break;

                        case "Trades":
                            validSections["Trades"] = false;
                            break;

                        case "Trade":
                            // The progress values are fixed percentages per element kind, so they
                            // show which kind is being read rather than how far through the file
                            // the reader is.
                            _Services.FeedbackService.ReportProgress(SR.ReadingTransactions, 100, 65);                            
                            ProcessTransaction(currentStatement, xmlReader, orderTypeAsTag, orderReferenceAsTag, traderIDAsTag);
                            break;

                        case "OpenPositions":
                            validSections["OpenPositions"] = false;
                            break;

                        case "OpenPosition":
                            _Services.FeedbackService.ReportProgress(SR.ReadingOpenPositions, 100, 85);
                            ProcessOpenPosition(currentStatement, xmlReader);
                            break;

                        case "CashTransactions":
                            validSections["CashTransactions"] = false;
                            break;

                        case "CashTransaction":
                            _Services.FeedbackService.ReportProgress(SR.ReadingCashTransactions, 100, 95);
                            ProcessCashTransactions(currentStatement, xmlReader);
                            break;

                        // Transfers, corporate actions, option exercise events and tax details are
                        // optional: they have no entry in validSections.
                        case "Transfer":
                            ProcessTransfer(currentStatement, xmlReader);
                            break;

                        case "CorporateAction":
                            ProcessCorporateActions(currentStatement, xmlReader);
                            break;

                        case "OptionEAE":
                            ProcessOptionEAE(currentStatement, xmlReader);
                            break;

                        case "TransactionTaxDetail":
                            ProcessTransactionTaxDetail(currentStatement, xmlReader);
                            break;

                        default:
                            break;
                    }
                }
            }

            // Second pass, after all trades and open positions exist, because
            // ProcessPriorPeriodPositions may call GetMultiplier, which searches them. These
            // elements go to the statement that is current when the first pass ends.
            memStream.Seek(0, SeekOrigin.Begin);
            xmlReader = new XmlTextReader(memStream);
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    sectionName = xmlReader.Name;
                    switch (sectionName)
                    {
                        case "PriorPeriodPositions":
                            validSections["PriorPeriodPositions"] = false;
                            break;

                        case "PriorPeriodPosition":
                            ProcessPriorPeriodPositions(currentStatement, xmlReader);
                            break;

                        default:
                            break;
                    }
                }

            }

            if (currentStatement != null)
            {
                // The last statement is not closed by a following FlexStatement, so it is finished
                // here in the same way.
                RemoveCancelledTrades(currentStatement);
                statements.Add(currentStatement);
            }

            if (!testMode)
            {
                // Collects the names still flagged and trims the final "; ", e.g. missing Trades
                // and OpenPositions gives "Trades; OpenPositions".
                string missingFileds = string.Empty;
                foreach (string key in validSections.Keys)
                {
                    if (validSections[key])
                    {
                        missingFileds += key + "; ";
                    }
                }

                if (missingFileds != string.Empty)
                {
                    throw new IBException(SR.MissingBlocks + ": " + missingFileds.Remove(missingFileds.Length - 2) + "\r\nPlease verify your Flex Statement settings!", IBException.Type.MissingBlock);
                }
            }
            
            _Services.FeedbackService.ReportProgress(SR.FlexStatementParsed, 100, 100);
            // The account filter ignores case; an empty accountID keeps every statement.
            if (accountID != string.Empty)
            {
                statements.RemoveAll(m => m.AccountID.ToLower() != accountID.ToLower());
            }
            return statements;
        }

        /// <summary>
        /// Removes trades marked TradeCancel together with the trades they cancel, matched through
        /// the TransactionType and OrigTradeID entries that ProcessTransaction stores in each
        /// trade's Container. Trades without these entries, such as trade confirmations, are never
        /// removed here.
        /// </summary>
        public void RemoveCancelledTrades(Statement statement)
        {
            List<Statement.Trade> cancelTrades = new List<Statement.Trade>();
            
            foreach (Statement.Trade t in statement.Trades)
            {
                     
                if (t.Container.ContainsKey("TransactionType") && (string)t.Container["TransactionType"] == "TradeCancel")
                {
                    cancelTrades.Add(t);
                }
            }
            // Nothing to match when there is no cancel record.
            if (cancelTrades.Count == 0)
            {
                return;
            }

            List<Statement.Trade> origTrades = new List<Statement.Trade>();
            // For each cancel record, the trades whose TransactionID equals its OrigTradeID are
            // collected again from scratch.
            foreach (Statement.Trade t in cancelTrades)
            {
                if (t.Container.ContainsKey("OrigTradeID"))
                {
                    origTrades.Clear();
                    string tradeID = (string)t.Container["OrigTradeID"];
                    foreach (Statement.Trade origTrade in statement.Trades)
                    {
                        if(tradeID == origTrade.TransactionID)
                        {
                            origTrades.Add(origTrade);
                        }
                    }
                    // Exactly one match is removed, e.g. a cancel with OrigTradeID "100" and a
                    // single trade "100". With two matches, the one whose commission in base
                    // currency is zero goes, the first found being checked first; if both carry
                    // commission neither is removed, and no match or more than two leaves the
                    // trades alone.
                    if(origTrades.Count == 1)
                    {
                        statement.Trades.Remove(origTrades[0]);
                    }
                    if (origTrades.Count == 2)
                    {
                        if(origTrades[0].CommissionInBaseCurrency == 0)
                        {
                            statement.Trades.Remove(origTrades[0]);
                        }
                        else if (origTrades[1].CommissionInBaseCurrency == 0)
                        {
                            statement.Trades.Remove(origTrades[1]);
                        }
                    }
                }
            }

            // Every TradeCancel record itself is dropped last, whether or not its original was
            // found.
            foreach (Statement.Trade t in cancelTrades)
            {
                statement.Trades.Remove(t);
            }
        }

        /// <summary>
        /// Reads the TCF layout: only FlexStatement and TradeConfirm elements matter. There is no
        /// conversion-rate or securities pass, no cancel removal and no required-section check, and
        /// EndDate is DateTime.MinValue on every statement.
        /// </summary>
        private List<Statement> ReadTCFStatement(MemoryStream memStream, IImportDatabaseService dbServices, string accountID, bool orderReferenceAsTag, bool testMode = false)
        {
            List<Statement> statements = new List<Statement>();
            Statement currentStatement = new Statement();
            currentStatement.EndDate = DateTime.MinValue;

            memStream.Seek(0, SeekOrigin.Begin);
            XmlTextReader xmlReader = new XmlTextReader(memStream);

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    switch (xmlReader.Name)
                    {
                        case "FlexStatement":
                            // As in the default reader, a new FlexStatement closes the previous
                            // statement once that one has an account id.
                            if (currentStatement.AccountID != string.Empty)
                            {
                                statements.Add(currentStatement);
                                currentStatement = new Statement();
                                currentStatement.EndDate = DateTime.MinValue;
                            }
                            currentStatement.AccountID = xmlReader.GetAttribute("accountId");
                            CheckField(currentStatement.AccountID, "FlexStatement", "accountId");
                            break;

                        case "TradeConfirm":
                            ProcessTradeConfirm(currentStatement, xmlReader, dbServices, orderReferenceAsTag);
                            break;

                        default:
                            break;
                    }
                }

            }
            // The statement in progress is always added, even if no FlexStatement was seen.
            statements.Add(currentStatement);
            if (accountID != string.Empty)
            {
                statements.RemoveAll(m => m.AccountID.ToLower() != accountID.ToLower());
            }
            return statements;
        }

        // IB API error codes are listed here: https://www.interactivebrokers.com/en/software/api/apiguide/tables/api_message_codes.htm
        public static void IBErrorHandling(MemoryStream memStream)
        {
            // Scans the whole stream for error replies and throws on the first one found; a normal
            // statement passes through with no effect other than moving the stream position.
            memStream.Seek(0, SeekOrigin.Begin);
            XmlTextReader xmlReader = new XmlTextReader(memStream);
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    string type = xmlReader.Name;

                    switch (type)
                    {                        
                        case "code":
                            // Moves to the node after the code element; when that is not text,
                            // continue goes on to the next read.
                            xmlReader.Read();
                            if (xmlReader.NodeType != XmlNodeType.Text) continue;
                            string text = xmlReader.Value;                            
                            // Only these three prefixes are recognised; any other code text is
                            // ignored.
                            if (text.StartsWith("Statement not ready"))
                            {
                                throw new IBException(text, IBException.Type.StatementNotReady);
                            }
                            if (text.StartsWith("Statement is not available."))
                            {
                                throw new IBException(text, IBException.Type.StatementNotAvailable);
                            }
                            if (text.StartsWith("Invalid"))
                            {
                                throw new IBException(text, IBException.Type.InvalidRequest);
                            }
                            break;

                        case "ErrorMessage":                            
                            xmlReader.Read();                            
                            if (xmlReader.NodeType != XmlNodeType.Text) continue;                            
                            // Any ErrorMessage text is reported as StatementGenerationInProgress,
                            // whatever its wording.
                            throw new IBException(xmlReader.Value, IBException.Type.StatementGenerationInProgress);

                        default:
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// Only null fails; an empty string passes. The message is SR.AttributeMissing formatted
        /// with the attribute name first and the section second.
        /// </summary>
        private void CheckField(object value, string section, string attribute)
        {
            if (value == null)
            {
                throw new IBException(String.Format(SR.AttributeMissing, attribute, section), IBException.Type.MissingField);
            }
        }

        /// <summary>
        /// Turns one TradeConfirm element into a Trade flagged Temporary. Any exception, including
        /// the IBException from CheckField, is caught at the end, where the element's XML is
        /// reported and the element is skipped; an unparsable date instead gives two warnings and
        /// returns.
        /// </summary>
        private void ProcessTradeConfirm(Statement statement, XmlTextReader xmlReader, IImportDatabaseService dbServices, bool orderReferenceAsTag)
        {
            try
            {
                string ticker = xmlReader.GetAttribute("symbol");
                CheckField(ticker, "TradeConfirm", "symbol");

                string name = xmlReader.GetAttribute("description");
                CheckField(name, "TradeConfirm", "description");

                string currency = xmlReader.GetAttribute("currency");
                CheckField(currency, "TradeConfirm", "tradePrice");

                InstrumentType type = GetAssetCategory(xmlReader, "Trade");

                string exchange = xmlReader.GetAttribute("exchange");
                CheckField(exchange, "TradeConfirm", "exchange");

                string transactionID = xmlReader.GetAttribute("tradeID");
                CheckField(transactionID, "TradeConfirm", "tradeID");

                string dateValue = xmlReader.GetAttribute("dateTime");
                CheckField(dateValue, "TradeConfirm", "dateTime");
                DateTime dateTradeConfirm = DateTime.MinValue;
                // Four date-time layouts are accepted; the warning below describes the one the
                // query settings are expected to produce.
                if (!DateTime.TryParseExact(dateValue,
                                            new string[]{"yyyy-MM-dd, HH:mm:ss",
                                                         "yyyyMMdd;HHmmss",
                                                         "yyyyMMdd, HH:mm:ss",
                                                         "yyyyMMdd, HHmmss"},
                                            _Culture,
                                            DateTimeStyles.None,
                                            out dateTradeConfirm))
                {
                    _Services.FeedbackService.AddStatusText(String.Format("Date parse failed for {0}", dateValue), MessageType.Warning);
                    _Services.FeedbackService.AddStatusText("Please make sure the date format is yyyyMMdd, the time format is HHmmss and the separator is semi colon in the flex query settings", MessageType.Warning);
                    return;
                }

                decimal quantity = decimal.Parse(xmlReader.GetAttribute("quantity"), _Culture);
                CheckField(quantity, "TradeConfirm", "quantity");

                decimal price = decimal.Parse(xmlReader.GetAttribute("price"), _Culture);
                CheckField(price, "TradeConfirm", "price");

                decimal commission = decimal.Parse(xmlReader.GetAttribute("commission"), _Culture);
                CheckField(commission, "TradeConfirm", "commission");

                decimal multiplier = decimal.Parse(xmlReader.GetAttribute("multiplier"), _Culture);
                CheckField(multiplier, "Trade", "multiplier");

                string underlyingSymbol = xmlReader.GetAttribute("underlyingSymbol");
                OptionType optType = OptionType.None;

                decimal strike;
                DateTime expiration;

                // expiry and putCall must be present but may be empty; an empty value means no
                // expiry or no option type.
                string expirationDate = xmlReader.GetAttribute("expiry");
                CheckField(expirationDate, "TradeConfirm", "expiry");
                if (expirationDate != string.Empty)
                {
                    expiration = ParseIBDate(expirationDate);
                }
                else
                {
                    expiration = DateTime.MinValue;
                }

                string putCall = xmlReader.GetAttribute("putCall");
                CheckField(putCall, "TradeConfirm", "putCall");
                if (putCall != string.Empty)
                {
                    if (putCall == "C")
                    {
                        optType = OptionType.Call;
                    }
                    if (putCall == "P")
                    {
                        optType = OptionType.Put;
                    }
                }
                string strikeStr = xmlReader.GetAttribute("strike");
                CheckField(strikeStr, "TradeConfirm", "strike");
                // TryParse leaves strike at 0 for empty or unparsable text, which triggers the
                // ticker lookup below for options.
                decimal.TryParse(strikeStr, NumberStyles.Any, _Culture, out strike);
                
                // Options and futures options lacking any one of expiry, strike or put/call get
                // all three from the ticker instead, replacing what was parsed.
                if ((expiration == DateTime.MinValue || strike == 0 || optType == OptionType.None)
                        && (type == InstrumentType.OptionT1 || type == InstrumentType.FOP))
                {
                    CommonFunctions.GetOptionDataFromTicker(ticker, out expiration, out strike, out optType);
                }
                // Warrants without an expiry take expiry, strike and option type from the
                // description text.
                if (expiration == DateTime.MinValue && type == InstrumentType.Warrant)
                {
                    CommonFunctions.GetOptionData(name, out expiration, out strike, out optType);
                }

                // For Metals the multiplier is divided by 100, e.g. 100 becomes 1, just as in
                // ProcessTransaction, ReadSecuritiesInfo and ProcessCorporateActions.
                if (type == InstrumentType.Metals)
                {
                    multiplier /= 100;
                }


                Statement.Trade tr = new Statement.Trade(dateTradeConfirm, ConvertTicker(ticker, currency, type), name,
                                                         quantity, multiplier, price, currency, type,
                                                         exchange, commission, 
                                                         string.Empty, 
                                                         expiration, optType, strike, transactionID);
                tr.Temporary = true;
                tr.UnderlyingSymbol = underlyingSymbol;
                long conId;
                // conid is optional; an absent or non-numeric value leaves ConId unset.
                if (long.TryParse(xmlReader.GetAttribute("conid"), out conId))
                {
                    tr.ConId = conId;
                }

                string orderRef = xmlReader.GetAttribute("orderReference");
                // The order reference becomes a tag only when the option is on, the value is not
                // blank and it is not "--".
                if (!string.IsNullOrWhiteSpace(orderRef) && orderReferenceAsTag && orderRef != "--")
                {
                    tr.Tags.Add(orderRef);
                }

                statement.Trades.Add(tr);
            }
            catch (Exception ex)
            {
                // ReadOuterXml also moves the reader past this element, so the reading loop
                // continues after it.
                _Services.FeedbackService.AddStatusText(SR.UnableToParseTradeElement + ": " + xmlReader.ReadOuterXml(), MessageType.Error);
            }
        }

        /// <summary>
        /// Turns one Trade element of the default layout into a Trade, plus an InstrumentPrice when
        /// a close price is given. Every exception raised here, IBException included, ends in the
        /// catch at the end, which reports the element's XML and drops the element.
        /// </summary>
        private void ProcessTransaction(Statement statement, XmlTextReader xmlReader, bool orderTypeAsTag, bool orderReferenceAsTag, bool traderIDAsTag)
        {
            try
            {
                string levelOfDetail = xmlReader.GetAttribute("levelOfDetail");

                string dateValue = xmlReader.GetAttribute("tradeDate");
                CheckField(dateValue, "Trade", "tradeDate");
                DateTime tradeConfirmDate = ParseIBDate(dateValue);

                string timeValue = xmlReader.GetAttribute("tradeTime");
                CheckField(timeValue, "Trade", "tradeTime");
                TimeSpan tradeConfirmTime = ParseIBTime(timeValue);

                // tradeDate and tradeTime are separate attributes; the date at midnight plus e.g.
                // 09:30:15 gives the trade timestamp.
                DateTime tradeConfirmDateTime = tradeConfirmDate + tradeConfirmTime;

                string ticker = xmlReader.GetAttribute("symbol");
                CheckField(ticker, "Trade", "symbol");

                string name = xmlReader.GetAttribute("description");
                CheckField(name, "Trade", "description");

                decimal quantity = decimal.Parse(xmlReader.GetAttribute("quantity"), _Culture);
                CheckField(quantity, "Trade", "quantity");

                decimal multiplier = decimal.Parse(xmlReader.GetAttribute("multiplier"), _Culture);
                CheckField(multiplier, "Trade", "multiplier");

                decimal price = decimal.Parse(xmlReader.GetAttribute("tradePrice"), _Culture);
                CheckField(price, "Trade", "tradePrice");

                string currency = xmlReader.GetAttribute("currency");
                CheckField(currency, "Trade", "tradePrice");

                // The trade's rate is 1 in the base currency, otherwise the GetConversionRate
                // result for the trade's day.
                decimal rate = 0;
                if (currency != statement.BaseCurrency)
                {
                    rate = GetConversionRate(tradeConfirmDateTime, currency, statement);
                }
                else
                {
                    rate = decimal.One;
                }

                InstrumentType type = GetAssetCategory(xmlReader, "Trade");

                string exchange = xmlReader.GetAttribute("exchange");
                CheckField(exchange, "Trade", "exchange");

                decimal commission = decimal.Parse(xmlReader.GetAttribute("ibCommission"), _Culture);
                CheckField(commission, "Trade", "ibCommission");

                string commissionCurrency = xmlReader.GetAttribute("ibCommissionCurrency");
                CheckField(commissionCurrency, "Trade", "ibCommissionCurrency");

                // Commission charged in another currency is converted to the base currency, e.g.
                // -2 at a rate of 0.9 becomes -1.8.
                if (commissionCurrency != statement.BaseCurrency)
                {
                    commission *= GetConversionRate(tradeConfirmDateTime, commissionCurrency, statement);
                }

                string transactionID = xmlReader.GetAttribute("tradeID");
                // A tradeID of "--" or a levelOfDetail of ORDER raises a LevelOfDetail
                // IBException, which the catch below reports like any other failure.
                if (transactionID == "--" || (levelOfDetail != null && levelOfDetail == "ORDER"))
                {
                    throw new IBException(SR.YouMustSetLevelOfDetail, IBException.Type.LevelOfDetail);
                }

                CheckField(transactionID, "Trade", "tradeID");

                string notes = xmlReader.GetAttribute("notes");
                CheckField(notes, "Trade", "notes");

                string openCloseIndicator = xmlReader.GetAttribute("openCloseIndicator");
                CheckField(openCloseIndicator, "Trade", "openCloseIndicator");

                Statement.Trade.OpenClose isOpen = Statement.Trade.OpenClose.Open;
                // Only "C" marks a closing trade; "O", an empty value or anything else counts as
                // opening.
                switch (openCloseIndicator)
                {
                    case "O":
                        isOpen = Statement.Trade.OpenClose.Open;
                        break;
                    case "C":
                        isOpen = Statement.Trade.OpenClose.Close;
                        break;
                    default:
                        isOpen = Statement.Trade.OpenClose.Open;
                        break;
                }

                OptionType optType = OptionType.None;
                decimal strike = 0;
                DateTime expiration = DateTime.MinValue;

                // Securities info, keyed by the raw ticker, supplies expiry, strike and option
                // type for futures, CFDs, options, futures options and warrants. Without an entry,
                // futures get an expiry parsed from the description and option-like types get all
                // three from it, while CFDs keep the defaults.
                if (_SecuritiesInfo.ContainsKey(ticker) &&
                    (type == InstrumentType.Futures || type == InstrumentType.MarginCFD ||
                    type == InstrumentType.OptionT1 || type == InstrumentType.FOP ||
                    type == InstrumentType.Warrant))
                {
                    expiration = _SecuritiesInfo[ticker].expirationDate;
                    optType = _SecuritiesInfo[ticker].optType;
                    strike = _SecuritiesInfo[ticker].strike;
                }
                else
                {
                    if (type == InstrumentType.Futures)
                    {
                        expiration = CommonFunctions.GetExpirationDateFuture(name);
                    }

                    if (type == InstrumentType.OptionT1 || type == InstrumentType.FOP || type == InstrumentType.Warrant)
                    {
                        CommonFunctions.GetOptionData(name, out expiration, out strike, out optType);
                    }
                }

                // -1 marks an absent or unparsable closePrice; the price record below is created
                // only when a real value was read.
                decimal closePrice = -1;
                string closePriceValue = xmlReader.GetAttribute("closePrice");
                decimal parsedClosePrice;
                if (closePriceValue != string.Empty && decimal.TryParse(closePriceValue, NumberStyles.Any, _Culture, out parsedClosePrice))
                {
                    closePrice = parsedClosePrice;
                }

                string underlyingSymbol = xmlReader.GetAttribute("underlyingSymbol");

                string orderType = xmlReader.GetAttribute("orderType");

                // Stores on the statement the rate used for this currency at the trade time.
                statement.SetCurrencyRate(tradeConfirmDateTime, currency, rate);

                if (type == InstrumentType.Metals)
                {
                    multiplier /= 100;
                }

                Statement.Trade t = new Statement.Trade(tradeConfirmDateTime, ConvertTicker(ticker, currency, type), name,
                                                     quantity, multiplier, price, currency, type,
                                                     exchange, commission, notes,
                                                     expiration, optType, strike, transactionID, isOpen);
                // The order type becomes a tag when the option is on and the attribute is present.
                if (orderType != null && orderTypeAsTag)
                {
                    t.Tags.Add(orderType);
                }

                if (traderIDAsTag)
                {
                    string traderID = xmlReader.GetAttribute("traderID");
                    if (!string.IsNullOrWhiteSpace(traderID) && traderID != "--") {
                        t.Tags.Add(traderID);
                    }
                }

                string orderRef = xmlReader.GetAttribute("orderReference");
                if (!string.IsNullOrWhiteSpace(orderRef) && orderReferenceAsTag && orderRef != "--")
                {
                    t.Tags.Add(orderRef);
                }

                long conId;
                if (long.TryParse(xmlReader.GetAttribute("conid"), out conId))
                {
                    t.ConId = conId;
                }

                var transactionType = xmlReader.GetAttribute("transactionType");

                var origTradeID = xmlReader.GetAttribute("origTradeID");
                // RemoveCancelledTrades reads these two entries; they are stored even when the
                // attributes are absent.
                t.Container.Add("TransactionType",transactionType);
                t.Container.Add("OrigTradeID", origTradeID);
                

                t.UnderlyingSymbol = underlyingSymbol;                
                statement.Trades.Add(t);

                // The close price fills all four price arguments, together with the trade's rate,
                // giving the instrument a price point at the trade time.
                if (closePrice != -1)
                {
                    Statement.InstrumentPrice price2 = new Statement.InstrumentPrice(tradeConfirmDateTime, ConvertTicker(ticker, currency, type), name,
                                                                                 multiplier, currency, type,
                                                                                 expiration, optType, strike, transactionID,
                                                                                 closePrice, closePrice, closePrice, closePrice, rate);                
                    statement.InstrumentPrices.Add(price2);
                    price2.UnderlyingSymbol = underlyingSymbol;
                }
            }
            catch (Exception ex)
            {
                _Services.FeedbackService.AddStatusText(SR.UnableToParseTradeElement + ": " + xmlReader.ReadOuterXml(), MessageType.Error);
            }
        }

        /// <summary>
        /// Turns a Transfer element either into a CashTransaction, when the asset category maps to
        /// Cash, or into a Transfer of an instrument found or created through EnsureInstrument.
        /// Failures are reported with the element's XML and the element is skipped.
        /// </summary>
        private void ProcessTransfer(Statement statement, XmlTextReader xmlReader)
        {
            try
            {
                string dateValue = xmlReader.GetAttribute("date");
                DateTime transferDateTime = ParseIBDate(dateValue);

                InstrumentType type = GetAssetCategory(xmlReader, "Trade");

                // Only the exact direction "IN" is inbound; anything else, a missing attribute
                // included, is OUT.
                string sign = xmlReader.GetAttribute("direction");
                Statement.Transfer.Type moveType = Statement.Transfer.Type.OUT;
                string currency = xmlReader.GetAttribute("currency");

                decimal rate = 0;
                if (currency != statement.BaseCurrency)
                {
                    rate = GetConversionRate(transferDateTime, currency, statement);
                }
                else
                {
                    rate = decimal.One;
                }

                if (sign == "IN") moveType = Statement.Transfer.Type.IN;

                decimal valueD = default(Decimal);
                
                if (type == InstrumentType.Cash)
                {
                    // An unparsable cashTransfer leaves the amount at zero and the transaction is
                    // still recorded.
                    Decimal.TryParse(xmlReader.GetAttribute("cashTransfer"), NumberStyles.Any, _Culture, out valueD);                    
                                
                    // Inbound cash uses Deposits_Withdrawals and outbound uses Withdrawals,
                    // matching the split ProcessCashTransactions makes on the sign of the amount.
                    CashTransactionType cashType = (moveType == Statement.Transfer.Type.IN) ? CashTransactionType.Deposits_Withdrawals : CashTransactionType.Withdrawals;

                    Statement.CashTransaction transaction = new Statement.CashTransaction(transferDateTime,
                                                                                          valueD, cashType,
                                                                                          "Internal transfer",
                                                                                          currency,
                                                                                          rate);

                    statement.CashTransactions.Add(transaction);
                }
                else
                {
                    string symbol = xmlReader.GetAttribute("symbol");
                    string positionAmountSTR = xmlReader.GetAttribute("positionAmount");
                    decimal positionAmount = Decimal.Parse(positionAmountSTR,NumberStyles.Any,_Culture);
                    
                    string quantitySTR = xmlReader.GetAttribute("quantity");                    
                    decimal quantity = Decimal.Parse(quantitySTR,NumberStyles.Any,_Culture);

                    string description = xmlReader.GetAttribute("description");
                    string underlyingSymbol = xmlReader.GetAttribute("underlyingSymbol");

                    OptionType optType = OptionType.None;
                    decimal strike = 0;
                    DateTime expiration = DateTime.MinValue;

                    decimal multiplier = Decimal.Parse(xmlReader.GetAttribute("multiplier"), _Culture);

                    // Same lookup order as in ProcessTransaction, except that CFDs are not taken
                    // from securities info here.
                    if (_SecuritiesInfo.ContainsKey(symbol) &&
                                                (type == InstrumentType.Futures
                                                || type == InstrumentType.OptionT1 || type == InstrumentType.FOP ||
                                                type == InstrumentType.Warrant))
                    {
                        expiration = _SecuritiesInfo[symbol].expirationDate;
                        optType = _SecuritiesInfo[symbol].optType;
                        strike = _SecuritiesInfo[symbol].strike;
                    }                    
                    else
                    {
                        if (type == InstrumentType.Futures)
                        {
                            expiration = CommonFunctions.GetExpirationDateFuture(description);
                        }

                        if (type == InstrumentType.OptionT1 || type == InstrumentType.FOP || type == InstrumentType.Warrant)
                        {
                            CommonFunctions.GetOptionData(description, out expiration, out strike, out optType);
                        }
                    }

                    string account = xmlReader.GetAttribute("account");
                    // The transaction id joins symbol, currency, expiry, option type, asset type,
                    // position amount, multiplier, quantity and direction text; the last argument
                    // to Transfer is that same text with the transfer day appended.
                    System.Text.StringBuilder hash = new System.Text.StringBuilder();
                    hash.Append(symbol);
                    hash.Append(currency);
                    hash.Append(expiration.ToString());
                    hash.Append(optType.ToString());
                    hash.Append(type.ToString());
                    hash.Append(positionAmountSTR);
                    hash.Append(multiplier.ToString());
                    hash.Append(quantitySTR);
                    hash.Append(sign);
                    string transactionID = hash.ToString();
                    hash.Append(transferDateTime.ToShortDateString());

                    // The default price is the position amount per unit, e.g. 5000 / (100 × 1) =
                    // 50; a zero quantity or multiplier throws, and the element is reported and
                    // skipped. A non-zero transferPrice attribute replaces it.
                    decimal transferPrice = positionAmount / (quantity * multiplier);
                    string transferPriceS = xmlReader.GetAttribute("transferPrice");
                    decimal transferPriceParsed = default(Decimal);
                    if (Decimal.TryParse(transferPriceS, NumberStyles.Any, _Culture, out transferPriceParsed))
                    {
                        if (transferPriceParsed != 0) transferPrice = transferPriceParsed;
                    }

                    Statement.Transfer transaction = new Statement.Transfer(_Services.DatabaseService.EnsureInstrument(symbol, description, currency, type, optType, expiration, multiplier, strike, underlyingSymbol, ""),
                                                                            moveType, transferDateTime, quantity, transferPrice, rate,
                                                                            account, transactionID, hash.ToString());
                    statement.Transfers.Add(transaction);
                }
            }
            catch (Exception ex)
            {
                _Services.FeedbackService.AddStatusText(SR.UnableToParseTransferElement + ": " + xmlReader.ReadOuterXml(), MessageType.Error);
            }
        }

        /// <summary>
        /// Keeps only corporate actions whose asset category maps to Metals, each turned into a
        /// Trade; every other category returns once the date is parsed. A date outside the three
        /// accepted layouts throws and, like any failure here, is reported and skips the element.
        /// </summary>
        private void ProcessCorporateActions(Statement statement, XmlTextReader xmlReader)
        {
            try
            {
                string timeValue = xmlReader.GetAttribute("dateTime");
                DateTime transactionTime = DateTime.ParseExact(timeValue,
                                                               new string[]{"yyyy-MM-dd, HH:mm:ss", 
                                                                            "yyyyMMdd;HHmmss",
                                                                            "yyyyMMdd, HH:mm:ss"}, _Culture, DateTimeStyles.None);


                InstrumentType type = GetAssetCategory(xmlReader, "CorporateAction");
                if (type != InstrumentType.Metals) return;
                
                decimal quantity = decimal.Parse(xmlReader.GetAttribute("quantity"), _Culture);
                CheckField(quantity, "CorporateAction", "quantity");

                decimal value = decimal.Parse(xmlReader.GetAttribute("amount"), _Culture);
                CheckField(value, "CorporateAction", "amount");
                decimal multiplier = decimal.Parse(xmlReader.GetAttribute("multiplier"), _Culture);

                string ticker = xmlReader.GetAttribute("symbol");
                CheckField(ticker, "CorporateAction", "symbol");

                string currency = xmlReader.GetAttribute("currency");
                CheckField(currency, "CorporateAction", "currency");
                if (currency != statement.BaseCurrency)
                {
                    GetConversionRate(transactionTime, currency, statement);
                }

                string exchange = xmlReader.GetAttribute("exchange");

                string name = xmlReader.GetAttribute("description");

                // The price is expressed per 100: 100 × amount / quantity, e.g. amount 980 for
                // quantity 1000 gives 98; with a zero amount or quantity it stays at 100.
                decimal price = 100M;

                if (value != 0 && quantity != 0) { price *= value / quantity; }

                // As for all Metals, the multiplier is divided by 100, e.g. 100 becomes 1.
                multiplier /= 100;

                string account = xmlReader.GetAttribute("accountId");
                // The id is built from account, description and time text and then passed through
                // CommonFunctions.CreateHashCode.
                string transactionID = string.Format("{0}-{1}-{2}", account, name, transactionTime.ToString());
                Statement.Trade tr = new Statement.Trade(transactionTime, ticker, name,
                                                         quantity, multiplier, price, currency, InstrumentType.Metals,
                                                         exchange, 0, string.Empty,
                                                         CommonFunctions.CreateHashCode(transactionID));
                statement.Trades.Add(tr);
            }
            catch (Exception ex)
            {
                _Services.FeedbackService.AddStatusText(SR.UnableToParseCorporateActionElement + ": " + xmlReader.ReadOuterXml(), MessageType.Error);
            }
        }

        /// <summary>
        /// Turns an OpenPosition element into an OpenPosition with its open price, mark price and
        /// the rate for the report day. It has no exception handler, so a missing attribute or a
        /// bad number ends the whole read instead of skipping the element.
        /// </summary>
        private void ProcessOpenPosition(Statement statement, XmlTextReader xmlReader)
        {
            string dateValue = xmlReader.GetAttribute("reportDate");
            CheckField(dateValue, "OpenPosition", "reportDate");
            DateTime date = ParseIBDate(dateValue);

            string ticker = xmlReader.GetAttribute("symbol");
            CheckField(ticker, "OpenPosition", "symbol");

            string name = xmlReader.GetAttribute("description");
            CheckField(name, "OpenPosition", "description");

            decimal quantity = decimal.Parse(xmlReader.GetAttribute("position"), _Culture);
            CheckField(quantity, "OpenPosition", "position");

            decimal multiplier = decimal.Parse(xmlReader.GetAttribute("multiplier"), _Culture);
            CheckField(multiplier, "OpenPosition", "multiplier");

            decimal openPrice = decimal.Parse(xmlReader.GetAttribute("openPrice"), _Culture);
            CheckField(openPrice, "OpenPosition", "openPrice");

            decimal closePrice = decimal.Parse(xmlReader.GetAttribute("markPrice"), _Culture);
            CheckField(closePrice, "OpenPosition", "markPrice");

            string currency = xmlReader.GetAttribute("currency");
            CheckField(currency, "OpenPosition", "currency");

            InstrumentType type = GetAssetCategory(xmlReader, "OpenPosition");

            decimal rate = 0;
            if (currency != statement.BaseCurrency)
            {
                rate = GetConversionRate(date, currency, statement);
            }
            else
            {
                rate = decimal.One;
            }

            Statement.OpenPosition op = new Statement.OpenPosition(date, ConvertTicker(ticker, currency, type), name, quantity, multiplier, openPrice, closePrice, rate, currency, type, string.Empty);
            statement.OpenPositions.Add(op);            
        }

        /// <summary>
        /// Maps a CashTransaction element to a typed CashTransaction by its type label. IBException
        /// from CheckField is rethrown, so a missing field stops the read and is shown by Read;
        /// other failures, such as an unparsable date or amount, are reported and skip the element.
        /// </summary>
        private void ProcessCashTransactions(Statement statement, XmlTextReader xmlReader)
        {
            string dateValue = xmlReader.GetAttribute("dateTime");
            try
            {
                string transactionID = string.Empty;
                CheckField(dateValue, "CashTransaction", "dateTime");                
                DateTime date;
                // Accepts date-only and date-time layouts, dd/MM/yyyy among them; anything else is
                // thrown as FormatException and handled by the general catch.
                if (!DateTime.TryParseExact(dateValue, new string[] { "yyyy-MM-dd, HH:mm:ss", "yyyy-MM-dd", "yyyyMMdd, HH:mm:ss", "yyyyMMdd", "dd/MM/yyyy" },
                                            _Culture, DateTimeStyles.None, out date))
                {
                    throw new FormatException("Date parse error");
                }

                string currency = xmlReader.GetAttribute("currency");
                CheckField(currency, "CashTransaction", "currency");

                string description = xmlReader.GetAttribute("description");
                CheckField(description, "CashTransaction", "description");

                string type = xmlReader.GetAttribute("type");
                CheckField(description, "CashTransaction", "type");

                decimal amount = decimal.Parse(xmlReader.GetAttribute("amount"), _Culture);
                CheckField(amount,"CashTransaction", "amount");

                transactionID = xmlReader.GetAttribute("tradeID");

                decimal rate = 0;
                if (currency != statement.BaseCurrency)
                {
                    rate = GetConversionRate(date, currency, statement);
                }
                else
                {
                    rate = decimal.One;
                }

                CashTransactionType transactionType;
               
                // Order matters: the exact withholding label wins, then any label containing "tax"
                // in any case, then the exact labels below.
                if (type == _WithholdingTax)
                {
                    transactionType = CashTransactionType.WithholdingTax;
                }
                else if (type.ToLower().Contains("tax"))
                {
                    transactionType = CashTransactionType.Tax;
                }
                else if (type == _Dividens)
                {
                    transactionType = CashTransactionType.Dividend;                    
                }
                else if (type == _PaymentInLiuedividends)
                {
                    transactionType = CashTransactionType.Payment_in_lieu_of_dividends;
                }
                else if (type == _BrokerInterestPaid)
                {
                    transactionType = CashTransactionType.BrokerInterestPaid;                    
                }
                else if (type == _BrokerInterestReceived)
                {
                    transactionType = CashTransactionType.BrokerInterestReceived;
                }
                else if (type == _AdvisorFees)
                {
                    transactionType = CashTransactionType.AdvisorFees;
                }
                else if (type == _DepositAndWithdraw || type == _DepositAndWithdrawN)
                {
                    // Deposits and withdrawals share one label: a positive amount gets the deposit
                    // type, and zero or a negative amount gets Withdrawals.
                    if (amount > 0)
                    {
                        transactionType = CashTransactionType.Deposits_Withdrawals;
                    }
                    else 
                    {
                        transactionType = CashTransactionType.Withdrawals;                        
                    }
                }
                else if (type == _OtherFees)
                {
                    transactionType = CashTransactionType.OtherFees;                    
                }
                else if (type == _BondInterestPaid)
                {
                    transactionType = CashTransactionType.Bond_Interest_Paid;
                }
                else if (type == _BondInterestReceived)
                {
                    transactionType = CashTransactionType.Bond_Interest_Received;
                }
                else
                {
                    // Labels not listed are dropped without any message.
                    return;
                }

                Statement.CashTransaction transaction = new Statement.CashTransaction(date, amount, transactionType, description, currency, rate);
                // A tradeID links the cash entry to a trade through BindingOpenTransactionID.
                if (!string.IsNullOrEmpty(transactionID))
                {
                    transaction.BindingOpenTransactionID = transactionID;
                }
                
                DateTime reportDate;
                // reportDate is optional; when it does not parse, the transaction keeps its
                // default report date.
                if(DateTime.TryParseExact(xmlReader.GetAttribute("reportDate"),
                        new string[] { "yyyy-MM-dd, HH:mm:ss", "yyyy-MM-dd", "yyyyMMdd, HH:mm:ss", "yyyyMMdd", "dd/MM/yyyy" },
                        _Culture, DateTimeStyles.None, out reportDate)) {
                    transaction.ReportDate = reportDate;
                }

                long conId = 0;
                if (long.TryParse(xmlReader.GetAttribute("conid"), out conId))
                {
                    transaction.ConID = conId;
                }

                statement.CashTransactions.Add(transaction);
            }
            catch (IBException ibEx)
            {
                throw ibEx;
            }
            catch (Exception ex)
            {
                _Services.FeedbackService.AddStatusText(SR.UnableToParseCashTransactionElement + ": " + xmlReader.ReadOuterXml(), MessageType.Error);
            }
        }

        /// <summary>
        /// Adds a price point at 17:00 for a position held in a prior period. Instrument details
        /// come from securities info when the symbol is there; otherwise they come from the element
        /// itself, with expiry and option data parsed from the description and the multiplier taken
        /// from GetMultiplier.
        /// </summary>
        private void ProcessPriorPeriodPositions(Statement statement, XmlTextReader xmlReader)
        {
            string underlyingSymbol = string.Empty;
            string dateValue = xmlReader.GetAttribute("date");
            CheckField(dateValue, "PriorPeriodPosition", "date");
            DateTime date = ParseIBDate(dateValue);
            date = date.AddHours(17);

            string currency = xmlReader.GetAttribute("currency");
            CheckField(currency, "PriorPeriodPosition", "currency");

            string symbol = xmlReader.GetAttribute("symbol");
            CheckField(symbol, "PriorPeriodPosition", "symbol");

            SecurityInfo? securityInfo = null;
            if (_SecuritiesInfo.ContainsKey(symbol))
            {
                securityInfo = _SecuritiesInfo[symbol];
            }

            string name;
            decimal multiplier;
            DateTime expirationDate = DateTime.MinValue;
            InstrumentType assetCategory;
            OptionType optType;
            decimal strike;

            if (securityInfo == null)
            {
                name = xmlReader.GetAttribute("description");
                CheckField(name, "PriorPeriodPosition", "description");

                assetCategory = GetAssetCategory(xmlReader, "PriorPeriodPosition");

                optType = OptionType.None;
                strike = 0;

                if (assetCategory == InstrumentType.Futures)
                {
                    expirationDate = CommonFunctions.GetExpirationDateFuture(name);
                }

                if (assetCategory == InstrumentType.OptionT1 || assetCategory == InstrumentType.FOP)
                {
                    CommonFunctions.GetOptionData(name, out expirationDate, out strike, out optType);
                }

                multiplier = GetMultiplier(statement, symbol, name, currency, assetCategory);
                // Without securities info, the symbol itself serves as the underlying symbol.
                underlyingSymbol = symbol;
            }
            else
            {
                name = securityInfo.Value.description;
                multiplier = securityInfo.Value.multiplier;
                expirationDate = securityInfo.Value.expirationDate;
                assetCategory = securityInfo.Value.assetCategory;
                optType = securityInfo.Value.optType;
                strike = securityInfo.Value.strike;
                underlyingSymbol = securityInfo.Value.underlyingSymbol;
            }

            decimal price = decimal.Parse(xmlReader.GetAttribute("price"), _Culture);
            CheckField(price, "PriorPeriodPosition", "price");

            decimal rate = 0;
            if (currency != statement.BaseCurrency)
            {
                rate = GetConversionRate(date, currency, statement);
            }
            else
            {
                rate = decimal.One;
            }

            // A zero multiplier, which GetMultiplier returns when no trade or open position
            // matches a non-equity symbol, means no price is recorded.
            if (multiplier != 0)
            {
                Statement.InstrumentPrice p = new Statement.InstrumentPrice(date, ConvertTicker(symbol, currency, assetCategory), name,
                                                         multiplier, currency, assetCategory,
                                                         expirationDate, optType, strike, string.Empty,
                                                         price, rate, underlyingSymbol);                
                statement.InstrumentPrices.Add(p);                
            }
        }

        /// <summary>
        /// Records only Cash Settlement events, as CashTransactions of type
        /// OptionExerciseAssignmentExpiration valued at the proceeds, using the element's own
        /// fxRateToBase instead of a lookup. Other event types are read and dropped.
        /// </summary>
        private void ProcessOptionEAE(Statement statement, XmlTextReader xmlReader)
        {
            try
            {
                string dateS = xmlReader.GetAttribute("date");
                // when a <OptionEAE> section is not recognized, date is empty
                if (string.IsNullOrEmpty(dateS))
                {
                    return;
                }
                CheckField(dateS, "OptionEAE", "tradeDate");
                DateTime date = ParseIBDate(dateS);
                string underlying = xmlReader.GetAttribute("symbol");
                CheckField(underlying, "OptionEAE", "symbol");
                var eventType = xmlReader.GetAttribute("transactionType");
                // proceeds is parsed for every event, so a missing or bad value sends even a
                // non-settlement event to the error report.
                var cashValue = decimal.Parse(xmlReader.GetAttribute("proceeds"), _Culture);

                if (eventType == "Cash Settlement")
                {
                    var transID = xmlReader.GetAttribute("tradeID");
                    var description = xmlReader.GetAttribute("description");

                    var currency = xmlReader.GetAttribute("currency");
                    // Without a tradeID, the id is built from description, currency, short date
                    // and amount joined by spaces.
                    if(string.IsNullOrWhiteSpace(transID))
                    {
                        transID = string.Format("{0} {1} {2} {3}",
                                                        description,
                                                        currency,
                                                        date.ToShortDateString(),
                                                        cashValue.ToString());
                    }
                    Statement.CashTransaction transaction = new Statement.CashTransaction(date,
                                                                                          cashValue,
                                                                                          CashTransactionType.OptionExerciseAssignmentExpiration,
                                                                                          description,
                                                                                          currency,
                                                                                          decimal.Parse(xmlReader.GetAttribute("fxRateToBase"), _Culture),
                                                                                          false, underlying, date, "", transID);
                    statement.CashTransactions.Add(transaction);
                }
            }
            catch (Exception ex)
            {
                _Services.FeedbackService.AddStatusText(SR.UnableToParseOptionEAE + ": " + xmlReader.ReadOuterXml(), MessageType.Error);
            }
            
        }

        /// <summary>
        /// Records each TransactionTaxDetail as a Tax CashTransaction described as "symbol -
        /// taxDescription", using the element's own fxRateToBase and transactionId. Only the exact
        /// yyyyMMdd;HHmmss date layout is accepted; anything else is reported and the element is
        /// skipped.
        /// </summary>
        private void ProcessTransactionTaxDetail(Statement statement, XmlTextReader xmlReader)
        {
            try
            {
                var dateS = xmlReader.GetAttribute("date");
                CheckField(dateS, "TransactionTaxDetail", "date");
                var date = DateTime.ParseExact(dateS, "yyyyMMdd;HHmmss", _Culture);
                var underlying = xmlReader.GetAttribute("symbol");
                var cashValue = decimal.Parse(xmlReader.GetAttribute("taxAmount"), _Culture);                               
                Statement.CashTransaction transaction = new Statement.CashTransaction(date,
                                                                                      cashValue,
                                                                                      CashTransactionType.Tax,
                                                                                      string.Format("{0} - {1}", xmlReader.GetAttribute("symbol"), xmlReader.GetAttribute("taxDescription")),
                                                                                      xmlReader.GetAttribute("currency"),
                                                                                      decimal.Parse(xmlReader.GetAttribute("fxRateToBase"), _Culture),
                                                                                      false,
                                                                                      underlying, date, "", xmlReader.GetAttribute("transactionId"));
                statement.CashTransactions.Add(transaction);
            }
            catch (Exception ex)
            {
                _Services.FeedbackService.AddStatusText(SR.UnableToParseOptionEAE + ": " + xmlReader.ReadOuterXml(), MessageType.Error);
            }
        }
        private void ProcessCFDCharge(Statement statement, XmlTextReader xmlReader)
        {
            
        }

        /// <summary>
        /// Collects every ConversionRate element into the statement's rate list. An unparsable rate
        /// is reported and skipped, but an unparsable reportDate throws ParseError, which stops the
        /// read.
        /// </summary>
        private void ReadConversionRates(Statement statement, MemoryStream memStream)
        {
            if (statement == null)
            {
                _Services.FeedbackService.AddStatusText("Statement is empty", MessageType.Warning);
                return;
            }
            if (memStream == null)
            {
                _Services.FeedbackService.AddStatusText("Memstream is empty", MessageType.Warning);
                return;
            }

            memStream.Seek(0, SeekOrigin.Begin);
            XmlTextReader xmlReader = new XmlTextReader(memStream);
            while (xmlReader.Read())
            {

                if (xmlReader.Name == "ConversionRate")
                {
                    string fromCurrency = xmlReader.GetAttribute("fromCurrency");

                    DateTime date = ParseIBDate(xmlReader.GetAttribute("reportDate"));

                    decimal rateValue;
                    if (Decimal.TryParse(xmlReader.GetAttribute("rate"), NumberStyles.Any, _Culture, out rateValue))
                    {
                        statement.ConversionRates.Add(new Statement.ConversionRate(fromCurrency, date, rateValue));
                    }
                    else
                    {
                        _Services.FeedbackService.AddStatusText(String.Format("Unable to parse {0}_{1}_{2}", xmlReader.GetAttribute("fromCurrency"), xmlReader.GetAttribute("reportDate"), xmlReader.GetAttribute("rate")), MessageType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the rate for a currency on a calendar day in the sorted per-currency lists. The
        /// cache is built from the rates of the statement passed on the first call after Read has
        /// reset it.
        /// </summary>
        private decimal GetConversionRate(DateTime date, string currency, Statement statement)
        {           

            if (currency == statement.BaseCurrency)
            {
                return decimal.One;
            }

            decimal rate = 0;

            // Only the day counts, so every entry on the same day gets the same rate.
            DateTime realDate = new DateTime(date.Year, date.Month, date.Day); //remove time part

            if (_ConversionRateCache == null)
            {
                //cache them for performance
                _ConversionRateCache = statement.ConversionRates.GroupBy(p => p.Currency).ToDictionary(p => p.Key, p => p.ToList());
                foreach (string key in _ConversionRateCache.Keys)
                {
                    // Sorted with ConversionRate's own comparison; the boundary checks below treat
                    // the first item as the earliest date and the last as the latest.
                    _ConversionRateCache[key].Sort();
                }
            }

            var rates = new List<Statement.ConversionRate>();
            if(_ConversionRateCache.ContainsKey(currency)){
                rates = _ConversionRateCache[currency];
            }


            // A currency with no rates at all gets 1, the same as the base currency, with no
            // error.
            if (rates.Count == 0) //no appropriate rate
            {
                return decimal.One;
            }
            
            // Days before the first rate use the first rate, and days after the last rate use the
            // last.
            if (rates[0].Date > realDate) //currency rate older than the first one
            {
                return rates[0].Value;
            }
            
            if (rates[rates.Count - 1].Date < realDate) //newer than last one
            {
                return rates[rates.Count - 1].Value;
            }

            // Otherwise the first rate dated on or after the day is taken, e.g. with rates on the
            // 1st, 3rd and 5th of a month, the 3rd gets the 3rd's rate and the 4th gets the 5th's.
            foreach (Statement.ConversionRate cr in rates) //best match search
            {
                rate = cr.Value;
                if (cr.Date >= realDate)
                {
                    break;
                }
            }
            
            if(currency != statement.BaseCurrency) {
                // Reaching here with a rate of exactly 0 raises MissingConversionRates.
                if (rate != 0)
                {
                    return rate;
                }
                throw new IBException("Missing conversion rates", IBException.Type.MissingConversionRates);                
            }

            return decimal.One;
        }

        /// <summary>
        /// Maps the assetCategory code to an InstrumentType: BOND and BILL become Metals, CMDTY
        /// becomes MarginCFD, and any unknown code becomes Equity. A missing attribute throws
        /// MissingField naming the given section.
        /// </summary>
        private InstrumentType GetAssetCategory(XmlTextReader xmlReader, string section)
        {
            string assetCategory = xmlReader.GetAttribute("assetCategory");
            CheckField(assetCategory, section, "assetCategory");
            switch (assetCategory)
            {
                //IB assets http://www2.interactivebrokers.com/en/?f=%2Fen%2Fsoftware%2Fpubsite%2Fflex%2FreferenceGuide_AF.html%3Flang%3Den#assetCategory
                //STK = stock, FUT = futures, WAR = warrants, CMDTY = commodities, BOND = bonds, CASH = currency, CFD = contracts for difference, OPT = options, FOP = futures options

                case "STK":
                    return InstrumentType.Equity;
                case "FUT":
                    return InstrumentType.Futures;
                case "CASH":
                case "FXFWD":
                    return InstrumentType.Cash;
                case "FSOPT":
                case "OPT":
                    return InstrumentType.OptionT1;
                case "FSFOP":
                case "FOP":
                    return InstrumentType.FOP;
                case "WAR":
                    return InstrumentType.Warrant;
                case "CFD":
                case "CMDTY":
                    return InstrumentType.MarginCFD;
                case "BOND":
                case "BILL":
                    return InstrumentType.Metals;
                default:
                    return InstrumentType.Equity;
            }
        }

        /// <summary>
        /// Equity always gives 1. Otherwise the first trade, then the first open position, matching
        /// ticker, name, type and currency supplies the multiplier; with no match it returns 0,
        /// which makes ProcessPriorPeriodPositions skip the price.
        /// </summary>
        private decimal GetMultiplier(Statement statement, string symbol, string description, string currency, InstrumentType type)
        {
            if (type == InstrumentType.Equity) return decimal.One;
            foreach (var item in statement.Trades)
            {
                if (item.Ticker == symbol && item.Name == description && type == item.Type && item.Currency == currency)
                {
                    return item.Multiplier;
                }
            }

            foreach (var item in statement.OpenPositions)
            {
                if (item.Ticker == symbol && item.Name == description && item.Type == type && item.Currency == currency)
                {
                    return item.Multiplier;
                }
            }

            return 0;
        }
       
        /// <summary>
        /// Builds the symbol-keyed securities map from every SecurityInfo element. A later element
        /// with the same symbol replaces an earlier one, and any exception while reading an element
        /// skips just that element.
        /// </summary>
        public Dictionary<string, SecurityInfo> ReadSecuritiesInfo(MemoryStream memStream)
        {
            Dictionary<string, SecurityInfo> secInfo = new Dictionary<string, SecurityInfo>();

            memStream.Seek(0, SeekOrigin.Begin);
            XmlTextReader xmlReader = new XmlTextReader(memStream);

            while (xmlReader.Read())
            {
                try
                {
                    if (xmlReader.Name == "SecurityInfo")
                    {
                        SecurityInfo item = new SecurityInfo();
                        item.assetCategory = GetAssetCategory(xmlReader, "assetCategory");
                        item.symbol = xmlReader.GetAttribute("symbol");
                        item.description = xmlReader.GetAttribute("description");
                        item.id = xmlReader.GetAttribute("id");

                        item.underlyingSymbol = xmlReader.GetAttribute("underlyingSymbol");

                        // multiplier is required: a missing or non-numeric value skips the
                        // element.
                        item.multiplier = Decimal.Parse(xmlReader.GetAttribute("multiplier"), _Culture);
                        long conId;
                        if (long.TryParse(xmlReader.GetAttribute("conid"), out conId))
                        {
                            item.ConId = conId;
                        }
                        if (item.assetCategory == InstrumentType.Metals)
                        {
                            item.multiplier /= 100;
                        }

                        // The option side is read from type and, when that is empty or absent,
                        // from putCall.
                        string putCall = xmlReader.GetAttribute("type");
                        if (string.IsNullOrEmpty(putCall))
                        {
                            putCall = xmlReader.GetAttribute("putCall");
                        }
                        item.optType = OptionType.None;
                        if (putCall == "C")
                        {
                            item.optType = OptionType.Call;
                        }
                        if (putCall == "P")
                        {
                            item.optType = OptionType.Put;
                        }

                        string strikeS = xmlReader.GetAttribute("strike");
                        // An empty strike or expiry gives 0 or DateTime.MinValue; an absent
                        // attribute makes the parse throw, and the catch skips the element.
                        if (strikeS != string.Empty)
                        {
                            item.strike = Decimal.Parse(strikeS, _Culture);
                        }
                        else
                        {
                            item.strike = default(Decimal);
                        }

                        string expirationDateS = xmlReader.GetAttribute("expiry");
                        if (expirationDateS != string.Empty)
                        {
                            item.expirationDate = ParseIBDate(expirationDateS);
                        }
                        else
                        {
                            item.expirationDate = DateTime.MinValue;
                        }
                        secInfo[item.symbol] = item;
                    }
                }
                catch 
                {
                    continue;                    
                }
            }
            return secInfo;
        }       

        /// <summary>
        /// Accepts yyyy-MM-dd, yyyyMMdd and dd/MM/yyyy. Anything else, null included, throws
        /// ParseError, which handlers without their own catch pass up to Read.
        /// </summary>
        private DateTime ParseIBDate(string dateS)
        {
            //if reading IB data with TCF query, there may be a case where the format is dd/MM/yyyy
            DateTime date;
            if (!DateTime.TryParseExact(dateS, new string[] { "yyyy-MM-dd", "yyyyMMdd", "dd/MM/yyyy" }, _Culture, DateTimeStyles.None, out date))
            {
                throw new IBException("Invalid date time format. Please set it to yyyyMMdd", IBException.Type.ParseError);
            }
            return date;
        }

        /// <summary>
        /// Accepts HHmmss or HH:mm:ss and returns only the time of day, e.g. "093015" gives
        /// 9:30:15; anything else throws ParseError.
        /// </summary>
        private TimeSpan ParseIBTime(string dateS)
        {
            DateTime date;


            if (!DateTime.TryParseExact(dateS, new string[] { "HHmmss", "HH:mm:ss" }, _Culture, DateTimeStyles.None, out date))
            {
                throw new IBException("Date time format has changed", IBException.Type.ParseError);
            }
            return date.TimeOfDay;
        }


        /// <summary>
        /// Strips one trailing lowercase letter from EUR equity and option tickers, e.g. "ABCx" to
        /// "ABC", when the RemoveXetrachar setting parses as true. An empty or false setting,
        /// another currency, another asset type, a non-matching ticker or any exception returns the
        /// ticker unchanged.
        /// </summary>
        private string ConvertTicker(string ticker, string currency, InstrumentType assetCategory)
        {
            try
            {
                string templ = _Services.SecureContainer.GetData("RemoveXetrachar");

                if(templ == string.Empty || currency != "EUR")//default do not remove
                {
                    return ticker;
                }

                switch(assetCategory)//only change Equities and Options
                {
                    case InstrumentType.Equity:
                    case InstrumentType.OptionT1:
                        break;

                    default:
                        return ticker;
                }

                //user decision
                if(bool.Parse(templ))//remove x
                {
                    Match match = xetraLastChartPattern.Match(ticker);
                    if (match.Success)
                    {
                        return match.Groups["ticker"].Value;
                    }
                    else
                    {
                        return ticker;
                    }
                }
                
                return ticker;
            }
            catch
            {
                return ticker;
            }
        }
    }
}
