/*
 * A modal setup dialog that collects an account type, an access token and a list of accounts to
 * import. The token comes either from typing it or from the Start authorization flow, which writes
 * it into the token box and then loads accounts. Loading runs a REST request off the UI thread and
 * binds the result to the grid, where the user ticks accounts for import. The Ok and Cancel
 * buttons close the dialog with their DialogResult, and a caller reads Live, Bearer and View
 * afterwards.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using OandaRestApi;
using OandaRestApi.Service;
using Oanda.View;
using PriraTor.Plugin.Import;

#endregion

namespace Oanda
{
	public class SetupFormOAuth : DevExpress.XtraEditors.XtraForm
	{
		private readonly ImportContext _Context;
		/// <summary>
		/// Built once for the V1 API type; the live or demo choice is passed on each
		/// StartAuthentication call instead.
		/// </summary>
		private readonly Authenticator _Authenticator;
		/// <summary>
		/// Must be captured on the UI thread, because the load continuations run on it to touch
		/// controls. The form therefore has to be constructed on that thread.
		/// </summary>
		private readonly TaskScheduler _UIScheduler = TaskScheduler.FromCurrentSynchronizationContext();

		public SetupFormOAuth(ImportContext context)
		{
			_Context = context;
			_Authenticator = new Authenticator(context, ApiType.V1);

			// Must run before the combo items are added and the buttons are disabled, because it
			// creates those controls.
			InitializeComponent();

			// The order matters: the Live setter maps true to index 0 and false to index 1.
			comboBoxEditAccountType.Properties.Items.Add(SR.AT_Live);
			comboBoxEditAccountType.Properties.Items.Add(SR.AT_Demo);

			// OK stays disabled until an account list has been bound.
			simpleButtonOk.Enabled = false;

			// The form's title-bar help button and the Help button both end in ShowHelp.
			HelpRequested += SetupForm_HelpRequested;

			// Load Accounts stays disabled until the token box has text; the TextChanged handler
			// keeps it in step.
			simpleButtonLoadAccount.Enabled = false;
			textEditToken.TextChanged += textEditToken_TextChanged;
		}

		private void textEditToken_TextChanged(object sender, EventArgs e)
		{
			// Whitespace-only text counts as non-empty, so it enables Load.
			if (string.IsNullOrEmpty(textEditToken.Text))
			{
				simpleButtonLoadAccount.Enabled = false;
			}
			else
			{
				simpleButtonLoadAccount.Enabled = true;
			}
		}

		public Boolean Live
		{
			// This is false while nothing is selected, so loading without a choice uses the demo
			// account type.
			get => (string)comboBoxEditAccountType.SelectedItem == SR.AT_Live;
			set => comboBoxEditAccountType.SelectedIndex = value ? 0 : 1;
		}

		public string Bearer
		{
			// Null when the editor holds no value; LoadAccounts passes it unchanged into the REST
			// configuration.
			get => (string)textEditToken.EditValue;
			set => textEditToken.EditValue = value;
		}

		public List<AccountView> View
		{
			// The grid edits the bound AccountView objects, so the returned list carries the
			// user's Import ticks.
			get => (List<AccountView>)accountViewBindingSource.DataSource;
			set
			{
				accountViewBindingSource.DataSource = value;
				// A null list leaves OK unchanged rather than disabling it.
				if (value != null)
				{
					simpleButtonOk.Enabled = true;
				}
			}
		}


		private void simpleButtonLoadAccount_Click(object sender, EventArgs e)
		{
			LoadAccounts();
		}

		private void LoadAccounts()
		{
			// The service captures Bearer and Live at click time; edits made while a load runs do
			// not affect it.
			var service = new RestService(new Configuration { Bearer = Bearer, Live = Live });
			labelControlFeedback.Text = string.Empty;
			// Disabled so a second request cannot start; whichever continuation runs re-enables
			// it.
			simpleButtonLoadAccount.Enabled = false;
			// Clears the grid first so accounts from an earlier token or account type are not
			// shown while loading.
			accountViewBindingSource.DataSource = null;
			// The request runs off the UI thread. Only the UI-scheduled continuations below touch
			// controls.
			Task<List<OandaRestApi.Model.Account>> getAccounts = Task.Factory.StartNew(() => service.GetAccountList());
			// On success, an account is pre-marked for import only when its currency equals the
			// journal's base currency. OK and Load are then enabled.
			getAccounts
				.ContinueWith(x => { accountViewBindingSource.DataSource = x.Result.Select(element => new AccountView(element) { Import = _Context.DatabaseService.GetBaseCurrency() == element.accountCurrency }).ToList(); simpleButtonOk.Enabled = true; simpleButtonLoadAccount.Enabled = true; }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);
			// On failure, only the first inner exception's message is shown.
			getAccounts
				.ContinueWith(t => { labelControlFeedback.Text = t.Exception?.InnerException?.Message; simpleButtonLoadAccount.Enabled = true; }, CancellationToken.None,
					TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);
		}

		private void simpleButtonHelp_Click(object sender, EventArgs e)
		{
			ShowHelp();
		}

		private void SetupForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			ShowHelp();
		}

		private void ShowHelp()
		{
			// Does nothing when the form was built with a null context.
			_Context?.FeedbackService.ShowHelp("Oanda Import");
		}

		private void simpleButtonStart_Click(object sender, EventArgs e)
		{
			labelControlFeedback.Text = string.Empty;
			// Authentication runs synchronously on the UI thread, so the outcome is ready when the
			// switch reads it.
			var authorization = _Authenticator.StartAuthentication(Live);
			switch (authorization.Result)
			{
				case AuthorizationResult.Success:
					// Bearer must be set before LoadAccounts, which reads it. Setting it also
					// raises TextChanged, which enables the Load button.
					Bearer = authorization.Bearer;
					LoadAccounts();
					break;
				case AuthorizationResult.BrowserClosed:
					labelControlFeedback.Text = SR.AuthorizationFailed;
					break;
				case AuthorizationResult.UserDenied:
					// Shows the error and its description joined by a colon with no space.
					labelControlFeedback.Text = string.Format("{0}:{1}", authorization.Error, authorization.ErrorDescription);
					break;
				default:
					labelControlFeedback.Text = SR.AuthorizationFailed;
					break;
			}

		}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	/// <summary>
	/// Creates the controls and lays them out between BeginInit and EndInit. The binding source
	/// starts with the AccountView type so the grid has a schema before any list is bound. Id, Name
	/// and Currency are read-only columns, and only Import can be edited.
	/// </summary>
	private void InitializeComponent()
	{
		panelControl1 = new DevExpress.XtraEditors.PanelControl();
		labelControl1 = new DevExpress.XtraEditors.LabelControl();
		panelControl2 = new DevExpress.XtraEditors.PanelControl();
		simpleButtonHelp = new DevExpress.XtraEditors.SimpleButton();
		labelControlFeedback = new DevExpress.XtraEditors.LabelControl();
		simpleButtonLoadAccount = new DevExpress.XtraEditors.SimpleButton();
		simpleButtonOk = new DevExpress.XtraEditors.SimpleButton();
		simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
		layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
		simpleButtonStart = new DevExpress.XtraEditors.SimpleButton();
		gridControl1 = new DevExpress.XtraGrid.GridControl();
		accountViewBindingSource = new BindingSource();
		gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
		colId = new DevExpress.XtraGrid.Columns.GridColumn();
		colName = new DevExpress.XtraGrid.Columns.GridColumn();
		colCurrency = new DevExpress.XtraGrid.Columns.GridColumn();
		colImport = new DevExpress.XtraGrid.Columns.GridColumn();
		comboBoxEditAccountType = new DevExpress.XtraEditors.ComboBoxEdit();
		textEditToken = new DevExpress.XtraEditors.TextEdit();
		layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
		layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
		layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
		layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
		layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
		((ISupportInitialize)(panelControl1)).BeginInit();
		panelControl1.SuspendLayout();
		((ISupportInitialize)(panelControl2)).BeginInit();
		panelControl2.SuspendLayout();
		((ISupportInitialize)(layoutControl1)).BeginInit();
		layoutControl1.SuspendLayout();
		((ISupportInitialize)(gridControl1)).BeginInit();
		((ISupportInitialize)(accountViewBindingSource)).BeginInit();
		((ISupportInitialize)(gridView1)).BeginInit();
		((ISupportInitialize)(comboBoxEditAccountType.Properties)).BeginInit();
		((ISupportInitialize)(textEditToken.Properties)).BeginInit();
		((ISupportInitialize)(layoutControlGroup1)).BeginInit();
		((ISupportInitialize)(layoutControlItem2)).BeginInit();
		((ISupportInitialize)(layoutControlItem1)).BeginInit();
		((ISupportInitialize)(layoutControlItem3)).BeginInit();
		((ISupportInitialize)(layoutControlItem5)).BeginInit();
		SuspendLayout();
		// 
		// panelControl1
		// 
		panelControl1.Controls.Add(labelControl1);
		panelControl1.Dock = DockStyle.Top;
		panelControl1.Location = new System.Drawing.Point(0, 0);
		panelControl1.Name = "panelControl1";
		panelControl1.Size = new System.Drawing.Size(874, 43);
		panelControl1.TabIndex = 1;
		// 
		// labelControl1
		// 
		labelControl1.Location = new System.Drawing.Point(12, 12);
		labelControl1.Name = "labelControl1";
		labelControl1.Size = new System.Drawing.Size(377, 13);
		labelControl1.TabIndex = 0;
		labelControl1.Text = "Select account type (Demo or Live) and click on the Start authorization button.";
		// 
		// panelControl2
		// 
		panelControl2.Controls.Add(simpleButtonHelp);
		panelControl2.Controls.Add(labelControlFeedback);
		panelControl2.Controls.Add(simpleButtonLoadAccount);
		panelControl2.Controls.Add(simpleButtonOk);
		panelControl2.Controls.Add(simpleButtonCancel);
		panelControl2.Dock = DockStyle.Bottom;
		panelControl2.Location = new System.Drawing.Point(0, 345);
		panelControl2.Name = "panelControl2";
		panelControl2.Size = new System.Drawing.Size(874, 33);
		panelControl2.TabIndex = 2;
		// 
		// simpleButtonHelp
		// 
		simpleButtonHelp.Location = new System.Drawing.Point(5, 5);
		simpleButtonHelp.Name = "simpleButtonHelp";
		simpleButtonHelp.Size = new System.Drawing.Size(75, 23);
		simpleButtonHelp.TabIndex = 4;
		simpleButtonHelp.Text = "Help";
		simpleButtonHelp.Click += simpleButtonHelp_Click;
		// 
		// labelControlFeedback
		// 
		labelControlFeedback.Location = new System.Drawing.Point(86, 10);
		labelControlFeedback.Name = "labelControlFeedback";
		labelControlFeedback.Size = new System.Drawing.Size(0, 13);
		labelControlFeedback.TabIndex = 3;
		// 
		// simpleButtonLoadAccount
		// 
		simpleButtonLoadAccount.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		simpleButtonLoadAccount.Location = new System.Drawing.Point(603, 6);
		simpleButtonLoadAccount.Name = "simpleButtonLoadAccount";
		simpleButtonLoadAccount.Size = new System.Drawing.Size(104, 23);
		simpleButtonLoadAccount.TabIndex = 2;
		simpleButtonLoadAccount.Text = "Load Accounts";
		simpleButtonLoadAccount.Click += simpleButtonLoadAccount_Click;
		// 
		// simpleButtonOk
		// 
		simpleButtonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		simpleButtonOk.DialogResult = DialogResult.OK;
		simpleButtonOk.Location = new System.Drawing.Point(713, 5);
		simpleButtonOk.Name = "simpleButtonOk";
		simpleButtonOk.Size = new System.Drawing.Size(75, 23);
		simpleButtonOk.TabIndex = 1;
		simpleButtonOk.Text = "Ok";
		// 
		// simpleButtonCancel
		// 
		simpleButtonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		simpleButtonCancel.DialogResult = DialogResult.Cancel;
		simpleButtonCancel.Location = new System.Drawing.Point(794, 5);
		simpleButtonCancel.Name = "simpleButtonCancel";
		simpleButtonCancel.Size = new System.Drawing.Size(75, 23);
		simpleButtonCancel.TabIndex = 0;
		simpleButtonCancel.Text = "Cancel";
		// 
		// layoutControl1
		// 
		layoutControl1.Controls.Add(simpleButtonStart);
		layoutControl1.Controls.Add(gridControl1);
		layoutControl1.Controls.Add(comboBoxEditAccountType);
		layoutControl1.Controls.Add(textEditToken);
		layoutControl1.Dock = DockStyle.Fill;
		layoutControl1.Location = new System.Drawing.Point(0, 43);
		layoutControl1.Name = "layoutControl1";
		layoutControl1.Root = layoutControlGroup1;
		layoutControl1.Size = new System.Drawing.Size(874, 302);
		layoutControl1.TabIndex = 3;
		layoutControl1.Text = "layoutControl1";
		// 
		// simpleButtonStart
		// 
		simpleButtonStart.Location = new System.Drawing.Point(12, 36);
		simpleButtonStart.Name = "simpleButtonStart";
		simpleButtonStart.Size = new System.Drawing.Size(850, 22);
		simpleButtonStart.StyleController = layoutControl1;
		simpleButtonStart.TabIndex = 9;
		simpleButtonStart.Text = "Start authorization";
		simpleButtonStart.Click += simpleButtonStart_Click;
		// 
		// gridControl1
		// 
		gridControl1.Cursor = Cursors.Default;
		gridControl1.DataSource = accountViewBindingSource;
		gridControl1.Location = new System.Drawing.Point(12, 86);
		gridControl1.MainView = gridView1;
		gridControl1.Name = "gridControl1";
		gridControl1.Size = new System.Drawing.Size(850, 204);
		gridControl1.TabIndex = 7;
		gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridView1 });
		// 
		// accountViewBindingSource
		// 
		accountViewBindingSource.DataSource = typeof(AccountView);
		// 
		// gridView1
		// 
		gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colId, colName, colCurrency, colImport });
		gridView1.GridControl = gridControl1;
		gridView1.Name = "gridView1";
		gridView1.OptionsMenu.EnableColumnMenu = false;
		gridView1.OptionsMenu.EnableFooterMenu = false;
		gridView1.OptionsMenu.EnableGroupPanelMenu = false;
		gridView1.OptionsView.ShowGroupPanel = false;
		// 
		// colId
		// 
		colId.Caption = "ID";
		colId.FieldName = "Id";
		colId.Name = "colId";
		colId.OptionsColumn.ReadOnly = true;
		colId.Visible = true;
		colId.VisibleIndex = 0;
		// 
		// colName
		// 
		colName.Caption = "Name";
		colName.FieldName = "Name";
		colName.Name = "colName";
		colName.OptionsColumn.ReadOnly = true;
		colName.Visible = true;
		colName.VisibleIndex = 1;
		// 
		// colCurrency
		// 
		colCurrency.Caption = "Currency";
		colCurrency.FieldName = "Currency";
		colCurrency.Name = "colCurrency";
		colCurrency.OptionsColumn.ReadOnly = true;
		colCurrency.Visible = true;
		colCurrency.VisibleIndex = 2;
		// 
		// colImport
		// 
		colImport.Caption = "Import";
		colImport.FieldName = "Import";
		colImport.Name = "colImport";
		colImport.Visible = true;
		colImport.VisibleIndex = 3;
		// 
		// comboBoxEditAccountType
		// 
		comboBoxEditAccountType.Location = new System.Drawing.Point(65, 12);
		comboBoxEditAccountType.Name = "comboBoxEditAccountType";
		comboBoxEditAccountType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
		comboBoxEditAccountType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
		comboBoxEditAccountType.Size = new System.Drawing.Size(797, 20);
		comboBoxEditAccountType.StyleController = layoutControl1;
		comboBoxEditAccountType.TabIndex = 6;
		// 
		// textEditToken
		// 
		textEditToken.Location = new System.Drawing.Point(65, 62);
		textEditToken.Name = "textEditToken";
		textEditToken.Size = new System.Drawing.Size(797, 20);
		textEditToken.StyleController = layoutControl1;
		textEditToken.TabIndex = 5;
		// 
		// layoutControlGroup1
		// 
		layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
		layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
		layoutControlGroup1.GroupBordersVisible = false;
		layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { layoutControlItem2, layoutControlItem1, layoutControlItem3, layoutControlItem5 });
		layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
		layoutControlGroup1.Name = "layoutControlGroup1";
		layoutControlGroup1.Size = new System.Drawing.Size(874, 302);
		layoutControlGroup1.TextVisible = false;
		// 
		// layoutControlItem2
		// 
		layoutControlItem2.Control = textEditToken;
		layoutControlItem2.CustomizationFormText = "Token";
		layoutControlItem2.Location = new System.Drawing.Point(0, 50);
		layoutControlItem2.Name = "layoutControlItem2";
		layoutControlItem2.Size = new System.Drawing.Size(854, 24);
		layoutControlItem2.Text = "Token";
		layoutControlItem2.TextSize = new System.Drawing.Size(50, 13);
		// 
		// layoutControlItem1
		// 
		layoutControlItem1.Control = comboBoxEditAccountType;
		layoutControlItem1.CustomizationFormText = "Demo/Live";
		layoutControlItem1.Location = new System.Drawing.Point(0, 0);
		layoutControlItem1.Name = "layoutControlItem1";
		layoutControlItem1.Size = new System.Drawing.Size(854, 24);
		layoutControlItem1.Text = "Demo/Live";
		layoutControlItem1.TextSize = new System.Drawing.Size(50, 13);
		// 
		// layoutControlItem3
		// 
		layoutControlItem3.Control = gridControl1;
		layoutControlItem3.CustomizationFormText = "layoutControlItem3";
		layoutControlItem3.Location = new System.Drawing.Point(0, 74);
		layoutControlItem3.Name = "layoutControlItem3";
		layoutControlItem3.Size = new System.Drawing.Size(854, 208);
		layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
		layoutControlItem3.TextVisible = false;
		// 
		// layoutControlItem5
		// 
		layoutControlItem5.Control = simpleButtonStart;
		layoutControlItem5.CustomizationFormText = "layoutControlItem5";
		layoutControlItem5.Location = new System.Drawing.Point(0, 24);
		layoutControlItem5.Name = "layoutControlItem5";
		layoutControlItem5.Size = new System.Drawing.Size(854, 26);
		layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
		layoutControlItem5.TextVisible = false;
		// 
		// SetupFormOAuth
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new System.Drawing.Size(874, 378);
		Controls.Add(layoutControl1);
		Controls.Add(panelControl2);
		Controls.Add(panelControl1);
		HelpButton = true;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "SetupFormOAuth";
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = "OANDA API Setup";
		((ISupportInitialize)(panelControl1)).EndInit();
		panelControl1.ResumeLayout(false);
		panelControl1.PerformLayout();
		((ISupportInitialize)(panelControl2)).EndInit();
		panelControl2.ResumeLayout(false);
		panelControl2.PerformLayout();
		((ISupportInitialize)(layoutControl1)).EndInit();
		layoutControl1.ResumeLayout(false);
		((ISupportInitialize)(gridControl1)).EndInit();
		((ISupportInitialize)(accountViewBindingSource)).EndInit();
		((ISupportInitialize)(gridView1)).EndInit();
		((ISupportInitialize)(comboBoxEditAccountType.Properties)).EndInit();
		((ISupportInitialize)(textEditToken.Properties)).EndInit();
		((ISupportInitialize)(layoutControlGroup1)).EndInit();
		((ISupportInitialize)(layoutControlItem2)).EndInit();
		((ISupportInitialize)(layoutControlItem1)).EndInit();
		((ISupportInitialize)(layoutControlItem3)).EndInit();
		((ISupportInitialize)(layoutControlItem5)).EndInit();
		ResumeLayout(false);

	}

	private IContainer components;
	private DevExpress.XtraEditors.PanelControl panelControl1;
	private DevExpress.XtraEditors.LabelControl labelControl1;
	private DevExpress.XtraEditors.PanelControl panelControl2;
	private DevExpress.XtraEditors.SimpleButton simpleButtonOk;
	private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
	private DevExpress.XtraLayout.LayoutControl layoutControl1;
	private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
	private DevExpress.XtraEditors.TextEdit textEditToken;
	private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
	private DevExpress.XtraEditors.ComboBoxEdit comboBoxEditAccountType;
	private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
	private DevExpress.XtraGrid.GridControl gridControl1;
	private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
	private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
	private DevExpress.XtraEditors.SimpleButton simpleButtonLoadAccount;
	/// <summary>
	/// Shared by the grid and the View property; LoadAccounts clears it and then fills it.
	/// </summary>
	private BindingSource accountViewBindingSource;
	private DevExpress.XtraGrid.Columns.GridColumn colId;
	private DevExpress.XtraGrid.Columns.GridColumn colName;
	private DevExpress.XtraGrid.Columns.GridColumn colCurrency;
	private DevExpress.XtraGrid.Columns.GridColumn colImport;
	private DevExpress.XtraEditors.LabelControl labelControlFeedback;
	private DevExpress.XtraEditors.SimpleButton simpleButtonHelp;
	private DevExpress.XtraEditors.SimpleButton simpleButtonStart;
	private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
}
}
