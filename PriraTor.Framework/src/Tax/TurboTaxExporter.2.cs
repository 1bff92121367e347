using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PriraTor.Tax
{
    /// <summary>
    /// Decorator for exporting capital gains to TurboTax.
    /// </summary>
    public class TurboTaxExporter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TurboTaxExporter"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="capitalGains">The capital gains.</param>
        public TurboTaxExporter(string fileName, CapitalGain[] capitalGains)
        {
            _fileName = fileName;
            _capitalGains = capitalGains;
        }

        /// <summary>
        /// Writes to a file.
        /// </summary>
        public void WriteOut()
        {
            // The header goes first, then one block per gain closed by "^", then the whole buffer
            // is written in one step. The builder is never cleared, so calling this twice writes
            // the records twice.
            WriteHeader();
            foreach (CapitalGain gain in _capitalGains)
            {
                WriteTaxCategory(gain);
                this._builder.Append("P" + gain.DescriptionWithLS + "\n");
                this._builder.Append("D" + Convert.ToDateTime(gain.DateAcquired).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "\n");
                this._builder.Append("D" + Convert.ToDateTime(gain.DateSold).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "\n");
                this._builder.Append('$');
                // An explicit '-' is written before a negative value, followed by the magnitude.
                if (gain.CostBasis < 0)
                    this._builder.Append('-');
                // ToString uses the invariant culture, so the decimal separator does not depend
                // on the machine's settings.
                this._builder.Append(Math.Abs(gain.CostBasis).ToString(CultureInfo.InvariantCulture));
                this._builder.Append('\n');
                this._builder.Append('$');
                if (gain.SalesPrice < 0)
                    this._builder.Append('-');
                this._builder.Append(Math.Abs(gain.SalesPrice).ToString(CultureInfo.InvariantCulture));
                WriteRecordEnd();
            }

            FileStream stream = File.Create(_fileName);
            using (StreamWriter sw = new StreamWriter(stream))
            {
                sw.Write(_builder.ToString());
            }
            stream.Close();
        }

        private void WriteHeader()
        {
            this._builder.Append("V041\nMelbeLio\nD ").Append(DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)).Append("\n^\n");
        }

        private void WriteTaxCategory(CapitalGain gain)
        {
            // The N code chooses between the long-term and short-term categories, based on
            // CapitalGain.LongTerm.
            if (gain.LongTerm)
            {
                this._builder.Append("TD\nN323\nC1\nL1\n");
                return;
            }
            this._builder.Append("TD\nN321\nC1\nL1\n");
        }

        private void WriteRecordEnd()
        {
            this._builder.Append("\n^\n");
        }

        /// <summary>
        /// The file name.
        /// </summary>
        private readonly string _fileName;

        /// <summary>
        /// The capital gains.
        /// </summary>
        private readonly CapitalGain[] _capitalGains;

        /// <summary>
        /// The string builder.
        /// </summary>
        private readonly StringBuilder _builder = new StringBuilder();
    }
}
