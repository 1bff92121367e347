// Stand-in for DTG.Spreadsheet's ExcelWorkbook: reads .xls/.xlsx (through ExcelDataReader 3.6.0) or .csv into worksheets of cell values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DTG.Spreadsheet
{
    public class ExcelWorkbook
    {
        private readonly List<ExcelWorksheet> _worksheets = new List<ExcelWorksheet>();

        public IList<ExcelWorksheet> Worksheets
        {
            get { return _worksheets; }
        }

        // The stand-in needs no licence code; the call is accepted and nothing else depends on it.
        public static void SetLicenseCode(string code) { }

        public static ExcelWorkbook ReadXLSX(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                return Read(ExcelDataReader.ExcelReaderFactory.CreateOpenXmlReader(stream));
        }

        public static ExcelWorkbook ReadXLS(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                return Read(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(stream));
        }

        public static ExcelWorkbook ReadCSV(string fileName, char separator, Encoding encoding)
        {
            var rows = new List<object[]>();
            foreach (string line in File.ReadAllLines(fileName, encoding))
                rows.Add(SplitCsv(line, separator).ToArray());
            var book = new ExcelWorkbook();
            book._worksheets.Add(new ExcelWorksheet(Path.GetFileNameWithoutExtension(fileName), rows));
            return book;
        }

        private static ExcelWorkbook Read(ExcelDataReader.IExcelDataReader reader)
        {
            var book = new ExcelWorkbook();
            using (reader)
            {
                do
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = reader.GetValue(i);
                        rows.Add(values);
                    }
                    book._worksheets.Add(new ExcelWorksheet(reader.Name, rows));
                } while (reader.NextResult());
            }
            return book;
        }

        // Splits one CSV line; a field in double quotes may hold the separator, and "" inside it stands for one quote.
        private static List<object> SplitCsv(string line, char separator)
        {
            var fields = new List<object>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    field.Append(line[++i]);
                else if (c == '"')
                    quoted = !quoted;
                else if (c == separator && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                    field.Append(c);
            }
            fields.Add(field.ToString());
            return fields;
        }
    }
}
