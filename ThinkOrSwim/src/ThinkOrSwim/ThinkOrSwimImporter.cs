/*
 * Imports one or more broker platform CSV exports into journal statements and lets the user edit
 * the settings that steer the parsing. Initialize must run first, because ShowSetup and DoImport
 * read and write the settings through the ImportContext it keeps. ShowSetup loads three string
 * values from the host's SecureContainer, fills SetupXtraForm with them and saves them back.
 * DoImport reads the same values again, builds a new ThinkOrSwimParser from them and parses each
 * chosen file into one Statement.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PriraTor.Plugin.Model;
using System.Globalization;

using PriraTor.Plugin.Import;


namespace ThinkOrSwim
{
	public class ThinkOrSwimImporter: IImportPlugin
	{
        /// <summary>
        /// Open-dialog filter: the text before the bar is the label and the pattern after it lets
        /// only .csv files be picked.
        /// </summary>
        private const string _CSVDialogFilter = "ThinkOrSwim CSV files (*.csv)|*.csv";
        /// <summary>
        /// Keys under which the settings live in the SecureContainer as strings; the TOS_ prefix
        /// keeps them apart from the keys used by TOSForTDAImporter.
        /// </summary>
        private const string _CashBalanceAsTotalEquity = "TOS_CASHBALANCE_AS_TOTAL_EQUITY";
        private const string _UseOptionCode = "TOS_USE_OPTION_CODE";
        private const string _LanguageCode = "TOS_Language";
        /// <summary>
        /// Replaced on every DoImport, so a setting changed in setup applies from the next import
        /// on.
        /// </summary>
        private ThinkOrSwimParser _Parser;
        private ImportContext _ImportContext;
        #region IImportPlugin - Methods

        /// <summary>
        /// Keeps the host context for ShowSetup and for reading settings in DoImport.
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
            get { return "ThinkOrSwim csv file"; }
        }

        string IImportPlugin.ID
        {
            get { return "ThinkOrSwim file"; }
        }


        string IImportPlugin.FirstButtonText
        {
            get { return "ThinkOrSwim csv"; }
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
        /// Only the first button is enabled; the second and third have empty captions to match.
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
        /// True, so the host offers ShowSetup for this plugin.
        /// </summary>
        bool IImportPlugin.Hidden { get { return false; } }

        bool IImportPlugin.HasSetup
        {
            get { return true; }
        }

        void IImportPlugin.ShowSetup()
        {
            // Defaults used when nothing has been stored yet: cash balance off, option codes on.
            bool cashBalanceToTotalEquity = false;
            bool useOptionCode = true;
            string cashBalanceAsTotalEquity = this._ImportContext.SecureContainer.GetData(_CashBalanceAsTotalEquity);
            string optionCode = this._ImportContext.SecureContainer.GetData(_UseOptionCode);
            string culture = this._ImportContext.SecureContainer.GetData(_LanguageCode);
            // TryParse runs only on a non-empty value, and on unreadable text such as "yes" it
            // sets the out variable to false, so useOptionCode can fall from its default true to
            // false.
            if (cashBalanceAsTotalEquity != string.Empty) bool.TryParse(cashBalanceAsTotalEquity, out cashBalanceToTotalEquity);
            if (optionCode != string.Empty) bool.TryParse(optionCode, out useOptionCode);
            // With no stored language, the dialog starts on en-US.
            if (culture == string.Empty) culture = "en-US";

            using (SetupXtraForm setup = new SetupXtraForm())
            {
                setup.CashBalanceToTotalEquity = cashBalanceToTotalEquity;
                setup.UseOptionCode = useOptionCode;
                setup.Culture = culture;
                // Values are written back only when the dialog returns OK; on cancel the stored
                // settings stay as they were. bool.ToString stores "True" or "False", which
                // bool.TryParse reads back.
                if (this._ImportContext.FeedbackService.ShowForm(setup) == System.Windows.Forms.DialogResult.OK)
                {
                    this._ImportContext.SecureContainer.AddData(_CashBalanceAsTotalEquity, setup.CashBalanceToTotalEquity.ToString());
                    this._ImportContext.SecureContainer.AddData(_UseOptionCode, setup.UseOptionCode.ToString());
                    this._ImportContext.SecureContainer.AddData(_LanguageCode, setup.Culture);
                }
            }
        }

        /// <summary>
        /// Settings come from the context kept by Initialize, while the file dialog and the parser
        /// use the services passed in here.
        /// </summary>
        List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton button)
        {
            bool cashBalanceToTotalEquity = false;
            bool useOptionCode = true;
            string cashBalanceAsTotalEquity = this._ImportContext.SecureContainer.GetData(_CashBalanceAsTotalEquity);
            if (cashBalanceAsTotalEquity != string.Empty) bool.TryParse(cashBalanceAsTotalEquity, out cashBalanceToTotalEquity);
            string optionCode = this._ImportContext.SecureContainer.GetData(_UseOptionCode);
            if (optionCode != string.Empty) bool.TryParse(optionCode, out useOptionCode);
            // The stored language code becomes the CultureInfo handed to the parser for every file
            // of this import.
            CultureInfo culture = new CultureInfo(this._ImportContext.SecureContainer.GetData(_LanguageCode));

            // The false argument is the only difference from TOSForTDAImporter's parser setup,
            // which passes true.
            this._Parser = new ThinkOrSwimParser(false);
            this._Parser.CashBalanceToTotalEquityTag = cashBalanceToTotalEquity;
            this._Parser.UseOptionCode = useOptionCode;
            Statement statement;
            List<Statement> statements = new List<Statement>();
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                // Several files may be chosen; the list gets one statement per file in FileNames
                // order, and a cancelled dialog returns an empty list.
                fileDialog.Multiselect = true;
                fileDialog.Filter = _CSVDialogFilter;
                if (services.FeedbackService.ShowDialog(fileDialog) == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (string filePath in fileDialog.FileNames)
                    {
                        statement = this._Parser.ParseFile(filePath, services, culture);
                        statements.Add(statement);
                    }
                }
            }
            return statements;
        }
		#endregion
	}
}
