/*
 * Shows the proxy, login and update options and writes every change straight into the shared
 * NetworkSettings object of the current ServiceContext. The constructor loads the stored values
 * into the editors, and each editor then saves its own field: check boxes when their
 * CheckedChanged event fires, text boxes when their Validated event fires. The proxy check box
 * enables or disables the auth check box, and that in turn enables or disables the user name and
 * password boxes. The password is encrypted on save and decrypted on load with the same key, and
 * the port box shows an error through the ErrorProvider until it holds a valid port number.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Localization.Internal;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Converter;
using PriraTor.Configuration.AppSettings;
using PriraTor.Localization;
using PriraTor.Localization.Resources;
using PriraTor.Utils;

#endregion

namespace PriraTor.DomainControls.SettingsEditors
{
  /// <summary>
  /// Every handler reads ServiceContext.Current anew, so each edit goes to whatever settings object
  /// is current when the event fires, not one captured at construction.
  /// </summary>
  public class NetworkSettingsEditor : XtraUserControl
  {
    #region Fields

    /// <summary>
    /// Key given to both Security.Decrypt and Security.Encrypt, so a stored password reads back
    /// only while both calls use this same value.
    /// </summary>
    private const string SEED = "NETWORK_SETTINGS_SEED_PLACEHOLDER";

    private System.ComponentModel.IContainer components;
    private DevExpress.XtraEditors.TextEdit textBoxProxyServer;
    private DevExpress.XtraEditors.TextEdit textBoxPort;
    private DevExpress.XtraEditors.TextEdit textBoxPassword;
    private DevExpress.XtraEditors.TextEdit textBoxUserName;
    private DevExpress.XtraEditors.CheckEdit checkBoxUseProxy;
    private DevExpress.XtraEditors.CheckEdit checkBoxUseAuth;
    /// <summary>
    /// Shows the port validation message beside textBoxPort; ValidateProxyPort sets it, and
    /// UpdateProxyEditors clears it when the proxy is off.
    /// </summary>
    private System.Windows.Forms.ErrorProvider errorProvider1;
    private DevExpress.XtraEditors.CheckEdit checkBoxCheckUpdatesOnStart;
    private DevExpress.XtraLayout.Converter.LayoutConverter layoutConverter1;
    private DevExpress.XtraLayout.LayoutControl layoutControl1;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
    private DevExpress.XtraLayout.LayoutControlGroup groupBoxAutomaticUpdatesitem;
    private DevExpress.XtraLayout.LayoutControlItem checkBoxCheckUpdatesOnStartitem;
    private DevExpress.XtraLayout.LayoutControlGroup groupBoxAuthitem;
    private DevExpress.XtraLayout.LayoutControlItem textBoxUserNameitem;
    private DevExpress.XtraLayout.LayoutControlItem textBoxPassworditem;
    private DevExpress.XtraLayout.LayoutControlItem checkBoxUseAuthitem;
    private DevExpress.XtraLayout.LayoutControlGroup groupBoxProxyitem;
    private DevExpress.XtraLayout.LayoutControlItem textBoxProxyServeritem;
    private DevExpress.XtraLayout.LayoutControlItem checkBoxUseProxyitem;
    private DevExpress.XtraLayout.LayoutControlItem textBoxPortitem;
    private DevExpress.XtraEditors.CheckEdit checkEditUpdateToBeta;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;

    #endregion Fields

    #region Constructor

    public NetworkSettingsEditor()
    {
      // The handlers are wired up in here, so the assignments below already fire them and write
      // the loaded values back into the settings.
      InitializeComponent();

      // With no ServiceContext, nothing is loaded and every editor keeps its designer default.
      NetworkSettings settings =
        ServiceContext.Current != null
          ? ServiceContext.Current.SettingsService.GeneralSettings.NetworkSettings
          : null;
      if (settings != null)
      {
        checkBoxUseAuth.Checked = settings.UseAuth;
        // When this changes the box's state, its handler runs UpdateProxyEditors while the port
        // box still holds its designer text, so a port error set then lasts until the explicit
        // call below validates again.
        checkBoxUseProxy.Checked = settings.UseProxy;
        checkEditUpdateToBeta.Checked = settings.UpdateToBeta;
        // Setting Text raises no Validated event, so the text boxes are only filled here; during
        // loading, only check-box changes are written back to the settings.
        textBoxProxyServer.Text = settings.ProxyName;
        // A stored port of zero or less leaves the port box blank.
        if (settings.ProxyPort > 0)
          textBoxPort.Text = settings.ProxyPort.ToString();

        string pass = "";
        // If decryption throws, the password box stays empty, and the stored value remains until
        // the password box is validated again.
        try
        {
          pass = Security.Decrypt(settings.Password, SEED);
        }
        catch
        {
        }
        textBoxPassword.Text = pass;
        textBoxUserName.Text = settings.UserName;
        // CheckUpdatesOnStartup and UpdateToBeta write themselves back through their own
        // CheckedChanged handlers when their state changes, and neither affects any other editor.
        checkBoxCheckUpdatesOnStart.Checked = settings.CheckUpdatesOnStartup;

        // Called explicitly because CheckedChanged fires only on a real change, so unchecked
        // stored flags would run no handler. Auth comes first because UpdateProxyEditors may
        // change checkBoxUseAuth.Enabled, and that re-runs UpdateAuthEditors through
        // EnabledChanged.
        UpdateAuthEditors();
        // Coming after the port text is set, this validates the stored port when the proxy is on,
        // writing a valid port back to ProxyPort unchanged, and clears the error when the proxy is
        // off.
        UpdateProxyEditors();
      }
    }

    #endregion Constructor

    #region Overrided methods

    protected override void Dispose(bool disposing)
    {
      // components owns errorProvider1 and layoutConverter1, so disposing it releases both.
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }

      base.Dispose(disposing);
    }

    #endregion Overrided methods

    #region Visual Control Helpers

    /// <summary>
    /// Texts, captions and sizes come from the resource file by the keys passed to ApplyResources;
    /// the three layout groups stack proxy at y 0, auth at y 106 and updates at y 252, inside a
    /// root group of 289 by 361.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkSettingsEditor));
      this.textBoxProxyServer = new DevExpress.XtraEditors.TextEdit();
      this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
      this.checkBoxCheckUpdatesOnStart = new DevExpress.XtraEditors.CheckEdit();
      this.textBoxUserName = new DevExpress.XtraEditors.TextEdit();
      this.textBoxPassword = new DevExpress.XtraEditors.TextEdit();
      this.checkBoxUseAuth = new DevExpress.XtraEditors.CheckEdit();
      this.checkBoxUseProxy = new DevExpress.XtraEditors.CheckEdit();
      this.textBoxPort = new DevExpress.XtraEditors.TextEdit();
      this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
      this.groupBoxAutomaticUpdatesitem = new DevExpress.XtraLayout.LayoutControlGroup();
      this.checkBoxCheckUpdatesOnStartitem = new DevExpress.XtraLayout.LayoutControlItem();
      this.groupBoxAuthitem = new DevExpress.XtraLayout.LayoutControlGroup();
      this.textBoxUserNameitem = new DevExpress.XtraLayout.LayoutControlItem();
      this.textBoxPassworditem = new DevExpress.XtraLayout.LayoutControlItem();
      this.checkBoxUseAuthitem = new DevExpress.XtraLayout.LayoutControlItem();
      this.groupBoxProxyitem = new DevExpress.XtraLayout.LayoutControlGroup();
      this.textBoxProxyServeritem = new DevExpress.XtraLayout.LayoutControlItem();
      this.checkBoxUseProxyitem = new DevExpress.XtraLayout.LayoutControlItem();
      this.textBoxPortitem = new DevExpress.XtraLayout.LayoutControlItem();
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      this.layoutConverter1 = new DevExpress.XtraLayout.Converter.LayoutConverter(this.components);
      this.checkEditUpdateToBeta = new DevExpress.XtraEditors.CheckEdit();
      this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxProxyServer.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
      this.layoutControl1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxCheckUpdatesOnStart.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxUserName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxPassword.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxUseAuth.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxUseProxy.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxPort.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.groupBoxAutomaticUpdatesitem)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxCheckUpdatesOnStartitem)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.groupBoxAuthitem)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxUserNameitem)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxPassworditem)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxUseAuthitem)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.groupBoxProxyitem)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxProxyServeritem)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxUseProxyitem)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxPortitem)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkEditUpdateToBeta.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
      this.SuspendLayout();
      // 
      // textBoxProxyServer
      // 
      resources.ApplyResources(this.textBoxProxyServer, "textBoxProxyServer");
      this.textBoxProxyServer.Name = "textBoxProxyServer";
      this.textBoxProxyServer.StyleController = this.layoutControl1;
      this.textBoxProxyServer.Validated += new System.EventHandler(this.textBoxProxyServer_Validated);
      // 
      // layoutControl1
      // 
      this.layoutControl1.Controls.Add(this.checkEditUpdateToBeta);
      this.layoutControl1.Controls.Add(this.checkBoxCheckUpdatesOnStart);
      this.layoutControl1.Controls.Add(this.textBoxUserName);
      this.layoutControl1.Controls.Add(this.textBoxPassword);
      this.layoutControl1.Controls.Add(this.checkBoxUseAuth);
      this.layoutControl1.Controls.Add(this.textBoxProxyServer);
      this.layoutControl1.Controls.Add(this.checkBoxUseProxy);
      this.layoutControl1.Controls.Add(this.textBoxPort);
      resources.ApplyResources(this.layoutControl1, "NetworkSettingsEditorConvertedLayout");
      this.layoutControl1.Name = "NetworkSettingsEditorConvertedLayout";
      this.layoutControl1.Root = this.layoutControlGroup1;
      // 
      // checkBoxCheckUpdatesOnStart
      // 
      resources.ApplyResources(this.checkBoxCheckUpdatesOnStart, "checkBoxCheckUpdatesOnStart");
      this.checkBoxCheckUpdatesOnStart.Name = "checkBoxCheckUpdatesOnStart";
      this.checkBoxCheckUpdatesOnStart.Properties.Caption = resources.GetString("checkBoxCheckUpdatesOnStart.Properties.Caption");
      this.checkBoxCheckUpdatesOnStart.StyleController = this.layoutControl1;
      this.checkBoxCheckUpdatesOnStart.CheckedChanged += new System.EventHandler((object sender, System.EventArgs eventArgs) =>
      {
        NetworkSettings settings = ServiceContext.Current.SettingsService.
                GeneralSettings.NetworkSettings;
        settings.CheckUpdatesOnStartup = checkBoxCheckUpdatesOnStart.Checked;
      });
      // 
      // textBoxUserName
      // 
      resources.ApplyResources(this.textBoxUserName, "textBoxUserName");
      this.textBoxUserName.Name = "textBoxUserName";
      this.textBoxUserName.StyleController = this.layoutControl1;
      this.textBoxUserName.Validated += new System.EventHandler(this.textBoxUserName_Validated);
      // 
      // textBoxPassword
      // 
      resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
      this.textBoxPassword.Name = "textBoxPassword";
      this.textBoxPassword.Properties.PasswordChar = '*';
      this.textBoxPassword.StyleController = this.layoutControl1;
      this.textBoxPassword.Validated += new System.EventHandler((object sender, EventArgs eventArgs) =>
      {
        string pass = Security.Encrypt(textBoxPassword.Text, SEED);
        ServiceContext.Current.SettingsService.GeneralSettings.
                NetworkSettings.Password = pass;
      });
      // 
      // checkBoxUseAuth
      // 
      resources.ApplyResources(this.checkBoxUseAuth, "checkBoxUseAuth");
      this.checkBoxUseAuth.Name = "checkBoxUseAuth";
      this.checkBoxUseAuth.Properties.Caption = resources.GetString("checkBoxUseAuth.Properties.Caption");
      this.checkBoxUseAuth.StyleController = this.layoutControl1;
      this.checkBoxUseAuth.CheckedChanged += new System.EventHandler((object sender, System.EventArgs eventArgs) =>
      {
        UpdateAuthEditors();
      });
      this.checkBoxUseAuth.EnabledChanged += new System.EventHandler(this.checkBoxUseAuth_EnabledChanged);
      // 
      // checkBoxUseProxy
      // 
      resources.ApplyResources(this.checkBoxUseProxy, "checkBoxUseProxy");
      this.checkBoxUseProxy.Name = "checkBoxUseProxy";
      this.checkBoxUseProxy.Properties.Caption = resources.GetString("checkBoxUseProxy.Properties.Caption");
      this.checkBoxUseProxy.StyleController = this.layoutControl1;
      this.checkBoxUseProxy.CheckedChanged += new System.EventHandler((object sender, System.EventArgs eventArgs) =>
      {
        UpdateProxyEditors();
      });
      // 
      // textBoxPort
      // 
      resources.ApplyResources(this.textBoxPort, "textBoxPort");
      this.textBoxPort.Name = "textBoxPort";
      this.textBoxPort.StyleController = this.layoutControl1;
      this.textBoxPort.Validated += new System.EventHandler((object sender, System.EventArgs eventArgs) =>
      {
        ValidateProxyPort();
      });
      // 
      // layoutControlGroup1
      // 
      resources.ApplyResources(this.layoutControlGroup1, "layoutControlGroup1");
      this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      this.layoutControlGroup1.GroupBordersVisible = false;
      this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.groupBoxAutomaticUpdatesitem,
            this.groupBoxAuthitem,
            this.groupBoxProxyitem});
      this.layoutControlGroup1.Location = new System.Drawing.Point(0, -19);
      this.layoutControlGroup1.Name = "layoutControlGroup1";
      this.layoutControlGroup1.Size = new System.Drawing.Size(289, 361);
      this.layoutControlGroup1.TextVisible = false;
      // 
      // groupBoxAutomaticUpdatesitem
      // 
      resources.ApplyResources(this.groupBoxAutomaticUpdatesitem, "layoutControlGroup2");
      this.groupBoxAutomaticUpdatesitem.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.checkBoxCheckUpdatesOnStartitem,
            this.layoutControlItem8});
      this.groupBoxAutomaticUpdatesitem.Location = new System.Drawing.Point(0, 252);
      this.groupBoxAutomaticUpdatesitem.Name = "groupBoxAutomaticUpdatesitem";
      this.groupBoxAutomaticUpdatesitem.Size = new System.Drawing.Size(269, 89);
      // 
      // checkBoxCheckUpdatesOnStartitem
      // 
      this.checkBoxCheckUpdatesOnStartitem.Control = this.checkBoxCheckUpdatesOnStart;
      resources.ApplyResources(this.checkBoxCheckUpdatesOnStartitem, "layoutControlItem1");
      this.checkBoxCheckUpdatesOnStartitem.Location = new System.Drawing.Point(0, 0);
      this.checkBoxCheckUpdatesOnStartitem.Name = "checkBoxCheckUpdatesOnStartitem";
      this.checkBoxCheckUpdatesOnStartitem.Size = new System.Drawing.Size(245, 23);
      this.checkBoxCheckUpdatesOnStartitem.TextSize = new System.Drawing.Size(0, 0);
      this.checkBoxCheckUpdatesOnStartitem.TextToControlDistance = 0;
      this.checkBoxCheckUpdatesOnStartitem.TextVisible = false;
      // 
      // groupBoxAuthitem
      // 
      resources.ApplyResources(this.groupBoxAuthitem, "layoutControlGroup3");
      this.groupBoxAuthitem.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.textBoxUserNameitem,
            this.textBoxPassworditem,
            this.checkBoxUseAuthitem});
      this.groupBoxAuthitem.Location = new System.Drawing.Point(0, 106);
      this.groupBoxAuthitem.Name = "groupBoxAuthitem";
      this.groupBoxAuthitem.Size = new System.Drawing.Size(269, 146);
      // 
      // textBoxUserNameitem
      // 
      this.textBoxUserNameitem.Control = this.textBoxUserName;
      resources.ApplyResources(this.textBoxUserNameitem, "layoutControlItem2");
      this.textBoxUserNameitem.Location = new System.Drawing.Point(0, 23);
      this.textBoxUserNameitem.Name = "textBoxUserNameitem";
      this.textBoxUserNameitem.Size = new System.Drawing.Size(245, 40);
      this.textBoxUserNameitem.TextLocation = DevExpress.Utils.Locations.Left;
      this.textBoxUserNameitem.TextSize = new System.Drawing.Size(66, 13);
      // 
      // textBoxPassworditem
      // 
      this.textBoxPassworditem.Control = this.textBoxPassword;
      resources.ApplyResources(this.textBoxPassworditem, "layoutControlItem3");
      this.textBoxPassworditem.Location = new System.Drawing.Point(0, 63);
      this.textBoxPassworditem.Name = "textBoxPassworditem";
      this.textBoxPassworditem.Size = new System.Drawing.Size(245, 40);
      this.textBoxPassworditem.TextLocation = DevExpress.Utils.Locations.Left;
      this.textBoxPassworditem.TextSize = new System.Drawing.Size(66, 13);
      // 
      // checkBoxUseAuthitem
      // 
      this.checkBoxUseAuthitem.Control = this.checkBoxUseAuth;
      resources.ApplyResources(this.checkBoxUseAuthitem, "layoutControlItem4");
      this.checkBoxUseAuthitem.Location = new System.Drawing.Point(0, 0);
      this.checkBoxUseAuthitem.Name = "checkBoxUseAuthitem";
      this.checkBoxUseAuthitem.Size = new System.Drawing.Size(245, 23);
      this.checkBoxUseAuthitem.TextSize = new System.Drawing.Size(0, 0);
      this.checkBoxUseAuthitem.TextToControlDistance = 0;
      this.checkBoxUseAuthitem.TextVisible = false;
      // 
      // groupBoxProxyitem
      // 
      resources.ApplyResources(this.groupBoxProxyitem, "layoutControlGroup4");
      this.groupBoxProxyitem.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.textBoxProxyServeritem,
            this.checkBoxUseProxyitem,
            this.textBoxPortitem});
      this.groupBoxProxyitem.Location = new System.Drawing.Point(0, 0);
      this.groupBoxProxyitem.Name = "groupBoxProxyitem";
      this.groupBoxProxyitem.Size = new System.Drawing.Size(269, 106);
      // 
      // textBoxProxyServeritem
      // 
      this.textBoxProxyServeritem.Control = this.textBoxProxyServer;
      resources.ApplyResources(this.textBoxProxyServeritem, "layoutControlItem5");
      this.textBoxProxyServeritem.Location = new System.Drawing.Point(0, 23);
      this.textBoxProxyServeritem.Name = "textBoxProxyServeritem";
      this.textBoxProxyServeritem.Size = new System.Drawing.Size(164, 40);
      this.textBoxProxyServeritem.TextLocation = DevExpress.Utils.Locations.Left;
      this.textBoxProxyServeritem.TextSize = new System.Drawing.Size(66, 13);
      // 
      // checkBoxUseProxyitem
      // 
      this.checkBoxUseProxyitem.Control = this.checkBoxUseProxy;
      resources.ApplyResources(this.checkBoxUseProxyitem, "layoutControlItem7");
      this.checkBoxUseProxyitem.Location = new System.Drawing.Point(0, 0);
      this.checkBoxUseProxyitem.Name = "checkBoxUseProxyitem";
      this.checkBoxUseProxyitem.Size = new System.Drawing.Size(245, 23);
      this.checkBoxUseProxyitem.TextSize = new System.Drawing.Size(0, 0);
      this.checkBoxUseProxyitem.TextToControlDistance = 0;
      this.checkBoxUseProxyitem.TextVisible = false;
      // 
      // textBoxPortitem
      // 
      this.textBoxPortitem.Control = this.textBoxPort;
      resources.ApplyResources(this.textBoxPortitem, "layoutControlItem6");
      this.textBoxPortitem.Location = new System.Drawing.Point(164, 23);
      this.textBoxPortitem.Name = "textBoxPortitem";
      this.textBoxPortitem.Size = new System.Drawing.Size(81, 40);
      this.textBoxPortitem.TextLocation = DevExpress.Utils.Locations.Left;
      this.textBoxPortitem.TextSize = new System.Drawing.Size(66, 13);
      // 
      // errorProvider1
      // 
      this.errorProvider1.ContainerControl = this;
      // 
      // checkEditUpdateToBeta
      // 
      resources.ApplyResources(this.checkEditUpdateToBeta, "checkEditUpdateToBeta");
      this.checkEditUpdateToBeta.Name = "checkEditUpdateToBeta";
      this.checkEditUpdateToBeta.Properties.Caption = resources.GetString("checkEdit1.Properties.Caption");
      this.checkEditUpdateToBeta.StyleController = this.layoutControl1;
      this.checkEditUpdateToBeta.CheckedChanged += new System.EventHandler((object sender, System.EventArgs eventArgs) =>
      {
        NetworkSettings settings = ServiceContext.Current.SettingsService.
                GeneralSettings.NetworkSettings;
        settings.UpdateToBeta = checkEditUpdateToBeta.Checked;
      });
      // 
      // layoutControlItem8
      // 
      this.layoutControlItem8.Control = this.checkEditUpdateToBeta;
      resources.ApplyResources(this.layoutControlItem8, "layoutControlItem8");
      this.layoutControlItem8.Location = new System.Drawing.Point(0, 23);
      this.layoutControlItem8.Name = "layoutControlItem8";
      this.layoutControlItem8.Size = new System.Drawing.Size(245, 23);
      this.layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
      this.layoutControlItem8.TextToControlDistance = 0;
      this.layoutControlItem8.TextVisible = false;
      // 
      // NetworkSettingsEditor
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.layoutControl1);
      this.Name = "NetworkSettingsEditor";
      ((System.ComponentModel.ISupportInitialize)(this.textBoxProxyServer.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
      this.layoutControl1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxCheckUpdatesOnStart.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxUserName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxPassword.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxUseAuth.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxUseProxy.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxPort.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.groupBoxAutomaticUpdatesitem)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxCheckUpdatesOnStartitem)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.groupBoxAuthitem)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxUserNameitem)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxPassworditem)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxUseAuthitem)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.groupBoxProxyitem)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxProxyServeritem)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxUseProxyitem)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxPortitem)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkEditUpdateToBeta.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    #region Eventhandlers
    /// <summary>
    /// Keeps the login boxes in step when UpdateProxyEditors enables or disables the auth check
    /// box.
    /// </summary>
    private void checkBoxUseAuth_EnabledChanged(object sender, EventArgs e)
    {
      UpdateAuthEditors();
    }

    /// <summary>
    /// Stores the text exactly as typed, so an empty box stores an empty proxy name; Validated
    /// fires only when focus leaves the box and validation succeeds.
    /// </summary>
    private void textBoxProxyServer_Validated(object sender, EventArgs e)
    {
      NetworkSettings settings = ServiceContext.Current.SettingsService.
              GeneralSettings.NetworkSettings;
      settings.ProxyName = textBoxProxyServer.Text;
    }


    private void textBoxUserName_Validated(object sender, EventArgs e)
    {
      NetworkSettings settings = ServiceContext.Current.SettingsService.
              GeneralSettings.NetworkSettings;
      // As with the proxy name, the raw text, empty included, goes straight into the settings.
      settings.UserName = textBoxUserName.Text;
    }

    #endregion Eventhandlers

    #region Private methods

    /// <summary>
    /// The login boxes are enabled only when the auth box is both checked and enabled, so turning
    /// the proxy off greys them out while UseAuth keeps its checked value.
    /// </summary>
    private void UpdateAuthEditors()
    {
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
      // Runs from the constructor, from CheckedChanged and from EnabledChanged, so UseAuth is
      // rewritten each time, even when only the enabled state changed.
      ServiceContext.Current.SettingsService.GeneralSettings.NetworkSettings.UseAuth = checkBoxUseAuth.Checked;
    }

    private void UpdateProxyEditors()
    {
      if (checkBoxUseProxy.Checked)
      {
        textBoxProxyServer.Enabled = true;
        textBoxPort.Enabled = true;
        // Changing Enabled fires checkBoxUseAuth's EnabledChanged, which re-runs UpdateAuthEditors
        // so the login boxes follow; if the box was already enabled, no event fires.
        checkBoxUseAuth.Enabled = true;
        // Runs validation at once, so an empty port box is flagged as soon as the proxy is
        // switched on.
        ValidateProxyPort();
      }
      else
      {
        textBoxProxyServer.Enabled = false;
        textBoxPort.Enabled = false;
        // The same chain in reverse: the auth box turns disabled, and EnabledChanged disables the
        // login boxes.
        checkBoxUseAuth.Enabled = false;
        // Clears any port error so that a disabled field shows no warning.
        errorProvider1.SetError(textBoxPort, String.Empty);
      }
      // Written after the editors change state, so UseProxy is stored even while the port is
      // invalid.
      ServiceContext.Current.SettingsService.GeneralSettings.NetworkSettings.UseProxy = checkBoxUseProxy.Checked;
    }

    /// <summary>
    /// For example, "abc" or "-5" sets the error and leaves ProxyPort unchanged, while "8080"
    /// clears the error and stores 8080. Text outside the int range fails TryParse and is treated
    /// as not a number.
    /// </summary>
    private void ValidateProxyPort()
    {
      int port;
      if (!int.TryParse(textBoxPort.Text, out port))
      {
        errorProvider1.SetError(textBoxPort, GUIStrings.ValidationNumberError);
        return;
      }

      // IPEndPoint.MaxPort is 65535, so only 1 to 65535 pass; "0" and "65536" both parse but set
      // the error.
      if (port <= 0 || port > System.Net.IPEndPoint.MaxPort)
      {
        errorProvider1.SetError(textBoxPort, GUIStrings.ValidationNumberError);
        return;
      }

      errorProvider1.SetError(textBoxPort, String.Empty);
      // Only a valid port reaches the settings, so after an invalid entry the previous ProxyPort
      // stays stored, and the constructor loads that value next time.
      ServiceContext.Current.SettingsService.GeneralSettings.NetworkSettings.ProxyPort = port;
    }
    #endregion Private methods
  }
}
