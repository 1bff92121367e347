/*
 * Imports semicolon-separated broker CSV files into Statement objects. DoImport shows a
 * multi-select file dialog on the UI thread and passes each chosen file to ParseFile, which reads
 * it line by line. ParseLine turns each row into a HUF-denominated Trade and appends it to the
 * statement. A row whose description matches the statement's last trade's note is merged into that
 * trade. Rows that throw while being parsed are kept in BadLines instead of stopping the import.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Import;
using PriraTor.Common;
using System.Windows.Forms;
using System.Globalization;

namespace PriraTor.EquitasImportPlugin
{
    using Trade = PriraTor.Plugin.Model.Statement.Trade;

    public class EquitasImporter : IImportPlugin
    {
        private const string _CSVDialogFilter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
        /// <summary>
        /// Numbers and dates are parsed with the Hungarian culture, so decimals use a comma
        /// separator.
        /// </summary>
        private CultureInfo _Culture = new System.Globalization.CultureInfo("hu-HU");

        /// <summary>
        /// Holds the context from the latest Initialize or DoImport call.
        /// </summary>
        private ImportContext _TDServices = null;

        void IImportPlugin.Initialize(ImportContext services)
        {
            _TDServices = services;
        }

        void IImportPlugin.Destruct()
        {
        }

        string IImportPlugin.ShortDescription { get { return "Equitas"; } }

        string IImportPlugin.ID { get { return "Equitas"; } } 

      string IImportPlugin.FirstButtonText { get { return "Import"; } }
      string IImportPlugin.SecondButtonText { get { return ""; } }
      string IImportPlugin.ThirdButtonText { get { return ""; } }
      bool IImportPlugin.FirstButtonEnabled { get { return true; } }
      bool IImportPlugin.SecondButtonEnabled { get { return false; } }
      bool IImportPlugin.ThirdButtonEnabled { get { return false; } }
      bool IImportPlugin.HasSetup { get { return false; } }
      bool IImportPlugin.Hidden { get { return false; } }

      void IImportPlugin.ShowSetup()
      {
      }

        List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton button)
        {
            _TDServices = services;
            List<Statement> result = new List<Statement>();
            string[] fileNames = null;
            // The dialog runs through the UI-thread marshaller. If the user cancels, fileNames
            // stays null and an empty list is returned.
            services.FeedbackService.MarshallToUIThread(() =>
            {
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Multiselect = true;
                    openFileDialog.Filter = _CSVDialogFilter;
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        fileNames = openFileDialog.FileNames;
                    }
                }
            });
            if (fileNames != null)
            {
                foreach (string file in fileNames)
                {
                    // Each file yields one statement. A file that could not be opened adds an
                    // empty statement.
                    result.Add(ParseFile(file));

                }
            }
            return result;
        }

        private Statement ParseFile(string fileName)
        {
            Statement result = new Statement();
            result.BaseCurrency = "HUF";

            bool retry = false;
            StreamReader sr = null;

            // Opening is retried for as long as the user picks Retry. Cancel returns the empty
            // statement.
            do
            {
                try
                {
                    sr = new StreamReader(fileName);

                    retry = false;
                }
                catch (IOException)
                {
                    if (MessageBox.Show("Unable to open file.", "", MessageBoxButtons.RetryCancel) == DialogResult.Retry)
                        retry = true;
                    else
                        return result;
                }
            }
            while (retry);
            // The do-while reads before it tests EndOfStream. ReadLine's null and blank lines are
            // both skipped by the emptiness check.
            do
            {
                string line = sr.ReadLine();
                if (!String.IsNullOrEmpty(line))
                {
                    ParseLine(line, result);
                }
            } while (!sr.EndOfStream);
            sr.Dispose();

            return result;
        }

        public void ParseLine(string line, Statement statement)
        {
            try
            {
                // The columns used are 0 instrument, 1 date, 2 quantity, 3 description, 5 price, 6
                // amount and 7 commission. Column 4 is ignored. Shorter rows are dropped silently
                // and are not recorded as bad lines.
                string[] lineItems = line.Split(';');
                if (lineItems.Length < 8)
                    return;
                string instrument = lineItems[0];
                // This skips the header row, recognised by its first-column label.
                if (instrument == "Értékpapír")
                    return;
                DateTime date = DateTime.ParseExact(lineItems[1], "yyyy-MM-dd", _Culture.DateTimeFormat);
                decimal quantity = decimal.Parse(lineItems[2], _Culture);
                string description = lineItems[3];
                decimal price = decimal.Parse(lineItems[5], _Culture);
                decimal amount = decimal.Parse(lineItems[6], _Culture);
                decimal commission = decimal.Parse(lineItems[7], _Culture);
                decimal multiplier = 1;
                string exchange = "BET";
                InstrumentType type = InstrumentType.Stock;

                // The multiplier is derived from the totals. For example, amount 50000 with price
                // 500 and quantity 10 gives 10, which makes it an option. Amount 5000 gives 1,
                // which stays a stock. A zero price or quantity makes the division throw, and the
                // row becomes a bad line.
                multiplier = Math.Abs(amount / (price * quantity));
                if (Math.Round(multiplier, 2) > 1)
                {
                    type = InstrumentType.Option;
                }
                // An instrument matching the pattern is reclassified as an OTC private company,
                // even if it was already marked as an option.
                if (_RegEx.IsMatch(instrument))
                {
                    type = InstrumentType.PrivateCompany;
                    exchange = "OTC";
                }

                // Only the most recently added trade is compared with the new row.
                Trade existingTrade= null;
                if (statement.Trades.Count > 0)
                    existingTrade = statement.Trades[statement.Trades.Count - 1];
                // A second row for the same ticker on the same day gets the previous trade's time
                // plus one minute. So same-day rows come out at 10:00, 10:01, 10:02, which keeps
                // their order. Every other row is timed at 10:00.
                if (existingTrade != null && existingTrade.Ticker == instrument)
                {
                    if (existingTrade.Date.Year == date.Year)
                    {
                        if (existingTrade.Date.Month == date.Month)
                        {
                            if (existingTrade.Date.Day == date.Day)
                            {
                                date = existingTrade.Date;
                                date = date.AddMinutes(1);
                            }
                            else
                                date = date.AddHours(10);
                        }
                        else
                            date = date.AddHours(10);
                    }
                    else
                        date = date.AddHours(10);

                }

                else
                    date = date.AddHours(10);

                Trade trade = new Trade(date, instrument, instrument, quantity, multiplier, price, "HUF", type, exchange,
                    commission, description, description);

                // The previous trade is replaced by the merged one, so merging can chain across
                // many consecutive rows. If the tickers differ, MergeTrades throws and the row is
                // recorded as a bad line.
                if (existingTrade != null && existingTrade.Note == description)
                {
                    trade = MergeTrades(existingTrade, trade);
                    statement.Trades.RemoveAt(statement.Trades.Count - 1);
                }

                statement.Trades.Add(trade);


            }
            catch 
            {
                // Any exception, including a format error, stores the raw line for reporting.
                statement.BadLines.Add(line);
            }
        }

        /// <summary>
        /// Date, multiplier, note and ID come from the first trade. Quantities and commissions are
        /// summed, and the price is quantity-weighted. For example, 10 at 100 plus 30 at 200 gives
        /// 40 at 175. Quantities that sum to zero make the division throw.
        /// </summary>
        private Trade MergeTrades(Trade trade1, Trade trade2)
        {
            if (trade1.Ticker != trade2.Ticker)
                throw new Exception("Fatal error. Cannot merge trades with different ticker");
            decimal totalQuantity = trade1.Quantity + trade2.Quantity;
            decimal avgPrice = (trade1.OriginalPrice * trade1.Quantity + trade2.OriginalPrice * trade2.Quantity) / totalQuantity;
            return new Trade(trade1.Date, trade1.Ticker, trade1.Name, 
                trade1.Quantity + trade2.Quantity, trade1.Multiplier, avgPrice, trade1.Currency, trade1.Type, trade1.Exchange, 
                trade1.CommissionInBaseCurrency + trade2.CommissionInBaseCurrency, trade1.Note, trade1.TransactionID);


        }

        /// <summary>
        /// The pattern matches names that begin with four digits, or with D followed by six digits.
        /// </summary>
        static Regex _RegEx = new Regex(@"(^\d{4}|^D\d{6}).*", RegexOptions.Compiled);
    }
}
