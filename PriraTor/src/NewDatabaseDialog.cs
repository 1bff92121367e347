/*
 * Dialog for picking a new database file through an embedded NewDatabaseControl: Create closes it
 * with OK and Cancel with Cancel. The constructor wires the control's change event before
 * resetting its path, and the accessors read or write the control directly, so callers query it
 * after the dialog closes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

public sealed class NewDatabaseDialog : XtraForm
{
    public NewDatabaseDialog()
    {
        InitializeComponent();
        // Replaces the sample path set by InitializeComponent.
        // Subscribed before the reset, so changes made by the reset reach this handler.
        // Create is then enabled only while the control reports a true state.
        this.newDatabaseControl.AddChangedHandler(new NewDatabaseControl.ChangedHandler(this.newDatabaseControl_Changed));
        this.newDatabaseControl.ResetToDefaultPath();
    }

    private void newDatabaseControl_Changed(object sender, NewDatabaseControl.StateChangedEventArgs e)
    {
        this.buttonCreate.Enabled = e.GetState();
    }

    public string GetDatabasePath()
    {
        // Reads the control's current value, so after Cancel it still returns whatever path was
        // last shown.
        return this.newDatabaseControl.GetDatabasePath();
    }

    public string GetDatabaseName()
    {
        return this.newDatabaseControl.GetCurrencyCode();
    }

    public void SetDatabasePath(string databaseFileName)
    {
        // Calling this after construction overwrites the default path that the constructor's reset
        // applied.
        this.newDatabaseControl.SetDatabasePath(databaseFileName);
    }

    /// <summary>
    /// The title-bar help button and F1 both open the same help topic.
    /// </summary>
    private void NewDatabaseForm_HelpButtonClicked(object sender, CancelEventArgs e)
    {
        AppState.ShowHelpForForm(this, "File menu");
        // Cancelling keeps the form from entering the question-mark help mode after the click, so
        // the click only opens the topic.
        e.Cancel = true;
    }

    private void NewDatabaseForm_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
        AppState.ShowHelpForForm(this, "File menu");
    }

    protected override void Dispose(bool disposing)
    {
        // components is not assigned anywhere in this class, so this branch is skipped and only
        // the base disposal runs.
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    ///     Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private DevExpress.XtraEditors.PanelControl panel1;

    private DevExpress.XtraEditors.SimpleButton buttonCreate;

    private DevExpress.XtraEditors.SimpleButton buttonCancel;

    private System.Windows.Forms.GroupBox groupBox1;

    private NewDatabaseControl newDatabaseControl;

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewDatabaseDialog));
        this.panel1 = new DevExpress.XtraEditors.PanelControl();
        this.buttonCreate = new DevExpress.XtraEditors.SimpleButton();
        this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
        this.newDatabaseControl = new NewDatabaseControl();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
        this.panel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // panel1
        // 
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Controls.Add(this.buttonCreate);
        this.panel1.Controls.Add(this.buttonCancel);
        this.panel1.Name = "panel1";
        // 
        // buttonCreate
        // 
        resources.ApplyResources(this.buttonCreate, "buttonCreate");
        this.buttonCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.buttonCreate.Name = "buttonCreate";
        // 
        // buttonCancel
        // 
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";
        // 
        // newDatabaseControl
        // 
        resources.ApplyResources(this.newDatabaseControl, "newDatabaseControl");
        this.newDatabaseControl.SetDatabasePath("C:\\Documents and Settings\\Sample User\\My Documents\\PriraTor\\DiaryDB1.tdb");
        this.newDatabaseControl.Name = "newDatabaseControl";
        // 
        // groupBox1
        // 
        resources.ApplyResources(this.groupBox1, "groupBox1");
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.TabStop = false;
        // 
        // NewDatabaseForm
        // 
        this.AcceptButton = this.buttonCreate;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
        this.CancelButton = this.buttonCancel;
        this.Controls.Add(this.newDatabaseControl);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.panel1);
        this.HelpButton = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "NewDatabaseForm";
        this.ShowInTaskbar = false;
        this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.NewDatabaseForm_HelpButtonClicked);
        this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.NewDatabaseForm_HelpRequested);
        ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
        this.panel1.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    #endregion Windows Form Designer generated code
}
