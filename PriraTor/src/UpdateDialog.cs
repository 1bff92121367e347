/*
 * Shows a modal update prompt with a release-notes table rendered into an embedded browser,
 * closing with OK for Update or with Cancel. The constructor builds the controls, disables the
 * browser's shortcuts and context menu, then renders the HTML once.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Windows.Forms;
using DevExpress.XtraEditors;

public sealed class UpdateDialog : XtraForm
{
	private System.ComponentModel.IContainer components;

	private PanelControl headerPanel;

	private LabelControl headerLabel;

	private PanelControl buttonPanel;

	private SimpleButton buttonUpdate;

	private SimpleButton buttonCancel;

	private System.Windows.Forms.WebBrowser webBrowser;

	public UpdateDialog(string changes)
	{
		InitializeComponent();
		webBrowser.WebBrowserShortcutsEnabled = false;
		webBrowser.IsWebBrowserContextMenuEnabled = false;
		ShowChanges(changes);
	}

	private void ShowChanges(string changes)
	{
		using (HtmlTextWriter result = new HtmlTextWriter(new StringWriter()))
		{
			using (new HtmlRendering.HtmlTagScope(result, HtmlTextWriterTag.Html))
			{
				result.Write(HtmlRendering.GetStyleSheet());
				using (new HtmlRendering.HtmlTagScope(result, HtmlTextWriterTag.Body))
				{
					result.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
					result.RenderBeginTag(HtmlTextWriterTag.Table);
					result.RenderBeginTag(HtmlTextWriterTag.Thead);
					result.RenderBeginTag(HtmlTextWriterTag.Tr);
					result.RenderBeginTag(HtmlTextWriterTag.Th);
					result.Write("Date");
					result.RenderEndTag();
					result.RenderBeginTag(HtmlTextWriterTag.Th);
					result.Write("Version");
					result.RenderEndTag();
					result.RenderBeginTag(HtmlTextWriterTag.Th);
					result.Write("Changes");
					result.RenderEndTag();
					result.RenderEndTag();
					result.RenderEndTag();
					// The caller's string is written without encoding after the header, so its
					// markup becomes the table body under the Date, Version and Changes columns.
					result.Write(changes);
					result.RenderEndTag();
				}
			}
			// Flushing first ensures buffered output has reached the underlying StringWriter
			// before its text is handed to the browser.
			result.Flush();
			webBrowser.DocumentText = result.InnerWriter.ToString();
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		headerPanel = new PanelControl();
		headerLabel = new LabelControl();
		buttonPanel = new PanelControl();
		buttonUpdate = new SimpleButton();
		buttonCancel = new SimpleButton();
		webBrowser = new System.Windows.Forms.WebBrowser();
		((System.ComponentModel.ISupportInitialize)headerPanel).BeginInit();
		headerPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)buttonPanel).BeginInit();
		buttonPanel.SuspendLayout();
		SuspendLayout();
		headerPanel.Appearance.BackColor = System.Drawing.SystemColors.Window;
		headerPanel.Appearance.Options.UseBackColor = true;
		headerPanel.Controls.Add(headerLabel);
		headerPanel.Dock = DockStyle.Top;
		headerPanel.Location = new System.Drawing.Point(0, 0);
		headerPanel.Name = "panel5";
		headerPanel.Size = new System.Drawing.Size(603, 39);
		headerPanel.TabIndex = 13;
		headerLabel.Location = new System.Drawing.Point(12, 12);
		headerLabel.Name = "labelControl1";
		headerLabel.Size = new System.Drawing.Size(150, 13);
		headerLabel.TabIndex = 1;
		headerLabel.Text = "Software updates are available";
		buttonPanel.Controls.Add(buttonUpdate);
		buttonPanel.Controls.Add(buttonCancel);
		buttonPanel.Dock = DockStyle.Bottom;
		buttonPanel.Location = new System.Drawing.Point(0, 309);
		buttonPanel.Name = "panel1";
		buttonPanel.Size = new System.Drawing.Size(603, 30);
		buttonPanel.TabIndex = 16;
		buttonUpdate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		buttonUpdate.DialogResult = DialogResult.OK;
		buttonUpdate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		buttonUpdate.Location = new System.Drawing.Point(412, 3);
		buttonUpdate.Name = "buttonClose";
		buttonUpdate.Size = new System.Drawing.Size(107, 23);
		buttonUpdate.TabIndex = 1;
		buttonUpdate.Text = "Update";
		buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		buttonCancel.DialogResult = DialogResult.Cancel;
		buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		buttonCancel.Location = new System.Drawing.Point(525, 3);
		buttonCancel.Name = "buttonCancel";
		buttonCancel.Size = new System.Drawing.Size(75, 23);
		buttonCancel.TabIndex = 0;
		buttonCancel.Text = "Cancel";
		webBrowser.Dock = DockStyle.Fill;
		webBrowser.Location = new System.Drawing.Point(0, 39);
		webBrowser.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		webBrowser.MinimumSize = new System.Drawing.Size(10, 10);
		webBrowser.Name = "webBrowser1";
		webBrowser.ScrollBarsEnabled = false;
		webBrowser.Size = new System.Drawing.Size(603, 270);
		webBrowser.TabIndex = 17;
		AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new System.Drawing.Size(603, 339);
		Controls.Add(webBrowser);
		Controls.Add(buttonPanel);
		Controls.Add(headerPanel);
		Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		Name = "UpdateForm";
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = "Update";
		((System.ComponentModel.ISupportInitialize)headerPanel).EndInit();
		headerPanel.ResumeLayout(false);
		headerPanel.PerformLayout();
		((System.ComponentModel.ISupportInitialize)buttonPanel).EndInit();
		buttonPanel.ResumeLayout(false);
		ResumeLayout(false);
	}
}
