/*
 * Shared static helpers the Excel importers use to check columns, print rows for messages, hash
 * text, build option tickers and turn cell values into decimals, strings and dates. Most parse
 * helpers follow the TryParse pattern: they return false with a zero, empty or DateTime.MinValue
 * result when a column is missing or a value can't be read. They accept the different cell types a
 * DataTable may hold, such as string, double, decimal, DateTime or DBNull.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Utils;
using PriraTor.Common;

namespace ExcelBasedImporters
{
    static class Utils
    {
        /// <summary>
        /// Reports a missing column through the feedback service at the caller's message level and
        /// returns whether the column exists.
        /// </summary>
        public static bool CheckColumn(string columnName, DataTable table, MessageType message, ImportContext context)
        {
            bool available = table.Columns.Contains(columnName);
            if (!available)
            {
                context.FeedbackService.AddStatusText($"{columnName} column is missing", message);
            }
            return available;
        }

        /// <summary>
        /// Builds semicolon-separated text of the row for error messages. Only string cells are
        /// written, so numbers, dates and DBNull leave an empty field; for example, cells "AAPL",
        /// 5.0 and "Buy" give "AAPL;;Buy;".
        /// </summary>
        public static string RowToString(DataRow row)
        {
            StringBuilder buf = new StringBuilder();
            foreach (object cell in row.ItemArray)
            {
                if (cell is string)
                {
                    buf.Append((string)cell);
                }
                buf.Append(";");
            }
            return buf.ToString();
        }

        /// <summary>
        /// Returns the SHA-1 of the UTF-8 bytes as 40 uppercase hex digits with BitConverter's
        /// dashes removed; null or empty input gives an empty string instead of a hash.
        /// </summary>
        public static string GetStringSha1Hash(string text)
        {
            if (String.IsNullOrEmpty(text))
                return string.Empty;
            using (var sha1 = new SHA1Managed())
            {
                var textData = Encoding.UTF8.GetBytes(text);
                return BitConverter.ToString(sha1.ComputeHash(textData)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Builds an option ticker from the symbol, the expiration as yyMMdd, C or P, and the
        /// strike times 1000 padded to eight digits. For example, strike 12.5 becomes 12500 and is
        /// written 00012500. Any option type other than Call is written as P.
        /// </summary>
        public static string Create2010OptionSymbologyTicker(
         string symbol, DateTime expirationDate, OptionType optionType, decimal strike)
        {
            decimal strikeForDouble = strike * 1000;
            return string.Format("{0}{1}{2}{3:00000000}", symbol, expirationDate.ToString("yyMMdd"),
                optionType == OptionType.Call ? "C" : "P", strikeForDouble);
        }

        /// <summary>
        /// Strings may be plain numbers, fractions like "133 2/16", or text containing an
        /// apostrophe. Double and decimal cells are converted directly, and any other cell type or
        /// a missing column gives false and 0.
        /// </summary>
        public static bool TryParseDecimal(string columnName, DataRow row, CultureInfo _Culture, out decimal value)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object val = row[columnName];
                if (val is string)
                {
                    string text = (string)val;
                    //decimal could be written in vulgar fractions like: 133 2/16
                    if (text.Contains("/"))
                    {
                        // A fraction must be exactly an integer part and n/d separated by one
                        // space. For example, "133 2/16" gives 133 + 2/16 = 133.125, while "2/16"
                        // alone or a zero denominator fails.
                        string[] intFraction = text.Split(' ');
                        if (intFraction.Count() != 2) { value = 0; return false; }
                        decimal integer;
                        bool result = decimal.TryParse(intFraction[0], NumberStyles.Any, _Culture, out integer);
                        if (!result) { value = 0; return false; }
                        string[] nominatorDenominator = intFraction[1].Split('/');
                        if (nominatorDenominator.Count() != 2) { value = 0; return false; }
                        decimal nominator = 0;
                        decimal denominator = 0;
                        result = result && decimal.TryParse(nominatorDenominator[0], NumberStyles.Any, _Culture, out nominator);
                        result = result && decimal.TryParse(nominatorDenominator[1], NumberStyles.Any, _Culture, out denominator);
                        if (!result || denominator == 0) { value = 0; return false; }
                        value = integer + nominator / denominator;
                        return true;
                    }
                    else if (text.Contains('\''))
                    {
                        // Text with an apostrophe is handed to CalculateBondPrice with 32 as the
                        // second argument, and this branch always reports success.
                        value = HelperFunctions.CalculateBondPrice((string)val, 32);
                        return true;
                    }
                    else
                    {
                        return decimal.TryParse((string)val, NumberStyles.Any, _Culture, out value);
                    }
                }
                else if (val is double)
                {
                    value = Convert.ToDecimal((double)val);
                    return true;
                }
                else if (val is decimal)
                {
                    value = (decimal)val;
                    return true;
                }
            }
            value = 0;
            return false;
        }

        /// <summary>
        /// Any cell type is accepted: DBNull becomes an empty string and other values use ToString,
        /// so false comes only from a missing column. Trimming is applied only when asked for.
        /// </summary>
        public static bool TryParseString(string columnName, DataRow row, out string value, bool trim = false)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object val = row[columnName];
                if (val is string)
                {
                    value = (string)val;
                    if (trim)
                    {
                        value = value.Trim();
                    }
                    return true;
                }
                else if (val is System.DBNull)
                {
                    value = string.Empty;
                    return true;
                }
                else
                {
                    value = val.ToString();
                    if (trim)
                    {
                        value = value.Trim();
                    }
                    return true;
                }
            }
            value = string.Empty;
            return false;
        }

        /// <summary>
        /// Tries the exact format first; if that fails or the cell is not a string, it falls back
        /// to the general date parser with the same culture.
        /// </summary>
        public static bool TryParseDateFormat(string columnName, DataRow row, string format, CultureInfo culture, out DateTime date)
        {
            object rowItem = row[columnName];
            if (rowItem is string)
            {
                var dateString = (string)rowItem;
                var result = DateTime.TryParseExact(dateString, format, culture, DateTimeStyles.None, out date);
                if (result)
                    return result;
            }
            return TryParseDate(columnName, row, culture, out date);
        }

        public static bool TryParseDate(string columnName, DataRow row, CultureInfo _Culture, out DateTime date)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                return TryParseDate(row[columnName], _Culture, out date);
            }
            date = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// Handles the cell types a sheet may give for a date: DateTime as it is, double as an OLE
        /// automation date, and strings. Any other type returns false with DateTime.MinValue.
        /// </summary>
        public static bool TryParseDate(object val, CultureInfo _Culture, out DateTime date)
        {
            date = DateTime.MinValue;
            bool ret = false;
            if (val is DateTime)
            {
                date = (DateTime)val;
                ret = true;
            }
            if (val is string)
            {
                double resultD = 0;
                // A numeric string in the OLE date range is read with the given culture, without
                // digit grouping, before text date parsing is tried.
                if (Double.TryParse((string)val, NumberStyles.Float, _Culture, out resultD)
                    && resultD > -657435.0 && resultD < 2958466.0)
                {
                    // The bounds are the range DateTime.FromOADate accepts, so the call cannot
                    // throw here. For example, "1.5" is read as one and a half days after the OLE
                    // base date rather than as text.
                    date = DateTime.FromOADate(resultD);
                    ret = true;
                }
                else
                {
                    // Non-numeric text, such as a written date, is parsed with the culture's date
                    // patterns.
                    ret = DateTime.TryParse((string)val, _Culture, DateTimeStyles.None, out date);
                }
            }
            if (val is double) //This is OLE automation date, should convert it.
            {
                date = DateTime.FromOADate((double)val);
                ret = true;
            }
            return ret;
        }
    }
}
