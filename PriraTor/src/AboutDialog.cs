/*
 * One form serves as both a startup splash screen and an About box. The private constructor
 * normalizes the saved language, sets the UI culture, builds the controls and shows the assembly
 * version. The public constructor then shows or hides controls for the chosen mode. In splash
 * mode, ShowSplash runs a message loop on the calling thread, and UpdateStatus and CloseSplash
 * post onto that thread when called from others. In About mode, the Shown handler queues
 * thread-pool work that fills in the license status line on the UI thread.
 */
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

public sealed class AboutDialog : XtraForm
{
    private delegate void StatusUpdateCallback(string status, int progress);

    private delegate void VoidCallback();

    private bool isAboutMode;

    private IContainer components;

    private Label labelTitle;

    private Label labelCopyRights;
    private Label labelVersion;

    private SimpleButton buttonOk;

    private Label labelStatus;

    private ProgressBar progressBar;

    private Label labelTrial;

    private PictureBox pictureBoxCheckVersion;

    private Label labelCheckVersion;

    private AboutDialog()
    {
        // A saved "de-DE" culture is replaced by neutral "de" and saved, so later runs skip this
        // step. The culture is set before InitializeComponent so that localized resources load in
        // that language.
        if (PriraTor.Properties.Settings.Default.Language.Name == "de-DE")
        {
            PriraTor.Properties.Settings.Default.Language = new System.Globalization.CultureInfo("de");
            PriraTor.Properties.Settings.Default.Save();
        }
        Thread.CurrentThread.CurrentUICulture = PriraTor.Properties.Settings.Default.Language;

        InitializeComponent();
        labelVersion.Text = StringResources.GetSfVersion() + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }

    public AboutDialog(bool aboutMode)
        : this()
    {
        buttonOk.Visible = aboutMode;
        // Splash mode shows the progress bar and status label; About mode shows the OK button and
        // the check-version label instead.
        progressBar.Visible = (aboutMode ? false : true);
        isAboutMode = aboutMode;
        labelStatus.Visible = (aboutMode ? false : true);
        labelCheckVersion.Visible = aboutMode;
        if (aboutMode)
        {
            base.StartPosition = FormStartPosition.CenterParent;
        }
    }

    public void SetProgress(int value)
    {
        progressBar.Value = value;
    }

    public void SetStatusText(string text)
    {
        labelStatus.Text = text;
    }

    private void OnShown(object sender, EventArgs e)
    {
        if (isAboutMode)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(CheckLicenseStatus), null);
        }
    }

    internal void ShowSplash()
    {
        if (!InvokeRequired)
        {
            base.Show();
            // Application.Run blocks the calling thread until the form closes, so other threads
            // can reach the form only through the BeginInvoke branches.
            Application.Run(this);
            return;
        }
        BeginInvoke(new VoidCallback(ShowSplash));
    }

    internal void CloseSplash()
    {
        if (!InvokeRequired)
        {
            base.Close();
            return;
        }
        BeginInvoke(new VoidCallback(CloseSplash));
    }

    internal void UpdateStatus(string status, int progress)
    {
        if (!InvokeRequired)
        {
            SetStatusText(status);
            SetProgress(progress);
            return;
        }
        // BeginInvoke queues the call and returns at once; status and progress are passed in the
        // delegate's parameter order.
        BeginInvoke(new StatusUpdateCallback(UpdateStatus), new object[] { status, progress });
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
        ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutDialog));
        labelTitle = new System.Windows.Forms.Label();
        labelCopyRights = new System.Windows.Forms.Label();
        labelVersion = new System.Windows.Forms.Label();
        buttonOk = new DevExpress.XtraEditors.SimpleButton();
        labelStatus = new System.Windows.Forms.Label();
        progressBar = new System.Windows.Forms.ProgressBar();
        labelTrial = new System.Windows.Forms.Label();
        pictureBoxCheckVersion = new System.Windows.Forms.PictureBox();
        labelCheckVersion = new System.Windows.Forms.Label();
        ((ISupportInitialize)pictureBoxCheckVersion).BeginInit();
        SuspendLayout();
        resources.ApplyResources(labelTitle, "labelTitle");
        labelTitle.BackColor = Color.Transparent;
        labelTitle.ForeColor = Color.Black;
        labelTitle.Name = "labelTitle";
        resources.ApplyResources(labelCopyRights, "labelCopyRights");
        labelCopyRights.BackColor = Color.Transparent;
        labelCopyRights.ForeColor = Color.Black;
        labelCopyRights.Name = "labelCopyRights";
        resources.ApplyResources(labelVersion, "labelVersion");
        labelVersion.BackColor = Color.Transparent;
        labelVersion.ForeColor = Color.Black;
        labelVersion.Name = "labelVersion";
        resources.ApplyResources(buttonOk, "buttonOk");
        buttonOk.DialogResult = DialogResult.OK;
        buttonOk.Name = "buttonOk";
        resources.ApplyResources(labelStatus, "label1");
        labelStatus.BackColor = Color.Transparent;
        labelStatus.ForeColor = Color.Black;
        labelStatus.Name = "label1";
        resources.ApplyResources(progressBar, "progressBar1");
        progressBar.Name = "progressBar1";
        resources.ApplyResources(labelTrial, "labelTrial");
        labelTrial.BackColor = Color.Transparent;
        labelTrial.ForeColor = Color.Red;
        labelTrial.Name = "labelTrial";
        pictureBoxCheckVersion.BackColor = Color.Transparent;
        pictureBoxCheckVersion.Image = AppResources.Icon6Secondary();
        resources.ApplyResources(pictureBoxCheckVersion, "pictureBox1");
        pictureBoxCheckVersion.Name = "pictureBox1";
        pictureBoxCheckVersion.TabStop = false;
        resources.ApplyResources(labelCheckVersion, "labelCheckVersion");
        labelCheckVersion.BackColor = Color.Transparent;
        labelCheckVersion.ForeColor = Color.Black;
        labelCheckVersion.Name = "labelCheckVersion";

        base.AcceptButton = buttonOk;
        resources.ApplyResources(this, "$this");
        base.AutoScaleMode = AutoScaleMode.Font;
        AutoValidate = AutoValidate.Disable;
        base.BackgroundImageLayoutStore = ImageLayout.None;
        base.BackgroundImageStore = (Image)resources.GetObject("$this.BackgroundImageStore");
        base.CancelButton = buttonOk;
        base.ControlBox = false;
        base.Controls.Add(labelCheckVersion);
        base.Controls.Add(pictureBoxCheckVersion);
        base.Controls.Add(labelTrial);
        base.Controls.Add(progressBar);
        base.Controls.Add(labelStatus);
        base.Controls.Add(buttonOk);
        base.Controls.Add(labelVersion);
        base.Controls.Add(labelCopyRights);
        base.Controls.Add(labelTitle);
        base.FormBorderStyle = FormBorderStyle.None;
        base.MaximizeBox = false;
        base.MinimizeBox = false;
        base.Name = "SplashForm";
        base.ShowIcon = false;
        base.ShowInTaskbar = false;
        base.SizeGripStyle = SizeGripStyle.Hide;
        base.TransparencyKey = Color.FromArgb(255, 192, 192);
        Shown += new EventHandler(OnShown);
        ((ISupportInitialize)pictureBoxCheckVersion).EndInit();
        base.ResumeLayout(false);
        base.PerformLayout();
    }

    /// <summary>
    /// Runs on a thread-pool thread, so every control change goes through AppState.InvokeOnUi. Any
    /// exception caught here is shown as text in labelCheckVersion.
    /// </summary>
    private void CheckLicenseStatus(object state)
    {
        try
        {
            Action showControls = new Action(ShowCheckVersionControls);
            Action showStatus = new Action(ShowLicenseStatus);
            AppState.InvokeOnUi(showControls);
            AppState.InvokeOnUi(showStatus);
        }
        catch (Exception ex)
        {
            Action showError = new Action(() => labelCheckVersion.Text = ex.Message);
            AppState.InvokeOnUi(showError);
        }
    }

    private void ShowCheckVersionControls()
    {
        pictureBoxCheckVersion.Visible = true;
        labelCheckVersion.Visible = true;
    }

    private void ShowLicenseStatus()
    {
        // The image switches to the check icon only after the status text has been fetched without
        // throwing.
        labelCheckVersion.Text = AppState.GetLicenseStatusText();
        pictureBoxCheckVersion.Image = AppResources.Check2Image();
    }
}
