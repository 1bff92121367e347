/*
 * Imports futures fills from Vision Financial spreadsheet or CSV exports as one Statement per
 * accepted table. Initialize loads a per-trade commission from the secure container, ShowSetup
 * lets the user change it, and the Commission setter writes every change back. DoImport asks for
 * files on the UI thread, then ParseFile reads each file into a DataSet. Each table that passes
 * ColumnsAreOK goes to ProcessDataTable, which turns rows into trades. _ImportContext is shared by
 * these methods and is set by both Initialize and DoImport before any parsing reads it.
 */
using System;
using System.Linq;
using System.Data;
using System.Text;
using System.Net.Http;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using System.Collections.Generic;
using Excel;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using PriraTor.Plugin.Utils;

using PriraTor.Plugin.Model;

using PriraTor.Plugin.Import;
using PriraTor.Common.Feedback;

using IETFLanguages = System.Collections.Generic.Dictionary<string, string>;
using System.Net.Http.Formatting;
using static PriraTor.Plugin.Import.FutureContracts;
using PriraTor.Common;

namespace ExcelBasedImporters
{
    public class VisionFinancial : IImportPlugin
    {
        /// <summary>
        /// File dialog filter made of label|pattern pairs: spreadsheets and CSV first, then any
        /// file, which ParseFile treats as CSV.
        /// </summary>
        private const string _XLSDialogFilter = "Excel files (*.xls;*.xlsx;*.csv)|*.xls;*.xlsx;*.csv|All files (*.*)|*.*";
        private ImportContext _ImportContext;
        /// <summary>
        /// Key under which the commission is stored as a string; Initialize reads it back and the
        /// Commission setter writes it.
        /// </summary>
        private const string _CommissionKey = "VisionCommission";
        private Dictionary<string, int> _Header = new Dictionary<string, int>();
        /// <summary>
        /// Default per-trade commission, kept when no stored value parses.
        /// </summary>
        private decimal _Commission = 2.14M;
        private bool _FirstButtonEnabled;
        private FutureContracts _FuturesContracts;
        /// <summary>
        /// Fixed en-US culture used for Time, OrderID, nFilled and FillPrice, so dot decimals and
        /// month-first dates parse the same whatever the user's regional settings.
        /// </summary>
        private System.Globalization.CultureInfo _Culture = new System.Globalization.CultureInfo("en-Us");

        /// <summary>
        /// Created on first use and then reused for every row of every file.
        /// </summary>
        protected FutureContracts FuturesContracts
        {
            get
            {
                if (_FuturesContracts == null)
                    _FuturesContracts = new FutureContracts();
                return _FuturesContracts;
            }
        }

        /// <summary>
        /// Exact header texts expected in each table; only some are required by ColumnsAreOK,
        /// ExchangeName is read only when present, and the rest are not read.
        /// </summary>
        private class ColumnNames
        {
            public const string Time = "Time";
            public const string OrderID = "OrderID";
            public const string State = "State";
            public const string TradeType = "TradeType";
            public const string OrderType = "OrderType";
            public const string ContractName = "ContractName";
            public const string ContractDate = "ContractDate";
            public const string ExchangeName = "ExchangeName";
            public const string Price = "Price";
            public const string nFilled = "nFilled";
            public const string FillPrice = "FillPrice";
            public const string AveragePrice = "AveragePrice";
            public const string NetPos = "NetPos";
            public const string NetProfit = "NetProfit";
            public const string CumulativeProfit = "CumulativeProfit";
            public const string TotalProfit = "TotalProfit";
        }

        /// <summary>
        /// The setter persists only when the value actually changes and a context exists, so
        /// assigning the current value writes nothing; it stores value.ToString() in the current
        /// culture, matching the current-culture TryParse in Initialize.
        /// </summary>
        private decimal Commission
        {
            get { return _Commission; }
            set
            {
                if (_Commission != value)
                {
                    _Commission = value;
                    if (_ImportContext != null)
                        _ImportContext.SecureContainer.AddData(_CommissionKey, value.ToString());
                }
            }
        }

        /// <summary>
        /// Any stored value that parses replaces the default, for example a stored "1.5" sets
        /// Commission to 1.5. A missing or unparsable value leaves 2.14, and in both cases the
        /// first button is enabled.
        /// </summary>
        void IImportPlugin.Initialize(ImportContext services)
        {
            _ImportContext = services;
            decimal commission = 2.14M;

            if (decimal.TryParse(services.SecureContainer.GetData(_CommissionKey), out commission))
            {
                Commission = commission;
                _FirstButtonEnabled = true;
            }
            else
            {
                _FirstButtonEnabled = true;
                Commission = 2.14m;
            }
        }
        void IImportPlugin.Destruct()
        {
        }

        string IImportPlugin.ShortDescription
        {
            get { return "Vision Financial"; }
        }

        string IImportPlugin.ID
        {
            get { return "Vision Financial_ID"; }
        }

        string IImportPlugin.FirstButtonText
        {
            get { return "Vision Financial Excel file"; }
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
            get { return _FirstButtonEnabled; }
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
            get { return true; }
        }

        bool IImportPlugin.Hidden
        {
            get { return false; }
        }

        /// <summary>
        /// The dialog starts with the current commission; only OK applies the edited value, which
        /// the setter then persists.
        /// </summary>
        void IImportPlugin.ShowSetup()
        {
            using (SetupXtraForm setup = new SetupXtraForm())
            {
                setup.Commission = Commission;
                if (setup.ShowDialog() == DialogResult.OK)
                {
                    Commission = setup.Commission;
                    _FirstButtonEnabled = true;
                }
            }
        }

        /// <summary>
        /// Only the first button can be enabled, so buttonClicked is not consulted.
        /// </summary>
        List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton buttonClicked)
        {
            _ImportContext = services;
            List<Statement> res = new List<Statement>();

            string[] fileNames = null;

            // The file dialog runs through MarshallToUIThread; fileNames is captured by the
            // lambda, and the code after it reads the result once this call returns.
            services.FeedbackService.MarshallToUIThread(() =>
            {
                using (OpenFileDialog fd = new OpenFileDialog())
                {
                    fd.Multiselect = true;
                    fd.Filter = _XLSDialogFilter;
                    if (fd.ShowDialog() == DialogResult.OK)
                    {
                        fileNames = fd.FileNames;
                    }
                }
            });

            // A cancelled dialog leaves fileNames null and yields an empty list; otherwise files
            // are parsed in selection order and their statements are concatenated.
            if (fileNames != null)
            {
                foreach (string fileName in fileNames)
                {
                    res.AddRange(ParseFile(fileName));
                }
            }

            return res;
        }

        /// <summary>
        /// A file that cannot be opened is reported and gives no statements, so the remaining
        /// selected files still import.
        /// </summary>
        private List<Statement> ParseFile(string filename)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            List<Statement> statements = new List<Statement>();
            FileStream stream;
            try
            {
                stream = File.Open(filename, FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                _ImportContext.FeedbackService.AddStatusText("Error opening file. Please check that the file is not opened by another application.", MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText(ex.Message, MessageType.Error);
                return statements;
            }
            // xlsx stays true for .xlsx and CSV input; only the .xls branch clears it before it is
            // passed to ProcessDataTable.
            bool xlsx = true;
            DataSet ds;
            try
            {
                // The extension alone picks the reader; anything that is not .xlsx or .xls,
                // including files chosen under "All files", is read as CSV.
                if (filename.EndsWith("xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    IExcelDataReader excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream);
                    excelReader.IsFirstRowAsColumnNames = true;
                    ds = excelReader.AsDataSet();
                }
                else if (filename.EndsWith("xls", StringComparison.OrdinalIgnoreCase))
                {
                    IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                    xlsx = false;
                    excelReader.IsFirstRowAsColumnNames = true;
                    ds = excelReader.AsDataSet();
                }
                else
                {
                    // The CSV separator comes from the current culture's list separator, for
                    // example "," in en-US and ";" in many European locales, while cell values are
                    // later parsed with en-US.
                    CSVReader csvReader = new CSVReader(new StreamReader(stream));
                    csvReader.ListSeparator = culture.TextInfo.ListSeparator;
                    ds = new DataSet();
                    ds.Tables.Add(csvReader.GetDataTable(true));
                }
            }
            finally
            {
                // The stream is closed even when a reader throws; such an exception is not caught
                // here and leaves ParseFile.
                stream.Close();
            }
            // Every table in the DataSet is checked on its own; tables missing a required column
            // add no statement.
            foreach (DataTable dt in ds.Tables)
            {
                if (ColumnsAreOK(dt))
                {
                    _ImportContext.FeedbackService.AddStatusText("Processing statement...", MessageType.Information);
                    statements.Add(ProcessDataTable(dt, xlsx));
                }
            }

            return statements;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first missing column, passing
        /// MessageType.Error and the context to CheckColumn for each.
        /// </summary>
        private bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.Time, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.OrderID, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.State, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.TradeType, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.OrderType, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.ContractName, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.ContractDate, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.nFilled, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.FillPrice, table, MessageType.Error, _ImportContext)) return false;
            return true;
        }

        /// <summary>
        /// Rows whose State is "PartialFilled" or whose OrderID is empty produce no trade; every
        /// other row must parse or it is reported and skipped.
        /// </summary>
        private Statement ProcessDataTable(DataTable table, bool xlsx)
        {
            Statement stmnt = new Statement();
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();

            foreach (DataRow row in table.Rows)
            {
                if (!(Convert.ToString(row[ColumnNames.State], _Culture) == "PartialFilled"))
                {
                    if (!string.IsNullOrEmpty(Convert.ToString(row[ColumnNames.OrderID], _Culture)))
                    {
                        // DateTime.Parse throws on an unparsable Time, and this method has no
                        // handler for it.
                        DateTime date = DateTime.Parse(Convert.ToString(row[ColumnNames.Time], _Culture), _Culture);
                        string tradeId = Convert.ToString(row[ColumnNames.OrderID], _Culture);
                        decimal quantity;
                        // NumberStyles.Any accepts thousands separators, currency symbols and
                        // parentheses; a value that still fails is reported and the row skipped.
                        if (!decimal.TryParse(Convert.ToString(row[ColumnNames.nFilled], _Culture), System.Globalization.NumberStyles.Any, _Culture, out quantity))
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unable to parse nFilled column", MessageType.Warning);
                            continue;
                        }
                        // Short fills become negative quantities, for example nFilled 3 with
                        // TradeType "Short" gives -3. The direct string casts here and below
                        // require string cells.
                        if ((string)row[ColumnNames.TradeType] == "Short")
                            quantity *= -1;
                        string ticker = (string)row[ColumnNames.ContractName];
                        string contratDate = (string)row[ColumnNames.ContractDate];
                        // Before the futures lookup, the identifier is simply the ticker followed
                        // by the contract date text.
                        string identifier = ticker + contratDate;
                        decimal multiplier = 1;
                        InstrumentType instrumentType = InstrumentType.Stock;
                        string exchange = table.Columns.Contains(ColumnNames.ExchangeName) ? Convert.ToString(row[ColumnNames.ExchangeName], _Culture) : "";

                        DateTime contractDate = DateTime.MinValue;
                        // A non-empty ContractDate turns the row into a future: the expiration
                        // date comes from GetExpirationDate with the contract's ExpirationMethod,
                        // and the contract also supplies the multiplier and description. Otherwise
                        // the row stays a stock with multiplier 1 and expiration
                        // DateTime.MinValue.
                        if (!string.IsNullOrEmpty(contratDate))
                        {
                            Contract ct = FuturesContracts.GetContractInformation(ticker);
                            contractDate = GetExpirationDate(ticker, contratDate, ct.ExpirationMethod);
                            multiplier = ct.Multiplier;
                            identifier = ct.Description;
                            instrumentType = InstrumentType.Future;
                        }

                        decimal price;
                        if (!decimal.TryParse(Convert.ToString(row[ColumnNames.FillPrice], _Culture), System.Globalization.NumberStyles.Any, _Culture, out price))
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unable to parse FillPrice column", MessageType.Warning);
                            continue;
                        }
                        // The symbol is always ticker plus contract date, even for futures, and
                        // the currency is always USD. Every trade carries the same configured
                        // commission regardless of quantity, and OrderID serves as the trade id.
                        Statement.Trade trade = new Statement.Trade(date, ticker + contratDate, identifier, quantity, multiplier, price, "USD", instrumentType, exchange, Commission, "", tradeId);

                        trade.ExpirationDate = contractDate;
                        // OrderType is kept as a tag on the trade.
                        trade.Tags.Add((string)row[ColumnNames.OrderType]);
                        stmnt.Trades.Add(trade);
                    }
                }
            }
            return stmnt;
        }

        /// <summary>
        /// Each cell is cast to string, so every cell in the row must be a string.
        /// </summary>
        private string RowToString(DataRow row)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string item in row.ItemArray)
                sb.Append(item);
            return sb.ToString();
        }
    }
}
