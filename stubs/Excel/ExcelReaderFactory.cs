// Stand-in for ExcelDataReader 2.x's ExcelReaderFactory and IExcelDataReader (namespace Excel), handing on to ExcelDataReader 3.6.0.
using System;
using System.Data;
using System.IO;

namespace Excel
{
    /// <summary>
    /// Offers only IsFirstRowAsColumnNames and AsDataSet, unlike ExcelDataReader 2.x, whose
    /// IExcelDataReader is also an IDataReader that reads row by row.
    /// </summary>
    public interface IExcelDataReader : IDisposable
    {
        bool IsFirstRowAsColumnNames { get; set; }

        DataSet AsDataSet();
    }

    public static class ExcelReaderFactory
    {
        public static IExcelDataReader CreateBinaryReader(Stream fileStream)
        {
            return new Reader(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
        }

        public static IExcelDataReader CreateOpenXmlReader(Stream fileStream)
        {
            return new Reader(ExcelDataReader.ExcelReaderFactory.CreateOpenXmlReader(fileStream));
        }

        private sealed class Reader : IExcelDataReader
        {
            private readonly ExcelDataReader.IExcelDataReader _reader;

            public Reader(ExcelDataReader.IExcelDataReader reader)
            {
                _reader = reader;
            }

            public bool IsFirstRowAsColumnNames { get; set; }

            // One table per sheet, named after it; with IsFirstRowAsColumnNames the first row names the columns.
            public DataSet AsDataSet()
            {
                var dataSet = new DataSet();
                _reader.Reset();
                do
                {
                    var table = new DataTable(_reader.Name);
                    bool first = true;
                    while (_reader.Read())
                    {
                        var values = new object[_reader.FieldCount];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = _reader.GetValue(i) ?? DBNull.Value;
                        while (table.Columns.Count < values.Length)
                            table.Columns.Add(null, typeof(object));
                        if (first && IsFirstRowAsColumnNames)
                        {
                            for (int i = 0; i < values.Length; i++)
                            {
                                string name = Convert.ToString(values[i]);
                                if (string.IsNullOrEmpty(name))
                                    name = "Column" + (i + 1);
                                string unique = name;
                                for (int n = 1; table.Columns.Contains(unique) && table.Columns.IndexOf(unique) != i; n++)
                                    unique = name + "_" + n;
                                table.Columns[i].ColumnName = unique;
                            }
                        }
                        else
                        {
                            table.Rows.Add(values);
                        }
                        first = false;
                    }
                    dataSet.Tables.Add(table);
                } while (_reader.NextResult());
                return dataSet;
            }

            public void Dispose()
            {
                _reader.Dispose();
            }
        }
    }
}
