/*
 * Checks CSVReader with the comma separator, on a temp file and on a string: column names from the
 * header, quoted fields holding separators or doubled quotes, and rows shorter than the header.
 */
using System.IO;
using System.Text;
using PriraTor.Plugin.Utils;
using Xunit;

namespace PriraTor.Tests.Plugin
{
    public class CsvReaderTests
    {
        [Fact]
        public void ReadsAStatementFileIntoATable()
        {
            // GetTempFileName creates the file, so the finally block always has a file to delete.
            var path = Path.GetTempFileName();
            File.WriteAllText(path,
                "Date,Symbol,Price,Price\r\n" +
                "2024-01-02,AAPL,\"1,234.50\",1\r\n" +
                "2024-01-03,MSFT\r\n", Encoding.UTF8);
            try
            {
                using (var reader = new CSVReader(new FileInfo(path)) { ListSeparator = "," })
                {
                    var table = reader.GetDataTable();

                    // The second Price header becomes Price_1, so duplicate headers still give
                    // distinct column names.
                    Assert.Equal(new[] { "Date", "Symbol", "Price", "Price_1" },
                        new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Columns[2].ColumnName, table.Columns[3].ColumnName });
                    Assert.Equal(2, table.Rows.Count);
                    // A quoted field keeps the separator inside it; a short row is padded with "".
                    Assert.Equal("1,234.50", table.Rows[0]["Price"]);
                    Assert.Equal("", table.Rows[1]["Price"]);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ADoubledQuoteBeforeASeparatorInsideAQuotedFieldKeepsTheField()
        {
            // Inside a quoted field a doubled quote is one literal quote, so the field is Pipe
            // 12",40; the comma after it stays in the field and only the closing quote ends it.
            using (var reader = new CSVReader("A1,\"Pipe 12\"\",40\",4.5\r\n") { ListSeparator = "," })
            {
                Assert.Equal(new[] { "A1", "Pipe 12\",40", "4.5" }, reader.ReadRow());
            }
        }
    }
}
