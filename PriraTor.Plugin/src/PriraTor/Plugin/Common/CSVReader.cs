/*
 * Reads delimited text one record at a time, splits each line on a separator and handles fields
 * wrapped in double quotes. It can also load the whole input into a DataTable whose first record
 * names the columns. Every constructor wraps its input in a StreamReader that the instance owns
 * until Dispose. ReadRow reads one line and keeps calling ReadNextObject, which cuts one field off
 * the front of the shared current line until nothing remains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
using System.Globalization;

namespace PriraTor.Plugin.Common
{
    /// <summary>
    /// Delimited file reader. By default, the current culture's list separator
    /// </summary>
    public class CSVReader : IDisposable
    {
        private StreamReader _Reader;
        public bool ConvertType { get; set; }
        public int ScanRows;

        //local variables
        private string _ListSperator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        public string ListSeparator
        {
            get { return _ListSperator; }
            set { _ListSperator = value; }
        }

        public string NEWLINE = "\r\n";
        /// <summary>
        /// Holds the unread rest of the line being split; ReadNextObject consumes it from the
        /// front, and ReadRow stops when it is empty.
        /// </summary>
        private string _CurrentLine = "";

        #region Constructors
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

        public CSVReader(FileInfo csvFileInfo)
            : this(csvFileInfo, Encoding.UTF8, "\r\n")
        {
        }

        public CSVReader(string csvData)
        {
            if (csvData == null)
            {
                throw new ArgumentNullException("Null string passed to CSVReader");
            }
            ConvertType = false;
            _Reader = new StreamReader(new MemoryStream(UTF8Encoding.UTF8.GetBytes(csvData)));
        }

        public CSVReader(TextReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("Null TextReader passed to CSVReader");
            }
            ConvertType = false;
            // The whole reader is read into memory up front; the caller's reader is left open and
            // positioned at its end.
            _Reader = new StreamReader(new MemoryStream(UTF8Encoding.UTF8.GetBytes(reader.ReadToEnd())));
        }

        #endregion Constructors

        public List<string> ReadRow()
        {
            bool trailingComma = false;

            // ReadLine has already dropped the line break, and its null at end of input is passed
            // on as ReadRow's null.
            _CurrentLine = _Reader.ReadLine();
            if (_CurrentLine == null)
            {
                return null;
            }
            if (_CurrentLine.EndsWith(NEWLINE))
            {
                _CurrentLine = _CurrentLine.Remove(_CurrentLine.IndexOf(NEWLINE), NEWLINE.Length);
            }

            // The field loop consumes a final separator without producing a field, so it is
            // recorded here: "a,b," gives "a", "b" and "", three fields.
            if (_CurrentLine.EndsWith(_ListSperator))
            {
                trailingComma = true;
            }

            List<string> arr = new List<string>();
            // An empty line yields an empty list, not one empty field.
            while (_CurrentLine != "")
            {
                arr.Add(ReadNextObject());
            }
            if (trailingComma)
            {
                arr.Add("");
            }

            return arr;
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
        /// A quoted field ends at a quote followed by the separator, or at a quote that is the last
        /// character; an unquoted field ends at the first separator or at end of line. Tracing
        /// "x,y",z: the scan stops at index 4, the closing quote is taken in to make 5, the text
        /// "x,y" loses its outer quotes to give x,y, and the rest becomes z once the separator is
        /// skipped.
        /// </summary>
        private string ReadNextObject()
        {
            if (_CurrentLine == null)
            {
                return null;
            }
            bool needQuote = false;
            if (_CurrentLine.StartsWith(@"""")) //if it starts with double qoute, then it have to end with one
            {
                needQuote = true;
            }

            string str = "";
            int i = 0;
            int length = _CurrentLine.Length;
            bool inWhiteSpace = false;
            while (!inWhiteSpace && i <= length)
            {
                //if one of three conditions is true then the end of the value is reached
                if (!needQuote && i == length || (!needQuote && _CurrentLine.Substring(i, 1) == _ListSperator) ||
                    ((needQuote)
                     && ((i == length - 1 && _CurrentLine.EndsWith(@""""))
                         || (i + 2 <= length && _CurrentLine.Substring(i, 2) == @"""" + _ListSperator && !IsEscapedQuote(i))))) //either end of line or '",' sequence
                {
                    inWhiteSpace = true;
                }
                else
                {
                    i++;
                }
            }
            if (needQuote)
            {
                //either the line exceeded the string and did not end by '"' or both last chars are '"'
                if (i > length || !_CurrentLine.Substring(i, 1).StartsWith(@""""))
                {
                    throw new FormatException("Invalid CSV format: " + _CurrentLine.Substring(0, Math.Min(i, length)));
                }
                i++;
            }
            // Doubled quotes collapse to one, in a quoted field after the outer quotes are removed,
            // so "a""b" becomes a"b and """" becomes ".
            str = _CurrentLine.Substring(0, i);
            if (!needQuote)
            {
                str = str.Replace("\"\"", "\"");
            }
            if (i < length)
            {
                //+1 is comma skip
                _CurrentLine = _CurrentLine.Substring(i + 1);
            }
            else
            {
                _CurrentLine = "";
            }
            if (needQuote)
            {
                if (str.StartsWith(@""""))
                {
                    str = str.Substring(1);
                }
                if (str.EndsWith(@""""))
                {
                    str = str.Substring(0, str.Length - 1);
                }
                return str.Replace("\"\"", "\"");
            }
            return str;
        }

        /// <summary>
        /// Needs a header line to name the columns. Each later line becomes a row: missing trailing
        /// fields are filled with "" and extra fields are dropped. Duplicate header names get
        /// numeric suffixes.
        /// </summary>
        public DataTable GetDataTable()
        {
            DataTable tbl = new DataTable("CSV Reader");
            //1st row must be column names
            List<string> firstRow = ReadRow();
            foreach (string column in firstRow)
            {
                DataColumn tc = new DataColumn();
                tc.DataType = Type.GetType("System.String");
                string name = column;
                int index = 0;
                while (tbl.Columns.Contains(name))
                {
                    index++;
                    name = string.Format("{0}_{1}", column, index.ToString());
                }
                tc.ColumnName = name;
                // Values are assigned while the row is still detached, before Rows.Add, so
                // ReadOnly does not block filling it.
                tc.ReadOnly = true;
                tbl.Columns.Add(tc);
            }

            for (List<string> list = ReadRow(); (list != null); list = ReadRow())
            {
                DataRow newRow = tbl.NewRow();
                for (int i = 0; i < tbl.Columns.Count; i++)
                {
                    if (list.Count <= i)
                    {
                        newRow[i] = "";
                    }
                    else
                    {
                        newRow[i] = list[i];
                    }
                }
                tbl.Rows.Add(newRow);
            }

            return tbl;
        }
        public void Dispose()
        {
            if (_Reader != null)
            {
                _Reader.Dispose();
            }
        }


        /// <summary>
        /// Puts the current culture's separator after every item, the last included, whatever this
        /// instance's ListSeparator is: ["a","b"] gives "a,b," under a comma culture.
        /// </summary>
        public static string PrintOutList(List<string> row)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string objStr in row)
            {
                sb.Append(objStr);
                sb.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Maps each header name to its column index; a repeated name keeps the index of its last
        /// occurrence.
        /// </summary>
        public static Dictionary<string, int> ParseHeader(List<string> row)
        {
            var dic = new Dictionary<string, int>();
            for (int i = 0; i < row.Count; i++)
            {
                dic[row[i]] = i;
            }
            return dic;
        }


    }
}
