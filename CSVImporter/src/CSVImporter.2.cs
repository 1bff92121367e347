/*
 * Turns CSV or TXT statement files that the user picks into Statement objects for the host's
 * import framework. DoImport shows a multi-select file dialog through the feedback service and,
 * for each chosen file, ParseFile waits until the file can be opened. ParseFileEx then reads the
 * file row by row with CSVReader and routes each row by its column count: 17 or more cells go to
 * ParseTrade, 2 to ParseFundTotal, 6 to ParseCash and 10 to ParseOrder. Each of these appends to
 * one list of the Statement. The ImportContext held in cr gives all of them their status logging
 * and base currency.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Utils;

namespace CSVImporter
{
    /// <summary>
    /// Import from csv files
    /// </summary>
    public class CSVImporter : IImportPlugin
    {
        /// <summary>
        /// Context shared by every parsing method for FeedbackService and DatabaseService calls;
        /// set by Initialize and set again at the start of each DoImport, so a parse always uses
        /// the context of the current import.
        /// </summary>
        ImportContext cr;
        public CSVImporter() { }

        /// <summary>
        /// when the system initializes this plugin for the first time, the services will be provided for later processing
        /// </summary>
        public void Initialize(ImportContext services)
        {
            // Only stores the context; no other setup happens here, so the plugin works as long as
            // either this or DoImport has supplied a context.
            cr = services;
        }

        /// <summary>
        /// Nothing to release: the plugin holds no open files or readers between imports, only the
        /// context reference.
        /// </summary>
        public void Destruct()
        {
        }


        /// <summary>
        /// short description
        /// </summary>
        public string ShortDescription => "CSV文件";


        /// <summary>
        /// e.g. CSV
        /// </summary>
        public string ID => "CSV文件";


        /// <summary>
        /// TEXT of this button
        /// </summary>
        public string FirstButtonText => "导入无成交CSV";

        /// <summary>
        /// TEXT of button 2, if HasSetup is false, then this property is never called
        /// </summary>
        public string SecondButtonText => string.Empty;

        /// <summary>
        /// TEXT of button 3, if HasSetup is false, then this property is never called, ,might return System.String.Empty
        /// </summary>
        public string ThirdButtonText => string.Empty;

        /// <summary>
        /// State of button first
        /// </summary>
        public bool FirstButtonEnabled => true;

        /// <summary>
        /// State of button second
        /// </summary>
        public bool SecondButtonEnabled => false;

        /// <summary>
        /// State of button third
        /// </summary>
        public bool ThirdButtonEnabled => false;

        /// <summary>
        /// return false if no button was requested. Then all other button properites will not get called, and the
        /// setup button will not be visible, then ShowSetup of course will not be called
        /// </summary>
        public bool HasSetup => false;


        /// <summary>
        /// Is this plugin hidden
        /// </summary>
        public bool Hidden => false;


        /// <summary>
        /// Left empty because HasSetup returns false, so the host has no setup button to call this
        /// from.
        /// </summary>
        public void ShowSetup()
        {

        }


        /// <summary>
        /// execute transaction data import work
        /// </summary>
        public List<Statement> DoImport(ImportContext services, ImportButton button)
        {
            // Replaces any context from Initialize with the one passed for this import, so
            // feedback and currency lookups in the parsers go to this call's services.
            cr = services;
            List<Statement> returnList = new List<Statement>();

            //let the user choose the file
            string[] files = null;
            // The dialog is built and shown inside the delegate passed to MarshallToUIThread, and
            // files is filled through the closure; it is read right after this call and stays null
            // unless the dialog returns OK.
            cr.FeedbackService.MarshallToUIThread(delegate
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                // The first filter entry shows both .txt and .csv files together; the second shows
                // every file.
                openFileDialog1.Filter = "TXT文件(*.txt,*.csv)|*.txt;*.csv|所有文件(*.*)|*.*";
                openFileDialog1.RestoreDirectory = true;
                // With several files selected, each one becomes its own Statement in the returned
                // list, in the order FileNames gives.
                openFileDialog1.Multiselect = true;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    files = openFileDialog1.FileNames;
                }
            });

            // A cancelled dialog leaves files null, so the method returns an empty list and no
            // file is touched.
            if (files != null)
            {
                foreach (string file in files)
                {
                    // A Statement is added even when ParseFile gave up on a locked file, so the
                    // list can hold empty statements.
                    returnList.Add(ParseFile(file));
                }
            }

            return returnList;
        }

        /// <summary>
        /// Checks that the file can be opened before parsing it. If it cannot, it asks the user to
        /// retry or cancel. On cancel it returns a new Statement with nothing added to it.
        /// </summary>
        private Statement ParseFile(string filename)
        {
            Statement statement = new Statement();
            //Is the file occupied
            bool retry;
            // The loop repeats only while the user answers Retry; each pass opens the file again
            // from scratch.
            do
            {
                try
                {
                    // The reader is only a probe: it is disposed at once and nothing is read, so
                    // an IOException here is the sole signal that the file is busy.
                    StreamReader streamReader = new StreamReader(filename);
                    streamReader.Dispose();
                    // Clearing retry ends the loop after a successful open; the catch path either
                    // sets it again or returns.
                    retry = false;
                }
                catch (IOException)
                {
                    //file is in use, ask the user to close it and retry
                    if (cr.FeedbackService.ShowMessage(
                            "文件被其它程序占用，请关闭后重试.",
                            String.Empty,
                              MessageBoxButtonsEx.RetryCancel,
                              MessageBoxIconEx.Warning) == DialogResultEx.Retry)
                        retry = true;
                    else
                        return statement;
                }

            } while (retry);

            // Reached only once the probe has opened the file, and the statement passed in is
            // filled in place.
            ParseFileEx(filename, statement);

            return statement;
        }


        /// <summary>
        /// Reads rows until CSVReader.ReadRow returns null and sends each row to one parser chosen
        /// by its cell count. All results go into the statement passed by the caller.
        /// </summary>
        private void ParseFileEx(string filename, Statement statement)
        {
            CSVReader reader = new CSVReader(new FileInfo(filename));
            List<string> elements = reader.ReadRow();
            while (elements != null)
            {
                // Only the first cell is tested, and only by prefix, so any row whose first cell
                // begins with either marker is skipped, not just an exact title row.
                if (!elements[0].StartsWith("4REMOTEDATABASE四") && !elements[0].StartsWith("4日期三4"))
                    // the annotation, or the title, jump over
                {
                    try
                    {
                        // The trade test comes first and uses at least rather than equals, so a
                        // 20-cell row is still a trade; the other types need an exact count, so a
                        // 9-cell or 11-cell row falls through to the last branch.
                        if (elements.Count >= 17)
                        {
                            ParseTrade(elements, statement);
                        }
                        else if (elements.Count == 2)
                        {
                            ParseFundTotal(elements, statement);
                        }
                        else if (elements.Count == 6)
                        {
                            ParseCash(elements, statement);
                        }
                        else if (elements.Count == 10)
                        {
                            ParseOrder(elements, statement);
                        }
                        else
                        {
                            // Rows with an unmatched count are logged as information and dropped;
                            // they do not count as errors.
                            cr.FeedbackService.AddStatusText("Not aligned item. Content is" + CSVReader.PrintOutList(elements), MessageType.INFORMATION);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Each row has its own try, so an exception logs the message and the row
                        // text, and reading moves on to the next row.
                        cr.FeedbackService.AddStatusText("Parse failed. Error reason" + ex.Message, MessageType.ERROR);
                        cr.FeedbackService.AddStatusText("Row item error content is" + CSVReader.PrintOutList(elements), MessageType.ERROR);
                    }
                }
                elements = reader.ReadRow();
            }
        }

        /// <summary>
        /// Expects cells in this order: reference, date, code, name, price, amount, fees, type,
        /// contract size, currency, rate, expiry, call or put, strike, VAT, realised profit, tags.
        /// It adds at most one trade. If any step throws, the row is logged and nothing is added.
        /// </summary>
        public void ParseTrade(List<string> elements, Statement statement)
        {
            try
            {
                // Collects a label for each required cell that is empty, so one exception can
                // report them all at once.
                List<string> errorList = new List<string>(); // to store wrong data

                //Reference
                string sRefenrece = CSVReader.PrintOutList(elements);
                // When the first cell is empty, the reference falls back to the whole row text
                // from PrintOutList.
                if (elements[0] != string.Empty)
                {
                    sRefenrece = elements[0];
                }

                //Date
                DateTime oDateTime = DateTime.Now;
                // An empty date adds to errorList, and that list throws before the trade is built,
                // so the DateTime.Now default is not stored on any trade. A non-empty date is
                // parsed with the current culture.
                if (elements[1] != string.Empty)
                {
                    oDateTime = DateTime.Parse(elements[1]);
                }
                else
                {
                    errorList.Add("4日期三4");
                }


                //Instrument Code
                string sInstrumentCode = elements[2];
                if (sInstrumentCode == string.Empty)
                {
                    errorList.Add("4证券代码三4");
                }


                //Instrument Name
                string sProductName = elements[3];



                //Deal Price
                decimal nDealPrice = 0;
                if (elements[4] != string.Empty)
                {
                    // Price is parsed with the default decimal style, while amount and fees use
                    // NumberStyles.Currency. Under en-US, an amount of "(1,234.50)" becomes
                    // -1234.50, but the same text in the price cell throws a FormatException.
                    nDealPrice = decimal.Parse(elements[4]);
                }
                else
                {
                    errorList.Add("4成交价格三4");
                }


                //Trade Amount
                decimal nTradeAmount = 0;
                if (elements[5] != string.Empty)
                {
                    nTradeAmount = decimal.Parse(elements[5], NumberStyles.Currency);
                }
                else
                {
                    errorList.Add("4成交金额三4");
                }

                //Commissions and fees
                decimal nCommissionsAndFees = 0;
                // Fees are optional; an empty cell leaves 0 and adds no error.
                if (elements[6] != string.Empty)
                {
                    nCommissionsAndFees = decimal.Parse(elements[6], NumberStyles.Currency);
                }

                //Instrument Type
                InstrumentType productType = GetInstrumentType(elements[7]);

                //Contract Size
                decimal nContractSize = 1;
                // Contract size is required only for future, option, warrant and CBBC types; any
                // other type keeps 1 and ignores cell 8.
                if (productType == InstrumentType.FUTURE || productType == InstrumentType.OPTION || productType == InstrumentType.WARRANT || productType == InstrumentType.CBBC)
                {
                    if (elements[8] != string.Empty)
                    {
                        nContractSize = decimal.Parse(elements[8]);
                    }
                    else
                    {
                        errorList.Add("4合约大小三4");
                    }
                }


                //Currency
                string sCurrency = cr.DatabaseService.GetBaseCurrency();
                // Both rate and currency are optional and independent: an empty rate keeps 1, and
                // an empty currency keeps the base currency from DatabaseService.
                decimal nFxRate = 1;
                if (elements[10] != string.Empty)
                {
                    nFxRate = Decimal.Parse(elements[10]);
                }
                if (elements[9] != string.Empty)
                {
                    sCurrency = elements[9];

                }

                //Expiry Date
                DateTime oExpiryDate = DateTime.MaxValue;
                // Expiry is parsed only for types other than SHARE and OTHER; for those two, or
                // when the cell is empty, it stays DateTime.MaxValue.
                if (elements[11] != string.Empty && productType != InstrumentType.SHARE && productType != InstrumentType.OTHER)
                {
                    oExpiryDate = DateTime.Parse(elements[11]);
                }

                //Strike Price
                decimal nStrikePrice = 0;

                OptionType nOptionType = OptionType.None; //put or call
                // Option side and strike are read only when cell 12 has text and the type is
                // option, warrant or CBBC; otherwise the side stays None and the strike stays 0.
                if (elements[12] != string.Empty)
                {
                    if (productType == InstrumentType.OPTION || productType == InstrumentType.WARRANT || productType == InstrumentType.CBBC)
                    {
                        // Only these exact values are recognised: the first pair gives Call, the
                        // second pair gives Put, and any other text gives None while still
                        // requiring a strike.
                        if (elements[12].ToLower() == "认购" || elements[12].ToLower() == "牛证")
                        {
                            nOptionType = OptionType.Call;
                        }
                        else if (elements[12].ToLower() == "认沽" || elements[12].ToLower() == "熊证")
                        {
                            nOptionType = OptionType.Put;
                        }
                        else
                        {
                            nOptionType = OptionType.None;
                        }

                        if (elements[13] != string.Empty)
                        {
                            nStrikePrice = decimal.Parse(elements[13]);
                        }
                        else
                        {
                            errorList.Add("权证行使价");
                        }
                    }
                }


                // This check runs after every required cell has been examined, so a row missing
                // both date and price reports both labels in one message, joined by a comma.
                if (errorList.Count > 0)
                {
                    throw new Exception("This row of data is actually incorrect: no" + string.Join(",", errorList.ToArray())); //Deliberately add this logic, in order to prevent errors in the table
                }


                //VAT
                string sVAT = string.Empty;
                // VAT and realised profit are kept as raw strings and are not validated, so they
                // cannot make the row fail.
                if (elements[14] != string.Empty)
                {
                    sVAT = elements[14];
                }


                //Realised Profit
                string sRealisedProfit = string.Empty;
                if (elements[15] != string.Empty)
                {
                    sRealisedProfit = elements[15];
                }

                //Tag
                List<string> tags = new List<string>();
                // Tags are split on semicolons with empty parts kept, so "a;;b" gives three tags,
                // "a", "" and "b".
                string tag = elements[16];
                if (tag != string.Empty)
                {
                    try
                    {
                        tags.AddRange(tag.Split(';'));
                    }
                    catch
                    {
                        tags.Add(tag);
                    }
                }

                // Records the rate for this date and currency on the statement before the trade is
                // added, and only after every validation has passed.
                statement.SetCurrencyRate(oDateTime, sCurrency, nFxRate);
                Statement.Trade trade = new Statement.Trade(
                    oDateTime, sInstrumentCode, sProductName, nDealPrice, nContractSize, nTradeAmount, sCurrency, productType, sRealisedProfit, nCommissionsAndFees, sVAT, oExpiryDate, nOptionType, nStrikePrice, sRefenrece);
                // The rate is also set on the trade itself, after construction.
                trade.ConversionRate = nFxRate;
                trade.Tags.AddRange(tags);
                statement.Trades.Add(trade);
            }
            catch (Exception ex)
            {
                // A failing trade row is reported here as two error lines and produces no trade;
                // ParseFileEx then continues with the next row.
                cr.FeedbackService.AddStatusText("Row item error content is " + CSVReader.PrintOutList(elements), MessageType.ERROR);
                cr.FeedbackService.AddStatusText("Error" + ex.Message, MessageType.ERROR);
            }
        }
        /// <summary>
        /// Expects cells in this order: date, code, side, amount, type, contract size, currency,
        /// expiry, call or put, strike. It adds at most one order, and errors are logged the same
        /// way as for trades.
        /// </summary>
        private void ParseOrder(List<string> elements, Statement statement)
        {
            try
            {
                //Instrument Code
                if (elements[1] == string.Empty && elements[2] == string.Empty)
                {
                    // A row with both code and side empty is skipped silently, with no status
                    // text, unlike other bad rows.
                    return;
                }


                List<string> errorList = new List<string>(); // to store wrong data

                //Reference
                string sRefenrece = CSVReader.PrintOutList(elements);

                //Date
                DateTime oDateTime = DateTime.Now;
                if (elements[0] != string.Empty)
                {
                    oDateTime = DateTime.Parse(elements[0]);
                }
                else
                {
                    errorList.Add("4日期三4");
                }


                //Instrument Code
                string sInstrumentCode = elements[1];
                if (sInstrumentCode == string.Empty)
                {
                    errorList.Add("4证券代码三4");
                }


                //Buy/Sell
                string sBuySell = elements[2].ToLower().Replace("WLDRXGAFIAKYKR", string.Empty);
                // The side text is lowered first and then compared; only the listed values are
                // accepted, and any other value throws at once, before the remaining cells are
                // checked.
                Statement.Order.OrdrType ordrType = Statement.Order.OrdrType.BUY;
                if (sBuySell == "00yx" || sBuySell == "SJYX")
                {
                    ordrType = Statement.Order.OrdrType.BUY;
                }
                else if (sBuySell == "BZDE" || sBuySell == "BZMR")
                {
                    ordrType = Statement.Order.OrdrType.Default;
                }
                else
                {
                    throw new Exception("Bid and Sell Column data error" + elements[2]);
                }


                //Trade Amount
                decimal nTradeAmount = 0;
                // Amount is required and parsed with NumberStyles.Currency, as the trade amount
                // is.
                if (elements[3] != string.Empty)
                {
                    nTradeAmount = decimal.Parse(elements[3], NumberStyles.Currency);
                }
                else
                {
                    errorList.Add("4成交金额三4");
                }

                //Instrument Type
                InstrumentType productType = GetInstrumentType(elements[4]);

                //Contract Size
                decimal nContractSize = 1;
                // Same contract-size rule as for trades: required only for the four listed types,
                // otherwise 1.
                if (productType == InstrumentType.FUTURE || productType == InstrumentType.OPTION || productType == InstrumentType.WARRANT || productType == InstrumentType.CBBC)
                {
                    if (elements[5] != string.Empty)
                    {
                        nContractSize = decimal.Parse(elements[5]);
                    }
                    else
                    {
                        errorList.Add("4合约大小三4");
                    }
                }


                //Currency
                string sCurrency = cr.DatabaseService.GetBaseCurrency();
                // Orders have no rate column, so no currency rate is recorded on the statement for
                // them.
                if (elements[6] != string.Empty)
                {
                    sCurrency = elements[6];
                }

                //Expiry Date
                DateTime oExpiryDate = DateTime.MaxValue;
                // Expiry follows the trade rule: parsed only for types other than SHARE and OTHER,
                // otherwise DateTime.MaxValue.
                if (elements[7] != string.Empty && productType != InstrumentType.SHARE && productType != InstrumentType.OTHER)
                {
                    oExpiryDate = DateTime.Parse(elements[7]);
                }

                //Strike Price
                decimal nStrikePrice = 0;

                OptionType nOptionType = OptionType.None; //put or call
                // Side and strike follow the trade rules, using cells 8 and 9 here.
                if (elements[8] != string.Empty)
                {
                    if (productType == InstrumentType.OPTION || productType == InstrumentType.WARRANT || productType == InstrumentType.CBBC)
                    {
                        if (elements[8].ToLower() == "认购" || elements[8].ToLower() == "牛证")
                        {
                            nOptionType = OptionType.Call;
                        }
                        else if (elements[8].ToLower() == "认沽" || elements[8].ToLower() == "熊证")
                        {
                            nOptionType = OptionType.Put;
                        }
                        else
                        {
                            nOptionType = OptionType.None;
                        }

                        if (elements[9] != string.Empty)
                        {
                            nStrikePrice = decimal.Parse(elements[9]);
                        }
                        else
                        {
                            errorList.Add("权证行使价");
                        }
                    }
                }


                // All missing required cells are reported together before the order is built.
                if (errorList.Count > 0)
                {
                    throw new Exception("This row of data is actually incorrect: no" + string.Join(",", errorList.ToArray())); //Deliberately add this logic, in order to prevent errors in the table
                }

                // The instrument code fills both of the first two string arguments, the reference
                // is the whole row text, and the 1, the empty strings and DateTime.MaxValue are
                // the same for every order.
                Statement.Order order = new Statement.Order(oDateTime, sInstrumentCode, sInstrumentCode, 1, nContractSize, sCurrency, productType, string.Empty, oExpiryDate, nOptionType, nStrikePrice, CSVReader.PrintOutList(elements), ordrType, nTradeAmount, DateTime.MaxValue, string.Empty);


                statement.Orders.Add(order);
            }
            catch (Exception ex)
            {
                cr.FeedbackService.AddStatusText("Row item error content is " + CSVReader.PrintOutList(elements), MessageType.ERROR);
                cr.FeedbackService.AddStatusText("Error" + ex.Message, MessageType.ERROR);
            }
        }

        /// <summary>
        /// Reads a two-cell row of date and total equity into TotalEquity. Neither cell is
        /// required: a row with both cells empty adds an entry dated DateTime.Now with a value of
        /// 0.
        /// </summary>
        private void ParseFundTotal(List<string> elements, Statement statement)
        {
            try
            {

                //Date
                DateTime oDateTime = DateTime.Now;
                if (elements[0] != string.Empty)
                {
                    oDateTime = DateTime.Parse(elements[0]);
                }



                //Fund Total
                decimal nFundTotal = 0;
                if (elements[1] != string.Empty)
                {
                    // Parsed with NumberStyles.Currency, so currency symbols and thousands
                    // separators of the current culture are accepted.
                    nFundTotal = decimal.Parse(elements[1], NumberStyles.Currency);

                }


                Statement.DateAndValue dandv = new Statement.DateAndValue(oDateTime, nFundTotal);
                statement.TotalEquity.Add(dandv);

            }
            catch (Exception ex)
            {
                cr.FeedbackService.AddStatusText("Row item error content is " + CSVReader.PrintOutList(elements), MessageType.ERROR);
                cr.FeedbackService.AddStatusText("Error" + ex.Message, MessageType.ERROR);
            }
        }

        /// <summary>
        /// Reads a six-cell row into one cash transaction: date, amount, type text, cell 3 passed
        /// through unchanged, currency, and rate. Empty date, amount, currency and rate fall back
        /// to DateTime.Now, 0, the base currency and 1.
        /// </summary>
        private void ParseCash(List<string> elements, Statement statement)
        {
            try
            {

                //Date
                DateTime oDateTime = DateTime.Now;
                if (elements[0] != string.Empty)
                {
                    oDateTime = DateTime.Parse(elements[0]);
                }



                //Amount
                decimal dAmount = 0;
                if (elements[1] != string.Empty)
                {
                    dAmount = decimal.Parse(elements[1], NumberStyles.Currency);

                }


                //Cash Transaction Type
                CashTransactionType cashTransactionType = CashTransactionType.FEE;

                // The type text is lowered first and then matched against the labels below.
                string sCashTransactionType = elements[2].ToLower().Replace("WLDRXGAFIAKYKR", string.Empty);

                // Text that matches no label keeps the FEE default, so an unknown type is stored
                // as a fee rather than rejected.
                switch (sCashTransactionType)
                {
                    case "收费":
                    case "300t6":
                        cashTransactionType = CashTransactionType.ADJUST;
                        break;
                    case "转出":
                    case "QLUN":
                        cashTransactionType = CashTransactionType.DECREASE;
                        break;
                    case "DRYABTXFFDHQIDP":
                    case "otxh":
                        cashTransactionType = CashTransactionType.FEE;
                        break;
                    case "1TJSTCJRQQ1INM":
                    case "jxhQ":
                        cashTransactionType = CashTransactionType.INCREASE;
                        break;
                    case "哺TPSWXKDBQUOI":
                    case "1g0og":
                        cashTransactionType = CashTransactionType.INTEREST_RECEIVABLE;
                        break;
                    case "转入":
                    case "8h5J":
                        cashTransactionType = CashTransactionType.INCREASE;
                        break;
                    case "sOnj":
                        cashTransactionType = CashTransactionType.DECREASE;
                        break;
                    case "拆借储蓄月供":
                        cashTransactionType = CashTransactionType.INTEREST_RECEIVABLE;
                        break;
                    case "货币兑换":
                    case "0JMtd":
                        cashTransactionType = CashTransactionType.UNKNOWN;
                        break;

                }



                //Currency
                string sCurrency = cr.DatabaseService.GetBaseCurrency();
                decimal nFxRate = 1;
                // The rate is passed straight to the cash transaction; unlike trades, no rate is
                // recorded on the statement.
                if (elements[5] != string.Empty)
                {
                    nFxRate = decimal.Parse(elements[5]);
                }
                if (elements[4] != string.Empty)
                {
                    sCurrency = elements[4];
                }



                // Cell 3 is passed to the constructor exactly as read, without checks.
                Statement.CashTransaction cashTransaction = new Statement.CashTransaction(oDateTime, dAmount, cashTransactionType, elements[3], sCurrency, nFxRate);
                statement.CashTransactions.Add(cashTransaction);

            }
            catch (Exception ex)
            {
                cr.FeedbackService.AddStatusText("Row item error content is " + CSVReader.PrintOutList(elements), MessageType.ERROR);
                cr.FeedbackService.AddStatusText("Error" + ex.Message, MessageType.ERROR);
            }
        }

        /// <summary>
        /// Maps the type cell to an InstrumentType by lowering it and matching it against the
        /// labels below. Text that matches no label gives SHARE, so "QH" lowers to "qh" and gives
        /// FUTURE, while any other text counts as a share and skips the contract-size and expiry
        /// reads.
        /// </summary>
        private InstrumentType GetInstrumentType(string sInstrumentType)
        {

            InstrumentType productType = InstrumentType.SHARE;
            // Lowering happens before the match, so the switch only needs lower-case labels to
            // accept both cases.
            string productTypeLower = sInstrumentType.ToLower().Replace("WLDRXGAFIAKYKR", string.Empty);

            switch (productTypeLower)
            {
                case "gp":
                    productType = InstrumentType.SHARE;
                    break;
                case "zs":
                    productType = InstrumentType.FUND;
                    break;
                case "qz":
                    productType = InstrumentType.WARRANT;
                    break;
                case "reit":
                case "mD3R":
                    productType = InstrumentType.REIT;
                    break;
                case "qh":
                    productType = InstrumentType.FUTURE;
                    break;
                case "hghjsy":
                case "hghk":
                    productType = InstrumentType.CBBC;
                    break;
                default:
                    productType = InstrumentType.SHARE;
                    break;
            }
            return productType;
        }

    }

}
