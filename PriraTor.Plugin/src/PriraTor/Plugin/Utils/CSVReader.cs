using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PriraTor.Plugin.Utils
{
    #region CSV Reader

/// <summary>
/// Splits CSV text into rows and DataTables; all values are kept as strings.
/// </summary>
public class CSVReader : IDisposable
    {
        #region Class variables

        // Stream reader for our CSV file
        StreamReader _Reader;

        // How many random rows to scan
        public int ScanRows = 0;

        public bool ConvertType {get; set;}

        // The separator defaults to the list separator of the current culture.
        // In a lot of countries semi-colon or sometimes a pipe are used.
        //
        private string _ListSperator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        public string ListSeparator
        {
            get
            {
                return _ListSperator;
            }
            set
            {
                _ListSperator = value;
            }
        }

        // The .NET String.Split() uses Environment.NewLine which typically is 
        // only CR/LF on Windows and LF on Unix.
        public string NEWLINE = "\r\n";

        private string _CurrentLine = "";

        // Which pieces do we want back and which
        // are headers?
        public Func<string[],bool> IsHeader { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// NEWLINE is assigned before the null check, so it is set even when the constructor
        /// throws.
        /// </summary>
        public CSVReader(FileInfo csvFileInfo, Encoding encoding, string newLine)
        {
            NEWLINE = newLine;

            if (csvFileInfo == null)
            {
                throw new ArgumentNullException("Null FileInfo passed to CSVReader");
            }
            ConvertType = false;
            _Reader = new StreamReader(File.OpenRead(csvFileInfo.FullName), encoding);
        }

        public CSVReader(FileInfo csvFileInfo) : this(csvFileInfo, Encoding.UTF8, "\r\n")
        {
        }

        public CSVReader(string csvData)
        {
            if (csvData == null)
            {
                throw new ArgumentNullException("Null string passed to CSVReader");
            }
            ConvertType = false;
            _Reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(csvData)));
        }

        public CSVReader(TextReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("Null TextReader passed to CSVReader");
            }
            ConvertType = false;

            // The whole reader is consumed and re-encoded as UTF-8 so every source goes through
            // the same StreamReader path.
            _Reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(reader.ReadToEnd())));
        }
        #endregion

        #region Reader Methods
        /// <summary>
        /// Read a CSV row
        /// 
        /// Return a List<string> populated with the row's
        /// objects. If there was a trailing ListSeparator then
        /// the last object will be an empty string
        /// </summary>
        /// <returns>List<string> which is one row</returns>
        public List<string> ReadRow()
        {
            bool trailingSep = false;

            // ReadLine already strips CR/LF, so the NEWLINE check below only matters when a line
            // keeps an embedded NEWLINE sequence.
            _CurrentLine = _Reader.ReadLine();
            if (_CurrentLine == null)
            {
                return null;
            }
            // A quoted field may span lines; the lines are joined with NEWLINE between them, so
            // the line break inside quotes is kept.
            _CurrentLine = CheckQuotedNewLines(_CurrentLine, _Reader);
            // strip end of line in case we are a quoted string
            // and we found the end of line in the middle..
            //
            if (_CurrentLine.EndsWith(NEWLINE))
            {
                _CurrentLine = _CurrentLine.Remove(_CurrentLine.IndexOf(NEWLINE),
                NEWLINE.Length);
            }
            // empty last object
            //
            if (_CurrentLine.EndsWith(_ListSperator))
            {
                trailingSep = true;
            }

            List<string> row = new List<string>();
            if (_CurrentLine != null)
            {
                // An empty line returns an empty list, not null; null means only end of input.
                while (_CurrentLine != "")
                {
                    string S = ReadNextObject();
                    // A null from ReadNextObject means a malformed quoted field; the fields read
                    // so far are returned.
                    if (S == null)
                    {
                        break;
                    }
                    row.Add(S);
                }
                if (trailingSep)
                {
                    row.Add("");
                }
            }
            return row;
        }

        /// <summary>
        /// The ReadLine() above splits lines at CFLF sequences that may be in a
        /// quoted string. Join the following lines until the quotes are balanced.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>string which has any split quoted lines joined</returns>
        string CheckQuotedNewLines(string currentLine, StreamReader reader)
        {
            // An odd quote count means a quoted field is still open; lines are appended until it
            // is even or the input ends.
            int quoteCount = currentLine.Count(x => x == '\"');
            while (quoteCount % 2 != 0)
            {
                // we need to concatenate what we have since we stripped off a
                // a CF/LF ...
                //
                string nextLine = reader.ReadLine();
                if (nextLine == null)
                {
                    break;
                }
                currentLine += NEWLINE + nextLine;
                quoteCount = currentLine.Count(x => x == '\"'); ;
            }

            return currentLine;
        }

        // True when the quote at index is the second half of a doubled quote inside a quoted field.
        private bool IsEscapedQuote(int index)
        {
            int count = 0;
            while (index - 1 - count > 0 && _CurrentLine[index - 1 - count] == '\"')
            {
                count++;
            }
            return count % 2 != 0;
        }

        /// <summary>
        /// From the current line position read up the end of the next object.
        /// 
        /// A quoted string is expanded, interior quotes are converted to single
        /// quotes.
        /// </summary>
        /// <returns>A String that is the next object in the CSV.</returns>
        string ReadNextObject()
        {
            if (_CurrentLine == null)
            {
                return null;
            }

            bool quoted = false;
            // is this a quoted object?
            //
            if (_CurrentLine.StartsWith("\""))
            {
                quoted = true;
            }

            string S = ""; // build the next object

            int lineInd = 0;

            int lineLen = _CurrentLine.Length;

            bool done = false;
            // The scan stops at end of line, at a separator when unquoted, or at a quote followed
            // by a separator when quoted.
            while (!done && (lineInd <= lineLen))
            {
                if (
                    (!quoted && (lineInd == lineLen)) // end of line end of list..
                    || (!quoted && _CurrentLine.Substring(lineInd, 1) == _ListSperator)
                    || (quoted &&
                        (lineInd == lineLen - 1) // end of a quoted line .ends with a quote
                        &&
                        _CurrentLine.EndsWith("\""))
                    || (quoted &&
                        (lineInd < lineLen - 1) // quote separator can't end a line
                        && _CurrentLine.Substring(lineInd, 2) == "\"" + _ListSperator
                        && !IsEscapedQuote(lineInd))
                   )
                {
                    done = true;
                }
                else
                {
                    lineInd++;
                }
            }
            if (quoted)
            {
                // should be at the closing quote, or beyond the end of the line...
                //
                if (lineInd <= lineLen)
                {
                    // When quoted, the scan stops on the closing quote; it is stepped over so the
                    // separator after it is consumed next.
                    if (_CurrentLine.Substring(lineInd,1).StartsWith("\""))
                    {
                        lineInd++;

                    }
                    else
                    {
                        _CurrentLine = null;
                        return null;
                    }
                }
                else
                {
                    _CurrentLine = null;
                    return null;
                }
            }

            S = _CurrentLine.Substring(0, lineInd);
            // A doubled quote "" is reduced to one quote; for a quoted field this is done after
            // the outer quotes are removed.
            if (!quoted)
            {
                S = S.Replace("\"\"", "\"");
            }

            if (lineInd < lineLen)
            {
                // Skips the separator; if the separator is longer than one character, the rest of
                // it stays at the start of the next field.
                _CurrentLine = _CurrentLine.Substring(lineInd+1);
            }
            else
            {
                _CurrentLine = "";
            }
            if (quoted)
            {
                // Only one quote is removed from each end, so quotes inside the field are kept.
                if (S.StartsWith("\""))
                {
                    // Make sure that we only trim the first quote it may be valid that it occurs later in the string
                    
                    S = S.Substring(1);
                }

                if (S.EndsWith("\""))
                {
                    // Make sure that we only trim the last quote it may be valid that it occurs in the string
                    
                    S = S.Substring(0, S.Length - 1);
                }
                return S.Replace("\"\"", "\"");
            }

            // everything read nomally
            return S;
        }

        /// <summary>
        /// Returns an array of datatables with tableStarts at the beginning.
        /// tableStartPattern can also be used instead of tableStarts and will be executed with a row that has one element. 
        /// </summary>
        /// <param name="tableStarts"></param>
        /// <returns></returns>
        public DataTable[] GetDataTables(HashSet<string> tableStarts, Func<List<string>, bool> tableStartPattern = null)
        {
            var dataTableList = new List<DataTable>();
            if (tableStarts == null && tableStartPattern == null)
            {
                dataTableList.Add(GetDataTable());
            }
            else
            {
                List<string> row = null;
                DataTable dataTable = null;
                bool headerRowAdded = false;

                do
                {
                    row = ReadRow();

                    // start of a datatable?. no more rows returned?
                    if (row == null)
                    {
                        // End of input before any table start gives an empty array.
                        if (dataTable == null)
                        {
                            continue;
                        }

                        dataTableList.Add(dataTable);
                        break;
                    }

                    if (row.Count == 0)
                        continue;

                    // Only a single-field row whose trimmed text is in tableStarts opens a new
                    // table named after that text.
                    if (row.Count == 1 &&
                        tableStarts != null
                        && tableStarts.Contains(row[0].Trim()))
                    {
                        if (dataTable != null)
                        {
                            dataTableList.Add(dataTable);
                        }
                        dataTable = new DataTable(row[0].Trim());
                        headerRowAdded = false;
                        continue;
                    }

                    if (tableStartPattern != null &&
                        tableStartPattern.Invoke(row))
                    {
                        if (dataTable != null)
                        {
                            dataTableList.Add(dataTable);
                        }
                        // A pattern match uses the trimmed first field as the table name; an
                        // earlier table is stored first.
                        dataTable = new DataTable(row[0].Trim());
                        headerRowAdded = false;
                        continue;
                    }

                    // Rows before the first table start are ignored.
                    if (dataTable == null)
                        continue;

                    // The first row after a table start is the header; duplicate header names get
                    // numeric suffixes.
                    if (!headerRowAdded)
                    {
                        foreach (string column in row)
                        {
                            DataColumn dataColumn = new DataColumn();
                            dataColumn.DataType = Type.GetType("System.String");
                            string name = column;
                            int index = 0;
                            while (dataTable.Columns.Contains(name))
                            {
                                index++;
                                name = string.Format("{0}_{1}", column, index.ToString());
                            }
                            dataColumn.ColumnName = name;
                            dataColumn.ReadOnly = true;
                            dataTable.Columns.Add(dataColumn);
                        }
                        headerRowAdded = true;
                        continue;
                    }

                    // Rows shorter than the header are skipped, so the padding below never runs.
                    if (row.Count < dataTable.Columns.Count)
                    {
                        continue;
                    }

                    DataRow dataRow = dataTable.NewRow();
                    for (int column = 0; column < dataTable.Columns.Count; column++)
                    {
                        if (row.Count <= column)
                        {
                            dataRow[column] = "";    
                        }
                        else
                        {
                            dataRow[column] = row[column];
                        }
                        
                    }
                    dataTable.Rows.Add(dataRow);
                    continue;

                } while (row != null);
            }
            
            return dataTableList.ToArray();
        }

        /// <summary>
        /// Returns a populated DataTable instance.
        /// 
        /// The CSV file MUST have headers in the first row.
        /// </summary>
        /// <returns>Table with the CSV data and schema</returns>
        public DataTable GetDataTable(bool allowDuplicates = true)
        {
            DataTable dt = new DataTable("CSV Reader");

            // Get our first row..
            //
            List<string> headers = ReadRow();
            // Leading rows are skipped until one passes IsHeader (trimmed fields) and has a
            // non-empty field; a null row ends the search.
            bool skipHeader = true;
            do
            {
                if (headers != null && (IsHeader == null || IsHeader(headers.Select(x=>x.TrimStart()).ToArray())))
                {
                    foreach (var item in headers)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            skipHeader = false;
                            break;
                        }
                    }
                }

                if (skipHeader)
                {
                    headers = ReadRow();
                    if(headers == null)
                    {
                        skipHeader = false;
                    }
                }
            } while (skipHeader);

            // From the row we got create a header
            // schema for our table
            //
            if (headers != null)
            {
                foreach (string s in headers)
                {
                    DataColumn dc = new DataColumn();
                    dc.DataType = Type.GetType("System.String");
                    // Duplicate names get suffixes: "Price","Price","Price" become
                    // "Price","Price_1","Price_2".
                    if(allowDuplicates)
                    {
                        string name = s.Trim();
                        int index = 0;
                        while (dt.Columns.Contains(name)) // handle duplicate names
                        {
                            index++;
                            name = string.Format("{0}_{1}", s.Trim(), index.ToString());
                        }
                        dc.ColumnName = name;
                    }
                    else
                    {
                        // Without renaming, a duplicate name makes Columns.Add throw.
                        dc.ColumnName = s.Trim();
                    }
                    dc.ReadOnly = true;
                    dt.Columns.Add(dc);

                }
            }
            // Read the remaining rows..
            //
            List<string> row = ReadRow();

            while (row != null)
            {
                DataRow dr = dt.NewRow();
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // Short rows are padded with ""; fields beyond the header count are dropped.
                    if(row.Count <= i)
                    {
                        dr[i]="";
                    }
                    else
                    {
                        dr[i] = row[i];
                    }
                    
                }
                dt.Rows.Add(dr);
                row = ReadRow();
            }
            return dt;
        }
        #endregion

        #region Disposal
        public void Dispose()
        {
            if (_Reader != null)
            {
                ((IDisposable)_Reader).Dispose();
            }
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Join the entries (columns) of a row into a string.
        /// </summary>
        /// <param name="row"></param>
        public static string PrintOutList(List<string> row)
        {
            StringBuilder builder = new StringBuilder();
            foreach(string s in row)
            {
                builder.Append(s);
                // Every entry gets a separator after it, including the last, so ["a","b"] gives
                // "a,b," with a comma separator.
                builder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Given a row, produce a dictionary with a String key, and 
        /// and int index value (ala a typical CSV header row).
        /// </summary>
        /// <param name="row"></param>
        /// <returns>A Dictionary(Of String, Int32) for the row's entries</returns>
        public static Dictionary<string, int> ParseHeader(List<string> row)
        {
            Dictionary<string, int> d = new Dictionary<string, int>();
            for(int i = 0; i < row.Count; i ++)
            {
                // A duplicate header name keeps the index of its last occurrence.
                d[row[i]] = i;
            }
            return d;
        }
        #endregion
    }

    #endregion CSV Reader
}
