/*
 * Shows a DevExpress dialog saying a trial or subscription has run out or a feature needs a
 * subscription, with the wording picked by a startup step value. The step-taking constructor
 * builds the controls and then fills the title, header and body for that step. The start-trial and
 * purchase buttons set flags that the caller reads through IsStartTrialClicked and
 * IsPurchaseClicked once the dialog closes. Each button also carries a DialogResult, so clicking
 * it closes a modally shown dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

internal sealed class TrialDialog : XtraForm
{
    /// <summary>
    /// Set only by the start-trial click handler, so it stays false after cancel or closing the
    /// window.
    /// </summary>
    private bool _startTrail;
    private bool _purchaseSubscription;

    private IContainer components;
    private PanelControl panel5;
    private PanelControl panel2;
    private SimpleButton buttonPurchase;
    private SimpleButton buttonCancel;
    private TextBox textBoxContent;
    private SimpleButton buttonStartTrial;
    private LabelControl labelHeader;

    public TrialDialog()
    {
        InitializeComponent();
    }

    internal TrialDialog(AppState.StartupStep buyNowFormMode)
    {
        InitializeComponent();

        // Must follow InitializeComponent because it writes to controls created there.
        SetupMode(buyNowFormMode);
    }

    private void SetupMode(AppState.StartupStep buyNowFormMode)
    {
        // A step with no case here keeps the title and texts loaded from resources.
        switch (buyNowFormMode)
        {
            case AppState.StartupStep.TrialExpired:
                Text = StringResources.GetBnTrialExpired();
                labelHeader.Text = StringResources.GetBnTrialExpired15Days();
                textBoxContent.Text = StringResources.GetBnTrialExpiredExtended();
                break;
            case AppState.StartupStep.SubscriptionExpired:
                Text = StringResources.GetBnSubscriptionIsExpired();
                labelHeader.Text = StringResources.GetBnYourSubscriptionIsExpired();
                textBoxContent.Text = StringResources.GetBnSubscriptionIsExpiredDetailed();
                break;
            case AppState.StartupStep.FilterManager:
                Text = @"Filter manager";
                labelHeader.Text = @"Filter manager function";
                textBoxContent.Text = "Filter manager allows you to create and modify new or existing filters.\r\nSubscribe to TradingDiary Pro to enable this feature!";
                break;
            case AppState.StartupStep.AccessExportPrint:
                Text = @"Capital gains report";
                labelHeader.Text = @"Capital gains report print or export";
                textBoxContent.Text = "Print or export is not available in the trial verison. Subscribe to TradingDiary Pro to enable this features!";
                break;
            case AppState.StartupStep.AddNewFilter:
                Text = @"Add New Filter";
                labelHeader.Text = @"Add new filter function";
                textBoxContent.Text = "Add new filter allows you to create a new filter.\r\nSubscribe to TradingDiary Pro to enable this feature!";
                break;
            case AppState.StartupStep.RegisterWithTrial:
                // Only this mode makes the start-trial button visible; other modes leave it as the
                // resources set it.
                buttonStartTrial.Visible = true;
                Text = @"Not registered";
                labelHeader.Text = @"Not registered";
                textBoxContent.Text = "You do not have valid TradingDiary Pro subscription.\r\nIf you wish to try the software please click on the start trial button.\r\nBy clicking on the purchase button you can buy a TradingDiary Pro subscription.";
                break;
        }
    }

    /// <summary>
    /// Meant to be read after the dialog closes.
    /// </summary>
    public bool IsStartTrialClicked()
    {
        return _startTrail;
    }

    private void SetStartTrail(bool value)
    {
        _startTrail = value;
    }

    public bool IsPurchaseClicked()
    {
        return _purchaseSubscription;
    }

    private void SetPurchaseSubscription(bool value)
    {
        _purchaseSubscription = value;
    }

    private void buttonStartTrial_Click(object sender, EventArgs e)
    {
        SetStartTrail(true);
    }

    private void buttonPurchase_Click(object sender, EventArgs e)
    {
        SetPurchaseSubscription(true);
    }

    protected override void Dispose(bool disposing)
    {
        // InitializeComponent never assigns components, so it stays null here and only the base
        // dispose runs.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Layout is suspended and panels begin init first, so the resource-applied properties are laid
    /// out once at the end; the buttons return Yes for trial, OK for purchase and Cancel.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(TrialDialog));
        panel5 = new PanelControl();
        labelHeader = new LabelControl();
        panel2 = new PanelControl();
        buttonStartTrial = new SimpleButton();
        buttonPurchase = new SimpleButton();
        buttonCancel = new SimpleButton();
        textBoxContent = new TextBox();
        ((ISupportInitialize)panel5).BeginInit();
        panel5.SuspendLayout();
        ((ISupportInitialize)panel2).BeginInit();
        panel2.SuspendLayout();
        SuspendLayout();
        // 
        // panel5
        // 
        panel5.Appearance.BackColor = (Color)resources.GetObject("panel5.Appearance.BackColor");
        panel5.Appearance.Options.UseBackColor = true;
        panel5.Controls.Add(labelHeader);
        resources.ApplyResources(panel5, "panel5");
        panel5.Name = "panel5";
        // 
        // labelHeader
        // 
        resources.ApplyResources(labelHeader, "labelHeader");
        labelHeader.Name = "labelHeader";
        // 
        // panel2
        // 
        panel2.Controls.Add(buttonStartTrial);
        panel2.Controls.Add(buttonPurchase);
        panel2.Controls.Add(buttonCancel);
        resources.ApplyResources(panel2, "panel2");
        panel2.Name = "panel2";
        // 
        // buttonStartTrial
        // 
        resources.ApplyResources(buttonStartTrial, "buttonStartTrial");
        buttonStartTrial.DialogResult = DialogResult.Yes;
        buttonStartTrial.Name = "buttonStartTrial";
        buttonStartTrial.Click += new EventHandler(buttonStartTrial_Click);
        // 
        // buttonPurchase
        // 
        resources.ApplyResources(buttonPurchase, "buttonPurchase");
        buttonPurchase.DialogResult = DialogResult.OK;
        buttonPurchase.Name = "buttonPurchase";
        buttonPurchase.Click += new EventHandler(buttonPurchase_Click);
        // 
        // buttonCancel
        // 
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Name = "buttonCancel";
        // 
        // textBoxContent
        // 
        textBoxContent.BackColor = SystemColors.Menu;
        resources.ApplyResources(textBoxContent, "textBoxContent");
        textBoxContent.Name = "textBoxContent";
        // 
        // BuyNowForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(textBoxContent);
        Controls.Add(panel2);
        Controls.Add(panel5);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "BuyNowForm";
        ShowInTaskbar = false;
        ((ISupportInitialize)panel5).EndInit();
        panel5.ResumeLayout(false);
        panel5.PerformLayout();
        ((ISupportInitialize)panel2).EndInit();
        panel2.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }
}
