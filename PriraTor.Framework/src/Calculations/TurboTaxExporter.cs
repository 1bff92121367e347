/*
 * Builds the whole import text in memory and then writes it to disk in one step. WriteOut adds the
 * header, then for each sale an entry header picked by its term, the entry lines and a closing
 * line.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using PriraTor.ObjectModel;

namespace PriraTor.Calculations
{
    public class TurboTaxExporter
    {
        private string _fileName;
        private CapitalGain[] _capitalGains;
        /// <summary>
        /// Shared by all the Write methods and never cleared, so each WriteOut call appends to what
        /// earlier calls built.
        /// </summary>
        StringBuilder _sb = new StringBuilder();
        
        public TurboTaxExporter(string fileName, CapitalGain[] capitalGains)
        {
            _fileName = fileName;
            _capitalGains = capitalGains;
        }

        public void WriteOut()
        {
            WriteHeader();

            // With an empty array, only the header is written.
            foreach (CapitalGain cg in _capitalGains)
            {
                WriteEntryHeader(cg);

                _sb.Append("P" + cg.DescriptionWithLS + "\n");
                // The acquired date comes before the sold date; both are written as
                // month/day/year.
                _sb.Append("D" + Convert.ToDateTime(cg.DateAcquired).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "\n");
                _sb.Append("D" + Convert.ToDateTime(cg.DateSold).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "\n");
                _sb.Append('$');
                if (cg.CostBasis < 0)
                    _sb.Append('-');
                _sb.Append(Math.Abs(cg.CostBasis).ToString(CultureInfo.InvariantCulture));
                _sb.Append('\n');
                _sb.Append('$');
                if (cg.SalesPrice < 0)
                    _sb.Append('-');
                // No newline here, because WriteEntryFooter starts with one.
                _sb.Append(Math.Abs(cg.SalesPrice).ToString(CultureInfo.InvariantCulture));
                WriteEntryFooter();
            }

            // File.Create replaces any existing file at this path.
            using (FileStream fs = File.Create(_fileName))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(_sb.ToString());
                }
                fs.Close();
            }
        }

        private void WriteHeader()
        {
            _sb.Append("V041\nMelbeLio\nD ")
                .Append(DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture))
                .Append("\n^\n");
        }

        private void WriteEntryHeader(CapitalGain cg)
        {
            // The long-term flag alone decides which of the two fixed headers comes before the
            // entry.
            if (cg.LongTerm)
                _sb.Append("TD\nN323\nC1\nL1\n");
            else
                _sb.Append("TD\nN321\nC1\nL1\n");
        }

        private void WriteEntryFooter()
        {
            _sb.Append("\n^\n");
        }
    }
}
