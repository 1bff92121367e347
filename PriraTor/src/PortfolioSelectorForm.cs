/*
 * Shows a dialog that lists virtual accounts with check boxes and returns the IDs the user checks.
 * The settings constructor fills the list with one wrapper per account, and the wrapper's ToString
 * supplies the name shown. On Load, items whose account ID appears in the saved filter settings
 * start checked. In single-select mode each check event clears every other item, and callers read
 * the result through GetSelectedAccountIds.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DomainModel;
using PriraTor.Framework.ModelExtension;

internal sealed partial class PortfolioSelectorForm : XtraForm
{
	/// <summary>
	/// Wraps an account so the list shows its name while keeping the ID for lookup.
	/// </summary>
	private sealed class AccountItem
	{
		private AccountExt account;

		public AccountItem(AccountExt a)
		{
			SetAccount(a);
		}

		public AccountExt GetAccount()
		{
			return account;
		}

		private void SetAccount(AccountExt a)
		{
			account = a;
		}

		public override string ToString()
		{
			return GetAccount().Name;
		}
	}

	private bool flag;

	private readonly FilterSettings.PortfolioFilterSettings filterSettings;

	private readonly bool multiSelect;

	private IContainer components;

	private PanelControl panel;

	private SimpleButton buttonOk;

	private SimpleButton buttonCancel;

	private CheckedListBoxControl checkedListBoxControl;

	public PortfolioSelectorForm()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Calls the parameterless constructor first so the list control exists before items are added
	/// to it.
	/// </summary>
	public PortfolioSelectorForm(FilterSettings.PortfolioFilterSettings settings, bool multiSelect, IAccountDatabaseService accountService)
		: this()
	{
		this.multiSelect = multiSelect;
		filterSettings = settings;
		foreach (AccountExt item in accountService.GetAllVirtual())
		{
			CheckedListBoxItem checkedListBoxItem = new CheckedListBoxItem();
			checkedListBoxItem.Value = new AccountItem(item);
			checkedListBoxControl.Items.Add(checkedListBoxItem);
		}
	}

	private void ApplySingleSelection(DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
	{
		if (!multiSelect)
		{
			for (int i = 0; i < checkedListBoxControl.Items.Count; i++)
			{
				// Forces the clicked item checked and all others unchecked; with three items,
				// clicking index 1 leaves them Unchecked, Checked, Unchecked.
				checkedListBoxControl.Items[i].CheckState = (i == e.Index) ? CheckState.Checked : CheckState.Unchecked;
			}
		}
	}

	private void PortfolioSelectorForm_Load(object sender, EventArgs e)
	{
		// Compares every saved ID with every item; IDs with no matching account are ignored, and
		// duplicates just re-check the same item.
		foreach (long id in filterSettings.GetItems())
		{
			foreach (CheckedListBoxItem checkedListBoxItem in checkedListBoxControl.Items)
			{
				if (checkedListBoxItem.Value is AccountItem && id == ((AccountItem)checkedListBoxItem.Value).GetAccount().ID)
				{
					checkedListBoxItem.CheckState = CheckState.Checked;
				}
			}
		}
	}

	public System.Collections.Generic.List<long> GetSelectedAccountIds()
	{
		System.Collections.Generic.List<long> list = new System.Collections.Generic.List<long>();
		for (int i = 0; i < checkedListBoxControl.Items.Count; i++)
		{
			// Only fully Checked items count, and IDs come back in list order; with nothing
			// checked the list is empty.
			if (checkedListBoxControl.Items[i].CheckState == CheckState.Checked && checkedListBoxControl.Items[i].Value != null && checkedListBoxControl.Items[i].Value is AccountItem)
			{
				list.Add(((AccountItem)checkedListBoxControl.Items[i].Value).GetAccount().ID);
			}
		}
		return list;
	}

	public bool HasValidSelection()
	{
		return false;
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
		ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PortfolioSelectorForm));
		panel = new PanelControl();
		buttonOk = new SimpleButton();
		buttonCancel = new SimpleButton();
		checkedListBoxControl = new CheckedListBoxControl();
		((ISupportInitialize)panel).BeginInit();
		panel.SuspendLayout();
		((ISupportInitialize)checkedListBoxControl).BeginInit();
		SuspendLayout();
		panel.Controls.Add(buttonOk);
		panel.Controls.Add(buttonCancel);
		componentResourceManager.ApplyResources(panel, "panel");
		panel.Name = "panel";
		componentResourceManager.ApplyResources(buttonOk, "buttonOk");
		buttonOk.DialogResult = DialogResult.OK;
		buttonOk.Name = "buttonOk";
		componentResourceManager.ApplyResources(buttonCancel, "buttonCancel");
		buttonCancel.DialogResult = DialogResult.Cancel;
		buttonCancel.Name = "buttonCancel";
		checkedListBoxControl.CheckOnClick = true;
		componentResourceManager.ApplyResources(checkedListBoxControl, "checkedListBoxControl1");
		checkedListBoxControl.Name = "checkedListBoxControl1";
		checkedListBoxControl.ItemCheck += (s, e) => ApplySingleSelection(e);
		AcceptButton = buttonOk;
		componentResourceManager.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Font;
		CancelButton = buttonCancel;
		ControlBox = false;
		Controls.Add(checkedListBoxControl);
		Controls.Add(panel);
		FormBorderStyle = FormBorderStyle.FixedSingle;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "PortfolioSelectorForm";
		ShowInTaskbar = false;
		base.Load += PortfolioSelectorForm_Load;
		((ISupportInitialize)panel).EndInit();
		panel.ResumeLayout(false);
		((ISupportInitialize)checkedListBoxControl).EndInit();
		ResumeLayout(false);
	}
}
