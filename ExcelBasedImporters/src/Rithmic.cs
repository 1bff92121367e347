/*
 * Imports a Rithmic order report, turning filled orders from the Completed Orders table into
 * futures or stock trades in a single statement. Rows whose status is not filled are skipped and
 * sells are negated. Symbols known to FuturesContracts take the contract's multiplier, currency,
 * exchange and an expiry decoded from the month letter and year digit. They also get a conversion
 * rate when the contract currency differs from the base currency. A per-contract commission, set
 * through the setup dialog and kept in the secure container, is charged on every futures trade;
 * Initialize reads it back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class Rithmic : ExcelImporterBaseClass, IImportPlugin
    {
        #region Private Fields

        /// <summary>
        /// Compared with the lower-cased Status cell.
        /// </summary>
        private const string FILLED = "filled";
        private const string CANCELLED = "cancelled";

        /// <summary>
        /// Splits a futures symbol into underlying, one month-code letter and one year digit:
        /// "ABZ4" gives underlying AB, month Z and year 4. The greedy underlying makes the last
        /// letter-digit pair the match.
        /// </summary>
        private readonly Regex _FuturesPattern = new Regex(@"(?<underlying>.*)(?<month>[F|G|H|J|K|M|N|Q|U|V|X|Z]{1})(?<year>\d{1})");

        #endregion Private Fields

        #region Private Classes

        private class ColumnNames
        {
            #region Public Fields

            public const string Account = "Account";
            public const string Status = "Status";
            public const string BuySell = "Buy/Sell";
            public const string Quantity = "Qty To Fill";
            public const string Symbol = "Symbol";
            public const string PriceType = "Price Type";
            public const string Price = "Avg Fill Price";
            public const string UpdateTime = "Update Time (EDT)";
            public const string UpdateTimeW = "Update Time (EST)";
            public const string OrderNumber = "Order Number";

            #endregion Public Fields

            public ColumnNames()
            {
            }
        } 

        #endregion Private Classes
        #region Public Constructors

        public Rithmic() : base()
        {
            _ShortDescription = "Rithmic";
            _ID = "Rithmic_ID";
            _FirstButtonText = "Rithmic Excel";
            _IsFirstRowAsColumnNames = false;
            // ProcessDataTable turns only the table named "Completed Orders" into trades.
            _TableStarts = new HashSet<string> { "Working Orders", "Completed Orders" };
        }

        #endregion Public Constructors
        #region Protected Methods

        /// <summary>
        /// Nothing is checked up front; column problems are left to the per-row parsing and its
        /// catch block.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            List<Statement> statementsList = new List<Statement>();
            Statement statement = new Statement();

            // Any other table, such as Working Orders, yields an empty list.
            if (table.TableName == "Completed Orders")
            {
                bool succeeded = true;

                // Declared once and reused for every row; succeeded is reset at the start of each
                // row.
                string account = string.Empty;
                string status = string.Empty;
                string side = string.Empty;
                string symbol = string.Empty;
                string orderNumber = string.Empty;
                decimal quantity = 0m;
                decimal fillPrice = 0m;
                DateTime date = DateTime.MinValue;

                foreach (DataRow dataRow in table.Rows)
                {
                    succeeded = true;
                    string rowString = dataRow.RowToString(false);
                    try
                    {
                        succeeded = succeeded && TryParseString(ColumnNames.Account, dataRow, out account, false);
                        succeeded = succeeded && TryParseString(ColumnNames.Status, dataRow, out status, false);

                        // Cancelled and any other non-filled orders are skipped without a message.
                        if (status.ToLower() != FILLED)
                        {
                            continue;
                        }

                        succeeded = succeeded && TryParseString(ColumnNames.BuySell, dataRow, out side, false);
                        succeeded = succeeded && TryParseString(ColumnNames.Symbol, dataRow, out symbol, false);
                        succeeded = succeeded && TryParseDecimal(ColumnNames.Quantity, dataRow, out quantity);
                        succeeded = succeeded && TryParseDecimal(ColumnNames.Price, dataRow, out fillPrice);
                        succeeded = succeeded && TryParseString(ColumnNames.OrderNumber, dataRow, out orderNumber, false);

                        // The EDT time column is tried first and the EST column second; the
                        // fallback runs only if the earlier parses succeeded.
                        if (!TryParseDate(ColumnNames.UpdateTime, dataRow, out date))
                        {
                            succeeded = succeeded && TryParseDate(ColumnNames.UpdateTimeW, dataRow, out date);
                        }

                        if (succeeded)
                        {
                            // Only a side of exactly "s", in any case, marks a sell: a quantity of
                            // 3 becomes -3.
                            if (side.ToLower() == "s")
                            {
                                quantity = -quantity;
                            }

                            // Unknown symbols fall to the else branch and become USD stock trades
                            // with a multiplier of 1 and no commission.
                            FutureContracts.Contract contract = FuturesContracts.GetContractInformation(symbol);
                            if (contract != null)
                            {
                                DateTime expirationDate = DateTime.MaxValue;
                                InstrumentType insturmentType = InstrumentType.Future;
                                Match m = _FuturesPattern.Match(symbol);
                                if (m.Success)
                                {
                                    // The single month letter is turned into a month number
                                    // through FutureContracts.
                                    int monthCode = FutureContracts.GetMonthByCode(m.Groups["month"].Value[0]);
                                    // A single year digit is taken in the decade of the trade date,
                                    // or in the next one when that year is already past: "1" traded
                                    // in 2021 gives 2021, "0" gives 2030. If the symbol does not
                                    // match the pattern, the expiration stays at MaxValue.
                                    int yearCode = int.Parse(m.Groups["year"].Value) + date.Year / 10 * 10;
                                    if (yearCode < date.Year) yearCode += 10;
                                    // The date rule comes from the contract's own expiration
                                    // method.
                                    expirationDate = FutureContracts.GetExpirationDate(symbol, monthCode, yearCode, contract.ExpirationMethod);
                                }

                                // Commission is charged per contract as a negative cost: 2.25 on
                                // -4 contracts gives 2.25 × 4 × -1 = -9. The order number goes in
                                // the final argument.
                                Statement.Trade trade = new Statement.Trade(date, symbol, contract.Description, quantity, contract.Multiplier, fillPrice, contract.Currency, insturmentType, contract.Exchange, Commission * Math.Abs(quantity) * -1, "", expirationDate, orderNumber);
                                trade.UnderlyingSymbol = contract.Ticker;
                                // A foreign contract currency adds a conversion rate for the trade
                                // date to the statement, one entry per such trade.
                                if (contract.Currency != _ImportContext.DatabaseService.GetBaseCurrency())
                                {
                                    decimal exchangeRate = this.GetExchangeRate(contract.Currency, _ImportContext.DatabaseService.GetBaseCurrency(), date);
                                    statement.ConversionRates.Add(new Statement.ConversionRate(contract.Currency, date, exchangeRate));
                                }
                                statement.Trades.Add(trade);
                            }
                            else
                            {
                                Statement.Trade trade = new Statement.Trade(date, symbol, symbol, quantity, 1, fillPrice, "USD", InstrumentType.Stock, "", 0, "", orderNumber);
                                statement.Trades.Add(trade);
                            }
                        }
                        else
                        {
                            _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}", rowString), MessageType.Warning);
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", rowString, ex.Message), MessageType.Warning);
                    }
                }
                // The statement is returned even when no row produced a trade.
                statementsList.Add(statement);
            }

            return statementsList;
        }

        #endregion Protected Methods

        #region Private Fields

        /// <summary>
        /// Key under which the commission text is stored in the secure container.
        /// </summary>
        private const string _CommissionKey = "RithmicCommission";
        private decimal _Commission = 0m;

        #endregion

        /// <summary>
        /// The commission stored by the setup is read back when the plugin is initialised.
        /// </summary>
        void IImportPlugin.Initialize(ImportContext services)
        {
            _ImportContext = services;
            // If the stored text is missing or not a number, TryParse leaves _Commission at 0.
            decimal.TryParse(services.SecureContainer.GetData(_CommissionKey), out _Commission);
        }

        public override bool HasSetup
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Runs the dialog on the UI thread through the feedback service. The dialog is seeded with
        /// the current commission, its value is kept only on OK, and the form is disposed when it
        /// closes.
        /// </summary>
        public override void ShowSetup()
        {
            _ImportContext.FeedbackService.MarshallToUIThread(new System.Action(() =>
            {
                using (SetupXtraForm lSetupXtraForm = new SetupXtraForm())
                {
                    lSetupXtraForm.Commission = this.Commission;
                    if (lSetupXtraForm.ShowDialog() == DialogResult.OK)
                    {
                        this.Commission = lSetupXtraForm.Commission;
                    }
                }
            }));
        }

        /// <summary>
        /// The setter saves only a changed value, and only once a context exists; a change made
        /// before Initialize stays in memory. The value is stored with ToString in the current
        /// culture, which matches the culture-less TryParse in Initialize.
        /// </summary>
        private decimal Commission
        {
            get
            {
                return this._Commission;
            }
            set
            {
                if (this._Commission != value)
                {
                    this._Commission = value;

                    if (this._ImportContext != null)
                    {
                        this._ImportContext.SecureContainer.AddData(_CommissionKey, value.ToString());
                    }
                }
            }
        }
    }
}
