/*
 * Provides an import plugin that lets the user pick one or more Flex XML files and turns them into
 * statements through InteractiveBrokersXMLReader. The host calls Initialize first to store the
 * ImportContext, whose SecureContainer holds the settings that ShowSetup edits and DoImport reads.
 * ShowSetup loads the stored settings into an InputXtraForm and writes them back only when the
 * dialog returns OK. DoImport shows a file dialog on the UI thread, then reads each chosen file
 * and collects all statements into one list.
 */
using System.Collections.Generic;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using System.IO;
using System.Windows.Forms;
using PriraTor.Plugin.Utils;

namespace InteractiveBrokers
{
    public class InteractiveBrokersFileImporter : IImportPlugin
    {
        private const string _XmlDialogFilter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
        /// <summary>
        /// Set only by Initialize; ShowSetup and DoImport dereference it, so Initialize must run
        /// before either of them.
        /// </summary>
        private ImportContext _Services;

        void IImportPlugin.Initialize(ImportContext services)
        {
            this._Services = services;
        }

        void IImportPlugin.Destruct()
        {
        }

        string IImportPlugin.ShortDescription
        {
            get
            {
                return "Interactive Brokers Flex (file)";
            }
        }

        string IImportPlugin.ID
        {
            get
            {
                return "InteractiveBrokers (file)";
            }
        }

        string IImportPlugin.FirstButtonText
        {
            get
            {
                return "IB Flex XML file";
            }
        }

        string IImportPlugin.SecondButtonText
        {
            get
            {
                return "";
            }
        }

        string IImportPlugin.ThirdButtonText
        {
            get
            {
                return "";
            }
        }

        bool IImportPlugin.FirstButtonEnabled
        {
            get
            {
                return true;
            }
        }

        bool IImportPlugin.SecondButtonEnabled
        {
            get
            {
                return false;
            }
        }

        bool IImportPlugin.ThirdButtonEnabled
        {
            get
            {
                return false;
            }
        }

        bool IImportPlugin.HasSetup
        {
            get
            {
                return true;
            }
        }

        bool IImportPlugin.Hidden
        {
            get
            {
                return false;
            }
        }

        void IImportPlugin.ShowSetup()
        {
            using (InputXtraForm frm = new InputXtraForm(false))
            {
                _Services.SecureContainer.GetData("OpenPositionsSync");
                string debug = _Services.SecureContainer.GetData("DebugMode");
                string typeAsTag = _Services.SecureContainer.GetData("OrderTypeAsATag");
                string referenceTag = _Services.SecureContainer.GetData("OrderReferenceAsTag");
                string RemoveXetra = _Services.SecureContainer.GetData("RemoveXetrachar");
                string accountIDTag = _Services.SecureContainer.GetData("AccountIDTag");
                frm.TraderIDAsTag = _Services.SecureContainer.GetBool("TraderIDTag");
                // An empty string counts as never saved and defaults to false; any other text goes
                // to bool.Parse, which throws a FormatException if the text is not a boolean.
                if (RemoveXetra == string.Empty)
                    frm.XetraSymbolRemove = false;
                else
                    frm.XetraSymbolRemove = bool.Parse(RemoveXetra);
                if (debug == string.Empty)
                    frm.DebugMode = false;
                else
                    frm.DebugMode = bool.Parse(debug);
                // Unlike the two settings above, this one uses TryParse, so unreadable text such
                // as "yes" leaves bvalue false instead of throwing.
                if (typeAsTag == string.Empty)
                    frm.OrderTypeAsATag = false;
                else
                {
                    bool bvalue = false;
                    bool.TryParse(typeAsTag, out bvalue);
                    frm.OrderTypeAsATag = bvalue;
                }
                // This check also treats whitespace-only text as unset, not just the empty string.
                if (string.IsNullOrWhiteSpace(referenceTag))
                {
                    frm.OrderReferenceAsTag = false;
                }
                else
                {
                    bool bvalue = false;
                    bool.TryParse(referenceTag, out bvalue);
                    frm.OrderReferenceAsTag = bvalue;
                }
                frm.AccountID = accountIDTag;
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // Values are stored as bool.ToString text, for example "True", and each one is
                    // written only when the form's value differs from the stored text.
                    if (frm.DebugMode.ToString() != _Services.SecureContainer.GetData("DebugMode"))
                        _Services.SecureContainer.AddData("DebugMode", frm.DebugMode.ToString());
                    if (frm.OrderTypeAsATag.ToString() != _Services.SecureContainer.GetData("OrderTypeAsATag"))
                        _Services.SecureContainer.AddData("OrderTypeAsATag", frm.OrderTypeAsATag.ToString());
                    if (frm.OrderReferenceAsTag.ToString() != _Services.SecureContainer.GetData("OrderReferenceAsTag"))
                        _Services.SecureContainer.AddData("OrderReferenceAsTag", frm.OrderReferenceAsTag.ToString());
                    if (frm.XetraSymbolRemove.ToString() != _Services.SecureContainer.GetData("RemoveXetrachar"))
                        _Services.SecureContainer.AddData("RemoveXetrachar", frm.XetraSymbolRemove.ToString());
                    // The trader ID setting is stored through GetBool and SetBool instead of
                    // string data.
                    if (frm.TraderIDAsTag != _Services.SecureContainer.GetBool("TraderIDTag"))
                        _Services.SecureContainer.SetBool("TraderIDTag", frm.TraderIDAsTag);
                    // The account ID is saved on every OK, even when it has not changed.
                    _Services.SecureContainer.AddData("AccountIDTag", frm.AccountID);
                }
            }
        }

        /// <summary>
        /// Settings are read from the _Services stored by Initialize, while the services argument
        /// supplies only FeedbackService and DatabaseService. The button argument is never read.
        /// </summary>
        List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton button)
        {
            // The settings are read once, before the dialog, so every file in one import uses the
            // same values.
            bool typeAsTag = _Services.SecureContainer.GetBool("OrderTypeAsATag");
            bool referenceAsTag = _Services.SecureContainer.GetBool("OrderReferenceAsTag");
            bool TraderIDTag = _Services.SecureContainer.GetBool("TraderIDTag");
            List<Statement> statements = new List<Statement>();
            string[] fileNames = null;
            // The dialog is marshalled to the UI thread. The delegate assigns fileNames only when
            // the user confirms, so a cancelled dialog leaves it null.
            services.FeedbackService.MarshallToUIThread(delegate () {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.Multiselect = true;
                    ofd.Filter = _XmlDialogFilter;

                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        fileNames = ofd.FileNames;
                    }
                }
            });
            if (fileNames != null)
            {
                foreach (string fileName in fileNames)
                {
                    // Only the reader's BaseStream is used. It is handed to
                    // IBStream.ConvertToMemoryStream, and the using block releases the file after
                    // each pass.
                    using (StreamReader strStreamReader = new StreamReader(fileName))
                    {
                        // A fresh reader is created for each file, so no reader state carries over
                        // between files.
                        InteractiveBrokersXMLReader flexReader = new InteractiveBrokersXMLReader(_Services);
                        MemoryStream stream = IBStream.ConvertToMemoryStream(strStreamReader.BaseStream);
                        // Each file's statements are appended in the order the dialog returned the
                        // names. The account ID is fetched from the container again for every
                        // file.
                        statements.AddRange(flexReader.Read(stream, true, services.DatabaseService, typeAsTag, _Services.SecureContainer.GetData("AccountIDTag"), referenceAsTag, TraderIDTag, false));
                    }
                }

            }
            // The list is empty when the dialog was cancelled or the files produced no statements.
            return statements;
        }

    }
}
