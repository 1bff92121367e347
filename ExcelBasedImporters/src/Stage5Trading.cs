/*
 * Imports futures trades from statement files the user picks and turns them into Statement objects
 * for the host application. DoImport shows a multi-select file dialog on the UI thread and hands
 * each file to ParseFile. ParseFile loads .xlsx, .xls or delimited text into a DataSet and passes
 * the first table to ParseDataTable. ParseDataTable walks the rows and uses RealLength to tell
 * single-cell header rows (account and contract lines) from 8-cell and 9-cell trade rows, building
 * one Statement per file. A per-contract commission, edited in the setup form and kept in the
 * secure container, is applied to the 8-cell trade rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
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
    /// Implements IImportPlugin explicitly, so its members are reached only through the interface;
    /// only the first button is enabled, and DoImport does not look at which button was clicked.
    /// </summary>
    public class Stage5Trading : IImportPlugin
    {
        private const string _XLSDialogFilter = "Excel files (*.xls;*.xlsx)|*.xls;*.xlsx" +
                                                "|All files (*.*)|*.*";

        private ImportContext _ImportContext;

        /// <summary>
        /// Key for the per-contract commission in the secure container; Initialize reads it and the
        /// Commission setter writes it.
        /// </summary>
        const string _CommissionKey = "Stage5Commission";

        /// <summary>
        /// Commission per contract, turned into a negative cost proportional to quantity on 8-cell
        /// trade rows.
        /// </summary>
        private decimal _Commission;


        private FutureContracts _FuturesContracts;
        /// <summary>
        /// Built on first access from ParseDataTable and then reused for every later file.
        /// </summary>
        private FutureContracts FuturesContracts
        {
            get
            {
                if ( _FuturesContracts == null ) _FuturesContracts = new FutureContracts();
                return _FuturesContracts;
            }
        }

        void IImportPlugin.Initialize(ImportContext services)
        {
            _ImportContext = services;
            // decimal.TryParse leaves _Commission at 0 when the stored text does not parse, so an
            // unreadable stored value means no commission; both this parse and the setter's
            // ToString use the current culture.
            decimal.TryParse( services.SecureContainer.GetData( _CommissionKey ), out _Commission );
        }

        void IImportPlugin.Destruct()
        {
            
        }

        string IImportPlugin.ShortDescription
        {
            get { return "Stage5Trading"; }
        }

        string IImportPlugin.ID
        {
            get { return "Stage5Trading"; }
        }

        string IImportPlugin.FirstButtonText
        {
            get { return "Stage5Trading Excel Statement"; }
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

        bool IImportPlugin.HasSetup { get { return true; } }

        bool IImportPlugin.Hidden { get { return false; } }

        void IImportPlugin.ShowSetup()
        {
            // The form runs on the UI thread, and the accepted value goes through the Commission
            // property so it is also persisted.
            _ImportContext.FeedbackService.MarshallToUIThread( () =>
             {
                 using ( SetupXtraForm form = new SetupXtraForm() )
                 {
                     form.Commission = Commission;
                     if ( form.ShowDialog() == DialogResult.OK )
                     {
                         Commission = form.Commission;
                     }
                 }
             } );
        }

        /// <summary>
        /// Returns an empty list when the dialog is cancelled; otherwise each file that opens adds
        /// one Statement, in the order the dialog returned the names.
        /// </summary>
        List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton buttonClicked)
        {
            _ImportContext = services;
            List<Statement> result = new List<Statement>();

            string[] fileNames = null;
            // fileNames is read right after this call, so the dialog must have closed by the time
            // MarshallToUIThread returns; it stays null on cancel.
            services.FeedbackService.MarshallToUIThread(() =>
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
                } );

            if ( fileNames != null )
            {
                foreach ( string filename in fileNames )
                {
                    result.AddRange( ParseFile( filename ) );
                }
            }
            return result;
        }

        /// <summary>
        /// The setter writes to the secure container only when the value changes and a context
        /// exists, so setting it before Initialize changes only the field.
        /// </summary>
        private decimal Commission
        {
            get
            {
                return _Commission;
            }
            set
            {
                if ( _Commission != value )
                {
                    _Commission = value;
                    if ( _ImportContext != null )
                    {
                        _ImportContext.SecureContainer.AddData( _CommissionKey, value.ToString() );
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the file cannot be opened, after posting two error lines (a
        /// hint and the exception message); otherwise one Statement built from the first table.
        /// </summary>
        private List<Statement> ParseFile(string filename)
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
                // The extension picks the reader: OpenXML for .xlsx, binary for .xls, and any
                // other name is read as delimited text.
                if (filename.EndsWith("xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    using ( var reader = ExcelReaderFactory.CreateOpenXmlReader(fs) )
                    {
                        dataSet = reader.AsDataSet();
                    }
                }
                else if (filename.EndsWith("xls", StringComparison.OrdinalIgnoreCase))
                {
                    using ( var reader = ExcelReaderFactory.CreateBinaryReader(fs) )
                    {
                        dataSet = reader.AsDataSet();
                    }
                }
                else
                {
                    var reader = new PriraTor.Plugin.Utils.CSVReader( new StreamReader(fs) );
                    // Cells are split on the current culture's list separator, for example a comma
                    // under en-US.
                    reader.ListSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                    dataSet = new DataSet();
                    dataSet.Tables.Add( reader.GetDataTable( true ) );
                }
            }

            // Only the first table is parsed, so any further sheets of a workbook are ignored.
            DataTable dataTable = dataSet.Tables[0];
            result.Add(ParseDataTable(dataTable));

            return result;
        }

        Dictionary<string, int> _Header = new Dictionary<string, int>();
        /// <summary>
        /// Dates and numbers are parsed with en-US rules whatever the machine culture, so
        /// "1,234.50" reads as 1234.50 and dates are month-first.
        /// </summary>
        System.Globalization.CultureInfo _Culture = new System.Globalization.CultureInfo( "en-US" );

        /// <summary>
        /// Matches single-cell lines such as "Account : ABC123" and captures everything after the
        /// separator as the account ID.
        /// </summary>
        Regex _AccountParse = new Regex( "Account\\s:\\s(?<id>.*)" );
        /// <summary>
        /// Matches lines such as "Contract: XYZ"; the captured base symbol is looked up in
        /// FuturesContracts and applies to the 8-cell rows that follow.
        /// </summary>
        Regex _ContractParse = new Regex( "Contract:\\s(?<contract>.*)\\s?" );

        /// <summary>
        /// Rows are sorted by RealLength: 1 means an account or contract header, 8 a trade under
        /// the latest contract line, and 9 a trade that names its own symbol; other lengths are
        /// ignored. A row that throws is reported and skipped, so one bad row does not stop the
        /// rest of the table.
        /// </summary>
        private Statement ParseDataTable(DataTable table)
        {
            Statement result = new Statement();

            // Kept across rows: the latest Contract line sets these, and they serve every
            // following 8-cell row until the next Contract line.
            FutureContracts.Contract contract = null;
            string baseSymbol = null;
            foreach ( DataRow workingRow in table.Rows )
            {
                try
                {
                    // A single-cell line that starts with "Account" or "Contract" but fails its
                    // regex leaves the earlier values unchanged.
                    if ( RealLength( workingRow.ItemArray ) == 1 )
                    {
                        if ( ( (string)workingRow.ItemArray[ 0 ] ).StartsWith( "Account" ) )
                        {
                            Match match = _AccountParse.Match( (string)workingRow.ItemArray[ 0 ] );
                            if ( match.Success )
                            {
                                result.AccountID = match.Groups[ "id" ].Value;
                            }
                        }
                        if ( ( (string)workingRow.ItemArray[ 0 ] ).StartsWith( "Contract" ) )
                        {
                            Match match = _ContractParse.Match( (string)workingRow.ItemArray[ 0 ] );
                            if ( match.Success )
                            {
                                baseSymbol = match.Groups[ "contract" ].Value;
                                contract = FuturesContracts.GetContractInformation( baseSymbol );
                            }
                        }
                    }

                    //Check if line is a transaction line: First parse for execution date
                    if ( RealLength( workingRow.ItemArray ) == 8 )
                    {
                        // row for order header
                        DateTime workingExecDateTime;
                        // translate date into a usable date/time format
                        if ( !DateTime.TryParseExact( (string)workingRow.ItemArray[ 7 ], "MM/dd/yy HH:mm:ss.fff", _Culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out workingExecDateTime ) )
                        {
                            // we've reached a line that's reporting something other than a completed trade. Bail.
                            continue;
                        }


                        // In 8-cell rows column 0 holds the order number, which is passed as the
                        // trade's last argument.
                        string workingOrderNumber = (string)workingRow.ItemArray[ 0 ];

                        decimal work;
                        // Column 1 is read as a bought quantity; if it is empty or not a number,
                        // column 2 is read as a sold quantity and negated. For example, column 1
                        // empty and column 2 "3" gives -3, and a row with neither readable is
                        // skipped.
                        if ( workingRow.ItemArray[ 1 ] is System.DBNull || !decimal.TryParse( (string)workingRow.ItemArray[ 1 ], System.Globalization.NumberStyles.Number, _Culture, out work ) )
                        {
                            if ( !( workingRow.ItemArray[ 2 ] is System.DBNull ) && decimal.TryParse( (string)workingRow.ItemArray[ 2 ], System.Globalization.NumberStyles.Number, _Culture, out work ) )
                            {
                                work *= -1.0m;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        decimal leg1Qty = work;

                        decimal workingSpreadPrice;
                        if ( !decimal.TryParse( (string)workingRow.ItemArray[ 3 ], System.Globalization.NumberStyles.Number, _Culture, out workingSpreadPrice ) )
                        {
                            // we've reached a line that's reporting something other than a completed trade. Bail.
                            continue;
                        }
                        // Without a known contract (no Contract line yet, or a symbol
                        // FuturesContracts does not know), the row is dropped without a message.
                        if ( contract != null )
                        {
                            DateTime expirationDate = FutureContracts.GetExpirationDate( baseSymbol, contract.ExpirationMethod );
                            // The commission is always a cost: Math.Abs strips the quantity's sign
                            // and -1 makes the result negative, e.g. commission 2.50 and quantity
                            // -3 give -7.50.
                            Statement.Trade trade = new Statement.Trade(workingExecDateTime, baseSymbol, contract.Description,
                                leg1Qty, contract.Multiplier, workingSpreadPrice, contract.Currency,
                                InstrumentType.Futures, contract.Exchange, Math.Abs( _Commission * leg1Qty ) * -1.0m, "", expirationDate, workingOrderNumber );
                            trade.UnderlyingSymbol = contract.Ticker;
                            // Trades in the base currency need no conversion rate; others register
                            // their currency and execution time with the statement.
                            if ( contract.Currency != _ImportContext.DatabaseService.GetBaseCurrency() )
                            {
                                result.AddConversionRateDownloadCandidate( contract.Currency, workingExecDateTime );
                            }
                            result.Trades.Add( trade );
                        }
                    }

                    // A self-contained trade row: column 2 is the side, 4 the symbol, 5 the
                    // quantity, 6 the price and 7 the commission.
                    if ( RealLength( workingRow.ItemArray ) == 9 )
                    {
                        // row for order header
                        DateTime workingExecDateTime;
                        // Date (column 0) and time (column 1) are joined with a space and must
                        // match MM/dd/yy HH:mm:ss, without the milliseconds that 8-cell rows
                        // carry.
                        string tradeDate = string.Format( "{0} {1}", workingRow.ItemArray[ 0 ].ToString(), workingRow.ItemArray[ 1 ].ToString() );
                        // translate date into a usable date/time format
                        if ( !DateTime.TryParseExact( tradeDate, "MM/dd/yy HH:mm:ss", _Culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out workingExecDateTime ) )
                        {
                            // we've reached a line that's reporting something other than a completed trade. Bail.
                            continue;
                        }


                        decimal work;
                        if ( !decimal.TryParse( (string)workingRow.ItemArray[ 5 ], System.Globalization.NumberStyles.Number, _Culture, out work ) )
                        {
                            continue;
                        }
                        decimal workingLeg1Qty = work;
                        // Only the word "sell" in any case flips the sign, so "Sell" with quantity
                        // 2 gives -2; any other side text counts as a buy.
                        if ( ( (string)workingRow.ItemArray[ 2 ] ).ToLower() == "sell" )
                        {
                            workingLeg1Qty *= -1;
                        }
                        decimal workingSpreadPrice;
                        if ( !decimal.TryParse( (string)workingRow.ItemArray[ 6 ], System.Globalization.NumberStyles.Number, _Culture, out workingSpreadPrice ) )
                        {
                            continue;
                        }
                        decimal commission;
                        // Unlike 8-cell rows, the commission comes from the file as written rather
                        // than from the setting, and a blank or unreadable cell means 0.
                        if ( !decimal.TryParse( (string)workingRow.ItemArray[ 7 ], System.Globalization.NumberStyles.Number, _Culture, out commission ) )
                        {
                            commission = 0m;
                        }
                        string symbol = workingRow.ItemArray[ 4 ].ToString();
                        // The contract is looked up for each row from column 4, independent of any
                        // earlier Contract line.
                        FutureContracts.Contract contractInfo = FuturesContracts.GetContractInformation( symbol );
                        // The whole row text becomes the trade's last argument, where 8-cell rows
                        // pass the order number.
                        string comment = Utils.RowToString( workingRow );

                        // Unknown symbols are dropped without a message, as with 8-cell rows.
                        if ( contractInfo != null )
                        {
                            DateTime expirationDate = FutureContracts.GetExpirationDate( symbol, contractInfo.ExpirationMethod );
                            Statement.Trade trade = new Statement.Trade( workingExecDateTime, symbol,
                                contractInfo.Description, workingLeg1Qty, contractInfo.Multiplier, workingSpreadPrice,
                                contractInfo.Currency, InstrumentType.Futures, contractInfo.Exchange, commission, "", expirationDate, comment );
                            if ( contractInfo.Currency != _ImportContext.DatabaseService.GetBaseCurrency() )
                            {
                                result.AddConversionRateDownloadCandidate( contractInfo.Currency, workingExecDateTime );
                            }
                            trade.UnderlyingSymbol = contractInfo.Ticker;
                            result.Trades.Add( trade );
                        }
                    }
                }
                catch (Exception ex)
                {
                    _ImportContext.FeedbackService.AddStatusText( ex.Message, MessageType.Error );
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the position just past the last cell that is neither DBNull nor an empty string,
        /// so trailing blanks do not count while blanks before it do. For example, {"Account : X",
        /// "", DBNull} gives 1, and an all-blank row gives 0.
        /// </summary>
        private int RealLength( object[] itemArray )
        {
            for ( int index = itemArray.Length - 1; index >= 0; index-- )
            {
                if ( !(itemArray[index] is DBNull) )
                {
                    if ( !String.IsNullOrEmpty( (string)itemArray[ index ] ) )
                    {
                        return index + 1;
                    }
                }
            }
            return 0;
        }
    }
}
