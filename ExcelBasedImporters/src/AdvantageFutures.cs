/*
 * Turns the rows of an Advantage Futures export into one Statement of futures and option trades,
 * plus closing prices for each instrument. ProcessDataTable reads each cell by its header text and
 * checks contract data from GetContractInfo. It then ensures the instrument in the database and
 * spaces trades of the same futures code on one day a minute apart, using the inherited
 * _LastInsertedTrades map. Close prices are gathered per instrument ID during the row loop and
 * become InstrumentPrice entries only after every row is processed. A row that fails is reported
 * through the feedback service and skipped, so one bad row does not stop the import.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PriraTor.Plugin.Utils;
using PriraTor.Plugin.Model;
using PriraTor.Common;
using RequestsResponses.FuturesMultiplierService;

namespace ExcelBasedImporters
{
    public class AdvantageFutures : ExcelOnlineFuturesBaseClass
    {
        /// <summary>
        /// Header texts used to look up each cell by column name; a cell is found only if the
        /// export's header matches one of these strings.
        /// </summary>
        private class ColumnNames
        {
            public const string TRADEDATE = "TRADE DATE";
            public const string ACCOUNT = "ACCOUNT";
            public const string BS = "BUY/SELL";
            public const string QTY = "QTY";
            public const string SYMBOL = "SYMBOL";
            public const string YYYY_MM = "YYYY/MM";
            public const string STRIKEPRICE = "STRIKE PRICE";
            public const string PUT_CALL = "PUT/CALL";
            public const string PRINTABLEPRICE = "PRINTABLE PRICE";
            public const string TRANTYPE = "TRAN TYPE";
            public const string CURRENCY = "CURRENCY CODE";
            public const string SECTYPE = "SEC TYPE";
            public const string FUTURESCODE = "FUTURES CODE";
            public const string PROMPTDATE = "PROMPT DATE";
            public const string GMIFIRM = "GMI FIRM";
            public const string COMMENTCODE = "COMMENT CODE";
            public const string TRADEPRICE = "TRADE PRICE";
            public const string SPREAD = "SPREAD";
            public const string OPEN_CLOSE = "OPEN/CLOSE";
            public const string COMMISSION = "COMMISSION";
            public const string COMMA_CTYPE = "COMM A/C TYPE";
            public const string FEE1_CLEARING = "FEE 1 (CLEARING)";
            public const string FEE1A_CTYPE = "FEE 1 A/C TYPE";
            public const string FEE2_EXCHANGE = "FEE 2 (EXCHANGE)";
            public const string FEE2A_CTYPE = "FEE 2 A/C TYPE";
            public const string FEE3_NFA = "FEE 3 (NFA)";
            public const string FEE3A_CTYPE = "FEE 3 A/C TYPE";
            public const string BROKERAGE = "BROKERAGE";
            public const string BKGA_CTYPE = "BKG A/C TYPE";
            public const string GIVEINCHARGE = "GIVE IN CHARGE";
            public const string G_IA_CTYPE = "G/I A/C TYPE";
            public const string OTHER = "OTHER";
            public const string OTHERA_CTYPE = "OTHER A/C TYPE";
            public const string WIRECHARGE = "WIRE CHARGE";
            public const string WIREA_CTYPE = "WIRE A/C TYPE";
            public const string SECONDDATE = "SECOND DATE";
            public const string DELETECODE = "DELETE CODE";
            public const string TRACERNUMBER = "TRACER NUMBER";
            public const string ROUNDTURN_HALFTURN = "ROUND TURN/HALF TURN";
            public const string DESCRIPTION = "DESCRIPTION";
            public const string MKTVAL = "MKT VAL";
            public const string BUGFIX = "BUG FIX";
            public const string CONTRACT_NAME = "CONTRACT NAME";
            public const string MULTIPLIER = "MULTIPLIER";
            public const string CLOSE_PRICE = "CLOSE PRICE";
        }

        /// <summary>
        /// Sets the button caption, importer ID and short description that the base class uses to
        /// present and identify this importer.
        /// </summary>
        public AdvantageFutures() : base()
        {
            _FirstButtonText = "Advantage Futures CSV";
            _ID = "AdvantageFutures";
            _ShortDescription = "AdvantageFutures";
        }

        /// <summary>
        /// Accepts any table; problems with columns show up later as per-row errors reported from
        /// ProcessDataTable's catch block.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        /// <summary>
        /// Builds a single Statement from all rows. closePrices maps instrument ID to trade time
        /// and price, and instruments maps the same IDs to their instrument objects, so the price
        /// entries can be built after the loop.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            var closePrices = new Dictionary<long, Dictionary<DateTime, decimal>>();
            var statements = new List<Statement>();
            var instruments = new Dictionary<long, IHistoricalInstrument>();
            var currentStatement = new Statement();
            var baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            currentStatement.BaseCurrency = baseCurrency;
            foreach (DataRow iRow in table.Rows)
            {
                // The row's text is used both in error messages and as the trade's last
                // constructor argument.
                var line = ExcelReader.RowToString(iRow, false);
                // Rows that render empty, or whose second cell is blank, are skipped without any
                // message.
                if (string.IsNullOrEmpty(line) || string.IsNullOrWhiteSpace(Convert.ToString(iRow[1]))) // just some rows are missing.
                {
                    continue;
                }
                try
                {
                    int index = 1;
                    decimal multiplier = default(decimal);
                    decimal qty = default(decimal);
                    decimal price = default(decimal);
                    decimal commission = default(decimal);
                    decimal fee1 = default(decimal);
                    decimal fee2 = default(decimal);
                    decimal fee3 = default(decimal);
                    decimal brokerage = default(decimal);
                    decimal strikePrice = default(decimal);
                    string currency = string.Empty;
                    string buySell = string.Empty;
                    string symbol = string.Empty;
                    string description = string.Empty;
                    string putCall = string.Empty;
                    string contractName = string.Empty;
                    string promptDate = string.Empty;
                    // index is 1, so success starts true; because of the && chain, once a required
                    // field fails the later required fields are not parsed at all.
                    bool success = index > 0;
                    success = success && TryParseDecimal(ColumnNames.MULTIPLIER, iRow, out multiplier);
                    success = success && TryParseDecimal(ColumnNames.QTY, iRow, out qty);
                    success = success && TryParseDecimal(ColumnNames.TRADEPRICE, iRow, out price);
                    success = success && TryParseDecimal(ColumnNames.COMMISSION, iRow, out commission);
                    // Fees, brokerage and strike are optional: their parse results are not part of
                    // success, so a row still imports if they fail.
                    TryParseDecimal(ColumnNames.FEE1_CLEARING, iRow, out fee1);
                    TryParseDecimal(ColumnNames.FEE2_EXCHANGE, iRow, out fee2);
                    TryParseDecimal(ColumnNames.FEE3_NFA, iRow, out fee3);
                    TryParseDecimal(ColumnNames.BROKERAGE, iRow, out brokerage);
                    TryParseDecimal(ColumnNames.STRIKEPRICE, iRow, out strikePrice);
                    success = success && TryParseString(ColumnNames.CURRENCY, iRow, out currency, false);
                    success = success && TryParseString(ColumnNames.BS, iRow, out buySell, false);
                    success = success && TryParseString(ColumnNames.FUTURESCODE, iRow, out symbol, false);
                    success = success && TryParseString(ColumnNames.CONTRACT_NAME, iRow, out contractName, false);
                    success = success && TryParseString(ColumnNames.YYYY_MM, iRow, out promptDate, false);
                    DateTime tradeDate = DateTime.Now;
                    success = success && TryParseDateFormat(ColumnNames.TRADEDATE, iRow, "yyyyMMdd", out tradeDate);
                    TryParseString(ColumnNames.DESCRIPTION, iRow, out description, false);
                    TryParseString(ColumnNames.PUT_CALL, iRow, out putCall, false);
                    // A BUY/SELL value of exactly "2" makes the quantity negative; any other value
                    // keeps it positive.
                    if (success && buySell == "2")
                    {
                        qty *= -1;
                    }
                    // Any failed required field raises a FormatException, which the catch below
                    // turns into an error line for this row.
                    if (!success)
                    {
                        throw new FormatException("One or more required fields could not be parsed.");
                    }
                    // Characters 0–3 of the YYYY/MM value are read as the year and characters 4–5
                    // as the month; a shorter or non-numeric value throws here and the row is
                    // reported.
                    int forpromptYear = Int32.Parse(promptDate.Substring(0, 4));
                    int forpromptMonth = Int32.Parse(promptDate.Substring(4, 2));
                    // May return null, which the check further down allows for.
                    FuturesContractResponse fc = GetContractInfo(symbol, contractName, currency, forpromptYear, forpromptMonth);
                    
                    InstrumentType type = InstrumentType.Future;
                    OptionType optionType = OptionType.None;
                    // Any non-blank PUT/CALL cell makes the instrument an option; "p" in either
                    // case means put, and every other value means call.
                    if (!string.IsNullOrWhiteSpace(putCall))
                    {
                        type = InstrumentType.Option;
                        if (putCall.ToLower() == "p")
                        {
                            optionType = OptionType.Put;
                        }
                        else
                        {
                            optionType = OptionType.Call;
                        }
                    }
                    
                    // The expiration defaults to the first day of the prompt month unless verified
                    // contract data replaces it below.
                    DateTime forpromptDate = new DateTime(forpromptYear, forpromptMonth, 1);
                    string exchange = string.Empty;
                    // Contract data overrides the expiration and the description only if it was
                    // not guessed and its multiplier equals the row's MULTIPLIER. Otherwise the
                    // row's own values stand.
                    if (fc != null && !fc.Guessed)
                    {
                        if (multiplier == Convert.ToDecimal(fc.Multiplier))
                        {
                            forpromptDate = fc.ExpirationDate;
                            exchange = fc.Exchange;
                            description = fc.Description;
                        }
                    }

                    // The futures code is passed as the ticker and again in a later symbol
                    // position. The returned instrument's ID is what the close prices are keyed
                    // on.
                    var instrument = _ImportContext.DatabaseService.EnsureInstrument(symbol, description, currency, type,
                        optionType, forpromptDate, multiplier, strikePrice, symbol, "");


                    Statement.Trade Last = null;
                    if (_LastInsertedTrades.ContainsKey(symbol))
                    {
                        Last = _LastInsertedTrades[symbol];
                    }

                    // Spaces the trades of one futures code. If the previous trade stored for this
                    // code fell on the same calendar day, this trade takes that trade's time plus
                    // one minute. For example, three rows on one day get 10:00, 10:01 and 10:02.
                    // Otherwise ten hours are added to the parsed date.
                    if (Last != null && Last.Ticker == symbol)
                    {
                        if (Last.Date.Year == tradeDate.Year && Last.Date.Month == tradeDate.Month && Last.Date.Day == tradeDate.Day)
                        {
                            tradeDate = Last.Date;
                            tradeDate = tradeDate.AddMinutes(1);
                        }
                        else
                        {
                            // move the time during the day, so that the trades are not jumping.
                            tradeDate = tradeDate.AddHours(10);
                        }
                    }
                    else
                    {
                        // move the time during the day, so that the trades are not jumping.
                        tradeDate = tradeDate.AddHours(10);
                    }
                    // The trade's commission is the sum of COMMISSION and the three fees. For
                    // example, 2.50 + 0.30 + 1.20 + 0.02 gives 4.02.
                    var trade = new Statement.Trade(
                        instrument,
                        tradeDate,
                        qty,
                        price,
                        commission+fee1+fee2+fee3,
                        "",
                        line);
                    // Stored so that the next row with the same futures code on the same day is
                    // placed one minute after this trade.
                    _LastInsertedTrades[symbol] = trade;
                    currentStatement.Trades.Add(trade);
                    // For a non-base currency, asks the statement to fetch a conversion rate for
                    // that currency at this trade's time.
                    if (instrument.Currency != baseCurrency) // conversion rate is needed.
                    {
                        currentStatement.AddConversionRateDownloadCandidate(instrument.Currency, tradeDate);
                    }
                    decimal closeprice;
                    // The close price is optional. Each trade time gets its own entry, and a later
                    // row with an identical time overwrites the earlier price.
                    if (TryParseDecimal(ColumnNames.CLOSE_PRICE, iRow, out closeprice))
                    {
                        // for futures tickers are not unique and we need to add the ID instead ...
                        if (!closePrices.ContainsKey(instrument.ID))
                        {
                            // The instrument is stored only once per ID, alongside the first close
                            // price for it, so every closePrices key has a matching instrument
                            // after the loop.
                            closePrices[instrument.ID] = new Dictionary<DateTime, decimal>();
                            instruments[instrument.ID] = instrument;
                        }
                        closePrices[instrument.ID][tradeDate] = closeprice;
                    }

                }
                catch (Exception e)
                {
                    // Reports the row text and the exception message, then continues with the next
                    // row.
                    _ImportContext.FeedbackService.AddStatusText(
                        string.Format("Unable to parse line: {0}  message: {1}", line, e.Message),
                        Feedback.MessageType.Error);
                }
            }
            // The statement is returned even when no row produced a trade.
            statements.Add(currentStatement);
            // Now we have all the trades available - we can loop over the close prices we have added.
            if (closePrices.Any())
            {
                // Each stored price becomes one InstrumentPrice at 18:00 on its date. Two trades
                // at 10:00 and 10:01 on one day give two entries, both at 18:00, with IDs made of
                // the instrument ID and the full trade time.
                foreach (var instrumentId in closePrices.Keys)
                {
                    foreach (var iDate in closePrices[instrumentId].Keys)
                    {
                        var instrument = instruments[instrumentId];
                        // Instruments without an expiration are passed DateTime.MinValue.
                        var expirationDate = DateTime.MinValue;
                        if (instrument.ExpirationDate.HasValue)
                        {
                            expirationDate = instrument.ExpirationDate.Value;
                        }

                        var price = new Statement.InstrumentPrice(iDate.Date.AddHours(18), instrument.Ticker,
                            instrument.Description, instrument.Multiplier, instrument.Currency, instrument.Type,
                            expirationDate, instrument.OptionType, instrument.Strike,
                            $"{instrumentId.ToString()}_{iDate.ToString()}", closePrices[instrumentId][iDate],
                            1, instrument.UnderlyingSymbol);
                        currentStatement.InstrumentPrices.Add(price);
                    }
                }
            }
            return statements;
        }

        /// <summary>
        /// The broker name this importer reports to the base class.
        /// </summary>
        protected override string GetBrokerOnlineName()
        {
            return "Advantage";
        }
    }
}
