// Stand-in for DTG.Spreadsheet's ExcelWorksheet, rows, columns, cells and cell collection: a rectangular grid of cell values.
using System;
using System.Collections.Generic;
using System.Data;

namespace DTG.Spreadsheet
{
    public class ExcelWorksheet
    {
        public ExcelWorksheet(string name, List<object[]> rows)
        {
            Name = name;
            int width = 0;
            foreach (object[] row in rows)
                width = Math.Max(width, row.Length);
            Cells = new ExcelCellCollection(rows.Count, width);
            Rows = new List<ExcelRow>();
            Columns = new List<ExcelColumn>();
            for (int r = 0; r < rows.Count; r++)
            {
                for (int c = 0; c < rows[r].Length; c++)
                    Cells[r, c].Value = rows[r][c];
                Rows.Add(new ExcelRow(Cells, r));
            }
            for (int c = 0; c < width; c++)
                Columns.Add(new ExcelColumn(Cells, c));
        }

        public string Name { get; private set; }

        public ExcelCellCollection Cells { get; private set; }

        public IList<ExcelRow> Rows { get; private set; }

        public IList<ExcelColumn> Columns { get; private set; }

        // Copies the cells of rows [firstRow, endRow) and columns [firstColumn, endColumn) into a table with columns Column1, Column2, ...
        public DataTable WriteToDataTable(int firstRow, int firstColumn, int endRow, int endColumn)
        {
            endRow = Math.Min(endRow, Cells.Height);
            endColumn = Math.Min(endColumn, Cells.Width);
            var table = new DataTable(Name);
            for (int c = firstColumn; c < endColumn; c++)
                table.Columns.Add("Column" + (c - firstColumn + 1), typeof(object));
            for (int r = firstRow; r < endRow; r++)
            {
                DataRow row = table.NewRow();
                for (int c = firstColumn; c < endColumn; c++)
                    row[c - firstColumn] = Cells[r, c].Value ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }
    }

    public class ExcelCell
    {
        public object Value { get; set; }
    }

    public class ExcelCellCollection
    {
        private readonly ExcelCell[,] _cells;

        public ExcelCellCollection(int height, int width)
        {
            _cells = new ExcelCell[height, width];
            for (int r = 0; r < height; r++)
                for (int c = 0; c < width; c++)
                    _cells[r, c] = new ExcelCell();
        }

        public int Height
        {
            get { return _cells.GetLength(0); }
        }

        public int Width
        {
            get { return _cells.GetLength(1); }
        }

        public ExcelCell this[int row, int column]
        {
            get { return _cells[row, column]; }
        }
    }

    public class ExcelRow
    {
        public ExcelRow(ExcelCellCollection cells, int row)
        {
            var list = new List<ExcelCell>();
            for (int c = 0; c < cells.Width; c++)
                list.Add(cells[row, c]);
            Cells = list;
        }

        public IList<ExcelCell> Cells { get; private set; }
    }

    public class ExcelColumn
    {
        public ExcelColumn(ExcelCellCollection cells, int column)
        {
            var list = new List<ExcelCell>();
            for (int r = 0; r < cells.Height; r++)
                list.Add(cells[r, column]);
            Cells = list;
        }

        public IList<ExcelCell> Cells { get; private set; }
    }
}
