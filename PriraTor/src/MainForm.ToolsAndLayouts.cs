/*
 * Handles the main form's account, tool and layout menus. It rebuilds the equity and layout menus
 * each time they are raised, and it opens modal dialogs for licensing, merging, option spreads,
 * tag import, duplicates, presets, layout upkeep and export. Menu items go into the shared bar
 * manager. The equity items are also recorded in menuEntries, and the layout items draw their ids
 * from the nextItemId counter. Merges and option spread runs start on background threads only
 * after their dialog returns OK. Screen captures can play a sound, and two helpers test points and
 * sizes against the screens' working areas.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.DomainModel;
using PriraTor.Framework.ModelExtension;
using Settings = PriraTor.Properties.Settings;

internal sealed partial class MainForm : XtraForm
{
	/// <summary>
	/// Clears the earlier entries, then adds equity items only while a database is open. Each
	/// button's Tag carries its account, so the shared OnGenerateTotalEquityClick handler knows
	/// which account was chosen. Enabled is set per account. With exactly one account, one button
	/// goes straight into the menu. With any other count, zero included, a submenu is built, and
	/// with zero accounts it stays empty.
	/// </summary>
	private void BuildAccountMenu(object sender, EventArgs e)
	{
		this.ClearSubMenuItems();
		if (this.DatabaseService.IsDatabaseOpen)
		{
			AccountExt[] accounts = this.accountDatabase.GetAll();
			if (accounts.Length == 1)
			{
				BarButtonItem barButtonItem = new BarButtonItem(this.barManager, StringResources.GetMfGenerateTotalEquity());
				this.barManager.Items.Add(barButtonItem);
				barButtonItem.ImageIndex = 43;
				BarItemLink barItemLink = this.accountMenu.ItemLinks.Add(barButtonItem);
				// Starts a new group, so a separator is drawn above this item.
				barItemLink.BeginGroup = true;
				barButtonItem.Tag = accounts[0];
				barButtonItem.ItemClick += this.OnGenerateTotalEquityClick;
				barButtonItem.Enabled = AppState.CanAutoGenerateEquity(accounts[0]);
				MenuEntry menuEntry = new MenuEntry();
				menuEntry.SetItem(barButtonItem);
				menuEntry.SetLink(barItemLink);
				menuEntry.SetClickHandler(this.OnGenerateTotalEquityClick);
				this.menuEntries.Add(menuEntry);
				// Returning here keeps the single-account case from also building the submenu
				// below.
				return;
			}
			BarSubItem barSubItem = new BarSubItem(this.barManager, StringResources.GetMfGenerateTotalEquity());
			barSubItem.ImageIndex = 43;
			this.barManager.Items.Add(barSubItem);
			BarItemLink subMenuLink = this.accountMenu.ItemLinks.Add(barSubItem);
			subMenuLink.BeginGroup = true;
			MenuEntry subMenuEntry = new MenuEntry();
			subMenuEntry.SetItem(barSubItem);
			subMenuEntry.SetLink(subMenuLink);
			// The submenu only opens its child items, so it is recorded with no click handler.
			subMenuEntry.SetClickHandler(null);
			this.menuEntries.Add(subMenuEntry);
			foreach (AccountExt accountExt in accounts)
			{
				BarButtonItem accountItem = new BarButtonItem(this.barManager, accountExt.Name);
				this.barManager.Items.Add(accountItem);
				// Each account button is linked under the submenu, not the account menu itself.
				BarItemLink accountLink = barSubItem.ItemLinks.Add(accountItem);
				accountItem.Tag = accountExt;
				accountItem.Enabled = AppState.CanAutoGenerateEquity(accountExt);
				accountItem.ItemClick += this.OnGenerateTotalEquityClick;
				MenuEntry accountEntry = new MenuEntry();
				accountEntry.SetItem(accountItem);
				accountEntry.SetLink(accountLink);
				accountEntry.SetClickHandler(this.OnGenerateTotalEquityClick);
				this.menuEntries.Add(accountEntry);
			}
		}
	}

	private void ShowHelp(object sender, CancelEventArgs e)
	{
		Help.ShowHelp(this, AppState.HelpPath);
	}

	private void ShowLicenseDialog(object sender, ItemClickEventArgs e)
	{
		using (LicenseDialog licenseDialog = new LicenseDialog(this.licenseService))
		{
			licenseDialog.ShowDialog();
		}
	}

	private void ShowPopupOnRightClick(object sender, MouseEventArgs e)
	{
		// Only a right click opens the popup, and only once the window handle exists, at the
		// cursor's screen position.
		if (e.Button == MouseButtons.Right)
		{
			if (base.IsHandleCreated)
			{
				this.popupMenu.ShowPopup(Control.MousePosition);
			}
		}
	}

	private void OnCaptureFullScreen(object sender, ItemClickEventArgs e)
	{
		this.screenCapture.CaptureFullScreen();
		this.PlayCaptureSound();
	}

	private void OnCaptureRegion(object sender, ItemClickEventArgs e)
	{
		this.screenCapture.CaptureRegionManual();
		this.PlayCaptureSound();
	}

	private void OnCaptureActiveWindow(object sender, ItemClickEventArgs e)
	{
		// Blocks the UI thread for 1.25 seconds, and the window that is active after the pause is
		// the one captured.
		Thread.Sleep(1250);
		this.screenCapture.CaptureActiveWindow();
		this.PlayCaptureSound();
	}

	private void PlayCaptureSound()
	{
		if (Settings.Default.PlaySound)
		{
			// SoundPlayer.Play plays the shutter sound asynchronously, so the handler returns
			// without waiting for it.
			new SoundPlayer(ImageResources.GetShutterStream()).Play();
		}
	}

	private void OnEmptyClick(object sender, ItemClickEventArgs e)
	{
	}

	private void OnMergeInstrumentsClick(object sender, ItemClickEventArgs e)
	{
		using (MergeSource mergeSource = Autofac.ResolutionExtensions.Resolve<MergeSource>(this.container))
		{
			// The merge starts on a pool task only after OK, so the dialog closes before the merge
			// runs.
			if (mergeSource.ShowDialog() == DialogResult.OK)
			{
				Task.Factory.StartNew(delegate
				{
					new MergeRefresher { Source = mergeSource, Owner = this }.MergeAndNotify();
				});
			}
		}
	}

	private void OnAssignOptionsSpreadsClick(object sender, ItemClickEventArgs e)
	{
		using (OptionsStrategyAssignXtraForm optionsForm = AppState.Resolve<OptionsStrategyAssignXtraForm>())
		{
			if (optionsForm.ShowDialog() == DialogResult.OK)
			{
				// With this overload the state passed to RunComplexPositions is null.
				ThreadPool.QueueUserWorkItem(delegate(object state)
				{
					new ComplexPositionsWorker { Batch = optionsForm, Owner = this }.RunComplexPositions(state);
				});
			}
		}
	}

	private void OnShiftCtrlRKeyDown(object sender, KeyEventArgs e)
	{
		// Only the Shift and Control bits are tested, so Ctrl+Shift+R still fires while Alt is
		// also held.
		if ((e.Modifiers & Keys.Shift) == Keys.Shift)
		{
			if ((e.Modifiers & Keys.Control) == Keys.Control)
			{
				if (e.KeyCode == Keys.R)
				{
					UiFeedbackHost.ConfirmYesNo(this);
				}
			}
		}
	}

	private void ImportTagFilters(object sender, ItemClickEventArgs e)
	{
		using (TagImportDialog tagImportDialog = new TagImportDialog())
		{
			if (tagImportDialog.ShowDialog() == DialogResult.OK)
			{
				// Each selected tag is ensured in the tag database. The auto-filter setting is
				// read again for every tag.
				foreach (string tagName in tagImportDialog.GetSelectedTags())
				{
					this.tagDatabase.Ensure(tagName);
					if (this.SettingsService.GeneralSettings.AutoGenerateFiltersFromTags)
					{
						FilterSettings.CreateTagFilter(tagName);
					}
				}
			}
		}
	}

	private void OnTradeDuplicatesClick(object sender, ItemClickEventArgs e)
	{
		using (RemoveDuplicatesForm removeDuplicatesForm = this.container.Resolve<RemoveDuplicatesForm>())
		{
			removeDuplicatesForm.ShowDialog();
		}
	}

	private void EditPresets(object sender, ItemClickEventArgs e)
	{
		using (PresetDialog presetDialog = new PresetDialog(this.presetDatabase))
		{
			// The dialog opens on the current layout, and the chosen preset is applied only on OK.
			presetDialog.SetCurrentPreset(AppState.LayoutHandlingService.GetCurrentLayout());
			presetDialog.SetPresetType(PresetType.Layout);
			if (presetDialog.ShowDialog() == DialogResult.OK)
			{
				AppState.LayoutHandlingService.ApplyPreset(presetDialog.GetSelectedPreset());
			}
		}
	}

	private void RebuildLayoutMenu(object sender, EventArgs e)
	{
		// Existing layout items and links are dropped before the names are read again, so each
		// rebuild shows the current list once.
		foreach (BarItemLink oldLink in this.loadLayoutMenu.ItemLinks.Cast<BarItemLink>().ToList())
		{
			// Only button items with a string Tag, the kind built below, are unhooked and removed
			// from the manager. Other linked items lose their links but stay registered.
			BarItem oldItem = oldLink.Item;
			if (oldItem is BarButtonItem && oldItem.Tag is string)
			{
				oldItem.ItemClick -= this.OnLayoutItemClick;
				this.layoutBar.Manager.Items.Remove(oldItem);
			}
		}
		// Clears both the persisted link info and the live links, so the two stay in step with the
		// new list.
		this.loadLayoutMenu.LinksPersistInfo.Clear();
		this.loadLayoutMenu.ItemLinks.Clear();
		this.layoutBar.BeginUpdate();
		foreach (string layoutName in AppState.LayoutHandlingService.GetLayoutNames(true))
		{
			BarButtonItem barButtonItem = new BarButtonItem();
			barButtonItem.Caption = layoutName;
			// Each rebuild takes fresh ids from the form's counter, so new items never reuse an
			// id.
			barButtonItem.Id = this.nextItemId++;
			// Name and Tag both hold the layout name. OnLayoutItemClick loads by Name.
			barButtonItem.Name = layoutName;
			barButtonItem.Tag = layoutName;
			barButtonItem.ItemClick += this.OnLayoutItemClick;
			this.loadLayoutMenu.LinksPersistInfo.Add(new LinkPersistInfo(barButtonItem));
			this.loadLayoutMenu.ItemLinks.Add(barButtonItem);
			this.layoutBar.Manager.Items.Add(barButtonItem);
		}
		this.layoutBar.EndUpdate();
	}

	private void OnLayoutItemClick(object sender, ItemClickEventArgs e)
	{
		BarButtonItem barButtonItem = e.Item as BarButtonItem;
		// Clicks from anything other than a button item are ignored.
		if (barButtonItem != null)
		{
			AppState.LayoutHandlingService.LoadLayout(barButtonItem.Name);
		}
	}

	private void ShowLayoutEditor(object sender, ItemClickEventArgs e)
	{
		using (MaintainLayoutsForm layoutEditorForm = new MaintainLayoutsForm(AppState.LayoutHandlingService))
		{
			layoutEditorForm.ShowDialog();
		}
	}

	private bool IsPointOnScreen(Point point)
	{
		foreach (Screen screen in Screen.AllScreens)
		{
			// A point counts as on screen when it lies within any screen's working area, edges
			// on the left and top included.
			if (screen.WorkingArea.Contains(point))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A size fits only if one screen alone holds it. For example, a 1920x1040 working area fits
	/// 1600x900 but not 2000x900, even when two such screens sit side by side.
	/// </summary>
	private bool IsSizeOnScreen(Size size)
	{
		foreach (Screen screen in Screen.AllScreens)
		{
			if (screen.WorkingArea.Width >= size.Width && screen.WorkingArea.Height >= size.Height)
			{
				return true;
			}
		}
		return false;
	}

	private void ExportLayout(object sender, ItemClickEventArgs e)
	{
		using (SaveFileDialog saveFileDialog = new SaveFileDialog())
		{
			saveFileDialog.FileName = "OldLayout.xml";
			saveFileDialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				string fileName = saveFileDialog.FileName;
				// The layout is exported only when the user confirms a file name.
				AppState.ExportLayoutFile(fileName);
			}
		}
	}

	private void OnDockPanelClosed(DockPanel panel)
	{
		// A null panel is ignored. Otherwise the panel is removed from the dock manager before it
		// is disposed.
		if (panel != null)
		{
			this.dockManager.RemovePanel(panel);
			panel.Dispose();
		}
	}

	protected override void Dispose(bool disposing)
	{
		// The designer components are released only on an explicit dispose, not during
		// finalization.
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}
}
