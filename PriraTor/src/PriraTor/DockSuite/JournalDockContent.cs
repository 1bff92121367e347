/*
 * Hosts a journal editor control in a dock panel and keeps one master document in the document
 * database service. When the form loads, it fetches the master documents and loads the single
 * match, reports an error if several exist, or starts a blank document if none do. CleanUp writes
 * the editor content back only when it has been modified, updating the remembered record or
 * creating a new one. The editor layout is saved and restored through the base state dictionary
 * under the "layout" key.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Forms;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.DockPanels;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.Framework;
using System.IO;
using Autofac;

namespace PriraTor.DockSuite
{
    public class JournalDockContent : PriraTorBaseDockContent
    {
        // If none is opened, document will be null
        private IDocument _OpenedDocument;
        private readonly IDocumentDatabaseService _DocumentDatabaseService;
        private System.ComponentModel.IContainer components;
        private JournalControl journalUserControl1;

        public JournalDockContent(IDocumentDatabaseService documentDatabaseService, IUpdateService updateService) : base(updateService)
        {
            _DocumentDatabaseService = documentDatabaseService;

            InitializeComponent();
        }

        internal override void InitState(System.Collections.Generic.IDictionary<string, string> statesOnly)
        {
            base.InitState(statesOnly);
            // Restores the editor layout from the same "layout" entry that SaveState writes.
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "layout", layout => this.journalUserControl1.RestoreLayoutXml(layout), false);
        }

        internal override void SaveState(System.Collections.Generic.IDictionary<string, string> statesOnly)
        {
            base.SaveState(statesOnly);
            // Replaces any earlier layout stored under this key.
            statesOnly["layout"] = this.journalUserControl1.GetLayoutXml();
        }

        private void LoadDocument()
        {
            IDocument[] documentsOfType = _DocumentDatabaseService.GetByType(DocumentType.MasterDocument).ToArray();

            // With several master documents, the method reports the error and returns without
            // loading anything, so _OpenedDocument stays null.
            if (documentsOfType.Count() > 1)
            {
                UiFeedbackHost.ShowExceptionReport(new Exception("Database error, multiple master document"));
                return;
            }

            if (documentsOfType.Count() == 1)
            {
                _OpenedDocument = documentsOfType[0];
                Stream stream = new MemoryStream(_OpenedDocument.Content);
                journalUserControl1.LoadDocument(stream);
                return;
            }

            // With no master document, the editor starts blank and _OpenedDocument stays null, so
            // the first save creates the record.
            journalUserControl1.NewDocument();
        }

        private void SaveDocument()
        {
            // If the document is unmodified, nothing is written and no record is created.
            if (journalUserControl1.IsDocumentModified())
            {
                byte[] documentInByteArray = journalUserControl1.SaveDocumentToBytes();

                if (_OpenedDocument != null)
                {
                    _OpenedDocument.Content = documentInByteArray;
                    _DocumentDatabaseService.Update(_OpenedDocument);

                    return;
                }

                // The created record is kept so that later saves update it instead of creating
                // another master document.
                _OpenedDocument = _DocumentDatabaseService.Create(
                    documentInByteArray,
                    null,
                    null,
                    DocumentType.MasterDocument);
            }
        }


        /// <summary>
        /// Raised by the Load handler wired in InitializeComponent.
        /// </summary>
        private void JournalDockContent_Load(object sender, EventArgs e)
        {
            LoadDocument();
        }

        public override void CleanUp()
        {
            base.CleanUp();
            // The base cleanup runs first, then the pending journal changes are saved.
            SaveDocument();
        }

        private void JournalDockContent_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            AppState.ShowHelpForControl(this, "Journal view");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JournalDockContent));
            this.journalUserControl1 = new JournalControl();
            this.SuspendLayout();
            // 
            // journalUserControl1
            // 
            resources.ApplyResources(this.journalUserControl1, "journalUserControl1");
            this.journalUserControl1.Name = "journalUserControl1";
            // 
            // JournalDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.journalUserControl1);
            this.Name = "JournalDockContent";
            this.Load += new EventHandler(this.JournalDockContent_Load);
            this.HelpRequested += new HelpEventHandler(this.JournalDockContent_HelpRequested);
            this.ResumeLayout(false);
        }
    }
}
