/*
 * Imports trades from pipe-delimited text trade logs that the user picks, producing one Statement
 * per file. DoImport reads the base currency and shows a multi-select file dialog on the UI
 * thread. It then hands each path to ParseFile, which opens the file (offering retry on I/O
 * errors) and passes every non-empty line to ParseLine. ParseLine dispatches on the record type in
 * the first field: account-info rows set the statement's account ID, and trade rows go to
 * ParseTradeLine, which parses them with en-US rules and appends a Statement.Trade. Currency is
 * shared state that DoImport sets and ParseFile reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Common.Feedback;

using System.Text.RegularExpressions;
using static InteractiveBrokers.CommonFunctions;

namespace InteractiveBrokers
{
	public class InteractiveBrokersTradelogImporter : IImportPlugin
	{
		#region IImportPlugin Members

        const string _TxtFilter = "Txt files (*.txt)|*.txt|All files (*.*)|*.*";
        ImportContext _Services;
        /// <summary>
        /// Base currency stamped on each new statement; it starts as "USD" and is replaced by the
        /// database base currency at the start of every DoImport.
        /// </summary>
        string Currency = "USD";

        void IImportPlugin.Initialize(ImportContext services) 
        {
            _Services = services;
        }

        void IImportPlugin.Destruct()
        {
        }

        string IImportPlugin.ShortDescription
        {
            get { return "Interactive Brokers TradeLog file importer"; }
        }

        string IImportPlugin.ID
        {
            get { return "InteractiveBrokers_TradeLog"; }
        }

        string IImportPlugin.FirstButtonText
        {
            get { return "Import"; }
        }

        string IImportPlugin.SecondButtonText
        {
            get { return ""; }
        }

        string IImportPlugin.ThirdButtonText
        {
            get { return ""; }
        }

        bool IImportPlugin.FirstButtonEnabled
        {
            get { return true; }
            
        }

        bool IImportPlugin.SecondButtonEnabled
        {
            get { return false; }
        }

        bool IImportPlugin.ThirdButtonEnabled
        {
            get { return false; }
        }

        bool IImportPlugin.HasSetup
        {
            get { return false; }
        }

        bool IImportPlugin.Hidden
        {
            get { return true; }
        }

        void IImportPlugin.ShowSetup()
        {
        }

        List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton button)
        {
            this._Services = services;
			List<Statement> statements = new List<Statement>();
			Currency = services.DatabaseService.GetBaseCurrency();
			
			string[] fileNames = null;

			// The dialog is created inside MarshallToUIThread because WinForms dialogs need the UI
			// thread. fileNames stays null when the user cancels, and then an empty list is
			// returned.
			services.FeedbackService.MarshallToUIThread(() =>
			{
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Filter = _TxtFilter;
                    openFileDialog.Multiselect = true;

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
					// One Statement per selected file, in the dialog's order, even when a file
					// yields no trades.
					statements.Add(ParseFile(fileName));
				}
			}

			return statements;
        }

        Statement ParseFile(string fileName)
        {
            Statement statement = new Statement();
            statement.BaseCurrency = Currency;
            bool shouldRetry = false;
            StreamReader sr = null;
            do
            {
                // Opening is retried as long as the user answers Retry. Only IOException is
                // handled here. On Cancel the statement is returned with its base currency but no
                // trades.
                try
                {
                    sr = new StreamReader(fileName);
                    shouldRetry = false;
                }
                catch (IOException)
                {
                    if (_Services.FeedbackService.ShowMessage("Unable to open file.", "", MessageBoxButtonsEx.RetryCancel, MessageBoxIconEx.Warning) == DialogResultEx.Retry)
                    {
                        shouldRetry = true;
                    }
                    else
                    {
                        return statement;
                    }
                }
            } while (shouldRetry);

			// The do-while calls ReadLine once even for an empty file. ReadLine then returns null,
			// which IsNullOrEmpty skips, just as it skips blank lines.
			do
			{
                string line = sr.ReadLine();
                if (!string.IsNullOrEmpty(line))
                {
                    // Any failure on one line (short row, bad number or date, unknown asset type)
                    // becomes a warning and the line is dropped, so one bad row does not abort the
                    // file.
                    try
                    {
                        ParseLine(line, statement);
                    }
                    catch
                    {
                        _Services.FeedbackService.AddStatusText($"Unable parse line: {line}", MessageType.Warning);
                    }
                }
            } while (!sr.EndOfStream);

            sr.Close();
            return statement;
        }

		/// <summary>
		/// Field 0 is tested against both suffixes independently. A row matching neither suffix is
		/// ignored with no warning. A later trade row can overwrite the account ID set by an
		/// ACT_INF row.
		/// </summary>
		public void ParseLine(string line, Statement statement)
		{                    
            string[] splitResult = line.Split('|');
			
			//HEADER
			string entryType = splitResult[0];

            if(entryType.EndsWith("TRD"))
			{
				ParseTradeLine(splitResult, line, statement);
			}

			if (entryType.EndsWith("ACT_INF"))
			{
			    statement.AccountID = splitResult[1];
			}
		}

        private void ParseTradeLine(string[] splitResult, string line, Statement statement)
        {
            CultureInfo culture = new CultureInfo("en-US");
            string rowType = splitResult[0];
            string ordreRef = splitResult[1];
            string Action = splitResult[2];
            // If field 1 starts with an uppercase letter, it is not used as the trade reference; a
            // hash of the whole line replaces it. Otherwise field 1 becomes the statement's
            // account ID and is also kept as the trade's reference. Fields 5 and 13 are never
            // read.
            if (re.Match(ordreRef).Success)
            {
                ordreRef = CommonFunctions.CreateHashCode(line);
            }
            else
            {
                statement.AccountID = ordreRef;
            }            
            string Symbol = splitResult[3];
            string Tradingclass = splitResult[4];
            string type = splitResult[6];
            string date = splitResult[7];
            string time = splitResult[8];				                
            // Date and time are joined with '|' only to fit the ParseExact pattern. The date must
            // be eight digits (year, month, day) and the time 24-hour with seconds; otherwise the
            // line is dropped.
            DateTime tradeTimeNTimezone = DateTime.ParseExact(date + "|" + time, "yyyyMMdd|HH:mm:ss", culture.DateTimeFormat);

            string CurrencyPrimary = splitResult[9];
            // With en-US rules '.' is the decimal separator, so "1234.50" parses to 1234.50.
            decimal Qty = Decimal.Parse(splitResult[10], culture);
            decimal Price = Decimal.Parse(splitResult[11], culture);
            decimal Commission = Decimal.Parse(splitResult[12], culture);                                            
            decimal Multiplier = Decimal.Parse(splitResult[14], culture);
            decimal FXRateToBase = Decimal.Parse(splitResult[15], culture);

            InstrumentType instype = GetTradeType(rowType);
            DateTime expDate = DateTime.MinValue;
            decimal underlyingStrikePrice = default(decimal);
            OptionType optype = OptionType.None;
            if (instype == InstrumentType.Option || instype == InstrumentType.FutureOption)
            {
                CommonFunctions.GetOptionData(Symbol, out expDate, out underlyingStrikePrice, out optype);
            }

            if (instype == InstrumentType.Feature)
            {
                expDate = CommonFunctions.GetExpirationDateFuture(Symbol);
            }

            statement.SetCurrencyRate(tradeTimeNTimezone, CurrencyPrimary, FXRateToBase);

            Statement.Trade trade = new Statement.Trade(tradeTimeNTimezone, Action, Symbol, Qty, Price, Commission, CurrencyPrimary, instype, Tradingclass, Multiplier, type, expDate, optype, underlyingStrikePrice, ordreRef);
            statement.Trades.Add(trade);
        }


        /// <summary>
        /// The prefixes are checked in order and the first match wins; for example, a row type
        /// starting "FUT" gives Feature. An unknown prefix throws IBException(ParseError), which
        /// ParseFile reports as an unparsable line.
        /// </summary>
        private InstrumentType GetTradeType(string type)
        {
            if (type.StartsWith("STK"))
            {
                return InstrumentType.Stock;
            }
            if (type.StartsWith("FUT"))
            {
                return InstrumentType.Feature;
            }
            if (type.StartsWith("FOP"))
            {
                return InstrumentType.FutureOption;
            }
            if (type.StartsWith("OPT"))
            {
                return InstrumentType.Option;
            }
            if (type.StartsWith("CASH"))
            {
                return InstrumentType.Forex;
            }
            if (type.StartsWith("WAR"))
            {
                return InstrumentType.Warrant;
            }
            throw new IBException("Unable to parse asset category type", IBException.Type.ParseError);
        }

        Regex re = new Regex(@"^[A-Z].*$");
        #endregion
    }
}
