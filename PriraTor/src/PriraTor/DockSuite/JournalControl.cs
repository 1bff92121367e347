using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Rich text editor of a journal document; the document is kept as RTF.
    /// </summary>
    public class JournalControl : XtraUserControl
    {
        private readonly RichTextBox _Editor = new RichTextBox { Dock = DockStyle.Fill, AcceptsTab = true };

        public JournalControl()
        {
            Controls.Add(_Editor);
        }

        public void NewDocument()
        {
            _Editor.Clear();
            _Editor.Modified = false;
        }

        public void LoadDocument(Stream stream)
        {
            _Editor.LoadFile(stream, RichTextBoxStreamType.RichText);
            _Editor.Modified = false;
        }

        public bool IsDocumentModified()
        {
            return _Editor.Modified;
        }

        public byte[] SaveDocumentToBytes()
        {
            using (var stream = new MemoryStream())
            {
                _Editor.SaveFile(stream, RichTextBoxStreamType.RichText);
                _Editor.Modified = false;
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The editor has no toolbar or panes whose arrangement would need saving.
        /// </summary>
        public string GetLayoutXml()
        {
            return null;
        }

        public void RestoreLayoutXml(string layout)
        {
        }
    }
}
