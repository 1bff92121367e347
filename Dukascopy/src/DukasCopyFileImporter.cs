/*
 * Lets the user pick Dukascopy HTML reports, sorts them by their content into portfolio, position
 * and trade log reports, and passes them to Importer to build one statement. DoImport shows a
 * multi-select file dialog on the UI thread and reads each chosen file into a MemoryStream. It
 * then classifies each stream with CheckString and rewinds the streams before parsing. Initialize
 * must run before DoImport, because status messages go through the context that Initialize stores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace Dukascopy
{
    public class DukasCopyFileImporter : IImportPlugin
    {
        /// <summary>
        /// Set only by Initialize; DoImport uses its own services argument for the dialog but this
        /// field for all status messages.
        /// </summary>
        private ImportContext _Services;
        /// <summary>
        /// Replaced with a fresh Importer on every DoImport call, so no parsing state carries over
        /// between imports.
        /// </summary>
        private Importer _Importer;

        #region IPlugin Members

        public void Initialize(ImportContext services)
        {
            this._Services = services;
        }

        public void Destruct()
        {
        }

        public string ShortDescription
        {
            get { return "Dukascopy html file importer"; }
        }

        public string ID
        {
            get { return "DukascopyHTML"; }
        }
        #endregion

        #region IImportPlugin Members

        public string FirstButtonText
        {
            get { return "Open files"; }
        }

        /// <summary>
        /// The second and third buttons have empty captions and report themselves disabled, so only
        /// ImportButton choices from the first button are expected.
        /// </summary>
        public string SecondButtonText
        {
            get { return ""; }
        }

        public string ThirdButtonText
        {
            get { return ""; }
        }

        public bool FirstButtonEnabled
        {
            get { return true; }
        }

        public bool SecondButtonEnabled
        {
            get { return false; }
        }

        public bool ThirdButtonEnabled
        {
            get { return false; }
        }


        /// <summary>
        /// Implemented explicitly, so this member is reachable only through an IImportPlugin
        /// reference.
        /// </summary>
        bool IImportPlugin.Hidden
        {
            get { return false; }
        }

        public bool HasSetup
        {
            get { return false; }
        }

        public void ShowSetup()
        {
        }

        /// <summary>
        /// Filter entries come in description|pattern pairs: HTML files first, then a fallback for
        /// all files.
        /// </summary>
        const string _HtmlDialogFilter = "Html files (*.htm;*.html)|*.htm;*.html|All files (*.*)|*.*";

        /// <summary>
        /// Needs at least the portfolio and position files; the trade log is optional and only adds
        /// orders.
        /// </summary>
        public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            this._Importer = new Importer();

            var ret = new List<Statement>();

            string[] fileNames = null;
            // fileNames is assigned inside the lambda and read after this call returns; it stays
            // null if the dialog is cancelled.
            services.FeedbackService.MarshallToUIThread(() =>
            {
                using (var open = new OpenFileDialog())
                {
                    open.Multiselect = true;
                    open.Filter = _HtmlDialogFilter;
                    if (open.ShowDialog() == DialogResult.OK)
                    {
                        fileNames = open.FileNames;
                    }
                }
            });

            if (fileNames == null)
            {
                // A cancelled dialog ends the import with an empty list and no status message.
                return ret;
            }

            // Fewer than two files cannot hold both required reports, so the import stops before
            // reading any file.
            if (fileNames.Length < 2)
            {
                this._Services.FeedbackService.AddStatusText("A portfolio and a position files are needed.", MessageType.Critical);
                return ret;
            }


            MemoryStream report = null;
            MemoryStream portfolio = null;
            MemoryStream tradelog = null;

            foreach (var fileName in fileNames)
            {
                // The whole file is loaded into memory, so each later check and parse works on an
                // in-memory copy.
                var fs = this.ReadFile(fileName);
                // Files are recognised by a marker text in their content, not by name; the first
                // match wins, and a later file of the same kind replaces an earlier one.
                if (CheckString(fs, "Portfolio statement"))
                {
                    portfolio = fs;
                }
                else if (CheckString(fs, "Position Report"))
                {
                    report = fs;
                }
                else if (CheckString(fs, "Trade Log"))
                {
                    tradelog = fs;
                }
                else
                {
                    // An unrecognised file is skipped with a warning, and the import goes on with
                    // the remaining files.
                    this._Services.FeedbackService.AddStatusText("Unknown file format: " + fileName, MessageType.Warning);
                }
            }

            if (portfolio == null)
            {
                this._Services.FeedbackService.AddStatusText("Porfolio statement is missing", MessageType.Critical);
                return ret;
            }
            if (report == null)
            {
                this._Services.FeedbackService.AddStatusText("Positions report is missing", MessageType.Critical);
                return ret;
            }
            if (tradelog == null)
            {
                // Only a warning: parsing still runs, with a null trade log stream.
                this._Services.FeedbackService.AddStatusText("Trade Log is missing, unable to import orders", MessageType.Warning);
            }

            // CheckString leaves each stream read to its end, so they are rewound before parsing.
            portfolio.Seek(0, SeekOrigin.Begin);
            report.Seek(0, SeekOrigin.Begin);
            if (tradelog != null)
            {
                tradelog.Seek(0, SeekOrigin.Begin);
            }

            var statement = this._Importer.ParseStreams(this._Services, portfolio, null, report, tradelog, false);
            // A successful import returns exactly one statement; every early exit above returns an
            // empty list.
            ret.Add(statement);
            return ret;
        }
        /// <summary>
        /// Checks if given string is contained in the stream
        /// </summary>
        private bool CheckString(MemoryStream stream, string target)
        {
            // Rewinding first makes the search cover the whole content, whatever position an
            // earlier read left behind.
            stream.Seek(0, SeekOrigin.Begin);

            string content;
            var mStream = new MemoryStream();

            // The text is read from a copy so that disposing the reader does not close the source
            // stream.
            StreamHelper.CopyStream(stream, mStream);

            mStream.Seek(0, SeekOrigin.Begin);
            // StreamReader decodes as UTF-8 unless a byte order mark names another encoding.
            using (var sr = new StreamReader(mStream))
            {
                content = sr.ReadToEnd();
            }

            // string.Contains is ordinal and case-sensitive, so a marker such as "position report"
            // in lower case would not match.
            return content.Contains(target);
        }

        private MemoryStream ReadFile(string fileName)
        {
            using (var fs = new StreamReader(fileName))
            {
                // The copy is made inside the using block while the file is still open; disposing
                // the reader afterwards closes the file handle.
                return StreamHelper.ConvertToMemoryStream(fs.BaseStream);
            }
        }

        #endregion
    }
}
