/*
 * Turns a trading-activity spreadsheet into a single statement of trades. ProcessDataTable walks
 * every row, keeps only order or fill rows whose status starts with "fill", reads price, quantity,
 * symbol, time, side and service order id, and builds either a futures trade from the contract
 * table or a plain USD equity trade. Futures trades get an expiration derived from the symbol's
 * month letter and year digit, a per-unit commission, and a conversion rate when their currency
 * differs from the base currency. Rows that fail to parse are reported through the feedback
 * service and skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using PriraTor.Common;
using PriraTor.Plugin.Import;

namespace ExcelBasedImporters
{
    public class SierraChart : ExcelImporterBaseClass
    {
        private class ColumnNames
        {
            public const string ActivityType = "ActivityType";
            public const string DateTime = "DateTime";
            public const string Symbol = "Symbol";
            public const string OrderActionSource = "OrderActionSource";
            public const string InternalOrderID = "InternalOrderID";
            public const string ServiceOrderID = "ServiceOrderID";
            public const string OrderType = "OrderType";
            public const string Quantity = "Quantity";
            public const string BuySell = "BuySell";
            public const string Price = "Price";
            public const string OrderStatus = "OrderStatus";
            public const string FilledQuantity = "FilledQuantity";
            public const string FillPrice = "FillPrice";
            public const string TradeAccount = "TradeAccount";
        }
        private const string _CommissionKey = "SierraCommission";

        public SierraChart() : base()
        {
            _ShortDescription = "Sierra Chart";
            _ID = "SierraChart_ID";
            _FirstButtonText = "Sierra Chart Excel";
        }

        /// <summary>
        /// Reports that this importer works with a commission value, which ProcessDataTable applies
        /// per unit to futures trades.
        /// </summary>
        public override bool CommissionEnabled
        {
            get
            {
                return true;
            }
        }


        private decimal _Commission;


        /// <summary>
        /// Splits a futures symbol into underlying, one month letter and one year digit. The
        /// leading .* is greedy, so the last letter-and-digit pair that fits is used: "ABCZ4" gives
        /// underlying "ABC", month "Z" and year "4".
        /// </summary>
        readonly Regex _FuturesPattern = new Regex(@"(?<underlying>.*)(?<month>[F|G|H|J|K|M|N|Q|U|V|X|Z]{1})(?<year>\d{1})");

        /// <summary>
        /// Accepts any layout; a missing column shows up later as a failed parse or an exception on
        /// each row.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            List<Statement> returnList = new List<Statement>();
            Statement statement = new Statement();
            bool success = true;

            string orderStatus = string.Empty;

            string instrumentCode = string.Empty;
            string actionCode = string.Empty;
            string serviceOrderID = string.Empty;

            // These values live outside the loop and are overwritten by each row's parse calls.
            decimal filledQuantity = new decimal();
            decimal fillPrice = new decimal();
            DateTime createDate = DateTime.MinValue;

            foreach (DataRow row in table.Rows)
            {
                // success restarts at true per row; every later parse is chained with &&, so after
                // the first failure the remaining parses are skipped and the row ends in the error
                // report.
                success = true;
                //get the text for the line
                string textLine = ExcelReader.RowToString(row, false);

                try
                {
                    //ignore canceled lines
                    //check if it is an Order line
                    //read the FILL instruction  fill instructions can haves diferent texts like Filled or Fill = check only for the beginning
                    string currentLineActivityType = string.Empty;
                    TryParseString(ColumnNames.ActivityType, row, out currentLineActivityType, true);
                    // Rows whose activity type is neither "order" nor "fill", in any casing, are
                    // skipped without a message.
                    if ((currentLineActivityType.ToLower() != "order")
                        && (currentLineActivityType.ToLower() != "fill"))
                        continue;
                    success = success && TryParseString(ColumnNames.OrderStatus, row, out orderStatus, false);
                    // Any status beginning with "fill" counts, so both "Fill" and "Filled" pass;
                    // other statuses are skipped silently.
                    if (!orderStatus.ToLower().StartsWith("fill"))
                        continue;
                    // A failed FillPrice read doesn't mark the row as failed; Price is tried
                    // instead and only its result counts.
                    if (!TryParseDecimal(ColumnNames.FillPrice, row, out fillPrice))
                    {
                        success = success && TryParseDecimal(ColumnNames.Price, row, out fillPrice);
                    }
                    success = success && TryParseDecimal(ColumnNames.FilledQuantity, row, out filledQuantity);
                    success = success && TryParseString(ColumnNames.Symbol, row, out instrumentCode, false);

                    // Replace removes every "[Sim]" in the symbol, not just the leading one.
                    if (instrumentCode.StartsWith("[Sim]"))
                    {
                        instrumentCode = instrumentCode.Replace("[Sim]", "");
                        if (!TryParseDate(ColumnNames.DateTime, row, out createDate))
                        {
                            // The cast throws if the cell isn't text; the catch block then reports
                            // the row.
                            var timeText = (string)row[ColumnNames.DateTime];
                            // Fallback for time-only cells, which must match the pattern HH:mm.f
                            // in the importer's culture.
                            success = success && DateTime.TryParseExact(timeText, "HH:mm.f",_Culture, DateTimeStyles.NoCurrentDateDefault, out createDate);
                            // With NoCurrentDateDefault a time-only parse lands on the earliest
                            // date DateTime holds; adding today's UTC year, month and day, each
                            // minus one, moves it onto today while keeping the time of day.
                            createDate = createDate.AddYears(DateTime.UtcNow.Date.Year - 1).AddMonths(DateTime.UtcNow.Date.Month - 1).AddDays(DateTime.UtcNow.Date.Day - 1);
                        }
                    }
                    else
                    {
                        success = success && TryParseDate(ColumnNames.DateTime, row, out createDate);
                    }

                    success = success && TryParseString(ColumnNames.BuySell, row, out actionCode, false);
                    success = success && TryParseString(ColumnNames.ServiceOrderID, row, out serviceOrderID, false);

                    if (success)
                    {

                        // Any side beginning with "s" negates the quantity, so selling 3 gives −3.
                        if (actionCode.ToLower().StartsWith("s"))
                            filledQuantity *= -1;

                        // A known contract makes the row a future; an unknown symbol falls through
                        // to a USD equity trade.
                        FutureContracts.Contract contract = FuturesContracts.GetContractInformation(instrumentCode);
                        InstrumentType instrumentType = InstrumentType.Equity;

                        if (contract != null)
                        {
                            // Stays MaxValue when the symbol doesn't match the futures pattern.
                            DateTime expirationDate = DateTime.MaxValue;
                            instrumentType = InstrumentType.Future;

                            Match match = _FuturesPattern.Match(instrumentCode);
                            if (match.Success)
                            {
                                int monthCode = FutureContracts.GetMonthByCode(match.Groups["month"].Value[0]);
                                // The year digit is placed in the trade's decade; a result earlier
                                // than the trade year moves ten years on, so digit 1 read in a
                                // decade's ninth year points to the first year of the next decade.
                                int yearCode = int.Parse(match.Groups["year"].Value) + createDate.Year / 10 * 10;
                                if (yearCode < createDate.Year) yearCode += 10;
                                expirationDate = FutureContracts.GetExpirationDate(instrumentCode, monthCode, yearCode, contract.ExpirationMethod);
                            }
                            // Commission is charged per unit and negated: 2.5 per unit on a fill
                            // of 4 or −4 gives −10.
                            Statement.Trade trade = new Statement.Trade(createDate, instrumentCode, contract.Description,
                                filledQuantity, contract.Multiplier, fillPrice, contract.Currency, instrumentType, contract.Exchange, Commission * Math.Abs(filledQuantity) * -1, "", expirationDate, serviceOrderID);
                            trade.UnderlyingSymbol = contract.Ticker;

                            // A rate for the trade date is added for each foreign-currency trade,
                            // so several trades on one day add several entries.
                            if (contract.Currency != _ImportContext.DatabaseService.GetBaseCurrency())
                            {
                                decimal conversionRate = GetExchangeRate(contract.Currency, _ImportContext.DatabaseService.GetBaseCurrency(), createDate);
                                statement.ConversionRates.Add(new Statement.ConversionRate(contract.Currency, createDate, conversionRate));
                            }

                            statement.Trades.Add(trade);
                        }
                        else
                        {
                            // Equity fallback with multiplier 1, no exchange and zero commission.
                            Statement.Trade trade = new Statement.Trade(createDate, instrumentCode, instrumentCode,
                                filledQuantity, 1, fillPrice, "USD", instrumentType, "", 0, "", serviceOrderID);
                            statement.Trades.Add(trade);
                        }

                    }
                    else
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}",
                            textLine), PriraTor.Common.Feedback.MessageType.Error);
                    }
                }
                catch (Exception ex)
                {
                    // A failed row never stops the loop; later rows are still imported.
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}",
                        textLine, ex.Message), PriraTor.Common.Feedback.MessageType.Error);
                }

            }

            // Every accepted row goes into this one statement, which is returned even when empty.
            returnList.Add(statement);
            return returnList;
        }
    }
}
