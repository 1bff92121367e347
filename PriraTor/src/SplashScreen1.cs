/*
 * Shows a splash window with a marquee bar, a logo, a version label and a status label that
 * ProcessCommand rewrites on each LoadMsg command. The constructor runs InitializeComponent first,
 * since it creates the labels and the look-and-feel component, then fills in the version and
 * applies any saved skin.
 */
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PriraTor.Properties;

public sealed partial class SplashScreen : DevExpress.XtraSplashScreen.SplashScreen
{
    private IContainer components;
    private MarqueeProgressBarControl marqueeProgressBarControl1;
    private LabelControl labelVersion;
    private LabelControl labelControlStatus;
    private PictureEdit pictureEdit2;
    private LabelControl labelControl3;
    private DefaultLookAndFeel defaultLookAndFeel1;

    public SplashScreen()
    {
        this.InitializeComponent();
        // The version text is the GetSfVersion string, a space, then the executing assembly's
        // version number.
        this.labelVersion.Text = $"{StringResources.GetSfVersion()} {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()}";

        // The skin is applied only when a name is saved; a blank setting keeps the default look.
        if (!string.IsNullOrWhiteSpace(Settings.Default.SkinName))
            this.defaultLookAndFeel1.LookAndFeel.SetSkinStyle(Settings.Default.SkinName);
    }

    public enum SplashScreenCommand { LoadMsg }

    public override void ProcessCommand(Enum cmd, object arg)
    {
        base.ProcessCommand(cmd, arg);
        // Only LoadMsg changes the status label, and its argument must be a string; other commands
        // stop after the base handling.
        if ((SplashScreenCommand)cmd != SplashScreenCommand.LoadMsg)
            return;
        // A non-string argument makes this cast throw InvalidCastException.
        this.labelControlStatus.Text = (string)arg;
    }

    protected override void Dispose(bool disposing)
    {
        // The components container owns defaultLookAndFeel1, so disposing it also releases that
        // component.
        if (disposing && this.components != null)
            this.components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SplashScreen));
        this.marqueeProgressBarControl1 = new MarqueeProgressBarControl();
        this.labelVersion = new LabelControl();
        this.labelControlStatus = new LabelControl();
        this.pictureEdit2 = new PictureEdit();
        this.defaultLookAndFeel1 = new DefaultLookAndFeel(this.components);
        this.labelControl3 = new LabelControl();
        this.marqueeProgressBarControl1.Properties.BeginInit();
        this.pictureEdit2.Properties.BeginInit();
        this.SuspendLayout();
        resources.ApplyResources(marqueeProgressBarControl1, "marqueeProgressBarControl1");
        this.marqueeProgressBarControl1.Name = "marqueeProgressBarControl1";
        this.marqueeProgressBarControl1.Properties.AccessibleDescription = resources.GetString("marqueeProgressBarControl1.Properties.AccessibleDescription");
        this.marqueeProgressBarControl1.Properties.AccessibleName = resources.GetString("marqueeProgressBarControl1.Properties.AccessibleName");
        this.marqueeProgressBarControl1.Properties.AutoHeight = (bool)resources.GetObject("marqueeProgressBarControl1.Properties.AutoHeight");
        resources.ApplyResources(labelVersion, "labelVersion");
        this.labelVersion.BorderStyle = BorderStyles.NoBorder;
        this.labelVersion.Name = "labelVersion";
        resources.ApplyResources(labelControlStatus, "labelControlStatus");
        this.labelControlStatus.Name = "labelControlStatus";
        resources.ApplyResources(pictureEdit2, "pictureEdit2");
        this.pictureEdit2.Cursor = System.Windows.Forms.Cursors.Default;
        this.pictureEdit2.EditValue = AppResources.LogoFinalImage();
        this.pictureEdit2.Name = "pictureEdit2";
        this.pictureEdit2.Properties.AccessibleDescription = resources.GetString("pictureEdit2.Properties.AccessibleDescription");
        this.pictureEdit2.Properties.AccessibleName = resources.GetString("pictureEdit2.Properties.AccessibleName");
        this.pictureEdit2.Properties.AllowFocused = false;
        this.pictureEdit2.Properties.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("pictureEdit2.Properties.Appearance.BackColor");
        this.pictureEdit2.Properties.Appearance.FontSizeDelta = (int)resources.GetObject("pictureEdit2.Properties.Appearance.FontSizeDelta");
        this.pictureEdit2.Properties.Appearance.FontStyleDelta = (System.Drawing.FontStyle)resources.GetObject("pictureEdit2.Properties.Appearance.FontStyleDelta");
        this.pictureEdit2.Properties.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("pictureEdit2.Properties.Appearance.GradientMode");
        this.pictureEdit2.Properties.Appearance.Image = (System.Drawing.Image)resources.GetObject("pictureEdit2.Properties.Appearance.Image");
        this.pictureEdit2.Properties.Appearance.Options.UseBackColor = true;
        this.pictureEdit2.Properties.BorderStyle = BorderStyles.NoBorder;
        this.pictureEdit2.Properties.ShowMenu = false;
        this.pictureEdit2.Properties.SizeMode = PictureSizeMode.Stretch;
        resources.ApplyResources(labelControl3, "labelControl3");
        this.labelControl3.BorderStyle = BorderStyles.NoBorder;
        this.labelControl3.Name = "labelControl3";
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add((Control)this.labelControl3);
        this.Controls.Add((Control)this.pictureEdit2);
        this.Controls.Add((Control)this.labelControlStatus);
        this.Controls.Add((Control)this.labelVersion);
        this.Controls.Add((Control)this.marqueeProgressBarControl1);
        this.Name = "SplashScreen1";
        this.marqueeProgressBarControl1.Properties.EndInit();
        this.pictureEdit2.Properties.EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
