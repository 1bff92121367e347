/*
 * Imports XML account statements, producing one Statement per file picked in a multi-select
 * dialog. ParseFile deserialises each file into XmlStatement and walks its transactions in reverse
 * document order. Rows with neither an open nor a close ID become deposits, withdrawals or other
 * cash entries. Rows with both IDs become an open/close trade pair through ParseTransaction.
 * Financing rows with only one ID become interest entries. Rows without a close ID are indexed by
 * open ID beforehand, so ParseTransaction can find the commissions and dates for each leg.
 * Initialize must run first, because its stored context supplies the instrument database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using PriraTor.Plugin;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Utils;

using PriraTor.Common;
using PriraTor.Common.Feedback;
using System.Windows.Forms;
using ImportContext = PriraTor.Plugin.Import.ImportContext;

namespace ExcelBasedImporters.NanoTrader
{
    public class NanoTraderImporter : IImportPlugin
    {
        /// <summary>
        /// Strips a three-character prefix and the whitespace after it from Details; for example,
        /// "abc XYZ" gives ticker "XYZ". When it does not match, the whole Details text is used as
        /// the ticker.
        /// </summary>
        private Regex _TickerPattern = new Regex(@"\w{3}\s+(?<ticker>.*)");
        /// <summary>
        /// Three word characters, a slash and three more, such as EUR/USD, mark a currency pair;
        /// any other ticker is treated as a CFD.
        /// </summary>
        private Regex _ForexPattern = new Regex(@"\w{3}/(?<currency>\w{3})");
        /// <summary>
        /// Extracts the ticker from financing rows shaped as prefix, ticker, then the word
        /// Finanzierung; for example, "abc XYZ Finanzierung" gives "XYZ".
        /// </summary>
        private Regex _FinancePattern = new Regex(@"\w{3}\s+(?<ticker>.*)\s+Finanzierung");
        private ImportContext _Context;

        /// <summary>
        /// German values of the Aktion element; they decide the signs of the opening and closing
        /// trade legs.
        /// </summary>
        private const string SELL = "Verkauf";
        private const string BUY = "Kauf";


        public bool FirstButtonEnabled
        {
            get
            {
                return true;
            }
        }

        public string FirstButtonText
        {
            get
            {
                return "WH Selfinvest XML";
            }
        }

        public bool HasSetup
        {
            get
            {
                return false;
            }
        }

        public string ID
        {
            get
            {
                return "WH_SELF_XML"; 
            }
        }

        public bool SecondButtonEnabled
        {
            get
            {
                return false;
            }
        }

        public string SecondButtonText
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string ShortDescription
        {
            get
            {
                return "WH SelfInvest NanoTrader XML";
            }
        }

        public bool ThirdButtonEnabled
        {
            get
            {
                return false;
            }
        }

        public string ThirdButtonText
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        bool IImportPlugin.Hidden
        {
            get
            {
                return false;
            }
        }

        public void Destruct()
        {
            
        }

        /// <summary>
        /// The context is kept for the database lookups in ParseTransaction, so this must run
        /// before DoImport.
        /// </summary>
        public void Initialize(ImportContext services)
        {
            _Context = services;
        }

        public void ShowSetup()
        {
            throw new NotImplementedException();
        }

        public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            List<Statement> statements = new List<Statement>();

            string[] fileNames = null;

            // The file dialog is shown on the UI thread. If it is cancelled, fileNames stays null
            // and an empty list is returned.
            services.FeedbackService.MarshallToUIThread(() =>
            {
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Multiselect = true;
                    openFileDialog.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";

                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        fileNames = openFileDialog.FileNames;
                    }
                }
            });

            if (fileNames != null)
            {
                foreach (string fileName in fileNames)
                {
                    statements.Add(this.ParseFile(fileName));
                }
            }
            return statements;
        }

        private Statement ParseFile(string fileName)
        {
            // Every cash transaction from this file is booked under the same login number, 1.
            int accountLoginNo = 1;
            Statement statement = new Statement();

            XmlSerializer serializer = new XmlSerializer(typeof(XmlStatement));
            XmlStatement xmlStatement;

            using (StreamReader reader = new StreamReader(fileName))
            {
                xmlStatement = (XmlStatement)serializer.Deserialize(reader);
            }

            // preselect transactions that are open
            Dictionary<string, Transaction[]> openTradeTransactions = xmlStatement.Transactions
                .Where(x => string.IsNullOrWhiteSpace(x.CloseID))
                .GroupBy(x => x.OpenID)
                .ToDictionary(x => x.Key, x => x.ToArray());

            // Rows are visited in reverse document order. The lookup above holds rows without a
            // close ID, grouped by open ID. Because ParseTransaction searches it for commissions
            // and opening times, each close finds its opening data whatever the visiting order.
            foreach (ParsedTransaction parsedTransaction in xmlStatement.Transactions
                .Select(x => ParsedTransaction.Create(x))
                .Reverse())
            {
                // Neither ID means a plain cash movement. "money in" gives Deposit and "money out"
                // gives Withdrawal; the later check wins if both appear, and anything else stays
                // Other. Rows without a PnL amount are not booked.
                if (string.IsNullOrWhiteSpace(parsedTransaction.CloseID) && string.IsNullOrWhiteSpace(parsedTransaction.OpenID))
                {
                    CashTransactionType type = CashTransactionType.Other; // invalid result

                    if (parsedTransaction.Details.Contains("money in"))
                    {
                        if (parsedTransaction.PnL.HasValue)
                        {
                            type = CashTransactionType.Deposit;
                        }
                    }

                    if (parsedTransaction.Details.Contains("money out"))
                    {
                        if (parsedTransaction.PnL.HasValue)
                        {
                            type = CashTransactionType.Withdrawal;
                        }
                    }

                    if (parsedTransaction.PnL.HasValue)
                    {
                        Statement.CashTransaction transaction = new Statement.CashTransaction(
                            parsedTransaction.Date, parsedTransaction.PnL.Value, type, parsedTransaction.Details, parsedTransaction.AccountCcy, accountLoginNo);

                        statement.Add(transaction);
                    }
                }
                else if (!string.IsNullOrWhiteSpace(parsedTransaction.CloseID) && !string.IsNullOrWhiteSpace(parsedTransaction.OpenID))
                {
                    ParseTransaction(statement, parsedTransaction, openTradeTransactions);
                }
                else
                {
                    // Exactly one ID: only financing rows with a PnL amount are booked, as
                    // interest. Other single-ID rows, such as commission rows, are skipped here
                    // and read through the lookup instead.
                    if (parsedTransaction.Details.Contains("Finanzierung"))
                    {

                        if (parsedTransaction.PnL.HasValue)
                        {
                            CashTransactionType type = CashTransactionType.Interest;
                            string ccy = parsedTransaction.AccountCcy;
                            decimal convertRate = decimal.One;
                            decimal pnl = parsedTransaction.PnL.Value;

                            // The trade currency and its rate replace the account currency only
                            // when both are present; otherwise the amount stays in the account
                            // currency with rate 1.
                            if (string.IsNullOrWhiteSpace(parsedTransaction.TradeCcy) == false)
                            {
                                if (parsedTransaction.ConvertRate.HasValue)
                                {
                                    ccy = parsedTransaction.TradeCcy;
                                    convertRate = parsedTransaction.ConvertRate.Value;
                                    pnl = parsedTransaction.PnL.Value;
                                }
                            }

                            Match match = this._FinancePattern.Match(parsedTransaction.Details);

                            if (match.Success)
                            {
                                // The transaction ID has the same form as the opening trade ID
                                // built in ParseTransaction. Rows whose Details do not fit the
                                // pattern are not booked.
                                Statement.CashTransaction transaction = new Statement.CashTransaction(
                                    parsedTransaction.Date, pnl, type, parsedTransaction.Details, ccy, convertRate, false, match.Groups["ticker"].Value, parsedTransaction.Date, $"{parsedTransaction.OpenID}_O");

                                statement.Add(transaction);
                            }
                        }
                    }

                }
            }

            return statement;
        }

        private void ParseTransaction(Statement statement, ParsedTransaction parsedTransaction, Dictionary<string, Transaction[]> openTradeTransactions)
        {
            Match m = this._TickerPattern.Match(parsedTransaction.Details);
            string ticker = m.Success ? m.Groups["ticker"].Value : parsedTransaction.Details;

            // Quantity is read without a HasValue check, so a closing row must carry it.
            decimal quantity = parsedTransaction.Quantity.Value;
            decimal openQuantity = quantity;

            // The close leg is negative for Verkauf and positive otherwise. The open leg gets the
            // opposite sign below, so a sell closing 5 pairs with an open of +5.
            if (parsedTransaction.Action == SELL)
            {
                quantity = quantity * (-1);
            }

            DateTime openTradeDateTime = parsedTransaction.Date;
            decimal openTradeCommission = 0;
            decimal closeTradeCommission = 0;
            // Without a commission row, the opening time is set 10 seconds before the close so
            // that the open leg is dated first.
            DateTime fakeDate = openTradeDateTime.AddSeconds(-10);
            bool openQuantityFromCommission = false;

            if (openTradeTransactions.TryGetValue(parsedTransaction.OpenID, out Transaction[] openTrades) && openTrades.Count() > 0)
            {
                // Among rows sharing this open ID, the first whose Details mention commission (in
                // any case) supplies the opening commission, the position size at opening and the
                // real opening time.
                Transaction openTradeTransaction = openTrades.Where(x => x.Details.ToLower().Contains("commission")).FirstOrDefault();

                if (openTradeTransaction != null)
                {
                    ParsedTransaction openTradeParse = ParsedTransaction.Create(openTradeTransaction);

                    // The commission row's RemainingQuantity replaces the row quantity as the open
                    // size only when it, this row's Quantity and the commission amount are all
                    // present; the date is taken in either case.
                    if (openTradeParse.PnL.HasValue && parsedTransaction.Quantity.HasValue && openTradeParse.RemainingQuantity.HasValue)
                    {
                        openTradeCommission = openTradeParse.PnL.Value;
                        openQuantity = openTradeParse.RemainingQuantity.Value;
                        openQuantityFromCommission = true;
                    }

                    fakeDate = openTradeParse.Date;
                }
            }

            // Otherwise the open size is this row's quantity plus whatever stays open after it.
            // For example, a buy closing 3 with 2 remaining gives 5, which becomes -5 after the
            // sign flip below.
            if (!openQuantityFromCommission && parsedTransaction.RemainingQuantity.HasValue)
            {
                openQuantity = openQuantity + parsedTransaction.RemainingQuantity.Value;
            }

            if (parsedTransaction.Action == BUY)
            {
                openQuantity = openQuantity * (-1);
            }

            // The close commission comes from the first row whose open ID equals this row's close
            // ID.
            if (openTradeTransactions.TryGetValue(parsedTransaction.CloseID, out Transaction[] closeTrades) && closeTrades.Count() > 0)
            {
                ParsedTransaction closeTradeParse = ParsedTransaction.Create(closeTrades.First());

                if (closeTradeParse.PnL.HasValue)
                {
                    closeTradeCommission = closeTradeParse.PnL.Value;
                }
            }

            string ccy = parsedTransaction.AccountCcy;
            decimal convertRate = decimal.One;

            if (string.IsNullOrWhiteSpace(parsedTransaction.TradeCcy) == false)
            {
                if (parsedTransaction.ConvertRate.HasValue)
                {
                    ccy = parsedTransaction.TradeCcy;
                    convertRate = parsedTransaction.ConvertRate.Value;
                }
            }

            InstrumentType type = InstrumentType.CFD;
            if (this._ForexPattern.Match(ticker).Success)
            {
                type = InstrumentType.Currency;
            }

            // When the derived multiplier is not a whole number, an existing instrument with the
            // same ticker, currency and type is reused if exactly one exists; otherwise
            // EnsureInstrument is called with the derived multiplier.
            decimal multiplier = this.CalculateMultiplier(parsedTransaction);
            IHistoricalInstrument instrument = null;

            if (multiplier % 1 != 0)
            {
                IHistoricalInstrument[] similarInstruments = this._Context.DatabaseService.GetInstrumentsWithoutMultiplier(ticker, ccy, type);

                if (similarInstruments.Count() == 1)
                {
                    instrument = similarInstruments.First();
                }
            }

            if (instrument == null)
            {
                instrument = this._Context.DatabaseService.EnsureInstrument(ticker, ticker, ccy, type, OptionType.NA, null, multiplier, 0, string.Empty, string.Empty);
            }

            // OpenPrice and ClosePrice are read without checks, so a closing row needs both. Both
            // legs then receive the row's conversion rate.
            Statement.Trade openTrade = new Statement.Trade(instrument, fakeDate, openQuantity, parsedTransaction.OpenPrice.Value, openTradeCommission, string.Empty, $"{parsedTransaction.OpenID}_O");
            Statement.Trade closeTrade = new Statement.Trade(instrument, openTradeDateTime, quantity, parsedTransaction.ClosePrice.Value, closeTradeCommission, string.Empty, $"{parsedTransaction.CloseID}_C");

            openTrade.ConversionRate = convertRate;
            closeTrade.ConversionRate = convertRate;

            // Partial closes of one position share an open ID and therefore one "_O" transaction
            // ID. Only the first close adds the opening trade, while every close trade is added.
            if (!statement.Trades.Where(x => x.TransactionID == openTrade.TransactionID).Any())
            {
                statement.Add(openTrade);
            }
            statement.Add(closeTrade);
        }

        /// <summary>
        /// Derives the contract size as |PnL| / (|close - open| * quantity), rounded to two places,
        /// using TradeProfitLoss in place of PnL when present. For example, open 100, close 102,
        /// quantity 5 and profit 100 give 100 / (2 * 5) = 10. It returns 1 when a price or PnL is
        /// missing, or when the price move, quantity or profit is zero.
        /// </summary>
        private decimal CalculateMultiplier(ParsedTransaction transaction)
        {
            if (transaction.ClosePrice.HasValue)
            {
                if (transaction.OpenPrice.HasValue)
                {
                    if (transaction.PnL.HasValue)
                    {
                        decimal pnl = transaction.PnL.Value;

                        if (transaction.TradeProfitLoss.HasValue)
                        {
                            pnl = transaction.TradeProfitLoss.Value;
                        }

                        decimal delta = Math.Abs(transaction.ClosePrice.Value - transaction.OpenPrice.Value);

                        if (delta != 0)
                        {
                            if (transaction.Quantity.Value != 0 && pnl != 0)
                            {
                                return Math.Round(Math.Abs(pnl) / (delta * transaction.Quantity.Value), 2);
                            }
                        }
                    }
                }
            }

            return 1;
        }
    }
}
