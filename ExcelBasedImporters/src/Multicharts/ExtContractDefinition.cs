/*
 * Reads the contract list shipped as an embedded CSV resource into ExtendedContractDefinition
 * objects, one for each row whose first cell is not empty. ContractDefinition holds the fields the
 * multiplier dialog's grid edits: symbol, description, multiplier and currency. The extended type
 * adds instrument type and exchange, which the MultiCharts importer uses to classify trades.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters.Multicharts
{
    
    [Serializable]
    public class ContractDefinition
    {                
        public String Symbol { get; set; }
        
        public String Description { get; set; }
        
        public decimal? Multiplier { get; set; }
        
        public String Currency { get; set; }
    }

    public class ExtendedContractDefinition : ContractDefinition
    {
        public String InstrumentType { get; set; }

        public string Exchange { get; set; }

        [NonSerialized]
        static CultureInfo _Culture = new CultureInfo("en-US");

        public static ExtendedContractDefinition[] LoadContracts()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The resource name is the namespace-qualified file name. If nothing matches,
            // GetManifestResourceStream returns null and the StreamReader constructor throws.
            var stream = assembly.GetManifestResourceStream("ExcelBasedImporters.Multicharts.Symbols_CQG.csv");
            var dataSource = new List<ExtendedContractDefinition>();

            using (var reader = new StreamReader(stream))
            {
            CSVReader csv = new CSVReader(reader);
            csv.ListSeparator = ",";
            // Discards the header row.
            csv.ReadRow();

            List<string> row;

            while ((row = csv.ReadRow()) != null)
            {
                // Rows with an empty symbol, such as blank lines, are skipped.
                if (row[0] == string.Empty)
                {
                    continue;
                }
                else
                {
                    // Columns are read by position: symbol, description, type, exchange, currency,
                    // multiplier. A blank multiplier stays null; otherwise it is parsed with en-US
                    // rules, so "12.5" gives 12.5.
                    dataSource.Add(new ExtendedContractDefinition()
                    {
                        Symbol = row[0],
                        Description = row[1],
                        InstrumentType = row[2],
                        Exchange = row[3],
                        Currency = row[4],                            
                        Multiplier = !String.IsNullOrWhiteSpace(row[5]) ? (decimal?)decimal.Parse(row[5], _Culture) : null
                    });                       
                }
            }
            }

            return dataSource.ToArray();
        }
    }
}
