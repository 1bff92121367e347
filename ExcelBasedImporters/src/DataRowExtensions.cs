// row.RowToString(appendNumbers) as the importers call it: the SDK's ExcelReader.RowToString.
using System.Data;

namespace ExcelBasedImporters
{
    static class DataRowExtensions
    {
        public static string RowToString(this DataRow row, bool appendNumbers)
        {
            return ExcelReader.RowToString(row, appendNumbers);
        }
    }
}
