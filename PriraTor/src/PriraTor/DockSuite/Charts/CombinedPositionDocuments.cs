/*
 * Builds one read-only rich-text view of the journal notes tied to the filtered positions. On each
 * redraw it clears the box and walks the positions oldest first. For each position it appends a
 * heading, then every stored RTF note.
 */
using System.Linq;
using System.Windows.Forms;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    /// <summary>
    /// The journal notes of the report page's filtered positions, one after the other in one
    /// read-only document, each under a heading naming the position.
    /// </summary>
    internal class CombinedPositionDocuments : ReportBaseDockContent
    {
        private readonly IDocumentDatabaseService _DocumentDatabaseService;
        private readonly RichTextBox _Document = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true };

        public CombinedPositionDocuments(IDocumentDatabaseService documentDatabaseService, IUpdateService updateService)
            : base(updateService)
        {
            _DocumentDatabaseService = documentDatabaseService;
            Controls.Add(_Document);
            // WinForms lays out the frontmost docked control last, so this fill-docked box takes
            // whatever space any other docked controls leave.
            _Document.BringToFront();
            Name = "CombinedPositionDocuments";
            Text = StringResources.GetNgCombined();
        }

        protected override void ReDraw()
        {
            if (DataProvider == null)
                return;
            // The document is rebuilt from scratch on every redraw; without Clear the notes would
            // pile up each time.
            _Document.Clear();
            foreach (var position in DataProvider.FilterPositions().OrderBy(p => p.StartDate))
            {
                // Notes come from two lookups: by split position ID and by opening trade ID.
                // Concat keeps both copies of a note that both lookups return.
                var documents = _DocumentDatabaseService.GetBySplitPositionID(position.ID)
                    .Concat(_DocumentDatabaseService.GetByTradeID(position.OpenTradeID)).ToArray();
                // A position with no notes gets no heading at all.
                if (documents.Length == 0)
                    continue;
                _Document.AppendText(string.Format("{0} {1:d}{2}", position.Instrument, position.StartDate, System.Environment.NewLine));
                foreach (var document in documents)
                {
                    // An empty selection at the end makes the next SelectedRtf insert there
                    // instead of replacing text.
                    _Document.Select(_Document.TextLength, 0);
                    // The note bytes are decoded with the default ANSI code page and inserted as
                    // formatted RTF.
                    _Document.SelectedRtf = System.Text.Encoding.Default.GetString(document.Content);
                }
            }
        }
    }
}
