using System.Windows.Forms;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Dock content showing the import state (log) messages.
    /// </summary>
    public class ImportStateDockContent : PriraTorBaseDockContent
    {
        public ImportStateDockContent()
        {
            Controls.Add(new ImportStateControl { Dock = DockStyle.Fill });
            Name = "ImportStateDockContent";
            Text = StringResources.GetMfImportState();
        }
    }
}
