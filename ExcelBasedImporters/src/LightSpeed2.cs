/*
 * Imports a trade-blotter spreadsheet into one Statement per account number. Each non-blank row
 * selects or creates its account's statement, and only rows whose Transtype is trade, in any
 * letter case, become trades. Security Type decides between shares and options. Options take their
 * multiplier from principal, price and quantity, and their option type, strike, expiry and
 * underlying from the symbol. Commission is the commission column plus six fee columns, and
 * failures are reported through the feedback service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class LightSpeed2 : ExcelImporterBaseClass
    {
        /// <summary>
        /// Header texts of the blotter. ColumnsAreOK requires some of them, and the parser reads
        /// others as well.
        /// </summary>
        private class ColumnNames
        {
            public const string AccountNumber = "Account Number";
            public const string AccountType = "Account Type";
            public const string Side = "Side";
            public const string Symbol = "Symbol";
            public const string CUSIP = "CUSIP";
            public const string CurrencyCode = "Currency Code";
            public const string SecurityType = "Security Type";
            public const string BuySell = "Buy/Sell";
            public const string TradeDate = "Trade Date";
            public const string SettlementDate = "Settlement Date";
            public const string ProcessDate = "Process Date";
            public const string Price = "Price";
            public const string Qty = "Qty";
            public const string TradeNumber = "Trade Number";
            public const string PrincipalAmount = "Principal Amount";
            public const string NETAmount = "NET Amount";
            public const string CommissionAmount = "Commission Amount";
            public const string ExecutionTime = "Execution Time";
            public const string RawExecTime = "Raw Exec. Time";
            public const string MarketCode = "Market Code";
            public const string Trailer = "Trailer";
            public const string FeeSEC = "FeeSEC";
            public const string FeeMF = "FeeMF";
            public const string Fee1 = "Fee1";
            public const string Fee2 = "Fee2";
            public const string Fee3 = "Fee3";
            public const string FeeStamp = "FeeStamp";
            public const string FeeTAF = "FeeTAF";
            public const string Fee4 = "Fee4";
            public const string SequenceNumber = "Sequence Number";
            public const string SideSeqCode = "Side Seq Code";
            public const string CapacityCode = "Capacity Code";
            public const string OfficeCode = "Office Code";
            public const string RepCode = "Rep Code";
            public const string SpecialCode = "Special Code";
            public const string InstructionsTradeLegendCode = "Instructions Trade Legend Code";
            public const string FactorType2 = "Factor Type2";
            public const string TradeInterest = "Trade Interest";
            public const string OriginalTradeNumber = "Original TradeNumber";
            public const string EntryTime = "Entry Time";
            public const string EnteredBy = "Entered By";
            public const string YieldToMature = "YieldToMature";
            public const string YieldToCall = "YieldToCall";
            public const string MutualFundSalesChargeRate = "Mutual Fund Sales Charge Rate";
            public const string MutualFundLoadIndicator = "Mutual Fund Load Indicator";
            public const string Transtype = "Transtype";
        }

        /// <summary>
        /// Matches option symbols: the underlying, whitespace, eight digits read as yyyyMMdd, P or
        /// C, then the strike with no space before it. 'XYZ &lt;yyyyMMdd&gt;P12.5' gives underlying
        /// XYZ, a put and strike 12.5.
        /// </summary>
        private Regex _OptionsPattern = new Regex(@"(?<underlying>.*)\s+(?<expiryDate>\d{8})(?<pc>[PC])(?<strike>[0-9\.]+)");

        public LightSpeed2() : base()
        {
            _ShortDescription = "LightSpeed";
            _ID = "LightSpeed2_ID";
            _FirstButtonText = "LightSpeed Excel file";
        }

        /// <summary>
        /// Statements are keyed by account number, so a file holding several accounts yields
        /// separate statements, each in the database base currency.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            Dictionary<string, Statement> statements = new Dictionary<string, Statement>();
            Statement statement = null;
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();

            foreach (DataRow row in table.Rows)
            {
                string content = PriraTor.Plugin.Utils.ExcelReader.RowToString(row, false);
                if (!string.IsNullOrEmpty(content))
                    try
                    {
                        bool ok = true;
                        string symbol = string.Empty;
                        string currency = string.Empty;
                        string identifier = string.Empty;
                        string transtype = string.Empty;
                        string accountNumber = string.Empty;

                        // The account's statement is selected before Transtype is checked. An
                        // account whose rows are all non-trade rows still yields an empty
                        // statement in the result.
                        ok = ok && TryParseString(ColumnNames.AccountNumber, row, out accountNumber, false);
                        if (!statements.ContainsKey(accountNumber))
                        {
                            statement = new Statement();
                            statement.BaseCurrency = baseCurrency;
                            statements[accountNumber] = statement;
                        }
                        else
                        {
                            statement = statements[accountNumber];
                        }

                        ok = ok && TryParseString(ColumnNames.Transtype, row, out transtype, false);
                        // Rows of any other transaction type are ignored without a message.
                        if (transtype.ToLower() == "trade")
                        {
                            ok = ok && TryParseString(ColumnNames.Symbol, row, out symbol, true);
                            string securityType = string.Empty;
                            ok = ok && TryParseString(ColumnNames.SecurityType, row, out securityType, true);
                            ok = ok && TryParseString(ColumnNames.CurrencyCode, row, out currency, true);
                            ok = ok && TryParseString(ColumnNames.TradeNumber, row, out identifier, true);
                            decimal price = decimal.Zero;
                            decimal qty = decimal.Zero;
                            decimal comm = decimal.Zero;
                            decimal fee1 = decimal.Zero;
                            decimal fee2 = decimal.Zero;
                            decimal fee3 = decimal.Zero;
                            decimal feeSEC = decimal.Zero;
                            decimal feeStamp = decimal.Zero;
                            decimal feeTAF = decimal.Zero;

                            // Price and Qty are required. The commission and fee parses below
                            // never change ok, so those columns do not decide whether the row is
                            // kept.
                            ok = ok && TryParseDecimal(ColumnNames.Price, row, out price);
                            ok = ok && TryParseDecimal(ColumnNames.Qty, row, out qty);
                            TryParseDecimal(ColumnNames.CommissionAmount, row, out comm);
                            TryParseDecimal(ColumnNames.Fee1, row, out fee1);
                            TryParseDecimal(ColumnNames.Fee2, row, out fee2);
                            TryParseDecimal(ColumnNames.Fee3, row, out fee3);
                            TryParseDecimal(ColumnNames.FeeSEC, row, out feeSEC);
                            TryParseDecimal(ColumnNames.FeeStamp, row, out feeStamp);
                            TryParseDecimal(ColumnNames.FeeTAF, row, out feeTAF);
                            // Adds six fee columns to the commission: commission 1.00 with SEC fee
                            // 0.02 and TAF fee 0.01 gives 1.03.
                            comm += fee1 + fee2 + fee3 + feeTAF + feeSEC + feeStamp;

                            DateTime time = DateTime.Now;

                            InstrumentType type = InstrumentType.Shares;
                            OptionType opttype = OptionType.Unknown;
                            DateTime? expiry = null;
                            decimal multiplier = decimal.One;
                            decimal strike = decimal.Zero;
                            string underlying = symbol;
                            // The trade time comes from the Raw Exec. Time column. If it fails, ok
                            // turns false and the DateTime.Now default never reaches a trade.
                            ok = ok && TryParseDate(ColumnNames.RawExecTime, row, out time);

                            // A Security Type of put or call marks an option. Any other value is
                            // booked as shares with multiplier 1 and no expiry.
                            if (securityType.ToLower() == "put" || securityType.ToLower() == "call")
                            {
                                type = InstrumentType.Option;
                                decimal principalamount = decimal.One;
                                ok = ok && TryParseDecimal(ColumnNames.PrincipalAmount, row, out principalamount);

                                // Option multiplier is principal divided by price times quantity:
                                // principal 500 at 2.5 for 2 contracts gives 100. It is not
                                // rounded. A zero price or quantity throws DivideByZeroException,
                                // which the catch reports.
                                multiplier = principalamount / (price * qty);

                                Match m = _OptionsPattern.Match(symbol);
                                if (m.Success)
                                {
                                    opttype = m.Groups["pc"].Value.ToLower() == "p" ? OptionType.Put : OptionType.Call;
                                    // Strike is parsed with the base class's _Culture. The expiry
                                    // digits are split by position: four for the year, two for the
                                    // month, two for the day.
                                    strike = decimal.Parse(m.Groups["strike"].Value, _Culture);
                                    string dt = m.Groups["expiryDate"].Value;
                                    expiry = new DateTime(int.Parse(dt.Substring(0, 4)), int.Parse(dt.Substring(4, 2)), int.Parse(dt.Substring(6, 2)));
                                    underlying = m.Groups["underlying"].Value;
                                }
                                else
                                {
                                    // A put or call whose symbol does not match is reported as
                                    // critical, and the row is skipped without the generic
                                    // parse-error output.
                                    _ImportContext.FeedbackService.AddStatusText("Parse error of option pattern: " + symbol, MessageType.Critical);
                                    continue;
                                }
                            }

                            if (ok)
                            {
                                // The full symbol stays both ticker and description. For options
                                // the underlying comes from the pattern; for shares it is the
                                // symbol itself.
                                IHistoricalInstrument instrument = _ImportContext.DatabaseService.EnsureInstrument(symbol, symbol, currency, type, opttype, expiry, multiplier, strike, underlying, "");
                                if (_ImportContext.DatabaseService.GetBaseCurrency() != currency)
                                    statement.AddConversionRateDownloadCandidate(currency, time);
                                Statement.Trade trade = new Statement.Trade(instrument, time, qty, price, comm, "", identifier);
                                statement.Add(trade);
                            }
                            else
                            {
                                // A failed required field logs Parse error plus the full row text,
                                // both as critical.
                                _ImportContext.FeedbackService.AddStatusText("Parse error", MessageType.Critical);
                                _ImportContext.FeedbackService.AddStatusText(Utils.RowToString(row), MessageType.Critical);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", content, ex.Message), MessageType.Warning);
                    }
            }
            // Returns one statement for each distinct account number seen in non-blank rows.
            return statements.Values.ToList();
        }

        /// <summary>
        /// Requires the listed headers, stopping at the first one CheckColumn rejects.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.TradeDate, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.ExecutionTime, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.TradeNumber, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Price, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Symbol, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.BuySell, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Qty, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Price, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.CurrencyCode, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.CommissionAmount, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.AccountNumber, table, MessageType.Error, _ImportContext)) return false;

            return true;
        }
    }
}
