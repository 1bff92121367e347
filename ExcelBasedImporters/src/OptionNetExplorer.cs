/*
 * Reads an Option Net Explorer CSV export in which account marker rows, position rows and option
 * leg rows are interleaved, and turns it into statements of complex positions and their option
 * trades. IsHeader finds the header row by its trade ID and trade name cells, and ColumnsAreOK
 * accepts any table. ProcessDataTable walks the rows in order and keeps the current statement and
 * the current complex position as state. A non-blank first column starts a new statement, a row
 * whose trade-type cell holds no date starts a new complex position, and any other row is parsed
 * as one option leg of the latest position. Legs that do not match the option pattern, or that
 * throw, are reported as warnings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class OptionNetExplorer : ExcelImporterBaseClass
    {
        /// <summary>
        /// The underlying is matched lazily up to the first space. Then comes greedy text ending in
        /// two digits, a space, a strike with optional decimals, a space, and Call or Put. For
        /// example, "XYZ AB 12 105.5 Call" gives strike 105.5 and a call.
        /// </summary>
        Regex _OptionsPattern = new Regex(@"(?<underlying>.*?)\s(.*\d{2})\s(?<strike>\d+(\.\d+)?)\s(?<pc>Call|Put)");
        /// <summary>
        /// The pattern is not anchored, so any cell containing text such as "1/2/03" matches. It
        /// separates leg rows, which hold a date in this column, from position rows, which do not.
        /// </summary>
        Regex _TradeTypeDatePattern = new Regex(@"\d{1,2}/\d{1,2}/\d{2,4}");

        public OptionNetExplorer()
        {
            _FirstButtonText = "Option Net Explorer";
            _ShortDescription = "Option Net Explorer";
            _ID = "OPTION_NET_EXPLORER";
        }

        protected override string XLSDialogFilter => "Excel files (*.csv)|*.csv|All files (*.*)|*.*";

        /// <summary>
        /// A row counts as the header only if it has more than one cell and contains cells exactly
        /// equal to "Trade Id" and "Trade Name". This Contains is array membership, so a partial
        /// cell match does not count.
        /// </summary>
        protected override bool IsHeader(string[] row)
        {
            return ((row.Length > 1) && row.Contains(ColumnNames.TradeId) && row.Contains(ColumnNames.TradeName));
        }

        /// <summary>
        /// Accepts every table; each value is looked up per row by the TryParse helpers instead.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // Both the statement and the complex position carry over from row to row, so each leg
            // belongs to whichever position row came last before it.
            List<Statement> statements = new List<Statement>();
            Statement statement = null;
            var baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            Statement.ComplexPosition complexPosition = null;

            foreach (DataRow columns in table.Rows.Cast<DataRow>())
            {
                string row = ExcelReader.RowToString(columns);
                try
                {
                    string tradeID = string.Empty;
                    string tradeName = string.Empty;
                    string underlying = string.Empty;
                    string status = string.Empty;
                    string expiration = string.Empty;
                    string tradeType = string.Empty;
                    string openDate = string.Empty;
                    string closeDate = string.Empty;
                    string dTE = string.Empty;
                    string dIT = string.Empty;
                    string maxMargin = string.Empty;

                    bool valid = true;

                    valid = valid && TryParseString(ColumnNames.TradeName, columns, out tradeID);
                    valid = valid && TryParseString(ColumnNames.Underlying, columns, out underlying);
                    TryParseString(ColumnNames.TradeType, columns, out tradeType);

                    // The "Trade Name" value goes into tradeID. Rows where it contains "Date" are
                    // skipped before any state changes.
                    if (tradeID.Contains("Date")) continue;
                    TryParseString(ColumnNames.FirstColumn, columns, out string statementIndicator);
                    // A non-blank first column marks an account section, and that row produces
                    // nothing else. The account name and ID are set to the second colon-separated
                    // piece when there is one, so "Account:ABC" gives "ABC".
                    if (!string.IsNullOrWhiteSpace(statementIndicator))
                    {
                        statement = new Statement();
                        if (statementIndicator.Split(':').Count()>1)
                        {
                            statement.AccountName = statementIndicator.Split(':')[1];
                            statement.AccountID = statement.AccountName;
                        }
                        statements.Add(statement);
                        continue;
                    }

                    // Rows that come before any marker row go into one statement created the first
                    // time it is needed.
                    if (statement == null)
                    {
                        statement = new Statement();
                        statements.Add(statement);
                    }

                    valid = valid && TryParseString(ColumnNames.MaxMargin, columns, out maxMargin);
                    
                    // A position row's underlying comes from the "Underlying" column, its strategy
                    // from the trade-type text and its name from tradeID. Later leg rows attach to
                    // it until the next position row.
                    if (!_TradeTypeDatePattern.Match(tradeType).Success)
                    {
                            complexPosition = new Statement.ComplexPosition()
                            {
                                UnderlyingSymbol = underlying
                            };
                        statement.Add(complexPosition);
                        complexPosition.Strategy = tradeType;
                        complexPosition.Name = tradeID;
                        continue;
                    }                    
                    DateTime dtCloseDate = DateTime.MinValue;
                    DateTime dtExpiration = DateTime.MinValue;

                    // On leg rows, the "Trade Name" column is parsed with a fixed "M/d/yyyy
                    // h:mm:ss tt" format to give the trade time, and "Trade Type" is parsed as
                    // "MM/dd/yyyy" to give the expiry.
                    valid = valid && TryParseDateFormat(ColumnNames.TradeName, columns, "M/d/yyyy h:mm:ss tt", out dtCloseDate);
                    decimal dStatus = 0M;
                    // The "Status" value becomes the signed quantity. It is negated when the
                    // "Underlying" cell reads "sell" in any case, so Status 2 with "Sell" gives
                    // -2.
                    valid = valid && TryParseDecimal(ColumnNames.Status, columns, out dStatus);
                    valid = valid && TryParseString(ColumnNames.Expiration, columns, out expiration);
                    valid = valid && TryParseDateFormat(ColumnNames.TradeType, columns, "MM/dd/yyyy", out dtExpiration);
                    valid = valid && TryParseString(ColumnNames.OpenDate, columns, out openDate);
                    if (underlying.ToLower() == "sell")
                    {
                        dStatus *= -1;
                    }
                    decimal dit = 0;
                    decimal dte = 0;
                    valid = valid && TryParseDecimal(ColumnNames.DTE, columns, out dte);
                    valid = valid && TryParseDecimal(ColumnNames.DIT, columns, out dit);

                    // Joins the UTC trade time, formatted with the current culture, the option
                    // text and the quantity. The result serves both as the trade's ID and as the
                    // link recorded on the complex position.
                    string tagID = string.Format("{0}_{1}_{2}", dtCloseDate.ToUniversalTime().ToString(), openDate, dStatus.ToString());

                    //option
                        Match f = _OptionsPattern.Match(openDate);
                        // The option description comes from the "Open Date" column. A row whose
                        // text does not match the pattern is reported and adds no trade.
                        if (f.Success)
                        {
                            PriraTor.Common.OptionType optionType = PriraTor.Common.OptionType.Call;
                            if (f.Groups["pc"].Value.ToLower() == "put")
                            {
                                optionType = PriraTor.Common.OptionType.Put;
                            }

                            // Parsed with the invariant culture so strikes like "102.5" read
                            // the same in every locale.
                            decimal strike = decimal.Parse(f.Groups["strike"].Value, System.Globalization.CultureInfo.InvariantCulture);

                            // The instrument is keyed by the "Expiration" cell text and described
                            // by the option text. It is quoted in USD with multiplier 100 and the
                            // parsed strike, and its underlying is taken from the current complex
                            // position. If no position row has been seen yet, that access throws
                            // and the catch reports the row.
                            var inst = _ImportContext.DatabaseService.EnsureInstrument(expiration,
                                openDate,
                                "USD",
                                PriraTor.Common.InstrumentType.Option,
                                optionType,
                                dtExpiration,
                                100,
                                strike,
                                complexPosition.UnderlyingSymbol);

                            // The trade gets the trade time and the signed quantity, then the DTE
                            // and DIT values in the next two arguments, an empty string, and tagID
                            // as its ID.
                            Statement.Trade trade = new Statement.Trade(inst,
                            dtCloseDate,
                            dStatus,
                            dte,
                            dit,
                            "",
                            tagID);
                            statement.Add(trade);
                            // Records the same tagID on the position, tying this leg to it.
                            complexPosition.AddComponenentID(tagID);
                        }
                        else
                        {
                            _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line {0}", row), MessageType.Warning);
                        }
                }
                catch (Exception e)
                {
                    // Anything thrown in the row, including a strike that fails decimal.Parse,
                    // becomes a warning, and the next row is processed.
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", row, e.Message), MessageType.Warning);
                }
            }
            // Statements are returned in the order they were created, including those that
            // received no positions.
            return statements;
        }

        /// <summary>
        /// Header texts looked up in each row. "Column1" is the name of the first column, which
        /// holds the account marker text.
        /// </summary>
        private class ColumnNames
        {
            public const string FirstColumn = "Column1";
            public const string TradeId = "Trade Id";
            public const string TradeName = "Trade Name";
            public const string Underlying = "Underlying";
            public const string Status = "Status";
            public const string Expiration = "Expiration";
            public const string TradeType = "Trade Type";
            public const string OpenDate = "Open Date";
            public const string CloseDate = "Close Date";
            public const string DTE = "DTE";
            public const string DIT = "DIT";
            public const string MaxMargin = "Max Margin";
            public const string Commission = "Commission";
            public const string RealizedPnL = "Realized PnL";
            public const string RealizedPnLPercent = "Realized PnL%";
        }
    }
}
