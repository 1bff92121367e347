// The Log panel: a grid of the feedback messages that UiFeedbackHost collects, refreshed as messages arrive.
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.ServiceModel;

public class ImportStateControl : XtraUserControl
{
    private readonly GridControl gridControl = new GridControl();
    private readonly GridView gridView = new GridView();

    public ImportStateControl()
    {
        gridControl.MainView = gridView;
        gridControl.Dock = DockStyle.Fill;
        gridView.OptionsBehavior.Editable = false;
        gridView.OptionsView.ShowGroupPanel = false;
        gridView.Columns.AddField("Msg").Visible = true;
        Controls.Add(gridControl);
        // The grid shows the shared message list of UiFeedbackHost directly, not a copy.
        gridControl.DataSource = UiFeedbackHost.GetFeedbackMessages();
        UiFeedbackHost.GetFeedbackMessages().ListChanged += OnMessagesChanged;
    }

    private void OnMessagesChanged(object sender, ListChangedEventArgs e)
    {
        // BeginInvoke queues the refresh on the control's thread whichever thread changed the
        // list; it is skipped before the handle exists and after disposal, where BeginInvoke would
        // throw.
        if (IsHandleCreated && !IsDisposed)
            BeginInvoke(new MethodInvoker(gridControl.RefreshDataSource));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            UiFeedbackHost.GetFeedbackMessages().ListChanged -= OnMessagesChanged;
        base.Dispose(disposing);
    }
}
