/*
 * Adapts MetaTrader4Importer to the IImportPlugin interface. Initialize hands the import context
 * to the importer, and DoImport forwards to the importer's own DoImport. ShowSetup edits broker
 * settings in a dialog and saves them through the same importer instance. Only the first button is
 * offered.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace PriraTor.MetaTrader4
{
    public class MetaTrader4FileImporterPlugin : IImportPlugin
    {
        /// <summary>
        /// Stored by Initialize, though DoImport uses the context passed to it instead.
        /// </summary>
        private ImportContext _Services;

        /// <summary>
        /// One instance serves both setup and import, so the broker set in ShowSetup stays on the
        /// importer DoImport uses.
        /// </summary>
        private MetaTrader4Importer _MetaImporter = new MetaTrader4Importer();

        #region IImportPlugin Members

        void IImportPlugin.Initialize(ImportContext services)
        {
            this._Services = services;
            this._MetaImporter.Initialize(services);
        }

        void IImportPlugin.Destruct()
        {

        }

        string IImportPlugin.ShortDescription
        {
            get { return "MetaTrader4 file importer"; }
        }

        string IImportPlugin.ID
        {
            // Same string as ShortDescription.
            get { return ("MetaTrader4 file importer"); }
        }

        string IImportPlugin.FirstButtonText
        {
            get { return ("MT4 html statement"); }
        }

        string IImportPlugin.SecondButtonText
        {
            get { return (""); }
        }

        string IImportPlugin.ThirdButtonText
        {
            get { return (""); }
        }

        bool IImportPlugin.FirstButtonEnabled
        {
            get { return true; }
        }

        bool IImportPlugin.SecondButtonEnabled
        {
            get { return false; }
        }

        bool IImportPlugin.ThirdButtonEnabled
        {
            get { return false; }
        }

        bool IImportPlugin.HasSetup
        {
            get { return true; }
        }

        bool IImportPlugin.Hidden
        {
            get { return (false); }
        }

        void IImportPlugin.ShowSetup()
        {
            using (SetupXtraForm oForm = new SetupXtraForm())
            {
                oForm.Broker = _MetaImporter.SBroker;
                // CFDConfig goes into the form but is not read back after OK; only Broker is
                // copied.
                oForm.Data = _MetaImporter.CFDConfig;

                if (oForm.ShowDialog() == DialogResult.OK)
                {
                    _MetaImporter.SBroker = oForm.Broker;
                    // Runs only when the dialog returns OK; cancelling leaves SBroker unchanged.
                    _MetaImporter.SaveData();
                }
            }
        }

        List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton button)
        {
            // The button argument is ignored, since only the first button is enabled.
            return _MetaImporter.DoImport(services);
        }

        #endregion IImportPlugin Members
    }
}
