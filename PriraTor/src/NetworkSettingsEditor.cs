/*
 * Edits proxy, proxy login and update-check options for an INetworkSettings passed in through
 * Entry. Assigning Entry stores it and calls LoadSettings, which copies the values into the
 * controls. From then on, CheckedChanged and Validated handlers write each value back at once;
 * there is no separate save step. The enabled states chain: UpdateProxyControls sets
 * checkBoxUseAuth.Enabled, and its EnabledChanged handler calls UpdateAuthControls to enable or
 * grey out the login boxes. The port is range-checked before it is stored, and the password is
 * stored encrypted with Salt.
 */
#region Using directives

using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Utils;
using PriraTor.ServiceModel;
using PriraTor.Common.Settings;
using DevExpress.XtraLayout.Converter;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;

#endregion

/// <summary>
/// Writes each change straight into the bound INetworkSettings as a control changes or is
/// validated.
/// </summary>
public sealed class NetworkSettingsEditor : XtraUserControl, ISettingsEntryBindable
{
    #region Fields

    /// <summary>
    /// Encrypt on save and Decrypt on load use the same key, so changing it leaves stored passwords
    /// unreadable and they load as an empty box.
    /// </summary>
    private const string Salt = "PLACEHOLDER_ENCRYPTION_KEY";

    protected ISettingsEntry SettingsEntry;
    /// <summary>
    /// Set only by the Entry setter; LoadSettings reads it, and every handler and Update method
    /// writes into it.
    /// </summary>
    private INetworkSettings networkSettings;
    private IContainer components;
    private TextEdit textBoxProxyServer;
    private TextEdit textBoxPort;
    private TextEdit textBoxPassword;
    private TextEdit textBoxUserName;
    private CheckEdit checkBoxUseProxy;
    private CheckEdit checkBoxUseAuth;
    /// <summary>
    /// Shows the port message beside textBoxPort; passing an empty string clears it.
    /// </summary>
    private ErrorProvider errorProvider;
    private CheckEdit checkBoxCheckUpdatesOnStart;
    private LayoutConverter layoutConverter;

    // xtragrids and controls
    #region XtraGridsAndControls

    private LayoutControl layoutControl;
    private LayoutControlGroup layoutControlGroup1;
    private LayoutControlGroup layoutControlGroup2;
    private LayoutControlItem layoutControlItem1;
    private LayoutControlGroup layoutControlGroup3;
    private LayoutControlItem layoutControlItem2;
    private LayoutControlItem layoutControlItem3;
    private LayoutControlItem layoutControlItem4;
    private LayoutControlGroup layoutControlGroup4;
    private LayoutControlItem layoutControlItem5;
    private LayoutControlItem layoutControlItem7;
    private LayoutControlItem layoutControlItem6;
    private CheckEdit checkEditUpdateToBeta;
    private LayoutControlItem layoutControlItem8;

    #endregion

    #endregion

    #region Constructors (1)

    public NetworkSettingsEditor()
    {
        InitializeComponent();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Setting Checked here fires the change handlers, which write the same values back into
    /// networkSettings.
    /// </summary>
    private void LoadSettings()
    {
        if (networkSettings != null)
        {
            checkBoxUseAuth.Checked = networkSettings.UseAuth;
            checkBoxUseProxy.Checked = networkSettings.UseProxy;
            checkEditUpdateToBeta.Checked = networkSettings.UpdateToBeta;
            textBoxProxyServer.Text = networkSettings.ProxyName;
            // A port of zero or less clears the box.
            if (networkSettings.ProxyPort > 0)
                textBoxPort.Text = networkSettings.ProxyPort.ToString();
            else
                textBoxPort.Text = string.Empty;
            string text = "";
            // A password that fails to decrypt shows as empty instead of stopping the load.
            try
            {
                // A blank or whitespace stored password is not decrypted and loads as an empty
                // box.
                if (!string.IsNullOrWhiteSpace(networkSettings.Password))
                    text = Security.Decrypt(networkSettings.Password, Salt);
            }
            catch
            {
            }
            // Setting Text does not raise Validated, so loading leaves the stored encrypted
            // password as it is; it is re-encrypted only after the user leaves the box.
            textBoxPassword.Text = text;
            textBoxUserName.Text = networkSettings.UserName;
            checkBoxCheckUpdatesOnStart.Checked = networkSettings.CheckUpdatesOnStartup;
            // CheckedChanged fires only when a value actually changes, so these explicit calls set
            // the enabled states even when the loaded values match the current check boxes.
            UpdateAuthControls();
            // Runs last because setting checkBoxUseProxy above already validated the port before
            // its text was loaded; this pass checks the loaded port.
            UpdateProxyControls();
        }
    }

    private void CheckBoxUseProxyCheckedChanged(
      object sender
    , System.EventArgs e
    )
    {
        UpdateProxyControls();
    }

    private void CheckBoxUseAuthCheckedChanged(
      object sender
    , System.EventArgs e
    )
    {
        UpdateAuthControls();
    }

    private void TextBoxPortValidated(
      object sender
    , System.EventArgs e
    )
    {
        // Validated fires after textBoxPort loses focus, so the port is checked then rather than
        // on each keystroke.
        ValidatePort();
    }

    private void TextBoxUserNameValidated(
      object sender
    , System.EventArgs e
    )
    {
        // The handlers assume Entry has already been set to an INetworkSettings.
        networkSettings.UserName = textBoxUserName.Text;
    }

    private void CheckBoxCheckUpdatesOnStartCheckedChanged(
      object sender
    , System.EventArgs e
    )
    {
        networkSettings.CheckUpdatesOnStartup = checkBoxCheckUpdatesOnStart.Checked;
    }

    private void CheckEditUpdateToBetaCheckedChanged(
      object sender
    , System.EventArgs e
    )
    {
        networkSettings.UpdateToBeta = checkEditUpdateToBeta.Checked;
    }

    private void UpdateAuthControls()
    {
        // Both conditions are needed. Turning the proxy off disables checkBoxUseAuth, and its
        // EnabledChanged handler lands here. That greys out the login boxes while UseAuth keeps
        // its checked value.
        if (checkBoxUseAuth.Enabled && checkBoxUseAuth.Checked)
        {
            textBoxUserName.Enabled = true;
            textBoxPassword.Enabled = true;
        }
        else
        {
            textBoxUserName.Enabled = false;
            textBoxPassword.Enabled = false;
        }
        networkSettings.UseAuth = checkBoxUseAuth.Checked;
    }

    private void UpdateProxyControls()
    {
        // Example: checking Use proxy with port text "8080" enables the three controls, clears any
        // error and stores 8080. Unchecking disables them and clears the error without changing
        // ProxyPort.
        if (checkBoxUseProxy.Checked)
        {
            textBoxProxyServer.Enabled = true;
            textBoxPort.Enabled = true;
            // A change of Enabled raises checkBoxUseAuth.EnabledChanged, which runs
            // UpdateAuthControls, so the login boxes follow the proxy state.
            checkBoxUseAuth.Enabled = true;
            ValidatePort();
        }
        else
        {
            textBoxProxyServer.Enabled = false;
            textBoxPort.Enabled = false;
            checkBoxUseAuth.Enabled = false;
            errorProvider.SetError(textBoxPort, string.Empty);
        }
        networkSettings.UseProxy = checkBoxUseProxy.Checked;
    }

    private void ValidatePort()
    {
        int result;
        // Only a valid port number is stored, e.g. "8080". Text such as "0", "-1", "70000" or
        // "abc" shows the error and keeps the previous ProxyPort.
        bool success = int.TryParse(textBoxPort.Text, out result);
        // IPEndPoint.MaxPort is 65535, so the accepted range is 1 to 65535.
        if (success && result > 0 && result <= System.Net.IPEndPoint.MaxPort)
        {
            errorProvider.SetError(textBoxPort, string.Empty);
            networkSettings.ProxyPort = result;
        }
        else
            errorProvider.SetError(textBoxPort, StringResources.GetEpPortMustBeValid());
    }

    #endregion

    #region ISettingsEntryBindable Members

    /// <summary>
    /// Assigning the same INetworkSettings again reloads every control from it, which discards text
    /// a Validated handler has not yet written.
    /// </summary>
    public ISettingsEntry Entry
    {
        get
        {
            return SettingsEntry;
        }

        set
        {
            SettingsEntry = value;
            // Another entry type is kept, but networkSettings and the controls stay as they were.
            if (value is INetworkSettings)
            {
                networkSettings = (INetworkSettings)value;
                LoadSettings();
            }
        }
    }

    #endregion

    #region Overrides (1)

    /// <summary>
    /// components owns errorProvider and layoutConverter, which are created with it in
    /// InitializeComponent, so disposing components frees them as well.
    /// </summary>
    protected override void Dispose(bool 
      disposing
    )
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Private Methods (1)

    /// <summary>
    /// Builds the controls, wires the change handlers and arranges three groups: proxy at the top,
    /// authentication below it and automatic updates at the bottom.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(
        typeof(NetworkSettingsEditor));
        textBoxProxyServer = new TextEdit();
        layoutControl = new LayoutControl();
        checkEditUpdateToBeta = new CheckEdit();
        checkBoxCheckUpdatesOnStart = new CheckEdit();
        textBoxUserName = new TextEdit();
        textBoxPassword = new TextEdit();
        checkBoxUseAuth = new CheckEdit();
        checkBoxUseProxy = new CheckEdit();
        textBoxPort = new TextEdit();
        layoutControlGroup1 = new LayoutControlGroup();
        layoutControlGroup2 = new LayoutControlGroup();
        layoutControlItem1 = new LayoutControlItem();
        layoutControlItem8 = new LayoutControlItem();
        layoutControlGroup3 = new LayoutControlGroup();
        layoutControlItem2 = new LayoutControlItem();
        layoutControlItem3 = new LayoutControlItem();
        layoutControlItem4 = new LayoutControlItem();
        layoutControlGroup4 = new LayoutControlGroup();
        layoutControlItem5 = new LayoutControlItem();
        layoutControlItem7 = new LayoutControlItem();
        layoutControlItem6 = new LayoutControlItem();
        errorProvider = new ErrorProvider(components);
        layoutConverter = new LayoutConverter(components);
        ((ISupportInitialize)(textBoxProxyServer.Properties)).BeginInit();
        ((ISupportInitialize)(layoutControl)).BeginInit();
        layoutControl.SuspendLayout();
        ((ISupportInitialize)(checkEditUpdateToBeta.Properties)).BeginInit();
        ((ISupportInitialize)(checkBoxCheckUpdatesOnStart.Properties)).BeginInit();
        ((ISupportInitialize)(textBoxUserName.Properties)).BeginInit();
        ((ISupportInitialize)(textBoxPassword.Properties)).BeginInit();
        ((ISupportInitialize)(checkBoxUseAuth.Properties)).BeginInit();
        ((ISupportInitialize)(checkBoxUseProxy.Properties)).BeginInit();
        ((ISupportInitialize)(textBoxPort.Properties)).BeginInit();
        ((ISupportInitialize)(layoutControlGroup1)).BeginInit();
        ((ISupportInitialize)(layoutControlGroup2)).BeginInit();
        ((ISupportInitialize)(layoutControlItem1)).BeginInit();
        ((ISupportInitialize)(layoutControlItem8)).BeginInit();
        ((ISupportInitialize)(layoutControlGroup3)).BeginInit();
        ((ISupportInitialize)(layoutControlItem2)).BeginInit();
        ((ISupportInitialize)(layoutControlItem3)).BeginInit();
        ((ISupportInitialize)(layoutControlItem4)).BeginInit();
        ((ISupportInitialize)(layoutControlGroup4)).BeginInit();
        ((ISupportInitialize)(layoutControlItem5)).BeginInit();
        ((ISupportInitialize)(layoutControlItem7)).BeginInit();
        ((ISupportInitialize)(layoutControlItem6)).BeginInit();
        ((ISupportInitialize)(errorProvider)).BeginInit();
        SuspendLayout();
        // 
        // textBoxProxyServer
        // 
        resources.ApplyResources(textBoxProxyServer, "textBoxProxyServer");
        textBoxProxyServer.Name = "textBoxProxyServer";
        textBoxProxyServer.StyleController = layoutControl;
        textBoxProxyServer.Validated += (sender, e) =>
        {
            #region textBoxProxyServer.Validated
            
            networkSettings.ProxyName = textBoxProxyServer.Text;

            #endregion textBoxProxyServer.Validated
        };
        // 
        // NetworkSettingsEditorConvertedLayout
        // 
        layoutControl.Controls.Add(checkEditUpdateToBeta);
        layoutControl.Controls.Add(checkBoxCheckUpdatesOnStart);
        layoutControl.Controls.Add(textBoxUserName);
        layoutControl.Controls.Add(textBoxPassword);
        layoutControl.Controls.Add(checkBoxUseAuth);
        layoutControl.Controls.Add(textBoxProxyServer);
        layoutControl.Controls.Add(checkBoxUseProxy);
        layoutControl.Controls.Add(textBoxPort);
        resources.ApplyResources(layoutControl, "NetworkSettingsEditorConvertedLayout");
        layoutControl.Name = "NetworkSettingsEditorConvertedLayout";
        layoutControl.Root = layoutControlGroup1;
        // 
        // checkEditUpdateToBeta
        // 
        resources.ApplyResources(checkEditUpdateToBeta, "checkEditUpdateToBeta");
        checkEditUpdateToBeta.Name = "checkEditUpdateToBeta";
        checkEditUpdateToBeta.Properties.Caption = resources.GetString("checkEditUpdateToBeta.Properties.Caption");
        checkEditUpdateToBeta.StyleController = layoutControl;
        checkEditUpdateToBeta.CheckedChanged += CheckEditUpdateToBetaCheckedChanged;
        // 
        // checkBoxCheckUpdatesOnStart
        // 
        resources.ApplyResources(checkBoxCheckUpdatesOnStart, "checkBoxCheckUpdatesOnStart");
        checkBoxCheckUpdatesOnStart.Name = "checkBoxCheckUpdatesOnStart";
        checkBoxCheckUpdatesOnStart.Properties.Caption = resources.GetString("checkBoxCheckUpdatesOnStart.Properties.Caption");
        checkBoxCheckUpdatesOnStart.StyleController = layoutControl;
        checkBoxCheckUpdatesOnStart.CheckedChanged += CheckBoxCheckUpdatesOnStartCheckedChanged;
        // 
        // textBoxUserName
        // 
        resources.ApplyResources(textBoxUserName, "textBoxUserName");
        textBoxUserName.Name = "textBoxUserName";
        textBoxUserName.StyleController = layoutControl;
        textBoxUserName.Validated += TextBoxUserNameValidated;
        // 
        // textBoxPassword
        // 
        resources.ApplyResources(textBoxPassword, "textBoxPassword");
        textBoxPassword.Name = "textBoxPassword";
        textBoxPassword.Properties.PasswordChar = '*';
        textBoxPassword.StyleController = layoutControl;
        textBoxPassword.Validated += (sender, e) =>
        {
            #region textBoxPassword.Validated

            string pass = Security.Encrypt(textBoxPassword.Text, Salt);
            networkSettings.Password = pass;

            #endregion textBoxPassword.Validated
        };
        // 
        // checkBoxUseAuth
        // 
        resources.ApplyResources(checkBoxUseAuth, "checkBoxUseAuth");
        checkBoxUseAuth.Name = "checkBoxUseAuth";
        checkBoxUseAuth.Properties.Caption = resources.GetString("checkBoxUseAuth.Properties.Caption");
        checkBoxUseAuth.StyleController = layoutControl;
        checkBoxUseAuth.CheckedChanged += CheckBoxUseAuthCheckedChanged;
        #region checkBoxUseAuth.EnabledChanged
        checkBoxUseAuth.EnabledChanged += (sender, e) =>
        {
            UpdateAuthControls();
        };
        #endregion checkBoxUseAuth.EnabledChanged
        // 
        // checkBoxUseProxy
        // 
        resources.ApplyResources(checkBoxUseProxy, "checkBoxUseProxy");
        checkBoxUseProxy.Name = "checkBoxUseProxy";
        checkBoxUseProxy.Properties.Caption = resources.GetString("checkBoxUseProxy.Properties.Caption");
        checkBoxUseProxy.StyleController = layoutControl;
        checkBoxUseProxy.CheckedChanged += CheckBoxUseProxyCheckedChanged;
        // 
        // textBoxPort
        // 
        resources.ApplyResources(textBoxPort, "textBoxPort");
        textBoxPort.Name = "textBoxPort";
        textBoxPort.StyleController = layoutControl;
        textBoxPort.Validated += TextBoxPortValidated;
        // 
        // layoutControlGroup1
        // 
        resources.ApplyResources(layoutControlGroup1, "layoutControlGroup1");
        layoutControlGroup1.GroupBordersVisible = false;
        layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] {
            layoutControlGroup2,
            layoutControlGroup3,
            layoutControlGroup4});
        layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
        layoutControlGroup1.Name = "layoutControlGroup1";
        layoutControlGroup1.Size = new System.Drawing.Size(367, 361);
        layoutControlGroup1.TextVisible = false;
        // 
        // layoutControlGroup2
        // 
        resources.ApplyResources(layoutControlGroup2, "layoutControlGroup2");
        layoutControlGroup2.Items.AddRange(new BaseLayoutItem[] {
            layoutControlItem1,
            layoutControlItem8});
        layoutControlGroup2.Location = new System.Drawing.Point(0, 250);
        layoutControlGroup2.Name = "groupBoxAutomaticUpdatesitem";
        layoutControlGroup2.Size = new System.Drawing.Size(347, 91);
        // 
        // layoutControlItem1
        // 
        layoutControlItem1.Control = checkBoxCheckUpdatesOnStart;
        resources.ApplyResources(layoutControlItem1, "layoutControlItem1");
        layoutControlItem1.Location = new System.Drawing.Point(0, 0);
        layoutControlItem1.Name = "checkBoxCheckUpdatesOnStartitem";
        layoutControlItem1.Size = new System.Drawing.Size(323, 23);
        layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem1.TextVisible = false;
        // 
        // layoutControlItem8
        // 
        layoutControlItem8.Control = checkEditUpdateToBeta;
        resources.ApplyResources(layoutControlItem8, "layoutControlItem8");
        layoutControlItem8.Location = new System.Drawing.Point(0, 23);
        layoutControlItem8.Name = "layoutControlItem8";
        layoutControlItem8.Size = new System.Drawing.Size(323, 26);
        layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem8.TextVisible = false;
        // 
        // layoutControlGroup3
        // 
        resources.ApplyResources(layoutControlGroup3, "layoutControlGroup3");
        layoutControlGroup3.Items.AddRange(new BaseLayoutItem[] {
            layoutControlItem2,
            layoutControlItem3,
            layoutControlItem4});
        layoutControlGroup3.Location = new System.Drawing.Point(0, 105);
        layoutControlGroup3.Name = "groupBoxAuthitem";
        layoutControlGroup3.Size = new System.Drawing.Size(347, 145);
        // 
        // layoutControlItem2
        // 
        layoutControlItem2.Control = textBoxUserName;
        resources.ApplyResources(layoutControlItem2, "layoutControlItem2");
        layoutControlItem2.Location = new System.Drawing.Point(0, 23);
        layoutControlItem2.Name = "textBoxUserNameitem";
        layoutControlItem2.Size = new System.Drawing.Size(323, 40);
        layoutControlItem2.TextLocation = DevExpress.Utils.Locations.Left;
        layoutControlItem2.TextSize = new System.Drawing.Size(66, 13);
        // 
        // layoutControlItem3
        // 
        layoutControlItem3.Control = textBoxPassword;
        resources.ApplyResources(layoutControlItem3, "layoutControlItem3");
        layoutControlItem3.Location = new System.Drawing.Point(0, 63);
        layoutControlItem3.Name = "textBoxPassworditem";
        layoutControlItem3.Size = new System.Drawing.Size(323, 40);
        layoutControlItem3.TextLocation = DevExpress.Utils.Locations.Left;
        layoutControlItem3.TextSize = new System.Drawing.Size(66, 13);
        // 
        // layoutControlItem4
        // 
        layoutControlItem4.Control = checkBoxUseAuth;
        resources.ApplyResources(layoutControlItem4, "layoutControlItem4");
        layoutControlItem4.Location = new System.Drawing.Point(0, 0);
        layoutControlItem4.Name = "checkBoxUseAuthitem";
        layoutControlItem4.Size = new System.Drawing.Size(323, 23);
        layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem4.TextVisible = false;
        // 
        // layoutControlGroup4
        // 
        resources.ApplyResources(layoutControlGroup4, "layoutControlGroup4");
        layoutControlGroup4.Items.AddRange(new BaseLayoutItem[] {
            layoutControlItem5,
            layoutControlItem7,
            layoutControlItem6});
        layoutControlGroup4.Location = new System.Drawing.Point(0, 0);
        layoutControlGroup4.Name = "groupBoxProxyitem";
        layoutControlGroup4.Size = new System.Drawing.Size(347, 105);
        // 
        // layoutControlItem5
        // 
        layoutControlItem5.Control = textBoxProxyServer;
        resources.ApplyResources(layoutControlItem5, "layoutControlItem5");
        layoutControlItem5.Location = new System.Drawing.Point(0, 23);
        layoutControlItem5.Name = "textBoxProxyServeritem";
        layoutControlItem5.Size = new System.Drawing.Size(216, 40);
        layoutControlItem5.TextLocation = DevExpress.Utils.Locations.Left;
        layoutControlItem5.TextSize = new System.Drawing.Size(66, 13);
        // 
        // layoutControlItem7
        // 
        layoutControlItem7.Control = checkBoxUseProxy;
        resources.ApplyResources(layoutControlItem7, "layoutControlItem7");
        layoutControlItem7.Location = new System.Drawing.Point(0, 0);
        layoutControlItem7.Name = "checkBoxUseProxyitem";
        layoutControlItem7.Size = new System.Drawing.Size(323, 23);
        layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem7.TextVisible = false;
        // 
        // layoutControlItem6
        // 
        layoutControlItem6.Control = textBoxPort;
        resources.ApplyResources(layoutControlItem6, "layoutControlItem6");
        layoutControlItem6.Location = new System.Drawing.Point(216, 23);
        layoutControlItem6.Name = "textBoxPortitem";
        layoutControlItem6.Size = new System.Drawing.Size(107, 40);
        layoutControlItem6.TextLocation = DevExpress.Utils.Locations.Left;
        layoutControlItem6.TextSize = new System.Drawing.Size(66, 13);
        // 
        // errorProvider
        // 
        errorProvider.ContainerControl = this;
        // 
        // NetworkSettingsEditor
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(layoutControl);
        Name = "NetworkSettingsEditor";
        ((ISupportInitialize)(textBoxProxyServer.Properties)).EndInit();
        ((ISupportInitialize)(layoutControl)).EndInit();
        layoutControl.ResumeLayout(false);
        ((ISupportInitialize)(checkEditUpdateToBeta.Properties)).EndInit();
        ((ISupportInitialize)(checkBoxCheckUpdatesOnStart.Properties)).EndInit();
        ((ISupportInitialize)(textBoxUserName.Properties)).EndInit();
        ((ISupportInitialize)(textBoxPassword.Properties)).EndInit();
        ((ISupportInitialize)(checkBoxUseAuth.Properties)).EndInit();
        ((ISupportInitialize)(checkBoxUseProxy.Properties)).EndInit();
        ((ISupportInitialize)(textBoxPort.Properties)).EndInit();
        ((ISupportInitialize)(layoutControlGroup1)).EndInit();
        ((ISupportInitialize)(layoutControlGroup2)).EndInit();
        ((ISupportInitialize)(layoutControlItem1)).EndInit();
        ((ISupportInitialize)(layoutControlItem8)).EndInit();
        ((ISupportInitialize)(layoutControlGroup3)).EndInit();
        ((ISupportInitialize)(layoutControlItem2)).EndInit();
        ((ISupportInitialize)(layoutControlItem3)).EndInit();
        ((ISupportInitialize)(layoutControlItem4)).EndInit();
        ((ISupportInitialize)(layoutControlGroup4)).EndInit();
        ((ISupportInitialize)(layoutControlItem5)).EndInit();
        ((ISupportInitialize)(layoutControlItem7)).EndInit();
        ((ISupportInitialize)(layoutControlItem6)).EndInit();
        ((ISupportInitialize)(errorProvider)).EndInit();
        ResumeLayout(false);
    }

    #endregion
}
