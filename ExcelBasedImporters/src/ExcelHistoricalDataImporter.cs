/*
 * Serves daily price bars to the host from spreadsheet or CSV files that the user picks.
 * Initialize subscribes OnNext to download commands. Each command opens a file dialog through
 * Download2, and ParseFile, ParseStream and ProcessDataTable read every accepted table into a
 * per-ticker cache. OnNext then publishes the cached bars for the requested ticker in date order,
 * with the last bar flagged. If the dialog is cancelled, the cache from the previous selection is
 * used again. Failures are sent both as status text and as a DataFeedStatusMessage for the
 * instrument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Excel;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

// ReSharper disable LocalizableElement

namespace ExcelBasedImporters
{
    public class ExcelHistoricalDataImporter : IDataFeedPlugin
    {
        /// <summary>
        /// Shows xls, xlsx, xml and csv files, with an all-files choice. Any file that does not end
        /// in xls or xlsx, xml included, goes through the CSV reader in ParseStream.
        /// </summary>
        private const string _XLSDialogFilter = "Excel files (*.xls;*.xlsx;*.xml;*.csv)|*.xls;*.xlsx;*.xml;*.csv|All files (*.*)|*.*";

        private class ColumnNames
        {
            public const string Date = "Date";
            public const string DateTime = "DateTime";
            public const string Ticker = "Ticker";
            public const string Open = "Open";
            public const string Close = "Close";
            public const string High = "High";
            public const string Low = "Low";
            public const string Volume = "Volume";
        }

        private ImportContext _ImportContext;
        private IDataFeedChannels _Channels;
        private IDisposable _subscription;
        /// <summary>
        /// Fixed to en-US and passed to every date and decimal parse, so parsing does not depend on
        /// the machine's culture. For CSV files only its name and list separator are logged. The
        /// CSV reader does not receive it.
        /// </summary>
        private readonly CultureInfo _Culture = new CultureInfo("en-US");

        /// <summary>
        /// Disposes any earlier subscription first, so calling Initialize again does not deliver
        /// each command twice.
        /// </summary>
        void IDataFeedPlugin.Initialize(ImportContext services, IDataFeedChannels channels)
        {
            _ImportContext = services;
            _Channels = channels;
            _subscription?.Dispose();
            _subscription = _Channels.DownloadElements.Subscribe(OnNext);
        }

        bool IDataFeedPlugin.Connect()
        {
            return true;
        }

        void IDataFeedPlugin.Disconnect()
        {
        }

        public bool Hidden => false;

        /// <summary>
        /// Cache maps the Ticker cell text to its bars. Lookups use the default dictionary
        /// comparer, so the instrument's ticker must match that text exactly, case included.
        /// </summary>
        private class LastLoadedData
        {
            public DateTime ImportDate = DateTime.Now;
            public Dictionary<string, List<HistoricalPrice>> Cache = new Dictionary<string, List<HistoricalPrice>>();
        }
        private LastLoadedData _Storage;
        /// <summary>
        /// Each download command opens the file dialog again, so each requested instrument prompts
        /// the user.
        /// </summary>
        private void OnNext(DownloadCommand command)
        {
            var instrument = command.Instrument;

            try
            {
                Download2();
                if (_Storage != null)
                {
                    List<HistoricalPrice> prices = null;
                    // A ticker that is not in the cache ends the request with a failure status.
                    if (_Storage.Cache.TryGetValue(instrument.Ticker, out prices))
                    {
                        // No list can be empty, because ProcessDataTable creates a list only when
                        // it adds a bar. So the last element, the latest date, always exists and
                        // gets the LastElement flag.
                        var ord = prices.OrderBy(x => x.Date).ToArray();
                        ord[ord.Count() - 1].LastElement = true;

                        foreach (var p in ord)
                        {
                            // Cached bars carry no instrument. The ID from the command is written
                            // on each bar before it is published.
                            p.InstrumentID = instrument.ID;
                            _Channels.PublishHistorical(p);
                        }
                    }
                    else
                    {
                        throw new KeyNotFoundException($"No prices loaded for {instrument.Ticker}");
                    }
                }
                else
                {
                    throw new InvalidOperationException("No prices loaded");
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user and also published as the status of the requested
                // instrument.
                _ImportContext.FeedbackService.AddStatusText(ex.Message, MessageType.Error);
                DataFeedStatusMessage message = new DataFeedStatusMessage(command.Instrument.ID, ex.Message, ex);
                _Channels.PublishStatus(message);
            }
        }

        void IDataFeedPlugin.ShowSetup()
        {
        }

        string IDataFeedPlugin.ShortDescription => "Excel (xls, xlsx, csv)";

        string IDataFeedPlugin.ID => "Excel_Historical";

        bool IDataFeedPlugin.HasSetup => false;

        /// <summary>
        /// Daily only, the same bar size that ProcessDataTable gives every price.
        /// </summary>
        IList<BarSize> IDataFeedPlugin.SupportedMethods { get => new List<BarSize>() { BarSize.Daily }; }

        IList<InstrumentType> IDataFeedPlugin.SupportedAssetCategories => new List<InstrumentType>()
        {
            InstrumentType.Stock, InstrumentType.Index, InstrumentType.Future, InstrumentType.Commodity,
            InstrumentType.CFD, InstrumentType.Bond, InstrumentType.Forex, InstrumentType.FutureOption,
            InstrumentType.Option, InstrumentType.Warrant
        };

        bool IDataFeedPlugin.SupportsRealTime => false;

        /// <summary>
        /// The dialog runs through MarshallToUIThread, and the lambda writes the chosen names into
        /// fileNames. If the dialog does not return OK, fileNames stays null and the existing cache
        /// is kept.
        /// </summary>
        private void Download2()
        {
            _ImportContext.FeedbackService.AddStatusText("Culture: " + _Culture.Name, MessageType.Info);
            string[] fileNames = null;
            _ImportContext.FeedbackService.MarshallToUIThread(() =>
            {
                using (var dialog = new System.Windows.Forms.OpenFileDialog())
                {
                    dialog.Multiselect = true;
                    dialog.Filter = _XLSDialogFilter;
                    var res = dialog.ShowDialog();
                    if (res == System.Windows.Forms.DialogResult.OK)
                    {
                        fileNames = dialog.FileNames;
                    }
                }
            });

            if (fileNames == null) { return; }

            // A new selection replaces the cache from the previous load.
            _Storage = null;

            foreach (var name in fileNames)
            {
                ParseFile(name);
            }
        }

        /// <summary>
        /// An open or read failure logs two lines: a general error text and the exception message.
        /// The stream is closed in every case.
        /// </summary>
        private void ParseFile(string filename)
        {
            FileStream stream = null;
            try
            {
                stream = File.Open(filename, FileMode.Open, FileAccess.Read);
                ParseStream(stream, filename);
            }
            catch (Exception ex)
            {
                _ImportContext.FeedbackService.AddStatusText(SR.EI_ErrorOpeningFile, MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText(ex.Message, MessageType.Error);
            }
            finally
            {
                if (stream != null) stream.Close();
            }
        }

        /// <summary>
        /// fileType holds the file name, and its ending picks the reader: "xlsx" uses the Open XML
        /// reader and "xls" uses the binary reader. With the first row as column names, header
        /// cells become the names that ColumnNames matches.
        /// </summary>
        private void ParseStream(Stream stream, string fileType)
        {
            try
            {
                DataSet dataTables;

                if (fileType.ToLower().EndsWith("xlsx"))
                {
                    IExcelDataReader excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream);
                    excelReader.IsFirstRowAsColumnNames = true;
                    dataTables = excelReader.AsDataSet();
                }
                else if (fileType.ToLower().EndsWith("xls"))
                {
                    IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream); 
                    excelReader.IsFirstRowAsColumnNames = true;
                    dataTables = excelReader.AsDataSet();
                }
                else
                {
                    var reader = new CSVReader(new StreamReader(stream));
                    _ImportContext.FeedbackService.AddStatusText($"Culture settings: {_Culture.EnglishName}", MessageType.Info, MessageCategory.Helpful);
                    _ImportContext.FeedbackService.AddStatusText($"List separator: {_Culture.TextInfo.ListSeparator}", MessageType.Info, MessageCategory.Helpful);
                    dataTables = new DataSet();
                    dataTables.Tables.AddRange(reader.GetDataTables(null, null));
                }

                foreach (DataTable table in dataTables.Tables)
                {
                    // Tables that fail the column check are skipped. Their missing columns have
                    // already been logged.
                    if (ColumnsAreOK(table))
                    {
                        ProcessDataTable(table);                       
                    }
                }
            }
            catch (Exception ex)
            {
                _ImportContext.FeedbackService.AddStatusText(ex.Message, MessageType.Error);
            }
        }

        /// <summary>
        /// Ticker, date and Close are required for each row. When Open, High or Low does not parse,
        /// it takes the close value. For example, a row with Close 10.5 and empty Open, High and
        /// Low gives a bar with all four prices at 10.5. Volume is 0 when its column is absent.
        /// </summary>
        private void ProcessDataTable(DataTable dataTable)
        {
            var now = DateTime.Now;
            // Every table of one selection is added to the same cache, which Download2 clears
            // before each new selection.
            if (_Storage == null)
            {
                _Storage = new LastLoadedData { ImportDate = now };
            }

            if (ColumnsAreOK(dataTable))
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    var row = dataTable.Rows[i];
                    try
                    {
                        var ticker = string.Empty;
                        bool parseResult = true &&
                            Utils.TryParseString(ColumnNames.Ticker, row, out ticker, true);

                        var dateCol = ColumnNames.Date;
                        // When a table has both Date and DateTime columns, DateTime wins.
                        if (dataTable.Columns.Contains(ColumnNames.DateTime))
                        {
                            dateCol = ColumnNames.DateTime;
                        }

                        var date = DateTime.UtcNow;

                        parseResult = parseResult && Utils.TryParseDate(dateCol, row, _Culture, out date);
                        var close = 0.0m;
                        bool rowParsed = parseResult &&
                            Utils.TryParseDecimal(ColumnNames.Close, row, _Culture, out close);
                        // A row whose ticker, date or close does not parse gives no bar.
                        if (!rowParsed) { continue; }
                        var open = close;
                        if (!Utils.TryParseDecimal(ColumnNames.Open, row, _Culture, out open))
                        {
                            open = close;
                        }
                        var high = close;
                        if (!Utils.TryParseDecimal(ColumnNames.High, row, _Culture, out high))
                        {
                            high = close;
                        }
                        var low = close;
                        if (!Utils.TryParseDecimal(ColumnNames.Low, row, _Culture, out low))
                        {
                            low = close;
                        }
                        var vol = 0.0m;
                        if (dataTable.Columns.Contains(ColumnNames.Volume))
                        {
                            Utils.TryParseDecimal(ColumnNames.Volume, row, _Culture, out vol);
                        }

                        // A value with no time of day is moved to 18:00 of the same day. Any other
                        // time is kept unchanged.
                        if (date.TimeOfDay == TimeSpan.Zero)
                        {
                            date = date.AddHours(18);
                        }

                        // Bars for one ticker build up across all the tables and files of a
                        // selection. Rows with the same date are all kept.
                        if (!_Storage.Cache.ContainsKey(ticker))
                        {
                            _Storage.Cache[ticker] = new List<HistoricalPrice>();
                        }

                        _Storage.Cache[ticker].Add(new HistoricalPrice(date, BarSize.Daily, open, close, high, low, vol));
                    }
                    catch (Exception ex)
                    {
                        // An exception in one row is logged with that row's text, and the
                        // remaining rows are still read.
                        _ImportContext.FeedbackService.AddStatusText($"Parse error of line {ExcelReader.RowToString(row, false)}, message: {ex.Message}", MessageType.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Every column is required except Volume, whose absence is logged only as a warning.
        /// Date can be replaced by DateTime.
        /// </summary>
        private bool ColumnsAreOK(DataTable table)
        {
            if (!table.Columns.Contains(ColumnNames.Date) &&
                !table.Columns.Contains(ColumnNames.DateTime))
            {
                _ImportContext.FeedbackService.AddStatusText("Date column is missing", MessageType.Error);
                return false;
            }
            // Checking stops at the first missing required column, so each call reports at most
            // one such column.
            if (!CheckColumn(ColumnNames.Ticker, table, MessageType.Error)) { return false; }
            if (!CheckColumn(ColumnNames.Open, table, MessageType.Error)) { return false; }
            if (!CheckColumn(ColumnNames.Close, table, MessageType.Error)) { return false; }
            if (!CheckColumn(ColumnNames.High, table, MessageType.Error)) { return false; }
            if (!CheckColumn(ColumnNames.Low, table, MessageType.Error)) { return false; }
            CheckColumn(ColumnNames.Volume, table, MessageType.Warning);

            return true;
        }

        /// <summary>
        /// Logs a missing column at the given severity and returns whether the column exists.
        /// </summary>
        private bool CheckColumn(string columnName, DataTable table, MessageType message)
        {
            bool res = table.Columns.Contains(columnName);
            if (!res)
            {
                _ImportContext.FeedbackService.AddStatusText($"{columnName} column is missing", message);
            }
            return res;
        }
    }
}
