/*
 * Turns broker CSV exports into statements for the journal. DoImport asks for one or more files,
 * ParseFile reads each one line by line, and ParseLine routes every line by its comma count to
 * ParseTrade or ParseLastPrice, which append to that file's statement. Every statement is in AUD,
 * and every symbol gets the .AX suffix. A failure inside either row parser is caught in ParseLine
 * and the raw line is kept as a bad line, so one malformed row never stops the rest of the file.
 */
namespace CommSec
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;
    using PriraTor.Common;
    using PriraTor.Plugin.Import;
    using PriraTor.Plugin.Model;

    public class CommSecImporter : IImportPlugin
    {
        /// <summary>
        /// en-AU formatting is used for every decimal parse and for the date pattern, so numbers
        /// and dates follow Australian conventions.
        /// </summary>
        private CultureInfo _Culture = new CultureInfo("en-AU");
        private const string _CSVDialogFilter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
        private ImportContext _TDServices;

        void IImportPlugin.Initialize(ImportContext services)
        {
            _TDServices = services;
        }

        void IImportPlugin.Destruct() {
        }

        string IImportPlugin.ShortDescription {
            get {
                return "Commonwealth Securities";
            }
        }

        string IImportPlugin.ID {
            get {
                return "Commonwealth Securities";
            }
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
            get { return false; }
        }

        void IImportPlugin.ShowSetup()
        {
        }

        /// <summary>
        /// Returns one statement per chosen file, in the dialog's order, or an empty list if the
        /// dialog isn't confirmed; the button argument is never read.
        /// </summary>
        List<Statement> IImportPlugin.DoImport(ImportContext importContext, ImportButton button)
        {
            _TDServices = importContext;
            var statements = new List<Statement>();
            using (var ofd = new OpenFileDialog())
            {
                ofd.Multiselect = true;
                ofd.Filter = _CSVDialogFilter;
                if (importContext.FeedbackService.ShowDialog(ofd) == DialogResult.OK)
                {
                    foreach (var file in ofd.FileNames)
                    {
                        statements.Add(ParseFile(file));
                    }
                }
            }
            return statements;
        }

        private Statement ParseFile(string fileName)
        {
            var statement = new Statement();
            statement.BaseCurrency = "AUD";
            var success = false;
            StreamReader sr = null;

            // The loop repeats only while the user picks Retry after an IOException; Cancel
            // returns a statement with no trades or prices.
            do
            {
                try
                {
                    sr = new StreamReader(fileName);
                    success = false;
                }
                catch (IOException)
                {
                    if (
                        MessageBox.Show(null, "Unable to open file.", "", MessageBoxButtons.RetryCancel) ==
                        DialogResult.Retry)
                    {
                        success = true;
                    }
                    else
                    {
                        return statement;
                    }
                }
            } while (success);

            string line;

            using (sr)
            {
                // Blank lines are skipped, and on an empty file the first ReadLine returns null,
                // which the same check skips.
                do
                {
                    line = sr.ReadLine();
                    if (!string.IsNullOrEmpty(line))
                    {
                        ParseLine(line, statement);
                    }
                } while (!sr.EndOfStream);
            }

            return statement;
        }

        private void ParseLine(string line, Statement statement)
        {
            try
            {
                var elements = line.Split(new[] { ',' });
                // Ten fields mark a trade row and eight a last-price row; any other count, such as
                // a header, is dropped without being recorded as a bad line.
                if (elements.Length == 10)
                {
                    ParseTrade(elements, statement);
                }
                else if (elements.Length == 8)
                {
                    ParseLastPrice(elements, statement);
                }
                else
                {
                    return;
                }
            }
            catch
            {
                statement.BadLines.Add(line);
            }
        }

        private void ParseTrade(string[] elements, Statement statement)
        {
            //            CBAU	      2/11/2016	BUY	     TRADING CORP. OF N	410	     575.73	     19.95	     1235		603.56		1410422	 *B07*
            var narration = elements[0].Trim();
            // The pattern takes a one- or two-digit day and month; a row that doesn't match throws
            // and ends up among the bad lines.
            var dt = DateTime.ParseExact(elements[1], "d/M/yyyy", _Culture.DateTimeFormat);
            var buySell = elements[2].Trim();
            var symbol = elements[3].Trim() + ".AX";
            var unitCount = decimal.Parse(elements[4],_Culture);
            var unitCost = decimal.Parse(elements[5],_Culture);
            var brokerage = decimal.Parse(elements[6], _Culture);
            var tradeAmount = decimal.Parse(elements[7], _Culture);
            // The rate is the settled amount over the AUD cost. For example, 100 units at 10.00
            // with 19.95 brokerage and an amount of 1019.95 give 1; an amount of 1500 gives about
            // 1.4706. Any row not starting with B is treated as a sale, which subtracts the
            // brokerage.
            var fxRate = 1M;
            if (buySell.StartsWith("B"))
            {
                fxRate = tradeAmount / (unitCost * unitCount + brokerage);
            }
            else
            {
                fxRate = tradeAmount / (unitCost * unitCount - brokerage);
            }
            // Math.Round on a decimal uses banker's rounding, so 1.4706 becomes 1.47 and an exact
            // midpoint goes to the even digit.
            fxRate = Math.Round(fxRate, 2);
            // 1M and 1.0M are equal in value; the assignment only gives the decimal a scale of one
            // decimal place.
            if (fxRate == 1M) fxRate = 1.0M;
            // Only an S prefix negates the count, so sales are stored as negative quantities.
            if (buySell.StartsWith("S"))
            {
                unitCount *= -1.0M;
            }
            var instrumentType = InstrumentType.Stock;
            // Any rounded rate other than 1 marks the trade as FX.
            if (fxRate != 1M)
            {
                instrumentType = InstrumentType.FX;
            }
            var trade = new Statement.Trade(
                dt, 
                symbol, 
                symbol, 
                unitCount, 
                fxRate, 
                unitCost, 
                "AUD", 
                instrumentType, 
                "ASX", 
                brokerage, 
                "", 
                DateTime.MinValue, 
                narration);
            statement.Trades.Add(trade);
        }

        private void ParseLastPrice(string[] elements, Statement statement)
        {
            //            CGF          20 Dec       672           AUD
            var symbol = elements[0].Trim() + ".AX";
            // Column four holds the price, and the price is stamped with the current time rather
            // than a date from the file.
            var lastPrice = decimal.Parse(elements[4], _Culture);
            var price = new Statement.InstrumentPrice(
                DateTime.Now, 
                symbol,
                symbol,
                1M, 
                "AUD",
                InstrumentType.Stock, 
                DateTime.MinValue,
                OptionType.NA,
                0M,
                "0",
                lastPrice,
                1M,
                symbol);
            statement.InstrumentPrices.Add(price);
        }
    }
}
