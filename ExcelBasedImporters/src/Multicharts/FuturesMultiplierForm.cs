/*
 * Modal grid dialog where the user fills in multiplier and currency for contracts that could not
 * be resolved. The caller assigns DataSource before showing the form. The grid then edits those
 * objects in place through the binding source. The currency column offers a combo list that is
 * built once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using PriraTor.Plugin.Import;

namespace ExcelBasedImporters.Multicharts
{   
    public partial class FuturesMultiplierForm : DevExpress.XtraEditors.XtraForm
    {
        public FuturesMultiplierForm()
        {
            InitializeComponent();
            LoadCurrencies();
        }

        public List<ContractDefinition> DataSource
        {
            get
            {
                return (List<ContractDefinition>)contractSetupBindingSource.DataSource;
            }

            set
            {                
                 contractSetupBindingSource.DataSource = value;
            }
        }

        void LoadCurrencies()
        {
            repositoryItemComboBox1.Items.Clear();

            // The common currencies come first, in this fixed order. Codes from each specific
            // culture's region are appended after them, each only once.
            List<string> isoCurrency = new List<string>{ "USD", "EUR", "GBP", "CAD", "CHF", "JPY", "AUD", "HKD", "SEK", "NOK" };

            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                // Cultures that RegionInfo rejects are ignored.
                try {
                    var region = new RegionInfo(culture.Name);

                    if (!isoCurrency.Contains(region.ISOCurrencySymbol))
                    {
                        isoCurrency.Add(region.ISOCurrencySymbol); 
                    }
                }
                catch { }
            }

            foreach (var currency in isoCurrency)
            {
                repositoryItemComboBox1.Items.Add(currency);
            }
        }        
    }
}
