/*
 * Builds a tax-software import file in memory and writes it to fileName in one step. WriteOut
 * emits a header, then one record per gain. Each record holds a type block chosen by LongTerm, a
 * description line, acquired and sold dates, and cost basis and proceeds lines prefixed by '$'
 * with an explicit minus, ending with a '^' line. The output builder is a field that is never
 * cleared, so a second WriteOut on the same instance repeats the earlier content before the new
 * records.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace PriraTor.Tax
{
    public class TurboTaxExporter
    {
        private string fileName;
        private CapitalGain[] capitalGains;
        private readonly StringBuilder output = new StringBuilder();

        public TurboTaxExporter(string fileName, CapitalGain[] capitalGains)
        {
            this.fileName = fileName;
            this.capitalGains = capitalGains;
        }

        public void WriteOut()
        {
            WriteHeader();
            foreach (var gain in capitalGains)
            {
                WriteRecordType(gain);
                output.Append("P" + gain.DescriptionWithLS + "\n");
                // The '/' in the format is kept as written by using the invariant culture.
                output.Append("D" + Convert.ToDateTime(gain.DateAcquired).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "\n");
                output.Append("D" + Convert.ToDateTime(gain.DateSold).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "\n");
                output.Append('$');
                if (gain.CostBasis < decimal.Zero)
                {
                    output.Append('-');
                }
                // The sign is written separately and the magnitude uses default decimal
                // formatting in the invariant culture, which keeps the value's scale.
                output.Append(Math.Abs(gain.CostBasis).ToString(CultureInfo.InvariantCulture));
                output.Append('\n');
                output.Append('$');
                if (gain.SalesPrice < decimal.Zero)
                {
                    output.Append('-');
                }
                output.Append(Math.Abs(gain.SalesPrice).ToString(CultureInfo.InvariantCulture));
                WriteRecordEnd();
            }

            var fileStream = File.Create(fileName);
            using (var streamWriter = new StreamWriter(fileStream))
            {
                streamWriter.Write(output.ToString());
            }
            fileStream.Close();
        }

        private void WriteHeader()
        {
            // The header date is the export day, not any gain's date.
            output.Append(
                "V041\nMelbeLio\nD " + DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "\n^\n");
        }

        private void WriteRecordType(CapitalGain gain)
        {
            // Long-term and short-term gains differ only in the record code line; the other lines
            // of the block are identical.
            if (gain.LongTerm)
            {
                output.Append("TD\nN323\nC1\nL1\n");
            }
            else
            {
                output.Append("TD\nN321\nC1\nL1\n");
            }
        }

        private void WriteRecordEnd()
        {
            // The proceeds line has no newline of its own, so this supplies it before the '^'
            // terminator.
            output.Append("\n^\n");
        }
    }

}
