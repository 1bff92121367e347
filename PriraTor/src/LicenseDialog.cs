/*
 * Implements a dialog for looking up a license by email and serial number and showing its two
 * hardware bindings, each with a last-modified date and a remove button. StartLookup shows the
 * busy image and disables Close and Lookup, then queues LookupWorker on the thread pool.
 * LookupWorker asks the license service for the license and passes the result or the exception
 * through AppState.InvokeOnUi to LicenseContext or ErrorContext, which hide the busy image and
 * update the form. A successful RemoveHardwareId runs StartLookup again, so both slots are
 * reloaded from the service.
 */
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using PriraTor.Common.License;

public sealed class LicenseDialog : XtraForm
{
    /// <summary>
    /// Used by LookupWorker on a pool thread and by RemoveHardwareId on the calling thread.
    /// </summary>
    private readonly ILicenseService licenseService;

    public LicenseDialog(ILicenseService licenseService)
    {
        this.licenseService = licenseService;
        InitializeComponent();
    }

    private void OnCredentialsChanged(object sender, EventArgs e)
    {
        // Wired to EditValueChanged of both the email and serial editors, so editing either field
        // re-checks whether Lookup may be enabled.
        if (this.textEditEmail.Text != string.Empty && this.textEditSerialNumber.Text != string.Empty)
        {
            this.buttonLookup.Enabled = true;
            return;
        }
        this.buttonLookup.Enabled = false;
    }

    private void OnLookupClick(object sender, EventArgs e)
    {
        this.StartLookup();
    }

    private void StartLookup()
    {
        // Close and Lookup stay disabled until ApplyLicenseInfo or ShowError runs for this lookup.
        this.pictureEditBusy.Visible = true;
        this.buttonClose.Enabled = false;
        this.buttonLookup.Enabled = false;
        ThreadPool.QueueUserWorkItem(this.LookupWorker);
    }

    private void UpdateRemoveButtons()
    {
        if (this.dateEditLastMod1.EditValue != null)
        {
            DateTime lastMod1 = (DateTime)this.dateEditLastMod1.EditValue;
            DateTime now = DateTime.Now;
            // The comparison is strict. If today is day 40, a date on day 5 enables removal
            // because it is before day 10, while a date on day 12 keeps the button disabled.
            this.buttonRemove1.Enabled = lastMod1 < now.AddDays(-30.0);
        }
        else
        {
            // An empty slot has no date, so its button is enabled.
            this.buttonRemove1.Enabled = true;
        }

        if (this.dateEditLastMod2.EditValue != null)
        {
            DateTime lastMod2 = (DateTime)this.dateEditLastMod2.EditValue;
            DateTime now = DateTime.Now;
            this.buttonRemove2.Enabled = lastMod2 < now.AddDays(-30.0);
        }
        else
        {
            this.buttonRemove2.Enabled = true;
        }
    }

    private void RemoveHardwareId(int slot)
    {
        try
        {
            // The slot is 1 or 2, taken from the click handlers. Only Success triggers a reload,
            // and any other code leaves the form as it is.
            if (this.licenseService.RemoveHardwareID(this.textEditEmail.Text, this.textEditSerialNumber.Text, slot) == ManageLicenseRemoveCodes.Success)
            {
                this.StartLookup();
            }
        }
        catch (Exception exception)
        {
            UiFeedbackHost.ShowExceptionReport(exception);
        }
    }

    private void OnRemove1Click(object sender, EventArgs e)
    {
        this.RemoveHardwareId(1);
    }

    private void OnRemove2Click(object sender, EventArgs e)
    {
        this.RemoveHardwareId(2);
    }

    /// <summary>
    /// Disposes the designer container before the base form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout and wires the Lookup, Remove and credential-change handlers. The hardware
    /// and date editors are read-only, so only ApplyLicenseInfo fills them.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(LicenseDialog));
        this.panelHeader = new PanelControl();
        this.labelHeader2 = new LabelControl();
        this.labelHeader1 = new LabelControl();
        this.panelButtons = new PanelControl();
        this.buttonLookup = new SimpleButton();
        this.pictureEditBusy = new PictureEdit();
        this.buttonClose = new SimpleButton();
        this.layoutControl = new DevExpress.XtraLayout.LayoutControl();
        this.buttonRemove2 = new SimpleButton();
        this.buttonRemove1 = new SimpleButton();
        this.dateEditLastMod2 = new DateEdit();
        this.textEditHardware2 = new TextEdit();
        this.dateEditLastMod1 = new DateEdit();
        this.textEditHardware1 = new TextEdit();
        this.textEditSerialNumber = new TextEdit();
        this.textEditEmail = new TextEdit();
        this.layoutRoot = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutGroupCredentials = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutItemEmail = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutItemSerialNumber = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutGroupHardware1 = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutItemHardware1 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutItemLastMod1 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutItemRemove1 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutGroupHardware2 = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutItemHardware2 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutItemLastMod2 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutItemRemove2 = new DevExpress.XtraLayout.LayoutControlItem();
        this.panelHeader.BeginInit();
        this.panelHeader.SuspendLayout();
        this.panelButtons.BeginInit();
        this.panelButtons.SuspendLayout();
        this.pictureEditBusy.Properties.BeginInit();
        this.layoutControl.BeginInit();
        this.layoutControl.SuspendLayout();
        this.dateEditLastMod2.Properties.CalendarTimeProperties.BeginInit();
        this.dateEditLastMod2.Properties.BeginInit();
        this.textEditHardware2.Properties.BeginInit();
        this.dateEditLastMod1.Properties.CalendarTimeProperties.BeginInit();
        this.dateEditLastMod1.Properties.BeginInit();
        this.textEditHardware1.Properties.BeginInit();
        this.textEditSerialNumber.Properties.BeginInit();
        this.textEditEmail.Properties.BeginInit();
        this.layoutRoot.BeginInit();
        this.layoutGroupCredentials.BeginInit();
        this.layoutItemEmail.BeginInit();
        this.layoutItemSerialNumber.BeginInit();
        this.layoutGroupHardware1.BeginInit();
        this.layoutItemHardware1.BeginInit();
        this.layoutItemLastMod1.BeginInit();
        this.layoutItemRemove1.BeginInit();
        this.layoutGroupHardware2.BeginInit();
        this.layoutItemHardware2.BeginInit();
        this.layoutItemLastMod2.BeginInit();
        this.layoutItemRemove2.BeginInit();
        base.SuspendLayout();
        this.panelHeader.Appearance.BackColor = (System.Drawing.Color)componentResourceManager.GetObject("panel3.Appearance.BackColor");
        this.panelHeader.Appearance.Options.UseBackColor = true;
        this.panelHeader.Controls.Add(this.labelHeader2);
        this.panelHeader.Controls.Add(this.labelHeader1);
        componentResourceManager.ApplyResources(this.panelHeader, "panel3");
        this.panelHeader.Name = "panel3";
        componentResourceManager.ApplyResources(this.labelHeader2, "labelControl2");
        this.labelHeader2.Name = "labelControl2";
        componentResourceManager.ApplyResources(this.labelHeader1, "labelControl1");
        this.labelHeader1.Name = "labelControl1";
        this.panelButtons.Controls.Add(this.buttonLookup);
        this.panelButtons.Controls.Add(this.pictureEditBusy);
        this.panelButtons.Controls.Add(this.buttonClose);
        componentResourceManager.ApplyResources(this.panelButtons, "panel1");
        this.panelButtons.Name = "panel1";
        componentResourceManager.ApplyResources(this.buttonLookup, "simpleButton3");
        this.buttonLookup.Name = "simpleButton3";
        this.buttonLookup.Click += this.OnLookupClick;
        this.pictureEditBusy.EditValue = AppResources.Icon6Primary();
        componentResourceManager.ApplyResources(this.pictureEditBusy, "pictureEdit1");
        this.pictureEditBusy.Name = "pictureEdit1";
        this.pictureEditBusy.Properties.AllowFocused = false;
        this.pictureEditBusy.Properties.Appearance.BackColor = (System.Drawing.Color)componentResourceManager.GetObject("pictureEdit1.Properties.Appearance.BackColor");
        this.pictureEditBusy.Properties.Appearance.Options.UseBackColor = true;
        this.pictureEditBusy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.pictureEditBusy.Properties.ReadOnly = true;
        componentResourceManager.ApplyResources(this.buttonClose, "buttonClose");
        this.buttonClose.DialogResult = DialogResult.Cancel;
        this.buttonClose.Name = "buttonClose";
        this.layoutControl.Controls.Add(this.buttonRemove2);
        this.layoutControl.Controls.Add(this.buttonRemove1);
        this.layoutControl.Controls.Add(this.dateEditLastMod2);
        this.layoutControl.Controls.Add(this.textEditHardware2);
        this.layoutControl.Controls.Add(this.dateEditLastMod1);
        this.layoutControl.Controls.Add(this.textEditHardware1);
        this.layoutControl.Controls.Add(this.textEditSerialNumber);
        this.layoutControl.Controls.Add(this.textEditEmail);
        componentResourceManager.ApplyResources(this.layoutControl, "layoutControl1");
        this.layoutControl.Name = "layoutControl1";
        this.layoutControl.Root = this.layoutRoot;
        componentResourceManager.ApplyResources(this.buttonRemove2, "simpleButtonRemove2");
        this.buttonRemove2.Name = "simpleButtonRemove2";
        this.buttonRemove2.StyleController = this.layoutControl;
        this.buttonRemove2.Click += this.OnRemove2Click;
        componentResourceManager.ApplyResources(this.buttonRemove1, "simpleButtonRemove1");
        this.buttonRemove1.Name = "simpleButtonRemove1";
        this.buttonRemove1.StyleController = this.layoutControl;
        this.buttonRemove1.Click += this.OnRemove1Click;
        componentResourceManager.ApplyResources(this.dateEditLastMod2, "dateEditLastMod2");
        this.dateEditLastMod2.Name = "dateEditLastMod2";
        this.dateEditLastMod2.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
        {
            new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)componentResourceManager.GetObject("dateEditLastMod2.Properties.Buttons"))
        });
        this.dateEditLastMod2.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
        {
            new DevExpress.XtraEditors.Controls.EditorButton()
        });
        this.dateEditLastMod2.Properties.ReadOnly = true;
        this.dateEditLastMod2.StyleController = this.layoutControl;
        componentResourceManager.ApplyResources(this.textEditHardware2, "textEditHW2");
        this.textEditHardware2.Name = "textEditHW2";
        this.textEditHardware2.Properties.ReadOnly = true;
        this.textEditHardware2.StyleController = this.layoutControl;
        componentResourceManager.ApplyResources(this.dateEditLastMod1, "dateEditLastMod1");
        this.dateEditLastMod1.Name = "dateEditLastMod1";
        this.dateEditLastMod1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
        {
            new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)componentResourceManager.GetObject("dateEditLastMod1.Properties.Buttons"))
        });
        this.dateEditLastMod1.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
        {
            new DevExpress.XtraEditors.Controls.EditorButton()
        });
        this.dateEditLastMod1.Properties.ReadOnly = true;
        this.dateEditLastMod1.StyleController = this.layoutControl;
        componentResourceManager.ApplyResources(this.textEditHardware1, "textEditHW1");
        this.textEditHardware1.Name = "textEditHW1";
        this.textEditHardware1.Properties.ReadOnly = true;
        this.textEditHardware1.StyleController = this.layoutControl;
        componentResourceManager.ApplyResources(this.textEditSerialNumber, "textEditSerialNumber");
        this.textEditSerialNumber.Name = "textEditSerialNumber";
        this.textEditSerialNumber.StyleController = this.layoutControl;
        this.textEditSerialNumber.EditValueChanged += this.OnCredentialsChanged;
        componentResourceManager.ApplyResources(this.textEditEmail, "textEditEmail");
        this.textEditEmail.Name = "textEditEmail";
        this.textEditEmail.Properties.Mask.EditMask = componentResourceManager.GetString("textEditEmail.Properties.Mask.EditMask");
        this.textEditEmail.StyleController = this.layoutControl;
        this.textEditEmail.EditValueChanged += this.OnCredentialsChanged;
        componentResourceManager.ApplyResources(this.layoutRoot, "layoutControlGroup1");
        this.layoutRoot.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        this.layoutRoot.GroupBordersVisible = false;
        this.layoutRoot.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[]
        {
            this.layoutGroupCredentials,
            this.layoutGroupHardware1,
            this.layoutGroupHardware2
        });
        this.layoutRoot.Location = new System.Drawing.Point(0, 0);
        this.layoutRoot.Name = "layoutControlGroup1";
        this.layoutRoot.Size = new System.Drawing.Size(708, 250);
        this.layoutRoot.TextVisible = false;
        componentResourceManager.ApplyResources(this.layoutGroupCredentials, "layoutControlGroup2");
        this.layoutGroupCredentials.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[]
        {
            this.layoutItemEmail,
            this.layoutItemSerialNumber
        });
        this.layoutGroupCredentials.Location = new System.Drawing.Point(0, 0);
        this.layoutGroupCredentials.Name = "layoutControlGroup2";
        this.layoutGroupCredentials.Size = new System.Drawing.Size(688, 90);
        this.layoutItemEmail.Control = this.textEditEmail;
        componentResourceManager.ApplyResources(this.layoutItemEmail, "layoutControlItem1");
        this.layoutItemEmail.Location = new System.Drawing.Point(0, 0);
        this.layoutItemEmail.Name = "layoutControlItem1";
        this.layoutItemEmail.Size = new System.Drawing.Size(664, 24);
        this.layoutItemEmail.TextSize = new System.Drawing.Size(70, 13);
        this.layoutItemSerialNumber.Control = this.textEditSerialNumber;
        componentResourceManager.ApplyResources(this.layoutItemSerialNumber, "layoutControlItem2");
        this.layoutItemSerialNumber.Location = new System.Drawing.Point(0, 24);
        this.layoutItemSerialNumber.Name = "layoutControlItem2";
        this.layoutItemSerialNumber.Size = new System.Drawing.Size(664, 24);
        this.layoutItemSerialNumber.TextSize = new System.Drawing.Size(70, 13);
        componentResourceManager.ApplyResources(this.layoutGroupHardware1, "layoutControlGroup3");
        this.layoutGroupHardware1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[]
        {
            this.layoutItemHardware1,
            this.layoutItemLastMod1,
            this.layoutItemRemove1
        });
        this.layoutGroupHardware1.Location = new System.Drawing.Point(0, 90);
        this.layoutGroupHardware1.Name = "layoutControlGroup3";
        this.layoutGroupHardware1.Size = new System.Drawing.Size(688, 68);
        this.layoutItemHardware1.Control = this.textEditHardware1;
        componentResourceManager.ApplyResources(this.layoutItemHardware1, "layoutControlItem3");
        this.layoutItemHardware1.Location = new System.Drawing.Point(0, 0);
        this.layoutItemHardware1.Name = "layoutControlItem3";
        this.layoutItemHardware1.Size = new System.Drawing.Size(364, 26);
        this.layoutItemHardware1.TextSize = new System.Drawing.Size(70, 13);
        this.layoutItemLastMod1.Control = this.dateEditLastMod1;
        componentResourceManager.ApplyResources(this.layoutItemLastMod1, "layoutControlItem4");
        this.layoutItemLastMod1.Location = new System.Drawing.Point(364, 0);
        this.layoutItemLastMod1.Name = "layoutControlItem4";
        this.layoutItemLastMod1.Size = new System.Drawing.Size(213, 26);
        this.layoutItemLastMod1.TextSize = new System.Drawing.Size(70, 13);
        this.layoutItemRemove1.Control = this.buttonRemove1;
        componentResourceManager.ApplyResources(this.layoutItemRemove1, "layoutControlItem7");
        this.layoutItemRemove1.Location = new System.Drawing.Point(577, 0);
        this.layoutItemRemove1.Name = "layoutControlItem7";
        this.layoutItemRemove1.Size = new System.Drawing.Size(87, 26);
        this.layoutItemRemove1.TextSize = new System.Drawing.Size(0, 0);
        this.layoutItemRemove1.TextVisible = false;
        componentResourceManager.ApplyResources(this.layoutGroupHardware2, "layoutControlGroup4");
        this.layoutGroupHardware2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[]
        {
            this.layoutItemHardware2,
            this.layoutItemLastMod2,
            this.layoutItemRemove2
        });
        this.layoutGroupHardware2.Location = new System.Drawing.Point(0, 158);
        this.layoutGroupHardware2.Name = "layoutControlGroup4";
        this.layoutGroupHardware2.Size = new System.Drawing.Size(688, 72);
        this.layoutItemHardware2.Control = this.textEditHardware2;
        componentResourceManager.ApplyResources(this.layoutItemHardware2, "layoutControlItem5");
        this.layoutItemHardware2.Location = new System.Drawing.Point(0, 0);
        this.layoutItemHardware2.Name = "layoutControlItem5";
        this.layoutItemHardware2.Size = new System.Drawing.Size(364, 30);
        this.layoutItemHardware2.TextSize = new System.Drawing.Size(70, 13);
        this.layoutItemLastMod2.Control = this.dateEditLastMod2;
        componentResourceManager.ApplyResources(this.layoutItemLastMod2, "layoutControlItem6");
        this.layoutItemLastMod2.Location = new System.Drawing.Point(364, 0);
        this.layoutItemLastMod2.Name = "layoutControlItem6";
        this.layoutItemLastMod2.Size = new System.Drawing.Size(213, 30);
        this.layoutItemLastMod2.TextSize = new System.Drawing.Size(70, 13);
        this.layoutItemRemove2.Control = this.buttonRemove2;
        componentResourceManager.ApplyResources(this.layoutItemRemove2, "layoutControlItem8");
        this.layoutItemRemove2.Location = new System.Drawing.Point(577, 0);
        this.layoutItemRemove2.Name = "layoutControlItem8";
        this.layoutItemRemove2.Size = new System.Drawing.Size(87, 30);
        this.layoutItemRemove2.TextSize = new System.Drawing.Size(0, 0);
        this.layoutItemRemove2.TextVisible = false;
        componentResourceManager.ApplyResources(this, "$this");
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Controls.Add(this.layoutControl);
        base.Controls.Add(this.panelButtons);
        base.Controls.Add(this.panelHeader);
        base.Name = "ManageSubscriptionXtraForm";
        base.ShowInTaskbar = false;
        this.panelHeader.EndInit();
        this.panelHeader.ResumeLayout(false);
        this.panelHeader.PerformLayout();
        this.panelButtons.EndInit();
        this.panelButtons.ResumeLayout(false);
        this.pictureEditBusy.Properties.EndInit();
        this.layoutControl.EndInit();
        this.layoutControl.ResumeLayout(false);
        this.dateEditLastMod2.Properties.CalendarTimeProperties.EndInit();
        this.dateEditLastMod2.Properties.EndInit();
        this.textEditHardware2.Properties.EndInit();
        this.dateEditLastMod1.Properties.CalendarTimeProperties.EndInit();
        this.dateEditLastMod1.Properties.EndInit();
        this.textEditHardware1.Properties.EndInit();
        this.textEditSerialNumber.Properties.EndInit();
        this.textEditEmail.Properties.EndInit();
        this.layoutRoot.EndInit();
        this.layoutGroupCredentials.EndInit();
        this.layoutItemEmail.EndInit();
        this.layoutItemSerialNumber.EndInit();
        this.layoutGroupHardware1.EndInit();
        this.layoutItemHardware1.EndInit();
        this.layoutItemLastMod1.EndInit();
        this.layoutItemRemove1.EndInit();
        this.layoutGroupHardware2.EndInit();
        this.layoutItemHardware2.EndInit();
        this.layoutItemLastMod2.EndInit();
        this.layoutItemRemove2.EndInit();
        base.ResumeLayout(false);
    }

    private void LookupWorker(object state)
    {
        try
        {
            LicenseContext context = new LicenseContext();
            context.Form = this;
            context.LicenseInfo = this.licenseService.GetLicenseInformation(this.textEditEmail.Text, this.textEditSerialNumber.Text);
            // The context object carries the form and the result into the callback.
            AppState.InvokeOnUi(new Action(context.ApplyLicenseInfo));
        }
        catch (Exception ex)
        {
            ErrorContext errorContext = new ErrorContext();
            errorContext.Form = this;
            errorContext.Error = ex;
            // Exceptions from the lookup are reported through ErrorContext and are not rethrown.
            AppState.InvokeOnUi(new Action(errorContext.ShowError));
        }
    }

    /// <summary>
    /// Carries a lookup exception and the form to the error callback.
    /// </summary>
    private sealed class ErrorContext
    {
        public Exception Error;

        public LicenseDialog Form;

        internal void ShowError()
        {
            UiFeedbackHost.ShowExceptionReport(this.Error);
            // Lookup is left disabled here, and OnCredentialsChanged enables it again once either
            // field is edited and both are non-empty.
            this.Form.pictureEditBusy.Visible = false;
            this.Form.buttonClose.Enabled = true;
        }
    }

    /// <summary>
    /// Carries a lookup result and the form to the callback that applies it.
    /// </summary>
    private sealed class LicenseContext
    {
        public ManageLicenseStore LicenseInfo;

        public LicenseDialog Form;

        internal void ApplyLicenseInfo()
        {
            this.Form.pictureEditBusy.Visible = false;
            this.Form.buttonClose.Enabled = true;
            // Lookup is re-enabled for the failure branches, and the success branch disables it
            // again.
            this.Form.buttonLookup.Enabled = true;
            if (this.LicenseInfo.Code == ManageLicenseCodes.Success)
            {
                this.Form.textEditHardware1.Text = this.LicenseInfo.HardwareID1;
                this.Form.textEditHardware2.Text = this.LicenseInfo.HardwareID2;
                this.Form.dateEditLastMod1.EditValue = this.LicenseInfo.LastModDate1;
                this.Form.dateEditLastMod2.EditValue = this.LicenseInfo.LastModDate2;
                // Must run after the dates are assigned, because it reads them from the date
                // editors.
                this.Form.UpdateRemoveButtons();
                this.Form.buttonLookup.Enabled = false;
                return;
            }
            // InvalidLicense shows the not-registered message, and every other non-success code
            // falls through to the unknown-email message.
            if (this.LicenseInfo.Code == ManageLicenseCodes.InvalidLicense)
            {
                XtraMessageBox.Show(StringResources.GetMsLicenseNotRegistered(), StringResources.GetReValidationError());
                return;
            }
            XtraMessageBox.Show(StringResources.GetMsUnknwonEmail(), StringResources.GetReValidationError());
        }
    }

    private IContainer components;

    private PanelControl panelHeader;

    private LabelControl labelHeader1;

    private PanelControl panelButtons;

    private PictureEdit pictureEditBusy;

    private SimpleButton buttonClose;

    private SimpleButton buttonLookup;

    private DevExpress.XtraLayout.LayoutControl layoutControl;

    private SimpleButton buttonRemove2;

    private SimpleButton buttonRemove1;

    private DateEdit dateEditLastMod2;

    private TextEdit textEditHardware2;

    private DateEdit dateEditLastMod1;

    private TextEdit textEditHardware1;

    private TextEdit textEditSerialNumber;

    private TextEdit textEditEmail;

    private DevExpress.XtraLayout.LayoutControlGroup layoutRoot;

    private DevExpress.XtraLayout.LayoutControlGroup layoutGroupCredentials;

    private DevExpress.XtraLayout.LayoutControlItem layoutItemEmail;

    private DevExpress.XtraLayout.LayoutControlItem layoutItemSerialNumber;

    private DevExpress.XtraLayout.LayoutControlGroup layoutGroupHardware1;

    private DevExpress.XtraLayout.LayoutControlItem layoutItemHardware1;

    private DevExpress.XtraLayout.LayoutControlItem layoutItemLastMod1;

    private DevExpress.XtraLayout.LayoutControlItem layoutItemRemove1;

    private DevExpress.XtraLayout.LayoutControlGroup layoutGroupHardware2;

    private DevExpress.XtraLayout.LayoutControlItem layoutItemHardware2;

    private DevExpress.XtraLayout.LayoutControlItem layoutItemLastMod2;

    private DevExpress.XtraLayout.LayoutControlItem layoutItemRemove2;

    private LabelControl labelHeader2;
}
