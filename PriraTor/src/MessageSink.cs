/*
 * Shows an import status control on the single page of a tab control, with layout and text taken
 * from the form's resources. The FormClosing handler turns a user close into Hide, so the same
 * form can be shown again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

/// <summary>
/// Import status window. Closing by the user is cancelled and the form is only hidden, so one instance is
/// reused and the user's close never disposes it.
/// </summary>
public sealed class MessageSink : XtraForm
{
    private IContainer components;
    private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
    private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
    private ImportStateControl importStateUserControl1;

    public MessageSink()
    {
        this.InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Only CloseReason.UserClosing is cancelled; other reasons, such as application exit, let the
    /// close go ahead.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(MessageSink));
        this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
        this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
        this.importStateUserControl1 = new ImportStateControl();
        ((ISupportInitialize)this.xtraTabControl1).BeginInit();
        this.xtraTabControl1.SuspendLayout();
        this.xtraTabPage1.SuspendLayout();
        base.SuspendLayout();
        resources.ApplyResources(this.xtraTabControl1, "xtraTabControl1");
        this.xtraTabControl1.Name = "xtraTabControl1";
        this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
        this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[]
        {
            this.xtraTabPage1
        });
        this.xtraTabPage1.Controls.Add(this.importStateUserControl1);
        resources.ApplyResources(this.xtraTabPage1, "xtraTabPage1");
        this.xtraTabPage1.Name = "xtraTabPage1";
        resources.ApplyResources(this.importStateUserControl1, "importStateUserControl1");
        this.importStateUserControl1.Name = "importStateUserControl1";
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        base.Controls.Add(this.xtraTabControl1);
        base.HelpButton = true;
        base.MaximizeBox = false;
        base.MinimizeBox = false;
        base.Name = "ImportStateForm";
        base.ShowInTaskbar = false;
        base.FormClosing += delegate(object g, FormClosingEventArgs e)
        {
            if (e.CloseReason != CloseReason.UserClosing)
            {
                return;
            }
            e.Cancel = true;
            this.Hide();
        };
        ((ISupportInitialize)this.xtraTabControl1).EndInit();
        this.xtraTabControl1.ResumeLayout(false);
        this.xtraTabPage1.ResumeLayout(false);
        base.ResumeLayout(false);
    }
}
