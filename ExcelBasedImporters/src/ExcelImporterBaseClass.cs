using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Plugin.Import;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Excel;


using System.Globalization;
using System.Xml;
using Microsoft.Win32;
using PriraTor.Plugin;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Utils;


namespace ExcelBasedImporters
{
    public abstract class ExcelImporterBaseClass : IImportPlugin
    {
        private static HashSet<string> _DateFormats = new HashSet<string> { "dd/MM/yyyy", "MM/dd/yyyy", "dd/MM/yy", "MM/dd/yy" };

        public struct ColumnType
        {
            public Type type;
            string name;
            public ColumnType(Type type)
            {
                this.type = type;
                name = type.ToString().ToLower();
            }
            public object ParseString(string input)
            {
                if (String.IsNullOrEmpty(input)) return DBNull.Value;
                switch (name)
                {
                    case "system.datetime":
                        return DateTime.Parse(input);
                    case "system.decimal":
                        return Decimal.Parse(input);
                    case "system.boolean":
                        return Boolean.Parse(input);
                    default:
                        return input;
                }
            }
        }

        public enum FileType { XLS, XLSX, XML, CSV };

        protected ImportContext _ImportContext;

        protected string _ShortDescription;

        protected string _FirstButtonText;
        protected string _ID;
        protected HashSet<string> _TableStarts;
        protected bool _Hidden;
        protected FileType? _ForceFileType;

        protected Func<List<string>, bool> TableStartPattern { get; set; }

        /// <summary>
        /// HashTable that points to the column locations.
        /// The optimum way to do the processing is to create a new data source again. 
        /// so that you don't need to play around with the index locations.
        /// </summary>
        protected Dictionary<string, int> _Header = new Dictionary<string, int>();

        protected CultureInfo _Culture = new CultureInfo("en-US");

        /// <summary>
        /// Stores a list of the last inserted trade/transaction for seeking entry trades. (Ticker, transaction)
        /// 
        /// </summary>
        protected Dictionary<string, PriraTor.Plugin.Model.Statement.Trade> _LastInsertedTrades = new Dictionary<string, PriraTor.Plugin.Model.Statement.Trade>();

        /// <summary>
        /// Determines if the default excel reader reads first row as column names or not. Default is true.
        /// </summary>
        protected bool _IsFirstRowAsColumnNames = true;

        /// <summary>
        /// Maps month codes to the corresponding month number. E.g. "JAN" = 1
        /// </summary>
        protected Dictionary<string, int> _MonthCodes = new Dictionary<string, int>() { { "JAN", 1 }, { "FEB", 2 }, { "MAR", 3 }, { "APR", 4 }, { "MAY", 5 }, { "JUN", 6 }, { "JUL", 7 }, { "AUG", 8 }, { "SEP", 9 }, { "OCT", 10 }, { "NOV", 11 }, { "DEC", 12 } };

        void IImportPlugin.Initialize(ImportContext services)
        {
            _ImportContext = services;
        }

        void IImportPlugin.Destruct()
        {

        }

        string IImportPlugin.ShortDescription { get { return _ShortDescription; } }
        string IImportPlugin.ID { get { return _ID; } }
        string IImportPlugin.FirstButtonText { get { return this._FirstButtonText; } }
        string IImportPlugin.SecondButtonText { get { return String.Empty; } }
        string IImportPlugin.ThirdButtonText { get { return String.Empty; } }
        bool IImportPlugin.FirstButtonEnabled { get { return true; } }
        bool IImportPlugin.SecondButtonEnabled { get { return false; } }
        bool IImportPlugin.ThirdButtonEnabled { get { return false; } }
        bool IImportPlugin.Hidden { get { return _Hidden; } }
        public virtual bool HasSetup { get { return true; } }


        public System.Globalization.CultureInfo Culture
        {
            get
            {
                // Settings live in the secure container; an empty or unknown culture name falls
                // back to the current culture instead of throwing.
                string culture = _ImportContext.SecureContainer.GetData("EXCEL_CSV_CULTURE");

                if (!String.IsNullOrWhiteSpace(culture))
                {
                    try
                    {
                        return new System.Globalization.CultureInfo(culture);
                    }
                    catch { }
                }

                return CultureInfo.CurrentCulture; 
            }

            set
            {
                _ImportContext.SecureContainer.AddData("EXCEL_CSV_CULTURE", value.Name); 
            }
        }

        public bool OverrideSeparator
        {
            get
            {
                return _ImportContext.SecureContainer.GetBool("OVERRIDE_SEP");
            }

            set
            {
                _ImportContext.SecureContainer.SetBool("OVERRIDE_SEP", value); 
            }
        }

        

        public virtual bool CommissionEnabled { get { return false; } }

       
        public virtual Decimal Commission
        {
            get
            {
                return _ImportContext.SecureContainer.GetDecimal("COMMISSION"); 
            }

            set
            {
                _ImportContext.SecureContainer.SetDecimal("COMMISSION", value);
            }
        }

        public String ListSeparator
        {
            get
            {
                return _ImportContext.SecureContainer.GetData("LIST_SEPARATOR");
            }

            set
            {
                _ImportContext.SecureContainer.AddData("LIST_SEPARATOR", value); 
            }
        }

        CSVFormatSelectorForm.Model _Configuration;
        public CSVFormatSelectorForm.Model Configuration
        {
            get
            {
                // Built once from the stored settings and then cached, so later changes to the
                // stored values are not seen here; ShowSetup edits this same object and writes it
                // back.
                if(_Configuration == null)
                {
                    _Configuration = new CSVFormatSelectorForm.Model { Culture = Culture, SeparatorCharacter = ListSeparator, OverrideSeparator = OverrideSeparator, Commission = Commission, CommissionEnabled = CommissionEnabled };
                }

                return _Configuration; 
            }
            
        }

        public virtual void ShowSetup()
        {
            _ImportContext.FeedbackService.MarshallToUIThread(()=>{
                using (CSVFormatSelectorForm form = new CSVFormatSelectorForm())
                {
                    form.Data = Configuration;

                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        this.Culture = Configuration.Culture; 
                        this.ListSeparator = Configuration.SeparatorCharacter; 
                        this.OverrideSeparator = Configuration.OverrideSeparator; 

                        if (this.CommissionEnabled) 
                        {
                            this.Commission = Configuration.Commission; 
                        }
                    }
                }
            });
        }

       
        

        protected virtual string XLSDialogFilter { get { return "Excel files (*.xls;*.xlsx;*.xml;*.csv)|*.xls;*.xlsx;*.xml;*.csv|All files (*.*)|*.*"; } }

        public virtual List<PriraTor.Plugin.Model.Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            // The culture is read again on each import so setup changes made since the last import
            // are used by all parsing below.
            _Culture = Culture;
            _ImportContext = services;

            _ImportContext.FeedbackService.AddStatusText("Culture: " + _Culture.Name, MessageType.Special); 

            List<PriraTor.Plugin.Model.Statement> statements = new List<PriraTor.Plugin.Model.Statement>();

            String[] fileNames = null; 
            // The dialog must run on the UI thread; fileNames stays null when the user cancels,
            // which yields an empty result.
            services.FeedbackService.MarshallToUIThread(new Action(() =>
            {
                // Select a file:
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Multiselect = true;
                    openFileDialog.Filter = XLSDialogFilter;

                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        fileNames = openFileDialog.FileNames;
                    }
                }
            }));

            if (fileNames != null)
            {
                foreach (String file in fileNames)
                {
                    statements.AddRange(ParseFile(file));
                }
            }

            return statements;
        }

        /// <summary>
        /// Tell the parser to ignore the first x lines from the extracted spreadsheet.
        /// </summary>
        public int IgnoreFirstLines { get; set; }

        /// <summary>
        /// Allows client code to provide an alternative method to identify the first line of a spreadsheet to
        /// ignore.  The function is passed a <see cref="DataRow"/> and must return <code>true</code> if it is
        /// the first line of the spreadsheet and ignore subsequent rows.
        /// </summary>
        public Func<DataRow, bool> FirstLinePattern { get; set; }


        // This is for testing porpoise. 
        public List<PriraTor.Plugin.Model.Statement> ParseFileForTests(string fileName)
        {
            return ParseFile(fileName);
        }

        protected virtual List<PriraTor.Plugin.Model.Statement> ParseFile(string filename)
        {
            List<PriraTor.Plugin.Model.Statement> statements = new List<PriraTor.Plugin.Model.Statement>();

            FileStream stream = null;
            try
            {
                stream = File.Open(filename, FileMode.Open, FileAccess.Read);

                // ParseStream returns from inside the try, so the finally block still closes the
                // stream after parsing, and on an open failure the error is reported and an empty
                // list returned.
                return ParseStream(stream, filename); 
            }
            catch (Exception ex)
            {
                _ImportContext.FeedbackService.AddStatusText(SR.EI_ErrorOpeningFile, MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText(ex.Message, MessageType.Error);

                return statements; 
            }
            finally
            {
                if (stream != null) stream.Close();
            }
        }

       

        protected virtual FutureContracts CreateFuturesContracts()
        {
            return new FutureContracts();
        }

        FutureContracts _FuturesContracts;
        protected FutureContracts FuturesContracts
        {
            get
            {
                if (_FuturesContracts == null)
                {
                    _FuturesContracts = CreateFuturesContracts();
                }

                return _FuturesContracts;
            }
        }

        protected List<PriraTor.Plugin.Model.Statement> ParseStream(Stream stream, string fileType)
        {
            List<PriraTor.Plugin.Model.Statement> statements = new List<PriraTor.Plugin.Model.Statement>();

            try
            {
                bool shouldConvertDateTimes = true; 

                DataSet ds;

                // The file type comes from the file name's extension unless _ForceFileType is set,
                // in which case the name is ignored. Order matters: "xlsx" is tested before "xls"
                // because a name ending in "xlsx" does not end in "xls", but the XML branch sits
                // between them so ".xml" files never reach the binary reader.
                if ((!_ForceFileType.HasValue && fileType.ToLower().EndsWith("xlsx")) || (_ForceFileType.HasValue && _ForceFileType.Value == FileType.XLSX))
                {
                    IExcelDataReader excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream);

                    // Check preferances for first line as header or not
                    excelReader.IsFirstRowAsColumnNames = _IsFirstRowAsColumnNames;
                    ds = excelReader.AsDataSet();
                }
                else if ((!_ForceFileType.HasValue && fileType.ToLower().EndsWith("xml")) || (_ForceFileType.HasValue && _ForceFileType.Value == FileType.XML))
                {
                    ds = ImportExcelXML(stream, _IsFirstRowAsColumnNames, true);
                }
                else if ((!_ForceFileType.HasValue && fileType.ToLower().EndsWith("xls")) || (_ForceFileType.HasValue && _ForceFileType.Value == FileType.XLS))
                {
                    IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                    // Only the binary .xls reader clears this flag, so ProcessDataTable receives
                    // false for .xls files and true for every other format, including CSV and XML.
                    shouldConvertDateTimes = false;    // Only for xls files ! 

                    // Check preferances for first line as header or not
                    excelReader.IsFirstRowAsColumnNames = _IsFirstRowAsColumnNames;
                    ds = excelReader.AsDataSet();
                }
                else // file ends with csv or if parse type is set as csv.
                  {
                    // Uses the CSV reader as a default. 
                    CSVReader reader = new PriraTor.Plugin.Utils.CSVReader(new StreamReader(stream));

                    _ImportContext.FeedbackService.AddStatusText(String.Format("Culture settings: {0}", _Culture.EnglishName), 
                        MessageType.Special, MessageCategory.Import);
                    _ImportContext.FeedbackService.AddStatusText(String.Format("List separator: {0}", _Culture.TextInfo.ListSeparator),
                        MessageType.Special, MessageCategory.Import);

                    // WE first determine if the user has overriden the list separator 
                    if(Configuration.OverrideSeparator)
                    {
                        reader.ListSeparator = Configuration.SeparatorCharacter; 
                    }
                    else
                    {
                        reader.ListSeparator = Configuration.Culture.TextInfo.ListSeparator;
                    }
                    reader.IsHeader = IsHeader;

                    ds = new DataSet(); 
                    ds.Tables.AddRange(reader.GetDataTables(_TableStarts, TableStartPattern));
                }

                foreach (DataTable table in ds.Tables)
                {
                    DataTable offsetTable = table;

                    // IgnoreFirstLines and FirstLinePattern are applied one after the other to the
                    // original table, not chained, so when both are set the pattern result
                    // replaces the offset result.
                    if (IgnoreFirstLines != 0)
                    {
                        offsetTable = OffsetTable(table);
                    }

                    if (FirstLinePattern != null)
                    {
                        // Each offset method turns the matched row into the header, so the
                        // reader's own column names are discarded and replaced by that row's cell
                        // texts.
                        offsetTable = OffsetTableByFunc(table);
                    }

                    // Tables whose columns the subclass rejects are skipped silently; only
                    // accepted tables add a status line and statements.
                    if (ColumnsAreOK(offsetTable))
                    {
                        _ImportContext.FeedbackService.AddStatusText(SR.EI_ProcessingStatement, MessageType.Information);
                        statements.AddRange(ProcessDataTable(offsetTable, shouldConvertDateTimes));
                    }
                }

                return statements;
            }
            catch (Exception ex)
            {
                // Any failure while reading or processing drops the rest of the file; statements
                // gathered from earlier tables are still returned.
                _ImportContext.FeedbackService.AddStatusText(ex.Message, MessageType.Error);

                return statements;
            }
        }

        protected abstract List<PriraTor.Plugin.Model.Statement> ProcessDataTable(DataTable table, bool xlsx);
        protected abstract bool ColumnsAreOK(DataTable table);

        /* Here are some functions that will make parsing the table much easier */
        protected bool TryParseDecimal(string columnName, DataRow row, out decimal value)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object Element = row[columnName];

                if (Element is String)
                {
                    // Convert the string to a decimal 
                    string data = (String)Element;

                    // Handle fractions denoted by a "/" e.g. 3 1/32
                    if (data.Contains("/"))
                    {
                        // A date string such as "01/02/2020" also contains "/" and is rejected
                        // here because it has no space.
                        string[] split = data.Split(' ');

                        if (split.Count() != 2)
                        {
                            value = 0.0M;
                            return false;
                        }

                        // Parse wholenumber part
                        decimal wholePart;
                        bool success = Decimal.TryParse(split[0], System.Globalization.NumberStyles.Any, _Culture, out wholePart);

                        if (!success)
                        {
                            value = 0.0M;
                            return false;
                        }

                        // Parse fraction
                        string[] frac = split[1].Split('/');
                        if (frac.Count() != 2)
                        {
                            value = 0.0M;
                            return false;
                        }

                        decimal num = 0, den = 0;
                        success = success && Decimal.TryParse(frac[0], System.Globalization.NumberStyles.Any, _Culture, out num);
                        success = success && Decimal.TryParse(frac[1], System.Globalization.NumberStyles.Any, _Culture, out den);

                        if (!success || den == 0)
                        {
                            value = 0.0M;
                            return false;
                        }


                        value = wholePart + num / den;
                        return true;
                    }
                    else if (data.Contains("\'"))
                    {
                        value = HelperFunctions.CalculateBondPrice((string)Element, 32);
                        return true;
                    }
                    else
                    {

                        if (Decimal.TryParse((String)Element, System.Globalization.NumberStyles.Any, _Culture, out value))
                        {
                            return true;
                        }
                        else
                        {
                            // Only after a plain parse fails are the currency symbols removed and
                            // the value parsed again, e.g. "$1,250.50" under en-US.
                            return Decimal.TryParse(((String)Element).Replace("$", "").Replace("€", "").Replace("£", "").Replace("£", "").Replace("￥", ""), System.Globalization.NumberStyles.Any, _Culture, out value);
                        }
                    }
                }
                else if (Element is Double)
                {
                    // Spreadsheet readers return numbers as doubles; values outside the decimal
                    // range make Convert.ToDecimal throw rather than return false.
                    value = Convert.ToDecimal((Double)Element);
                    return true;
                }
                else if (Element is Decimal)
                {
                    value = (Decimal)Element;
                    return true;
                }
            }

            // Missing columns, DBNull and other cell types all end here with 0 and false.
            value = 0.0M;
            return false;
        }

        /// <summary>
        /// Returns true whenever the column exists; DBNull becomes an empty string, so callers
        /// cannot tell an empty cell from a missing one except by the column check.
        /// </summary>
        protected bool TryParseString(string columnName, DataRow row, out string value, bool trim = false)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object ele = row[columnName];

                if (ele is String)
                {
                    value = (String)ele;

                    if (trim)
                        value = value.Trim();

                    return true;
                }
                else if (ele is DBNull)
                {
                    value = String.Empty;
                    return true;
                }
                else
                {
                    // Other datatypes we convert directly 
                    value = ele.ToString();

                    if (trim)
                        value = value.Trim();

                    return true;
                }
            }

            value = String.Empty;
            return false;
        }

        /// <summary>
        /// Tried to parse a date using the string format first. It doesn't parse the data if the object is not a string
        /// it then resorts to the regular methods, which tries to guess the type of the date.
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="row"></param>
        /// <param name="format"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        protected bool TryParseDateFormat(string columnName, DataRow row, string format, out DateTime date)
        {
            // Unlike TryParseDate, this indexes the column directly, so a missing column throws
            // instead of returning false.
            object cell = row[columnName];

            if (cell is string)
            {
                if (DateTime.TryParseExact(((string)cell).Trim(), format, _Culture, DateTimeStyles.None, out date))
                    return true;
            }
            // otherwise default to normal
            return TryParseDate(columnName, row, out date);
        }

        protected bool TryParseDate(string columnName, DataRow row, out DateTime date)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object val = row[columnName];

                return TryParseDate(val, out date);
            }

            date = DateTime.MinValue;
            return false;
        }

        protected bool TryParseDate(object val, out DateTime date)
        {
            // val must not be null here because ToString is called on it; DBNull prints as an
            // empty string.
            _ImportContext.FeedbackService.AddStatusText("Parsing date: " + val.ToString(), MessageType.Special); 

            // Default out value is min value. 
            date = DateTime.MinValue;
            bool success = false;

            // If the date is a datetime
            if (val is DateTime)
            {
                date = (DateTime)val;
                success = true;
            }
            else if (val is string)
            {
                double realDate = 0;

                // A numeric string in the OLE Automation date range (days since 30 Dec 1899),
                // e.g. "43831" for 1 Jan 2020, is read with the given culture, without digit
                // grouping, before the culture-aware date parse.
                if (double.TryParse(((string)val).Trim(), NumberStyles.Float, _Culture, out realDate)
                    && realDate > -657435.0 && realDate < 2958466.0) // Special case accusets have 4531.00 as text e.tc 
                {
                    date = DateTime.FromOADate(realDate); 
                    success = true;
                }
                else
                {
                    success = DateTime.TryParse(((string)val).Trim(), _Culture, DateTimeStyles.None, out date);
                }
            }
            else if (val is double)
            {
                date = DateTime.FromOADate((double)val); 
                success = true; 
            }

            _ImportContext.FeedbackService.AddStatusText(String.Format("Result: {0}, {1}", success.ToString(), date.ToString()), 
                MessageType.Special, MessageCategory.Import);

            return success;
        }

        protected virtual bool IsHeader(string[] row)
        {
            return true; // We will assume anything that we give the CSV Reader is going to be headers......
        }

        DataTable OffsetTable(DataTable table)
        {
            // count starts at 1, so the row at position IgnoreFirstLines (1-based) becomes the
            // header: with IgnoreFirstLines = 3, rows 1 and 2 are dropped and row 3 supplies the
            // column names.
            int count = 1;
            bool isHeader = false;

            DataTable result = new DataTable();

            foreach (DataRow row in table.Rows)
            {
                if (count >= IgnoreFirstLines)
                {
                    if (!isHeader)
                    {
                        foreach (object columnName in row.ItemArray)
                        {
                            AddColumnHandleDuplicate(result, columnName.ToString());
                        }

                        isHeader = true;
                    }
                    else
                    {
                        // Rows are copied by position, so a data row with more cells than the
                        // header row has will fail to add.
                        result.Rows.Add(row.ItemArray);
                    }
                }

                count++;
            }

            return result;
        }

        DataTable OffsetTableByFunc(DataTable table)
        {
            // Rows before the first row that matches the pattern are dropped; if no row matches,
            // the result has no columns and no rows.
            if (FirstLinePattern == null) return table;

            var isHeader = false;

            var result = new DataTable();

            foreach (DataRow row in table.Rows)
            {
                if (isHeader)
                {
                    result.Rows.Add(row.ItemArray);
                }
                else if (FirstLinePattern.Invoke(row))
                {
                    foreach (object columnName in row.ItemArray)
                    {
                        AddColumnHandleDuplicate(result, columnName.ToString());
                    }

                    isHeader = true;
                }
            }

            return result;
        }

        /// <summary>
        ///     Returns default type for readability
        /// </summary>
        /// <returns></returns>
        static ColumnType getDefaultType() { return new ColumnType(typeof(string)); }

        /// <summary>
        /// An explicit ss:Type wins; any unknown type becomes string. With no type, an empty or
        /// decimal-parsable cell is treated as decimal, anything else as string.
        /// </summary>
        static ColumnType getType(XmlNode data)
        {
            string type = null;
            // I think really they should always have a data type specified, I'll try to do processing using 
            // this value, but if it's null, then I'll do try to derive an answer.
            if (data == null || data.Attributes["ss:Type"] == null || data.Attributes["ss:Type"].Value == null)
                type = "";
            else
                type = data.Attributes["ss:Type"].Value;

            switch (type)
            {
                case "DateTime":
                    return new ColumnType(typeof(DateTime));
                case "Boolean":
                    return new ColumnType(typeof(bool));
                case "Number":
                    return new ColumnType(typeof(decimal));
                case "":
                    break;
                default:
                    return new ColumnType(typeof(string));
            }

            // Otherwise the default option is to check for values
            decimal num;
            // The decimal check uses the current culture, not the import culture.
            if (data == null || string.IsNullOrEmpty(data.InnerText) ||
                decimal.TryParse(data.InnerText, out num))
            {
                // I would prefer for datetime objects to be
                // strings, but that's not the way I've written
                // this, so until I get some better scenarios
                // or examples, lets leave it at that
                return new ColumnType(typeof(decimal));
            }
            return new ColumnType(typeof(string));
        }

        protected static DataSet ImportExcelXML(Stream inputFileStream, bool hasHeaders, bool autoDetectColumnType)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            DataSet dsOutput = new DataSet();
            XmlTextReader xmlReader = new XmlTextReader(inputFileStream);
            xmlReader.XmlResolver = null;
            xmldoc.Load(xmlReader);
            var nsmgr = new System.Xml.XmlNamespaceManager(xmldoc.NameTable);
            nsmgr.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            nsmgr.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            nsmgr.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            foreach (XmlNode worksheet
                in xmldoc.DocumentElement.SelectNodes("//ss:Worksheet", nsmgr))
            {
                // Every worksheet must carry an ss:Name attribute, otherwise this line throws.
                var dtSheet = new DataTable(worksheet.Attributes["ss:Name"].Value);
                dsOutput.Tables.Add(dtSheet);

                var rows = worksheet.SelectNodes("ss:Table/ss:Row", nsmgr);
                if (rows.Count > 0)
                {
                    // This is my list of column types
                    // I would like to not do this, but I don't see a way to not force this.
                    // And, although I could do another select statement, that would be less performant
                    var columnType = new List<ColumnType>();

                    int rowIndex = 0;

                    // Add the fields
                    if (hasHeaders)
                    {

                        foreach (XmlNode th in rows[rowIndex].SelectNodes("ss:Cell/ss:Data", nsmgr))
                        {
                            // Build the columntype list needed
                            // I need to do this separately, so that I'm able to
                            // set the type after setting the column name
                            columnType.Add(new ColumnType(typeof(string)));
                            // Create the column
                            dtSheet.Columns.Add(th.InnerText, typeof(string));
                        }

                        // Move to next row
                        rowIndex++;
                    }

                    // Semi detect the data type
                    if (autoDetectColumnType && rows.Count > rowIndex)
                    {
                        // Key on the cells index or lowest row that's not empty, which typically should be
                        // the first row regardless
                        var cols = rows[rowIndex].SelectNodes("ss:Cell", nsmgr);
                        int columnIndex = 0;
                        for (int i = 0; i < cols.Count; i++)
                        {
                            var col = cols[i];
                            if (col.Attributes["ss:Index"] != null)
                                columnIndex = int.Parse(col.Attributes["ss:Index"].Value) - 1;

                            var type = getType(col.SelectSingleNode("ss:Data", nsmgr));

                            if (columnIndex >= dtSheet.Columns.Count)
                            {
                                // Columns beyond the header are named by zero-based position, e.g.
                                // the fourth column becomes "Column3".
                                dtSheet.Columns.Add("Column" + columnIndex.ToString(), type.type);

                                columnType.Add(type);
                            }
                            else
                            {
                                // Change the type!
                                dtSheet.Columns[columnIndex].DataType = type.type;

                                columnType[columnIndex] = type;
                            }
                            columnIndex++;
                        }
                    }

                    // Add the rows
                    for (int i = rowIndex; i < rows.Count; i++)
                    {
                        var dr = dtSheet.NewRow();
                        var cols = rows[i].SelectNodes("ss:Cell", nsmgr);
                        int columnIndex = 0;
                        for (int j = 0; j < cols.Count; j++)
                        {
                            var node = cols[j];
                            if (node.Attributes["ss:Index"] != null)
                                columnIndex = int.Parse(node.Attributes["ss:Index"].Value) - 1;

                            var nodeVal = node.SelectSingleNode("ss:Data", nsmgr);

                            // A row wider than any seen before gets filler string columns for
                            // every skipped position so that columnIndex stays a valid index into the row.
                            if (columnIndex >= dtSheet.Columns.Count)
                            {
                                // There's actually data here.
                                // We need to add the columns even though they have no header
                                for (int ci = dtSheet.Columns.Count; ci < columnIndex; ci++)
                                {
                                    // I create this content just in case the autoDetect didn't properly get the order correct
                                    dtSheet.Columns.Add("Column" + ci.ToString(), typeof(string));
                                    columnType.Add(getDefaultType());
                                }
                                var type = getType(node.SelectSingleNode("ss:Data", nsmgr));
                                dtSheet.Columns.Add("Column" + columnIndex.ToString(), typeof(string));
                                columnType.Add(type);
                            }
                            if (nodeVal != null)
                            {
                                // Cells with no ss:Data element are left as DBNull; the text is
                                // converted to the column type when assigned, so text that does
                                // not fit a typed column throws.
                                dr[columnIndex] = nodeVal.InnerText;
                            }

                            columnIndex++;
                        }
                        dtSheet.Rows.Add(dr);
                    }
                }
            }

            return dsOutput;
        }


        /// <summary>
        /// Repeated header names get a numeric suffix, e.g. a second "Price" becomes "Price_1" and
        /// a third "Price_2". Lookup is by the name with leading white space removed.
        /// </summary>
        public static void AddColumnHandleDuplicate(DataTable table, string columnName)
        {
            string modified = columnName.TrimStart(new char[0]);
            var col = table.Columns[modified];
            int i = 1;

            while (col != null)
            {
                modified = string.Format("{0}_{1}", columnName.TrimStart(new char[0]), i);
                col = table.Columns[modified];
                i++;
            }

            // Columns are typed object so later rows can keep whatever cell values the source
            // produced.
            table.Columns.Add(modified, typeof(object));
        }

        /// <summary>
        /// Counts, per format, how many cells in the given columns parse exactly with it. One cell
        /// can count for several formats, e.g. "01/02/2020" matches both dd/MM/yyyy and MM/dd/yyyy,
        /// so only cells with a day above 12 tell the formats apart.
        /// </summary>
        public static Dictionary<String, int> DetermineDateFormat(DataRowCollection rows, String[] columns, CultureInfo culture)
        {
            Dictionary<String, int> dateCount = new Dictionary<string, int>();

            foreach (DataRow row in rows)
            {
                foreach (String column in columns)
                {
                    // A listed column that is missing from the rows throws here.
                    String value = row[column].ToString();

                    DateTime date;

                    foreach (String format in ExcelImporterBaseClass._DateFormats)
                    {
                        if (DateTime.TryParseExact(value, format, culture, DateTimeStyles.None, out date))
                        {
                            if (dateCount.ContainsKey(format))
                            {
                                dateCount[format] = dateCount[format] + 1;
                            }
                            else
                            {
                                dateCount[format] = 1;
                            }
                        }
                    }
                }
            }

            return dateCount;

        }

        /// <summary>
        ///     Returns the Exchange rate for currency conversion
        /// </summary>
        /// <param name="contractCurrency">Contract Currency of the instrument (from trade info in import file)</param>
        /// <param name="date">Date of the transaction</param>
        /// <returns></returns>
        protected decimal GetExchangeRate(string contractCurrency, string baseCurrency, DateTime date)
        {
            decimal rate = 1.0m;

            _ImportContext.FeedbackService.AddStatusText("Downloading exchange rate for: " + contractCurrency + "@" + date.ToShortDateString(), MessageType.Information);

            PriraTor.Plugin.Import.CurrencyMessage query = _ImportContext.CurrencyRateService.GetCurrencyRate(date, contractCurrency, baseCurrency);

            if (query.Message == PriraTor.Plugin.Import.CurrencyQueryResult.DBError)
            {

                _ImportContext.FeedbackService.AddStatusText("Unable to download rate for: " + contractCurrency + ". Db Error", MessageType.Warning);

                // try NT stored conversion rate
                rate = _ImportContext.DatabaseService.GetConversionRate(contractCurrency);
            }
            else if (query.Message == PriraTor.Plugin.Import.CurrencyQueryResult.UnknownCurrency)
            {
                _ImportContext.FeedbackService.AddStatusText("Unknown currency: " + contractCurrency, MessageType.Warning);

                // try NT stored conversion rate
                rate = _ImportContext.DatabaseService.GetConversionRate(contractCurrency);
            }
            else
            {
                rate = query.Value;
            }

            return rate;
        }


        protected DateTime GetExpirationDate(string ticker, string month, string year)
        {
            // The year must be numeric or this throws. Two-digit years are taken as 2000-based,
            // e.g. "24" becomes 2024.
            int iYear = Int32.Parse(year);
            int iMonth = 1;

            // An unknown month code falls back to January instead of failing, so a typo gives a
            // January expiration date.
            if (!_MonthCodes.TryGetValue(month.ToUpper(), out iMonth))
            {
                iMonth = 1;
            }

            if (iYear < 2000)
            {
                iYear += 2000;
            }

            // Expiration dates are always computed with the general algorithm for the given
            // ticker, month and year.
            return FutureContracts.GetExpirationDate(ticker, iMonth, iYear, FutureContracts.ExpCalcMethod.ALGO_GENERAL);
        }


    }
}
