/*
 * Lets the user pick spreadsheet or delimited files and loads each into a workbook, then turns a
 * worksheet into a DataTable whose column names come from a chosen header row. Open goes through
 * the import context's feedback service to show the dialog and to report problems. Callers
 * therefore get back whatever workbooks loaded instead of an exception. The static helpers need no
 * instance and work on any worksheet or row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using DTG.Spreadsheet;
using PriraTor.Common.Feedback;
using System.Globalization;

namespace PriraTor.Plugin.Import
{
    public class ExcelReader
    {
        private ImportContext _Services;
        private const string _XLSDialogFilter = "Excel files (*.xls;*.xlsx;*.csv)|*.xls;*.xlsx;*.csv|All files (*.*)|*.*";

        public ExcelReader(ImportContext services)
        {
            _Services = services;
            // Runs on every construction, so it always happens before Open reads any workbook.
            ExcelWorkbook.SetLicenseCode("YOUR-LICENSE-CODE");

        }

        public List<ExcelWorkbook> Open()
        {
            CultureInfo MyCultureInfo = CultureInfo.CurrentCulture;

            var wbs = new List<ExcelWorkbook>();
            using (var dlg = new OpenFileDialog())
            {
                try
                {
                    dlg.Multiselect = true;
                    dlg.Filter = _XLSDialogFilter;
                    // If the dialog is cancelled, the returned list is empty.
                    if (_Services.FeedbackService.ShowDialog(dlg) == DialogResult.OK)
                    {
                        foreach (string filename in dlg.FileNames)
                        {
                            if (filename.ToLower().EndsWith("xlsx"))
                            {
                                wbs.Add(ExcelWorkbook.ReadXLSX(filename));
                            }
                            else if (filename.ToLower().EndsWith("xls"))
                            {
                                wbs.Add(ExcelWorkbook.ReadXLS(filename));
                            }
                            else if (filename.ToLower().EndsWith("csv"))
                            {
                                // CSV files are split on the first character of the current
                                // culture's list separator, for example ';' in cultures that use a
                                // decimal comma, and are read with the system's default ANSI
                                // encoding.
                                wbs.Add(ExcelWorkbook.ReadCSV(filename, MyCultureInfo.TextInfo.ListSeparator[0], Encoding.Default));
                            }
                            else
                            {
                                // An unsupported file is reported and skipped, and the other
                                // selected files are still read.
                                _Services.FeedbackService.AddStatusText("Not supported file type", MessageType.Critical);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One failing file ends the loop, but workbooks read before it stay in the
                    // returned list.
                    _Services.FeedbackService.AddStatusText("Error opening file. Please check that the file is not opened by another application.", MessageType.Critical);
                    _Services.FeedbackService.AddStatusText(ex.Message, MessageType.Critical);
                }
            }

            return wbs;
        }

        public static DataTable WorkSheetToDataTable(ExcelWorksheet workSheet)
        {
            return WorkSheetToDataTable(workSheet, 0);
        }

        /// <summary>
        /// The row at headerLine names the columns, and every row below it becomes a data row of
        /// raw cell values. Header cells are cast to string, so each one must hold text. The column
        /// count comes from the worksheet's columns while row values come from the cell grid width,
        /// so the two must agree for Rows.Add to accept each row.
        /// </summary>
        public static DataTable WorkSheetToDataTable(ExcelWorksheet workSheet, int headerLine)
        {
            DataTable orginalDataTable = workSheet.WriteToDataTable(headerLine, 0, 1 + headerLine, workSheet.Columns.Count);
            DataTable newDataTable = new DataTable();
            DataRow headerDataRow = orginalDataTable.Rows[0];
            for (int col = 0; col < workSheet.Columns.Count; col++)
            {
                newDataTable.Columns.Add((string)headerDataRow[col]);
            }

            ExcelCellCollection cells = workSheet.Cells;
            for (int row = 1 + headerLine; row < cells.Height; row++)
            {
                List<object> list = new List<object>();
                for (int col = 0; col < cells.Width; col++)
                {
                    list.Add(cells[row, col].Value);
                }

                newDataTable.Rows.Add(list.ToArray());
            }

            return newDataTable;
        }

        /// <summary>
        /// Joins only the text cells, each followed by a space, and skips numbers, dates and nulls:
        /// a row of "AAPL", 100, "Buy" gives "AAPL Buy ".
        /// </summary>
        public static string RowToString(DataRow row)
        {
            StringBuilder s = new StringBuilder();
            foreach (object item in row.ItemArray)
            {
                string str = item as string;
                if (str != null)
                {
                    s.Append(str);
                    s.Append(" ");
                }
            }
            return s.ToString();
        }
    }
}
