/*
 * Imports futures trades from a Velocity Trading csv table into one statement per account code,
 * and keeps a per-symbol commission table that the user edits in a setup dialog. The commission
 * list is stored in the import context's secure container as a base64 string of a
 * binary-serialized List<CommissionElement>. It is loaded before every import and before the
 * dialog, and topped up with a zero entry for each known futures contract. During import each row
 * is parsed into time, price, expiry and quantities, given a commission from that list, and added
 * as a Future trade whose ticker is built from the product code and expiry. Rows that fail to
 * parse are reported as warnings and skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class VelocityTrading : ExcelImporterBaseClass
    {
        /// <summary>
        /// Header texts of the Velocity export; the row indexers in ProcessDataTable read cells by
        /// these names.
        /// </summary>
        private class ColumnNames
        {
            public const string DATE = "Statement Date";
            public const string ACCOUNT_CODE = "Account Code";
            public const string EXECUTION_TIME = "Execution Time (CST)";
            public const string CODE = "Code";
            public const string PRODUCT_NAME = "Product Name";
            public const string CP = "C/P";
            public const string STRIKE = "Strike";
            public const string EXPIRY = "Expiry";
            public const string BS = "Buy/Sell";
            public const string LONG_QTY = "Long Qty";
            public const string SHORT_QTY = "Short Qty";
            public const string PRICE = "PRICE";
            public const string CURRENCY = "Currency";
            public const string TRADE_ID = "TradeIdentifier";
        }

        /// <summary>
        /// Statements by account code; cleared at the start of each import and filled through
        /// GetStatement.
        /// </summary>
        private Dictionary<string, Statement> _Statements = new Dictionary<string, Statement>();
        /// <summary>
        /// Commission table edited by the setup dialog and read by the import. LoadCommissionData
        /// rebuilds it in place, so the dialog and the import share this one list.
        /// </summary>
        List<CommissionElement> _Commissions = new List<CommissionElement>();
        /// <summary>
        /// Key under which the serialized commission list is kept in the secure container.
        /// </summary>
        const string _SettingsKey = "VelocityCommissions";

        public VelocityTrading()
        {
            _ShortDescription = "Velocity Trading";
            _ID = "Velocity_Trading_ID";
            _FirstButtonText = "Velocity csv";
        }
        public override bool HasSetup { get { return true; } }
        /// <summary>
        /// Reloads the stored commissions, lets the user edit that same list in the dialog, and
        /// writes it back only when the dialog closes with OK.
        /// </summary>
        public override void ShowSetup()
        {
            LoadCommissionData();
            using (CommissionsForm cf = new CommissionsForm())
            {
                cf.Commissions = _Commissions;
                if (cf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SaveData();
                }
            }
        }

        /// <summary>
        /// Empties the list first, so a missing stored value leaves only the zero-commission
        /// entries added by FillCommissionsList.
        /// </summary>
        private void LoadCommissionData()
        {
            _Commissions.Clear();
            string dataString = _ImportContext.SecureContainer.GetData(_SettingsKey);
            BinaryFormatter m = new BinaryFormatter();
            try
            {
                if (!string.IsNullOrEmpty(dataString))
                {
                    using (var ms = new MemoryStream(Convert.FromBase64String(dataString)))
                    {
                        using (var binder = new PriraTor.Plugin.Utils.DBSerializationBinder())
                        {
                            // The binder is set on the formatter before Deserialize, so type
                            // resolution for the stored list goes through it.
                            m.Binder = binder;
                            foreach (CommissionElement ce in (List<CommissionElement>)m.Deserialize(ms))
                            {
                                _Commissions.Add(ce);
                            }
                        }
                    }
                }
            }
            catch { }
            // Any exception while decoding or deserializing is swallowed by the catch above;
            // entries already added stay in the list before it is topped up.
            FillCommissionsList();
        }

        /// <summary>
        /// Serializes the whole list with BinaryFormatter, encodes it as base64 and hands it to the
        /// secure container under the settings key that LoadCommissionData reads.
        /// </summary>
        private void SaveData()
        {
            BinaryFormatter m = new BinaryFormatter();
            string data;
            using (var ms = new MemoryStream())
            {
                m.Serialize(ms, _Commissions);
                data = Convert.ToBase64String(ms.GetBuffer());
            }
            _ImportContext.SecureContainer.AddData(_SettingsKey, data);

        }

        /// <summary>
        /// Adds a zero-commission entry, with the contract's description, for each known futures
        /// ticker that has no entry yet. The check is skipped when the list already has as many
        /// entries as there are contracts.
        /// </summary>
        private void FillCommissionsList()
        {
            if (FuturesContracts.Contracts.Count != _Commissions.Count)
            {
                foreach (FutureContracts.Contract c in FuturesContracts.Contracts)
                {
                    bool found = false;
                    foreach (CommissionElement ce in _Commissions)
                    {
                        if (ce.Symbol == c.Ticker)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        _Commissions.Add(new CommissionElement() { Symbol = c.Ticker, Commission = 0, Description = c.Description });
                    }
                }
            }
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // Reloading here picks up commissions saved by the setup dialog since the last import.
            LoadCommissionData();
            _Statements.Clear();
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            foreach (DataRow row in table.Rows)
            {
                string line = ExcelReader.RowToString(row, false);
                // Cells are converted to string, so an empty cell reads as an empty string; there
                // is no catch around this loop.
                string underlyingSymbol = Convert.ToString(row[ColumnNames.CODE]);
                DateTime executionTime;
                // Execution time, price and expiry are read as text and parsed with the importer's
                // culture; a failure skips only that row, with a warning.
                if (!DateTime.TryParse(Convert.ToString(row[ColumnNames.EXECUTION_TIME], _Culture), _Culture, DateTimeStyles.None, out executionTime))
                {
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse date: {row[ColumnNames.EXECUTION_TIME]}", MessageType.Warning);
                    continue;
                }
                decimal price;
                if (!decimal.TryParse(Convert.ToString(row[ColumnNames.PRICE], _Culture), NumberStyles.Any, _Culture, out price))
                {
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse price: {row[ColumnNames.PRICE]}", MessageType.Warning);
                    continue;
                }
                string account = Convert.ToString(row[ColumnNames.ACCOUNT_CODE]);
                string productName = Convert.ToString(row[ColumnNames.PRODUCT_NAME]);

                DateTime expiry;
                if (!DateTime.TryParse(Convert.ToString(row[ColumnNames.EXPIRY], _Culture), _Culture, DateTimeStyles.None, out expiry))
                {
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse expiry: {row[ColumnNames.EXPIRY]}", MessageType.Warning);
                    continue;
                }
                decimal boughtQty;
                // Quantities are parsed with the current culture and default number styles, not
                // with _Culture as the price is.
                if (!decimal.TryParse(Convert.ToString(row[ColumnNames.LONG_QTY]), out boughtQty))
                {
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse long qty: {row[ColumnNames.LONG_QTY]}", MessageType.Warning);
                    continue;
                }
                decimal soldQty;
                if (!decimal.TryParse(Convert.ToString(row[ColumnNames.SHORT_QTY]), out soldQty))
                {
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse short qty: {row[ColumnNames.SHORT_QTY]}", MessageType.Warning);
                    continue;
                }
                var statement = GetStatement(account);
                // The base currency is written onto the statement for every row of its account.
                statement.BaseCurrency = baseCurrency;
                CommissionElement ce = _Commissions.FirstOrDefault(e => e.Symbol == underlyingSymbol);
                decimal commission = 0;
                // A row with a long quantity is a buy of that size; otherwise it is a sell stored
                // as a negative, so Long 0 and Short 3 give -3. If both are non-zero, only the
                // long side is used.
                decimal transactionSize = boughtQty == 0 ? -Math.Abs(soldQty) : boughtQty;
                if (ce != null)
                {
                    // Commission is per contract, taken from the symbol's entry, and always stored
                    // as a negative cost; for example, 2.5 per contract on -3 gives -7.5. A symbol
                    // with no entry pays 0.
                    commission = Math.Abs(ce.Commission * transactionSize) * -1;
                }

                FutureContracts.Contract contract = FuturesContracts.GetContractInformation(underlyingSymbol);
                // The ticker is the product code, the month code from GetFutureMonth, and the
                // expiry year minus 2000, so years 2010 to 2099 give their last two digits.
                string ticker = $"{underlyingSymbol}{PriraTor.Plugin.Import.Utils.GetFutureMonth(expiry.Month)}{expiry.Year - 2000}";
                // Multiplier and exchange come from the futures contract information for the code,
                // and the raw row text goes with the trade.
                var trade = new Statement.Trade(executionTime, ticker, productName, transactionSize, contract.Multiplier, price, Convert.ToString(row[ColumnNames.CURRENCY]), InstrumentType.Future, contract.Exchange, commission, line: line);
                trade.ExpirationDate = expiry;
                statement.Trades.Add(trade);
            }
            return _Statements.Values.ToList();
        }

        /// <summary>
        /// Only these columns are checked, including Account Code, Product Name and Expiry, which
        /// are also read.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            // Checks stop at the first missing column, so only that one is reported and the table
            // is refused.
            if (!Utils.CheckColumn(ColumnNames.EXECUTION_TIME, table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn(ColumnNames.CODE, table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn(ColumnNames.PRICE, table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn(ColumnNames.LONG_QTY, table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn(ColumnNames.SHORT_QTY, table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn(ColumnNames.CURRENCY, table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn(ColumnNames.TRADE_ID, table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn(ColumnNames.ACCOUNT_CODE, table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn(ColumnNames.PRODUCT_NAME, table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn(ColumnNames.EXPIRY, table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the statement for an account on first use, with the account code as its ID;
        /// later rows of the same account reuse it.
        /// </summary>
        private Statement GetStatement(string account)
        {
            if (!_Statements.ContainsKey(account))
            {
                _Statements[account] = new Statement();
                _Statements[account].AccountID = account;
            }
            return _Statements[account];
        }


        /// <summary>
        /// One editable row of the commission table: the futures symbol it applies to, its
        /// description and the commission per contract. It is marked Serializable because the whole
        /// list is stored through BinaryFormatter.
        /// </summary>
        [Serializable()]
        public class CommissionElement
        {
            public string Symbol
            {
                get;
                set;
            }
            public string Description
            {
                get;
                set;
            }
            public decimal Commission
            {
                get;
                set;
            }
        }
    }
}
