/*
 * Imports one or more broker platform CSV exports for the second account variant and manages that
 * variant's settings. The settings use their own TDA_ keys in the host's SecureContainer and add a
 * fixed commission per stock trade to the cash-balance, option-code and language values. ShowSetup
 * loads all four values, shows SetupXtraForm with the commission field visible and saves the
 * values back on OK. DoImport reads the settings through the context passed to it, builds a
 * ThinkOrSwimParser with the true flag and returns one Statement per chosen file.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PriraTor.Plugin.Model;
using System.Globalization;

using PriraTor.Plugin.Import;


namespace ThinkOrSwim
{
    public class TOSForTDAImporter : IImportPlugin
    {
        /// <summary>
        /// Same filter as ThinkOrSwimImporter, so only .csv files can be picked.
        /// </summary>
        private const string _CSVDialogFilter = "ThinkOrSwim CSV files (*.csv)|*.csv";
        private const string _CashBalanceAsTotalEquity = "TDA_CASHBALANCE_AS_TOTAL_EQUITY";
        private const string _UseOptionCode = "TDA_USE_OPTION_CODE";
        private const string _LanguageCode = "TDA_Language";
        /// <summary>
        /// Key for the fixed commission per stock trade, which only this variant stores.
        /// </summary>
        private const string _FixCommissionCode = "TDA_FIX_COM";
        /// <summary>
        /// Recreated on every DoImport from the settings stored at that moment.
        /// </summary>
        private ThinkOrSwimParser _Parser;
        private ImportContext _ImportContext;
        #region IImportPlugin - Methods

        /// <summary>
        /// Keeps the host context; ShowSetup reads and writes settings through it, so Initialize
        /// must come first.
        /// </summary>
        void IImportPlugin.Initialize(ImportContext services)
        {
            //remeber sevices
            _ImportContext = services;
        }

        void IImportPlugin.Destruct()
        {

        }

        string IImportPlugin.ShortDescription
        {
            get { return "ThinkOrSwim for TDA csv file"; }
        }

        string IImportPlugin.ID
        {
            get { return "ThinkOrSwim for TDA file"; }
        }

        string IImportPlugin.FirstButtonText
        {
            get { return "ThinkOrSwim for TDA csv"; }
        }

        string IImportPlugin.SecondButtonText
        {
            get { return string.Empty; }
        }

        string IImportPlugin.ThirdButtonText
        {
            get { return string.Empty; }
        }

        //make the buttons appear 
        bool IImportPlugin.FirstButtonEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Only the first button is enabled; the second and third have empty captions.
        /// </summary>
        bool IImportPlugin.SecondButtonEnabled
        {
            get { return false; }
        }

        bool IImportPlugin.ThirdButtonEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// True, so the host offers ShowSetup for this variant.
        /// </summary>
        bool IImportPlugin.Hidden { get { return false; } }

        bool IImportPlugin.HasSetup
        {
            get { return true; }
        }

        void IImportPlugin.ShowSetup()
        {
            bool cashBalanceToTotalEquity = false;
            bool useOptionCode = true;
            string cashBalanceAsTotalEquity = this._ImportContext.SecureContainer.GetData(_CashBalanceAsTotalEquity);
            string optionCode = this._ImportContext.SecureContainer.GetData(_UseOptionCode);
            string culture = this._ImportContext.SecureContainer.GetData(_LanguageCode);
            string fixCommitionPerStockTradeString = this._ImportContext.SecureContainer.GetData(_FixCommissionCode);
            // 9.99 is used when no commission is stored. On unreadable text decimal.TryParse sets
            // the out variable to 0, so a stored "abc" gives 0, not 9.99.
            decimal fixCommission = 9.99M;
            if (fixCommitionPerStockTradeString != string.Empty && fixCommitionPerStockTradeString != null)
                decimal.TryParse(fixCommitionPerStockTradeString, out fixCommission);

            // As with the commission, an unreadable non-empty value turns the flag false, even the
            // option-code flag whose default is true.
            if (cashBalanceAsTotalEquity != string.Empty) bool.TryParse(cashBalanceAsTotalEquity, out cashBalanceToTotalEquity);
            if (optionCode != string.Empty) bool.TryParse(optionCode, out useOptionCode);
            // With no stored language, the dialog starts on en-US.
            if (culture == string.Empty) culture = "en-US";

            using (SetupXtraForm setup = new SetupXtraForm())
            {
                setup.CashBalanceToTotalEquity = cashBalanceToTotalEquity;
                setup.UseOptionCode = useOptionCode;
                setup.Culture = culture;
                setup.FixCommissionOfStockTrade = fixCommission;
                // Shows the commission field, which the other variant leaves in its default state.
                setup.FixCommissionVisibility = true;
                // All four values are saved only on OK; cancel leaves the stored settings
                // unchanged.
                if (this._ImportContext.FeedbackService.ShowForm(setup) == System.Windows.Forms.DialogResult.OK)
                {
                    this._ImportContext.SecureContainer.AddData(_CashBalanceAsTotalEquity, setup.CashBalanceToTotalEquity.ToString());
                    this._ImportContext.SecureContainer.AddData(_UseOptionCode, setup.UseOptionCode.ToString());
                    this._ImportContext.SecureContainer.AddData(_LanguageCode, setup.Culture);
                    // The commission is written with decimal.ToString in the current culture, the
                    // same culture decimal.TryParse uses when it is read back in setup.
                    this._ImportContext.SecureContainer.AddData(_FixCommissionCode, setup.FixCommissionOfStockTrade.ToString());
                }
            }
        }

        /// <summary>
        /// The parameter named _ImportContext hides the field of the same name, so every lookup,
        /// the file dialog and the parser in this method use the context passed in, not the one
        /// from Initialize.
        /// </summary>
        List<Statement> IImportPlugin.DoImport(ImportContext _ImportContext, ImportButton button)
        {
            bool cashBalanceToTotalEquity = false;
            bool useOptionCode = true;
            string cashBalanceAsTotalEquity = _ImportContext.SecureContainer.GetData(_CashBalanceAsTotalEquity);
            string optionCode = _ImportContext.SecureContainer.GetData(_UseOptionCode);
            if (cashBalanceAsTotalEquity != string.Empty) bool.TryParse(cashBalanceAsTotalEquity, out cashBalanceToTotalEquity);
            if (optionCode != string.Empty) bool.TryParse(optionCode, out useOptionCode);
            // The true flag sets this parser apart from ThinkOrSwimImporter's, which passes false.
            this._Parser = new ThinkOrSwimParser(true);
            this._Parser.CashBalanceToTotalEquityTag = cashBalanceToTotalEquity;
            this._Parser.UseOptionCode = useOptionCode;
            // The stored language code is turned into the CultureInfo used for every file parsed
            // in this import.
            CultureInfo culture = new CultureInfo(_ImportContext.SecureContainer.GetData(_LanguageCode));

            Statement statement;
            List<Statement> statements = new List<Statement>();
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                // Several files may be chosen; each becomes one statement in FileNames order, and
                // a cancelled dialog returns an empty list.
                fileDialog.Multiselect = true;
                fileDialog.Filter = _CSVDialogFilter;
                if (_ImportContext.FeedbackService.ShowDialog(fileDialog) == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (string filePath in fileDialog.FileNames)
                    {
                        statement = this._Parser.ParseFile(filePath, _ImportContext, culture);
                        statements.Add(statement);
                    }
                }
            }
            return statements;
        }
        #endregion
    }
}
