/*
 * Reads ATAS executions and turns the rows of the table named "Executions" into futures trades,
 * one Statement per account; any other table yields no statements. ProcessExecutions parses each
 * row by header name and splits the instrument cell with _InstrumentPattern. It then looks up
 * contract data with GetContractInfo, ensures the instrument, adds the trade and registers a
 * conversion rate download when the contract currency is not the base currency. Rows that fail are
 * reported and skipped.
 */
using RequestsResponses.FuturesMultiplierService;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class Atas : ExcelOnlineFuturesBaseClass
    {
        /// <summary>
        /// The greedy groups take everything before the last "@" as the symbol, and everything
        /// between that "@" and the last following "_" as the exchange. For example, "ABC@XYZ_1"
        /// gives symbol "ABC" and exchange "XYZ".
        /// </summary>
        private Regex _InstrumentPattern = new Regex( @"(?<instrument>.*)@(?<exchange>(.*))_.*");
        private readonly Regex _FuturesPattern = new Regex(@"(?<underlying>.*)(?<month>[F|G|H|J|K|M|N|Q|U|V|X|Z]{1})(?<year>\d{1,2})");
        private class ColumnNames
        {
            public const string Account = "Account";
            public const string Instrument = "Instrument";
            public const string Time = "Time";
            public const string ExchangeID = "Exchange ID";
            public const string Direction = "Direction";
            public const string Price = "Price";
            public const string Volume = "Volume";
            public const string Route = "Route";
            public const string Commission = "Commission";
        }

        /// <summary>
        /// Sets the labels and ID, and forces the input to be read as XML.
        /// </summary>
        public Atas() : base()
        {
            _ShortDescription = "ATAS";
            _ID = "ATAS";
            _FirstButtonText = "ATAS";
            _ForceFileType = FileType.XML;
        }

        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            List<Statement> statements = new List<Statement>();
            // Only the table named exactly "Executions" is processed.
            if (table.TableName == "Executions")
            {
                ProcessExecutions(table, statements);
            }
            return statements;
        }

        private void ProcessExecutions(DataTable table, List<Statement> statements)
        {
            // Holds one statement per account value, built during the loop and appended to the
            // result at the end.
            var statementDict = new Dictionary<string, Statement>();
            foreach (DataRow iRow in table.Rows)
            {
                var line = ExcelReader.RowToString(iRow, false);
                // Rows that render empty, or whose second cell is blank, are skipped without a
                // message.
                if (!string.IsNullOrEmpty(line) && !string.IsNullOrWhiteSpace(Convert.ToString(iRow[1]))) // just some rows are missing.
                {
                    try
                    {
                        int index = 1;

                        DateTime time = DateTime.MinValue;
                        string accountId = string.Empty;
                        string instrumentName = string.Empty;
                        string direction = string.Empty;
                        string exchangeId = string.Empty;
                        decimal price = 0, volume = 0, commission = 0;

                        // index is 1, so success starts true; after the first failed field, the
                        // remaining fields are not parsed.
                        bool success = index > 0;
                        // Times must match the format dd.MM.yyyy HH:mm:ss exactly.
                        success = success && TryParseDateFormat(ColumnNames.Time, iRow, "dd.MM.yyyy HH:mm:ss", out time);
                        success = success && TryParseString(ColumnNames.Account, iRow, out accountId, false);
                        
                        Statement statement = null;
                        // The account's statement is created as soon as the account is read,
                        // before the other fields, so an account whose rows all fail still yields
                        // an empty statement.
                        if (!statementDict.TryGetValue(accountId, out statement))
                        {
                            statement = new Statement();
                            statement.BaseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
                            statementDict[accountId] = statement;
                        }
                        success = success && TryParseString(ColumnNames.Instrument, iRow, out instrumentName, false);
                        success = success && TryParseString(ColumnNames.Direction, iRow, out direction, false);
                        success = success && TryParseString(ColumnNames.ExchangeID, iRow, out exchangeId, false);
                        success = success && TryParseDecimal(ColumnNames.Price, iRow, out price);
                        success = success && TryParseDecimal(ColumnNames.Volume, iRow, out volume);
                        success = success && TryParseDecimal(ColumnNames.Commission, iRow, out commission);

                        // "sell" in any case negates the volume; every other direction keeps it
                        // positive.
                        if (direction.ToLower() == "sell")
                        {
                            volume *= -1;
                        }

                        if (success)
                        {
                            // A row whose instrument text does not match the pattern produces no
                            // trade and no message.
                            var match = _InstrumentPattern.Match(instrumentName);
                            if (match.Success)
                            {
                                string instrumentSymbol = match.Groups["instrument"].Value;
                                string exchangeName = match.Groups["exchange"].Value;
                                FuturesContractResponse fc = GetContractInfo(instrumentSymbol);
                                // The instrument takes its description, currency, expiration,
                                // multiplier, ticker and exchange from the contract data, with no
                                // option and a strike of 0.
                                var instrument = _ImportContext.DatabaseService.EnsureInstrument(instrumentSymbol, fc.Description,
                                    fc.Currency, InstrumentType.Future, OptionType.None, fc.ExpirationDate,
                                    Convert.ToDecimal(fc.Multiplier), 0, fc.Ticker, fc.Exchange);
                                // The row's Exchange ID is passed as the trade's last argument.
                                statement.Add(new Statement.Trade(instrument, time, volume,
                                    price, commission, "", exchangeId));
                                // For a non-base currency, asks the statement to fetch a
                                // conversion rate at the execution time.
                                if (fc.Currency != statement.BaseCurrency)
                                {
                                    statement.AddConversionRateDownloadCandidate(fc.Currency, time);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Reports the row text and the exception message, then continues with the
                        // next row.
                        _ImportContext.FeedbackService.AddStatusText(
                            string.Format("Unable to parse line: {0}  message: {1}", line, e.Message),
                            Feedback.MessageType.Error);
                    }
                }
            }
            statements.AddRange(statementDict.Values.ToArray());
        }
        /// <summary>
        /// The broker name this importer reports to the base class.
        /// </summary>
        protected override string GetBrokerOnlineName()
        {
            return "ATAS";
        }
    }
}
