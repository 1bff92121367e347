using System.Data.OleDb;
using System.Data;
using System.Text;

namespace PriraTor.Plugin.Utils
{
    /// <summary>
    /// Turns DataRow contents into text for keyword matching.
    /// </summary>
    public class ExcelReader
    {
        /// <summary>
        /// Iterates over all columns of a row of excel data and append it to a string for textual analysis
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static string RowToString(DataRow row, bool appendNumbers = false)
        {
            StringBuilder builder = new StringBuilder();
            foreach (object column in row.ItemArray)
            {
                // Non-string cells such as numbers and dates are skipped unless appendNumbers is
                // set; DBNull is also a non-string and prints as empty.
                if (column is string)
                {
                    builder.Append((string)column);
                    builder.Append(" ");
                }
                else if (appendNumbers)
                {
                    builder.Append(column.ToString());
                    builder.Append(" ");
                }
            }
            return builder.ToString();
        }
    }
}
