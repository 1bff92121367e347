/*
 * Imports Takion execution logs: DoImport asks for a trade date and then for files on the UI
 * thread, and each file is read from xlsx, xls or CSV into tables whose first row gives the column
 * names. Each table that passes ColumnsAreOK becomes one statement, and each row becomes a stock
 * trade whose time of day comes from Sent and whose date is the one the user picked.
 * _ImportContext is set by Initialize and again by DoImport, and the parsing and column-check
 * methods read it afterwards. _Culture fixes how dates and numbers are read, whatever the
 * machine's regional settings are.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Excel;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    /// <summary>
    /// Imports Takion execution logs, which hold times but no date; the user supplies the date
    /// before any file is chosen.
    /// </summary>
    public class Takion : IImportPlugin
    {
        /// <summary>
        /// The filter also lists csv, because ParseFile sends any extension other than xls or xlsx
        /// to the CSV reader.
        /// </summary>
        private const string _XLSDialogFilter = "Excel files (*.xls;*.xlsx;*.csv)|*.xls;*.xlsx;*.csv" +
                                                "|All files (*.*)|*.*";

        private ImportContext _ImportContext;
        private bool _FirstButtonEnabled;

        private class ColumnNames
        {
            public const string Symbol          = "Symbol";
            public const string Side            = "Side";
            public const string Size            = "Size";
            public const string OrdSize         = "OrdSize";
            public const string Price           = "Price";
            public const string OrdPrice        = "OrdPrice";
            public const string Sent            = "Sent";
            public const string Received        = "Received";
            public const string Delay           = "Delay";
            public const string Destination     = "Destination"; 
            public const string ExecMM          = "ExecMM";
            public const string ClientId        = "ClientId";
            public const string ClosedPnl       = "ClosedPnl";
            public const string ExeRef          = "ExeRef";
            public const string OrderId         = "OrderId";
            public const string Account         = "Account";
            public const string Liquidity       = "Liquidity";
        }

        /// <summary>
        /// DoImport stores the context again, so the one passed at import time is the one the
        /// parsing code uses.
        /// </summary>
        void IImportPlugin.Initialize(ImportContext services)
        {
            _ImportContext = services;
        }

        void IImportPlugin.Destruct()
        {
        }

        string IImportPlugin.ShortDescription
        {
            get { return "Takion (experimental)"; }
        }

        string IImportPlugin.ID
        {
            get { return "Takion_ID"; }
        }

        string IImportPlugin.FirstButtonText
        {
            get { return "Takion Excel file"; }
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

        bool IImportPlugin.Hidden { get { return false; } }

        bool IImportPlugin.HasSetup { get { return false; } }

        void IImportPlugin.ShowSetup()
        {
        }

        List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton buttonClicked)
        {
            _ImportContext = services;
            List<Statement> result = new List<Statement>();

            string[] fileNames = null;
            DateTime date = DateTime.UtcNow;
            // fileNames and date are read as soon as this call returns, so the code relies on both
            // dialogs having closed by then.
            services.FeedbackService.MarshallToUIThread(() =>
            {
                // The file dialog opens only after the date dialog is confirmed; cancelling the
                // date dialog leaves fileNames null and imports nothing.
                using ( TakionDateXtraForm dateForm = new TakionDateXtraForm() )
                {
                    if ( dateForm.ShowDialog() == DialogResult.OK )
                    {
                        using ( OpenFileDialog openFileDialog = new OpenFileDialog() )
                        {
                            openFileDialog.Multiselect = true;
                            openFileDialog.Filter = _XLSDialogFilter;
                            if ( openFileDialog.ShowDialog() == DialogResult.OK )
                            {
                                fileNames = openFileDialog.FileNames;
                            }
                        }
                        // If files are picked, this date replaces the DateTime.UtcNow default.
                        date = dateForm.Date;
                    }
                }
            } );

            if ( fileNames != null )
            {
                foreach ( string filename in fileNames )
                {
                    // One date applies to every file in the batch, so files from different days
                    // must be imported in separate runs.
                    result.AddRange( ParseFile( filename, date ) );
                }
            }
            return result;
        }

        private List<Statement> ParseFile(string filename, DateTime date)
        {
            List<Statement> result = new List<Statement>();

            FileStream fs;
            try
            {
                fs = File.Open(filename, FileMode.Open, FileAccess.Read);
            }
            catch(Exception ex)
            {
                _ImportContext.FeedbackService.AddStatusText("Error opening file. Please check that the file is not opened by another application.", MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText(ex.Message, MessageType.Error);
                return result;
            }

            DataSet dataSet;
            using ( fs )
            {
                // A name ending in "xlsx" is tested first and goes to the Open XML reader. Only
                // then does a name ending in "xls" go to the binary reader.
                if (filename.EndsWith("xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    var reader = ExcelReaderFactory.CreateOpenXmlReader(fs);
                    // The header row must become the column names, because ColumnsAreOK and
                    // ProcessDataTable look cells up by those names.
                    reader.IsFirstRowAsColumnNames = true;
                    dataSet = reader.AsDataSet();
                    reader.Dispose();
                }
                else if (filename.EndsWith("xls", StringComparison.OrdinalIgnoreCase))
                {
                    var reader = ExcelReaderFactory.CreateBinaryReader(fs);
                    reader.IsFirstRowAsColumnNames = true;
                    dataSet = reader.AsDataSet();
                    reader.Dispose();
                }
                else
                {
                    var reader = new CSVReader( new StreamReader(fs) );
                    // Fields are split on the machine's list separator, so a CSV saved under
                    // different regional settings may load as a single column and fail the column
                    // check.
                    reader.ListSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                    dataSet = new DataSet();
                    dataSet.Tables.Add( reader.GetDataTable( true ) );
                }
            }


            // Every sheet whose header has the required columns becomes its own statement; the
            // other sheets are reported by CheckColumn and skipped.
            foreach ( DataTable dataTable in dataSet.Tables )
            {
                if ( ColumnsAreOK( dataTable ) )
                {
                    // This status line is added once for each accepted table, before its rows are
                    // read.
                    _ImportContext.FeedbackService.AddStatusText( "Processing statement...", MessageType.Information );
                    result.Add( ProcessDataTable( dataTable, date ) );
                }
            }
            return result;
        }

        Dictionary<string, int> _Header = new Dictionary<string, int>();
        /// <summary>
        /// Decimal text is parsed in en-US form, so "1,234.50" reads as 1234.50 on any machine.
        /// Sent times are read the same way.
        /// </summary>
        System.Globalization.CultureInfo _Culture = new System.Globalization.CultureInfo( "en-US" );

        /// <summary>
        /// Every trade is imported as a USD stock with multiplier 1 and zero commission, whatever
        /// the file says.
        /// </summary>
        private Statement ProcessDataTable(DataTable table, DateTime date)
        {
            Statement result = new Statement();

            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            InstrumentType instrumentType = InstrumentType.Stock;
            foreach ( DataRow workingRow in table.Rows )
            {
                try
                {
                    bool success = true;

                    // A DBNull cell gives an empty string here, so a row with no symbol is not
                    // rejected at this step.
                    string symbol = workingRow[ ColumnNames.Symbol ].ToString();

                    decimal size = 0;
                    // A row whose size or price does not parse is reported and adds no trade.
                    success = success && TryParseDecimal( ColumnNames.Size, workingRow, ref size );
                    // The side test is exact and case-sensitive: with Side "S" and Size 100 the
                    // quantity becomes -100, but "s" or "Sell" stays +100.
                    string resultSide = workingRow[ ColumnNames.Side ].ToString();
                    // Both "S" and "T" count as sells.
                    if ( resultSide == "S" || resultSide == "T" )
                    {
                        size *= -1;
                    }
                    decimal resultPrice = 0;
                    // The && short-circuits, so when Size fails, Price is not parsed at all and
                    // the row goes straight to the warning.
                    success = success && TryParseDecimal( ColumnNames.Price, workingRow, ref resultPrice );
                    if ( !success )
                    {
                        _ImportContext.FeedbackService.AddStatusText( "Unable to parse line: " + Utils.RowToString( workingRow ), MessageType.Warning );
                        continue;
                    }

                    // Only the hour, minute and second of Sent are used; the time is placed on the
                    // date the user picked.
                    DateTime resultOpenTime = DateTime.Parse( workingRow[ ColumnNames.Sent ].ToString(), _Culture );
                    // The cast throws if ExecMM is empty (DBNull) or holds a number, and the row
                    // is then reported as unparsable.
                    string resultMarket = (string)workingRow[ColumnNames.ExecMM];

                    DateTime fill = date.AddHours( resultOpenTime.Hour ).AddMinutes( resultOpenTime.Minute ).AddSeconds( resultOpenTime.Second );
                    // The order ID and the size together form the comment that identifies the
                    // fill.
                    string comment = workingRow[ ColumnNames.OrderId ].ToString() + "_" + workingRow[ColumnNames.Size];
                    Statement.Trade trade = new Statement.Trade( fill, symbol, symbol, size, 1, resultPrice, "USD", instrumentType, resultMarket, 0, resultSide, comment );
                    result.Trades.Add( trade );
                }
                catch ( Exception )
                {
                    // An exception gives the same warning text as a failed parse, so the two cases
                    // cannot be told apart in the feedback.
                    _ImportContext.FeedbackService.AddStatusText( "Unable to parse line: " + Utils.RowToString( workingRow ), MessageType.Warning );
                }
            }

            return result;
        }

        /// <summary>
        /// Accepts text parsed in en-US with any number style, or a double or decimal cell as
        /// given; any other cell type, or a missing column, returns false and leaves value
        /// unchanged.
        /// </summary>
        protected bool TryParseDecimal(string columnName, DataRow row, ref decimal value)
        {
            // The column is checked first, because indexing a DataRow by a missing column name
            // throws.
            if ( row.Table.Columns.Contains( columnName ) )
            {
                object o = row[ columnName ];
                if ( o is string )
                {
                    // NumberStyles.Any also accepts currency signs, grouping separators and
                    // parentheses: "$1,234.50" gives 1234.50 and "(5)" gives -5. When this text
                    // fails to parse, TryParse sets value to 0 rather than leaving it unchanged.
                    return decimal.TryParse( (string)o, System.Globalization.NumberStyles.Any, _Culture, out value );
                }
                else if ( o is double )
                {
                    // Convert.ToDecimal throws OverflowException for doubles outside the decimal
                    // range. In ProcessDataTable, the row-level catch reports that row.
                    value = Convert.ToDecimal( (double)o );
                    return true;
                }
                else if ( o is decimal )
                {
                    value = (decimal)o;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requires OrdSize even though parsing never reads it, so a file without that column is
        /// rejected.
        /// </summary>
        private bool ColumnsAreOK(DataTable table)
        {
            // The checks stop at the first missing column, so a table lacking several columns
            // reports only the first one in this order.
            if ( !Utils.CheckColumn( ColumnNames.Symbol, table, MessageType.Error, _ImportContext ) ) return false;
            if ( !Utils.CheckColumn( ColumnNames.Side, table, MessageType.Error, _ImportContext ) ) return false;
            if ( !Utils.CheckColumn( ColumnNames.OrdSize, table, MessageType.Error, _ImportContext ) ) return false;
            if ( !Utils.CheckColumn( ColumnNames.Price, table, MessageType.Error, _ImportContext ) ) return false;
            if ( !Utils.CheckColumn( ColumnNames.Sent, table, MessageType.Error, _ImportContext ) ) return false;
            if ( !Utils.CheckColumn( ColumnNames.ExecMM, table, MessageType.Error, _ImportContext ) ) return false;
            if ( !Utils.CheckColumn( ColumnNames.OrderId, table, MessageType.Error, _ImportContext ) ) return false;
            if ( !Utils.CheckColumn( ColumnNames.Size, table, MessageType.Error, _ImportContext ) ) return false;
            return true;
        }
    }
}
